namespace DALLALIN.RMS.Models.ResponseModel.RomAppScan;

/// <summary>
/// 轮循查询 返回类
/// </summary>
public class LoginQueryResponse
{
    /// <summary>
    /// 扫码状态 8 扫描 2登录
    /// </summary>
    public int ScanStatus { get; set; }

    /// <summary>
    /// 扫码商家编号
    /// </summary> 
    public string ScanMerchantCode { get; set; } = string.Empty;
    
    /// <summary>
    /// 扫码门店编号
    /// </summary> 
    public string ScanShopCode { get; set; } = string.Empty;

    /// <summary>
    /// 扫码商户Id
    /// </summary>
    public long ScanOrgId { get; set; }
    
    /// <summary>
    /// 扫码操作人
    /// </summary>
    public long ScanStaffId { get; set; }
}
