namespace DALLALIN.RMS.POS.Cores.Models
{
    /// <summary>
    /// 订单操作事件类型
    /// </summary>
    public enum OrderOpeationEventType
    {
        /// <summary>
        /// 撤销预结账
        /// </summary>
        RevokePromo,

        /// <summary>
        /// 撤销结算
        /// </summary>
        RevokePay,

        /// <summary>
        /// 免单
        /// </summary>
        FreeOrder,

        /// <summary>
        /// 支付-确认结算
        /// </summary>
        Pay,

        /// <summary>
        /// 后付款 - 结账
        /// </summary>
        Checkout,

        /// <summary>
        /// 整单折扣
        /// </summary>
        DiscountAllBill,

        /// <summary>
        /// 堂食/外带
        /// </summary>
        OrderTakeOut,

        /// <summary>
        /// 快餐-存订单
        /// </summary>
        SnackSaveOrder,

        /// <summary>
        /// 正餐-下单
        /// </summary>
        StandSaveOrder,

        /// <summary>
        /// 会员登录
        /// </summary>
        MemberLogin,

        /// <summary>
        /// 会员退出
        /// </summary>
        MemberLogout,

        /// <summary>
        /// 会员注册
        /// </summary>
        MemberRegister,

        /// <summary>
        /// 使用优惠券
        /// </summary>
        CouponPay,
        /// <summary>
        /// 所选菜品数加1
        /// </summary>
        AddItemNum,
        /// <summary>
        /// 所选菜品数减1
        /// </summary>
        SubtractItemNum,
        /// <summary>
        /// 删除购物车菜品
        /// </summary>
        DeleteShopCartItem,
        /// <summary>
        /// 修改菜品数量
        /// </summary>
        ChangeShopCartItemNum,
        /// <summary>
        /// 修改菜品规格
        /// </summary>
        ChangeShopCartSpec,
        /// <summary>
        /// 修改菜品价格
        /// </summary>
        ChangeItemPrice,
        /// <summary>
        /// 修改堂食、外带、自取
        /// </summary>
        SetShopCartItemTakeout,
        /// <summary>
        /// 清空购物车
        /// </summary>
        ClearAllShopCartItem,
        /// <summary>
        /// 设置菜品 下厨、上菜
        /// </summary>
        SetFeedingAndCooking,
        /// <summary>
        /// 菜品折扣或减免金额
        /// </summary>
        ItemDiscountOrReduce,
        /// <summary>
        /// 送出菜品
        /// </summary>
        ItemGiftAndCancelGift,
        /// <summary>
        /// 快餐挂单
        /// </summary>
        SnackHangBill,
        /// <summary>
        /// 选择促销活动
        /// </summary>
        SelectPromoActivity,
        /// <summary>
        /// 取消退菜
        /// </summary>
        CancelOrder,
        /// <summary>
        /// 菜品逐项备注
        /// </summary>
        ItemRemark,
        /// <summary>
        /// 复制订单到订单详情页
        /// </summary>
        CopyOrderItems,
        /// <summary>
        /// 菜品拆分份数
        /// </summary>
        SplitOrderItem,
        /// <summary>
        /// 订单备注
        /// </summary>
        OrderRemark,
        /// <summary>
        /// 菜品叫号压菜
        /// </summary>
        ItemWaitCall,
        /// <summary>
        /// 菜品批量叫号压菜
        /// </summary>
        BatchItemsWaitCall,
        /// <summary>
        /// 订单加锁、解锁
        /// </summary>
        LockOrder,
        /// <summary>
        /// 菜品退菜
        /// </summary>
        ReturnOrderItem,
        /// <summary>
        /// 菜品叫起
        /// </summary>
        ItemCallUp,
        /// <summary>
        /// 菜品批量叫起
        /// </summary>
        BatchItemsCallUp,
        /// <summary>
        /// 催某个菜
        /// </summary>
        ReminderOrderItem,
        /// <summary>
        /// 催全部菜
        /// </summary>
        ReminderBatchItems,
        /// <summary>
        /// 增加服务费
        /// </summary>
        OrderServiceFee,
        /// <summary>
        /// 菜品转台
        /// </summary>
        ChangeItemOrder,
        /// <summary>
        /// 收取订金
        /// </summary>
        Deposit,
        /// <summary>
        /// 退还订金
        /// </summary>
        DepositRefund,
        /// <summary>
        /// 订金转消费
        /// </summary>
        DepositChangeConsumption,
        /// <summary>
        /// 正餐使用会员权益(点单页面)
        /// </summary>
        UseDeposit,
        /// <summary>
        /// 使用会员价
        /// </summary>
        UseOrCancelMemberPrice,
        /// <summary>
        /// 使用会员日
        /// </summary>
        UseOrCancelMemberDay,
        /// <summary>
        /// 使用优惠券
        /// </summary>
        UseCoupon,
        /// <summary>
        /// 重打印台头单
        /// </summary>
        RePrintTableBill,
        /// <summary>
        /// 重打印厨单
        /// </summary>
        RePrintKitBill,
        /// <summary>
        /// 详情页/结账页 使用会员权益(及其跳转操作)
        /// </summary>
        MemberDetail,
        /// <summary>
        /// 打开操作日志
        /// </summary>
        OrderOperationLog,
        /// <summary>
        /// 会员储值功能
        /// </summary>
        MemberRecharge,
        /// <summary>
        /// 会员权益卡功能
        /// </summary>
        MemberEquitiesCard,
        /// <summary>
        /// 购买次卡
        /// </summary>
        MemberBuyCouponPackage,
        /// <summary>
        /// 预结账
        /// </summary>
        OrderPreSettle,
        /// <summary>
        /// 准餐转换类型
        /// </summary>
        StandartChangeOrderInfo,
        /// <summary>
        /// 到结账页
        /// </summary>
        ToCheckoutPage,
        /// <summary>
        /// 跳转点餐页面
        /// </summary>
        ToOrderDishPage,
        /// <summary>
        /// 沽清管理
        /// </summary>
        SaleoutManage,
        /// <summary>
        /// 切换配菜
        /// </summary>
        ChangePackageDish,
        /// <summary>
        /// 菜品出品通知
        /// </summary>
        ItemKitNotice,
        /// <summary>
        /// 整单出品通知
        /// </summary>
        OrderKitNotice,
        /// <summary>
        /// 手动抹零
        /// </summary>
        ManualRoundoff,
        /// <summary>
        /// 手动抹零（按照自定义抹零-抹零方式）
        /// </summary>
        ManualRoundoffBySelf,
        /// <summary>
        /// 预结账切换打印
        /// </summary>
        PrintPreviewBill,
        /// <summary>
        /// 点餐功能-点服务员
        /// </summary>
        OrderedDishCommissionStaff,
        /// <summary>
        /// 切换顾客小票
        /// </summary>
        ChangePrintTableBill,
        /// <summary>
        /// 切换后厨出品
        /// </summary>
        ChangePrintKitchenBill,

