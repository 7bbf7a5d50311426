/*
 * Exception for an operation that a business rule forbids. It only passes its message to
 * MessageException.
 */
namespace DALLALIN.RMS.Common.Exceptions
{
    /// <summary>
    /// 业务规则不允许的操作（例如没有可减免的服务费）：按提示类异常处理，消息直接返回给操作员
    /// </summary>
    public class BusinessException : MessageException
    {
        public BusinessException(string message) : base(message)
        {
        }
    }
}
