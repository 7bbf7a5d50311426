namespace DALLALIN.RMS.Models.Helpers
{
    /// <summary>
    /// 字符串展示工具
    /// </summary>
    internal static class StringUtils
    {
        /// <summary>
        /// 手机号只保留前3位和后4位，中间用*号代替
        /// </summary>
        public static string ReservePhone(string phone) => MaskHelper.MaskPhone(phone);
    }
}
