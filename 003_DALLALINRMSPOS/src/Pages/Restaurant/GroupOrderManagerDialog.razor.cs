/*
 * Lists the table groups that currently span more than one table and lets the user order dishes
 * for a group, add tables to a group, dissolve it, detach one table, or create a new group.
 * LoadTables rebuilds groupOrders from the cached TableOrderDataManager.AllTables. Each action
 * that changes a group calls ConsumptionService first, then ManaulQuery to refresh that cache, and
 * reloads only after that. The add, cancel and remove actions also broadcast a table refresh
 * message.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;

using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Common.Platforms;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    public partial class GroupOrderManagerDialog: BaseDialog<DialogResult>
    {
        /// <summary>
        /// Each inner list holds the tables that share one ConsumptionId, and every list that
        /// LoadTables keeps has at least two entries.
        /// </summary>
        private List<List<TableOrderVModel>> groupOrders = new List<List<TableOrderVModel>>(); //组合桌

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await LoadTables();
        }

        protected async Task LoadTables()
        {
            // Only occupied tables with GroupSerial above zero are kept, grouped by ConsumptionId,
            // and single-table groups are dropped. For example, tables with ConsumptionIds 7, 7
            // and 9 yield one list of the two tables with ConsumptionId 7.
            groupOrders = TableOrderDataManager.AllTables
                .Where(t => !t.IsEmpty && t.CurrentOrder.GroupSerial > 0)
                .GroupBy(t => t.CurrentOrder.ConsumptionId)
                .Where(t => t.Count() > 1)
                .Select(k => k.ToList())
                .ToList();
            // The work above is synchronous, and this await only satisfies the async signature.
            await Task.CompletedTask;
        }

        private Task RefreshTables()
        {
            return this.Invoke(async () =>
            {
                // The cache must be re-queried before LoadTables, because LoadTables only reads
                // AllTables and would otherwise show stale groups.
                await TableOrderDataManager.ManaulQuery();
                await LoadTables();
                await AlertDialog.ShowInfoMessage("刷新成功");
            });
        }
        private async Task ToOrderDish(List<TableOrderVModel> orders)
        {
            // Ordering always opens the group's main order, which is the entry flagged IsGroupMain
            // == 1.
            var mainOrder = orders.FirstOrDefault(t => t.CurrentOrder.IsGroupMain == 1);
            // Editing is blocked when the main order has no cart items and this device's local
            // config sets OrderedTableDefaultPage to 1, or when the order is already in Ordered
            // status. The two calls below differ only in that first flag.
            var isForbiddenEdit = !mainOrder.HasShopCartItem && DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn())!.OrderedTableDefaultPage == 1;
            if (mainOrder.CurrentOrder.OrderStatus == DiningOrderStatus.Ordered)
            {
                isForbiddenEdit = true;
            }
            if (isForbiddenEdit)
            {
                await UIHelper.StandardOrderDish(AlertDialog, mainOrder.CurrentOrder, true, false, false);
            }
            else
            {
                await UIHelper.StandardOrderDish(AlertDialog, mainOrder.CurrentOrder, false, false, false);

            }
            // The order screen may have changed the group, so data is refreshed and reloaded once
            // it returns.
            await TableOrderDataManager.ManaulQuery();
            await LoadTables();
        }

        private async Task AddGroupOrder(List<TableOrderVModel> orders)
        {
            // SelectedItems carries the SignFlags of the group's current tables, so the picker
            // receives which tables are already in the group.
            var option = new DialogCompOption()
            {
                Title = "",
                FullScreen = true,
                Size = Size.ExtraExtraLarge,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object?>()
                {
                    ["AllTables"] = TableOrderDataManager.AllTables,
                    ["SelectedItems"] = orders.Select(t => t.SignFlag).ToList()
                }
            };
            var selectTables = await AlertDialog.ShowDialog<SelectGroupOrderTableDialog, List<TableOrderVModel>>(option);
            if (selectTables != null && !selectTables.IsNullOrEmpty() && selectTables.Count >= 1)
            {//增加联台
                var mainOrder = orders.FirstOrDefault(t => t.CurrentOrder.IsGroupMain == 1);
                // If any picked table's SignFlag matches a table already in this group, the whole
                // addition is rejected and nothing is sent.
                if (selectTables.Exists(t => orders.Any(o => o.SignFlag.Equals(t.SignFlag))))
                {
                    await AlertDialog.ShowErrorMessage("选中的桌台已是联台状态");
                    return;
                }
                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    // The request carries every picked table's OrderId and TableId, plus the main
                    // order's pair, so the service knows which order to join them to.
                    await ConsumptionService.AddGroupOrders(new GroupAddOrdersParamVModel()
                    {
                        OperatorId = LocalData.CurrentStaffId,
                        OperatorName = LocalData.CurrentStaffName,
                        AuthId = LocalData.AuthStaffId,
                        AuthName = LocalData.AuthStaffName,
                        Tables = selectTables!.Select(t => new GroupOrdersTableParamVModel()
                        {
                            OrderId = t.OrderId,
                            TableId = t.TableId
                        }).ToList(),
                        MainOrder = new GroupOrdersTableParamVModel()
                        {
                            OrderId = mainOrder!.OrderId,
                            TableId = mainOrder.TableId
                        }
                    });
                    await AlertDialog.ShowInfoMessage("加台成功");
                    await TableOrderDataManager.ManaulQuery();
                    // The broadcast comes after ManaulQuery, so it is sent once the local cache is
                    // up to date.
                    LocalData.LocalMessage.SendTableRefreshMsg();
                    await LoadTables();
                }, "加载中，请稍候...");
            }
        }

        private async Task CancelGroupOrder(List<TableOrderVModel> orders)
        {
            // The first table's group name is used in the prompt, and every list from LoadTables
            // has at least two tables.
            var confirmRes = await AlertDialog.ShowConfirm($"确定要取消[{orders.FirstOrDefault()!.CurrentOrder.GroupName}]吗？", title: "操作提示");
            if (confirmRes != DialogResult.Yes)
            {
                return;
            }
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Dissolving sends the group's ConsumptionId and the CurrentOrder.Id of every
                // non-main table, so the main order itself is not in the list.
                await ConsumptionService.RemoveGroupOrder(orders.FirstOrDefault()!.ConsumptionId, orders.Where(t => t.CurrentOrder.IsGroupMain == 0).Select(t => t.CurrentOrder.Id).ToList(), true);
                await AlertDialog.ShowInfoMessage("取消联台成功");
                await TableOrderDataManager.ManaulQuery();
                LocalData.LocalMessage.SendTableRefreshMsg();
                await LoadTables();
            }, "加载中，请稍候...");
        }

        private async Task RemoveGroupOrder(TableOrderVModel order)
        {
            var confirmRes = await AlertDialog.ShowConfirm($"确定要把[{order.TableName}]从[{order.CurrentOrder.GroupName}]移除吗？", title: "操作提示");
            if (confirmRes != DialogResult.Yes)
            {
                return;
            }
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Detaching a single table sends its own OrderId as a one-element list under the
                // group's ConsumptionId.
                await ConsumptionService.RemoveGroupOrder(order.CurrentOrder.ConsumptionId, [order.OrderId], true);
                await AlertDialog.ShowInfoMessage("移除联台成功");
                await TableOrderDataManager.ManaulQuery();
                LocalData.LocalMessage.SendTableRefreshMsg();
                await LoadTables();
            }, "加载中，请稍候...");
        }

        private async Task AddNewGroupOrder()
        {
            await this.Invoke(async () =>
            {
                // After the grouping dialog closes, the list is rebuilt from AllTables as it
                // stands, with no ManaulQuery beforehand.
                await UIHelper.GroupOrderTable(AlertDialog);
                await LoadTables();
            });

        }

    }
}
