/*
 * A member-tag picker dialog that loads every available tag and the current card's tag IDs, lets
 * the user toggle single tags or select/clear all, and saves the chosen IDs for the member.
 * LoadTags fills AllTags and SelectedTagIds before the first render. The toggle and select-all
 * handlers mutate SelectedTagIds in place and keep isCheckedAll consistent with it.
 * BuildRenderTree derives every checkbox state from those two lists on each render. OnSave sends
 * the list and closes the dialog only when the save reports success.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DialogResult = BootstrapBlazor.Components.DialogResult;
using Point = System.Drawing.Point;

namespace DALLALIN.RMS.POS.Pages.Member;

public class MemberTagManageDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Attribute name added with no value to every element and markup string, so the scoped
    /// stylesheet selectors match this dialog's output.
    /// </summary>
    private const string CssScope = "b-i6s3vii57d";

    [Parameter]
    public long MemberId { get; set; }

    /// <summary>
    /// Used only to read the card's current tags; saving goes through MemberId instead.
    /// </summary>
    [Parameter]
    public long CardId { get; set; }

    private bool HasChanged { get; set; }

    /// <summary>
    /// Source list for rendering; each item's Value is the tag ID stored in SelectedTagIds and its
    /// Text is the label.
    /// </summary>
    private List<DropDownResponseVModel> AllTags { get; set; } = new();
    /// <summary>
    /// Holds the IDs of checked tags and is what OnSave submits.
    /// </summary>
    private List<long> SelectedTagIds { get; set; } = new();
    /// <summary>
    /// True when the selected count equals the tag count. It decides whether the select-all
    /// checkbox clears or fills the selection.
    /// </summary>
    private bool isCheckedAll = false;

    protected override async Task OnInitializedAsync()
    {
        // Tags must be loaded before the base initialisation finishes, so the first render already
        // has both lists.
        await LoadTags();
        await base.OnInitializedAsync();
    }

    private async Task LoadTags()
    {
        await this.InvokeInLoading(async () =>
        {
            var memberApi = new MemberApi();
            // A null reply falls back to an empty list, so later Count calls and the foreach in
            // rendering never see null.
            AllTags = await memberApi.GetMemberTags() ?? new List<DropDownResponseVModel>();
            
            var card = await memberApi.GetMemberCardById(CardId);
            // A missing card or missing TagIds starts with nothing selected.
            SelectedTagIds = card?.TagIds ?? new List<long>();
            // Computed after both lists are filled. For example, 4 tags with 4 selected IDs starts
            // the select-all box checked.
            isCheckedAll = SelectedTagIds.Count == AllTags.Count;
            return true;
        });
    }

    /// <summary>
    /// Flips one tag's membership. Example: with 3 tags and IDs {1,2} selected, toggling 3 adds it,
    /// the count becomes 3 == 3, and isCheckedAll turns true.
    /// </summary>
    private void OnToggleTag(long tagId)
    {
        if (SelectedTagIds.Contains(tagId))
        {
            SelectedTagIds.Remove(tagId);
        }
        else
        {
            SelectedTagIds.Add(tagId);
        }
        isCheckedAll = SelectedTagIds.Count == AllTags.Count;
        HasChanged = true;
    }

    /// <summary>
    /// Ignores the checkbox's new bool and acts on isCheckedAll. When everything is already
    /// selected it clears the list; otherwise it replaces the list with every tag ID.
    /// </summary>
    private void CheckAll()
    {
        if (isCheckedAll)
        {
            SelectedTagIds.Clear();
        }
        else
        {
            // Replacing rather than appending avoids duplicate IDs when some tags were already
            // selected.
            SelectedTagIds = AllTags.Select(t => t.Value).ToList();
        }
        // Flipped after the list change so the flag matches the new selection on the next render.
        isCheckedAll = !isCheckedAll;
        HasChanged = true;
    }

    private async Task OnSave()
    {
        await this.InvokeInLoading(async () =>
        {
            var memberApi = new MemberApi();
            // Saves against MemberId with the current selection list.
            var result = await memberApi.SaveMemberTags(MemberId, SelectedTagIds);
            // On failure the dialog stays open with the selection intact, so the user can retry.
            if (result)
            {
                await AlertDialog.ShowInfoMessage("标签更新成功");
                await Close(DialogResult.Close);
            }
            // The save result is handed back as the return value of the loading wrapper.
            return result;
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal choice-list-modal");
        builder.AddAttribute(2, "data-flag", "MemberTagManageDialog");
        builder.AddAttribute(3, CssScope);

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, CssScope);
        builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>会员标签</div>");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        // The header close button calls the parameterless Close overload.
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(11, CssScope);
        builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-modal__body choice-list-modal__body");
        builder.AddAttribute(15, CssScope);
        // When there are no tags, only an empty-state message is shown and no checkboxes are
        // built.
        if (AllTags == null || AllTags.Count == 0)
        {
            builder.AddMarkupContent(16, $"<div class=\"m-empty\" {CssScope}><div class=\"m-empty__text\" {CssScope}>暂无标签可选</div></div>");
        }
        else
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "choice-contaienr");
            builder.AddAttribute(19, CssScope);

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "choice-contaienr__header");
            builder.AddAttribute(22, CssScope);
            builder.OpenComponent<Checkbox<bool>>(23);
            builder.AddComponentParameter(24, "class", "choice-contaienr__bs-checkbox");
            // The lambda discards the checkbox's value, so CheckAll alone decides the outcome from
            // isCheckedAll.
            builder.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<bool>(this, () => CheckAll()));
            builder.AddComponentParameter(26, "Value", isCheckedAll);
            builder.AddComponentParameter(27, "ShowAfterLabel", true);
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(29, $"<div class=\"choice-checkbox\" {CssScope}><div class=\"choice-checkbox__title\" {CssScope}>全选</div></div>");
            }));
            builder.CloseComponent();
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "choice-contaienr__total");
            builder.AddAttribute(32, CssScope);
            // Live count of selected IDs, re-rendered after each toggle or select-all.
            builder.AddContent(33, $"已选{SelectedTagIds.Count}项");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "choice-contaienr__body");
            builder.AddAttribute(36, CssScope);
            // One checkbox per tag. Each iteration reuses the same sequence numbers, which the
            // render-tree diff accepts for repeated siblings built in a loop.
            foreach (var tag in AllTags)
            {
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "choice-contaienr__item");
                builder.AddAttribute(39, CssScope);
                builder.OpenComponent<Checkbox<bool>>(40);
                builder.AddComponentParameter(41, "class", "choice-contaienr__bs-checkbox");
                // The foreach variable is fresh in each iteration, so each callback toggles its
                // own tag's ID.
                builder.AddComponentParameter(42, "ValueChanged", EventCallback.Factory.Create<bool>(this, () => OnToggleTag(tag.Value)));
                builder.AddComponentParameter(43, "ShowAfterLabel", true);
                // Checked state is recomputed from SelectedTagIds on every render rather than
                // stored per checkbox.
                builder.AddComponentParameter(44, "Value", SelectedTagIds.Contains(tag.Value));
                builder.AddAttribute(45, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(46, "div");
                    content.AddAttribute(47, "class", "choice-checkbox");
                    content.AddAttribute(48, CssScope);
                    content.OpenElement(49, "div");
                    content.AddAttribute(50, "class", "choice-checkbox__title");
                    content.AddAttribute(51, CssScope);
                    content.AddContent(52, tag.Text);
                    content.CloseElement();
                    content.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "m-modal__footer");
        builder.AddAttribute(55, CssScope);
        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(58, CssScope);
        builder.OpenElement(59, "button");
        builder.AddAttribute(60, "class", "m-modal__btn m-modal__btn--primary");
        // The footer has only a save button; closing without saving goes through the header
        // button.
        builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSave));
        builder.AddAttribute(62, CssScope);
        builder.AddContent(63, "保存");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
