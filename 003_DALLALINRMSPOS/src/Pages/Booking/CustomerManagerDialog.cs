/*
 * Shows a modal where the operator picks one staff member; the chosen BiStaffInfo is returned as
 * the dialog result. OnInitialized copies the enabled staff with status code 1 from DataCache
 * once. The search keyword then filters that copy in memory, and BuildRenderTree draws the
 * filtered list as a grid of tiles. Clicking a tile stores both its id and the object, and the
 * confirm button closes with the stored object. That object is null unless a tile was clicked
 * while this dialog was open, even if SelectedManagerId was passed in.
 */
#pragma warning disable 1591

namespace DALLALIN.RMS.POS.Pages.Booking
{
    using BootstrapBlazor.Components;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.JSInterop;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using DALLALIN.RMS.BusinessLogicCommon.Enums;
    using DALLALIN.RMS.Business;
    using DALLALIN.RMS.Models.Entitys;
    using DALLALIN.RMS.POS.Components;
    using DALLALIN.RMS.POS.Components.Cores;
    using DALLALIN.RMS.POS.Cores;
    using System.Collections.Concurrent;

    public class CustomerManagerDialog : BaseDialog<BiStaffInfo>
    {
        /// <summary>
        /// This attribute name is written both through AddAttribute and literally inside the markup
        /// strings; the two must stay identical for the scoped styles to apply.
        /// </summary>
        private const string CssScope = "b-ia20lzg5p3";

        /// <summary>
        /// An incoming id only highlights the matching tile. SelectManager overwrites it when the
        /// operator clicks a tile.
        /// </summary>
        [Parameter]
        public long SelectedManagerId { get; set; }

        /// <summary>
        /// Starts empty, so the first render shows the full list.
        /// </summary>
        private string SearchKeyword = "";
        private List<BiStaffInfo> AllManagers = new List<BiStaffInfo>();
        /// <summary>
        /// This is either the same list instance as AllManagers (no keyword) or a new filtered
        /// list. Neither list is changed in place, so sharing the instance is harmless.
        /// </summary>
        private List<BiStaffInfo> FilteredManagers = new List<BiStaffInfo>();
        /// <summary>
        /// Stays null until a tile is clicked, and ConfirmSelection returns it as it is.
        /// </summary>
        private BiStaffInfo SelectedManager; // 新增变量存储选中的业务员对象

        protected override void OnInitialized()
        {
            // Both flags must equal 1. ToList takes a snapshot, so changes to the cache after the
            // dialog opens are not seen until it is opened again.
            AllManagers = DataCache.Instance.Staffs
                .Where(x => x.IsEnable == 1 && x.StatusCode == 1)
                .ToList();
            FilteredManagers = AllManagers;

            base.OnInitialized();
        }

        /// <summary>
        /// 输入框值改变时触发
        /// </summary>
        private void OnSearchInput(ChangeEventArgs e)
        {
            // A null input value becomes an empty string, which FilterManagers treats as no
            // filter.
            SearchKeyword = e.Value?.ToString() ?? "";
            FilterManagers();
        }

        /// <summary>
        /// 过滤业务员(根据中文或手机号)
        /// </summary>
        private void FilterManagers()
        { 
            // An empty or whitespace-only keyword restores the full list.
            if (string.IsNullOrWhiteSpace(SearchKeyword))
            {
                FilteredManagers = AllManagers;
                return;
            }

            // Name matching ignores case, but mobile matching is case-sensitive and ordinal. The
            // keyword is not trimmed. For example, "li" matches a StaffName of "Li Wei", and "138"
            // matches a Mobile of "13812345678".
            FilteredManagers = AllManagers
                .Where(m => 
                    m.StaffName.Contains(SearchKeyword, StringComparison.OrdinalIgnoreCase) || 
                    m.Mobile.Contains(SearchKeyword))
                .ToList();
        }

        /// <summary>
        /// 选择业务员
        /// </summary>
        private void SelectManager(BiStaffInfo manager)
        {
            // The id drives the selected CSS class on the next render; the object is what
            // ConfirmSelection returns.
            SelectedManagerId = manager.StaffId;
            SelectedManager = manager; // 保存选中的业务员对象
        }

