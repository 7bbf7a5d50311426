/*
 * Renders a password-edit modal with a header (title and close button), the current operator's
 * login name, three masked inputs and a confirm button. BuildRenderTree writes the outer markup
 * and calls BuildPasswordItem once per input. Each input's text is held in its own field and
 * written back through a change binder. The close button calls Close and the confirm button calls
 * Submit. CssScope is stamped on every element so the scoped stylesheet applies inside the dialog.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages
{
    public class WaiterPasswordEditDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Added as a valueless attribute on every element and inside every markup string, because
        /// isolated CSS selectors only match elements that carry this scope attribute.
        /// </summary>
        private const string CssScope = "b-vm6hkw0pea";

        /// <summary>
        /// These fields start empty, so the first render shows blank inputs. After that, each one
        /// changes only when its input's change binder fires.
        /// </summary>
        string oldPassword = string.Empty;
        string newPassword = string.Empty;
        string reNewPassword = string.Empty;
        public override async Task Submit()
        {
            await Invoke(async () =>
            {

                return;
            });
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal password-modal");
            builder.AddAttribute(2, "data-flag", "WaiterPasswordEditDialog");
            builder.AddAttribute(3, CssScope);

            // Header with title and close button
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>修改密码</div>\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // Creating the callback with this as receiver makes the component re-render after
            // Close runs.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\n    ");

            // Body with current operator and password fields
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body");
            builder.AddAttribute(16, CssScope);

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "info-list");
            builder.AddAttribute(19, CssScope);
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "info-list__item");
            builder.AddAttribute(22, CssScope);
            builder.AddMarkupContent(23, $"<label class=\"info-list__label\" {CssScope}>当前操作员：</label>\n                ");
            builder.OpenElement(24, "span");
            builder.AddAttribute(25, "class", "info-list__value");
            builder.AddAttribute(26, CssScope);
            // AddContent writes the login name as encoded text, so any markup characters in it
            // show literally instead of being parsed.
            builder.AddContent(27, LocalData.CurrentUser.LoginName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(28, "\n        ");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "m-modal-form password-modal-form");
            builder.AddAttribute(31, CssScope);

            // Each region gives BuildPasswordItem its own sequence-number space, so its hard-coded
            // 0 to 13 never clash between the three calls. The diff algorithm also still sees
            // stable numbers per source position. The outer numbers skip ahead (32 to 46, 47 to
            // 61, 62 to 76) around each region.
            builder.OpenRegion(32);
            // The current value is passed as a copy of the string reference, so the lambda is the
            // only path that writes edited text back into the field.
            BuildPasswordItem(builder, "旧密码", "请输入旧密码", oldPassword, value => oldPassword = value);
            builder.CloseRegion();
            builder.AddMarkupContent(46, "\n            ");

            builder.OpenRegion(47);
            BuildPasswordItem(builder, "新密码", "请输入新密码", newPassword, value => newPassword = value);
            builder.CloseRegion();
            builder.AddMarkupContent(61, "\n            ");

            builder.OpenRegion(62);
            BuildPasswordItem(builder, "确认密码", "请确认新密码", reNewPassword, value => reNewPassword = value);
            builder.CloseRegion();

            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(76, "\n    ");

            // Footer with confirm button
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "m-modal__footer");
            builder.AddAttribute(79, CssScope);
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(82, CssScope);
            builder.OpenElement(83, "button");
            builder.AddAttribute(84, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(85, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Submit));
            builder.AddAttribute(86, CssScope);
            builder.AddMarkupContent(87, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Emits a labelled password input with two-way binding. The label is interpolated into raw
        /// markup, while the placeholder goes through AddAttribute. The numbering inside is only
        /// valid within the region opened by the caller.
        /// </summary>
        private void BuildPasswordItem(RenderTreeBuilder builder, string label, string placeholder, string value, Action<string> setValue)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal-form__item");
            builder.AddAttribute(2, CssScope);
            builder.AddMarkupContent(3, $"<div class=\"m-modal-form__label\" {CssScope}>{label}</div>\n                ");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal-form__control");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "input");
            builder.AddAttribute(8, "class", "m-modal-form__input");
            builder.AddAttribute(9, "type", "password");
            builder.AddAttribute(10, "placeholder", placeholder);
            // BindConverter turns the field into the attribute string the binder expects. For
            // example, an empty field renders value="".
            builder.AddAttribute(11, "value", BindConverter.FormatValue(value));
            // The binder parses the changed string and passes it to setValue. The current value
            // serves as the fallback, and the callback re-renders this component. It fires on
            // change, typically on blur, not on every keystroke.
            builder.AddAttribute(12, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
            // Marks value as the attribute this event updates, so the renderer keeps the browser's
            // typed text and the rendered value in sync.
            builder.SetUpdatesAttributeName("value");
            builder.AddAttribute(13, CssScope);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
