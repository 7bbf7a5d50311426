/*
 * Shows a full-page dialog with a back button, three tabs and a search box, and the selected tab
 * decides which child settings page fills the body. Search text lives in `keyword`. The input
 * writes it back through `ValueChanged`, and each render passes it down as the child's `Keyword`.
 * Switching to a different tab clears `keyword`, and so does the child's `AfterItemClick` callback
 * once it reports a click. Tabs 0 and 1 both render `SaleoutDishSettingPage`, with `Dish` and
 * `Topping` respectively. Tab 2 renders `SaleoutRequestSettingPage`, and any other index leaves
 * the body empty.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.Saleout
{
    public class SaleoutSettingIndexDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Current search text. It starts empty and is handed to whichever child page is visible.
        /// </summary>
        string keyword = string.Empty;

        /// <summary>
        /// Body selector: 0, 1 or 2. The default of 0 opens the dialog on the first tab.
        /// </summary>
        int tabIndex;

        /// <summary>
        /// Set by the component reference capture during rendering, so it stays null until the
        /// first render completes.
        /// </summary>
        DallalinInput searchInput;

        /// <summary>
        /// Back button handler. It closes the dialog through the base `Close` without passing a
        /// result.
        /// </summary>
        async Task GoHome()
        {
            await Close();
        }

        /// <summary>
        /// Clicking the tab that is already active returns early, so its search text survives. A
        /// real switch clears `keyword` so the new page starts unfiltered. For example, on tab 0
        /// with "abc", clicking tab 1 leaves `keyword` "" and `tabIndex` 1, and the re-render that
        /// follows the event shows the Topping page.
        /// </summary>
        void OnSwitchTab(int tab)
        {
            if (tab == tabIndex) return;
            keyword = string.Empty;
            tabIndex = tab;
        }

        /// <summary>
        /// Runs when a child page reports an item click. A non-blank search is cleared, and the
        /// re-render triggered by the callback then passes an empty `Keyword` to the child.
        /// </summary>
        private Task AfterClick()
        {
            if (!keyword.IsNullOrWhiteSpace())
            {
                keyword = string.Empty;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Hand-written render tree. Each call site keeps its own fixed sequence number, which
        /// Blazor's diff relies on to match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "page");
            builder.AddAttribute(2, "data-flag", "SaleoutSettingIndexPage");

            builder.OpenElement(3, "header");
            builder.AddAttribute(4, "class", "page__header");
            builder.OpenElement(5, "nav");
            builder.AddAttribute(6, "class", "m-navbar");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-navbar__left");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "m-navbar__menu");
            // The back icon and label are clickable as one block that calls `GoHome`.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create(this, GoHome));
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-back\"></i>\n                    <span>返回</span>");
            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-navbar-tabs m-navbar__tabs");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "m-navbar-tabs__content j-mouse-x-scroll j-wheel-x-scroll");

            builder.OpenElement(17, "div");
            // Only the tab whose index equals `tabIndex` gets the active modifier class. The
            // others keep a harmless trailing space.
            builder.AddAttribute(18, "class", "m-navbar-tabs__tab " + (tabIndex == 0 ? "m-navbar-tabs__tab--active" : ""));
            builder.AddAttribute(19, "onclick", EventCallback.Factory.Create(this, () => OnSwitchTab(0)));
            builder.AddContent(20, "菜品沽清");
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "m-navbar-tabs__tab " + (tabIndex == 1 ? "m-navbar-tabs__tab--active" : ""));
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create(this, () => OnSwitchTab(1)));
            builder.AddContent(24, "加料沽清");
            builder.CloseElement();

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "m-navbar-tabs__tab " + (tabIndex == 2 ? "m-navbar-tabs__tab--active" : ""));
            builder.AddAttribute(27, "onclick", EventCallback.Factory.Create(this, () => OnSwitchTab(2)));
            builder.AddContent(28, "做法沽清");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "m-navbar-search m-navbar__search");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "m-navbar-search__content");
            builder.OpenComponent<DallalinInput>(33);
            builder.AddAttribute(34, "Class", "m-navbar-search__dallalin-input");
            builder.AddAttribute(35, "ForceDisabledAutoKeybord", true);
            builder.AddAttribute(36, "MaxLength", 30);
            builder.AddAttribute(37, "PlaceHolder", "菜品名称、编码、助记码");
            builder.AddAttribute(38, "UseInputEvent", true);
            builder.AddAttribute(39, "ShowKeyBoard", true);
            builder.AddAttribute(40, "KeyBoardType", KeyBoardType.字母);
            builder.AddAttribute(41, "KeyboardPosition", KeyboardPosition.ScreenBottomRight);
            builder.AddAttribute(42, "Value", keyword);
            // Each value change writes `keyword` and re-renders this dialog, so the child
            // immediately receives the new `Keyword`.
            builder.AddAttribute(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => keyword = value));
            builder.AddComponentReferenceCapture(44, value => searchInput = (DallalinInput)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(45, "<div class=\"m-navbar-search__suffix\"><i class=\"iconfont icon-search\"></i></div>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(46, "main");
            builder.AddAttribute(47, "class", "page__body");
            if (tabIndex == 0)
            {
                builder.OpenComponent<SaleoutDishSettingPage>(48);
                // The Dish and Topping branches use the same component type under different
                // sequence numbers (48 and 52). The diff therefore replaces the instance on a
                // switch between tabs 0 and 1 instead of reusing it with new parameters.
                builder.AddAttribute(49, "SaleoutItemType", DishSaleOutItemType.Dish);
                builder.AddAttribute(50, "Keyword", keyword);
                builder.AddAttribute(51, "AfterItemClick", EventCallback.Factory.Create(this, AfterClick));
                builder.CloseComponent();
            }
            else if (tabIndex == 1)
            {
                builder.OpenComponent<SaleoutDishSettingPage>(52);
                builder.AddAttribute(53, "SaleoutItemType", DishSaleOutItemType.Topping);
                builder.AddAttribute(54, "Keyword", keyword);
                builder.AddAttribute(55, "AfterItemClick", EventCallback.Factory.Create(this, AfterClick));
                builder.CloseComponent();
            }
            else if (tabIndex == 2)
            {
                // The third tab has no item-type parameter. It takes only the keyword and the
                // click callback.
                builder.OpenComponent<SaleoutRequestSettingPage>(56);
                builder.AddAttribute(57, "Keyword", keyword);
                builder.AddAttribute(58, "AfterItemClick", EventCallback.Factory.Create(this, AfterClick));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
