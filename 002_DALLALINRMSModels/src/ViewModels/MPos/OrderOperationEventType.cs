namespace DALLALIN.RMS.Models.ViewModels.MPos;
/// <summary>
/// 订单操作行为类型
/// </summary>
public enum OrderOperationEventType
{
    /// <summary>
    /// 补打留台单
    /// </summary>
    ReprintTableBill = 1,
    /// <summary>
    /// 换台
    /// </summary>
    ChangeTable = 4,
    /// <summary>
    /// 合台/并台
    /// </summary>
    MergeOrder = 5,
    /// <summary>
    /// 锁台
    /// </summary>
    LockTable = 7,
    /// <summary>
    /// 整单折扣
    /// </summary>
    WholeOrderDiscount = 8,
    /// <summary>
    /// 免单
    /// </summary>
    FreeOrder = 9,
    /// <summary>
    /// 预结
    /// </summary>
    PreSettle = 10,
    /// <summary>
    /// 打印预结单
    /// </summary>
    PrintPreSettleBill = 11,
    /// <summary>
    /// 作废
    /// </summary>
    RevokeOrder = 12,
    /// <summary>
    /// 备注
    /// </summary>
    EditOrderRemark = 13,
    /// <summary>
    /// 使用店铺优惠
    /// </summary>
    UsePromoActivity = 14,
    /// <summary>
    /// 取消使用店铺优惠
    /// </summary>
    CancelUsePromoActivity = 15,
    /// <summary>
    /// 打印预点单
    /// </summary>
    PrintPreOrder = 16,
    /// <summary>
    /// 取消整单折扣
    /// </summary>
    CancelWholeOrderDiscount = 17,
    /// <summary>
    /// 团购码点菜
    /// </summary>
    GroupCouponOrderDish = 18,
    /// <summary>
    /// 备餐打印
    /// </summary>
    PrepareAmount = 19,
    /// <summary>
    /// 抹零
    /// </summary>
    ManualRoundoff = 20,
    /// <summary>
    /// 会员价变更
    /// </summary>
    UseOrCancelMemberPrice = 21,
    /// <summary>
    /// 会员日变更
    /// </summary>
    UseOrCancelMemberDay = 22,
    /// <summary>
    /// 组单
    /// </summary>
    GroupOrder = 23,
    /// <summary>
    /// 取消组单
    /// </summary>
    CancelGroupOrder = 24,
    /// <summary>
    /// 组单调整
    /// </summary>
    ChangeGroupOrder = 25,
    /// <summary>
    /// 零食挂单
    /// </summary>
    SnackHangOrder = 26,
    /// <summary>
    /// 订金
    /// </summary>
    Deposit = 27,
    /// <summary>
    /// 撤销优惠
    /// </summary>
    RevokePromo = 28,
    /// <summary>
    /// 照片墙点数
    /// </summary>
    PhotoCountSticks = 29,
    换桌 = ChangeTable, // 同 ChangeTable
    并单 = MergeOrder, // 同 MergeOrder
    预结 = PreSettle, // 同 PreSettle
    打印预结单 = PrintPreSettleBill, // 同 PrintPreSettleBill
    作废 = RevokeOrder, // 同 RevokeOrder
    设置表头 = EditOrderRemark, // 同 EditOrderRemark
    手动选择促销活动 = UsePromoActivity, // 同 UsePromoActivity
    清除促销活动 = CancelUsePromoActivity, // 同 CancelUsePromoActivity
    打印预览单 = PrintPreOrder, // 同 PrintPreOrder
    清除整单打折 = CancelWholeOrderDiscount, // 同 CancelWholeOrderDiscount
    整单打折 = WholeOrderDiscount, // 同 WholeOrderDiscount
    整单免单 = FreeOrder, // 同 FreeOrder
    抹零 = ManualRoundoff, // 同 ManualRoundoff
    清除会员价 = UseOrCancelMemberPrice, // 同 UseOrCancelMemberPrice
    清空会员日 = UseOrCancelMemberDay, // 同 UseOrCancelMemberDay
    联台 = GroupOrder, // 同 GroupOrder
    取消联台 = CancelGroupOrder, // 同 CancelGroupOrder
    修改联台 = ChangeGroupOrder, // 同 ChangeGroupOrder
    撤销促销活动 = RevokePromo, // 同 RevokePromo
    补打小票 = ReprintTableBill, // 同 ReprintTableBill
    解锁 = LockTable, // 同 LockTable
}
