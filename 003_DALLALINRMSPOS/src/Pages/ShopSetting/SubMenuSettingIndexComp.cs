/*
 * Renders a settings page as a list of submenu items plus one content area. Both are driven by the
 * Menus array from a subclass and the selectedIndex from the base class. Clicking an item passes
 * its index to SetSelectedIndex, and the content area then opens the page type at that index.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DALLALIN.RMS.POS.Pages.ShopSetting;

/// <summary>
/// 店铺设置中带子菜单的设置页：子菜单 + 对应的设置页（与 BusinessSettingIndex 相同的布局与样式）
/// </summary>
public abstract class SubMenuSettingIndexComp : BaseSettingIndexComp
{
    /// <summary>
    /// 与 BusinessSettingIndex 共用子菜单布局的样式作用域
    /// </summary>
    private const string CssScope = "b-3tpr852c2h";

    /// <summary>
    /// 子菜单标题与对应的设置页（下标即 selectedIndex）
    /// </summary>
    protected abstract (string Title, Type Page)[] Menus { get; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-setting-submenu-layout");
        builder.AddAttribute(2, CssScope);

        // 子菜单
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "b-setting-submenu-layout__header");
        builder.AddAttribute(5, CssScope);
        builder.OpenElement(6, "ul");
        builder.AddAttribute(7, "class", "b-setting-sub-menu");
        builder.AddAttribute(8, CssScope);
        for (var i = 0; i < Menus.Length; i++)
        {
            // Copies the loop variable so each click lambda keeps its own index; capturing i would
            // give every item the final value, Menus.Length.
            var index = i;
            builder.OpenElement(9, "li");
            builder.AddAttribute(10, "class", "b-setting-sub-menu__item " + (selectedIndex == index ? "active" : ""));
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetSelectedIndex(index)));
            builder.AddAttribute(12, CssScope);
            // The title is concatenated into raw markup, so HTML entities in titles are decoded
            // and markup characters in them are not escaped.
            builder.AddMarkupContent(13, "<span class=\"b-setting-sub-menu__title\" b-3tpr852c2h>" + Menus[index].Title + "</span>");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        // 内容：每个子菜单用不同的序号，切换时替换子组件（重置其状态）
        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "b-setting-submenu-layout__content");
        builder.AddAttribute(47, CssScope);
        if (selectedIndex >= 0 && selectedIndex < Menus.Length)
        {
            // Example: selectedIndex 2 opens its page at sequence 50 and index 3 at 51, and the
            // changed number makes the renderer replace the component. An out-of-range index
            // leaves the area empty.
            builder.OpenComponent(48 + selectedIndex, Menus[selectedIndex].Page);
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.CloseElement();
    }
}
