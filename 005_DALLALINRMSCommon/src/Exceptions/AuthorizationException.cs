namespace DALLALIN.RMS.Common.Exceptions
{
    /// <summary>
    /// 权限异常：账号不存在、停用、密码错误或没有操作权限
    /// </summary>
    public class AuthorizationException : Exception
    {
        /// <param name="message">简短消息</param>
        /// <param name="detailMessage">给操作员的详细提示</param>
        public AuthorizationException(string message, string detailMessage) : base(message)
        {
            DetailMessage = detailMessage;
        }

        /// <summary>
        /// 详细提示
        /// </summary>
        public string DetailMessage { get; }
    }
}
