/*
 * Holds a terminal's local settings for ordering, table, scale, reminder, login and shortcut
 * screens as one object, and builds defaults for its sortable button lists and shortcut key
 * groups. InitializeLocalConfig, run by the list-taking constructor, first assigns scalar
 * defaults. It then fills or reconciles each drag-and-drop list against the members of an enum
 * through the static InitLocalConfig, and fills the navigation bars and table-filter row only
 * while they are empty. Next it creates shortcut key groups from enum attributes and, when payment
 * types are given, syncs the fast payment order and the checkout shortcuts. IsInited is assigned
 * last and is true only when payment types were supplied.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.Enums.Config;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;

namespace DALLALIN.RMS.Models.ViewModels.Configs
{
    /// <summary>
    /// 【で点单机】本地配置
    /// </summary>
    public class PosLocalConfigVModel
    {
        /// <summary>
        /// Leaves every member at its initializer or type default: IsInited is false, and
        /// ShortcutKeySetting, OrderPayButtonOrderSort, ScanDevices and similar members without
        /// initializers stay null until assigned or until InitializeLocalConfig runs.
        /// </summary>
        public PosLocalConfigVModel()
        {
        }

        /// <summary>
        /// Builds a ready-to-use config; a null or empty PaymentTypes still sets every default
        /// except the payment-based ones, and leaves IsInited false.
        /// </summary>
        public PosLocalConfigVModel(List<BiPaymentPatternInfo> PaymentTypes)
        {
            // Field and property initializers have already run here, so TableCardInformation and
            // the other initialized lists exist, while ShortcutKeySetting and
            // OrderPayButtonOrderSort are created inside this call.
            InitializeLocalConfig(PaymentTypes);
        }

        /// <summary>
        /// 操作运行模式（1（默认,单向）：单机运行模式-默认 2：客户端模式 3：服务端模式【总机模式（POS）】）
        /// </summary>
        public int RunMode { get; set; }

        /// <summary>
        /// 是否服务员版
        /// </summary>
        public bool IsWaiterMode { get; set; }

        /// <summary>
        /// 是否整单打包-配置
        /// </summary>
        public bool IsEntireOrderPack { get; set; }

        #region 电子秤相关配置

        /// <summary>
        /// 是否开启电子秤-配置
        /// </summary>
        public bool EnableElectronicScale { get; set; }

        /// <summary>
        /// 称类型-配置
        /// </summary>
        public string BalanceType { get; set; }

        /// <summary>
        /// 电子称端口-配置
        /// </summary>
        public string BalancePort { get; set; }

        /// <summary>
        /// 电子称波特率-配置
        /// </summary>
        public string BalanceBaudRate { get; set; }

        /// <summary>
        /// 是否展示电子称取称操作按钮
        /// </summary>
        public bool IsDisplayScaleOperatingButton { get; set; }

        /// <summary>
        /// 电子秤操作按钮列表
        /// </summary>
        public List<int> ScaleOperatingButtons { get; set; }

        /// <summary>
        /// 是否开启连续称重模式
        /// </summary>
        public bool IsContinuousWeighMode { get; set; }

        /// <summary>
        /// 是否开启快速称重模式(称料理关系)[已弃用]
        /// </summary>
        public bool IsQuickWeigh { get; set; }

        /// <summary>
        /// 开启称重模式-不进行称重稳定度校验
        /// </summary>
        public bool IsCloseStableScaleCalibration { get; set; }

        /// <summary>
        /// 是否开启扫码称重模式
        /// </summary>
        public bool IsScanWeigh { get; set; }

        #endregion
        /// <summary>
        /// Not touched by InitializeLocalConfig, so it stays null unless assigned or loaded.
        /// </summary>
        public List<int> WeightedModePages { get; set; }

        /// <summary>
        /// 是否开启本地菜品搜索(根据汉字)
        /// </summary>
        public bool IsDishSearchName { get; set; }
        /// <summary>
        /// InitializeLocalConfig turns this on together with IsDishSearchName; the search flags
        /// below it stay false unless set.
        /// </summary>
        public bool IsDishSearchInitial { get; set; }
        public bool IsDishSearchMnemonicCode { get; set; }
        public bool IsDishSearchAlias { get; set; }
        public bool IsDishSearchPrice { get; set; }
        public bool IsDishSearchSerial { get; set; }

        /// <summary>
        /// 客户端搜索菜品后是否自动重置搜索框（0：直接关闭 1：重置）
        /// </summary>
        public int IsDishSearchReset { get; set; } = 1;

        /// <summary>
        /// 是否开启选菜是否跳转至搜索子项
        /// </summary>
        public OrderDishShowCategorySettingVModel OrderDishShowCategorySetting { get; set; }

        /// <summary>
        /// 自定义菜品卡片信息
        /// </summary>
        public CustomizaDishCardInformationVModel CustomizaDishCardInformation = new CustomizaDishCardInformationVModel();

        /// <summary>
        /// 菜品卡片大小：1小 2中 3大 4超大
        /// </summary>
        public int DishCardSize { get; set; }
        /// <summary>
        /// 桌台卡片大小：1小 2大
        /// </summary>
        public int TableCardSize { get; set; }

        /// <summary>
        /// 导航栏设置
        /// </summary>
        public TableCardInformationVModel NavigationBarTableOrder = new TableCardInformationVModel();
        /// <summary>
        /// 快捷菜单设置
        /// </summary>
        public TableCardInformationVModel NavigationBarQuickOrder = new TableCardInformationVModel();
        /// <summary>
        /// 餐台筛选自定义展示行
        /// </summary>
        public TableCardInformationVModel TableFilterCustomizeRow { get; set; } = new TableCardInformationVModel();
        /// <summary>
        /// 桌位卡片信息展示
        /// </summary>
        public TableCardInformationVModel TableCardInformation { get; set; } = new TableCardInformationVModel();
        /// <summary>
        /// 隐藏的楼层id集合
        /// </summary>
        public List<long> HideFloorIds { get; set; } = new List<long>();
        /// <summary>
        /// 是否展示桌位卡片总价和人数
        /// </summary>
        public bool IsShowTableCardOrderAmount { get; set; }
        /// <summary>
        /// 是否隐藏部分楼层
        /// </summary>
        public bool IsHidePartFloor { get; set; }
        /// <summary>
        /// 是否所有楼层汇总统一展示
        /// </summary>
        public bool IsShowTableByFloor { get; set; }
        /// <summary>
        /// 默认展示楼层：1：下单 2：已下单
        /// </summary>
        public int OrderedTableDefaultPage { get; set; }
        /// <summary>
        /// 点单后是否留在当前点单页面（默认0：否，1：是）
        /// </summary>
        public bool IsStayInOrderPageAfterOrder { get; set; }
        /// <summary>
        /// 会员登录后是否在购物车弹出会员详情
        /// </summary>
        public bool IsShowMemberDetailsPopupAfterLoginInCart { get; set; }
        /// <summary>
        /// 点单页面按钮自定义排序
        /// </summary>
        public TableCardInformationVModel OrderPageButtonCustomSort { get; set; } = new TableCardInformationVModel();
        /// <summary>
        /// 点单页面按钮自定义排序模式：1：始终按自定义排序 2：按选择页面设置排序（其它选择系统排序）
        /// </summary>
        public int OrderPageButtonCustomSortMode { get; set; }
        /// <summary>
        /// 结账页面按钮自定义排序
        /// </summary>
        public TableCardInformationVModel CheckoutPageButtonCustomSort { get; set; } = new TableCardInformationVModel();
        /// <summary>
        /// 结账页面按钮自定义排序模式：1：始终按自定义排序 2：按选择页面设置排序（其它选择系统排序）
        /// </summary>
        public int CheckoutPageButtonCustomSortMode { get; set; }
        /// <summary>
        /// 快捷支付方式排序
        /// </summary>
        public TableCardInformationVModel FastPaymentSettingSort { get; set; } = new TableCardInformationVModel();
        /// <summary>
        /// 读卡器列表
        /// </summary>
        public List<ReadCardMachine> ReadCardMachineList { get; set; } = new List<ReadCardMachine>();
        /// <summary>
        /// 餐厅点单卡片是否展示菜品图片:默认0：否，1：是
        /// </summary>
        public bool IsNormalDishCardShowProductImg { get; set; }
        /// <summary>
        /// 是否展示卡片中开台人数（默认不展示）
        /// </summary>
        public bool IsShowCardInOrderPeople { get; set; }
        /// <summary>
        /// 是否展示卡片中会员信息（默认不展示）
        /// </summary>
        public bool IsShowMemberDetailInCard { get; set; }
        /// <summary>
        /// 点单支付缺省必开标识
        /// </summary>
        public int OrderPayButtonOrderSortMode { get; set; }
        /// <summary>
        /// 点单支付按钮自定义排序
        /// </summary>
        public TableCardInformationVModel OrderPayButtonOrderSort { get; set; }
        /// <summary>
        /// 零点餐菜品点单页面样式：1为列表，2为卡片
        /// </summary>
        public int SnackOrderPageStyle { get; set; }
        /// <summary>
        /// 零点餐卡片样式(0：不展示 1：展示)
        /// </summary>
        public bool IsSnackShowDishCardImgMode { get; set; }
        /// <summary>
        /// 是否弹出虚拟键盘
        /// </summary>
        public bool IsPopupKeyboard { get; set; }
        /// <summary>
        /// 是否开启收银模式
        /// </summary>
        public bool IsCashierOrder { get; set; }

        /// <summary>
        /// 自助点单机(收银) 绑定钱箱打印机Id
        /// </summary>
        public long CashBoxRelatePrinterId { get; set; }

        #region  智能菜单配置

        /// <summary>
        /// 是否开启智能菜单-配置
        /// </summary>
        public bool IsShowIntelligentMenuMode { get; set; }

        /// <summary>
        /// 智能菜单模式-配置
        /// </summary>
        public IntelligentMenuType IntelligentMenuType { get; set; }

        /// <summary>
        /// 智能设置-配置
        /// </summary>
        public IntelligentSettingVModel IntelligentSetting { get; set; }

        #endregion

        #region  扫码设备配置

        /// <summary>
        /// 扫码设备-配置
        /// </summary>
        public List<ScanDeviceVModel> ScanDevices { get; set; }

        #endregion

        /// <summary>
        /// 点菜机门店名称-配置
        /// </summary>
        public string OrderDishMachineShopName { get; set; }

        /// <summary>
        /// 是否开启自提提醒音
        /// </summary>
        public bool IsShowPaymentRemindSound { get; set; }

        /// <summary>
        /// 提醒音效ID集合
        /// </summary>
        public List<int> RemindSoundIds { get; set; }

        /// <summary>
        /// 是否开启桌台支付状态提醒音
        /// </summary>
        public bool IsShowTablePaymentRemindSound { get; set; }

        /// <summary>
        /// 是否开启下单相关提醒音
        /// </summary>
        public bool IsShowOrderBillPaymentRemindSound { get; set; }

        /// <summary>
        /// 是否开启扫码下单提醒音
        /// </summary>
        public bool IsShowOrderScanRemindSound { get; set; }

        /// <summary>
        /// 是否开启叫店名提醒音
        /// </summary>
        public bool IsShowTableNameRemindSound { get; set; }

        /// <summary>
        /// 是否开启外卖单提醒音
        /// </summary>
        public bool IsShowTakeoutRemindSound { get; set; }

        /// <summary>
        /// 是否开启外卖退款提醒音
        /// </summary>
        public bool IsShowTakeoutRefundRemindSound { get; set; }

        /// <summary>
        /// 是否开启外卖送达提醒音
        /// </summary>
        public bool IsShowTakeoutDeliveryRemindSound { get; set; }

        /// <summary>
        /// 是否开启临期提醒
        /// </summary>
        public bool IsShowExpiryRemindExpiringSoon { get; set; }

        /// <summary>
        /// 临期提醒内容
        /// </summary>
        public int ExpiryRemindExpiringSoonContent { get; set; }

        /// <summary>
        /// 是否开启过期提醒
        /// </summary>
        public bool IsShowExpiryRemindExpired { get; set; }

        /// <summary>
        /// 到期提醒内容
        /// </summary>
        public int ExpiryRemindExpiredContent { get; set; }
        /// <summary>
        /// 是否开启接单应答提示
        /// </summary>
        public bool IsShowAcceptOrderRemind { get; set; }

        /// <summary>
        /// 是否开启申请退单应答提示
        /// </summary>
        public bool IsShowRefundOrderRemind { get; set; }

        /// <summary>
        /// 是否开启申请退款应答提示
        /// </summary>
        public bool IsShowTakeoutRefundOrderRemind { get; set; }

        /// <summary>
        /// 是否开启打印失败提示
        /// </summary>
        public bool IsShowPrintFailRemind { get; set; }

        /// <summary>
        /// 是否开启重复支付提示
        /// </summary>
        public bool IsShowRepeatPayRemind { get; set; }

        /// <summary>
        /// 是否开启退款过期提示
        /// </summary>
        public bool IsShowRefundExpiredRemind { get; set; }

        /// <summary>
        /// 是否开启支付过期提示
        /// </summary>
        public bool IsShowExpiredRemind { get; set; }

        /// <summary>
        /// 过期消失时间
        /// </summary>
        public int IsShowExpiredRemindVanishTime { get; set; }

        /// <summary>
        /// 离线提醒是否用于主收银台（ 0:分店 1：主收银台）
        /// </summary>
        public bool IsShowOfflineReminderForMainCashier { get; set; } = false;
        /// <summary>
        /// 是否开启切换账号快捷键
        /// </summary>
        public bool IsShowSwitchAccountShortcutKey { get; set; }

        #region 自助点单机配置

        /// <summary>
        /// 自助设备自动退出时间
        /// </summary>
        public int AutoExitDuration { get; set; }

        /// <summary>
        /// 退出登录自动回到入桌二维码页
        /// </summary>
        public bool IsShowLoginOutEnterTable { get; set; }

        /// <summary>
        /// 订单详情参数可配置化(0关闭 1开启)
        /// </summary>
        public bool IsShowBlindSearch { get; set; }

        #endregion

        #region 零售点单机配置

        /// <summary>
        /// 是否开启扫码加菜
        /// </summary>
        public bool IsShowSacnCodeAddCard { get; set; }

        /// <summary>
        /// 是否开启扫码结算零钱支付方式（微信和支付宝）
        /// </summary>
        public int ScanPaymentMethod { get; set; }

        /// <summary>
        /// 是否开启扫码结账验证
        /// </summary>
        public bool IsShowScanSettleVerification { get; set; }

        /// <summary>
        /// 是否开启扫码登录会员
        /// </summary>
        public bool IsShowScanMemberLogin { get; set; }

        /// <summary>
        /// 支持会员登录的会员码类型
        /// </summary>
        public int ScanMemberSerialLoginType { get; set; }

        /// <summary>
        /// 叫号后是否展示餐号弹窗
        /// </summary>
        public bool IsShowScanMealCodeAfterCallNumber { get; set; }

        /// <summary>
        /// 块取后是否展示取餐码弹窗
        /// </summary>
        public bool IsShowScanPickupCodeAfterPickup { get; set; }

        /// <summary>
        /// 是否开启店内码-配置
        /// true：到收银页面，输入台位号比如A1，退款或扫码结账时，可以查询所有账单（不管什么店内码）
        /// false：到收银页面，输入台位号比如A1，在当前店内码下查找账单
        /// </summary>
        public int ScanInStoreCodeMakeType { get; set; }

        #endregion

        /// <summary>
        /// 开账时包含店内码和包装袋编号
        /// </summary>
        public bool IsShowDepositCodeAfterRefundDeposit { get; set; }

        /// <summary>
        /// 首页按钮自定义排序
        /// </summary>
        public TableCardInformationVModel IndexPageSetting { get; set; }

        /// <summary>
        /// 【快捷键】PC端
        /// </summary>
        public ShortcutKeySettingVModel ShortcutKeySetting { get; set; }
        /// <summary>
        /// 是否开机自动启动
        /// </summary>
        public bool IsAutoStart { get; set; }

        /// <summary>
        /// 封口标签-配置
        /// </summary>
        public SealLabelVModel SealLabelSetting { get; set; }

        #region 桌台卡片详情

        /// <summary>
        /// 是否隐藏桌台详情开台状态
        /// </summary>
        public bool HideTablePageDetailStatus { get; set; }
        /// <summary>
        /// 桌位卡片详情信息展示方式 0为服务端显示 1为客户端显示
        /// </summary>
        public int TablePageDetailShowMode { get; set; }
        /// <summary>
        /// 桌位卡片详情信息
        /// </summary>
        public TableCardInformationVModel TableOrderDetailFuncSetting { get; set; } = new TableCardInformationVModel();

        #endregion

        /// <summary>
        /// 默认登录方式 0用户名和密码  1时间卡
        /// </summary>
        public int DefaultLoginType { get; set; }

        /// <summary>
        /// 点菜机是否已经初始化
        /// </summary>
        public bool IsInited { get; set; }

        #region 常用快餐菜品列表

        /// <summary>
        /// Neither list has an initializer or is filled by InitializeLocalConfig, so both are null
        /// until assigned.
        /// </summary>
        public List<long> SnackOftenDishIds { get; set; }
        public List<long> StandardOftenDishIds { get; set; }

        // --- 账号密码自动填充与记忆 ---
        /// <summary>
        /// 是否记住密码（自动填充）
        /// </summary>
        public bool RememberPasswordForLogin { get; set; }

        /// <summary>
        /// 上次成功登录的用户名（用于自动填充）
        /// </summary>
        public string LastLoginUserName { get; set; }

        /// <summary>
        /// 上次成功登录的加密密码（用于自动填充）
        /// </summary>
        public string LastLoginPassword { get; set; }

        #endregion

        #region 客显配置

        /// <summary>
        /// Off by default; the port stays null and the baud rate 0 until they are set.
        /// </summary>
        public bool CustDisplayEnable { get; set; } = false;
        public string CustDisplayPort { get; set; }
        public int CustDisplayBautRate { get; set; }

        #endregion

        #region 快捷键配置

        /// <summary>
        /// Each group has two private methods with one name; converting the name to
        /// Func&lt;List&lt;ShortcutKeyItemVModel&gt;&gt; picks the parameterless reader, and
        /// converting it to Action&lt;List&lt;ShortcutKeyItemVModel&gt;&gt; picks the writer. All
        /// of them dereference ShortcutKeySetting, so they throw if it is null.
        /// </summary>
        private List<ShortcutKeyItemVModel> FixedShortcutKeyFuncTypeList() => ShortcutKeySetting.Fixed;
        private void FixedShortcutKeyFuncTypeList(List<ShortcutKeyItemVModel> value) => ShortcutKeySetting.Fixed = value;

        /// <summary>
        /// This pair reads and writes ShortcutKeySetting.Order; ShortcutKeySetting.Checkout is
        /// filled separately by InitializeCheckoutOtherShortcutKeys.
        /// </summary>
        private List<ShortcutKeyItemVModel> CheckoutShortcutKeyFuncTypeList() => ShortcutKeySetting.Order;
        private void CheckoutShortcutKeyFuncTypeList(List<ShortcutKeyItemVModel> value) => ShortcutKeySetting.Order = value;

        private List<ShortcutKeyItemVModel> PreferentialShortcutKeyFuncTypeList() => ShortcutKeySetting.Preferential;
        private void PreferentialShortcutKeyFuncTypeList(List<ShortcutKeyItemVModel> value) => ShortcutKeySetting.Preferential = value;

        private List<ShortcutKeyItemVModel> TableShortcutKeyFuncTypeList() => ShortcutKeySetting.Table;
        private void TableShortcutKeyFuncTypeList(List<ShortcutKeyItemVModel> value) => ShortcutKeySetting.Table = value;

        private List<ShortcutKeyItemVModel> OtherShortcutKeyFuncTypeList() => ShortcutKeySetting.Other;
        private void OtherShortcutKeyFuncTypeList(List<ShortcutKeyItemVModel> value) => ShortcutKeySetting.Other = value;

        #endregion

        #region indexSetting

        /// <summary>
        /// Can run on a new or a loaded config. The scalar assignments at the top are unconditional
        /// and replace any loaded values, while the list settings are only filled when empty or
        /// reconciled against the current enum members, so user ordering and visibility in them
        /// survive.
        /// </summary>
        public void InitializeLocalConfig(List<BiPaymentPatternInfo> PaymentTypes)
        {
            // Only name and initial search are switched on; price, alias, serial and mnemonic code
            // search keep their current values.
            IsDishSearchName = true;
            IsDishSearchInitial = true;

            SnackOrderPageStyle = 1;
            DishCardSize = 2;
            TableCardSize = 1;
            ScanPaymentMethod = 0;
            ScanMemberSerialLoginType = 0;
            ScanInStoreCodeMakeType = 0;
            IsShowTableCardOrderAmount = true;
            HideTablePageDetailStatus = false;

            // Cast<Enum> boxes the values so one static helper can serve every enum type. This
            // list takes every OrderTableCardInformationFuncType member, while the three below
            // drop their Closed member.
            TableCardInformation = InitLocalConfig(TableCardInformation, Enum.GetValues(typeof(OrderTableCardInformationFuncType)).Cast<Enum>().ToList());
            // Because the Closed member is left out of the valid set, a saved
            // CheckoutPageButtonCustomSort item with its id is removed when InitLocalConfig
            // reconciles a non-empty list.
            CheckoutPageButtonCustomSort = InitLocalConfig(CheckoutPageButtonCustomSort, Enum.GetValues<RestaurantSettleFuncType>().Where(t => t != RestaurantSettleFuncType.RestaurantSettleCustomFuncClosed).Cast<Enum>().ToList());
            OrderPageButtonCustomSort = InitLocalConfig(OrderPageButtonCustomSort, Enum.GetValues<RestaurantOrderDishFuncType>().Where(t => t != RestaurantOrderDishFuncType.RestaurantOrderFuncCustomClosed).Cast<Enum>().ToList());
            // OrderPayButtonOrderSort has no initializer, so on a new object InitLocalConfig
            // receives null and creates it.
            OrderPayButtonOrderSort = InitLocalConfig(OrderPayButtonOrderSort, Enum.GetValues<SnackOrderDishFuncType>().Where(t => t != SnackOrderDishFuncType.SnackOrderFuncCustomClosed).Cast<Enum>().ToList());
            // True only when both the object and its list exist and the list is empty: with a null
            // object or list the ?. chain gives null, and null == 0 is false, so nothing is added.
            // Once filled, this list is not reconciled, so later enum members are not added here.
            if (NavigationBarTableOrder?.DragDropItems?.Count == 0)
            {
                var i = 0;
                foreach (NavigationBarTableOrderType item in Enum.GetValues<NavigationBarTableOrderType>().ToList())
                {
                    // Looks up the enum field by name and reads DisplayType from its
                    // ProperyAttribute (not inherited); a missing field or attribute gives 0.
                    var displayType = typeof(NavigationBarTableOrderType).GetMember(item.ToString()).FirstOrDefault()?.GetCustomAttributes(typeof(ProperyAttribute), false).Cast<ProperyAttribute>().FirstOrDefault()?.DisplayType ?? 0;
                    // SortIndex runs 0, 1, 2… in the order Enum.GetValues returns, which is
                    // ascending by value, and every item starts visible.
                    NavigationBarTableOrder.DragDropItems.Add(new DragDropItemVModel
                    {
                        Id = Convert.ToInt32(item),
                        IsShow = true,
                        Name = item.GetName(),
                        DisplayType = displayType,
                        SortIndex = i++,
                    });
                }
            }
            // Built from the same NavigationBarTableOrderType members as the table-order bar, so
            // both start with identical items but are stored and reordered separately.
            if (NavigationBarQuickOrder?.DragDropItems?.Count == 0)
            {
                var i = 0;
                foreach (NavigationBarTableOrderType item in Enum.GetValues<NavigationBarTableOrderType>().ToList())
                {
                    var displayType = typeof(NavigationBarTableOrderType).GetMember(item.ToString()).FirstOrDefault()?.GetCustomAttributes(typeof(ProperyAttribute), false).Cast<ProperyAttribute>().FirstOrDefault()?.DisplayType ?? 0;
                    NavigationBarQuickOrder.DragDropItems.Add(new DragDropItemVModel
                    {
                        Id = Convert.ToInt32(item),
                        IsShow = true,
                        Name = item.GetName(),
                        DisplayType = displayType,
                        SortIndex = i++,
                    });
                }
            }
            //初始化本地配置-餐台筛选自定义展示行
            if (TableFilterCustomizeRow?.DragDropItems?.Count == 0)
            {
                // Same rule as the navigation bars: filled once from DiningTableStatusType only
                // when the list exists and is empty, and with no DisplayType set.
                int i = 0;
                foreach (DiningTableStatusType item in Enum.GetValues<DiningTableStatusType>().ToList())
                {
                    TableFilterCustomizeRow.DragDropItems.Add(new DragDropItemVModel
                    {
                        Id = Convert.ToInt32(item),
                        IsShow = true,
                        Name = item.GetName(),
                        SortIndex = i++
                    });
                }
            }

            // Reconciled like the button lists above, with TableOrderDetailCustomFuncClosed kept
            // out of the valid ids.
            TableOrderDetailFuncSetting = InitLocalConfig(TableOrderDetailFuncSetting, Enum.GetValues<TableOrderDetailFuncType>().Where(t => t != TableOrderDetailFuncType.TableOrderDetailCustomFuncClosed).Cast<Enum>().ToList());

            // The shortcut setting is created only when missing. Groups that already hold keys
            // are kept, and only empty groups receive their enum defaults.
            ShortcutKeySetting ??= new ShortcutKeySettingVModel();

            // Each pair of private methods acts as getter and setter for one group of
            // ShortcutKeySetting. They resolve through the instance ensured above.
            InitializeShortcutKeys<FixedShortcutKeyFuncType>(FixedShortcutKeyFuncTypeList, FixedShortcutKeyFuncTypeList);

            // Uses CheckoutShortcutKeyFuncType defaults to fill ShortcutKeySetting.Order through
            // its private pair.
            InitializeShortcutKeys<CheckoutShortcutKeyFuncType>(CheckoutShortcutKeyFuncTypeList, CheckoutShortcutKeyFuncTypeList);

            // Fills ShortcutKeySetting.Preferential when it is null or empty.
            InitializeShortcutKeys<PreferentialShortcutKeyFuncType>(PreferentialShortcutKeyFuncTypeList, PreferentialShortcutKeyFuncTypeList);

            // Fills ShortcutKeySetting.Table when it is null or empty.
            InitializeShortcutKeys<TableShortcutKeyFuncType>(TableShortcutKeyFuncTypeList, TableShortcutKeyFuncTypeList);

            // Fills ShortcutKeySetting.Other when it is null or empty.
            InitializeShortcutKeys<OtherShortcutKeyFuncType>(OtherShortcutKeyFuncTypeList, OtherShortcutKeyFuncTypeList);


            //初始化快捷键结账方式快捷键
            if (PaymentTypes != null && PaymentTypes.Any())
            {
                // Unlike the shortcut groups, the fast payment order is reconciled on every call:
                // items for vanished payment patterns are dropped and new ones appended.
                InitializeOtherShortcutKeys(PaymentTypes);
                // Passes the current Checkout list so that a non-empty one is kept unchanged.
                InitializeCheckoutOtherShortcutKeys(PaymentTypes, ShortcutKeySetting.Checkout);
            }

            // Set last, so it is only true when every step above has completed without an
            // exception. A config made before the payment types were downloaded has no checkout
            // keys yet: it stays uninitialised, and LocalData.InitLocalConfig makes it again at login.
            IsInited = PaymentTypes != null && PaymentTypes.Any();
        }

        /// <summary>
        /// 初始化快捷键
        /// </summary>
        /// <param name="getKeys">快捷键列表</param>
        /// <param name="setKeys">快捷键列表设置</param>
        private void InitializeShortcutKeys<T>(Func<List<ShortcutKeyItemVModel>> getKeys, Action<List<ShortcutKeyItemVModel>> setKeys) where T : struct, Enum
        {
            //是否初始化快捷键
            var keys = getKeys.Invoke();
            // A group that already holds any item is kept as it is, so enum members added later do
            // not appear in it and user-assigned keys are never reset; only a null or empty group
            // is rebuilt.
            if (keys != null && keys.Count > 0)
            {
                return;
            }

            // Builds a new list and hands it to the setter, replacing whatever null or empty list
            // was stored.
            List<ShortcutKeyItemVModel> ShortcutFuncs = new List<ShortcutKeyItemVModel>();
            // OrderBy uses the signed Int32 value, while Enum.GetValues sorts by unsigned
            // magnitude; for values -1, 0 and 2 GetValues yields 0, 2, -1 and this ordering gives
            // -1, 0, 2.
            foreach (var item in Enum.GetValues(typeof(T)).Cast<T>().OrderBy(t => Convert.ToInt32(t)).ToList())
            {

                int id = Convert.ToInt32(item);
                string name = item.GetName();
                // Reads the default key from the enum field's ShortcutKeyProperyAttribute; without
                // the attribute the item is still added, with an empty ShortcutKey.
                ShortcutKeyProperyAttribute? attribute = typeof(T).GetMember(item.ToString()).FirstOrDefault()?.GetCustomAttributes(typeof(ShortcutKeyProperyAttribute), false).Cast<ShortcutKeyProperyAttribute>().FirstOrDefault();
                ShortcutFuncs.Add(new ShortcutKeyItemVModel
                {
                    Id = id,
                    Name = name,
                    ShortcutKey = attribute?.ShortcutKey ?? string.Empty,
                });
            }

            // The setter writes the new list into the matching ShortcutKeySetting group.
            setKeys.Invoke(ShortcutFuncs);
        }

        /// <summary>
        /// Despite its name, this synchronises FastPaymentSettingSort with the given payment types
        /// by PaymentPatternId, creating the model and its list when they are null.
        /// </summary>
        private void InitializeOtherShortcutKeys(List<BiPaymentPatternInfo> payments)
        {
            this.FastPaymentSettingSort ??= new TableCardInformationVModel();
            this.FastPaymentSettingSort.DragDropItems ??= new List<DragDropItemVModel>();
            // Captured before RemoveAll; the removed ids are exactly those missing from payments,
            // so no payment can match one of them.
            var existingIds = FastPaymentSettingSort.DragDropItems.Select(t => t.Id).ToList();
            var newIds = payments.Select(t => t.PaymentPatternId).ToList();
            // Removal leaves gaps in the remaining SortIndex values: items sorted 1, 2, 3 whose
            // middle pattern disappeared keep 1 and 3.
            FastPaymentSettingSort.DragDropItems.RemoveAll(t => !newIds.Contains(t.Id));
            // New items use ++sortIndex, so they start one above the current maximum. For example, a max
            // of 4 gives 5, 6… An empty list gives 1, 2…, unlike InitLocalConfig, which starts at
            // 0.
            int sortIndex = FastPaymentSettingSort.DragDropItems.Any() ? FastPaymentSettingSort.DragDropItems.Max(t => t.SortIndex) : 0;
            foreach (var item in payments)
            {
                // Existing items keep their Name, IsShow and SortIndex; only patterns not seen
                // before are appended, visible and after the current maximum.
                if (!existingIds.Contains(item.PaymentPatternId))
                {
                    FastPaymentSettingSort.DragDropItems.Add(new DragDropItemVModel
                    {
                        Id = item.PaymentPatternId,
                        Name = item.PaymentPatternName,
                        IsShow = true,
                        SortIndex = ++sortIndex,
                    });
                }
            }
        }
        /// <summary>
        /// Returns the model with its drag-and-drop list in one of three states: untouched when no
        /// enum members are given, freshly filled with every member when the list is empty, or
        /// reconciled by dropping ids that are no longer valid and appending missing ones after the
        /// current maximum SortIndex.
        /// </summary>
        public static TableCardInformationVModel InitLocalConfig(TableCardInformationVModel model, List<Enum> allFuncTypeItems)
        {
            // Both a null model and a null list are replaced, so callers can pass a property that
            // has no initializer.
            model ??= new TableCardInformationVModel();

            model.DragDropItems ??= new List<DragDropItemVModel>();

            // With no enum members there is nothing to compare against, so existing items, even
            // stale ones, are returned unchanged.
            if (!allFuncTypeItems.Any())
            {
                return model;
            }

            // Fresh fill: SortIndex 0 to n-1 in the order of allFuncTypeItems, with every item
            // visible.
            if (model.DragDropItems.Count == 0)
            {
                var i = 0;
                foreach (var item in allFuncTypeItems)
                {
                    model.DragDropItems.Add(new DragDropItemVModel
                    {
                        Id = Convert.ToInt32(item),
                        IsShow = true,
                        Name = item.GetName(),
                        SortIndex = i,
                    });
                    i++;
                }
                return model;
            }

            // Enum values are widened to long so the set can be checked against each saved item's
            // Id.
            var validEnumIds = allFuncTypeItems.Select(t => Convert.ToInt64(t)).ToHashSet();

            // Saved items whose id is no longer a member are dropped; IsShow, Name and SortIndex
            // of the kept items are not refreshed.
            model.DragDropItems.RemoveAll(t => !validEnumIds.Contains(t.Id));

            var existingIds = model.DragDropItems.Select(t => t.Id).ToHashSet();
            // Example: saved ids 0, 1, 5 with SortIndex 0, 1, 2 and members 0–3; id 5 is removed,
            // the kept maximum is 1, so ids 2 and 3 are appended with SortIndex 2 and 3. If every
            // item was removed, numbering restarts at 0.
            int sortIndex = model.DragDropItems.Any() ? model.DragDropItems.Max(t => t.SortIndex) + 1 : 0;

            foreach (var item in allFuncTypeItems)
            {
                // Only members whose id is not already in the list are appended, so repeated calls
                // add nothing new.
                int addId = Convert.ToInt32(item);

                if (!existingIds.Contains(addId))
                {
                    model.DragDropItems.Add(new DragDropItemVModel
                    {
                        Id = addId,
                        Name = item.GetName(),
                        IsShow = true,
                        SortIndex = sortIndex++,
                    });
                }
            }

            return model;
        }

        /// <summary>
        /// Fills ShortcutKeySetting.Checkout with one item per payment type, but only when the
        /// passed list is null or empty, so keys already assigned are kept.
        /// </summary>
        private void InitializeCheckoutOtherShortcutKeys(List<BiPaymentPatternInfo> payments, List<ShortcutKeyItemVModel> keys)
        {
            // Also guards itself against a null or empty payment list, so it does nothing without
            // payment types.
            if (payments == null || payments.Count == 0)
            {
                return;
            }
            //是否已经设置快捷键
            if (keys != null && keys.Count > 0)
            {
                return;
            }

            // Items follow the order of payments and all start without a key.
            List<ShortcutKeyItemVModel> addShortcutFuncs = new List<ShortcutKeyItemVModel>();
            foreach (var item in payments)
            {
                // The item Id is taken from the payment record's Id, while FastPaymentSettingSort
                // uses PaymentPatternId.
                addShortcutFuncs.Add(new ShortcutKeyItemVModel
                {
                    Id = item.Id,
                    Name = item.PaymentPatternName,
                    ShortcutKey = string.Empty,
                });
            }

            // Writes straight to ShortcutKeySetting.Checkout instead of through the keys
            // parameter, which requires ShortcutKeySetting to exist; InitializeLocalConfig creates
            // it before calling here.
            ShortcutKeySetting.Checkout = addShortcutFuncs;
        }


        #endregion
    }
}
