namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// Ok is 2, not 0, so an unset value of 0 matches no member.
/// </summary>
public enum VerifyPowerStatus
{
    NoPower = 1,
    Ok = 2,

    AccountError = 3,
}
