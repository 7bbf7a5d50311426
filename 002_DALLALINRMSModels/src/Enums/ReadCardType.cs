using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums;

public enum ReadCardType
{
    /// <summary>
    /// This is the only member, with value 2. The default 0 names no member.
    /// </summary>
    [Description("IC卡")] IC = 2,
}
