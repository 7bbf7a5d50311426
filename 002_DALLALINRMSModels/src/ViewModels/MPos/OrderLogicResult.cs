/*
 * Carries a consumption logic as serialized text so it can pass between processes, and rebuilds
 * the object each time OrderLogic is read.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using System;
using System.Text.Json.Serialization;

namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// 订单金额计算逻辑结果（用于跨进程传递）
    /// </summary>
    public class OrderLogicResult
    {
        /// <summary>
        /// 设置订单优惠活动的方法，为了解耦业务逻辑，通过Action方式创建接口
        /// </summary>
        public static Action<ConsumptionLogic> SetOrderLogicActivitiesAction { get; set; }

        /// <summary>
        /// 计算后的订单数据
        /// </summary>
        public string OrderLogicData { get; set; }

        /// <summary>
        /// 获取/设置消费订单金额逻辑
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public ConsumptionLogic OrderLogic
        {
            get
            {
                // Null, empty or whitespace-only data yields null, and the static hook is not
                // called.
                if (string.IsNullOrWhiteSpace(OrderLogicData))
                {
                    return null;
                }
                else
                {
                    // A fresh deserialization runs on every read, and OrderLogicData itself is
                    // left as it was.
                    ConsumptionLogic orderLogic = ConsumptionLogic.DeserializeAmountLogic(this.OrderLogicData);
                    // One static hook is shared by all instances; if it is unset, the object comes
                    // back without activities set.
                    SetOrderLogicActivitiesAction?.Invoke(orderLogic);
                    return orderLogic;
                }
            }
        }
    }
}
