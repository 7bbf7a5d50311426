/*
 * Holds shared business helpers: wiring the snowflake ID generator into the order amount library,
 * and classifying a scanned payment barcode by its digit pattern.
 */
using System.Text.RegularExpressions;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.SnowFlake;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 业务逻辑公共方法
    /// </summary>
    public static partial class BusinessLogicBiz
    {
        #region 全局方法

        /// <summary>
        /// 设置业务逻辑库（BusinessLogicCommon）使用的全局方法：雪花Id生成
        /// </summary>
        public static void SetAppGlobalFunc()
        {
            // Assigns the generator delegate itself, so it must run before ConsumptionLogic first
            // requests an ID.
            ConsumptionLogic.GetSnowFlakeId = SnowFlakeUtil.GetId;
        }

        #endregion

        #region 付款码

        /// <summary>
        /// 微信付款码：18位数字，10~15开头
        /// </summary>
        private static readonly Regex WeChatBarcodeRegex = new Regex("^1[0-5][0-9]{16}$", RegexOptions.Compiled);

        /// <summary>
        /// 支付宝付款码：16~24位数字，25~30开头
        /// </summary>
        private static readonly Regex AlipayBarcodeRegex = new Regex("^(2[5-9]|30)[0-9]{14,22}$", RegexOptions.Compiled);

        /// <summary>
        /// 云闪付付款码：19位数字，62开头
        /// </summary>
        private static readonly Regex YunPayBarcodeRegex = new Regex("^62[0-9]{17}$", RegexOptions.Compiled);

        /// <summary>
        /// 按付款码规则识别付款码类型，无法识别时返回 None
        /// </summary>
        public static OnlinePaymentAccountType GetBarcodeType(string barcode)
        {
            if (string.IsNullOrWhiteSpace(barcode)) return OnlinePaymentAccountType.None;
            // Trimmed before matching because the patterns are anchored and scanner whitespace
            // would fail them.
            barcode = barcode.Trim();
            // The patterns begin with different digits (1, 2 or 3, and 6), so at most one can
            // match and the check order does not change the result; an 18-digit code starting 13
            // is WeChat.
            if (WeChatBarcodeRegex.IsMatch(barcode)) return OnlinePaymentAccountType.WeChat;
            if (AlipayBarcodeRegex.IsMatch(barcode)) return OnlinePaymentAccountType.Alipay;
            if (YunPayBarcodeRegex.IsMatch(barcode)) return OnlinePaymentAccountType.BarCodeYunPay;
            return OnlinePaymentAccountType.None;
        }

        #endregion
    }
}
