/*
 * A dialog for choosing which kitchen and label print schemes apply to one dish (DishId set) or to
 * a batch of dishes (DishIdDics, with DishId left at 0). On init, LoadTicketOuts builds one view
 * model per scheme and marks it checked when its mapping covers the dish. Only dish-mapped schemes
 * can be toggled, and the starting set of those is snapshotted into oldTicketOutIds. Three tabs
 * (all, kitchen, label) share the same view-model objects, so a toggle on any tab shows everywhere
 * and reaches ticketOuts. Save sends the selection to the RelatedDish API and stores the returned
 * detail locally only when it differs from the snapshot; otherwise it closes with No.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.TicketOut;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Print.TicketOut;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Print.DishPrintConfig
{
    /// <summary>
    /// Dialog whose result is Yes after a successful save and No when nothing changed; the back
    /// button and removing the last batch dish close it with no explicit result.
    /// </summary>
    public class ChoiceDishTicketOutDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Batch-mode dishes, keyed by dish id, with the display name as value. The setter keeps
        /// the passed-in dictionary object itself, so RemoveDishClick edits that same instance.
        /// </summary>
        private Dictionary<long, string> dishDics = new Dictionary<long, string>();
        /// <summary>
        /// 0 selects batch mode: the render shows the left dish panel, and Save takes its dish ids
        /// from dishDics.
        /// </summary>
        private long dishId;

        [Parameter]
        public Dictionary<long, string> DishIdDics
        {
            get { return dishDics; }
            set { dishDics = value; }
        }

        [Parameter]
        public long DishId
        {
            get { return dishId; }
            set { dishId = value; }
        }

        /// <summary>
        /// Master list of scheme view models. Save and the footer count read it, and AddTicketOut
        /// replaces it after a reload.
        /// </summary>
        private List<TicketOutViewModel> ticketOuts = new List<TicketOutViewModel>();
        /// <summary>
        /// Ids of the editable schemes checked when the dialog opened; Save's change test compares
        /// against this. AddTicketOut does not refresh it.
        /// </summary>
        private List<long> oldTicketOutIds = new List<long>();

        /// <summary>
        /// One tab in the tab strip: a caption, the schemes it lists, and whether it is the active
        /// tab.
        /// </summary>
        class ChoiceTicketViewModel
        {
            public string TicketOutTypeName { get; set; }

            public int TicketOutCount
            {
                get
                {
                    // A tab whose list is null shows a count of 0 instead of throwing.
                    return TicketOutViews?.Count ?? 0;
                }
            }

            public List<TicketOutViewModel> TicketOutViews { get; set; }

            public bool IsSelect { get; set; }
        }

        /// <summary>
        /// Tabs by position: 0 is all, 1 is kitchen, 2 is label. OnInitializedAsync and
        /// AddTicketOut assign lists by these indexes, so the order must not change.
        /// </summary>
        private List<ChoiceTicketViewModel> choiceTicketViewModels = new List<ChoiceTicketViewModel>();

        /// <summary>
        /// The kitchen and label schemes, each checked as it covers this dish.
        /// </summary>
        private List<TicketOutViewModel> LoadTicketOuts()
        {
            // Keeps only kitchen and label schemes; other ticket-out types never appear in this
            // dialog.
            var models = InitViewModelUtils.GetAllTicketOutViewModel().Where(x => x.TicketOutType == RomTicketOutType.OptKitchenTicketOut || x.TicketOutType == RomTicketOutType.OptTagTicketOut).ToList();
            // A null dish cache is treated as empty, so the dish-type lookup below falls back to
            // 0.
            var allDishes = DataCache.Instance.Dishes ?? new List<BiDishInfo>();
            // Only the first request mapping for the dish is used; a dish with no mapping gets 0.
            var requsestId = DataCache.Instance.DishRequestMaps.FirstOrDefault(x => x.DishId == dishId)?.RequestId ?? 0;
            var dishTypeId = allDishes.FirstOrDefault(x => x.DishId == dishId)?.DishTypeId ?? 0;
            // Checked state per mapping type: 0 covers every dish, 1 lists dish ids, 2 lists
            // dish-type ids, 3 lists request ids. Any other value leaves IsChecked as
            // InitViewModelUtils returned it. Example: a type-2 scheme with RelatedDishTypeIds {5,
            // 7} and a dish of type 7 comes out checked but not editable.
            foreach (var item in models)
            {
                if (item.DishMappingType == 0)
                {
                    item.IsChecked = true;
                }
                else if (item.DishMappingType == 1)
                {
                    item.IsChecked = item.RelatedDishIds.Contains(dishId);
                }
                else if (item.DishMappingType == 2)
                {
                    item.IsChecked = item.RelatedDishTypeIds.Contains(dishTypeId);
                }
                else if (item.DishMappingType == 3)
                {
                    item.IsChecked = item.RelatedRequestIds.Contains(requsestId);
                }

                // Because Save and the footer count filter on CanChecked, schemes of types 0, 2
                // and 3 never enter the saved id list, even when shown as checked.
                item.CanChecked = item.DishMappingType == 1;//只有关联菜品打印方案才可以设置。
            }
            return models;
        }

        protected async override Task OnInitializedAsync()
        {
            // The work runs through the base dialog's Invoke helper; the lambda does everything
            // synchronously and returns a completed task.
            await Invoke(() =>
            {
                var models = LoadTicketOuts();
                ticketOuts = models;
                // The snapshot must be taken here, before any click, because the view models are
                // later toggled in place. Taking it after a toggle would hide that change from
                // Save.
                oldTicketOutIds = ticketOuts.Where(x => x.CanChecked && x.IsChecked).Select(x => x.TicketOutId).ToList();
                choiceTicketViewModels.Add(new ChoiceTicketViewModel()
                {
                    TicketOutTypeName = "全部",
                    TicketOutViews = new List<TicketOutViewModel>(),
                    IsSelect = true,
                });
                choiceTicketViewModels.Add(new ChoiceTicketViewModel()
                {
                    TicketOutTypeName = "后厨打印方案",
                    TicketOutViews = new List<TicketOutViewModel>(),
                    IsSelect = false,
                });
                choiceTicketViewModels.Add(new ChoiceTicketViewModel()
                {
                    TicketOutTypeName = "标签打印方案",
                    TicketOutViews = new List<TicketOutViewModel>(),
                    IsSelect = false,
                });

                // Tab 0 holds the very list stored in ticketOuts. Tabs 1 and 2 hold filtered lists
                // of the same objects, so toggling a card on any tab changes the entry Save reads.
                choiceTicketViewModels[0].TicketOutViews = models;
                choiceTicketViewModels[1].TicketOutViews = models.Where(x => x.TicketOutType == RomTicketOutType.OptKitchenTicketOut).ToList();
                choiceTicketViewModels[2].TicketOutViews = models.Where(x => x.TicketOutType == RomTicketOutType.OptTagTicketOut).ToList();
                return Task.CompletedTask;
            });
            await base.OnInitializedAsync();
        }


        /// <summary>
        /// Opens the read-only detail dialog for one scheme by its id. The result is ignored and
        /// nothing is reloaded afterwards.
        /// </summary>
        private async Task TicketOutDetail(TicketOutViewModel choiceTicketOut)
        {
            DialogCompOption option = new DialogCompOption()
            {
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>() {
                    {"TicketOutId",choiceTicketOut.TicketOutId}
                },
            };

            await AlertDialog.ShowDialog<TicketOutDetialDialog, DialogResult>(option);

        }

        /// <summary>
        /// 新增打印方案
        /// </summary>
        /// <returns></returns>
        private async Task AddTicketOut(RomTicketOutType ticketOutType)
        {
            // The editor receives a fresh view model with only the ticket-out type filled in, so
            // it opens in create mode for that kind of scheme.
            DialogCompOption option = new DialogCompOption()
            {
                Title = "",
                ComponentParamters = new Dictionary<string, object>()
                {
                        {"ViewModel",new TicketOutViewModel(){
                             TicketOutType=ticketOutType
                        } },
                }
            };
            var result = await AlertDialog.ShowDialog<EditTicketOutDialog, DialogResult>(option);
            // Any result other than Yes, such as a cancel, leaves the current list and toggles
            // untouched.
            if (result == DialogResult.Yes)
            {
                // Reloads so the new scheme appears with its mapping-derived checked state.
                var models = LoadTicketOuts();
                foreach (var item in models)
                {
                    // Schemes already shown keep their current state, so toggles made before adding are kept.
                    var old = ticketOuts.FirstOrDefault(x => x.TicketOutId == item.TicketOutId);
                    if (old != null)
                    {
                        item.IsChecked = old.IsChecked;
                    }
                }
                // The old view-model objects are discarded, so every tab list must be rebuilt from
                // the new ones, or the tabs would toggle objects Save no longer reads. Because
                // oldTicketOutIds is unchanged, a new type-1 scheme that starts checked counts as
                // a change at save.
                ticketOuts = models;
                choiceTicketViewModels[0].TicketOutViews = models;
                choiceTicketViewModels[1].TicketOutViews = models.Where(x => x.TicketOutType == RomTicketOutType.OptKitchenTicketOut).ToList();
                choiceTicketViewModels[2].TicketOutViews = models.Where(x => x.TicketOutType == RomTicketOutType.OptTagTicketOut).ToList();
                // Explicit re-render so the replaced lists and counts show once the editor dialog
                // has closed.
                StateHasChanged();
            }
        }

        private async Task CheckTickOut(TicketOutViewModel choice)
        {
            choice.IsChecked = !choice.IsChecked;
            await Task.CompletedTask;
        }

        /// <summary>
        /// True when the two lists differ as sets: the symmetric difference is non-empty. Example:
        /// {3, 5} versus {5, 8} gives {3, 8}, so the result is true; {5, 3} versus {3, 5} gives
        /// nothing, so false. Except and Union ignore duplicates and order.
        /// </summary>
        public bool GetDistinctElements(List<long> ids, List<long> otherIds)
        {
            var distinctElements = ids.Except(otherIds).Union(otherIds.Except(ids)).ToList();
            return distinctElements.Count > 0;
        }


        private async Task Save()
        {
            // The current selection: only editable schemes that are checked, the same filter used
            // for the snapshot.
            var ticketOutIds = ticketOuts.Where(x => x.CanChecked && x.IsChecked).Select(x => x.TicketOutId).ToList();

            // No change means the same ids were checked before and now, whatever toggling happened
            // in between.
            bool ticketOutsChanged = GetDistinctElements(ticketOutIds.OrderBy(x => x).ToList(), oldTicketOutIds.OrderBy(x => x).ToList());

            // Example: DishId 42 with an empty dictionary gives [42]; batch mode with keys {1, 2}
            // gives [1, 2]. In batch mode, removing every dish closes the dialog first, so this
            // list is not empty in that path.
            var dishIds = new List<long>();
            if (dishDics.Keys.Count == 0)
            {
                dishIds = new List<long>(1) { dishId };
            }
            else
            {
                dishIds = dishDics.Keys.ToList();
            }
            // Removing dishes from the batch on its own does not count as a change; only the
            // scheme selection decides whether anything is sent.
            if (ticketOutsChanged)
            {
                // The API call and local save run inside the base dialog's loading wrapper.
                await InvokeInLoading(async () =>
                {
                    // The full selected id list is sent for every dish, not just the ids that were
                    // added or removed.
                    var param = new TicketOutRelatedDishParamModel()
                    {
                        DishIds = dishIds,
                        TicketOutIds = ticketOutIds
                    };
                    try
                    {
                        // The server returns the updated scheme detail. When it returns null, the
                        // local save is skipped, but the dialog still closes with Yes.
                        var tickOutDetail = await new TicketOutApi().RelatedDish(param);
                        if (tickOutDetail != null)
                        {
                            await new TicketOutBusiness().SaveTicketOutDetial(tickOutDetail, dishIds);
                        }
                        // Closing happens only after both awaits succeed. An exception skips it,
                        // so the dialog stays open for a retry.
                        await Close(DialogResult.Yes);
                    }
                    catch (Exception ex)
                    {
                        // Any failure from the API or the local save is shown with a save-error
                        // prefix followed by the exception message.
                        await AlertDialog.ShowErrorMessage("保存异常：" + ex.Message);
                    }
                });
            }
            //没有改变什么 那就关闭：
            else
            {
                await Close(DialogResult.No);
            }
        }

        /// <summary>
        /// Single-select tabs. Clicking the tab that is already active does nothing; otherwise
        /// every tab is cleared and the clicked one is set, so exactly one stays active.
        /// </summary>
        private async Task ChoiceTicketClick(ChoiceTicketViewModel choiceTicketView)
        {
            if (!choiceTicketView.IsSelect)
            {
                foreach (var item in choiceTicketViewModels)
                {
                    item.IsSelect = false;
                }
                choiceTicketView.IsSelect = true;
            }
            await Task.CompletedTask;
        }


        /// <summary>
        /// The parameter shadows the dishId field; this method touches only the batch dictionary.
        /// Removing the last dish closes the dialog with no result, because nothing would be left
        /// to save.
        /// </summary>
        private async Task RemoveDishClick(long dishId)
        {
            dishDics.Remove(dishId);
            if (dishDics.Count == 0)
            {
                await Close();
            }
        }

        /// <summary>
        /// Builds the layout: a header with a back button, a body with an optional batch-dish
        /// panel, the tab strip, cards for the active tab, and a footer with add buttons, the
        /// selection count and Save. The integers are Blazor sequence numbers used for diffing.
        /// Each must stay constant for its call site, so the ones inside loops repeat on every
        /// iteration by design.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Scope attribute added bare to each element so scoped CSS selectors match. The same
            // token is also written inside the markup strings, so changing it means updating both
            // places.
            const string scope = "b-bzeanjai40";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "page");
            builder.AddAttribute(2, "data-flag", "ChoiceDishTicketOutDialog");
            builder.AddAttribute(3, scope);

            builder.OpenElement(4, "header");
            builder.AddAttribute(5, "class", "page__header");
            builder.AddAttribute(6, scope);
            builder.OpenElement(7, "nav");
            builder.AddAttribute(8, "class", "m-navbar navbar");
            builder.AddAttribute(9, scope);
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-navbar__left");
            builder.AddAttribute(12, scope);
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-navbar__menu");
            // Back closes without saving, even if toggles were made.
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddAttribute(16, scope);
            builder.AddMarkupContent(17, "<i class=\"iconfont icon-back\" b-bzeanjai40></i>");
            builder.AddMarkupContent(18, "<span b-bzeanjai40>返回</span>");
            builder.CloseElement();
            builder.AddMarkupContent(20, "<div class=\"m-navbar__title\" b-bzeanjai40>选择打印方案</div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "page__body");
            builder.AddAttribute(24, scope);
            builder.OpenElement(25, "div");
            // Batch mode adds a modifier class so the layout makes room for the left dish panel.
            builder.AddAttribute(26, "class", "body-layout " + (dishId == 0 ? "body-layout--batch" : ""));
            builder.AddAttribute(27, scope);

            // The selected-dish panel exists only in batch mode.
            if (dishId == 0)
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "body-layout__left");
                builder.AddAttribute(30, scope);
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "chooded-dishes");
                builder.AddAttribute(33, scope);
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "chooded-dishes__title");
                builder.AddAttribute(36, scope);
                builder.AddMarkupContent(37, "已选菜品(");
                // The heading shows how many dishes remain, and it drops as dishes are removed.
                builder.AddContent(38, dishDics.Count);
                builder.AddContent(39, ")");
                builder.CloseElement();
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "chooded-dishes__content");
                builder.AddAttribute(43, scope);
                foreach (var dish in dishDics)
                {
                    builder.OpenElement(44, "div");
                    builder.AddAttribute(45, "class", "chooded-dishes__item");
                    builder.AddAttribute(46, scope);
                    builder.OpenElement(47, "span");
                    builder.AddAttribute(48, scope);
                    builder.AddContent(49, dish.Value);
                    builder.CloseElement();
                    builder.OpenElement(51, "span");
                    builder.AddAttribute(52, "class", "chooded-dishes__item-close");
                    // Each iteration's dish variable is captured separately, so every close icon
                    // removes its own dish. The removal happens later, in the click handler, not
                    // while this loop is enumerating.
                    builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveDishClick(dish.Key)));
                    builder.AddAttribute(54, scope);
                    builder.AddMarkupContent(55, "<i class=\"iconfont icon-input-clear\" b-bzeanjai40></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "body-layout__right");
            builder.AddAttribute(58, scope);
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "body-layout__right-header");
            builder.AddAttribute(61, scope);
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "search-condition");
            builder.AddAttribute(64, scope);
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "search-tab");
            builder.AddAttribute(67, scope);
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "search-tab__container");
            builder.AddAttribute(70, scope);
            // One clickable tab per entry; the active tab gets the selected class.
            foreach (var tab in choiceTicketViewModels)
            {
                builder.OpenElement(71, "div");
                builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChoiceTicketClick(tab)));
                builder.AddAttribute(73, "class", "search-tab__item " + (tab.IsSelect ? "selected" : ""));
                builder.AddAttribute(74, scope);
                builder.OpenElement(75, "span");
                builder.AddAttribute(76, scope);
                builder.AddContent(77, tab.TicketOutTypeName);
                builder.CloseElement();
                builder.OpenElement(78, "span");
                builder.AddAttribute(79, scope);
                builder.AddContent(80, "(");
                // The count comes from the tab's own list, so the all tab shows the sum of the
                // kitchen and label tabs.
                builder.AddContent(81, tab.TicketOutCount);
                builder.AddContent(82, ")");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "class", "body-layout__body");
            builder.AddAttribute(86, scope);
            // Only the active tab renders, and ChoiceTicketClick keeps exactly one active, so the
            // body shows one grid or one empty message.
            foreach (var tab in choiceTicketViewModels)
            {
                if (!tab.IsSelect)
                {
                    continue;
                }
                // A null or empty list falls through to the no-data message.
                if (tab.TicketOutViews?.Count > 0)
                {
                    builder.OpenElement(87, "div");
                    builder.AddAttribute(88, "class", "print-list j-mouse-y-scroll j-wheel-y-scroll");
                    builder.AddAttribute(89, scope);
                    builder.OpenElement(90, "div");
                    builder.AddAttribute(91, "class", "print-grid");
                    builder.AddAttribute(92, scope);
                    foreach (var ticketOutItem in tab.TicketOutViews)
                    {
                        builder.OpenElement(93, "div");
                        // The selected class follows IsChecked. The disabled class marks schemes
                        // whose mapping is not dish-based; these can still look selected.
                        builder.AddAttribute(94, "class", "print-container " + (ticketOutItem.IsChecked ? "selected" : "") + " " + (!ticketOutItem.CanChecked ? "disabled" : ""));
                        // Non-editable cards ignore clicks. Editable ones flip IsChecked on the
                        // shared object, and Blazor re-renders after the handler, which updates
                        // the card, the other tabs and the footer count.
                        builder.AddAttribute(95, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            if (!ticketOutItem.CanChecked)
                            {
                                return;
                            }
                            ticketOutItem.IsChecked = !ticketOutItem.IsChecked;
                        }));
                        builder.AddAttribute(96, scope);
                        builder.OpenElement(97, "div");
                        builder.AddAttribute(98, "class", "print-tag");
                        builder.AddAttribute(99, scope);
                        // Tip text shown as a tag in the card corner.
                        builder.AddContent(100, ticketOutItem.Tip);
                        builder.CloseElement();
                        builder.OpenElement(102, "div");
                        builder.AddAttribute(103, "class", "print");
                        builder.AddAttribute(104, scope);
                        builder.OpenElement(105, "div");
                        builder.AddAttribute(106, "class", "print__top");
                        builder.AddAttribute(107, scope);
                        builder.OpenElement(108, "span");
                        builder.AddAttribute(109, "class", "print__scheme");
                        builder.AddAttribute(110, scope);
                        builder.AddContent(111, ticketOutItem.TicketOutName);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.OpenElement(113, "div");
                        builder.AddAttribute(114, "class", "print__middle");
                        builder.AddAttribute(115, scope);
                        builder.AddMarkupContent(116, "<div class=\"print__left\" b-bzeanjai40><div class=\"print__logo\" b-bzeanjai40><img src=\"/images/print/printer_img.png\" b-bzeanjai40></div></div>");
                        builder.OpenElement(117, "div");
                        builder.AddAttribute(118, "class", "print__right");
                        builder.AddAttribute(119, scope);
                        // Shows the linked printer's name, or a fixed "no printer linked"
                        // placeholder when the name is empty or blank.
                        if (!string.IsNullOrWhiteSpace(ticketOutItem.RelatedPrinterName))
                        {
                            builder.OpenElement(120, "div");
                            builder.AddAttribute(121, "class", "print__name");
                            builder.AddAttribute(122, scope);
                            builder.AddContent(123, ticketOutItem.RelatedPrinterName);
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.AddMarkupContent(124, "<div class=\"print__name disabled\" b-bzeanjai40>未关联打印机</div>");
                        }
                        builder.OpenElement(125, "div");
                        builder.AddAttribute(126, "class", "print__desc");
                        builder.AddAttribute(127, scope);
                        builder.AddMarkupContent(128, "票据类型：");
                        builder.AddContent(129, ticketOutItem.RelatedTicketTypeName);
                        builder.CloseElement();
                        // The scope line depends on the mapping type: 0 says all dishes, 1 shows
                        // dish names, 2 shows category names, 3 shows request names. Other types
                        // show no scope line.
                        if (ticketOutItem.DishMappingType == 0)
                        {
                            builder.AddMarkupContent(130, "<div class=\"print__desc\" b-bzeanjai40>菜品范围：全部菜品</div>");
                        }
                        if (ticketOutItem.DishMappingType == 1)
                        {
                            builder.OpenElement(131, "div");
                            builder.AddAttribute(132, "class", "print__desc");
                            builder.AddAttribute(133, scope);
                            builder.AddMarkupContent(134, "菜品范围：");
                            builder.AddContent(135, ticketOutItem.RelatedDishName);
                            builder.CloseElement();
                        }
                        if (ticketOutItem.DishMappingType == 2)
                        {
                            builder.OpenElement(136, "div");
                            builder.AddAttribute(137, "class", "print__desc");
                            builder.AddAttribute(138, scope);
                            builder.AddMarkupContent(139, "分类范围：");
                            builder.AddContent(140, ticketOutItem.RelatedDishTypeName);
                            builder.CloseElement();
                        }
                        if (ticketOutItem.DishMappingType == 3)
                        {
                            builder.OpenElement(141, "div");
                            builder.AddAttribute(142, "class", "print__desc");
                            builder.AddAttribute(143, scope);
                            builder.AddMarkupContent(144, "做法范围：");
                            builder.AddContent(145, ticketOutItem.RelatedRequestName);
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.OpenElement(147, "div");
                        builder.AddAttribute(148, "class", "print__bottom");
                        builder.AddAttribute(149, scope);
                        builder.OpenElement(150, "div");
                        builder.AddAttribute(151, "class", "print__btns");
                        builder.AddAttribute(152, scope);
                        builder.OpenElement(153, "button");
                        builder.AddAttribute(154, "class", "m-btn m-btn--xs m-btn--default print__btn");
                        builder.AddAttribute(155, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TicketOutDetail(ticketOutItem)));
                        // Stops the click from bubbling to the card, so opening the details does
                        // not also toggle the scheme.
                        builder.AddEventStopPropagationAttribute(156, "onclick", true);
                        builder.AddAttribute(157, scope);
                        builder.AddMarkupContent(158, "详情<i class=\"iconfont icon-detail-link\" b-bzeanjai40></i>");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(159, "<div class=\"m-empty\" b-bzeanjai40><div class=\"m-empty__text\" b-bzeanjai40>暂无数据</div></div>");
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(161, "div");
            builder.AddAttribute(162, "class", "page__footer");
            builder.AddAttribute(163, scope);
            builder.OpenElement(164, "div");
            builder.AddAttribute(165, "class", "footer-btns");
            builder.AddAttribute(166, scope);
            builder.OpenElement(167, "div");
            builder.AddAttribute(168, "class", "footer-btns__btns");
            builder.AddAttribute(169, scope);
            builder.OpenElement(170, "button");
            builder.AddAttribute(171, "class", "m-btn m-btn--primary-outlined footer-btns__btn");
            // Adds a label scheme. The kitchen button below does the same for kitchen schemes;
            // both go through AddTicketOut.
            builder.AddAttribute(172, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddTicketOut(RomTicketOutType.OptTagTicketOut)));
            builder.AddAttribute(173, scope);
            builder.AddMarkupContent(174, "新增标签打印方案");
            builder.CloseElement();
            builder.OpenElement(176, "button");
            builder.AddAttribute(177, "class", "m-btn m-btn--primary-outlined footer-btns__btn");
            builder.AddAttribute(178, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddTicketOut(RomTicketOutType.OptKitchenTicketOut)));
            builder.AddAttribute(179, scope);
            builder.AddMarkupContent(180, "新增后厨打印方案");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(182, "div");
            builder.AddAttribute(183, "class", "footer-btns__control");
            builder.AddAttribute(184, scope);
            builder.OpenElement(185, "div");
            builder.AddAttribute(186, "class", "footer-btns__choose-text");
            builder.AddAttribute(187, scope);
            builder.AddMarkupContent(188, "<span class=\"footer-btns__choosed footer-btns__choosed-label\" b-bzeanjai40>已选</span>");
            builder.OpenElement(189, "span");
            builder.AddAttribute(190, "class", "footer-btns__choosed footer-btns__choosed--color-orange");
            builder.AddAttribute(191, scope);
            // Uses the same filter as Save, so it shows how many scheme ids would be sent.
            builder.AddContent(192, ticketOuts.Count(x => x.CanChecked && x.IsChecked));
            builder.CloseElement();
            builder.AddMarkupContent(194, "<span class=\"footer-btns__choosed footer-btns__choosed--color-gray\" b-bzeanjai40>个打印方案</span>");
            builder.CloseElement();
            builder.OpenElement(196, "button");
            builder.AddAttribute(197, "class", "m-btn m-btn--primary-gradient footer-btns__btn");
            // Save decides between calling the API and closing with No.
            builder.AddAttribute(198, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Save()));
            builder.AddAttribute(199, scope);
            builder.AddMarkupContent(200, "保存");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
