/*
 * Hosts wine storage management as a full-page dialog with three tabs (save, take out and the
 * record list) and renders only the page for the active tab. The tab state lives in _activeTab.
 * Tab clicks set it directly, and the two child callbacks also carry data across: a successful
 * save moves to the take-out tab with the order id and customer phone, and the take-out page can
 * send the user back to the save tab with a customer name and phone. The main area shows nothing
 * unless the online configuration enables wine storage.
 */
using BootstrapBlazor.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using DALLALIN.RMS.Business;
using DALLALIN.RMS.Models.ViewModels.Wine;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Wine
{
    /// <summary>
    /// 存取酒管理
    /// </summary>
    public class WineIndexDialog : BaseDialog<DialogResult>
    {
        private const string ScopeAttribute = "b-3mezt0hvxk";

        /// <summary>
        /// Tab to open on, matching "save", "takeout" or "record"; it is copied into _activeTab
        /// during initialization and not read afterwards.
        /// </summary>
        [Parameter]
        public string ActiveTab { get; set; } = "save";
        /// <summary>
        /// Not a component parameter; it starts empty and is passed straight to the save page.
        /// </summary>
        public List<WineSaveDishItemViewModel> WineSaveDishItems { get; set; } = [];
        [Parameter]
        public string CustomerPhone { get; set; }
        /// <summary>
        /// Set by HandleWineSave and handed to the take-out page as SaveOrderId; it stays 0 until a
        /// save succeeds.
        /// </summary>
        public long SelectOrderId { get; set; }
        private string CustomerName { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // When the setting is not 1, the error is shown and initialization stops before
            // _activeTab is set. _activeTab then stays null, no tab matches, and the main area
            // renders empty.
            if (DataCache.Instance.OnlineConfig.WineStorageSettings != 1)
            {
                await AlertDialog.ShowErrorMessage("没有开启存取酒功能");
                return;
            }
            _activeTab = ActiveTab;
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Current tab key, compared by string value against the three fields below.
        /// </summary>
        private string _activeTab;
        private readonly string tabSave = "save";
        private readonly string tabTakeOut = "takeout";
        private readonly string tabRecord = "record";

        private void OnTabChange(string tab)
        {
            _activeTab = tab;
        }
        /// <summary>
        /// Called by the save page after a save. Switching _activeTab to take-out replaces the save
        /// page with the take-out page, which then receives the new order id and the customer phone
        /// as its search keyword.
        /// </summary>
        private void HandleWineSave((long id, string customerPhone) res)
        {
            _activeTab = tabTakeOut;
            SelectOrderId = res.id;
            CustomerPhone = res.customerPhone;
        }
        /// <summary>
        /// Called by the take-out page to go back to saving; the first tuple value becomes
        /// CustomerName, which the save page receives as SendCustomerName.
        /// </summary>
        private void HandleWineSaveRedirect((string customClick, string customerPhone) res)
        {
            _activeTab = tabSave;
            CustomerName = res.customClick;
            CustomerPhone = res.customerPhone;
        }

        /// <summary>
        /// 界面布局
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "page");
            builder.AddAttribute(2, "data-flag", "WineIndexDialog");
            builder.AddAttribute(3, ScopeAttribute);

            // 顶部导航
            builder.OpenElement(4, "header");
            builder.AddAttribute(5, "class", "page__header");
            builder.AddAttribute(6, ScopeAttribute);
            builder.OpenElement(7, "nav");
            builder.AddAttribute(8, "class", "m-navbar");
            builder.AddAttribute(9, ScopeAttribute);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-navbar__left");
            builder.AddAttribute(12, ScopeAttribute);

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-navbar__menu");
            // The back item closes the dialog through the base Close.
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(16, ScopeAttribute);
            builder.AddMarkupContent(17, $"<i class=\"iconfont icon-back\" {ScopeAttribute}></i> <span {ScopeAttribute}>返回</span>");
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "m-navbar-tabs m-navbar__tabs");
            builder.AddAttribute(20, ScopeAttribute);
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "m-navbar-tabs__content j-mouse-x-scroll j-wheel-x-scroll");
            builder.AddAttribute(23, ScopeAttribute);

            builder.OpenElement(24, "div");
            // Each tab's class gets the active modifier only when its key equals _activeTab.
            builder.AddAttribute(25, "class", "m-navbar-tabs__tab " + (_activeTab == tabSave ? "m-navbar-tabs__tab--active" : ""));
            builder.AddAttribute(26, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTabChange(tabSave)));
            builder.AddAttribute(27, ScopeAttribute);
            builder.AddContent(28, "存酒");
            builder.CloseElement();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "m-navbar-tabs__tab " + (_activeTab == tabTakeOut ? "m-navbar-tabs__tab--active" : ""));
            builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTabChange(tabTakeOut)));
            builder.AddAttribute(32, ScopeAttribute);
            builder.AddContent(33, "取酒");
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "m-navbar-tabs__tab " + (_activeTab == tabRecord ? "m-navbar-tabs__tab--active" : ""));
            builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTabChange(tabRecord)));
            builder.AddAttribute(37, ScopeAttribute);
            builder.AddContent(38, "存取酒明细");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "m-navbar__right");
            builder.AddAttribute(41, ScopeAttribute);
            builder.AddMarkupContent(42, $"<div class=\"m-navbar__icon-btn\" style=\"margin-right: 0.125rem;\" {ScopeAttribute}><i class=\"iconfont icon-nav-refresh\" {ScopeAttribute}></i></div>");
            builder.OpenComponent<TopBarCommonComp>(43);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // 主体内容
            builder.OpenElement(44, "main");
            builder.AddAttribute(45, "class", "page__main");
            builder.AddAttribute(46, ScopeAttribute);
            // Only one child page is rendered at a time. Each branch opens a different component
            // at its own sequence number, so switching tabs disposes the previous page and creates
            // a new one, and child page state does not survive a tab change.
            if (_activeTab == tabSave)
            {
                builder.OpenComponent<WineSavePage>(47);
                builder.AddComponentParameter(48, "WineSaveDishItems", WineSaveDishItems);
                builder.AddComponentParameter(49, "OnSaveSuccess", EventCallback.Factory.Create<(long, string)>(this, HandleWineSave));
                builder.AddComponentParameter(50, "SendCustomerName", CustomerName);
                builder.AddComponentParameter(51, "SendCustomerPhone", CustomerPhone);
                builder.CloseComponent();
            }
            else if (_activeTab == tabTakeOut)
            {
                builder.OpenComponent<WineTakeoutPage>(52);
                // The customer phone also serves as the take-out page's search keyword.
                builder.AddComponentParameter(53, "SearchKeyWord", CustomerPhone);
                builder.AddComponentParameter(54, "SaveOrderId", SelectOrderId);
                builder.AddComponentParameter(55, "OnSaveRedirect", EventCallback.Factory.Create<(string, string)>(this, HandleWineSaveRedirect));
                builder.CloseComponent();
            }
            else if (_activeTab == tabRecord)
            {
                builder.OpenComponent<WineOrderRecordPage>(56);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
