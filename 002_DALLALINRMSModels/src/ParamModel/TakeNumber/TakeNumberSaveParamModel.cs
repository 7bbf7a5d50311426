using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.TakeNumber;

namespace DALLALIN.RMS.Models.ParamModel.TakeNumber
{
    /// <summary>
    /// Ties one pickup number both to the local ConsumptionId and to CloudConsumptionId, with
    /// OnlineOrderIds as a single string. BusinessDate and HandoverId place it in a business day
    /// and shift. They are separate from BillDate and OrderCreateTime.
    /// </summary>
    public class TakeNumberSaveParamModel
    {
        /// <summary>
        /// 消费单Id
        /// </summary>
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 消费单号真实
        /// </summary>
        public string ConsumptionSerialNumber { get; set; }

        /// <summary>
        /// 订单类型 1-堂食 2-外卖 3-自提 4-预约送达 5-美团闪购 6-美团团购
        /// </summary>
        public OrderType OrderType { get; set; }

        /// <summary>
        /// 取餐编号
        /// </summary>
        public string SnackTakeNumber { get; set; }

        /// <summary>
        /// 下单时间
        /// </summary>
        public DateTime OrderCreateTime { get; set; }

        /// <summary>
        /// 订单账务日期
        /// </summary>
        public DateTime BillDate { get; set; }

        /// <summary>
        /// 菜品数量
        /// </summary>
        public int DishQuantity { get; set; }

        /// <summary>
        /// 来源
        /// </summary>
        public TakeNumberSource Source { get; set; }

        /// <summary>
        /// 表t_consumption Id brandId字段对应
        /// </summary>
        public long CloudConsumptionId { get; set; }

        /// <summary>
        /// 线上订单Ids
        /// </summary>
        public string OnlineOrderIds { get; set; }

        /// <summary>
        /// 营业日
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 班次ID
        /// </summary>
        public long HandoverId { get; set; }
    }
}
