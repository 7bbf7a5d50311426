namespace DALLALIN.RMS.Models.ParamModel.Member
{
    /// <summary>
    /// 物理卡列表
    /// </summary>
    public class PhysicalCardListParamModel
    {
        /// <summary>
        /// 卡号、卡面号
        /// </summary>
        public string SearchKey { get; set; }
        /// <summary>
        /// 卡销售状态
        /// </summary>
        public int SalesStatus { get; set; }
        /// <summary>
        /// 卡种类
        /// </summary>
        public long CardTypeId { get; set; }
        /// <summary>
        /// 礼品卡模板
        /// </summary>
        public long GiftTemplateId { get; set; }
    }
}
