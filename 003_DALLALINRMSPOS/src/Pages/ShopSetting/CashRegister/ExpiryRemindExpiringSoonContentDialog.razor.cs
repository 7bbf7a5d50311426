/*
 * Shows a modal with two radio options for the preset voice message used for items about to
 * expire, and records the pick in the passed-in local config. BuildRenderTree draws the header,
 * the option list and the two footer buttons. BuildContentOption renders each radio, and its
 * change handler sets localConfig.ExpiryRemindExpiringSoonContent to 0 or 1. On every render the
 * checked state is recomputed from that field. Either button then closes the dialog, handing back
 * the field's current integer value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.CashRegister;

/// <summary>
/// 物流即将过期语音类型弹窗
/// </summary>
public class ExpiryRemindExpiringSoonContentDialog : BaseDialog<int>
{
    /// <summary>
    /// Attached as a valueless attribute to every element and embedded in each raw markup string,
    /// so scoped style rules keyed on it reach all elements drawn here.
    /// </summary>
    private const string ScopeId = "b-0atuvk5z02";

    /// <summary>
    /// 本地配置副本
    /// </summary>
    [Parameter]
    public PosLocalConfigVModel localConfig { get; set; } = new PosLocalConfigVModel();
    /// <summary>
    /// 取消按钮点击事件
    /// </summary>
    private async Task OnCancel()
    {
        await Close(localConfig.ExpiryRemindExpiringSoonContent);
    }

    /// <summary>
    /// 确定按钮点击事件
    /// </summary>
    private async Task OnConfirm()
    {
        // The result is 0 or 1 after a radio was clicked, otherwise whatever the config held when
        // the dialog opened.
        await Close(localConfig.ExpiryRemindExpiringSoonContent);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal voice-modal");
        builder.AddAttribute(2, "data-flag", "ExpiryRemindExpiringSoonContentDialog");
        // A single-argument AddAttribute sets a bare attribute; attributes must all be added
        // before the element's content frames.
        builder.AddAttribute(3, ScopeId);
        builder.AddMarkupContent(4, $"<div class=\"m-modal__header\" {ScopeId}><div class=\"m-modal__title\" {ScopeId}>[即将到期]语音内容选择</div></div>\r\n");

        // 语音内容选项
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "m-modal__body");
        builder.AddAttribute(7, ScopeId);
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "b-setting-form");
        builder.AddAttribute(10, ScopeId);
        // The fixed region numbers 11 and 31 let the same helper run twice while each region keeps
        // its own numbering.
        BuildContentOption(builder, 11, 0, "预设语音\"有物流即将过期，请及时处理\"");
        builder.AddMarkupContent(30, "\r\n");
        BuildContentOption(builder, 31, 1, "预设语音\"您有新的物料消息，请及时处理\"");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(50, "\r\n");

        // 底部按钮
        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "m-modal__footer");
        builder.AddAttribute(53, ScopeId);
        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(56, ScopeId);
        builder.OpenElement(57, "button");
        builder.AddAttribute(58, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddAttribute(60, ScopeId);
        builder.AddMarkupContent(61, "取消");
        builder.CloseElement();
        builder.AddMarkupContent(62, "\r\n");
        builder.OpenElement(63, "button");
        builder.AddAttribute(64, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnConfirm));
        builder.AddAttribute(66, ScopeId);
        builder.AddMarkupContent(67, "确定");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// 单个语音内容单选项
    /// </summary>
    private void BuildContentOption(RenderTreeBuilder builder, int sequence, int value, string title)
    {
        // The region gives the literal numbers 0 to 18 a separate scope per call, so the diff can
        // tell the two options' frames apart even though both use the same numbers.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-setting-form__item");
        builder.AddAttribute(2, ScopeId);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "b-setting-radio");
        builder.AddAttribute(5, ScopeId);
        builder.OpenElement(6, "label");
        builder.AddAttribute(7, "class", "b-setting-radio__label");
        builder.AddAttribute(8, ScopeId);
        builder.OpenElement(9, "input");
        builder.AddAttribute(10, "class", "b-setting-radio__input");
        builder.AddAttribute(11, "type", "radio");
        builder.AddAttribute(12, "name", "pickupMode");
        builder.AddAttribute(13, "value", value.ToString());
        // Each lambda captures its own value. The component re-renders after the handler, so the
        // checked flags follow the new value.
        builder.AddAttribute(14, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => { localConfig.ExpiryRemindExpiringSoonContent = value; }));
        // The checked attribute is written only when the comparison is true, so at most one radio
        // shows as selected, and none does if the field is outside 0 and 1.
        builder.AddAttribute(15, "checked", localConfig.ExpiryRemindExpiringSoonContent == value);
        builder.AddAttribute(16, ScopeId);
        builder.CloseElement();
        builder.AddMarkupContent(17, $"\r\n<span class=\"b-setting-radio__radio\" {ScopeId}></span>\r\n");
        // title is inserted as raw, unencoded markup, so any text passed in must already be valid
        // markup.
        builder.AddMarkupContent(18, $"<div class=\"b-setting-radio__content\" {ScopeId}><div class=\"b-setting-radio__title\" {ScopeId}>{title}</div></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }
}