        /// <summary>
        /// 结账切换打印模式
        /// </summary>
        PrintSettleBill,

        /// <summary>
        /// 结账成功后开发票
        /// </summary>
        InvoiceAfterSettle,

        /// <summary>
        /// 散餐配置人员
        /// </summary>
        ChangeStrandShopCartCommissStaff,

        /// <summary>
        /// 快餐-直接取餐消费
        /// </summary>
        SnackTakeNoInput,

        /// <summary>
        /// 快餐-取餐号不存在选择台桌
        /// </summary>
        SnackTakeNoSelectTable,
        /// <summary>
        /// 快餐-处理打包盒更改
        /// </summary>
        SnackChangePeopleNum,
        /// <summary>
        /// 剩余份数
        /// </summary>
        PrepareAmount,
        /// <summary>
        /// 剩余份数小票打印
        /// </summary>
        PrintPrepareAmountBill,
        /// <summary>
        /// 餐次特价调整
        /// </summary>
        CrossItem,
        /// <summary>
        /// 订单并台
        /// </summary>
        TableShareOrder,
        /// <summary>
        /// 编辑菜品称重重量
        /// </summary>
        EditItemWeight,
        /// <summary>
        /// 分单保存设置
        /// </summary>
        SetGroupSaveOrderDishRange,
        /// <summary>
        /// 菜品重画
        /// </summary>
        CohereDish,
        /// <summary>
        /// 菜品调整下单分平台
        /// </summary>
        ThirdGroupPayOrderDish,
        /// <summary>
        /// 尝试获取扫付款码状态
        /// </summary>
        TryGetScanPayResult,
        /// <summary>
        /// 多菜切换
        /// </summary>
        ChangeMultiDish,
        /// <summary>
        /// 正餐延迟下单
        /// </summary>
        OrderMutilDish,
        /// <summary>
        /// 加同款
        /// </summary>
        AddSameDish,
        /// <summary>
        /// 加急下单
        /// </summary>
        IsUrgent,
        /// <summary>
        /// 延迟下单
        /// </summary>
        PartOrderDish,
        /// <summary>
        /// 普通下单
        /// </summary>
        NormalOrder,
        /// <summary>
        /// 后付款
        /// </summary>
        PostPay,
        /// <summary>
        /// 条码扫描
        /// </summary>
        BarcodeScan,
        /// <summary>
        /// 扫码支付
        /// </summary>
        QrCodePay,
        /// <summary>
        /// 分组下单
        /// </summary>
        GroupSaveOrder,
        /// <summary>
        /// 切换页面
        /// </summary>
        ChangePage,
        /// <summary>
        /// 去结账页
        /// </summary>
        ToCheckOutPage,
        /// <summary>
        /// 会员卡信息变更
        /// </summary>
        CardInfoChange,
        /// <summary>
        /// 选择订单费用
        /// </summary>
        OnOrderFeeSelect,
    }
}
