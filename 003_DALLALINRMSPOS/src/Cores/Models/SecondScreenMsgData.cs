/*
 * A message for the second screen: a selected dish to show, flags to clear the view or close the
 * popup, and the consumption amount logic holding the order's totals.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

namespace DALLALIN.RMS.POS.Cores.Models
{
    public class SecondScreenMsgData
    {
        /// <summary>
        /// 选中菜品，通知界面显示的菜品信息
        /// </summary>
        public ShowOrderItemVModel SelectedDish { get; set; }

        /// <summary>
        /// 清空视图，clearOrder发送消息
        /// </summary>
        public bool IsClear { get; set; }

        /// <summary>
        /// 关闭弹窗
        /// </summary>
        public bool IsClose { get; set; }

        public ConsumptionLogic AmountLogic { get; set; }
    }
}
