namespace DALLALIN.RMS.Models.ResponseModel.Upgrade;

/// <summary>
/// Latest upgrade record for one client type. The client compares VersionNo against its own version
/// to decide whether to upgrade.
/// </summary>
public class LastClientUpgradeResponseModel
{
    /// <summary>
    ///  Id
    /// </summary>
    public int ClientUpgradeId { get; set; }

    /// <summary>
    ///  客户端类型(1-1:pos客户端2-2:点餐宝客户端3-3:企业微信管理端4-4:微信管理端)
    /// </summary>
    public int ClientType { get; set; }

    /// <summary>
    ///  客户端名称
    /// </summary>
    public string ClientName { get; set; }

    /// <summary>
    ///  VersionId
    /// </summary>
    public long VersionId { get; set; }

    /// <summary>
    ///  版本号
    /// </summary>
    public string VersionNo { get; set; }

    /// <summary>
    ///  升级时间
    /// </summary>
    public DateTime UpgradeDate { get; set; }

    /// <summary>
    ///  升级文件地址
    /// </summary>
    public string UpgradeAdd { get; set; }

    /// <summary>
    ///  升级文件MD5码
    /// </summary>
    public string UpgradeMd5 { get; set; }

    /// <summary>
    ///  升级等级(1-1:普通2-2:强制)
    /// </summary>
    public int UpgradeLevel { get; set; }

    /// <summary>
    ///  发布状态(0-0:草稿1-1:已发布2-2:已下线)
    /// </summary>
    public int PublishStatus { get; set; }

    /// <summary>
    ///  升级描述
    /// </summary>
    public string UpgradeDesc { get; set; }

    /// <summary>
    ///  更多内容
    /// </summary>
    public string UpgradeDetails { get; set; }

    /// <summary>
    ///  StatusCode
    /// </summary>
    public int StatusCode { get; set; }

    /// <summary>
    ///  CreatedBy
    /// </summary>
    public long CreatedBy { get; set; }

    /// <summary>
    ///  CreatedOn
    /// </summary>
    public DateTime CreatedOn { get; set; }

    /// <summary>
    ///  ModifiedBy
    /// </summary>
    public long ModifiedBy { get; set; }

    /// <summary>
    ///  ModifiedOn
    /// </summary>
    public DateTime ModifiedOn { get; set; }

    /// <summary>
    ///  TimeStamp
    /// </summary>
    public DateTime TimeStamp { get; set; }
}
