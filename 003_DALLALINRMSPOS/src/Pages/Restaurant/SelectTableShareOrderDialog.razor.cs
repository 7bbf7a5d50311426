/*
 * Shows a list of tables in a dialog and closes it with a result that pairs the chosen table with
 * an integer action code. Single and double clicks both store the table and a double-click flag in
 * shared fields, then pass through one 200 ms debounce. The flag set by the last click before the
 * debounce fires decides whether the code is 1 or 101. A long press stores the press point and the
 * table, re-renders, waits for the popover to render and then opens it, while the other handlers
 * close the dialog with codes 2 to 6.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.POS.Components.DallalinPopover;
using System.Diagnostics.CodeAnalysis;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.DebounceThrottle;
using DALLALIN.RMS.Models.Enums;
using System.Drawing;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Business;
namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    /// <summary>
    /// 开台自动弹窗选择桌台
    /// </summary>
    public partial class SelectTableShareOrderDialog : BaseDialog<SelectTableShareOrderDialogResult>
    {
        private ShopSystemConfigVModel onlineConfig = new ShopSystemConfigVModel();
        /// <summary>
        /// 桌台列表
        /// </summary>
        [Parameter]
        public List<TableOrderVModel> Tables { get; set; }
        /// <summary>
        /// 桌台卡片显示配置
        /// </summary>
        [Parameter]
        public Dictionary<OrderTableCardInformationFuncType, bool> TableCardInfo { get; set; }
        /// <summary>
        /// 是否启用长按
        /// </summary>
        [Parameter]
        public bool EnabledLongPress { get; set; }

        /// <summary>
        /// 选择台防抖
        /// </summary>
        private IDebounceThrottle tableClickDebounce = DebounceThrottleFactory.CreateDebounce(200);

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await Invoke(() =>
            {
                // The shop configuration is copied from the shared cache once, during
                // initialization.
                onlineConfig = DataCache.Instance.OnlineConfig;
                return Task.CompletedTask;
            });
        }
        private LongPressTableEvent leftMenuTable;

        DallalinPopover tableLongPressMenuComp;
        private async Task OnLongPressTable(Point point, TableOrderVModel table)
        {
            leftMenuTable = new LongPressTableEvent
            {
                Left = point.X,
                Top = point.Y,
                Table = table
            };
            // The re-render has to come first, because it lets the markup build the popover from
            // the newly set event so that tableLongPressMenuComp gets assigned.
            await InvokeAsync(StateHasChanged);
            var count = 0;
            // The loop checks every 10 ms and gives up after 200 tries, about two seconds. It
            // stops early once the popover reference exists and reports that it has rendered.
            while (tableLongPressMenuComp is null || !tableLongPressMenuComp.IsRender)
            {
                count++;

                if (count > 200)
                {
                    break;
                }

                // After ConfigureAwait(false) the loop can resume off the renderer's context, so
                // the popover is then opened through InvokeAsync.
                await Task.Delay(10).ConfigureAwait(false);
            }
            await InvokeAsync(async () =>
            {
                await tableLongPressMenuComp.OnClickEvent();
            });
        }
        private Task ClearLongPressTable()
        {
            leftMenuTable = null;
            return Task.CompletedTask;
        }
        private async Task OnMergeOrder(TableOrderVModel table)
        {
            await Close(new SelectTableShareOrderDialogResult { ActionType = 5, Table = table });
        }
        private async Task OnSwitchTable(TableOrderVModel table)
        {
            await Close(new SelectTableShareOrderDialogResult { ActionType = 4, Table = table });
        }
        private async Task OnTableShare(TableOrderVModel table)
        {
            await Close(new SelectTableShareOrderDialogResult { ActionType = 6, Table = table });
        }
        private async Task OnPrintTableBill(TableOrderVModel table)
        {
            await Close(new SelectTableShareOrderDialogResult { ActionType = 2, Table = table });
        }
        private async Task OnPrintPreSettleBill(TableOrderVModel table)
        {
            await Close(new SelectTableShareOrderDialogResult { ActionType = 3, Table = table });
        }
        private TableOrderVModel selectTable;
        private bool isDbClick;
        /// <summary>
        /// Example: a click and then a double-click within 200 ms leave isDbClick true and
        /// selectTable set to the second table. Only one close then runs, with code 101.
        /// </summary>
        private async Task TableClick(TableOrderVModel table)
        {
            selectTable = table;
            isDbClick = false;
            await tableClickDebounce.ExecuteAsync(OnTableClick);
        }
        private async Task OnTableClick()
        {
            // The shared fields are read when the debounce fires, not when the click happened, so
            // only the latest click counts.
            await Close(new SelectTableShareOrderDialogResult { ActionType = isDbClick ? 101 : 1, Table = selectTable });
        }
        private async Task DbTableClick(TableOrderVModel table)
        {
            selectTable = table;
            isDbClick = true;
            await tableClickDebounce.ExecuteAsync(OnTableClick);
        }
    }

    /// <summary>
    /// Carries the outcome back to the dialog's opener. ActionType is 1 for a click, 101 for a
    /// double-click, 2 to 6 for the other actions, and Table is the table the action applies to.
    /// </summary>
    public class SelectTableShareOrderDialogResult
    {
        /// <summary>
        /// 菜单操作类型
        /// </summary>
        public int ActionType { get; set; }

        /// <summary>
        /// 选择的台
        /// </summary>
        public TableOrderVModel Table { get; set; }
    }
}
