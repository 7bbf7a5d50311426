/*
 * Splits a scanned code into this system's prefix, a two-character type code and the remaining
 * content. Only the deposit and expiry-material types are recognised; anything else leaves the
 * object marked as not ours, with a null Barcode.
 */
namespace DALLALIN.RMS.BusinessLogicCommon;

/// <summary>
/// 本系统条码的解码（格式见 EncodeBarcodeRule：前缀 DL + 两位类型码 + 内容）
/// </summary>
public class DecodeBarcodeRule
{
    /// <param name="scanValue">扫码内容</param>
    public DecodeBarcodeRule(string scanValue)
    {
        var value = scanValue?.Trim() ?? string.Empty;
        // The length must exceed the prefix plus two, so the content is never empty. The prefix
        // match ignores case, but the type-code comparison below does not.
        if (value.Length > EncodeBarcodeRule.Prefix.Length + 2 && value.StartsWith(EncodeBarcodeRule.Prefix, StringComparison.OrdinalIgnoreCase))
        {
            var type = value.Substring(EncodeBarcodeRule.Prefix.Length, 2);
            if (type == EncodeBarcodeRule.DepositType || type == EncodeBarcodeRule.ExpiryMaterialType)
            {
                IsDallalinBarcode = true;
                IsDespositBarcode = type == EncodeBarcodeRule.DepositType;
                Barcode = value.Substring(EncodeBarcodeRule.Prefix.Length + 2);
            }
        }
    }

    /// <summary>
    /// 是本系统的条码
    /// </summary>
    public bool IsDallalinBarcode { get; }

    /// <summary>
    /// 是押金条码
    /// </summary>
    public bool IsDespositBarcode { get; }

    /// <summary>
    /// 条码内容（押金条码为押金单号）
    /// </summary>
    public string Barcode { get; }
}
