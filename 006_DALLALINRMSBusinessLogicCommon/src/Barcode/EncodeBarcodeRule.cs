namespace DALLALIN.RMS.BusinessLogicCommon;

/// <summary>
/// 本系统条码的编码：前缀 DL + 两位类型码 + 内容（押金条码的内容为押金单号，效期物料条码的内容为物料规则Id）
/// </summary>
public class EncodeBarcodeRule
{
    /// <summary>
    /// 本系统条码前缀
    /// </summary>
    internal const string Prefix = "DL";

    /// <summary>
    /// 类型码：押金
    /// </summary>
    internal const string DepositType = "01";

    /// <summary>
    /// 类型码：效期物料
    /// </summary>
    internal const string ExpiryMaterialType = "02";

    private readonly string _content;

    /// <param name="materialRuleId">效期物料规则Id</param>
    public EncodeBarcodeRule(long materialRuleId)
    {
        _content = materialRuleId.ToString();
    }

    /// <summary>
    /// 效期物料条码
    /// </summary>
    public string ExpiryMaterialBarcode => Prefix + ExpiryMaterialType + _content;
}
