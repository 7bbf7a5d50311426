namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 三方团购券模板
/// </summary>
public class ThirdCouponTemplateVModel
{
    /// <summary>
    /// 三方券商品Id
    /// </summary>
    public string ThirdCouponItemId { get; set; }

    /// <summary>
    /// 三方券类型
    /// </summary>
    public int ThirdCouponType { get; set; }

    /// <summary>
    /// 基础配置
    /// </summary>
    public BasicConfigVModel BasicConfig { get; set; }

    /// <summary>
    /// 优惠配置
    /// </summary>
    public PreferentialConfigVModel PreferentialConfig { get; set; }

    /// <summary>
    /// 适用范围配置
    /// </summary>
    public ScopeConfigVModel ScopeConfig { get; set; }

    /// <summary>
    /// 三方券商品名称
    /// </summary>
    public string ThirdCouponItemName { get; set; }

    /// <summary>
    /// 券面额
    /// </summary>
    public decimal FaceAmount { get; set; }

    /// <summary>
    /// 售价
    /// </summary>
    public decimal SalePrice { get; set; }

    /// <summary>
    /// 使用规则说明
    /// </summary>
    public string UseRuleDescription { get; set; }

    /// <summary>
    /// 券适用的菜品（DataId 为菜品Id，SpecId 为规格Id）
    /// </summary>
    public List<DALLALIN.RMS.Models.Entitys.MemCouponTemplateDishMapInfo> DishMapInfos { get; set; } = new List<DALLALIN.RMS.Models.Entitys.MemCouponTemplateDishMapInfo>();

    /// <summary>
    /// 基础配置
    /// </summary>
    public class BasicConfigVModel
    {
        /// <summary>
        /// 抵扣规则
        /// </summary>
        public int DeductionRule { get; set; }
    }

    /// <summary>
    /// 优惠配置
    /// </summary>
    public class PreferentialConfigVModel
    {
        /// <summary>
        /// 每单限用方式
        /// </summary>
        public int PreOrderLimitType { get; set; }

        /// <summary>
        /// 每单限用张数
        /// </summary>
        public int PreOrderLimitNum { get; set; }
    }

    /// <summary>
    /// 适用范围配置
    /// </summary>
    public class ScopeConfigVModel
    {
        /// <summary>
        /// 适用菜品范围方式
        /// </summary>
        public int ItemScopeType { get; set; }
    }
}
