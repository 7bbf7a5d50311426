/*
 * Runs the table-merge flow for the dining-table order page and supplies this page's side of the
 * order-dish interaction contract. MergeOrder checks the merge permission and opens a full-screen,
 * two-step table picker. The chosen pair is validated inside the dialog's pre-confirm callback,
 * and only then does the consumption service merge the first chosen order into the second. After a
 * merge, the page reloads its tables, re-queries table order data and broadcasts a table-refresh
 * message. Most interface members do nothing or return empty values, because the page lists tables
 * rather than one order's dishes; its refresh members reload the tables.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.Print;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    /// <summary>
    /// 桌台订单页面
    /// </summary>
    public partial class DiningTablePage : BasePage, IOrderDishInteractive
    {
        /// <summary>
        /// 并台
        /// </summary>
        /// <param name="originTable"></param>
        /// <returns></returns>
        private async Task MergeOrder(TableOrderVModel originTable = null)
        {
            // The permission check comes before anything else, and a failed check returns here
            // without any message from this method.
            if (!await RightVerifyPower(PosOperateType.按单独并台操作权限1))
            {
                return;
            }
            // originTable is optional, so the null-conditional chain skips this check when no
            // table, order logic or consumption is present. Only a positive BanquetType blocks the
            // merge before the dialog opens.
            if (originTable?.OrderLogic?.Consumption?.BanquetType > 0)
            {
                await AlertDialog.ShowErrorMessage("目标桌台为宴席，不能并台");
                return;
            }
            // Both steps offer the same tables: occupied, GroupSerial 0 and not partly paid. Step
            // one preselects originTable's SignFlag when one was passed, or nothing otherwise.
            // BeforeConfirm runs when the user confirms, and the dialog stays open unless that
            // callback closes it.
            var option = new DialogCompOption
            {
                Title = "",
                FullScreen = true,
                Size = Size.ExtraExtraLarge,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new System.Collections.Generic.Dictionary<string, object>
                {
                    [nameof(SelectTableDialog.Title)] = "并台",
                    [nameof(SelectTableDialog.Multiple)] = true,
                    [nameof(SelectTableDialog.TwoStepMode)] = true,
                    [nameof(SelectTableDialog.LockOrderTitle)] = "",
                    [nameof(SelectTableDialog.TwoStep1TitleName)] = "待合并",
                    [nameof(SelectTableDialog.TwoStep2TitleName)] = "合并到",
                    [nameof(SelectTableDialog.TwoStep1DefaultSelected)] = originTable?.SignFlag ?? "",
                    [nameof(SelectTableDialog.AllTables)] = allTables,
                    [nameof(SelectTableDialog.TwoStep1CanSelectSign)] = allTables.Where(t => !t.IsEmpty && t.CurrentOrder.GroupSerial == 0 && t.CurrentOrder.OrderStatus != DiningOrderStatus.已部分支付).Select(t => t.SignFlag).ToList(),
                    [nameof(SelectTableDialog.TwoStep2CanSelectSign)] = allTables.Where(t => !t.IsEmpty && t.CurrentOrder.GroupSerial == 0 && t.CurrentOrder.OrderStatus != DiningOrderStatus.已部分支付).Select(t => t.SignFlag).ToList(),
                    [nameof(SelectTableDialog.BeforeConfirm)] = new Func<SelectTableDialog, List<TableOrderVModel>, Task>(async (sender, tableOrders) =>
                    {
                        // Index 0 is the table to be merged and index 1 is the table it merges
                        // into. Any other count leaves the dialog open without a message.
                        if (tableOrders.Count != 2)
                        {
                            return;
                        }
                        var fromTable = tableOrders[0];
                        // The checks run in order and stop at the first failure. The source must
                        // be occupied and have no payment, no coupon promotion and no deposit, and
                        // neither table may be a banquet. For example, a source with both a
                        // deposit and a banquet type shows only the deposit message.
                        if (fromTable.IsEmpty)
                        {
                            await AlertDialog.ShowErrorMessage("请选择占用的桌台");
                            return;
                        }
                        else if (fromTable.OrderLogic.ExistsPay)
                        {
                            await AlertDialog.ShowErrorMessage("待合并的桌台有支付，请撤销支付再重试");
                            return;
                        }
                        else if (fromTable.OrderLogic.ConsumptionPromos.Any(t => t.CouponId > 0))
                        {
                            await AlertDialog.ShowErrorMessage("待合并的桌台有票券优惠，请先撤销再重试");
                            return;
                        }
                        else if (fromTable.OrderLogic.ConsumptionDeposits.Count > 0)
                        {
                            await AlertDialog.ShowErrorMessage("待合并的桌台有订金，请先撤销再重试");
                            return;
                        }
                        else if (fromTable.OrderLogic.Consumption.BanquetType > 0)
                        {
                            await AlertDialog.ShowErrorMessage("待合并的桌台为宴席，不能并台");
                            return;
                        }
                        else if (tableOrders[1].OrderLogic.Consumption.BanquetType > 0)
                        {
                            await AlertDialog.ShowErrorMessage("目标桌台为宴席，不能并台");
                            return;
                        }
                        else
                        {
                            // warnMsg collects HTML list items for the confirm text, so an empty
                            // value means the merge loses nothing.
                            var warnMsg = "";
                            // Any promotion at all triggers this note, because the merge keeps
                            // only gifts and manual single-item discounts.
                            if (fromTable.OrderLogic.ConsumptionPromos?.Any() == true)
                            {
                                warnMsg += "<li>已参与的优惠仅保留赠送、单品手动折扣(减免)，其它优惠将移除</li>";
                            }
                            if (fromTable.OrderLogic.CardInfo != null)
                            {
                                warnMsg += "<li>会员信息将被移除</li>";
                            }
                            // With no warnings, the user sees a plain irreversibility prompt.
                            // Otherwise the list gains an irreversibility item and is shown in the
                            // confirm dialog. Any answer other than Yes cancels.
                            if (warnMsg.IsNullOrWhiteSpace())
                            {
                                if (await AlertDialog.ShowConfirm("并台后将不能撤销，是否继续？", "并台提醒") != DialogResult.Yes)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                warnMsg += "<li>并台后将不能撤销</li>";
                                if (await AlertDialog.ShowConfirm($"<div>并台后将发生如下变化，是否继续？</div><div>{warnMsg}</div>", "并台提醒") != DialogResult.Yes)
                                {
                                    return;
                                }
                            }
                            // Closing with the selected list is what hands that list back as the
                            // ShowDialog result below.
                            await sender.Close(tableOrders);
                        }
                    })
                }
            };
            var result = await AlertDialog.ShowDialog<SelectTableDialog, List<TableOrderVModel>>(option);
            // The result is empty when the dialog was dismissed. The count check repeats the
            // two-table rule before anything is changed.
            if (!result.IsNullOrEmpty() && result.Count == 2)
            {
                // The service is built from the source table's consumption id, and the merge
                // itself is run through that service.
                var service = await ConsumptionService.CreateConsumptionServiceFromShopCart(result[0].CurrentOrder.ConsumptionId);
                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    // The operator is recorded from the current staff, and the merge goes from the
                    // first table's order to the second's.
                    await service.MergeOrder(new MergeOrderParamVModel
                    {
                        OperatorId = LocalData.CurrentStaffId,
                        OperatorName = LocalData.CurrentStaffName,
                        FromOrderId = result[0].OrderId,
                        ToOrderId = result[1].OrderId
                    });
                    await AlertDialog.ShowInfoMessage("并台成功");
                    // Refreshes run in a fixed order: the page's table list, then the table order
                    // data query, then a message so other views reload their tables.
                    await RefreshTables(false);
                    await TableOrderDataManager.ManaulQuery();
                    LocalData.LocalMessage.SendTableRefreshMsg();
                });
            }
        }

        private async Task GroupOrderTable()
        {
            // Delegates table grouping to the shared UI helper and reloads the tables once it
            // completes.
            await Invoke(async () =>
            {
                await UIHelper.GroupOrderTable(this.AlertDialog);
                await RefreshTables(false);
            });
        }
        /// <summary>
        /// This page has no selected dish and no cooking container, and it reports its page type as
        /// the table-order consumption type.
        /// </summary>
        ShowOrderItemVModel? IOrderDishInteractive.SelectedItem => null;
        bool IOrderDishInteractive.IsFixedCookingContainter => false;
        int IOrderDishInteractive.ContainerPageType => ConsumptionType.桌台订单;

        /// <summary>
        /// The dish-specific callbacks have nothing to do on a table list, so they complete at
        /// once.
        /// </summary>
        Task IOrderDishInteractive.SetOrCancelMultiSelect()
        {
            return Task.CompletedTask;
        }

        Task IOrderDishInteractive.ResetSettle()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Both overloads ignore any selection and only reload the tables without the flag set.
        /// </summary>
        Task IOrderDishInteractive.RefreshOrderDishes(ShowOrderItemVModel defaultSelected)
        {
            return RefreshTables(false);
        }

        Task IOrderDishInteractive.RefreshOrderDishes()
        {
            return RefreshTables(false);
        }
        Task IOrderDishInteractive.RefreshDishData()
        {
            return Task.CompletedTask;
        }
        Task IOrderDishInteractive.RefreshDishSaleOutCacheData(bool refreshFromDb)
        {
            return Task.CompletedTask;
        }
        Task IOrderDishInteractive.AfterOrderDish()
        {
            return Task.CompletedTask;
        }

        Task IOrderDishInteractive.AfterSettled()
        {
            return Task.CompletedTask;
        }

        Task IOrderDishInteractive.RefreshConsumptionService()
        {
            return Task.CompletedTask;
        }

        Task IOrderDishInteractive.RefreshMemberCardDetailInfo(CardDetailVModel? card)
        {
            return Task.CompletedTask;
        }

        Task IOrderDishInteractive.SetSelectedItem(ShowOrderItemVModel? item)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Always returns null, whatever throwErrMsg is, and shows no message.
        /// </summary>
        ShowOrderItemVModel? IOrderDishInteractive.CheckIsEmptySelectedDish(bool throwErrMsg, string errMsg)
        {
            return null;
        }

        /// <summary>
        /// Always returns a new empty list, so callers never get null here.
        /// </summary>
        List<ShowOrderItemVModel> IOrderDishInteractive.CheckIsEmptyMulptileSelectedItem(bool throwErrMsg, string errMsg)
        {
            return new List<ShowOrderItemVModel>();
        }

        void IOrderDishInteractive.ContainerStateHasChanged()
        {
        }

        Task IOrderDishInteractive.RefreshFixedCookingContainer(ShowOrderItemVModel? item)
        {
            return Task.CompletedTask;
        }
    }
}
