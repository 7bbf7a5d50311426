using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 消费促销表
/// </summary>
[SugarTable("pos_consumption_promo")]
public class PosConsumptionPromoInfo : Model
{
    /// <summary>
    /// 主键
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }

    /// <summary>
    /// 品牌编号
    /// </summary>
    [SugarColumn(ColumnName = "brand_id")]
    public long BrandId { get; set; }

    /// <summary>
    /// 机构编号，数字越小级别越高
    /// </summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }

    /// <summary>
    /// 门店代码
    /// </summary>
    [SugarColumn(ColumnName = "shop_code")]
    public string ShopCode { get; set; }

    /// <summary>
    /// 门店名称
    /// </summary>
    [SugarColumn(ColumnName = "shop_name")]
    public string ShopName { get; set; }

    /// <summary>
    /// 营业日期
    /// </summary>
    [SugarColumn(ColumnName = "business_date")]
    public DateTime BusinessDate { get; set; }

    /// <summary>
    /// 消费单主键
    /// </summary>
    [SugarColumn(ColumnName = "consumption_id")]
    public long ConsumptionId { get; set; }

    /// <summary>
    /// 消费单序列号
    /// </summary>
    [SugarColumn(ColumnName = "consumption_serial_number")]
    public string ConsumptionSerialNumber { get; set; }

    /// <summary>
    /// 消费单品项详情列表
    /// </summary>
    [SugarColumn(ColumnName = "order_id")]
    public long OrderId { get; set; }

    /// <summary>
    /// 品项组共享标识
    /// </summary>
    [SugarColumn(ColumnName = "item_group_uni_flag")]
    public string ItemGroupUniFlag { get; set; }

    /// <summary>
    /// 活动流水号
    /// </summary>
    [SugarColumn(ColumnName = "activity_unique_id")]
    public string ActivityUniqueId { get; set; }

    /// <summary>
    /// 活动编号
    /// </summary>
    [SugarColumn(ColumnName = "activity_id")]
    public long ActivityId { get; set; }

    /// <summary>
    /// 活动类型名称 比如特价、折扣、优惠券、等
    /// </summary>
    [SugarColumn(ColumnName = "activity_type_name")]
    public string ActivityTypeName { get; set; }

    /// <summary>
    /// 活动类型 13:营销管理 14:会员充值 15:指定会员折扣 16：会员储值 17：会员积分 19.非会员就餐 20.秒杀 21.激活 22.限时促销 23.套餐活动 24.领优惠券 25. 代金券 26.特价菜打折 27.沽清 34:规格型号变价 36.全单折扣 37.改价 38 :会员积分抵扣 39.会员储值抵扣 40.会员优惠券抵扣 41.价格调整 42.会员支付折扣 43.全场改价 44.指定规格方案  46.会员商品折扣 47：会员生日优惠 48：会员卡类折扣 52.会员账户折扣 53.会员套餐活动促销
    /// </summary>
    [SugarColumn(ColumnName = "activity_type")]
    public long ActivityType { get; set; }

    /// <summary>
    /// 活动名称
    /// </summary>
    [SugarColumn(ColumnName = "activity_name")]
    public string ActivityName { get; set; }

    /// <summary>
    /// 批次编号，后台根据活动分组生成
    /// </summary>
    [SugarColumn(ColumnName = "batch_id")]
    public string BatchId { get; set; }

    /// <summary>
    /// 品项批次编号，后台根据活动分组生成
    /// </summary>
    [SugarColumn(ColumnName = "item_batch_id")]
    public string ItemBatchId { get; set; }

    /// <summary>
    /// 促销维度：1.折让金额，2.折让比率，3.一口价
    /// </summary>
    [SugarColumn(ColumnName = "promo_dimension")]
    public int PromoDimension { get; set; }

    /// <summary>
    /// 促销编码
    /// </summary>
    [SugarColumn(ColumnName = "promo_code")]
    public int PromoCode { get; set; }

    /// <summary>
    /// 促销类型
    /// </summary>
    [SugarColumn(ColumnName = "promo_type")]
    public int PromoType { get; set; }

    /// <summary>
    /// 促销名称
    /// </summary>
    [SugarColumn(ColumnName = "promo_name")]
    public string PromoName { get; set; }

    /// <summary>
    /// 品项属性：0非允许点单菜，1允许点单菜，2单品特价菜，3固定子项 4可选子项 5沽清 6非套菜 7商品栏位 8配方组合特价菜
    /// </summary>
    [SugarColumn(ColumnName = "item_property")]
    public int ItemProperty { get; set; }

    /// <summary>
    /// 商品编号
    /// </summary>
    [SugarColumn(ColumnName = "item_id")]
    public long ItemId { get; set; }

    /// <summary>
    /// 商品名称
    /// </summary>
    [SugarColumn(ColumnName = "item_name")]
    public string ItemName { get; set; }

    /// <summary>
    /// 规格编号
    /// </summary>
    [SugarColumn(ColumnName = "spec_id")]
    public long SpecId { get; set; }

    /// <summary>
    /// 规格名称
    /// </summary>
    [SugarColumn(ColumnName = "spec_name")]
    public string SpecName { get; set; }

    /// <summary>
    /// 单价
    /// </summary>
    [SugarColumn(ColumnName = "item_price")]
    public decimal ItemPrice { get; set; }

    /// <summary>
    /// 品项数量
    /// </summary>
    [SugarColumn(ColumnName = "item_num")]
    public decimal ItemNum { get; set; }

    /// <summary>
    /// 品项合计促销金额
    /// </summary>
    [SugarColumn(ColumnName = "item_promo_amount")]
    public decimal ItemPromoAmount { get; set; }

    /// <summary>
    /// 子项总促销折让金额
    /// </summary>
    [SugarColumn(ColumnName = "sub_item_promo_amount")]
    public decimal SubItemPromoAmount { get; set; }

    /// <summary>
    /// 赠菜总促销折让金额
    /// </summary>
    [SugarColumn(ColumnName = "comp_item_promo_amount")]
    public decimal CompItemPromoAmount { get; set; }

    /// <summary>
    /// 总促销折扣金额
    /// </summary>
    [SugarColumn(ColumnName = "total_promo_amount")]
    public decimal TotalPromoAmount { get; set; }

    /// <summary>
    /// 是否手工点选 0：否 1：是
    /// </summary>
    [SugarColumn(ColumnName = "is_manual")]
    public int IsManual { get; set; }

    /// <summary>
    /// 券编号
    /// </summary>
    [SugarColumn(ColumnName = "coupon_id")]
    public long CouponId { get; set; }

    /// <summary>
    /// 券码
    /// </summary>
    [SugarColumn(ColumnName = "coupon_no")]
    public string CouponNo { get; set; }

    /// <summary>
    /// 券类型, 允许抵扣类（不含团购和贵宾券核销）: 200,  抵金券:201, 礼品券: 202
    /// </summary>
    [SugarColumn(ColumnName = "coupon_type")]
    public int CouponType { get; set; }

    /// <summary>
    /// 券使用数量
    /// </summary>
    [SugarColumn(ColumnName = "current_use_num")]
    public decimal CurrentUseNum { get; set; }

    /// <summary>
    /// 券模板名称
    /// </summary>
    [SugarColumn(ColumnName = "coupon_template_name")]
    public string CouponTemplateName { get; set; }

    /// <summary>
    /// 券模板编号
    /// </summary>
    [SugarColumn(ColumnName = "coupon_template_id")]
    public long CouponTemplateId { get; set; }

    /// <summary>
    /// 会员卡编号
    /// </summary>
    [SugarColumn(ColumnName = "card_id")]
    public long CardId { get; set; }

    /// <summary>
    /// 会员编号
    /// </summary>
    [SugarColumn(ColumnName = "member_id")]
    public long MemberId { get; set; }

    /// <summary>
    /// 卡号
    /// </summary>
    [SugarColumn(ColumnName = "card_no")]
    public string CardNo { get; set; }

    /// <summary>
    /// 权益卡额外信息：限制次数,剩余次数:算出赠送数量
    /// </summary>
    [SugarColumn(ColumnName = "extra_info")]
    public string ExtraInfo { get; set; }

    /// <summary>
    /// 权益卡编号
    /// </summary>
    [SugarColumn(ColumnName = "equities_card_id")]
    public long EquitiesCardId { get; set; }

    /// <summary>
    /// 权益卡名称
    /// </summary>
    [SugarColumn(ColumnName = "equities_card_name")]
    public string EquitiesCardName { get; set; }

    /// <summary>
    /// 授权人编号
    /// </summary>
    [SugarColumn(ColumnName = "auth_id")]
    public long AuthId { get; set; }

    /// <summary>
    /// 授权人名称
    /// </summary>
    [SugarColumn(ColumnName = "auth_name")]
    public string AuthName { get; set; }

    /// <summary>
    /// 促销原因编号
    /// </summary>
    [SugarColumn(ColumnName = "reason_id")]
    public long ReasonId { get; set; }

    /// <summary>
    /// 促销原因
    /// </summary>
    [SugarColumn(ColumnName = "reason")]
    public string Reason { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    [SugarColumn(ColumnName = "remark")]
    public string Remark { get; set; }

    /// <summary>
    /// 排列值，方便服务端排序
    /// </summary>
    [SugarColumn(ColumnName = "sort_index")]
    public int SortIndex { get; set; }

    /// <summary>
    /// 单据状态
    /// </summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }

    /// <summary>
    /// 创建人编号
    /// </summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }

    /// <summary>
    /// 创建人姓名
    /// </summary>
    [SugarColumn(ColumnName = "created_name")]
    public string CreatedName { get; set; }


    /// <summary>
    /// 创建时间
    /// </summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// 更新时间
    /// </summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }

    /// <summary>
    /// Starts the listed text properties as empty strings instead of null. A new record therefore
    /// writes empty text for these columns unless a caller sets them. Other string properties, such
    /// as ItemGroupUniFlag, ActivityUniqueId, BatchId, ItemBatchId, CouponNo, CouponTemplateName
    /// and EquitiesCardName, stay null until assigned. Numeric, date and id properties keep their
    /// type defaults, so a new row has zero amounts and ids and DateTime.MinValue dates. Values set
    /// in an object initializer, or assigned after construction, replace these defaults.
    /// </summary>
    public PosConsumptionPromoInfo()
    {
        // Shop identity is set empty here. It is expected to be filled in from the bill before the
        // row is saved.
        ShopCode = string.Empty;
        ShopName = string.Empty;
        // Empty rather than null, so code that compares or concatenates the serial number does not
        // have to check for null on a new instance.
        ConsumptionSerialNumber = string.Empty;
        ActivityName = string.Empty;
        ActivityTypeName = string.Empty;
        PromoName = string.Empty;
        ItemName = string.Empty;
        SpecName = string.Empty;
        // CardNo starts empty because a promotion need not involve a member card. In that case
        // CardId and MemberId stay at zero.
        CardNo = string.Empty;
        // ExtraInfo starts empty. Code that reads the equity-card limit and remaining counts from
        // this text has to handle an empty string as well as filled values.
        ExtraInfo = string.Empty;
        // AuthName starts empty, and AuthId stays zero, when no authorizer was involved in
        // applying the promotion.
        AuthName = string.Empty;
        Reason = string.Empty;
        Remark = string.Empty;
        // CreatedName starts empty, but CreatedBy and CreatedOn are not set here. CreatedBy stays
        // zero and CreatedOn stays DateTime.MinValue unless the caller assigns them.
        CreatedName = string.Empty;
    }
}
