/*
 * Edits the whole-order remarks. Preset remarks come from DataCache reasons of the order-remark
 * type, and the order's current remarks are read through GetOrderRemarks. Any current remark that
 * is not a preset is treated as the custom remark. Each click on a preset, and each confirmed
 * custom entry, writes the full list back through SetOrderRemarks and then re-reads it. The
 * dialog's state therefore follows whatever the owner actually stored. The custom input is toggled
 * open and then focused only after a render has completed, which is tracked through isRender.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class OrderRemarkDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Receives the complete replacement list, not a delta. GetOrderRemarks must return the stored
    /// list afterwards, because SetRemark re-reads it straight away.
    /// </summary>
    [Parameter]
    public Func<List<string>, Task> SetOrderRemarks { get; set; }

    [Parameter]
    public Func<List<string>> GetOrderRemarks { get; set; }

    /// <summary>
    /// remarkList holds the preset names, customRemark the input text, hasSetRemarks the current
    /// remarks, and hasSetCustomRemark the current non-preset remark.
    /// </summary>
    private List<string> remarkList = [];
    private string customRemark = "";
    private List<string> hasSetRemarks = [];
    private string hasSetCustomRemark = "";

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // Distinct keeps a reason name that appears more than once in the cache from producing
        // duplicate buttons.
        remarkList = DataCache.Instance.Reasons
            .Where(t => t.ReasonType == (int)RemarkEnum.订单备注)
            .Select(t => t.ReasonName)
            .Distinct()
            .ToList();

        // The list is used as returned. SetRemark edits it in place and then hands SetOrderRemarks
        // a ToList copy.
        hasSetRemarks = GetOrderRemarks();
        if (!hasSetRemarks.IsNullOrEmpty())
        {
            // For example, with current remarks ["A","foo"] and presets ["A","B"], the custom
            // remark is "foo". If every remark is a preset, FirstOrDefault yields null.
            hasSetCustomRemark = hasSetRemarks.FirstOrDefault(t => !remarkList.Exists(r => t.Equals(r)));
            customRemark = hasSetCustomRemark;
        }
    }

    private bool customerRemarkVisible;
    private DallalinInput inputComp;

    private Task OnCustomRemarkOk()
    {
        return Invoke(async () =>
        {
            // Custom text equal to a preset is rejected and the input stays open. This keeps
            // custom and preset remarks distinguishable.
            if (remarkList.Contains(customRemark))
            {
                await AlertDialog.ShowErrorMessage("存在相同备注，请修改后重试");
                return;
            }

            // Confirming blank text removes the previously stored custom remark (type 1 means
            // remove).
            if (customRemark.IsNullOrWhiteSpace())
            {
                await SetRemark(hasSetCustomRemark, 1);
            }
            else
            {
                // Every non-preset entry is stripped before adding, so at most one custom remark
                // exists. For example, ["A","old"] with input "new" becomes ["A"] and then
                // ["A","new"].
                hasSetRemarks.RemoveAll(t => !remarkList.Exists(r => t.Equals(r)));
                await SetRemark(customRemark, 2);
            }

            customerRemarkVisible = false;
        });
    }

    private bool IsSelected(string remark)
    {
        return hasSetRemarks.Contains(remark);
    }

    private async Task SetRemark(string remark, int type)
    {
        // Type 1 removes the remark; any other value appends it. Callers pass 1 only for a remark
        // that is already selected.
        if (type == 1)
        {
            hasSetRemarks.Remove(remark);
            await SetOrderRemarks(hasSetRemarks.ToList());
        }
        else
        {
            hasSetRemarks.Add(remark);
            await SetOrderRemarks(hasSetRemarks.ToList());
        }

        // Re-reading picks up any normalisation done by the owner, and then the custom remark is
        // recomputed from the stored list.
        hasSetRemarks = GetOrderRemarks();
        if (!hasSetRemarks.IsNullOrEmpty())
        {
            hasSetCustomRemark = hasSetRemarks.FirstOrDefault(t => !remarkList.Exists(r => t.Equals(r)));
        }
    }

    private bool isRender;

    private async Task SetCustomRemark()
    {
        // Toggling triggers a re-render that creates or removes the input. isRender is cleared
        // first so the wait below only ends after this render has finished.
        customerRemarkVisible = !customerRemarkVisible;
        isRender = false;
        StateHasChanged();
        // Without this wait, inputComp might not be captured yet and focusing would be skipped.
        await WaitIf(() => isRender, 3);
        if (inputComp != null)
        {
            await inputComp.FocusAsync();
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Every completed render sets the flag, which releases the wait in SetCustomRemark.
        isRender = true;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal b-order-dish-modal");
        builder.AddAttribute(2, "data-flag", "OrderRemarkDialog");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal__header");
        builder.AddMarkupContent(5, "<div class=\"m-modal__title\">整单备注</div>");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "m-modal__close-btn");
        builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddMarkupContent(9, "<i class=\"iconfont icon-modal-close\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-modal__body");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "b-reason-options");
        foreach (var remark in remarkList)
        {
            var isSelected = IsSelected(remark);
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "b-reason-options__item " + (isSelected ? "selected" : ""));
            // isSelected is captured when the markup is rendered: a selected remark's click
            // removes it and an unselected one's click adds it.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetRemark(remark, isSelected ? 1 : 2)));
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "b-reason-options__text");
            builder.AddContent(19, remark);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        if (customerRemarkVisible)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "b-reason-input");

            builder.OpenComponent<DallalinInput>(22);
            builder.AddComponentParameter(23, "Class", "b-reason-input__dallalin-input");
            builder.AddComponentParameter(24, "KeyBoardType", KeyBoardType.拼音);
            builder.AddComponentParameter(25, "ShowKeyBoard", true);
            builder.AddComponentParameter(26, "MaxLength", 50);
            builder.AddComponentParameter(27, "Value", customRemark);
            // Typing only updates the local text. Nothing is stored until OnCustomRemarkOk runs.
            builder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { customRemark = value; }));
            // The captured reference is what SetCustomRemark uses to focus the input.
            builder.AddComponentReferenceCapture(29, value => inputComp = (DallalinInput)value);
            builder.CloseComponent();

            builder.OpenElement(30, "button");
            builder.AddAttribute(31, "class", "b-reason-input__btn");
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCustomRemarkOk()));
            builder.AddContent(33, "确定");
            builder.CloseElement();

            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "b-reason-input");
            builder.OpenElement(36, "div");
            // When the input is hidden, the area shows either a placeholder or the current custom
            // text, and clicking it reopens the input.
            builder.AddAttribute(37, "class", string.IsNullOrWhiteSpace(customRemark) ? "b-reason-input__placeholder" : "b-reason-input__value");
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetCustomRemark()));
            builder.OpenElement(39, "span");
            builder.AddContent(40, string.IsNullOrWhiteSpace(customRemark) ? "自定义备注" : customRemark);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();

        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "m-modal__footer");
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "m-modal__btns m-modal__btns--avg");
        builder.OpenElement(45, "button");
        builder.AddAttribute(46, "class", "m-modal__btn m-modal__btn--default");
        // Closing returns no result. Remark changes were already written through SetOrderRemarks
        // on each click, so they remain in effect after closing.
        builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
        builder.AddContent(48, "关闭");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
