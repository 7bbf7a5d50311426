/*
 * Names the client kinds that can be upgraded, numbered 1 through 6, each with a Description
 * label.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;


public enum ClientUpgradeType
{

    [Description("POS")]
    POS = 1,
    [Description("KDS")]
    KDS = 2,

    [Description("EMenu")]
    EMenu = 3,

    [Description("掌上排队网")]
    RomApp = 4,

    [Description("取餐屏")]
    MealPickupScreen = 5,
    [Description("移动POS")]
    MPos = 6,
    /// <summary>
    /// Pos is an alias equal to POS, so both have the value 1.
    /// </summary>
    [Description("POS")]
    Pos = POS
}
