/*
 * Signals that a shift must be opened before continuing. It carries only a message.
 */
namespace DALLALIN.RMS.Common.Exceptions
{
    /// <summary>
    /// 需要开班异常：当前未开班或班次已变化（接口返回 status=4）
    /// </summary>
    public class NeedOpenHandoverException : Exception
    {
        public NeedOpenHandoverException(string message) : base(message)
        {
        }
    }
}
