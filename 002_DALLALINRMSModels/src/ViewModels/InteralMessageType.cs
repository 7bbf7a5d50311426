/*
 * Names internal message routing kinds; zero, the default, is the system broadcast.
 */
namespace DALLALIN.RMS.Models.ViewModels;

public enum InteralMessageType
{
    SystemBroadcast = 0,
    ClientBroadcast =1,
    /// <summary>只发给原始连接（POS 发往本地服务的消息）</summary>
    ONLY_SEND_ORGINAL = 2,
    CmdMsg = 3, // 本地服务下发的指令消息
}
