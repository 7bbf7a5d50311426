/*
 * Shows a dialog for changing or first setting a member card's password and sends the change to
 * the member API. The render tree draws three password inputs whose change events write back into
 * the OldPwd, NewPwd and SurePwd parameters. The confirm button runs OnSubmit, which checks those
 * values, hashes them with the shop's merchant code and closes the dialog with true only after a
 * successful update. The close icon and the cancel button both call Close without running the
 * update.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Infrastructure;
using System.Security.Cryptography;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using System;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ParamModel.Member;
using static DALLALIN.RMS.POS.Pages.Member.MemberCardUpdatePwdDialog;

namespace DALLALIN.RMS.POS.Pages.Member;

public class MemberCardUpdatePwdDialog : BaseDialog<bool>
{
    private const string CssScope = "b-pyev788f7r";

    /// <summary>
    /// Only its CardId is read, after a cast to CardVModel, to say which card the update targets.
    /// </summary>
    [Parameter]
    public CardDetailVModel CardInfo { get; set; }
    
    /// <summary>
    /// May stay empty; OnSubmit then sends an empty old password instead of a hash.
    /// </summary>
    [Parameter]
    public string OldPwd { get; set; }
    
    [Parameter]
    public string NewPwd { get; set; }
    
    [Parameter]
    public string SurePwd { get; set; }

  
    /// <summary>
    /// The checks run in order and stop at the first failure with an error alert, so an empty new
    /// password is reported before an empty or mismatched confirmation.
    /// </summary>
    public async Task OnSubmit()
    {
        if (NewPwd.IsNullOrEmpty())
        {
            await AlertDialog.ShowErrorMessage("新密码不能为空");
            return;
        }
        if (SurePwd.IsNullOrEmpty())
        {
            await AlertDialog.ShowErrorMessage("确认密码不能为空");
            return;
        }

        // Plain string comparison, so letter case and surrounding spaces must match exactly.
        if (NewPwd != SurePwd)
        {
            await AlertDialog.ShowErrorMessage("密码不一致，请重新输入");
            return;
        }

    
        // InvokeInLoading's result is used as the success flag: the info message shows and the
        // dialog closes with true only when the update call returns true; a false result closes
        // nothing and shows nothing here.
        if (await InvokeInLoading(async () =>
            {
                //旧密码有原密码，没有就是首次设置密码
                string oldpwd = string.Empty;
                // Whitespace-only input counts as no old password, unlike the new-password check
                // above, which only rejects empty input.
                if (!OldPwd.IsNullOrWhiteSpace())
                {
                    // Old and new passwords go through the same hash with the same merchant code,
                    // so plain text never reaches the request model.
                    oldpwd = SHA256Util.PasswrodEncrypt(OldPwd, ShopConfig.Instance.MerchantCode);
                }
                string newpwd = SHA256Util.PasswrodEncrypt(NewPwd, ShopConfig.Instance.MerchantCode);
                
                var model=     	new DALLALIN.RMS.Models.ParamModel.Member.MemberCardUpdatePwdParamModel 
                {
                    CardId = ((CardVModel)CardInfo).CardId,
                    NewPwd = newpwd,
                    OldPwd = oldpwd
                };
                return await new MemberApi().UpdateMemberCardPwd(model);

            }))
        {
            await AlertDialog.ShowInfoMessage("修改成功");
            await Close(true);
        }
        

       
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal password-modal");
        // A bare attribute with no value, repeated on every element so that scoped CSS rules keyed
        // on it match this dialog's markup.
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal__header");
        builder.AddAttribute(5, CssScope);
        builder.AddMarkupContent(6, $"<div class=\"m-modal__title\" {CssScope}>修改密码</div>");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-modal__close-btn");
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(10, CssScope);
        builder.AddMarkupContent(11, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-modal__body");
        builder.AddAttribute(15, CssScope);
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "m-modal-form password-modal__form");
        builder.AddAttribute(18, CssScope);
        // Each field opens its own region at this sequence. The starting numbers 19, 34 and 49 are
        // 15 apart, and the inner numbers restart at 0 inside each region.
        AddPasswordField(builder, 19, "原密码", "请输入原密码", OldPwd, value => OldPwd = value);
        AddPasswordField(builder, 34, "新密码", "请输入新密码", NewPwd, value => NewPwd = value);
        AddPasswordField(builder, 49, "确认密码", "请确认新密码", SurePwd, value => SurePwd = value);
        builder.CloseElement();
        builder.CloseElement();

        // Numbering resumes at 64, above every sequence the three field calls used, so each source
        // position keeps a fixed, unique number for diffing.
        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "m-modal__footer");
        builder.AddAttribute(66, CssScope);
        builder.OpenElement(67, "div");
        builder.AddAttribute(68, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(69, CssScope);

        builder.OpenElement(70, "button");
        builder.AddAttribute(71, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(73, CssScope);
        builder.AddMarkupContent(74, "取消");
        builder.CloseElement();

        builder.OpenElement(76, "button");
        builder.AddAttribute(77, "class", "m-modal__btn m-modal__btn--primary");
        // Validation and the API call happen only here. Error alerts leave the dialog open so the
        // user can correct the input.
        builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSubmit));
        builder.AddAttribute(79, CssScope);
        builder.AddMarkupContent(80, "确定");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds one labelled password input bound two-way to a single property: value supplies the
    /// current text and setValue stores what the user enters.
    /// </summary>
    private void AddPasswordField(RenderTreeBuilder builder, int sequence, string label, string placeholder, string value, Action<string> setValue)
    {
        // The region lets the same local sequence numbers be reused by all three calls without
        // colliding.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal-form__item");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, $"<div class=\"m-modal-form__label\" {CssScope}>{label}</div>");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal-form__control");
        builder.AddAttribute(6, CssScope);
        builder.OpenElement(7, "input");
        builder.AddAttribute(8, "class", "m-modal-form__input");
        builder.AddAttribute(9, "type", "password");
        builder.AddAttribute(10, "placeholder", placeholder);
        builder.AddAttribute(11, "value", BindConverter.FormatValue(value));
        // The binder converts the input's new string and passes it to setValue. It fires on
        // change, so the value is committed when the input changes rather than on each keystroke.
        builder.AddAttribute(12, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
        // Marks the value attribute as updated by this onchange handler, matching the pattern of a
        // compiled @bind.
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(13, CssScope);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

}
