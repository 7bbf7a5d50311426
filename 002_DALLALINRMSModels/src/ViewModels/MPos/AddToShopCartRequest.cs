/*
 * Request and result shapes for the mobile point-of-sale calls covering the cart, dish operations,
 * checkout and the order list, grouped around MPosOrderContextType. Most bill-bound requests pair
 * a ConsumptionId with an OrderContextType that starts at Restaurant, so a caller that never sets
 * it gets the restaurant flow. The Snack* variants drop both fields and carry only their payload.
 * Dish operations travel as one DishOperationRequest: an integer OperationType next to a text
 * OperationParam. The *Param classes below hold per-operation fields, several of them inheriting
 * Remark from DishOperationRemarkParam. The order-list pair supports full or incremental fetches
 * keyed by a version string.
 */
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// Members are numbered explicitly, so reordering them does not change the integer a serialized
    /// value carries. Renumbering a member would.
    /// </summary>
    public enum MPosOrderContextType
    {
        Restaurant = 0,   // 餐厅主流程（桌台才读取配置，门店取默认）
        Snack      = 1,   // 门店主流程（门店读取配置，桌台取默认）
        /// <summary>
        /// FastFoot is an alias with the same value 1 as Snack. The two compare equal, cannot be
        /// told apart once stored as an integer, and cannot appear as separate cases in one switch.
        /// </summary>
        FastFoot   = Snack, // 快餐：同门店主流程（下单走快餐保存，不通知桌台刷新）
        // 以下上下文终端不会上送（请求只带 0/1），各接口据此判断是否跳过通知桌台刷新
        EatIn = 2,   // 堂食用券
        Buffet = 3,   // 自助餐订金支付
        SnackIncomplete = 4,   // 未完成的快餐单撤销支付
        Takeout = 5,   // 外卖服务费
        PreviewOrder = 6,   // 预览单结账
        DrawerOrderContext = 7,   // 快餐抽屉单保存（GetConsumptionServiceAsync 固定传入）
        Shopping = 8,   // 购物车订单操作
        DepositOrder = 9,   // 订金单退预付款
        Extra = 10,  // 押金附加单
        AfterPayment = 11,  // 付款后押金
        DineInBookingFirstAdd = 12,  // 预订首次加菜结账
        下单车 = 13,  // 下单车清空购物车
        美团 = 14,  // 美团订单修改
    }

    /// <summary>
    /// ConsumptionId picks the bill, and CartContent carries the whole cart as one string.
    /// </summary>
    public class AddToShopCartRequest
    {
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 上下文类型：0=餐厅主流程（桌台读配置）  1=门店主流程（门店读配置）
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
        public string CartContent { get; set; }
    }

    /// <summary>
    /// Carries only the cart string. Unlike AddToShopCartRequest, it has no bill id and no context
    /// field.
    /// </summary>
    public class SnackAddToShopCartRequest
    {
        public string CartContent { get; set; }
    }

    /// <summary>
    /// OrderLogic carries an OrderLogicResult from the amount-logic namespace, and Msg is a
    /// separate text field.
    /// </summary>
    public class AddToShopCartResult
    {
        public OrderLogicResult OrderLogic { get; set; }
        public string Msg { get; set; }
    }

    /// <summary>
    /// Identifies the cart line by its GroupUniFlag string. ChangeNum is a decimal, so fractional
    /// quantities such as 0.5 can be expressed.
    /// </summary>
    public class ChangeShopCartItemNumRequest
    {
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 上下文类型：0=餐厅主流程（桌台读配置）  1=门店主流程（门店读配置）
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
        public string GroupUniFlag { get; set; }
        public decimal ChangeNum { get; set; }
    }

    public class SnackChangeShopCartItemNumRequest
    {
        public string GroupUniFlag { get; set; }
        public decimal ChangeNum { get; set; }
    }

    /// <summary>
    /// DishKeys starts as an empty list, so a request that omits it arrives with zero keys rather
    /// than null.
    /// </summary>
    public class BatchDeleteCartItemsRequest
    {
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 上下文类型：0=餐厅主流程（桌台读配置）  1=门店主流程（门店读配置）
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
        public List<string> DishKeys { get; set; } = new List<string>();
    }
    /// <summary>
    /// 临时点餐备注请求
    /// </summary>
    public class SaveTempCookingListRequest
    {
        public List<BusinessLogicCommon.BizJosnConfig.POS.TempCookingVModel> TempCookingList { get; set; } = new List<BusinessLogicCommon.BizJosnConfig.POS.TempCookingVModel>();
    }
    /// <summary>
    /// 临时点餐备注响应
    /// </summary>
    public class SaveTempCookingListResult
    {
        public List<BusinessLogicCommon.BizJosnConfig.POS.TempCookingVModel> TempCookingList { get; set; } = new List<BusinessLogicCommon.BizJosnConfig.POS.TempCookingVModel>();
    }

    /// <summary>
    /// DataKeys lists what the client already holds, and LastSyncTimeMap maps a key string to a
    /// time. Both start empty.
    /// </summary>
    public class BaseDataCacheSyncRequest
    {
        /// <summary>
        /// 本地已经具备的基础业务数据权重
        /// </summary>
        public List<string> DataKeys { get; set; } = new List<string>();
        /// <summary>
        /// 各业务类型的
        /// </summary>
        public Dictionary<string, DateTime> LastSyncTimeMap { get; set; } = new Dictionary<string, DateTime>();
    }

    /// <summary>
    /// Returns a per-key sync time map alongside Data, a single string that defaults to empty
    /// rather than null.
    /// </summary>
    public class BaseDataCacheSyncResult
    {
        public Dictionary<string, DateTime> DataKeyLastSyncTimeMap { get; set; } = new Dictionary<string, DateTime>();
        public string Data { get; set; } = string.Empty;
    }


    /// <summary>
    /// Names the commission staff member by StaffId for the dishes in DishKeys on one bill.
    /// </summary>
    public class ChangeCommissionStaffRequest
    {
        public long ConsumptionId { get; set; }

        public long StaffId { get; set; }
        /// <summary>
        /// 上下文类型：0=餐厅主流程（桌台读配置）  1=门店主流程（门店读配置）
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
        public List<string> DishKeys { get; set; } = new List<string>();
    }

    /// <summary>
    /// Adds the bill id and the context on top of the inherited order-info fields.
    /// </summary>
    public class ChangeOrderInfoRequest : StandartChangeOrderInfoParamVModel
    {
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 上下文类型：0=餐厅主流程（桌台读配置）  1=门店主流程（门店读配置）
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
    }

    /// <summary>
    /// Names the source order and bill plus a target TableId. The matching result reports only a
    /// Success flag.
    /// </summary>
    public class ChangeOrderTableRequest
    {
        public long FromOrderId { get; set; }
        public long FromConsumptionId { get; set; }
        public long TableId { get; set; }
    }

    public class ChangeOrderTableResult
    {
        public bool Success { get; set; }
    }

    public class CheckUserLastLoginRequest
    {
        public string SessionId { get; set; }
        public string StaffSerial { get; set; }
    }

    public class ClearTableRequest
    {
        public long ConsumptionId { get; set; }
    }

    //结账
    public class ConsumptionScanPayRequest
    {
        /// <summary>
        /// Amount is the sum to charge, and BarCode is the scanned payment code.
        /// </summary>
        public long ConsumptionId { get; set; }
        /// <summary>
        /// 上下文类型：0=餐厅主流程（桌台读配置）  1=门店主流程（门店读配置）
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
        public decimal Amount { get; set; }
        public string BarCode { get; set; }
        /// <summary>
        /// 条码查询会员产生的会员抵扣金额
        /// </summary>
        public bool QueryMemberByPayCode { get; set; }
    }

    /// <summary>
    /// PayInfoId matches the PayInfoId field of ConsumptionScanPayQueryRequest, which pairs it with
    /// ConsumptionId.
    /// </summary>
    public class ConsumptionScanPayResult
    {
        public long PayInfoId { get; set; }
        public int PayStatus { get; set; }
        public string PayNo { get; set; }
        /// <summary>
        /// 扫码付款查询接口错误码，PaySuccess/NeedPassword/PayError=0
        /// </summary>
        public int ErrorCode { get; set; }
        /// <summary>
        /// 错误描述
        /// </summary>
        public string ErrorMessage { get; set; }
    }

    public class ConsumptionScanPayQueryRequest
    {
        public long ConsumptionId { get; set; }
        public long PayInfoId { get; set; }
    }

    /// <summary>
    /// 菜品操作
    /// </summary>
    public class DishOperationRequest
    {
        /// <summary>
        /// Carries both ConsumptionId and OrderId and applies the operation chosen by the integer
        /// OperationType to the dishes in DishKeys.
        /// </summary>
        public long ConsumptionId { get; set; }
        public long OrderId { get; set; }
        /// <summary>
        /// 上下文类型：0=餐厅主流程（桌台读配置）  1=门店主流程（门店读配置）
        /// </summary>
        public MPosOrderContextType OrderContextType { get; set; } = MPosOrderContextType.Restaurant;
        public List<string> DishKeys { get; set; } = new List<string>();
        public int OperationType { get; set; }
        /// <summary>
        /// Plain text whose content depends on the operation; no type is bound to it here.
        /// </summary>
        public string OperationParam { get; set; }
    }

    public class DishOperationRemarkParam
    {
        public string Remark { get; set; }
    }

    /// <summary>
    /// PrintKitBill defaults to true, so a return prints the kitchen ticket unless the caller
    /// explicitly sends false.
    /// </summary>
    public class DishOperationReturnParam : DishOperationRemarkParam
    {
        /// <summary>
        /// 退菜是否打印厨打
        /// </summary>
        public bool PrintKitBill { get; set; } = true;
    }

    public class DishOperationValueParam : DishOperationRemarkParam
    {
        public decimal OperationValue { get; set; }
    }

    /// <summary>
    /// Both flags default to true, so a caller must set one to false to skip that ticket.
    /// </summary>
    public class DishOperationPrintKitchenParam
    {
        public bool PrintSingleBill { get; set; } = true;
        public bool PrintTotalBill { get; set; } = true;
    }

    /// <summary>
    /// CopyType selects table or store as the target kind, and each TableOrderIdMaps entry names
    /// one target.
    /// </summary>
    public class CopyDishOperationParam
    {
        /// <summary>
        /// 1:桌台  2：门店
        /// </summary>
        public int CopyType { get; set; }
        /// <summary>
        /// 复制菜品目标桌台/门店
        /// </summary>
        public List<CopyDishTableMap> TableOrderIdMaps { get; set; } = new List<CopyDishTableMap>();
    }
    public class CopyDishTableMap
    {
        /// <summary>
        /// 复制菜品目标桌台，门店桌台=0
        /// </summary>
        public long TableId { get; set; }
        /// <summary>
        /// 复制菜品的订单ID；桌台可新创建订单情况为0
        /// </summary>
        public long OrderId { get; set; }
    }

    /// <summary>
    /// OperationValue is read as a discount or as a price cut depending on DiscountType, which
    /// defaults to 1.
    /// </summary>
    public class DishOperationDiscountParam : DishOperationRemarkParam
    {
        public int DiscountType { get; set; } = 1;//1.折扣 2减价

        public decimal OperationValue { get; set; }//折扣值或减价值
        public long ReasonId { get; set; }//手动输入原因枚举值 为0
    }

    /// <summary>
    /// Unlike the list fields in this file, ItemIdNumMaps has no initializer, so it is null when
    /// not sent. It maps an item id to a decimal quantity.
    /// </summary>
    public class DishOperationGiftParam : DishOperationRemarkParam
    {
        public Dictionary<long, decimal> ItemIdNumMaps { get; set; }
    }

    public class MoveDishOperationParam
    {
        /// <summary>
        /// 目标桌台
        /// </summary>
        public long TableId { get; set; }
        /// <summary>
        /// 目标订单Id，新建为0
        /// </summary>
        public long OrderId { get; set; }
    }



    public class DishOperationChangePriceParam : DishOperationRemarkParam
    {
        public decimal OperationValue { get; set; }//价格值
        public long ReasonId { get; set; }//原因枚举值
    }

    public class DishOperationCommissionParam
    {
        public long StaffId { get; set; }
        public string StaffName { get; set; }
    }

    /// <summary>
    /// ItemNum and OrderUnitNum are decimals, so weighed quantities keep their fractional part.
    /// </summary>
    public class DishOperationEditWeightParam
    {
        public decimal ItemNum { get; set; }
        public decimal OrderUnitNum { get; set; }
        public bool PrintWeightBill { get; set; }
    }

    // ==================== 全量订单列表/增量订单列表 ====================

    public class FindTableOrderListRequest
    {
        /// <summary>
        /// 客户端是否强制全量
        /// </summary>
        public bool ForceFull { get; set; }

        /// <summary>
        /// 客户端认为当前 token 对应的订单集合版本
        /// </summary>
        public string GlobalVersion { get; set; } = string.Empty;
    }

    /// <summary>
    /// IsFull defaults to true, so a result that never sets it reads as a full snapshot.
    /// DeletedKeys only matters once IsFull is false.
    /// </summary>
    public class FindTableOrderListResult
    {
        /// <summary>
        /// 当前结果是否为全量快照
        /// </summary>
        public bool IsFull { get; set; } = true;

        /// <summary>
        /// 当前订单判断的全局版本号
        /// </summary>
        public string GlobalVersion { get; set; } = string.Empty;

        /// <summary>
        /// 订单数据列表
        /// </summary>
        public string Data { get; set; } = string.Empty;

        /// <summary>
        /// 增量模式下可删除的订单 key
        /// 格式：consumptionId + "_" + orderId
        /// 例如：7081034408709_7081036372421
        /// </summary>
        public List<string> DeletedKeys { get; set; } = new List<string>();
    }
}
