using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

namespace DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

/// <summary>
/// 订单数据（金额计算使用的订单）
/// </summary>
public partial class OrderData
{
    /// <summary>
    /// Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 品牌Id
    /// </summary>
    public long BrandId { get; set; }

    /// <summary>
    /// 门店Id
    /// </summary>
    public long OrgId { get; set; }

    /// <summary>
    /// 门店编码
    /// </summary>
    public string ShopCode { get; set; }

    /// <summary>
    /// 门店名称
    /// </summary>
    public string ShopName { get; set; }

    /// <summary>
    /// 营业日期
    /// </summary>
    public DateTime BusinessDate { get; set; }

    /// <summary>
    /// 消费单Id
    /// </summary>
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 桌台Id
    /// </summary>
    public long TableId { get; set; }

    /// <summary>
    /// 桌台名称
    /// </summary>
    public string TableName { get; set; }

    /// <summary>
    /// 桌台显示名称
    /// </summary>
    public string DisplayTableName { get; set; }

    /// <summary>
    /// 区域名称
    /// </summary>
    public string FloorName { get; set; }

    /// <summary>
    /// 台卡号
    /// </summary>
    public string TableCardNo { get; set; }

    /// <summary>
    /// 桌台备注
    /// </summary>
    public string TableRemarkExtra { get; set; }

    /// <summary>
    /// 人数
    /// </summary>
    public int PeopleNum { get; set; }

    /// <summary>
    /// 服务员Id
    /// </summary>
    public long WaiterId { get; set; }

    /// <summary>
    /// 团单序号
    /// </summary>
    public int GroupSerial { get; set; }

    /// <summary>
    /// 是否宴会（1是）
    /// </summary>
    public int IsBanquet { get; set; }

    /// <summary>
    /// 宴会类型
    /// </summary>
    public long BanquetType { get; set; }

    /// <summary>
    /// 宴会桌数
    /// </summary>
    public int TableBanquetNum { get; set; }

    /// <summary>
    /// 营业时段Id
    /// </summary>
    public long BusinessTimespanId { get; set; }

    /// <summary>
    /// 区域Id
    /// </summary>
    public long FloorId { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// 订单业务扩展信息
    /// </summary>
    public OrderBusinessExtraVModel BusinessExtraVm { get; set; }

    /// <summary>
    /// 最后订单锁定id
    /// </summary>
    public long LastLockStaffId { get; set; }

    /// <summary>
    /// 锁定状态, 0: 未锁定, 1: 已锁定
    /// </summary>
    public int LockStatus { get; set; }

    /// <summary>
    /// 订单来源: 0: 内部消费/默认订单, 1: 服务员扫码, 2: 服务员收银平板, 3: 外卖平台, 4: 萤石域名机, 5: 服务员手机点, 6: 点餐机 10：电子会员卡 11：3c扫码点餐 12：外卖配送
    /// </summary>
    public Enums.OrderSourceType OrderSource { get; set; }

    /// <summary>
    /// 会员卡id
    /// </summary>
    public long MemberId { get; set; }

    /// <summary>
    /// 订单备注
    /// </summary>
    public string OrderRemark { get; set; }

    /// <summary>
    /// 会员手机号
    /// </summary>
    public string MemberMobile { get; set; }

    /// <summary>
    /// 会员姓名
    /// </summary>
    public string MemberName { get; set; }

    /// <summary>
    /// 取餐号
    /// </summary>
    public string SnackTakeNumber { get; set; }

    /// <summary>
    /// 流水号
    /// </summary>
    public string FlowNo { get; set; }

    /// <summary>
    /// 号码牌（快餐取餐号码牌，多号码以逗号分隔）
    /// </summary>
    public string BrandNo { get; set; }

    /// <summary>
    /// 号码牌类型
    /// </summary>
    public DALLALIN.RMS.BusinessLogicCommon.Enums.SnackBrandNoType BrandNoType { get; set; }

    /// <summary>
    /// 整单备注列表
    /// </summary>
    public List<string> RemakList { get; set; }

    /// <summary>
    /// 整单备注文字（备注列表以逗号连接，没有列表时为订单备注）
    /// </summary>
    public string RemakStr => RemakList == null || RemakList.Count == 0 ? OrderRemark : string.Join(",", RemakList);
}
