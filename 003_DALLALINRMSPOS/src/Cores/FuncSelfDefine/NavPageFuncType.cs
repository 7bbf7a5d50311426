using System.ComponentModel;

namespace DALLALIN.RMS.POS.Cores.FuncSelfDefine
{
    /// <summary>
    /// 导航页面功能类型枚举
    /// </summary>
    public enum NavPageFuncType
    {
        /// <summary>
        /// 正餐
        /// </summary>
        [Description("正餐")]
        TableOrder = 1,

        /// <summary>
        /// 快速下单
        /// </summary>
        [Description("快餐")]
        QuickOrder,

        /// <summary>
        /// 订单
        /// </summary>
        [Description("订单")]
        Order,

        /// <summary>
        /// 会员
        /// </summary>
        [Description("会员")]
        Member,

        /// <summary>
        /// 挂账还款
        /// </summary>
        [Description("挂账还款")]
        WriteOff,

        /// <summary>
        /// 交班
        /// </summary>
        [Description("交班")]
        Handover,

        /// <summary>
        /// 日结
        /// </summary>
        [Description("日结")]
        Settlement,

        /// <summary>
        /// 报表
        /// </summary>
        [Description("报表")]
        Report,

        /// <summary>
        /// 打印
        /// </summary>
        [Description("打印")]
        Print,

        /// <summary>
        /// 沽清
        /// </summary>
        [Description("沽清")]
        SaleOut,

        /// <summary>
        /// 商家中心
        /// </summary>
        [Description("商家中心")]
        MerchantCenter,

        /// <summary>
        /// 预订
        /// </summary>
        [Description("预订")]
        Book,

        /// <summary>
        /// 订金
        /// </summary>
        [Description("订金")]
        Deposit,

        /// <summary>
        /// 效期贴
        /// </summary>
        [Description("效期贴")]
        ExpiryDate,

        /// <summary>
        /// 设置
        /// </summary>
        [Description("设置")]
        Setting,

        /// <summary>
        /// 叫号取餐
        /// </summary>
        [Description("叫号取餐")]
        CallNumberPickUp,

        /// <summary>
        /// 存取酒
        /// </summary>
        [Description("存取酒")]
        StoreWine,

        /// <summary>
        /// 操作日志
        /// </summary>
        [Description("操作日志")]
        OperationLog,
    }
}
