namespace DALLALIN.RMS.Models.Enums.BuyEquitiesCard;

/// <summary>
/// 充值状态
/// </summary>
public enum PosOrderStatus
{
    /// <summary>
    /// Numbering matches RechargeStatus. 0 is the default of an unset field.
    /// </summary>
    Unknown = 0,                  //未知
    PreROM = 1,                   //未生成记录
    Successed = 2,                //成功
    Failed = 3                    //失败
}
