using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;

public enum ReadCardType
{
    /// <summary>
    /// IC card reader (2). The default 0 names no member.
    /// </summary>
    [Description("IC卡")] IC = 2,
    [Description("USB读卡器")] USB = 3,
    [Description("内置读卡器")] Internal = 4,
}
