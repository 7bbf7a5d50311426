namespace DALLALIN.RMS.Models.Enums;

/// <summary>
/// 充值状态
/// </summary>
public enum RechargeStatus
{
    /// <summary>
    /// Unknown is 0, so an unset value reads as Unknown.
    /// </summary>
    Unknown = 0,                  //未知
    PreRecharge = 1,              //待充值
    Successed = 2,                //充值成功
    Failed = 3                    //充值失败
}
