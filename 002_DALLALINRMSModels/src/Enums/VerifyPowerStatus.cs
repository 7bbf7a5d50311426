namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// Ok is 2, not 0, so an unset value of 0 matches no member.
/// </summary>
public enum VerifyPowerStatus
{
    NoPower = 1,
    Ok = 2,

    AccountError = 3,

    /// <summary>同 Ok（有权限）</summary>
    YES = Ok,
    /// <summary>同 Ok</summary>
    Right = Ok,
    /// <summary>同 Ok</summary>
    Success = Ok,
    /// <summary>同 Ok</summary>
    有权限 = Ok,
    /// <summary>同 NoPower（无权限）</summary>
    NO = NoPower,
    /// <summary>同 NoPower</summary>
    Fail = NoPower,
}
