/*
 * One order operation: its type, an argument and a tag of any type, and an async callback that
 * takes a string.
 */
using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Cores.Models
{
    public class OrderOpeationEventArg
    {
        /// <summary>
        /// 订单操作类型
        /// </summary>
        public OrderOpeationEventType EventType { get; set; }

        /// <summary>
        /// 参数
        /// </summary>
        public object Arg { get; set; }
        public object Tag { get; set; }
        public Func<string, Task> AfterExecute { get; set; }
    }
}
