using DALLALIN.RMS.Common.Exceptions;

namespace DALLALIN.RMS.Common.Extends
{
    /// <summary>
    /// 对象校验扩展
    /// </summary>
    public static class ObjectCheckExtend
    {
        /// <summary>
        /// 对象为 null 时抛出提示异常（消息直接显示给操作员）
        /// </summary>
        /// <param name="value">要校验的对象</param>
        /// <param name="message">为 null 时的提示</param>
        public static void ThrowIsNull(this object value, string message)
        {
            if (value == null)
            {
                throw new MessageException(message);
            }
        }
    }
}
