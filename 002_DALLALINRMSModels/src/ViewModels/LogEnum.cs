using System.ComponentModel;

namespace DALLALIN.RMS.Models.ViewModels
{
    /// <summary>
    /// Each LogType value becomes the leading part of every LogOperationType code, so the type is
    /// recovered from a code by integer division by 1000000. POS is zero, and the formulas add one
    /// so its codes start at 1000000 rather than collapsing into the bare offsets.
    /// </summary>
    public enum LogType
    {
        /// <summary>
        /// This label is read through DescriptionAttribute and shown as the system name, so editing
        /// the text changes what is displayed without changing the stored number.
        /// </summary>
        [Description("前台系统")]
        POS = 0,
    }


    public enum LogOperationType
    {
        /// <summary>
        /// 开台
        /// </summary>
        [Description("开台")]
        OpenTable = ((int)LogType.POS + 1) * 1000000 + 11000,
        /// <summary>
        /// 修改订单信息
        /// </summary>
        [Description("修改订单信息")]
        ModifyTableHead = ((int)LogType.POS + 1) * 1000000 + 11002,
        /// <summary>
        /// 联台
        /// </summary>
        [Description("联台")]
        CombineTable = ((int)LogType.POS + 1) * 1000000 + 11003,
        /// <summary>
        /// 取消联台
        /// </summary>
        [Description("取消联台")]
        CancelCombineTable = ((int)LogType.POS + 1) * 1000000 + 11004,
        /// <summary>
        /// 拼台
        /// </summary>
        [Description("拼桌")]
        SplitTable = ((int)LogType.POS + 1) * 1000000 + 11007,
        /// <summary>
        /// 换台
        /// </summary>
        [Description("换台")]
        ChangeTable = ((int)LogType.POS + 1) * 1000000 + 11009,
        /// <summary>
        /// 作废台位
        /// </summary>
        [Description("作废订单")]
        CancelOrder = ((int)LogType.POS + 1) * 1000000 + 11010,
        /// <summary>
        /// 锁台
        /// </summary>
        [Description("锁台")]
        LockOrder = ((int)LogType.POS + 1) * 1000000 + 11011,
        /// <summary>
        /// 取消锁台
        /// </summary>
        [Description("取消锁台")]
        CancelLockOrder = ((int)LogType.POS + 1) * 1000000 + 11012,
        /// <summary>
        /// 并台
        /// </summary>
        [Description("并台")]
        MergeOrder = ((int)LogType.POS + 1) * 1000000 + 11013,
        /// <summary>
        /// 下单
        /// </summary>
        [Description("下单")]
        OrderDishes = ((int)LogType.POS + 1) * 1000000 + 51000,
        /// <summary>
        /// 退菜
        /// </summary>
        [Description("退菜")]
        ReturnDishes = ((int)LogType.POS + 1) * 1000000 + 51001,
        /// <summary>
        /// 取消退菜
        /// </summary>
        [Description("取消退菜")]
        CancelReturnDishes = ((int)LogType.POS + 1) * 1000000 + 51002,
        /// <summary>
        /// 赠菜
        /// </summary>
        [Description("赠送")]
        GiveDishes = ((int)LogType.POS + 1) * 1000000 + 51003,
        /// <summary>
        /// 取消赠菜
        /// </summary>
        [Description("取消赠送")]
        CancelGiveDishes = ((int)LogType.POS + 1) * 1000000 + 51004,
        /// <summary>
        /// 单品减免
        /// </summary>
        [Description("单品减免")]
        SingleItemReduce = ((int)LogType.POS + 1) * 1000000 + 51005,
        /// <summary>
        /// 取消单品减免
        /// </summary>
        [Description("取消单品减免")]
        CancelSingleItemReduce = ((int)LogType.POS + 1) * 1000000 + 51006,
        /// <summary>
        /// 单品折扣
        /// </summary>
        [Description("单品折扣")]
        SingleItemDiscount = ((int)LogType.POS + 1) * 1000000 + 51007,
        /// <summary>
        /// 取消单品折扣
        /// </summary>
        [Description("取消单品折扣")]
        CancelSingleItemDiscount = ((int)LogType.POS + 1) * 1000000 + 51008,
        /// <summary>
        /// 会员登录
        /// </summary>
        [Description("会员登陆")]
        MemberLogin = ((int)LogType.POS + 1) * 1000000 + 51009,
        /// <summary>
        /// 会员退出登录
        /// </summary>
        [Description("会员退出登陆")]
        MemberLogout = ((int)LogType.POS + 1) * 1000000 + 51010,
        /// <summary>
        /// 转菜
        /// </summary>
        [Description("移菜")]
        ItemSwitchOrder = ((int)LogType.POS + 1) * 1000000 + 51011,
        /// <summary>
        /// 菜品单价变更
        /// </summary>
        [Description("改价")]
        ChangeDishPrice = ((int)LogType.POS + 1) * 1000000 + 51012,
        /// <summary>
        /// 菜品称重
        /// </summary>
        [Description("称重")]
        DishWeight = ((int)LogType.POS + 1) * 1000000 + 51013,
        /// <summary>
        /// 催菜
        /// </summary>
        [Description("催菜")]
        ReminderDish = ((int)LogType.POS + 1) * 1000000 + 51014,
        /// <summary>
        /// 单品起菜
        /// </summary>
        [Description("单品起菜")]
        SingleItemCallUp = ((int)LogType.POS + 1) * 1000000 + 51018,
        /// <summary>
        /// 类别起菜
        /// </summary>
        [Description("类别起菜")]
        DishTypeCallUp = ((int)LogType.POS + 1) * 1000000 + 51019,
        /// <summary>
        /// 整单起菜
        /// </summary>
        [Description("整单起菜")]
        WholeOrderCallUp = ((int)LogType.POS + 1) * 1000000 + 51020,
        /// <summary>
        /// 取消整单外带
        /// </summary>
        [Description("取消整单外带")]
        RemoveAllShopCartPackingBox = ((int)LogType.POS + 1) * 1000000 + 51023,
        /// <summary>
        /// 免单
        /// </summary>
        [Description("免单")]
        FreeOrder = ((int)LogType.POS + 1) * 1000000 + 51024,
        /// <summary>
        /// 预结
        /// </summary>
        [Description("预结")]
        Prepay = ((int)LogType.POS + 1) * 1000000 + 101000,
        /// <summary>
        /// 撤销预结
        /// </summary>
        [Description("撤销预结")]
        CanacelPrepay = ((int)LogType.POS + 1) * 1000000 + 101001,
        /// <summary>
        /// 付款
        /// </summary>
        [Description("付款")]
        Pay = ((int)LogType.POS + 1) * 1000000 + 101002,
        /// <summary>
        /// 退款
        /// </summary>
        [Description("退款")]
        RefundAmount = ((int)LogType.POS + 1) * 1000000 + 101003,
        /// <summary>
        /// 使用优惠券
        /// </summary>
        [Description("使用优惠券")]
        UseCoupon = ((int)LogType.POS + 1) * 1000000 + 101004,
        /// <summary>
        /// 撤销使用优惠券
        /// </summary>
        [Description("撤销使用优惠券")]
        CancelUseCoupon = ((int)LogType.POS + 1) * 1000000 + 101005,
        /// <summary>
        /// 订金换桌
        /// </summary>
        [Description("订金换桌")]
        DespoistSwitchOrder = ((int)LogType.POS + 1) * 1000000 + 101006,
        /// <summary>
        /// 结账
        /// </summary>
        [Description("结账")]
        Settle = ((int)LogType.POS + 1) * 1000000 + 101007,
        /// <summary>
        /// 反结账
        /// </summary>
        [Description("反结账")]
        ReSettle = ((int)LogType.POS + 1) * 1000000 + 101008,
        /// <summary>
        /// 整单减免
        /// </summary>
        [Description("整单减免")]
        WholeOrderReduce = ((int)LogType.POS + 1) * 1000000 + 101009,
        /// <summary>
        /// 撤销整单减免
        /// </summary>
        [Description("取消整单减免")]
        CancelWholeOrderReduce = ((int)LogType.POS + 1) * 1000000 + 101010,
        /// <summary>
        /// 整单折扣
        /// </summary>
        [Description("整单折扣")]
        WholeOrderDiscount = ((int)LogType.POS + 1) * 1000000 + 101011,
        /// <summary>
        /// 撤销整单折扣
        /// </summary>
        [Description("取消整单折扣")]
        CancelWholeOrderDiscount = ((int)LogType.POS + 1) * 1000000 + 101012,
        /// <summary>
        /// 清除会员优惠
        /// </summary>
        [Description("清除会员优惠")]
        ClearMemberActivity = ((int)LogType.POS + 1) * 1000000 + 101013,
        /// <summary>
        /// 添加促销活动
        /// </summary>
        [Description("添加促销活动")]
        AddPromotionActivity = ((int)LogType.POS + 1) * 1000000 + 101014,
        /// <summary>
        /// 撤销促销活动
        /// </summary>
        [Description("移除促销活动")]
        RemovePromotionActivity = ((int)LogType.POS + 1) * 1000000 + 101015,
        /// <summary>
        /// 删除桌台费
        /// </summary>
        [Description("移除服务费")]
        RemoveOrderServiceFee = ((int)LogType.POS + 1) * 1000000 + 101016,
        /// <summary>
        /// 修改计时状态
        /// </summary>
        [Description("修改计时状态")]
        ChangeTimeServiceFeeStatus = ((int)LogType.POS + 1) * 1000000 + 101017,
        /// <summary>
        /// 修改服务费金额
        /// </summary>
        [Description("修改服务费金额")]
        ChangeServieFeeOriginAmount = ((int)LogType.POS + 1) * 1000000 + 101018,
        /// <summary>
        /// 添加服务费
        /// </summary>
        [Description("添加服务费")]
        AddServieFee = ((int)LogType.POS + 1) * 1000000 + 101019,
        /// <summary>
        /// 拆菜
        /// </summary>
        [Description("拆菜")]
        SplitItem = ((int)LogType.POS + 1) * 1000000 + 101020,
        /// <summary>
        /// 手动抹零
        /// </summary>
        [Description("手动抹零")]
        ManualRoundOff = ((int)LogType.POS + 1) * 1000000 + 101021,
        /// <summary>
        /// 退单
        /// </summary>
        [Description("退单")]
        ReturnOrder = ((int)LogType.POS + 1) * 1000000 + 101022,
        /// <summary>
        /// 修改押金金额
        /// </summary>
        [Description("修改押金金额")]
        ChangeDepositOriginAmount = ((int)LogType.POS + 1) * 1000000 + 101023,
        /// <summary>
        /// 测试单标记
        /// </summary>
        [Description("标记测试单")]
        MakingTest = ((int)LogType.POS + 1) * 1000000 + 201000,
        /// <summary>
        /// 取消测试单
        /// </summary>
        [Description("取消测试单")]
        CancelMakingTest = ((int)LogType.POS + 1) * 1000000 + 201001,
        /// <summary>
        /// 开发票
        /// </summary>
        [Description("开发票")]
        OpenInvoice = ((int)LogType.POS + 1) * 1000000 + 201002,
        /// <summary>
        /// 发票冲红
        /// </summary>
        [Description("发票冲红")]
        InvoiceFlushRed = ((int)LogType.POS + 1) * 1000000 + 201003,
        [Description("会员卡套餐记录开具会员卡发票")] 会员卡套餐记录开具会员卡发票 = ((int)LogType.POS + 1) * 1000000 + 201004,
        [Description("会员卡套餐记录作废会员卡发票")] 会员卡套餐记录作废会员卡发票 = ((int)LogType.POS + 1) * 1000000 + 201005,
        /// <summary>
        /// 订单申请开票
        /// </summary>
        [Description("订单申请开票")]
        PosOrderApplyInvoiceAdd = ((int)LogType.POS + 1) * 1000000 + 201006,
        /// <summary>
        /// 订单开票退回
        /// </summary>
        [Description("订单开票退回")]
        PosOrderApplyInvoiceBack = ((int)LogType.POS + 1) * 1000000 + 201007,
        /// <summary>
        /// 挂账
        /// </summary>
        [Description("挂账")]
        Credit = ((int)LogType.POS + 1) * 1000000 + 401010,
        /// <summary>
        /// 挂账还款
        /// </summary>
        [Description("挂账还款")]
        CreditRepayment = ((int)LogType.POS + 1) * 1000000 + 401020,
        /// <summary>
        /// 挂账撤销
        /// </summary>
        [Description("挂账撤销")]
        CreditCancel = ((int)LogType.POS + 1) * 1000000 + 401030,
        /// <summary>
        /// 挂账还款撤销
        /// </summary>
        [Description("挂账还款撤销")]
        CreditRepaymentCancel = ((int)LogType.POS + 1) * 1000000 + 401040,
        /// <summary>
        /// 新增挂账客户
        /// </summary>
        [Description("新增挂账客户")]
        CreditAddCustomer = ((int)LogType.POS + 1) * 1000000 + 401050,
        /// <summary>
        /// 补打厨房单
        /// </summary>
        [Description("补打后厨单")]
        RePrintKitBill = ((int)LogType.POS + 1) * 1000000 + 451000,
        /// <summary>
        /// 补打留台单
        /// </summary>
        [Description("补打留台单")]
        RePrintTableBill = ((int)LogType.POS + 1) * 1000000 + 451001,
        /// <summary>
        /// 菜品沽清
        /// </summary>
        [Description("沽清")]
        SaleOut = ((int)LogType.POS + 1) * 1000000 + 251000,
        /// <summary>
        /// 取消沽清
        /// </summary>
        [Description("取消沽清")]
        CancelSaleOut = ((int)LogType.POS + 1) * 1000000 + 251001,
        /// <summary>
        /// 日结
        /// </summary>
        [Description("日结")]
        DaySettlement = ((int)LogType.POS + 1) * 1000000 + 601000,
        /// <summary>
        /// 交班
        /// </summary>
        [Description("交班")]
        Handover = ((int)LogType.POS + 1) * 1000000 + 501000,
        /// <summary>
        /// 新增预订
        /// </summary>
        [Description("新增预订")]
        AddBook = ((int)LogType.POS + 1) * 1000000 + 301000,
        /// <summary>
        /// 修改预订
        /// </summary>
        [Description("修改预订")]
        ModifyBook = ((int)LogType.POS + 1) * 1000000 + 301001,
        /// <summary>
        /// 取消预订
        /// </summary>
        [Description("取消预订")]
        CancelBook = ((int)LogType.POS + 1) * 1000000 + 301002,
        /// <summary>
        /// 预订入座
        /// </summary>
        [Description("预订入座")]
        BookToOrder = ((int)LogType.POS + 1) * 1000000 + 301003,
        /// <summary>
        /// 订金收款
        /// </summary>
        [Description("订金收款")]
        DepositPay = ((int)LogType.POS + 1) * 1000000 + 551000,
        /// <summary>
        /// 订金退款
        /// </summary>
        [Description("订金退款")]
        DepositRefund = ((int)LogType.POS + 1) * 1000000 + 551001,
        /// <summary>
        /// 订金结转收入
        /// </summary>
        [Description("订金结转")]
        DepositTurnIncome = ((int)LogType.POS + 1) * 1000000 + 551002,

