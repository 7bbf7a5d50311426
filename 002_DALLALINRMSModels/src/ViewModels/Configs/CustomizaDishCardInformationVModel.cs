namespace DALLALIN.RMS.Models.ViewModels.Configs;

/// <summary>
/// Field visibility for the dish card editor; every flag but the mnemonic code defaults to shown,
/// so a new setting displays almost everything.
/// </summary>
public class CustomizaDishCardInformationVModel
{
    /// <summary>
    /// 显示助记码
    /// </summary>
    public bool IsDisplayMnemonicCode { get; set; }

    /// <summary>
    /// 显示编号
    /// </summary>
    public bool IsDisplayDishSerial { get; set; } = true;

    /// <summary>
    /// 显示包类型
    /// </summary>
    public bool IsDisplayPackage { get; set; } = true;

    /// <summary>
    /// 显示计价单位
    /// </summary>
    public bool IsDisplayWeight { get; set; } = true;

    /// <summary>
    /// 显示规格
    /// </summary>
    public bool IsDisplaySpecs { get; set; } = true;

    /// <summary>
    /// 显示临时菜
    /// </summary>
    public bool IsDisplayTemporary { get; set; } = true;

    /// <summary>
    /// 显示优惠活动
    /// </summary>
    public bool IsDisplayPreferentialActivity { get; set; } = true;

    /// <summary>
    /// 显示对应营业时间
    /// </summary>
    public bool IsDisplayBusnessTime { get; set; } = true;

    /// <summary>
    /// 显示更新时价
    /// </summary>
    public bool IsDisplayTimePrice { get; set; } = true;

    /// <summary>
    /// 显示销售价
    /// </summary>
    public bool IsDisplaySalePrice { get; set; } = true;

    /// <summary>
    /// 显示Feed列
    /// </summary>
    public bool IsDisplayFeed { get; set; } = true;

    /// <summary>
    /// 显示打包盒设置
    /// </summary>
    public bool IsDisplayBox { get; set; } = true;
}
