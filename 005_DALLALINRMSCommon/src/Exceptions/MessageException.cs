namespace DALLALIN.RMS.Common.Exceptions
{
    /// <summary>
    /// 提示类异常：其消息直接显示给操作员（接口返回 status=1 与 msg）
    /// </summary>
    public class MessageException : Exception
    {
        public MessageException(string message) : base(message)
        {
        }

        public MessageException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// 创建提示异常，供 throw 表达式使用
        /// </summary>
        public static MessageException GetException(string message) => new MessageException(message);
    }
}