        /// <summary>
        /// 滚动到指定字母
        /// </summary>
        private void ScrollToLetter(string letter)
        {
            // 字母导航暂时不实现(因为我们是直接显示所有业务员,不需要按字母分组)
            // 如果需要按字母分组显示,可以在这里实现滚动逻辑
        }

        /// <summary>
        /// 点击"确定"按钮
        /// </summary>
        private async Task ConfirmSelection()
        {
            // 将选中的 BiStaffInfo 对象作为 Dialog 的结果返回
            await Close(SelectedManager);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal booking-customer-manager-modal");
            builder.AddAttribute(2, "data-flag", "CustomerManagerDialog");
            builder.AddAttribute(3, CssScope);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-ia20lzg5p3>选择业务员</div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-ia20lzg5p3></i>");
            builder.CloseElement();
            builder.CloseElement();

            // 内容区
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body booking-customer-manager-modal__body");
            builder.AddAttribute(16, CssScope);
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "content-layout");
            builder.AddAttribute(19, CssScope);

            // 搜索栏
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "content-layout__header");
            builder.AddAttribute(22, CssScope);
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "search-compo");
            builder.AddAttribute(25, CssScope);
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "search-compo__content");
            builder.AddAttribute(28, CssScope);
            builder.AddMarkupContent(29, "<i class=\"iconfont icon-order-search\" b-ia20lzg5p3></i>");

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "search-compo__input");
            builder.AddAttribute(32, CssScope);
            builder.OpenComponent<DallalinInput>(33);
            builder.AddComponentParameter(34, "Class", "search-compo__dallalin-input");
            builder.AddComponentParameter(35, "InputType", DallalinInput.DallalinInputType.Text);
            builder.AddComponentParameter(36, "PlaceHolder", "输入姓名/手机号搜索");
            builder.AddComponentParameter(37, "UseInputEvent", true);
            builder.AddComponentParameter(38, "ShowClear", true);
            builder.AddComponentParameter(39, "Value", SearchKeyword);
            // Each value change updates the keyword and filters again at once, so the search
            // button only repeats the filter with the current keyword.
            builder.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<string>(this, value =>
            {
                SearchKeyword = value;
                FilterManagers();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(42, "button");
            builder.AddAttribute(43, "class", "search-compo__btn");
            builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FilterManagers));
            builder.AddAttribute(45, CssScope);
            builder.AddMarkupContent(46, "查询");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 业务员列表
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "content-layout__body");
            builder.AddAttribute(50, CssScope);
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "manager-grid");
            builder.AddAttribute(53, CssScope);

            // Every tile reuses the same sequence numbers and has no key, so Blazor matches tiles
            // by position when the filtered list changes. Each lambda captures its own loop
            // variable, so each tile selects its own staff member.
            foreach (var manager in FilteredManagers)
            {
                builder.OpenElement(54, "div");
                // Produces "manager-grid__item selected" for the tile whose StaffId equals
                // SelectedManagerId, and "manager-grid__item " with a trailing space for every
                // other tile.
                builder.AddAttribute(55, "class", "manager-grid__item " + (SelectedManagerId == manager.StaffId ? "selected" : ""));
                builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectManager(manager)));
                builder.AddAttribute(57, CssScope);

                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "class", "manager-grid__name");
                builder.AddAttribute(60, CssScope);
                // The tile shows StaffDisplayName, while the search matches StaffName and Mobile.
                builder.AddContent(61, manager.StaffDisplayName);
                builder.CloseElement();

                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "manager-grid__phone");
                builder.AddAttribute(65, CssScope);
                builder.AddContent(66, manager.Mobile);
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 按钮栏
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "m-modal__footer");
            builder.AddAttribute(70, CssScope);
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(73, CssScope);
            builder.OpenElement(74, "button");
            builder.AddAttribute(75, "class", "m-modal__btn m-modal__btn--primary");
            // Confirm closes with SelectedManager, which may be null when no tile was clicked.
            builder.AddAttribute(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmSelection));
            builder.AddAttribute(77, CssScope);
            builder.AddMarkupContent(78, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
