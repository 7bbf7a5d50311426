namespace DALLALIN.RMS.Models.ParamModel.TicketOut
{
    /// <summary>
    /// 出品单关联商品查询条件
    /// </summary>
    public class TicketOutRelatedDishParamModel
    {
        /// <summary>
        /// 出品单Id集合
        /// </summary>
        public List<long> TicketOutIds { get; set; }
        /// <summary>
        /// 排除关联出品单的商品Id集合
        /// </summary>
        public List<long> DishIds { get; set; }
    }
}
