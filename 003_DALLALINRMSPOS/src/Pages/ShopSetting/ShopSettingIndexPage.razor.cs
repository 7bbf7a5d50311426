/*
 * Renders the settings page at /shop-setting-index: a title bar, a left-hand menu built from the
 * menus table, and a content area showing one settings component for the selected entry. Clicking
 * a menu item stores its index in selectedIndex. Because the click is an EventCallback on this
 * component, Blazor re-renders it, and the switch in BuildRenderTree then picks the child
 * component for that index.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Pages.Components;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.ShopSetting;

[Route("/shop-setting-index")]
public class ShopSettingIndexPage : ComponentBase
{
    private const string ScopeId = "b-tzyao39jvc";

    /// <summary>
    /// The position of each entry is its selectedIndex and must line up with the case of the same
    /// number in the switch in BuildRenderTree. Adding an entry without a matching case leaves the
    /// content area empty for it.
    /// </summary>
    private static readonly (string Icon, string Title)[] menus =
    {
        ("business", "基础设置"),
        ("panel", "界面设置"),
        ("pay", "支付设置"),
        ("peripheral", "外设管理"),
        ("cash_register", "收银设置"),
    };

    /// <summary>
    /// Starts at 0, so the first menu entry and BusinessSettingIndex are shown on first render.
    /// </summary>
    int selectedIndex = 0;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    private void SetSelectedIndex(int idx)
    {
        // Clicking the already-selected item leaves the field unchanged; the component still
        // re-renders after the event.
        if (selectedIndex == idx)
            return;

        selectedIndex = idx;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page");
        builder.AddAttribute(2, "data-flag", "ShopSettingIndexPage");
        builder.AddAttribute(3, ScopeId);

        builder.OpenElement(4, "header");
        builder.AddAttribute(5, "class", "page__header");
        builder.AddAttribute(6, ScopeId);
        builder.OpenElement(7, "nav");
        builder.AddAttribute(8, "class", "page-navbar");
        builder.AddAttribute(9, ScopeId);
        builder.OpenComponent<SimplePageTitleBarComp>(10);
        builder.AddComponentParameter(11, "ToPage", "navigation-menu");
        builder.AddComponentParameter(12, "Title", "参数设置");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(13, "\r\n    ");

        builder.OpenElement(14, "main");
        builder.AddAttribute(15, "class", "page__main");
        builder.AddAttribute(16, ScopeId);

        builder.OpenElement(17, "aside");
        builder.AddAttribute(18, "class", "page__sider");
        builder.AddAttribute(19, ScopeId);
        builder.OpenElement(20, "ul");
        builder.AddAttribute(21, "class", "menu");
        builder.AddAttribute(22, ScopeId);

        for (int i = 0; i < menus.Length; i++)
        {
            // Copied per iteration because the for-loop variable is shared by all iterations.
            // Without the copy, every click lambda would see menus.Length once the loop ends, and
            // none would match a case.
            var index = i;
            // The whitespace markup goes only between items, not before the first.
            if (index > 0)
                builder.AddMarkupContent(29, "\r\n                ");

            builder.OpenElement(30, "li");
            // Only the selected item gets the active class; the others end with a trailing space
            // and no modifier.
            builder.AddAttribute(31, "class", "menu__item " + (selectedIndex == index ? "active" : ""));
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetSelectedIndex(index)));
            builder.AddAttribute(33, ScopeId);
            // The icon path is built from the entry's Icon value, so each value needs a matching
            // png under images/icons/setting/menus.
            builder.AddMarkupContent(34, $"<img class=\"menu__icon\" src=\"images/icons/setting/menus/{menus[index].Icon}.png\" {ScopeId}>\r\n                    ");
            builder.AddMarkupContent(35, $"<span class=\"menu__title\" {ScopeId}>{menus[index].Title}</span>");
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(57, "\r\n        ");

        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "page__content");
        builder.AddAttribute(60, ScopeId);
        // Shows one child component per index from 0 to 4; any other value falls through and
        // leaves the content div empty.
        switch (selectedIndex)
        {
            case 0:
                builder.OpenComponent<BusinessSettingIndex>(61);
                builder.CloseComponent();
                break;
            case 1:
                builder.OpenComponent<PanelSettingIndex>(62);
                builder.CloseComponent();
                break;
            case 2:
                builder.OpenComponent<PaySettingIndex>(63);
                builder.CloseComponent();
                break;
            case 3:
                builder.OpenComponent<DriveSettingIndex>(64);
                builder.CloseComponent();
                break;
            case 4:
                builder.OpenComponent<CachSettingIndex>(65);
                builder.CloseComponent();
                break;
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
