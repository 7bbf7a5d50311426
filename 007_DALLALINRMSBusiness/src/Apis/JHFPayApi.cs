namespace JHFPay
{
    /// <summary>
    /// 聚合支付接口的公共设置：请求带的 User-Agent（登录时按本程序与终端设置）
    /// </summary>
    public static class JHFPayApi
    {
        private static string _userAgent = string.Empty;

        /// <summary>
        /// 当前 User-Agent
        /// </summary>
        public static string UserAgent => _userAgent;

        /// <summary>
        /// 设置支付请求的 User-Agent
        /// </summary>
        public static void SetUserAgent(string userAgent)
        {
            _userAgent = userAgent?.Trim() ?? string.Empty;
        }
    }
}
