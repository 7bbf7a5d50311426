using System.ComponentModel;

namespace DALLALIN.RMS.BusinessLogicCommon.Enums;

/// <summary>
/// 订单费用编码（OrderFeeData.FeeCode 为其名称），数值同费用类型 OrderFeeType
/// </summary>
public enum OrderFeeCode
{
    /// <summary>
    /// 押金：开台时按门店押金设置生成（BaseService.CreateDepositFee），收取金额与之不同时需“修改预付金额”权限
    /// </summary>
    [Description("押金")]
    ReSetMembershipFee = (int)OrderFeeType.DepositType,
}
