using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.Promos.Coupon;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// 扫描获取优惠券准备响应模型
    /// <para>用于MPos扫码获取优惠券时的响应</para>
    /// </summary>
    public class MPosScanCouponPrepareResult
    {
        /// <summary>
        /// 优惠券数据
        /// <para>注意：由于 BaseCouponVModel 是抽象类，Newtonsoft.Json 无法反序列化抽象类</para>
        /// <para>因此需要在 JSON 中包含 VType 字段来指定实际的优惠券类型</para>
        /// <para>MPOS 端接收数据时需要手动检查 VType 字段并反序列化为对应的具体优惠券类型（FoodCouponVModel、CashCouponVModel、RedPackageCouponVModel、ThirdCouponVModel）</para>
        /// </summary>
        [Newtonsoft.Json.JsonConverter(typeof(BaseCouponVModelJsonConverter))]
        public BaseCouponVModel Coupon { get; set; }

        /// <summary>
        /// 订单金额逻辑结果
        /// </summary>
        public OrderLogicResult OrderLogic { get; set; }

        /// <summary>
        /// 标识是否需要顾客选择储值卡（是否包含投券选项）
        /// </summary>
        public bool NeedsCardSelection { get; set; }

        /// <summary>
        /// 顾客储值卡列表（当 NeedsCardSelection 为 true 时有值）
        /// </summary>
        public List<CardVModel> CardList { get; set; }
    }
}
