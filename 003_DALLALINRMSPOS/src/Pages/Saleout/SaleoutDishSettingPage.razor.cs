/*
 * Runs a Blazor page that lists saleout records for either regular dishes or feeding items and
 * lets the operator set, edit, cancel and print them. After the first render, LoadData builds a
 * category list and a one-entry-per-spec dish list, then RefreshSaleOutList loads the current
 * records into saleOutDatas and refreshes the dish data component. CheckDishSaleout compares a
 * dish's specs against saleOutDatas to work out its state, while GetDishDatas hands out the
 * category and dish lists. Row clicks either toggle selectedSaleoutIds in edit mode or open a
 * setting dialog, and the batch, clear-all and remaining-number actions first check a role
 * permission, then call SaleoutService and reload the list on success.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Business.Services.Saleout;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Saleout;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Components;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Saleout
{
    /// <summary>
    /// 菜品沽清设置
    /// </summary>
    public partial class SaleoutDishSettingPage
    {
        /// <summary>
        /// 沽清类型
        /// </summary>
        [Parameter]
        public DishSaleOutItemType SaleoutItemType { get; set; }

        [Parameter]
        public string Keyword { get; set; }

        /// <summary>
        /// Invoked after a single dish selection or a non-cancel batch saleout, whether or not the
        /// saleout was actually set.
        /// </summary>
        [Parameter]
        public EventCallback AfterItemClick { get; set; }

        /// <summary>
        /// Current records for the active item type; RefreshSaleOutList replaces the whole list,
        /// and the row, selection, check and print handlers all read it.
        /// </summary>
        private List<SaleOutVModel> saleOutDatas = [];

        /// <summary>
        /// Narrowed by LoadData to the categories that have at least one listed dish or are the
        /// parent of such a category.
        /// </summary>
        private List<BiDishTypeInfo> listTypes = [];
        /// <summary>
        /// Holds one entry per dish spec, each with a single-item Specs list.
        /// </summary>
        private List<DishPriceModel> listDishes = [];

        /// <summary>
        /// Component reference that RefreshSaleOutList dereferences with '!', so loading must not
        /// start before the first render has assigned it.
        /// </summary>
        private DishDataListComp? compDishData;
        /// <summary>
        /// Holds saleout record Ids, not dish ids; OnSwitchEditMode empties it when edit mode is
        /// turned off.
        /// </summary>
        private List<long> selectedSaleoutIds = [];
        private bool isEditMode = false;
        private bool isMutilSelected = false;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Any value other than Dish or Feeding falls back to Dish, so the two-way branches in
            // LoadData and RefreshSaleOutList cover every case.
            if (SaleoutItemType != DishSaleOutItemType.Dish && SaleoutItemType != DishSaleOutItemType.Feeding)
            {
                SaleoutItemType = DishSaleOutItemType.Dish;
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Loading waits for the first render so that compDishData exists when
            // RefreshSaleOutList calls Refresh; StateHasChanged is needed because the data arrives
            // after that render.
            if (firstRender)
            {
                await LoadData();
                StateHasChanged();
            }
        }

        private Task MutilSelectStatusChanged(bool isMutilSelected)
        {
            this.isMutilSelected = isMutilSelected;
            return Task.CompletedTask;
        }

        private async Task LoadData()
        {
            await InvokeInLoading(async () =>
            {
                listTypes = DataCache.Instance.DishTypes;
                // Keeps only enabled dishes, and the sort by DishId below makes the per-spec
                // entries come out in dish id order.
                List<DishPriceModel> list = ObjectCopyUtil.DeepCloneByEmit(BusinessLogicBiz.FindDishPriceViewList().FindAll(o => o.Dish.IsEnable == (int)EnumIsEnable.Enable));
                list = list.OrderBy(t => t.Dish.DishId).ToList();

                // Dish mode keeps dishes whose IsFeedingDish is Disable, and Feeding mode keeps
                // those whose IsFeedingDish is Enable.
                if (SaleoutItemType == DishSaleOutItemType.Dish)
                {
                    list = list.Where(x => x.Dish.IsFeedingDish == (int)EnumIsEnable.Disable).ToList();
                }
                else
                {
                    list = list.Where(x => x.Dish.IsFeedingDish == (int)EnumIsEnable.Enable).ToList();
                }
                listDishes = [];

                // A dish with N specs becomes N entries, each holding one spec. For example, a
                // dish with specs 11 and 12 yields one entry with Specs [11] and one with Specs
                // [12], and a dish with no specs yields none.
                foreach (var dish in list)
                {
                    foreach (var spec in dish.Specs)
                    {
                        DishPriceModel item = ObjectCopyUtil.DeepCloneByEmit(dish);
                        item.Specs = new List<DishSpecModel>(1) { item.Specs.FirstOrDefault(t => t.SpecId == spec.SpecId)! };
                        if (item.Specs.Count == 1)
                        {
                            listDishes.Add(item);
                        }
                    }
                }

                // Categories referenced directly by at least one per-spec entry.
                List<BiDishTypeInfo> useDishTypes = listTypes.FindAll(o => listDishes.Exists(t => t.DishType.DishTypeId == o.DishTypeId));
                // A category is kept if it is a used category with ParentId > 0 or if it is the
                // parent of a used category. For example, a used category 5 under parent 2 keeps
                // both 5 and 2, while a used category with ParentId 0 is kept only if it is also
                // the parent of another used category.
                listTypes = listTypes.FindAll(o => useDishTypes.Exists(t =>
                    (t.DishTypeId == o.DishTypeId && t.ParentId > 0)
                    || t.ParentId == o.DishTypeId));

                await RefreshSaleOutList();
            });
        }

        private async Task RefreshSaleOutList()
        {
            if (SaleoutItemType == DishSaleOutItemType.Dish)
            {
                saleOutDatas = await new DishSaleOutBusiness().GetDishSaleOutList();
            }
            else
            {
                saleOutDatas = await new DishSaleOutBusiness().GetFeedingSaleOutList();
            }
            // Refresh may return null, so it falls back to a completed task.
            await (compDishData!.Refresh() ?? Task.CompletedTask);
        }

        private Tuple<List<BiDishTypeInfo>, List<DishPriceModel>> GetDishDatas()
        {
            // Null lists are returned as empty ones so callers can enumerate them without a check.
            return Tuple.Create(listTypes ?? [], listDishes ?? []);
        }

        private SaleoutCheckResult CheckDishSaleout(DishPriceModel dish)
        {
            return BuildDishSaleoutResult(dish, (dishId, specId) =>
            {
                // A record matches on both dish id and spec id, and a spec without a record maps
                // to SaleoutCheckResult.Empty.
                SaleOutVModel? dish = saleOutDatas.FirstOrDefault(t => t.DishId == dishId && t.SpecId == specId);
                if (dish == null)
                {
                    return SaleoutCheckResult.Empty;
                }
                // Evaluates the record at the current RMS time, which gives both the sold-out flag
                // and the remaining quantity.
                var (isSaleout, leftNum) = dish.IsSaleout(RMSDateTime.Now);
                return new SaleoutCheckResult
                {
                    IsSaleout = isSaleout,
                    LeftNum = leftNum,
                    Saleout = dish
                };
            });
        }

        /// <summary>
        /// Combines the per-spec results supplied by checkSpec into one result for the whole dish.
        /// </summary>
        private static SaleoutCheckResult BuildDishSaleoutResult(DishPriceModel dish, Func<long, long, SaleoutCheckResult> checkSpec)
        {
            // A null dish, or one with no specs, is reported as sold out with 0 left.
            if (dish?.Specs == null || dish.Specs.Count == 0)
            {
                return new SaleoutCheckResult
                {
                    IsSaleout = true,
                    LeftNum = 0
                };
            }

            List<SaleoutCheckResult> details = dish.Specs
                .Select(t => checkSpec(dish.Dish.DishId, t.SpecId))
                .Where(t => t.Saleout != null)
                .ToList();

            // If any spec's result lacks a Saleout record, the whole dish is reported as Empty.
            // For example, with 2 specs and only 1 record, details.Count is 1 and Empty is
            // returned.
            if (details.Count == 0 || dish.Specs.Count > details.Count)
            {
                return SaleoutCheckResult.Empty;
            }

            // The dish counts as sold out only when every spec is. LeftNum is -1 if any spec
            // reports -1 and otherwise the largest value, so specs with -1 and 5 give -1, while 3
            // and 0 give 3.
            return new SaleoutCheckResult
            {
                IsSaleout = details.All(t => t.IsSaleout),
                LeftNum = details.Any(t => t.LeftNum == -1) ? -1M : details.Max(t => t.LeftNum),
                Saleout = details.FirstOrDefault(t => t.Saleout != null)?.Saleout
            };
        }

        private void OnSwitchEditMode()
        {
            isEditMode = !isEditMode;
            if (!isEditMode)
            {
                selectedSaleoutIds.Clear();
            }
        }

        private void OnClickAll()
        {
            // Compares counts only: any selection whose size differs from saleOutDatas selects
            // every record, and a selection of equal size is cleared.
            if (selectedSaleoutIds.Count != saleOutDatas.Count)
            {
                selectedSaleoutIds = [.. saleOutDatas.Select(o => o.Id)];
            }
            else
            {
                selectedSaleoutIds.Clear();
            }
        }

        private async Task OnSelectDish(DishClickEventData ev)
        {
            // The list is reloaded only when SetDishSaleOut returns true.
            if (await SetDishSaleOut(ev.Dish))
            {
                await RefreshSaleOutList();
            }

            if (AfterItemClick.HasDelegate)
            {
                await AfterItemClick.InvokeAsync();
            }
        }

        private async Task OnClickRow(SaleOutVModel data)
        {
            // In edit mode a click toggles the row's selection and opens no dialog.
            if (isEditMode)
            {
                if (selectedSaleoutIds.Contains(data.Id))
                {
                    selectedSaleoutIds.Remove(data.Id);
                }
                else
                {
                    selectedSaleoutIds.Add(data.Id);
                }
                return;
            }

            DialogCompOption option = new()
            {
                Title = $"沽清设置:{data.DishName}(单位:{data.SpecName})",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["SaleOutModel"] = data,
                }
            };

            // Only a Yes result reloads the list; any other result keeps the current data.
            var result = await AlertDialog.ShowDialog<SaleoutDishSettingDialog, DialogResult>(option);
            if (result == DialogResult.Yes)
            {
                await RefreshSaleOutList();
            }
        }

        private async Task OnClickCycleSaleNum(SaleOutVModel data)
        {
            // Records of type ToTalCycle are rejected with an error message before any permission
            // check.
            if (data.SaleOutType == DishSaleOutType.ToTalCycle)
            {
                await AlertDialog.ShowErrorMessage("总数沽清模式，无限制数量设置");
                return;
            }

            if (!await RightVerifyPower(Role.PosOperateType.DishSaleoutSetting, 0))
            {
                return;
            }

            // Product cycle mode opens the full setting dialog, and every other mode opens the
            // day-limit dialog.
            if (data.CycleMode == DishSaleoutCycleMode.Product)
            {

                DialogCompOption settingOption = new()
                {
                    Title = $"沽清设置:{data.DishName}(单位:{data.SpecName})",
                    Size = Size.Large,
                    ComponentParamters = new Dictionary<string, object?>
                    {
                        ["SaleOutModel"] = data,
                    }
                };

                var settingResult = await AlertDialog.ShowDialog<SaleoutDishSettingDialog, DialogResult>(settingOption);
                if (settingResult == DialogResult.Yes)
                {
                    await RefreshSaleOutList();
                }
            }
            else
            {
                DialogCompOption option = new()
                {
                    Title = "",
                    Size = Size.Medium,
                    ComponentParamters = new Dictionary<string, object?>
                    {
                        ["SaleoutData"] = data,
                    }
                };
                var result = await AlertDialog.ShowDialog<DayLimitSaleNumChangeDialog, DialogResult>(option);
                if (result == DialogResult.Yes)
                {
                    await RefreshSaleOutList();
                }
            }
        }

        private async Task OnClickUpdateLeftSaleNum(SaleOutVModel data)
        {
            if (!await RightVerifyPower(Role.PosOperateType.DishSaleoutUpdateLeftNum, 0))
            {
                return;
            }

            DialogCompOption option = new()
            {
                Title = "余量修改",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["MaxNum"] = data.TotalSaleNum,
                    ["Num"] = data.TodaySaleNum,
                }
            };

            // The dialog gets TotalSaleNum as MaxNum and TodaySaleNum as Num; a confirmed
            // result.Num is then applied to this single record.
            var result = await AlertDialog.ShowDialog<TodaySaleNumChangeDialog, UpdateLeftSaleNumResultViewModel>(option);
            if (result?.IsConfirm == true)
            {
                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    SaleoutService saleoutService = new();
                    await saleoutService.UpdateLeftNum([data], result.Num);

                    await RefreshSaleOutList();
                });
            }
        }

        private async Task OnBatchUpdateLeftSaleNum()
        {
            // Only ids that still appear in saleOutDatas are used, so stale ids in the selection
            // are ignored.
            List<SaleOutVModel> datas = saleOutDatas.FindAll(x => selectedSaleoutIds.Contains(x.Id));
            if (datas.IsNullOrEmpty())
            {
                return;
            }

            if (!await RightVerifyPower(Role.PosOperateType.DishSaleoutUpdateLeftNum, 0))
            {
                return;
            }

            // The dialog gets the smallest TotalSaleNum as MaxNum and the largest TodaySaleNum as
            // Num. For example, totals of 10 and 20 with today values of 4 and 7 give MaxNum 10
            // and Num 7.
            DialogCompOption option = new()
            {
                Title = $"余量修改（已选{datas.Count}项）",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object?>
                {
                    ["MaxNum"] = datas.Min(x => x.TotalSaleNum),
                    ["Num"] = datas.Max(x => x.TodaySaleNum),
                }
            };

            var result = await AlertDialog.ShowDialog<TodaySaleNumChangeDialog, UpdateLeftSaleNumResultViewModel>(option);
            if (result?.IsConfirm == true)
            {
                await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    SaleoutService saleoutService = new();
                    await saleoutService.UpdateLeftNum(datas, result.Num);

                    await RefreshSaleOutList();
                });
            }
        }
        private async Task OnBatchSaleout(BatchSaleoutEventArgs ev)
        {
            // Starts as false, so every early return below reports failure to the caller.
            ev.Result = false;

            await Invoke(async () =>
            {
                if (ev.IsCancelSaleout)
                {
                    if (ev.Dishes.IsNullOrEmpty())
                    {
                        return;
                    }

                    if (!await RightVerifyPower(Role.PosOperateType.DishSaleoutCancle, 0))
                    {
                        return;
                    }

                    var result = await AlertDialog.ShowConfirm("是否确定批量取消沽清？");
                    if (result != DialogResult.Yes)
                    {
                        return;
                    }
                    // Becomes true only when the loading callback has finished both the
                    // cancellation and the reload.
                    bool isOk = false;
                    await InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        await new SaleoutService().CancelSaleouts(ev.Dishes);
                        await RefreshSaleOutList();

                        isOk = true;
                    });
                    ev.Result = isOk;
                }
                else
                {
                    // Works like OnSelectDish but for several dishes, and also reports the outcome
                    // back through ev.Result.
                    bool result = await SetDishSaleOuts(ev.Dishes);
                    if (result)
                    {
                        await RefreshSaleOutList();
                    }

                    if (AfterItemClick.HasDelegate)
                    {
                        await AfterItemClick.InvokeAsync();
                    }
                    ev.Result = result;
                }
            });
        }

        private async Task OnBatchCancelSaleout()
        {
            // Cancels selectedSaleoutIds as they are, without filtering against saleOutDatas, and
            // leaves the selection in place afterwards.
            if (selectedSaleoutIds.IsNullOrEmpty())
            {
                return;
            }

            if (!await RightVerifyPower(Role.PosOperateType.DishSaleoutCancle, 0))
            {
                return;
            }

            var result = await AlertDialog.ShowConfirm("是否确定批量取消沽清？");
            if (result != DialogResult.Yes)
            {
                return;
            }

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                await new SaleoutService().CancelSaleout(selectedSaleoutIds);
                await RefreshSaleOutList();
            });
        }

        private async Task OnClearAll()
        {
            if (!await RightVerifyPower(Role.PosOperateType.DishSaleoutCancle, 0))
            {
                return;
            }

            var result = await AlertDialog.ShowConfirm("要清空所有沽清设置吗？");
            if (result != DialogResult.Yes)
            {
                return;
            }

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Ids are taken from the current saleOutDatas before cancelling; the reload
                // afterwards replaces the list.
                List<long> all = [.. saleOutDatas.Select(o => o.Id)];
                await new SaleoutService().CancelSaleout(all);
                await RefreshSaleOutList();
            });
        }

        private async Task OnPrint()
        {
            // A null or empty list shows an info message instead of printing.
            if (saleOutDatas == null || saleOutDatas.Count == 0)
            {
                await AlertDialog.ShowInfoMessage("没有可以打印的沽清数据");
                return;
            }

            DishSaleoutPrintModel data = new()
            {
                TicketName = "菜品沽清单",
                OrgName = ServiceContext.Current.Shop.ShopName,
                SaleoutDishItems = [],
            };

            foreach (var item in saleOutDatas)
            {
                // Each record becomes one line. A TodaySaleNum of 0 prints the sold-out marker
                // text, and any other value uses "0.####", so 2.5000 prints "2.5" and 3 prints
                // "3".
                data.SaleoutDishItems.Add(new()
                {
                    DishName = item.DishName + "(" + item.SpecName + ")",
                    CycleSaleNum = (item.TodaySaleNum == 0M ? "(售罄)" : item.TodaySaleNum.ToString("0.####")),
                    SaleoutTime = item.ModifiedOn.ToString("MM/dd HH:mm"),
                });
            }

            // The ticket is queued, BatchSaveRecord is called, and only then is the confirmation
            // message shown.
            PrintService printService = new();
            await printService.AddTicketPrintTask(data, PrintTicketType.DishSaleoutTicket);
            await printService.BatchSaveRecord();
            await AlertDialog.ShowInfoMessage("已发送打印指令");
        }
    }
}
