/*
 * Renders a horizontal filter bar of dining-table statuses, each with its count, and reports the
 * clicked status to the parent through OnTableStatusChanged. Whenever the parent passes
 * TableStatusMaps, InitData drops the Charging entry if no time-fee service plan exists. It then
 * splits larger maps into seven inline chips plus an overflow dropdown. Chip colours come from the
 * shop's custom colour config, loaded at initialization, and fall back to per-status CSS classes
 * when none is set. The locally kept selection drives the highlighted chip, or a highlighted copy
 * beside the dropdown when the selected status lies in the overflow.
 */
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BootstrapBlazor.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Business;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    public class TableStatusFilterComp : BaseComponent
    {
        /// <summary>
        /// Statuses shown as inline chips: either the first showCount entries of TableStatusMaps or
        /// the whole map when it is small enough.
        /// </summary>
        private Dictionary<DiningTableStatusType,int> defaultStatus=new Dictionary<DiningTableStatusType, int>();
        /// <summary>
        /// Set once the map exceeds showCount + 1 entries; it makes BuildRenderTree render the
        /// overflow dropdown.
        /// </summary>
        private bool isMore = false;
        /// <summary>
        /// Overflow entries as dropdown items. Text is the status description with its count, and
        /// Value is the enum's integer as a string, which every selection lookup compares against.
        /// </summary>
        private List<SelectedItem> moreTableStatus = new List<SelectedItem>();
        /// <summary>
        /// Starts as an empty config so GetBgColor can still read it if loading from the cache
        /// fails.
        /// </summary>
        private ShopSystemConfigVModel onlineConfig = new ShopSystemConfigVModel();
        /// <summary>
        /// Inline chip limit. The dropdown only appears for more than eight statuses, so 8 entries
        /// all render inline, while 9 render 7 inline and 2 in the dropdown.
        /// </summary>
        const int showCount = 7;
        /// <summary>
        /// Valueless attribute added to every rendered element so that this component's scoped CSS
        /// selectors match it.
        /// </summary>
        private const string cssScope = "b-mbjo5d6e4t";

        [Parameter]
        public Dictionary<DiningTableStatusType, int> TableStatusMaps {  get; set; }

        [Parameter]
        public EventCallback<DiningTableStatusType> OnTableStatusChanged { get; set; }

        /// <summary>
        /// Holds the enum's default value until the user picks a status; rendering compares against
        /// it to mark the selected chip or dropdown item.
        /// </summary>
        private DiningTableStatusType currentSelectedStatus ;

        protected override Task OnInitializedAsync()
        {
            try
            {
                // A failure here is logged and leaves the empty default config, so rendering
                // proceeds without custom colours.
                onlineConfig = DataCache.Instance.OnlineConfig;
            }
            catch (Exception ex)
            {
                LogUtil.Error("加载桌台数据错误",ex);
            }

            return base.OnInitializedAsync();
        }

        public override async Task SetParametersAsync(ParameterView parameters)
        {
            // The base call assigns the incoming parameters first, so InitData sees the new
            // TableStatusMaps value.
            await base.SetParametersAsync(parameters);
            // InitData reruns only when this parameter set actually contains TableStatusMaps;
            // other parameter updates keep the previous split.
            if (parameters.TryGetValue(nameof(TableStatusMaps),out Dictionary<DiningTableStatusType, int> values))
            {
                InitData();
            }
        }

        /// <summary>
        /// Returns the configured custom colour for the five statuses that have one. It returns an
        /// empty string when the colour or its config object is null, or for any other status.
        /// Callers treat empty or whitespace as "use the CSS class colour instead".
        /// </summary>
        private string GetBgColor(DiningTableStatusType status)
        {
            string bgcolor;
            switch (status)
            {
                case DiningTableStatusType.Free:
                    bgcolor = onlineConfig.TableBackgroupCardCustomColor?.Free??"";
                    break;
                case DiningTableStatusType.OrderPlace:
                    bgcolor = onlineConfig.TableBackgroupCardCustomColor?.OrderPlace ?? "";
                    break;
                case DiningTableStatusType.PrePaid:
                    bgcolor = onlineConfig.TableBackgroupCardCustomColor?.PrePaid ?? "";
                    break;
                case DiningTableStatusType.NotOrder:
                    bgcolor = onlineConfig.TableBackgroupCardCustomColor?.NotOrder ?? "";
                    break;
                case DiningTableStatusType.ClearTable:
                    bgcolor = onlineConfig.TableBackgroupCardCustomColor?.ClearTable ?? "";
                    break;
                default:
                    bgcolor=string.Empty;
                    break;
            }
            return bgcolor;
        }

        private void InitData()
        {
            try
            {
                // Charging is hidden unless at least one cached service-fee plan is a time fee.
                if (!DataCache.Instance.ServiceFeePlans.Any(t => t.ServiceFeeType == (byte)ServiceFeePlanType.TimeFee) && TableStatusMaps.ContainsKey(DiningTableStatusType.Charging))
                {
                    TableStatusMaps.Remove(DiningTableStatusType.Charging);
                }
                // Example: 10 statuses give defaultStatus the first 7 and moreTableStatus the last
                // 3, taken in the dictionary's enumeration order.
                if (TableStatusMaps.Count > showCount + 1)
                {
                    defaultStatus = TableStatusMaps.Take(showCount).ToDictionary();
                    isMore = true;
                    moreTableStatus =TableStatusMaps.Skip(showCount).Select(t => new SelectedItem() { Text = $"{t.Key.GetDescription()}({t.Value})", Value = ((int)t.Key).ToStr() }).ToList();
                }
                else
                {
                    // Small maps are assigned directly rather than copied, so defaultStatus is the
                    // same dictionary instance as the parameter.
                    defaultStatus = TableStatusMaps;
                }
            }
            catch (Exception exception)
            {
                LogUtil.Error("桌台状态初始化错误", exception);
            }
        }

        private async Task SelectTableStatus(DiningTableStatusType status)
        {
            // Clicking the already selected inline chip raises no event.
            if (status == currentSelectedStatus)
            {
                return;
            }

            currentSelectedStatus = status;
            await OnTableStatusChanged.InvokeAsync(currentSelectedStatus);
        }

        private async Task OnFuncItemSelected(SelectedItem func)
        {
            // Dropdown values are the enum's integer as text, so parsing them back restores the
            // status. Unlike SelectTableStatus, reselecting the same status still raises the
            // event.
            currentSelectedStatus = (DiningTableStatusType)func.Value.ToInt();
            await OnTableStatusChanged.InvokeAsync(currentSelectedStatus);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing is rendered when the map is null or has no entries.
            if (TableStatusMaps.IsNullOrEmpty())
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "t-status");
            builder.AddAttribute(2, "data-flag", "TableStatusFilterComp");
            builder.AddAttribute(3, cssScope);
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "t-status__content");
            builder.AddAttribute(6, cssScope);
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "table-status j-mouse-x-scroll");
            builder.AddAttribute(9, cssScope);
            // Sequence numbers inside the loop repeat for each chip; the render tree allows this
            // and matches chips by position when diffing.
            foreach (var (status, count) in defaultStatus)
            {
                string bgColor = GetBgColor(status);
                bool hasColor = !bgColor.IsNullOrWhiteSpace();
                bool selected = status == currentSelectedStatus;
                int red = 0;
                int green = 0;
                int blue = 0;
                // A custom colour is converted to RGB so the selected chip's background can use it
                // at 0.5 alpha, while the small tag span uses it at full strength.
                if (hasColor)
                {
                    (red, green, blue) = CommonUtil.HtmlColorToRgb(bgColor);
                }

                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "style", hasColor && selected ? $"background-color:rgba({red},{green},{blue}, 0.5)" : "");
                builder.AddAttribute(12, "class", "table-status__item b-dining-table-status-selected-color b-dining-table-status-selected-color--" + status.ToString() + " " + (selected ? "selected" : ""));
                // Each lambda captures its own loop variable, so every chip reports the status it
                // displays.
                builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectTableStatus(status)));
                builder.AddAttribute(14, cssScope);
                builder.OpenElement(15, "span");
                builder.AddAttribute(16, "style", hasColor ? "background-color:" + bgColor : "");
                // The per-status colour class is added only when no custom colour is applied
                // through the inline style.
                builder.AddAttribute(17, "class", "status-tag b-dining-table-tag-status-color " + (hasColor ? "" : "b-dining-table-tag-status-color--" + status.ToString()) + " " + (selected ? "selected" : ""));
                builder.AddAttribute(18, cssScope);
                builder.CloseElement();
                builder.AddMarkupContent(19, " ");
                builder.OpenElement(20, "span");
                builder.AddAttribute(21, cssScope);
                builder.AddContent(22, status.GetDescription());
                builder.AddContent(23, "(");
                builder.AddContent(24, count);
                builder.AddContent(25, ")");
                builder.CloseElement();
                builder.CloseElement();
            }
            // Closes the scrolling chip row, then the content wrapper.
            builder.CloseElement();
            builder.CloseElement();

            if (isMore)
            {
                // The selection is compared as the enum's integer text because that is how
                // overflow items store their Value.
                string currentValue = ((int)currentSelectedStatus).ToString();
                bool moreSelected = moreTableStatus.Exists(t => t.Value == currentValue);

                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "t-status__more");
                builder.AddAttribute(28, cssScope);
                builder.OpenElement(29, "div");
                builder.AddAttribute(30, "class", "dropdown-container " + (moreSelected ? "selected" : ""));
                builder.AddAttribute(31, cssScope);
                builder.OpenComponent<Dropdown<string>>(32);
                builder.AddComponentParameter(33, "class", "dropdown-container__bs-dropdown");
                builder.AddComponentParameter(34, "MenuAlignment", Alignment.Left);
                builder.AddComponentParameter(35, "Items", (IEnumerable<SelectedItem>)moreTableStatus);
                // The dropdown button keeps a fixed label instead of the chosen item's text; the
                // chosen overflow status is shown separately after the dropdown.
                builder.AddComponentParameter(36, "IsFixedButtonText", true);
                builder.AddComponentParameter(37, "FixedButtonText", "更多");
                builder.AddComponentParameter(38, "ItemTemplate", (RenderFragment<SelectedItem>)(context => itemBuilder =>
                {
                    var itemStatus = (DiningTableStatusType)TryConvertUtil.ToInt(context.Value);
                    string itemColor = GetBgColor(itemStatus);
                    bool itemHasColor = !itemColor.IsNullOrWhiteSpace();
                    // Compares the item's Value with the current selection's integer text to mark
                    // it selected.
                    bool itemSelected = context.Value.Equals(((int)currentSelectedStatus).ToStr());

                    itemBuilder.OpenElement(39, "div");
                    itemBuilder.AddAttribute(40, "class", "dropdown-container__bs-dropdown-item-content " + (itemSelected ? "selected" : ""));
                    // Clicking an item routes the item itself through OnFuncItemSelected.
                    itemBuilder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnFuncItemSelected(context)));
                    itemBuilder.AddAttribute(42, cssScope);
                    itemBuilder.OpenElement(43, "span");
                    itemBuilder.AddAttribute(44, "style", itemHasColor ? "background-color:" + itemColor : "");
                    itemBuilder.AddAttribute(45, "class", "status-tag selected b-dining-table-tag-status-color " + (itemHasColor ? "" : "b-dining-table-tag-status-color--" + itemStatus.ToString()) + "  " + (itemSelected ? "selected" : "") + " ");
                    itemBuilder.AddAttribute(46, cssScope);
                    itemBuilder.CloseElement();
                    itemBuilder.AddMarkupContent(47, " ");
                    itemBuilder.AddContent(48, context.Text);
                    itemBuilder.CloseElement();
                }));
                builder.CloseComponent();

                // When the current status lives in the overflow, a highlighted chip styled like a
                // selected inline chip is rendered next to the dropdown.
                if (moreSelected)
                {
                    string selectedColor = GetBgColor(currentSelectedStatus);
                    bool selectedHasColor = !selectedColor.IsNullOrWhiteSpace();
                    int red = 0;
                    int green = 0;
                    int blue = 0;
                    if (selectedHasColor)
                    {
                        (red, green, blue) = CommonUtil.HtmlColorToRgb(selectedColor);
                    }
                    // Always found here, because moreSelected already confirmed that a matching
                    // item exists.
                    var selectedItem = moreTableStatus.Find(t => t.Value == currentValue);

                    builder.OpenElement(49, "div");
                    builder.AddAttribute(50, "style", selectedHasColor ? $"background-color:rgba({red},{green},{blue}, 0.5)" : "");
                    builder.AddAttribute(51, "class", "dropdown-container__choosed-item table-status__item b-dining-table-status-selected-color " + (selectedHasColor ? "" : "b-dining-table-status-selected-color--" + currentSelectedStatus.ToString()) + " selected");
                    builder.AddAttribute(52, cssScope);
                    builder.OpenElement(53, "span");
                    builder.AddAttribute(54, "style", selectedHasColor ? "background-color:" + selectedColor : "");
                    builder.AddAttribute(55, "class", "status-tag selected b-dining-table-tag-status-color " + (selectedHasColor ? "" : "b-dining-table-tag-status-color--" + currentSelectedStatus.ToString()));
                    builder.AddAttribute(56, cssScope);
                    builder.CloseElement();
                    builder.AddMarkupContent(57, " ");
                    builder.OpenElement(58, "span");
                    builder.AddAttribute(59, cssScope);
                    builder.AddContent(60, selectedItem.Text);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                // Closes the dropdown container, then the overflow wrapper; the final CloseElement
                // ends the root div.
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

}
