using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.CouponPackage;

namespace DALLALIN.RMS.Models.ResponseModel.Coupon;

/// <summary>
/// Coupon package. Each *ConfigModel property deserializes its JSON on every read. A null or empty
/// string gives a new default object, and malformed JSON throws from Newtonsoft.
/// </summary>
public class CouponPackageResponse
{
    /// <summary>
    /// 主键Id。
    /// </summary>
    public long Id { get; set; }
    
    /// <summary>
    /// 组织
    /// </summary>
    public long BrandId { get; set; }
    
    /// <summary>
    /// 营销工具名称
    /// </summary>
    public string PackageName { get; set; }
    
    /// <summary>
    /// 生效开始时间
    /// </summary>
    public DateTime BeginTime { get; set; }
    
    /// <summary>
    /// 生效结束时间
    /// </summary>
    public DateTime EndTime { get; set; }
    
    /// <summary>
    /// 售卖上限
    /// </summary>
    public int QuantityStock { get; set; }
    
    /// <summary>
    /// 已经售卖数量
    /// </summary>
    public int SaleNum { get; set; }

    /// <summary>
    /// 售卖价格
    /// </summary>
    public decimal Price { get; set; }
    
    /// <summary>
    /// 使用适用范围配置json。
    /// </summary>
    public string ScopeConfig { get; set; }
    
    /// <summary>
    /// 使用适用范围配置。
    /// </summary>
    public CouponTemplatePackageScopeConfig ScopeConfigModel =>
        string.IsNullOrEmpty(ScopeConfig) ? new CouponTemplatePackageScopeConfig() : JsonConvert.DeserializeObject<CouponTemplatePackageScopeConfig>(ScopeConfig);
    
    /// <summary>
    /// 赠送有效期配置json。
    /// </summary>
    public string GiftConfig { get; set; }
    
    /// <summary>
    /// 赠送规则配置。
    /// </summary>
    public CouponTemplatePackageGiftConfig GiftConfigModel =>
        string.IsNullOrEmpty(GiftConfig) ? new CouponTemplatePackageGiftConfig() : JsonConvert.DeserializeObject<CouponTemplatePackageGiftConfig>(GiftConfig);
    
    /// <summary>
    /// 使用高级配置json。
    /// </summary>
    public string AdvancedConfig { get; set; }

    /// <summary>
    /// 高级功能配置。
    /// </summary>
    public CouponTemplatePackageAdvancedConfig AdvancedConfigModel =>
        string.IsNullOrEmpty(AdvancedConfig) ? new CouponTemplatePackageAdvancedConfig() : JsonConvert.DeserializeObject<CouponTemplatePackageAdvancedConfig>(AdvancedConfig);

    /// <summary>
    /// 主题装饰配置json。
    /// </summary>
    public string ThemeDecorationConfig { get; set; }
    
    /// <summary>
    /// 分享配置json。
    /// </summary>
    public string ShareConfig { get; set; }
    
    /// <summary>
    /// 其他配置json。
    /// </summary>
    public string OtherConfig { get; set; }
    
    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }
}
