/*
 * Shows an exception in a modal error box. It unwraps a task's AggregateException that holds a
 * single inner exception, and prefixes any exception that is not a MessageException with a generic
 * error label.
 */
using System.Windows.Forms;
using DALLALIN.RMS.Common.Exceptions;

namespace DALLALIN.RMS.POS
{
    /// <summary>
    /// 消息框提示
    /// </summary>
    public static class MessageUtil
    {
        /// <summary>
        /// 错误提示：业务提示（MessageException）显示其消息，其它异常显示"程序出现异常"和异常消息
        /// </summary>
        public static void ShowError(Exception ex)
        {
            if (ex == null)
            {
                return;
            }
            // 任务异常只有一个内部异常时提示内部异常
            if (ex is AggregateException aggregate && aggregate.InnerExceptions.Count == 1)
            {
                // When there are two or more inner exceptions, the aggregate's own message is
                // shown.
                ex = aggregate.InnerExceptions[0];
            }
            string text = ex is MessageException ? ex.Message : "程序出现异常：" + ex.Message;
            MessageBox.Show(text, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
