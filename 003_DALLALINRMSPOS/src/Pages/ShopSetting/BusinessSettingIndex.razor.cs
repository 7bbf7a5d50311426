/*
 * Draws the business settings screen as a submenu list on top and one settings page below. The
 * page shown depends on the inherited selectedIndex. Clicking a menu item calls SetSelectedIndex
 * with that item's position, and the component then renders again with the matching page. Menu
 * positions and the switch cases must stay in the same order, so reordering MenuTitles also means
 * reordering the cases.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Helpers;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;


namespace DALLALIN.RMS.POS.Pages.ShopSetting;

public class BusinessSettingIndex : BaseSettingIndexComp
{
    /// <summary>
    /// This attribute name is added to every element and to the raw span markup, so the component's
    /// scoped style rules match them.
    /// </summary>
    private const string CssScope = "b-3tpr852c2h";

    /// <summary>
    /// 子菜单标题
    /// </summary>
    private static readonly string[] MenuTitles =
    {
        "点餐模式",
        "点餐设置",
        "流水号设置",
        "取餐方式设置",
        "原因备注设置",
        "单品/整单通知设置"
    };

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
        for (var i = 0; i < MenuTitles.Length; i++)
        {
            // Each handler needs its own copy of the index. The for variable i is shared by all
            // iterations, so without the copy every lambda would see its final value, 6, and no
            // menu case would match.
            var index = i;
            builder.OpenElement(9, "li");
            // For example, with selectedIndex 2 the third item gets "b-setting-sub-menu__item
            // active" and the others get the base class with a trailing space.
            builder.AddAttribute(10, "class", "b-setting-sub-menu__item " + (selectedIndex == index ? "active" : ""));
            // Passing this as the receiver sends the click to this component, which renders again
            // after SetSelectedIndex runs, so the highlighted item and the content page both
            // change.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetSelectedIndex(index)));
            builder.AddAttribute(12, CssScope);
            // The title is concatenated into raw markup, so it is not HTML-encoded; the scope
            // attribute is written into the markup by hand for that reason.
            builder.AddMarkupContent(13, "<span class=\"b-setting-sub-menu__title\" b-3tpr852c2h>" + MenuTitles[index] + "</span>");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        // 内容
        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "b-setting-submenu-layout__content");
        builder.AddAttribute(47, CssScope);
        // Cases 0 to 5 follow the MenuTitles order; any other value leaves the content area empty.
        switch (selectedIndex)
        {
            case 0:
                builder.OpenComponent<OnlineOrderModePage>(48);
                builder.CloseComponent();
                break;
            case 1:
                builder.OpenComponent<LocalOrderSettingPage>(49);
                builder.CloseComponent();
                break;
            case 2:
                builder.OpenComponent<OnlineSerialNumberPage>(50);
                builder.CloseComponent();
                break;
            case 3:
                builder.OpenComponent<OnlineMealPickupModePage>(51);
                builder.CloseComponent();
                break;
            case 4:
                builder.OpenComponent<OnlineReasonPage>(52);
                // Cases 4 and 5 reuse the same page and differ only in reasonNoticeType: 1 for the
                // reason remarks entry and 2 for the item/whole-order notice entry.
                builder.AddComponentParameter(53, "reasonNoticeType", 1);
                builder.CloseComponent();
                break;
            case 5:
                builder.OpenComponent<OnlineReasonPage>(54);
                builder.AddComponentParameter(55, "reasonNoticeType", 2);
                builder.CloseComponent();
                break;
        }
        builder.CloseElement();

        builder.CloseElement();
    }
}
