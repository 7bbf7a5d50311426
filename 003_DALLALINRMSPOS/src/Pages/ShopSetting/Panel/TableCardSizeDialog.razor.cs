/*
 * Lets the user pick how many columns of table cards to show from six fixed sizes, and returns the
 * chosen column count as the dialog result. The size is captured from the passed-in localConfig
 * when the component initialises. Each card click writes its column count straight into
 * localConfig.TableCardSize, and the render marks the card whose count matches as selected.
 * Confirm closes with the current size, while cancel or the close icon first puts the captured
 * size back and then closes with it.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Panel;

/// <summary>
/// 桌台卡片大小
/// </summary>
public class TableCardSizeDialog : BaseDialog<int>
{
    /// <summary>
    /// Added as a valueless attribute to every element, including those inside raw markup strings,
    /// so the component's scoped CSS selectors match them.
    /// </summary>
    private const string ScopeId = "b-zdvzx6de52";

    /// <summary>
    /// Column count and card title for each option, in display order; the column count also picks
    /// the preview image, e.g. 10 gives dining_table_card_size_col_10.png.
    /// </summary>
    private static readonly (int Columns, string Title)[] CardSizeOptions =
    [
        (5, "大卡片（5列）"),
        (6, "大卡片（6列）"),
        (7, "中卡片（7列）"),
        (8, "中卡片（8列）"),
        (10, "小卡片（10列）"),
        (12, "小卡片（12列）"),
    ];

    [Parameter]
    public PosLocalConfigVModel localConfig { get; set; } = new();

    /// <summary>
    /// Size held by localConfig when the dialog opened.
    /// </summary>
    private int originalCardSize;

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Captured once at initialisation, before any click can change localConfig, so cancel can
        // undo every click made while the dialog is open.
        originalCardSize = localConfig.TableCardSize;
    }

    /// <summary>
    /// The click handlers write straight into localConfig, so cancelling restores the size
    /// held when the dialog opened and returns it.
    /// </summary>
    async Task OnCancel()
    {
        localConfig.TableCardSize = originalCardSize;
        await Close(originalCardSize);
    }

    async Task OnConfirm()
    {
        // If no card was clicked, this is the same value the dialog opened with.
        await Close(localConfig.TableCardSize);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal card-size-modal");
        builder.AddAttribute(2, "data-flag", "TableCardSizeDialog");
        builder.AddAttribute(3, ScopeId);

        // 标题栏
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, ScopeId);
        builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {ScopeId}>选择桌台卡片大小</div>");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        // The close icon shares the cancel path, so closing this way also restores the original
        // size.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddAttribute(11, ScopeId);
        builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {ScopeId}></i>");
        builder.CloseElement();
        builder.CloseElement();

        // 卡片选项
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "m-modal__body card-size-modal__body");
        builder.AddAttribute(16, ScopeId);
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "b-setting-cards");
        builder.AddAttribute(19, ScopeId);
        foreach (var option in CardSizeOptions)
        {
            var columns = option.Columns;
            builder.OpenElement(20, "div");
            // Only a card whose column count equals the current size gets the selected class; with
            // a size of 7 the 7-column card is marked, and a size not in the list, such as 9,
            // leaves no card marked.
            builder.AddAttribute(21, "class", "b-setting-cards__item " + (localConfig.TableCardSize == columns ? "selected" : ""));
            // The handler only assigns the size; nothing is saved or closed here, and the selected
            // mark is recomputed on the next render.
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                localConfig.TableCardSize = columns;
            }));
            builder.AddAttribute(23, ScopeId);
            builder.AddMarkupContent(24, $"<div class=\"b-setting-cards__title\" {ScopeId}>{option.Title}</div>");
            builder.AddMarkupContent(25, $"<div class=\"b-setting-cards__image\" {ScopeId}><img src=\"/images/setting/dining_table_card_size_col_{columns}.png\" {ScopeId}></div>");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        // 底部按钮
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "m-modal__footer");
        builder.AddAttribute(64, ScopeId);
        builder.OpenElement(65, "div");
        builder.AddAttribute(66, "class", "m-modal__btns m-modal__btns--end");
        builder.AddAttribute(67, ScopeId);
        builder.OpenElement(68, "button");
        builder.AddAttribute(69, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddAttribute(71, ScopeId);
        builder.AddMarkupContent(72, "取消");
        builder.CloseElement();
        builder.OpenElement(74, "button");
        builder.AddAttribute(75, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConfirm));
        builder.AddAttribute(77, ScopeId);
        builder.AddMarkupContent(78, "确定");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
