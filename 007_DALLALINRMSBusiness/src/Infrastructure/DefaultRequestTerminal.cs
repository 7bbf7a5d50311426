using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Business.Infrastructure
{
    /// <summary>
    /// 请求终端信息
    /// </summary>
    public class DefaultRequestTerminal
    {
        /// <summary>
        /// 终端唯一编码（客户端Id）
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 终端Id（终端表 terminal_id，未登记为0）
        /// </summary>
        public long DeviceId { get; set; }

        /// <summary>
        /// 终端IP
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// 终端名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 终端类型
        /// </summary>
        public TerminalType TerminalType { get; set; }
    }
}
