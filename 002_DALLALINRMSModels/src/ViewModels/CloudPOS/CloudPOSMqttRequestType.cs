namespace DALLALIN.RMS.Models.ViewModels.CloudPOS;

/// <summary>
/// 云pos mqtt请求类型
/// </summary>
public enum CloudPOSMqttRequestType
{
    /// <summary>
    /// 获取门店配置
    /// </summary>
    GetShopConfigInfo = 1,
    /// <summary>
    /// 加载底层缓存数据
    /// </summary>
    LoadBaseDataCache = 2,
    /// <summary>
    /// 查看所有的桌台信息
    /// </summary>
    ShowDiningTableListByMpos = 3,
    /// <summary>
    /// 获取楼层信息
    /// </summary>
    FindFloors = 4,
    /// <summary>
    /// 强制解锁桌台
    /// </summary>
    ForceUnLockTable = 5,
    /// <summary>
    /// 开台
    /// </summary>
    OpenTableByMPOS = 7,
    /// <summary>
    /// 读取订单信息
    /// </summary>
    LoadOrderDishDatas = 8,
    /// <summary>
    /// 保存菜品订单
    /// </summary>
    SaveOrderDishes = 9,
    /// <summary>
    /// 获取营业时间段
    /// </summary>
    GetAllBusinessTimeSpan = 10,
    /// <summary>
    /// 保存结算订单菜品
    /// </summary>
    SaveSettleOrderDishes = 11,
    /// <summary>
    /// 撤单
    /// </summary>
    CancelTable = 12,
    /// <summary>
    /// 预定开台
    /// </summary>
    OpenTableForBookInfo = 13,
    /// <summary>
    /// 清台
    /// </summary>
    CleanUpTable = 14,
    /// <summary>
    /// 保存预定
    /// </summary>
    SaveTableBookByMPOS = 15,
    /// <summary>
    /// 预结账单
    /// </summary>
    PreBilledOrder = 16,
    /// <summary>
    /// 检查是否可以执行修改订单信息
    /// </summary>
    CheckModifyTableHeaderData = 17,
    /// <summary>
    /// 订单信息修改
    /// </summary>
    ModifyTableHeaderByMPOS = 18,
    /// <summary>
    /// 查询可以行换台的桌台
    /// </summary>
    QueryCanUseChangeOrderTable = 19,
    /// <summary>
    /// 打印留台单
    /// </summary>
    PrintTableBillByMPOS = 20,
    /// <summary>
    /// 执行换台
    /// </summary>
    ChangeOrderTable = 21,
    /// <summary>
    /// 发起合并
    /// </summary>
    AddTableOrders = 22,
    /// <summary>
    /// 获取需要换菜的菜品信息
    /// </summary>
    GetChangeDishInfoByOrderId = 23,
    /// <summary>
    /// 换菜
    /// </summary>
    ChangeDishTable = 24,
    /// <summary>
    /// 查询需要称重的菜品
    /// </summary>
    FindNeedWeightDishes = 25,
    /// <summary>
    /// 称重
    /// </summary>
    ConfirmWeightDishes = 26,
    /// <summary>
    /// 移菜
    /// </summary>
    MPosCutTable = 27,
    /// <summary>
    /// 获取原因列表
    /// </summary>
    GetReasonList = 28,
    /// <summary>
    /// 赠菜
    /// </summary>
    SetOrCanelFreeDish = 29,
    /// <summary>
    /// 退菜
    /// </summary>
    ReturnDish = 30,
    /// <summary>
    /// 查询已点菜
    /// </summary>
    GetAlreadyOrderedDishes = 31,
    /// <summary>
    /// 二次确认
    /// </summary>
    GetReasonConfirm = 32,
    /// <summary>
    /// 改价
    /// </summary>
    ChangeOrderDishPrice = 33,
    /// <summary>
    /// 起菜
    /// </summary>
    TakeOrderDishes = 34,
    /// <summary>
    /// 常用折扣
    /// </summary>
    GetOftenDiscounts = 35,
    /// <summary>
    /// 菜品折扣
    /// </summary>
    SetDishDiscount = 36,
    /// <summary>
    /// 计算支付小计信息
    /// </summary>
    CalculateMemberSettleAmount = 37,
    /// <summary>
    /// 解锁桌台
    /// </summary>
    UnLockTable = 38,
    /// <summary>
    /// 按整单解锁桌台
    /// </summary>
    UnLockTableByWholeOrderId = 39,
    /// <summary>
    /// 获取类型起菜数据
    /// </summary>
    GetDishTypeTakeUpData = 40,
    /// <summary>
    /// 按照菜品类型起菜
    /// </summary>
    TakeOrderDishByDishType = 41,
    /// <summary>
    /// 获取预结单二维码
    /// </summary>
    GetPrepayBillQr = 42,
    /// <summary>
    /// 设置菜品完成
    /// </summary>
    SetFinishOrderDish = 43,
    /// <summary>
    /// 获取沽清菜品列表
    /// </summary>
    GetDishListForSaleOut = 44,
    /// <summary>
    /// 菜品沽清
    /// </summary>
    DishSaleOut = 45,
    /// <summary>
    /// 设置手动抹零金额
    /// </summary>
    SetManualCutMoney = 46,
    /// <summary>
    /// 根据订单金额获取所有的折扣方案信息
    /// </summary>
    GetDiscountSchemes = 47,
    /// <summary>
    /// 使用折扣方案
    /// </summary>
    ApplyDiscountScheme = 48,
    /// <summary>
    /// 使用折扣
    /// </summary>
    ApplyDiscount = 49,
    /// <summary>
    /// 验证团购码
    /// </summary>
    CheckGrouponCode = 50,
    /// <summary>
    /// 使用团购
    /// </summary>
    UseGrouponCode = 51,
    /// <summary>
    /// 获取所有的订单日志
    /// </summary>
    GetTableOrderLogList = 52,
    /// <summary>
    /// 催菜
    /// </summary>
    ReminderDish = 53,
    /// <summary>
    /// 整单催菜
    /// </summary>
    ReminderWholeOrder = 54,
    /// <summary>
    /// 合并和并台公用
    /// </summary>
    MergeTable = 55,
    /// <summary>
    /// 会员储值卡刷卡
    /// </summary>
    SetMemberCard = 100,
    /// <summary>
    /// 获取结账信息
    /// </summary>
    GetSettleInfo = 101,
    /// <summary>
    /// 去结账
    /// </summary>
    SettlePayment = 102,
    /// <summary>
    /// 清除所有的结账项
    /// </summary>
    ClearSettlePaymentItem = 103,
    /// <summary>
    /// 提交结账
    /// </summary>
    SubmitSettle = 104,
    /// <summary>
    /// 查询消费付款结账
    /// </summary>
    GetConsumptionPaySettle = 105,
    /// <summary>
    /// 发起在线支付
    /// </summary>
    BeginOnlinePay = 106,
    /// <summary>
    /// 验证在线支付结果
    /// </summary>
    CheckOnlinePayResult = 107,
    /// <summary>
    /// 查询预定信息
    /// </summary>
    FindTableBookOrderList = 108,
    /// <summary>
    /// 预定入座
    /// </summary>
    BookTableSeat = 118,
    /// <summary>
    /// 检查取消赠菜权限
    /// </summary>
    CheckSetOrCancelFreeDishRight = 119,
    /// <summary>
    /// 查看可以复制点菜的桌台
    /// </summary>
    QueryCanCopyOrderDishTable = 120,
    /// <summary>
    /// 查询已点菜详细
    /// </summary>
    QueryOrderDishes = 121,
    /// <summary>
    /// 心跳
    /// </summary>
    HeartBeat = 99999
}
