/*
 * Asks the signed-in user to type their password again and closes with DialogResult.Yes only when
 * its MD5 matches LocalData.CurrentUser.Password. Submit runs inside Invoke and reports an empty
 * or wrong password by throwing MessageException, which leaves the dialog open.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Common;

public class PasswordConfirmDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Updated from the input's change event; only its MD5 hash is ever compared.
    /// </summary>
    private string password;
        
    /// <summary>
    /// 操作
    /// </summary>
    /// <returns></returns>
    public override Task Submit()
    {
        return Invoke(() =>
        {
            // IsNullOrEmpty lets a password made only of spaces through, so it is hashed and
            // compared like any other input.
            if (string.IsNullOrEmpty(password))
            {
                throw new MessageException("请输入密码！");
            }
            // Both hashes are upper-cased, so stored hex in either case matches. Example: a stored
            // "ab12…" equals a computed "AB12…".
            if (SecurityUtil.ConvertToMD5(password).ToUpper() != LocalData.CurrentUser.Password.ToUpper())
            {
                throw new MessageException("密码输入错误！");
            }
            // Yes is the only result Submit produces; the dialog is left without it only through
            // the header close button.
            return Close(DialogResult.Yes);
        });
    }

    /// <summary>
    /// Draws a header with the close button, one password field and a single confirm button; there
    /// is no cancel button, so the header close is the only way to leave without confirming.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal password-modal");
        builder.AddAttribute(2, "b-k3hqkx9la5");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal__header");
        builder.AddAttribute(5, "b-k3hqkx9la5");
        builder.AddMarkupContent(6, "<div class=\"m-modal__title\" b-k3hqkx9la5>确认密码</div>\n        ");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-modal__close-btn");
        // The header close button calls Close without DialogResult.Yes, so callers can treat any
        // other result as "not confirmed".
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(10, "b-k3hqkx9la5");
        builder.AddMarkupContent(11, "<i class=\"iconfont icon-modal-close\" b-k3hqkx9la5></i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(12, "\n    ");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-modal__body");
        builder.AddAttribute(15, "b-k3hqkx9la5");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "m-modal-form");
        builder.AddAttribute(18, "b-k3hqkx9la5");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "m-modal-form__item");
        builder.AddAttribute(21, "b-k3hqkx9la5");
        builder.AddMarkupContent(22, "<div class=\"m-modal-form__label\" b-k3hqkx9la5>密码</div>\n                ");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "m-modal-form__control");
        builder.AddAttribute(25, "b-k3hqkx9la5");
        builder.OpenElement(26, "input");
        builder.AddAttribute(27, "class", "m-modal-form__input");
        builder.AddAttribute(28, "type", "password");
        builder.AddAttribute(29, "placeholder", "请输入密码");
        builder.AddAttribute(30, "value", BindConverter.FormatValue(password));
        builder.AddAttribute(31, "onchange", EventCallback.Factory.CreateBinder(this, value => password = value, password));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(32, "b-k3hqkx9la5");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(33, "\n    ");

        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "m-modal__footer");
        builder.AddAttribute(36, "b-k3hqkx9la5");
        builder.OpenElement(37, "div");
        builder.AddAttribute(38, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(39, "b-k3hqkx9la5");
        builder.OpenElement(40, "button");
        builder.AddAttribute(41, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
        builder.AddAttribute(43, "b-k3hqkx9la5");
        builder.AddMarkupContent(44, "确定");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