        //外卖管理相关
        /// <summary>
        /// 接单
        /// </summary>
        [Description("接单")]
        TakeoutAccept = ((int)LogType.POS + 1) * 1000000 + 701010,
        /// <summary>
        /// 拒单
        /// </summary>
        [Description("拒单")]
        TakeoutReject = ((int)LogType.POS + 1) * 1000000 + 701020,
        /// <summary>
        /// 制作完成
        /// </summary>
        [Description("制作完成")]
        TakeoutCompleteCooking = ((int)LogType.POS + 1) * 1000000 + 701030,
        /// <summary>
        /// 确认出餐
        /// </summary>
        [Description("确认出餐")]
        TakeoutConfirmMeal = ((int)LogType.POS + 1) * 1000000 + 701040,
        /// <summary>
        /// 同意退单
        /// </summary>
        [Description("同意退单")]
        TakeoutAgreeRefund = ((int)LogType.POS + 1) * 1000000 + 701050,
        /// <summary>
        /// 拒绝退单
        /// </summary>
        [Description("拒绝退单")]
        TakeoutRejectRefund = ((int)LogType.POS + 1) * 1000000 + 701051,
        /// <summary>
        /// 寄存
        /// </summary>
        [Description("寄存")]
        WineSave = ((int)LogType.POS + 1) * 1000000 + 751010,
        /// <summary>
        /// 新增寄存位置
        /// </summary>
        [Description("新增寄存位置")]
        WineSave_AddLocation = ((int)LogType.POS + 1) * 1000000 + 751011,
        /// <summary>
        /// 新增寄存效期标签
        /// </summary>
        [Description("新增寄存效期标签")]
        WineSave_AddExpriedLab = ((int)LogType.POS + 1) * 1000000 + 751012,
        /// <summary>
        /// 寄存取出
        /// </summary>
        [Description("寄存取出")]
        WineTakeOut = ((int)LogType.POS + 1) * 1000000 + 751020,
        /// <summary>
        /// 登录
        /// </summary>
        [Description("登录")]
        Login = ((int)LogType.POS + 1) * 1000000 + 991000,
        /// <summary>
        /// 登出
        /// </summary>
        [Description("登出")]
        Logout = ((int)LogType.POS + 1) * 1000000 + 991001,
        /// <summary>
        /// 注销
        /// </summary>
        [Description("注销")]
        Logoff = ((int)LogType.POS + 1) * 1000000 + 991002,
        /// <summary>
        /// 同 Login（登录）
        /// </summary>
        [Description("登录")]
        _1991000 = Login,
        /// <summary>
        /// 同 CancelBook
        /// </summary>
        [Description("取消预订")]
        取消预订 = CancelBook,
    }
}
