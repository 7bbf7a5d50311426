using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 出品单类型
/// </summary>
public enum RomTicketOutType
{
    /// <summary>
    /// 楼面打印（前台出品单）
    /// </summary>
    [Description("楼面打印")]
    FrontTicket = 1,

    /// <summary>
    /// 后厨打印
    /// </summary>
    [Description("后厨打印")]
    KitchenTicket = 2,

    /// <summary>
    /// 标签打印
    /// </summary>
    [Description("标签打印")]
    SingleTicket = 3,

    /// <summary>
    /// 同 FrontTicket：编辑打印方案时列出收银、报表、会员单据（楼面方案的小票）
    /// </summary>
    [Description("楼面打印")]
    POS = FrontTicket,

    /// <summary>
    /// 厨务工位单
    /// </summary>
    [Description("厨务工位单")]
    KitchenDocket = 5,

    /// <summary>
    /// 传菜单
    /// </summary>
    [Description("传菜单")]
    传菜单 = 6,

    /// <summary>
    /// 打印
    /// </summary>
    [Description("打印")]
    Print = 7,

    /// <summary>
    /// 同 FrontTicket
    /// </summary>
    [Description("楼面打印")]
    楼面打印 = FrontTicket,

    /// <summary>
    /// 同 FrontTicket
    /// </summary>
    [Description("楼面打印")]
    TableOut = FrontTicket,

    /// <summary>
    /// 同 KitchenTicket
    /// </summary>
    [Description("后厨打印")]
    后厨打印 = KitchenTicket,

    /// <summary>
    /// 同 FrontTicket：打印菜品管理不列出的方案（它只标出后厨方案的总单/分单与标签方案，配置时也只选后厨、标签方案）
    /// </summary>
    [Description("楼面打印")]
    Kitchen = FrontTicket,

    /// <summary>
    /// 同 KitchenTicket
    /// </summary>
    [Description("后厨打印")]
    KitChen = KitchenTicket,

    /// <summary>
    /// 同 KitchenTicket
    /// </summary>
    [Description("后厨打印")]
    KitchenOut = KitchenTicket,

    /// <summary>
    /// 同 KitchenTicket
    /// </summary>
    [Description("后厨打印")]
    OptKitchenTicketOut = KitchenTicket,

    /// <summary>
    /// 同 SingleTicket
    /// </summary>
    [Description("标签打印")]
    标签打印 = SingleTicket,

    /// <summary>
    /// 同 SingleTicket
    /// </summary>
    [Description("标签打印")]
    Label = SingleTicket,

    /// <summary>
    /// 同 SingleTicket
    /// </summary>
    [Description("标签打印")]
    Tag = SingleTicket,

    /// <summary>
    /// 同 SingleTicket
    /// </summary>
    [Description("标签打印")]
    OptTagTicketOut = SingleTicket,

    /// <summary>
    /// 同 KitchenDocket
    /// </summary>
    [Description("厨务工位单")]
    厨务工位单 = KitchenDocket,
}
