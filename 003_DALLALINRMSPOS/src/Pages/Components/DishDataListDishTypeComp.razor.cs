/*
 * Renders a category bar above a dish list and reports the chosen category to the parent through
 * OnTypeClick. The bar holds parent categories (ParentId 0), child categories, and extra entries:
 * all, often-ordered, promotions, set meals, order labels, and a settings link. LoadSetting runs
 * before the first render and picks the layout: ShowType 1 shows big plus small categories, 2
 * shows big only, 3 shows small only. After the first render, Refresh pulls types and dishes from
 * GetOrderDishDatas, rebuilds the extra entries, and re-renders. It then waits on the hasRender
 * handshake before calling the JS module's "init", which paginates each list by element id. The
 * selection lives in selectedBigTypeId and selectedSmallTypeId, where 0 means "all", and
 * DisposeAsync releases the JS pagination for both lists.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business.BaseDataCache;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Components
{
    [ModuleAutoLoader(JSObjectReference = true)]
    public class DishDataListDishTypeComp : BaseModuleComp
    {
        /// <summary>
        /// Added as a bare attribute to every element this component builds, so the same scoped
        /// style selectors match all of its markup, including the raw icon markup.
        /// </summary>
        private const string ScopeAttribute = "b-mrx2cjxdih";

        /// <summary>
        /// Decides the settings source in LoadSetting and whether the settings link and the
        /// often-ordered entry in the combined layout are shown (see CanEditSetting). Saleout also
        /// forces both paginators to initialise in InvokeInitAsync.
        /// </summary>
        [Parameter]
        public ParentContainerType ParentType { get; set; }
        /// <summary>
        /// Hides the bar with display:none instead of skipping the markup, so the list ids that the
        /// JS pagination is bound to stay in the DOM.
        /// </summary>
        [Parameter]
        public bool IsVisible { get; set; } = true;
        [Parameter]
        public EventCallback<DishTypeClickArg> OnTypeClick { get; set; }
        [Parameter]
        public EventCallback OnSettingChanged { get; set; }
        /// <summary>
        /// Called once per rendered real category, with Type 3 for big types and 2 for small types.
        /// A result above zero draws a badge on that item.
        /// </summary>
        [Parameter]
        public Func<GetDishOrderNumbersArg, decimal> HasOrderNum { get; set; }

        /// <summary>
        /// Invoked without a null check on every Refresh, so it must be set before the first
        /// render. Item1 supplies the category tree and Item2 supplies the dishes.
        /// </summary>
        [Parameter]
        public Func<Tuple<List<BiDishTypeInfo>, List<DishPriceModel>>> GetOrderDishDatas { get; set; }

        /// <summary>
        /// Flat category tree: entries with ParentId 0 are big types, and the others are small
        /// types under the big type whose id equals their ParentId.
        /// </summary>
        private List<BiDishTypeInfo> _dishTypes = new List<BiDishTypeInfo>();
        private List<DishPriceModel> _dishes = new List<DishPriceModel>();
        /// <summary>
        /// Extra big-level entries rebuilt by FillDishTypes. Their ids are passed to
        /// OnBigTypeSelected exactly like real big type ids.
        /// </summary>
        List<BiDishTypeInfo> specialDishTypes = new List<BiDishTypeInfo>();

        /// <summary>
        /// 0 means "all"; the LocalData sentinel ids mark the often-ordered and promotion entries.
        /// Under the promotion entry, selectedSmallTypeId holds a promotion activity Id rather than
        /// a dish type id.
        /// </summary>
        private long selectedBigTypeId;
        private long selectedSmallTypeId;
        private OrderDishShowCategorySettingVModel setting = new OrderDishShowCategorySettingVModel();
        /// <summary>
        /// Render handshake: set to false just before StateHasChanged and back to true in
        /// OnAfterRenderAsync, so WaitIf can hold the JS init until the new list items exist in the
        /// DOM.
        /// </summary>
        private bool hasRender = false;

        /// <summary>
        /// One entry per promotion activity Id, shown as the small items under the promotion entry.
        /// Refreshed only while IsShowPromoType is on; otherwise the last list is kept.
        /// </summary>
        private List<DishPromoActivityVModel> allDishPromoActivities = new List<DishPromoActivityVModel>();

        /// <summary>
        /// Kept false because this class calls InvokeInitAsync itself once the lists have rendered,
        /// from Refresh and after the settings dialog closes.
        /// </summary>
        protected override bool AutoInvokeInit { get => false; }

        /// <summary>
        /// Small types that contain at least one configured often-ordered dish. Computed by
        /// OnOftenDishBigType and rendered under the often-ordered entry.
        /// </summary>
        private List<BiDishTypeInfo> _oftenSmalldishTypes = new List<BiDishTypeInfo>();

        protected override async Task OnInitializedAsync()
        {
            // Parameters are already assigned at this point, so ParentType can be read, and the
            // setting is in place before the first BuildRenderTree.
            LoadSetting();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Calls JS init once per visible list, passing the list id, the item class, the pagination
        /// container, the prev and next button ids, and the row count. ShowType 2 initialises only
        /// the big list and 3 only the small list; any other value, and every Saleout host,
        /// initialises both. The ids embed Id, so several instances on one page do not clash.
        /// </summary>
        protected override async Task InvokeInitAsync()
        {
            if (this.ParentType == ParentContainerType.Saleout)
            {
                await InvokeVoidAsync("init", $"big-category-list_{Id}", "category__item", $"big-pagination_{Id}", $"big-pagination-prev_{Id}", $"big-pagination-next_{Id}", setting.BigCategoryRows);
                await InvokeVoidAsync("init", $"small-category-list_{Id}", "category__item", $"small-pagination_{Id}", $"small-pagination-prev_{Id}", $"small-pagination-next_{Id}", setting.SmallCategoryRows);
            }
            else
            {
                if (setting.ShowType == 2)
                {
                    await InvokeVoidAsync("init", $"big-category-list_{Id}", "category__item", $"big-pagination_{Id}", $"big-pagination-prev_{Id}", $"big-pagination-next_{Id}", setting.BigCategoryRows);
                }
                else if (setting.ShowType == 3)
                {
                    await InvokeVoidAsync("init", $"small-category-list_{Id}", "category__item", $"small-pagination_{Id}", $"small-pagination-prev_{Id}", $"small-pagination-next_{Id}", setting.SmallCategoryRows);
                }
                else
                {
                    await InvokeVoidAsync("init", $"big-category-list_{Id}", "category__item", $"big-pagination_{Id}", $"big-pagination-prev_{Id}", $"big-pagination-next_{Id}", setting.BigCategoryRows);
                    await InvokeVoidAsync("init", $"small-category-list_{Id}", "category__item", $"small-pagination_{Id}", $"small-pagination-prev_{Id}", $"small-pagination-next_{Id}", setting.SmallCategoryRows);
                }
            }
        }

        /// <summary>
        /// The first render starts Refresh. hasRender is set after every render, including the one
        /// Refresh triggers while it waits on WaitIf.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender) await Refresh();
            hasRender = true;
        }

        /// <summary>
        /// Disposes both lists' JS pagination, even under ShowType 2 or 3 where only one list was
        /// initialised, then continues with the base disposal.
        /// </summary>
        public override async ValueTask DisposeAsync()
        {
            await this.Invoke(async () =>
            {
                await InvokeVoidAsync("dispose", $"big-category-list_{Id}");
                await InvokeVoidAsync("dispose", $"small-category-list_{Id}");
            });

            await base.DisposeAsync();
        }


        #region 分类
        /// <summary>
        /// SnackOrderDish and None hosts read this device's saved setting, keyed by the device
        /// serial number, and fall back to a default with all, label and set-meal entries on,
        /// promotions off, ShowType 1 and one row per list. Every other host gets a fixed default
        /// with label and set-meal entries off, so user settings never apply to it.
        /// </summary>
        private void LoadSetting()
        {
            if (this.ParentType == ParentContainerType.SnackOrderDish || this.ParentType == ParentContainerType.None)
            {
                setting = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).OrderDishShowCategorySetting;
                if (setting == null)
                {
                    setting = new OrderDishShowCategorySettingVModel()
                    {
                        BigCategoryRows = 1,
                        IsShowAllType = true,
                        IsShowOrderLabelType = true,
                        IsShowPackageType = true,
                        IsShowPromoType = false,
                        ShowType = 1,
                        SmallCategoryRows = 1
                    };
                }
            }
            else
            {
                setting = new OrderDishShowCategorySettingVModel()
                {
                    BigCategoryRows = 1,
                    IsShowAllType = true,
                    IsShowOrderLabelType = false,
                    IsShowPackageType = false,
                    IsShowPromoType = false,
                    ShowType = 1,
                    SmallCategoryRows = 1
                };
            }
        }
        /// <summary>
        /// Selects the promotion entry and resets the small selection to 0, so the small list
        /// starts on "all activities". Re-clicking the current entry does nothing.
        /// </summary>
        private async Task OnPromoActivityBigType()
        {
            if (selectedBigTypeId == LocalData.DEFAULT_PROMO_CATEGORY_ID)
            {
                return;
            }
            selectedBigTypeId = LocalData.DEFAULT_PROMO_CATEGORY_ID;
            selectedSmallTypeId = 0;

            if (OnTypeClick.HasDelegate)
            {
                // In ShowType 1 the small list switches to promotion activities. It is re-rendered
                // and its JS pagination rebuilt before the parent is told, so the paging matches
                // the new items.
                if (setting.ShowType == 1)
                {
                    hasRender = false;
                    StateHasChanged();
                    await WaitIf(() => hasRender, 5);
                    await InvokeVoidAsync("init", $"small-category-list_{Id}", "category__item", $"small-pagination_{Id}", $"small-pagination-prev_{Id}", $"small-pagination-next_{Id}", setting.SmallCategoryRows);
                }
                // IsActivity is true here because selectedBigTypeId was just set to the promotion
                // sentinel.
                await OnTypeClick.InvokeAsync(new DishTypeClickArg
                {
                    BigDishTypeId = selectedBigTypeId,
                    SmallDishTypeId = selectedSmallTypeId,
                    IsShowPlan = false,
                    IsActivity = selectedBigTypeId == LocalData.DEFAULT_PROMO_CATEGORY_ID
                });
            }
        }

        /// <summary>
        /// Selects the often-ordered entry. Snack hosts use the snack id list and every other host
        /// uses the standard list from this device's local config.
        /// </summary>
        private async Task OnOftenDishBigType()
        {

            if (selectedBigTypeId == LocalData.DEFAULT_OFTEN_CATEGORY_ID)
            {
                return;
            }

            var setDishIds = new List<long>();

            if (this.ParentType == ParentContainerType.SnackOrderDish)
            {
                setDishIds = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).SnackOftenDishIds;
            }
            else
            {
                setDishIds = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).StandardOftenDishIds;
            }

            // Example: configured ids [11, 12], where dishes 11 and 12 both belong to small type
            // 5; the distinct type ids are {5}, so only type 5 is listed. When the configured list
            // is empty, the previous _oftenSmalldishTypes is kept.
            if (!setDishIds.IsNullOrEmpty())
            {
                // Only dishes loaded by the last Refresh count, so configured ids with no loaded
                // dish add no type.
                var dishTypeIds = _dishes
                    .Where(t => setDishIds.Contains(t.Dish.DishId))
                    .Select(t => t.Dish.DishTypeId).Distinct();

                _oftenSmalldishTypes = _dishTypes.Where(t => dishTypeIds.Contains(t.DishTypeId)).ToList();
            }

            selectedBigTypeId = LocalData.DEFAULT_OFTEN_CATEGORY_ID;
            selectedSmallTypeId = 0;

            if (OnTypeClick.HasDelegate)
            {
                if (setting.ShowType == 1)
                {
                    hasRender = false;
                    StateHasChanged();
                    await WaitIf(() => hasRender, 5);
                    await InvokeVoidAsync("init", $"small-category-list_{Id}", "category__item", $"small-pagination_{Id}", $"small-pagination-prev_{Id}", $"small-pagination-next_{Id}", setting.SmallCategoryRows);
                }
                await OnTypeClick.InvokeAsync(new DishTypeClickArg
                {
                    BigDishTypeId = selectedBigTypeId,
                    SmallDishTypeId = selectedSmallTypeId,
                    IsShowPlan = false,
                    IsActivity = selectedBigTypeId == LocalData.DEFAULT_OFTEN_CATEGORY_ID
                });
            }
        }

        /// <summary>
        /// 刷新类别数据
        /// </summary>
        /// <returns></returns>
        public async Task Refresh()
        {
            // Reloads the data and rebuilds the bar. The order matters: data, extra entries,
            // render, wait for the render, JS init, then an optional default selection, because
            // init needs the rendered list items.
            await this.Invoke(async () =>
            {
                //获取数据
                (_dishTypes, _dishes) = GetOrderDishDatas();

                //分类菜活动
                if (setting.IsShowPromoType)
                {
                    // The GroupBy on Id keeps one activity per Id, whatever equality Distinct
                    // applies. Two dishes carrying separate objects for activity 7 yield a single
                    // entry for 7.
                    var allPromoActivities = _dishes
                        .Where(t => !t.PromoActivites.IsNullOrEmpty())
                        .SelectMany(t => t.PromoActivites)
                        .Distinct();
                    this.allDishPromoActivities = allPromoActivities
                        .GroupBy(g => g.Id)
                        .Select(v => v.FirstOrDefault())
                        .ToList();
                }

                //重新生成类别
                FillDishTypes();

                //重新渲染分类菜列表
                hasRender = false;
                StateHasChanged();
                await WaitIf(() => hasRender, 5);

                //初始化分类列表
                await InvokeInitAsync();

                // Auto-selects a first category only when nothing is selected yet, categories
                // exist, and no "all" entry is shown. When the "all" entry is visible, 0/0 already
                // means "all".
                if (selectedBigTypeId == 0
                    && selectedSmallTypeId == 0
                    && !_dishTypes.IsNullOrEmpty()
                    && !setting.IsShowAllType)
                {
                    if (setting.ShowType == 1)
                    {
                        // Example: big types 100 and 200, with small types 101 and 102 under 100;
                        // the result is big 100 and small 101. With no big types, both stay 0.
                        selectedBigTypeId = _dishTypes.FirstOrDefault(t => t.ParentId == 0)?.DishTypeId ?? 0;
                        selectedSmallTypeId = _dishTypes.Where(t => t.ParentId == selectedBigTypeId)?.FirstOrDefault()?.DishTypeId ?? 0;
                    }
                    else if (setting.ShowType == 2)
                    {
                        selectedBigTypeId = _dishTypes.FirstOrDefault(t => t.ParentId == 0)?.DishTypeId ?? 0;
                    }
                    else if (setting.ShowType == 3)
                    {
                        // Small-only layout: takes the first type with any parent, regardless of
                        // which big type it belongs to.
                        selectedSmallTypeId = _dishTypes.Where(t => t.ParentId > 0)?.FirstOrDefault()?.DishTypeId ?? 0;
                    }

                    if (OnTypeClick.HasDelegate)
                    {
                        await OnTypeClick.InvokeAsync(new DishTypeClickArg
                        {
                            BigDishTypeId = selectedBigTypeId,
                            SmallDishTypeId = selectedSmallTypeId,
                            IsShowPlan = false,
                            IsActivity = selectedBigTypeId == LocalData.DEFAULT_PROMO_CATEGORY_ID
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Rebuilds the set-meal and order-label entries from the current dishes. With no dishes
        /// the list is left empty.
        /// </summary>
        private void FillDishTypes()
        {
            if (specialDishTypes == null)
            {
                specialDishTypes = new List<BiDishTypeInfo>();
            }

            specialDishTypes?.Clear();
            if (!_dishes.IsNullOrEmpty())
            {
                //套餐
                if (setting.IsShowPackageType)
                {
                    // Relies on the ordering of DishProperty values: any dish at or above SetDish
                    // counts as a set meal and adds a single 【套餐】 entry.
                    if (_dishes.Exists(t => t.Dish.DishProperty >= SetDishProperty.SetDish))
                    {
                        specialDishTypes.Add(new BiDishTypeInfo()
                        {
                            DishTypeId = LocalData.DEFAULT_PACKAGE_CATEGORY_ID,
                            DishTypeName = "【套餐】",
                        });
                    }
                }

                if (setting.IsShowOrderLabelType)
                {
                    var labelTypes = DishLabelMatchHelper.GetOrderLabelDishTypes();
                    foreach (var labelType in labelTypes)
                    {
                        // Caps the extra entries at 20, and the set-meal entry counts toward the
                        // cap. Example: set meal plus 19 labels makes 20, so the loop stops before
                        // a 21st.
                        if (specialDishTypes.Count >= 20)
                        {
                            break;
                        }
                        // A label type is listed only if at least one loaded dish is in its
                        // DishIds, so empty labels are never shown.
                        if (_dishes.Exists(t => labelType.DishIds.Contains(t.Dish.DishId)))
                        {
                            specialDishTypes.Add(new BiDishTypeInfo()
                            {
                                DishTypeId = labelType.ShowTypeId,
                                DishTypeName = labelType.ShowTypeName
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 显示类别显示设置弹窗
        /// </summary>
        /// <returns></returns>
        private Task ShowDishCategorySetting()
        {
            // Opens the category settings dialog for this host type. On Yes it reapplies the saved
            // setting and refreshes the bar without reloading dish data.
            return this.Invoke(async () =>
            {
                var parameters = new Dictionary<string, object>();
                parameters["ParentType"] = this.ParentType;
                var option = new DialogCompOption()
                {
                    Title = "类别显示设置",
                    Size = Size.Large,
                    ComponentParamters = parameters
                };

                var ret = await AlertDialog.ShowDialog<OrderDishShowCategorySettingDialog, DialogResult>(option);

                if (ret == DialogResult.Yes)
                {
                    //刷新
                    LoadSetting();
                    // If the often-ordered entry was switched off while selected, falls back to
                    // "all" so the parent is not left filtering on a hidden entry.
                    if (!setting.IsShowOftenOrderDishes && selectedBigTypeId == LocalData.DEFAULT_OFTEN_CATEGORY_ID)
                    {
                        selectedBigTypeId = 0;
                        selectedSmallTypeId = 0;
                    }
                    FillDishTypes();
                    StateHasChanged();
                    // Waits a fixed 50 ms for the render, in place of the hasRender handshake used
                    // elsewhere, before rebuilding the JS pagination.
                    await Task.Delay(50);
                    await InvokeInitAsync();
                    if (OnSettingChanged.HasDelegate)
                    {
                        await OnSettingChanged.InvokeAsync();
                    }
                    // Re-sends the current selection so the parent can reapply its filter under
                    // the new setting; this call has no HasDelegate check.
                    await OnTypeClick.InvokeAsync(new DishTypeClickArg
                    {
                        BigDishTypeId = selectedBigTypeId,
                        SmallDishTypeId = selectedSmallTypeId,
                        IsShowPlan = false,
                        IsActivity = selectedBigTypeId == LocalData.DEFAULT_PROMO_CATEGORY_ID,
                    });
                }
            });
        }

        /// <summary>
        /// 大类选择
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        private async Task OnBigTypeSelected(long typeId)
        {
            // Used for the "all" entry (0), real big types and the extra entries. Re-clicking the
            // current big type does nothing. The small selection resets to 0 because the small
            // list depends on the big one.
            if (selectedBigTypeId == typeId)
            {
                return;
            }
            selectedBigTypeId = typeId;
            selectedSmallTypeId = 0;

            if (OnTypeClick.HasDelegate)
            {
                // Only ShowType 1 shows a small list tied to the big selection, so only then is it
                // re-rendered and re-initialised before the parent is told.
                if (setting.ShowType == 1)
                {
                    hasRender = false;
                    StateHasChanged();
                    await WaitIf(() => hasRender, 5);
                    await InvokeVoidAsync("init", $"small-category-list_{Id}", "category__item", $"small-pagination_{Id}", $"small-pagination-prev_{Id}", $"small-pagination-next_{Id}", setting.SmallCategoryRows);
                }
                // IsActivity is left unset here, so big selections are never reported as
                // promotions.
                await OnTypeClick.InvokeAsync(new DishTypeClickArg
                {
                    BigDishTypeId = selectedBigTypeId,
                    SmallDishTypeId = selectedSmallTypeId,
                    IsShowPlan = false,
                });
            }
        }

        /// <summary>
        /// Small-only "all" entry: clears both ids without an early return, so it also leaves the
        /// often-ordered and promotion entries.
        /// </summary>
        private async Task OnAllSmallTypeSelected()
        {
            selectedBigTypeId = 0;
            selectedSmallTypeId = 0;
            if (OnTypeClick.HasDelegate)
            {
                await OnTypeClick.InvokeAsync(new DishTypeClickArg
                {
                    BigDishTypeId = selectedBigTypeId,
                    SmallDishTypeId = selectedSmallTypeId,
                    IsShowPlan = false,
                    IsActivity = false,
                });
            }
        }

        /// <summary>
        /// 小类选择
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        private async Task OnSmallTypeSelected(long typeId, bool isActivity)
        {
            // Skips only an exact repeat with no big type selected; under a big type, re-clicking
            // the same small type still notifies the parent.
            if (selectedSmallTypeId == typeId && selectedBigTypeId == 0)
            {
                return;
            }
            selectedSmallTypeId = typeId;
            if (OnTypeClick.HasDelegate)
            {
                await OnTypeClick.InvokeAsync(new DishTypeClickArg
                {
                    BigDishTypeId = selectedBigTypeId,
                    SmallDishTypeId = selectedSmallTypeId,
                    IsShowPlan = false,
                    IsActivity = isActivity
                });
            }
        }

        /// <summary>
        /// Resets the selection to "all" and notifies the parent; it does not call StateHasChanged
        /// itself.
        /// </summary>
        internal async Task ClearSelectedType()
        {
            selectedSmallTypeId = selectedBigTypeId = 0;

            if (OnTypeClick.HasDelegate)
            {
                await OnTypeClick.InvokeAsync(new DishTypeClickArg
                {
                    BigDishTypeId = selectedBigTypeId,
                    SmallDishTypeId = selectedSmallTypeId,
                    IsShowPlan = false
                });
            }
        }
        #endregion

        #region 渲染
        /// <summary>
        /// Matches the host types that read device settings in LoadSetting, so the settings link
        /// appears only where the settings take effect.
        /// </summary>
        private bool CanEditSetting => this.ParentType == ParentContainerType.SnackOrderDish || this.ParentType == ParentContainerType.None;

        /// <summary>
        /// Example: true gives "category__item selected", false gives "category__item " with a
        /// trailing space.
        /// </summary>
        private static string ItemClass(bool selected) => "category__item " + (selected ? "selected" : "");

        /// <summary>
        /// Returns zero when no HasOrderNum is supplied, which hides the badge.
        /// </summary>
        private decimal GetOrderNum(int type, long itemId)
        {
            return HasOrderNum?.Invoke(new GetDishOrderNumbersArg() { Type = type, ItemId = itemId }) ?? decimal.Zero;
        }

        /// <summary>
        /// Builds the markup by hand. Every helper opens its own region, so its inner sequence
        /// numbers restart at 0 without colliding with the caller's. If ShowType is not 1, 2 or 3,
        /// only the empty wrapper is rendered.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "category-wrapper");
            builder.AddAttribute(2, "data-flag", "DishDataListDishTypeComp");
            builder.AddAttribute(3, "style", IsVisible ? "" : "display: none;");
            builder.AddAttribute(4, ScopeAttribute);
            if (_dishTypes != null)
            {
                if (setting.ShowType == 1)
                {
                    //大类 + 小类
                    RenderBigCategoryBlock(builder, 5, "全部大类", true, false);
                    RenderSmallCategoryBlock(builder, 6);
                }
                else if (setting.ShowType == 2)
                {
                    //仅大类
                    RenderBigCategoryBlock(builder, 7, "全部", false, true);
                }
                else if (setting.ShowType == 3)
                {
                    //仅小类
                    RenderSmallOnlyCategoryBlock(builder, 8);
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Item order is all, often-ordered, promotion, real big types with badges, extra entries,
        /// then the settings link. The pagination sits beside the list inside the same container,
        /// using the ids InvokeInitAsync passes to JS.
        /// </summary>
        private void RenderBigCategoryBlock(RenderTreeBuilder builder, int sequence, string allTypeText, bool oftenOnlyForSetting, bool prevDisabled)
        {
            var bigTypes = _dishTypes.FindAll(t => t.ParentId == 0);

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "category category--big");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "id", $"big-category-list_{Id}");
            builder.AddAttribute(5, "class", "category__list");
            builder.AddAttribute(6, ScopeAttribute);

            if (setting.IsShowAllType)
            {
                RenderCategoryItem(builder, 7, ItemClass(selectedBigTypeId == 0), () => OnBigTypeSelected(0), allTypeText);
            }
            if (setting.IsShowOftenOrderDishes && (!oftenOnlyForSetting || CanEditSetting))
            {
                RenderCategoryItem(builder, 8, ItemClass(selectedBigTypeId == LocalData.DEFAULT_OFTEN_CATEGORY_ID), OnOftenDishBigType, "【常点】");
            }
            if (setting.IsShowPromoType)
            {
                RenderCategoryItem(builder, 9, ItemClass(selectedBigTypeId == LocalData.DEFAULT_PROMO_CATEGORY_ID), OnPromoActivityBigType, "【活动】");
            }
            // Each iteration gets its own dishType variable, so each click lambda captures its own
            // type id.
            foreach (var dishType in bigTypes)
            {
                var orderNum = GetOrderNum(3, dishType.DishTypeId);
                RenderCategoryItem(builder, 10, ItemClass(selectedBigTypeId == dishType.DishTypeId), () => OnBigTypeSelected(dishType.DishTypeId), dishType.DishTypeName, orderNum);
            }
            // Extra entries wrap their text in a span here; the small-only block renders them as
            // bare text.
            RenderSpecialTypes(builder, 11, true);
            if (CanEditSetting)
            {
                RenderCategoryItem(builder, 12, "category__item category__item--setting", ShowDishCategorySetting, "分类设置 >");
            }
            builder.CloseElement();

            RenderPagination(builder, 13, "big", setting.BigCategoryRows, prevDisabled);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// With big "all" selected, lists every small type; otherwise lists those whose ParentId
        /// equals the selected big id. This includes the extra entries' ids, which match only types
        /// with that ParentId.
        /// </summary>
        private void RenderSmallCategoryBlock(RenderTreeBuilder builder, int sequence)
        {
            var smallTypes = selectedBigTypeId == 0
                ? _dishTypes.FindAll(t => t.ParentId > 0)
                : _dishTypes.FindAll(t => t.ParentId == selectedBigTypeId);

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "category category--small");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "id", $"small-category-list_{Id}");
            builder.AddAttribute(5, "class", "category__list");
            builder.AddAttribute(6, ScopeAttribute);

            // Under the promotion entry the items are activities, and they report IsActivity true
            // so the parent filters by activity rather than dish type.
            if (selectedBigTypeId == LocalData.DEFAULT_PROMO_CATEGORY_ID)
            {
                if (setting.IsShowAllType)
                {
                    RenderCategoryItem(builder, 7, ItemClass(selectedSmallTypeId == 0), () => OnSmallTypeSelected(0, true), "全部活动");
                }
                foreach (var activity in allDishPromoActivities)
                {
                    RenderCategoryItem(builder, 8, ItemClass(selectedSmallTypeId == activity.Id), () => OnSmallTypeSelected(activity.Id, true), activity.Name);
                }
            }
            else if (selectedBigTypeId == LocalData.DEFAULT_OFTEN_CATEGORY_ID)
            {
                if (setting.IsShowAllType)
                {
                    // This "all" under the often-ordered entry also reports IsActivity true.
                    RenderCategoryItem(builder, 9, ItemClass(selectedSmallTypeId == 0), () => OnSmallTypeSelected(0, true), "全部");
                }
                RenderSmallTypeItems(builder, 10, _oftenSmalldishTypes);
            }
            else
            {
                if (setting.IsShowAllType)
                {
                    RenderCategoryItem(builder, 11, ItemClass(selectedSmallTypeId == 0), () => OnSmallTypeSelected(0, false), "全部");
                }
                RenderSmallTypeItems(builder, 12, smallTypes);
            }
            builder.CloseElement();

            RenderPagination(builder, 13, "small", setting.SmallCategoryRows, false);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Small-only layout: every small type in one flat list with the often-ordered and
        /// promotion entries beside them. Its content does not change with the selection, so no
        /// re-init is needed after a click.
        /// </summary>
        private void RenderSmallOnlyCategoryBlock(RenderTreeBuilder builder, int sequence)
        {
            var smallTypes = _dishTypes.FindAll(t => t.ParentId > 0);

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "category category--small");
            builder.AddAttribute(2, ScopeAttribute);

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "id", $"small-category-list_{Id}");
            builder.AddAttribute(5, "class", "category__list");
            builder.AddAttribute(6, ScopeAttribute);

            if (setting.IsShowAllType)
            {
                // Highlighted only when both ids are 0, so it is not lit while the often-ordered
                // or promotion entry is selected, since those set the big sentinel.
                RenderCategoryItem(builder, 7, ItemClass(selectedSmallTypeId == 0 && selectedBigTypeId == 0), OnAllSmallTypeSelected, "全部");
            }
            if (setting.IsShowOftenOrderDishes)
            {
                RenderCategoryItem(builder, 8, ItemClass(selectedBigTypeId == LocalData.DEFAULT_OFTEN_CATEGORY_ID), OnOftenDishBigType, "【常点】");
            }
            if (setting.IsShowPromoType)
            {
                RenderCategoryItem(builder, 9, ItemClass(selectedBigTypeId == LocalData.DEFAULT_PROMO_CATEGORY_ID), OnPromoActivityBigType, "【活动】");
            }
            foreach (var dishType in smallTypes)
            {
                var orderNum = GetOrderNum(2, dishType.DishTypeId);
                RenderCategoryItem(builder, 10, ItemClass(selectedSmallTypeId == dishType.DishTypeId), async () =>
                {
                    // Clears any often-ordered or promotion selection first, so the parent
                    // receives BigDishTypeId 0 and the early-return check in OnSmallTypeSelected
                    // compares against big type 0.
                    selectedBigTypeId = 0;
                    await OnSmallTypeSelected(dishType.DishTypeId, false);
                }, dishType.DishTypeName, orderNum);
            }
            RenderSpecialTypes(builder, 11, false);
            if (CanEditSetting)
            {
                RenderCategoryItem(builder, 12, "category__item category__item--setting", ShowDishCategorySetting, "分类设置 >");
            }
            builder.CloseElement();

            RenderPagination(builder, 13, "small", setting.SmallCategoryRows, true);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Shared small-item loop. Each item shows the Type 2 order badge and reports IsActivity
        /// false.
        /// </summary>
        private void RenderSmallTypeItems(RenderTreeBuilder builder, int sequence, List<BiDishTypeInfo> dishTypes)
        {
            builder.OpenRegion(sequence);
            foreach (var dishType in dishTypes)
            {
                var orderNum = GetOrderNum(2, dishType.DishTypeId);
                RenderCategoryItem(builder, 0, ItemClass(selectedSmallTypeId == dishType.DishTypeId), () => OnSmallTypeSelected(dishType.DishTypeId, false), dishType.DishTypeName, orderNum);
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// Extra entries carry no badge and select through OnBigTypeSelected, so their ids are
        /// reported as BigDishTypeId.
        /// </summary>
        private void RenderSpecialTypes(RenderTreeBuilder builder, int sequence, bool wrapText)
        {
            builder.OpenRegion(sequence);
            if (!specialDishTypes.IsNullOrEmpty())
            {
                foreach (var dishType in specialDishTypes)
                {
                    RenderCategoryItem(builder, 0, ItemClass(selectedBigTypeId == dishType.DishTypeId), () => OnBigTypeSelected(dishType.DishTypeId), dishType.DishTypeName, decimal.Zero, wrapText);
                }
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// The receiver passed to EventCallback.Factory is this component, so it re-renders after
        /// each click handler completes.
        /// </summary>
        private void RenderCategoryItem(RenderTreeBuilder builder, int sequence, string cssClass, Func<Task> onClick, string text, decimal orderNum = 0m, bool wrapText = true)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(3, ScopeAttribute);
            if (wrapText)
            {
                builder.OpenElement(4, "span");
                builder.AddAttribute(5, ScopeAttribute);
                builder.AddContent(6, text);
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(7, text);
            }
            // A badge appears only for a positive count, formatted with the general format
            // specifier.
            if (orderNum > decimal.Zero)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "category__badge");
                builder.AddAttribute(10, ScopeAttribute);
                builder.AddContent(11, orderNum.ToString("g0"));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Any row count other than 1 adds the vertical modifier. Example: big with 2 rows gives
        /// "category-pagination category-pagination--big category-pagination--vertical".
        /// </summary>
        private void RenderPagination(RenderTreeBuilder builder, int sequence, string level, int rows, bool prevDisabled)
        {
            var cssClass = $"category-pagination category-pagination--{level}";
            if (rows != 1)
            {
                cssClass += " category-pagination--vertical";
            }

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "id", $"{level}-pagination_{Id}");
            builder.AddAttribute(3, ScopeAttribute);
            RenderPaginationButton(builder, 4,
                prevDisabled ? "category-pagination__btn category-pagination__btn--disabled" : "category-pagination__btn",
                $"{level}-pagination-prev_{Id}", "icon-home-pre");
            // Whitespace markup kept between the prev and next buttons.
            builder.AddMarkupContent(5, "\r\n                        ");
            RenderPaginationButton(builder, 6, "category-pagination__btn", $"{level}-pagination-next_{Id}", "icon-home-next");
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderPaginationButton(RenderTreeBuilder builder, int sequence, string cssClass, string id, string icon)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "id", id);
            builder.AddAttribute(3, ScopeAttribute);
            // The icon is written as raw markup, so the scope attribute is placed in the string to
            // give the icon element the same scoped styling.
            builder.AddMarkupContent(4, $"<i class=\"iconfont {icon}\" {ScopeAttribute}></i>");
            builder.CloseElement();
            builder.CloseRegion();
        }
        #endregion
    }
}
