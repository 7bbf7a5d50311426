namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MealPickupScreen;

/// <summary>
/// 叫号屏（取餐屏）配置：叫号屏向本地服务注册时取得的门店信息与本地服务地址。
/// </summary>
public class MealPickupScreenConfig
{
    /// <summary>本地服务运行标识</summary>
    public string Mac { get; set; }

    /// <summary>门店编码</summary>
    public string ShopCode { get; set; }

    /// <summary>门店名称</summary>
    public string ShopName { get; set; }

    /// <summary>门店密钥</summary>
    public string ShopKey { get; set; }

    /// <summary>门店（组织）ID</summary>
    public long OrgId { get; set; }

    /// <summary>品牌ID</summary>
    public long BrandId { get; set; }

    /// <summary>本地服务地址，如 http://192.168.1.2:8090</summary>
    public string LocalHost { get; set; }
}
