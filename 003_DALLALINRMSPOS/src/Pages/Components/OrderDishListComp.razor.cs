/*
 * Shows an order's dish rows, built from a ConsumptionLogic, and tracks which rows are selected,
 * either as one SelectedItem or, in batch mode, as a set of row ids. ResetAllOrderData rebuilds
 * the rows, the kitchen-print error messages and the promotion map, then restores or picks a
 * selection and reports it through OnItemSelected. SetBatchItemSelectModel switches between single
 * and batch selection, and SetSelectDish either toggles ids or replaces SelectedItem depending on
 * that mode. Dish operations are not handled here but passed to the parent as
 * OrderOpeationEventArg through OnOpeationClick.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public partial class OrderDishListComp: BaseComponent
    {
        [Parameter]
        public EventCallback<OrderOpeationEventArg> OnOpeationClick { get; set; }

        [Parameter]
        public Func<ShowOrderItemVModel, Task>? OnItemSelected { get; set; }

        [Parameter]
        public Func<ShowOrderItemVModel, bool>? HasMustRequestEvent { get; set; }

        [Parameter]
        public ConsumptionLogic? OrderLogic { get; set; }

        [Parameter]
        public Func<ShowOrderItemVModel, Task>? OnMsutRequestSelectEvent { get; set; }

        [Parameter]
        public Func<long, string>? GetKitPrintErrMsg { get; set; }

        /// <summary>
        /// Sent as the event argument when the shop-cart commission staff change is requested.
        /// </summary>
        [Parameter]
        public List<BiStaffInfo> CommissStaffs { get; set; }

        [Parameter]
        public bool ShowSummaryItem { get; set; } = true;

        [Parameter]
        public string? ClassName { get; set; }

        [Parameter]
        public string EmtpyMsg { get; set; } = "当前购物车为空";

        public ShowOrderItemVModel? SelectedItem { get; set; }

        private bool isMultipleSelectItemMode = false;
        private ConsumptionLogic amountLogic;
        /// <summary>
        /// Ids of the rows picked in batch mode; only consulted while isMultipleSelectItemMode is
        /// true.
        /// </summary>
        private HashSet<string> multipleSelectItemIds = new HashSet<string>();
        private int multipleSelectItemType = 1; //1-未下单 2-已下单


        /// <summary>
        /// In batch mode the picked rows are returned in Dishes order; otherwise the list holds the
        /// single SelectedItem or is empty, so callers get a list in both modes.
        /// </summary>
        public List<ShowOrderItemVModel>? MultipleSelectedItems
        {
            get
            {
                if (isMultipleSelectItemMode)
                {
                    return Dishes.Where(t =>
                    {
                        return multipleSelectItemIds.Contains(t.Id);
                    }).ToList();
                }
                else
                {
                    if (SelectedItem != null)
                    {
                        return [SelectedItem];
                    }
                    else
                    {
                        return new List<ShowOrderItemVModel>();
                    }
                }
            }
        }

        public List<ShowOrderItemVModel> OrderedDishes => Dishes.FindAll(t => !t.Item.IsShopCart);
        public List<ShowOrderItemVModel> ShopCartDishes => Dishes.FindAll(t => t.Item.IsShopCart);

        public List<ShowOrderItemVModel> Dishes { get; set; } = new List<ShowOrderItemVModel>();

        /// <summary>
        /// Rows that batch mode may pick: main rows of item type Sam that are not appendages,
        /// limited to shop-cart rows for type 1 and to ordered rows for type 2.
        /// </summary>
        public List<ShowOrderItemVModel> CanMultipleSelectItem
        {
            get
            {
                if (multipleSelectItemType == 1)
                {
                    return Dishes?.Where(t =>
                    {
                        return t.Item.PackageFlag != OrderDishPackageFlag.Appendage 
                                 && t.Item.IsShopCart && t.Item.ItemType == OrderDishItemType.Sam;
                    })?.ToList() ?? new List<ShowOrderItemVModel>();
                }
                else
                {
                    return Dishes?.Where(t =>
                    {
                        return t.Item.PackageFlag != OrderDishPackageFlag.Appendage
                                 && !t.Item.IsShopCart && t.Item.ItemType == OrderDishItemType.Sam;
                    })?.ToList() ?? new List<ShowOrderItemVModel>();
                }
            }
        }

        private Dictionary<string, List<OrderItemPromoInfoVModel>> itemPromoMap = new Dictionary<string, List<OrderItemPromoInfoVModel>>();
        private Dictionary<long, string> orderDishPrintErrMsg = new Dictionary<long, string>();

        /// <summary>
        /// Runs after every render, so the selected row is scrolled into the "dish-cart-list"
        /// container whenever the list redraws with a selection.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (SelectedItem != null)
            {
                await JSRuntime.InvokeVoidAsync("scrollIntoView", SelectedItem.Id.ToStr(), "dish-cart-list");
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        public bool IsAllMultipleItemSelected()
        {
            // A count check first, then set equality both ways: with candidates {a,b}, the picks
            // {a,b} give true, while {a,c} pass the count check but fail because b is missing.
            var ids = CanMultipleSelectItem.Select(t => t.Id);
            if (ids.Count() != multipleSelectItemIds.Count)
            {
                return false;
            }
            bool result = ids.Except(multipleSelectItemIds).Any() == false
                            && multipleSelectItemIds.Except(ids).Any() == false;
            return result;
        }

        public int MultipleSelectedCount()
        {
            return multipleSelectItemIds.Count;
        }

        protected override Task OnInitializedAsync()
        {
            return base.OnInitializedAsync();
        }

        /// <summary>
        /// Returns null rather than an empty list when the row key has no promotion entry.
        /// </summary>
        private List<OrderItemPromoInfoVModel> GetItemPromoInfo(string uniKey)
        {
            if (itemPromoMap.TryGetValue(uniKey, out var promoInfos))
            {
                return promoInfos;
            }
            return null;
        }

        private async Task ChangePackageDish(ShowOrderItemVModel item)
        {
            await OnOpeationClick.InvokeAsync(new OrderOpeationEventArg
            {
                EventType = OrderOpeationEventType.ChangePackageDish,
                Arg = item
            });
        }

        private async Task ChangeMultiDish(ShowOrderItemVModel item)
        {
            await OnOpeationClick.InvokeAsync(new OrderOpeationEventArg
            {
                EventType = OrderOpeationEventType.ChangeMultiDish,
                Arg = item
            });
        }

        private async Task ChangeShopCartCommissStaff()
        {
            await OnOpeationClick.InvokeAsync(new OrderOpeationEventArg
            {
                EventType = OrderOpeationEventType.ChangeStrandShopCartCommissStaff,
                Arg = CommissStaffs
            });
        }

        /// <summary>
        /// The checkbox state is ignored; SetSelectDish toggles the id, so state and selection stay
        /// in sync only while each click toggles once.
        /// </summary>
        private async Task MultipleSelectItem(bool state, ShowOrderItemVModel dish)
        {
            await SetSelectDish(dish);
        }

        public async Task ResetAllOrderData(ConsumptionLogic orderLogic, ShowOrderItemVModel defaultSelected = null)
        {
            // On a null logic the method returns before touching Dishes, so the previous rows and
            // selection remain.
            this.amountLogic = orderLogic;
            if (amountLogic == null)
            {
                return;
            }
            Dishes = amountLogic?.GetShowItems()?? new List<ShowOrderItemVModel>();
            // Rows are listed by descending SortIndex of their first origin item.
            Dishes = Dishes.OrderByDescending(t => t.FirstOriginItem.SortIndex).ToList();
            if(GetKitPrintErrMsg != null) {
                // The error map is rebuilt from scratch, keyed by every sub-item id of each origin
                // item of merged rows, or of the row's own item otherwise.
                orderDishPrintErrMsg = new Dictionary<long, string>();
                foreach (var dishItem in Dishes)
                {
                    if (dishItem.IsMerge)
                    {
                        foreach (var item in dishItem.OriginItems)
                        {
                            foreach (var subItem in OrderModel.GetItemAllSubItems(item, true,true))
                            {
                                var result = GetKitPrintErrMsg.Invoke(subItem.Id);
                                orderDishPrintErrMsg[subItem.Id] = result;
                            }
                        }
                    }
                    else
                    {
                        foreach (var subItem in OrderModel.GetItemAllSubItems(dishItem.Item,true, true))
                        {
                            var result = GetKitPrintErrMsg.Invoke(subItem.Id);
                            orderDishPrintErrMsg[subItem.Id] = result;
                        }
                    }
                }
            }
            
            itemPromoMap?.Clear();
            itemPromoMap = orderLogic.GetShowItemPromoMaps(Dishes);
            // Captured before the selection is re-resolved, so a selection that vanishes can later
            // be reported as null.
            bool beforeSelected = SelectedItem != null;
            if (!isMultipleSelectItemMode && SelectedItem != null)
            {
                // The old selection is looked up again by Id, because the rebuilt rows are new
                // objects; a row that no longer exists leaves SelectedItem null.
                SelectedItem = Dishes.FirstOrDefault(t => t.Id == SelectedItem.Id);
                if (SelectedItem != null)
                {
                    await (OnItemSelected?.Invoke(SelectedItem) ?? Task.CompletedTask);
                }
            }

            // In batch mode this toggles the row's id instead of selecting it.
            if (defaultSelected != null)
            {
                await SetSelectDish(defaultSelected);
            }

            if (!isMultipleSelectItemMode && SelectedItem == null)
            {
                if (Dishes.Count > 0)
                {
                   SelectedItem = GetDefaultSelected();
                    if (SelectedItem != null)
                    {
                        await (OnItemSelected?.Invoke(SelectedItem) ?? Task.CompletedTask);
                    }
                }
                if (SelectedItem == null)
                {
                    // Parents are told about a cleared selection only if something was selected
                    // before this reset; an empty list that was already unselected raises no
                    // callback.
                    if (beforeSelected)
                    {
                        await (OnItemSelected?.Invoke(SelectedItem) ?? Task.CompletedTask);
                    }
                }
            }
            this.StateHasChanged();
        }

        private bool IsSelectedItem(ShowOrderItemVModel item)
        {
            if (isMultipleSelectItemMode)
            {
                return multipleSelectItemIds.Contains(item.Id);
            }
            else
            {
                // Appendage rows whose ParentItemId matches the selected row's item are
                // highlighted together with it.
                if (item?.Id == SelectedItem?.Id)
                {
                    return true;
                }
                else if (item.Item.PackageFlag == OrderDishPackageFlag.Appendage && item.Item.ParentItemId == SelectedItem?.Item.Id)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// Candidates exclude appendages and multi or cohere append rows; ordering by !IsShopCart
        /// puts shop-cart rows first (false sorts before true), then the newest CreatedOn. For
        /// example, a cart row from earlier wins over an ordered row created later.
        /// </summary>
        private ShowOrderItemVModel GetDefaultSelected()
        {
            return Dishes?.Where(t => {
                    return t.Item.ItemType == OrderDishItemType.Sam 
                           && t.Item.PackageFlag != OrderDishPackageFlag.Appendage 
                           && t.Item.MultiFlag != OrderDishMultiFlag.Append
                           && t.Item.CohereFlag != OrderDishCohereFlag.Append;
                    }).OrderBy(t => !t.Item.IsShopCart)
                 .ThenByDescending(t => t.Item.CreatedOn)
                 .FirstOrDefault();
        }

        public async Task SetSelectDish(ShowOrderItemVModel dish)
        {
            if (isMultipleSelectItemMode)
            {
                // Type 1 accepts only shop-cart rows; type 2 rejects shop-cart rows and returned
                // rows (IsReturn == 1). A rejected row changes nothing and raises no callback.
                if (multipleSelectItemType == 1 && dish.FirstOriginItem.IsShopCart == false)
                {
                    return;
                }
                else if (multipleSelectItemType == 2)
                {
                    if (dish.FirstOriginItem.IsShopCart || dish.FirstOriginItem.IsReturn == 1)
                    {
                        return;
                    }
                }

                if (multipleSelectItemIds.Contains(dish.Id))
                {
                    multipleSelectItemIds.Remove(dish.Id);
                }
                else
                {
                    multipleSelectItemIds.Add(dish.Id);
                }
                // The toggled row is reported whether it was just added or removed.
                await (OnItemSelected?.Invoke(dish) ?? Task.CompletedTask);
            }
            else
            {
                // A null dish clears the selection without notifying OnItemSelected.
                if (dish == null)
                {
                    SelectedItem = null;
                    return;
                }
                // Only a row that is present in Dishes can become selected; if the id is not
                // found, SelectedItem becomes null and that null is passed to OnItemSelected.
                SelectedItem = Dishes.Find(t => t.Id == dish.Id);
                await (OnItemSelected?.Invoke(SelectedItem) ?? Task.CompletedTask);
            }
        }

        internal void SetBatchItemSelectModel(bool isBatchSelectItem, int selectItemType)
        {
            this.isMultipleSelectItemMode = isBatchSelectItem;
            // Leaving batch mode drops all picked ids and falls back to the default row; entering
            // it clears the single selection. Neither branch re-renders or raises OnItemSelected.
            if (!isMultipleSelectItemMode)
            {
                multipleSelectItemIds.Clear();
                SelectedItem = GetDefaultSelected();
            }
            else
            {
                SelectedItem = null;
            }
            // Set last, so GetDefaultSelected above runs while the previous type is still in
            // effect (it does not depend on the type).
            multipleSelectItemType = selectItemType;
        }

        internal void SetBatchItemCheckAll(bool checkAll)
        {
            multipleSelectItemIds.Clear();
            if (checkAll)
            {
                // Check-all replaces the set with the current candidate ids, so it follows the
                // type chosen in SetBatchItemSelectModel.
                multipleSelectItemIds = CanMultipleSelectItem?.Select(t => t.Id).ToHashSet() ?? new HashSet<string>();
            }
            this.StateHasChanged();
        }
    }
}
