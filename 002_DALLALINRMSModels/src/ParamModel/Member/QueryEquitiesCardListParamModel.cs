using DALLALIN.RMS.Models.ViewModels;
 
namespace DALLALIN.RMS.Models.ParamModel.Member
{
    /// <summary>
    /// 查询权益卡绑定礼品卡列表参数
    /// </summary>
    public class QueryEquitiesCardListParamModel : BaseListParamModel
    {
        /// <summary>
        /// 会员卡类型ID
        /// </summary>
        public long CardTypeId { get; set; }
        /// <summary>
        /// 会员卡等级ID
        /// </summary>
        public long CardLevelId { get; set; }
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public long CardId { get; set; }
    }

    /// <summary>
    /// 查会员持有权益卡绑定礼品卡列表参数
    /// </summary>
    public class QueryMemberEquitiesCardListParamModel
    {
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public long CardId { get; set; }
    }

    /// <summary>
    /// 查询权益卡购买记录参数
    /// </summary>
    public class QueryEquitiesCardPageListParamModel : BaseListParamModel
    {
        /// <summary>
        /// 单号
        /// </summary>
        public string OrderNo { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 卡面号
        /// </summary>
        public string CardFaceNumber { get; set; }
        /// <summary>
        /// 开单开始时间
        /// </summary>
        public DateTime? BeginTime { get; set; }
        /// <summary>
        /// 开单结束时间
        /// </summary>
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// 权益卡名称
        /// </summary>
        public string EquitiesCardName { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        public string MemberName { get; set; }
        /// <summary>
        /// 会员当前状态
        /// </summary>
        public int OrderStatus { get; set; }
        /// <summary>
        /// 会员来源渠道
        /// </summary>
        public int SourceType { get; set; }
        /// <summary>
        /// 收款班次（0 为不限）
        /// </summary>
        public long HandoverId { get; set; }
    }

    /// <summary>
    /// 获取会员关联的礼品卡和权益卡数量
    /// </summary>
    public class QueryMemberGiftCardListParamModel
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public long MemberId { get; set; }
        /// <summary>
        /// 卡面号
        /// </summary>
        public string CardFaceNo { get; set; }
    }
}
