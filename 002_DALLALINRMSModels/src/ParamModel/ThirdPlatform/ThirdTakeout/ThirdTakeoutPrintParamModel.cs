namespace DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdTakeout
{
    /// <summary>
    /// 第三方外卖打印参数
    /// </summary>
    public class ThirdTakeoutPrintParamModel
    {
        /// <summary>
        /// 第三方外卖订单Id
        /// </summary>
        public long TakeoutOrderId { get; set; }
        /// <summary>
        /// 是否打印外卖单
        /// </summary>
        public bool IsPrintTakeout { get; set; }
        /// <summary>
        /// 是否打印外卖汇总单
        /// </summary>
        public bool IsPrintTakeoutKitchenTotal { get; set; }
        /// <summary>
        /// 是否打印外卖叨口单
        /// </summary>
        public bool IsPrintTakeoutTangkou { get; set; }
    }
}
