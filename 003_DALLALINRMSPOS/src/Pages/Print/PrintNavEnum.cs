using System.ComponentModel;

namespace DALLALIN.RMS.POS.Pages.Print
{
    /// <summary>
    /// 打印导航
    /// </summary>
    public enum PrintNavEnum
    {
        /// <summary>
        /// 打印机管理
        /// </summary>
        [Description("打印机管理")]
        PrinterManage,

        /// <summary>
        /// 打印任务
        /// </summary>
        [Description("打印任务")]
        PrintTask,

        /// <summary>
        /// 打印方案
        /// </summary>
        [Description("打印方案管理")]
        TicketOut,

        /// <summary>
        /// 打印菜品
        /// </summary>
        [Description("打印菜品管理")]
        DishPrintConfig,

        /// <summary>
        /// 票据样式
        /// </summary>
        [Description("票据样式")]
        TicketStyle,

        /// <summary>
        /// 更多打印设置
        /// </summary>
        [Description("更多设置")]
        MoreSetting
    }
}
