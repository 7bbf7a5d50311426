/*
 * Two flags used when moving from opening a table to ordering dishes: prepare an outside payment,
 * or order through a set-meal coupon.
 */
namespace DALLALIN.RMS.POS.Cores.Models
{
    public class OpenTableToOrderDishParamVModel
    {
        /// <summary>
        /// 准备支付，外卖/外带外部支付
        /// </summary>
        public bool PreparePay { get; set; }

        /// <summary>
        /// 是否套餐卷点单
        /// </summary>
        public bool IsGroupCouponOrderDish { get; set; }
    }
}
