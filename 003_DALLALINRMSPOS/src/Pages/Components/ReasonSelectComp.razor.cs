/*
 * Lets the user pick a reason, either from the preset reasons of type RType or as free text typed
 * into an input. Presets are loaded once at initialization and shown as selectable items. Clicking
 * a preset reports its id and name through SelectedReasonIdChanged and SelectedReasonTextChanged.
 * Clicking the custom box opens a DallalinInput, waits for that render so the input reference
 * exists, then focuses it. Confirming the typed text reports id 0 along with that text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Common;
using DALLALIN.RMS.POS.Shared;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Components
{
    /// <summary>
    /// 选择理由的组件
    /// </summary>
    public class ReasonSelectComp : BaseComponent
    {
        /// <summary>
        /// Set true after each completed render and reset to false by SetCustomRemark.
        /// SetCustomRemark polls it to know when the opened input has been rendered.
        /// </summary>
        private bool isRender;
        /// <summary>
        /// Text currently typed in the custom input, bound two-way to DallalinInput's Value. It is
        /// not cleared when the input closes, so reopening shows the previous text.
        /// </summary>
        private string customRemark = "";
        private List<BiReasonInfo> reasons = new List<BiReasonInfo>();
        private bool customerRemarkVisible;
        /// <summary>
        /// Confirmed custom text shown in the collapsed box; when empty, the placeholder is shown
        /// instead.
        /// </summary>
        private string lastCustomRemark = string.Empty;
        /// <summary>
        /// Id of the highlighted preset reason. 0 means no preset is highlighted, which is also the
        /// state after custom text is confirmed.
        /// </summary>
        private long selectedId = 0;
        /// <summary>
        /// Reference captured when the input is rendered and used only for focusing. It is set only
        /// after the render that shows the input.
        /// </summary>
        private DallalinInput inputComp;

        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public string Style { get; set; }

        /// <summary>
        /// 选中的改变
        /// </summary>
        [Parameter]
        public EventCallback<long> SelectedReasonIdChanged { get; set; }

        /// <summary>
        /// 选中的理由的文字
        /// </summary>
        [Parameter]
        public EventCallback<string> SelectedReasonTextChanged { get; set; }
        /// <summary>
        /// 理由的类型
        /// </summary>
        [Parameter]
        public ReasonTypeEnum RType { get; set; }

        /// <summary>
        /// 已选中的理由的ID
        /// </summary>
        [Parameter]
        public long SelectedReasonId { get; set; }

        /// <summary>
        /// 选中的理由的Text
        /// </summary>
        [Parameter]
        public string SelectedReasonText { get; set; }

        /// <summary>
        /// 是否允许输入
        /// </summary>
        public bool AllowInput { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await Invoke(() =>
            {
                // Only cached reasons whose ReasonType equals the integer value of RType are kept.
                // The list is built here once, so a later change of RType does not reload it.
                this.reasons = ObjectCopyUtil.DeepCloneByEmit(DALLALIN.RMS.Business.DataCache.Instance.Reasons.FindAll(t => t.ReasonType == (int)RType));
                // An initial SelectedReasonId is honoured only if it exists in this filtered list.
                // An unknown id, or one of another type, leaves selectedId at 0.
                if (SelectedReasonId > 0)
                {
                    var selected = this.reasons.Find(t => t.ReasonId == SelectedReasonId);
                    this.selectedId = selected?.ReasonId ?? 0;
                }
                return Task.CompletedTask;
            });
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Marks that the latest render, including any newly shown input, has finished;
            // SetCustomRemark waits for this flag.
            isRender = true;
        }

        /// <summary>
        /// Selects a preset: it highlights the reason, discards any confirmed custom text and
        /// closes the input. It then reports the id before the name, each only when the parent
        /// supplied that callback.
        /// </summary>
        private async Task SetRemark(BiReasonInfo reason)
        {
            this.selectedId = reason.ReasonId;
            lastCustomRemark = string.Empty;
            customerRemarkVisible = false;
            if (SelectedReasonIdChanged.HasDelegate)
            {
                await SelectedReasonIdChanged.InvokeAsync(selectedId);
            }

            if (SelectedReasonTextChanged.HasDelegate)
            {
                await SelectedReasonTextChanged.InvokeAsync(reason.ReasonName);
            }
        }

        private async Task SetCustomRemark()
        {
            lastCustomRemark = string.Empty;
            // Toggles the input's visibility rather than setting it. In the render this handler is
            // attached only to the collapsed box, so a click there opens the input. Any confirmed
            // custom text is dropped first.
            this.customerRemarkVisible = !this.customerRemarkVisible;
            // isRender is cleared before StateHasChanged, so the flag can only become true from
            // the render that follows this request.
            isRender = false;
            StateHasChanged();

            int counter = 0;
            // Polls every 10 ms; the awaits let the queued render run and OnAfterRenderAsync set
            // the flag. After 1500 checks, about 15 seconds, it logs an error and continues
            // anyway.
            while (!isRender)
            {
                await Task.Delay(10);

                counter++;
                if (counter > 1500) // 15秒超时
                {
                    LogUtil.Error("超时15秒无法获取加载结果");
                    break;
                }
            }

            // The reference may still be null if the wait timed out before the input appeared;
            // focusing is then skipped.
            if (inputComp != null)
            {
                await inputComp.FocusAsync();
            }
        }

        /// <summary>
        /// Confirms the typed text. Blank or whitespace-only text shows an error message, leaves
        /// the input open and reports nothing.
        /// </summary>
        private async Task OnCustomRemarkOk()
        {
            if (customRemark.IsNullOrWhiteSpace())
            {
                await AlertDialog.ShowErrorMessage("请输入自定义通知内容");
                return;
            }
            customerRemarkVisible = false;
            // The typed text becomes the displayed value, and selectedId drops to 0 so no preset
            // stays highlighted. The parent then receives id 0 followed by the text, e.g. 0 and
            // then "late delivery".
            this.lastCustomRemark = this.customRemark;
            this.selectedId = 0;
            if (SelectedReasonIdChanged.HasDelegate)
            {
                await SelectedReasonIdChanged.InvokeAsync(selectedId);
            }

            if (SelectedReasonTextChanged.HasDelegate)
            {
                await SelectedReasonTextChanged.InvokeAsync(this.customRemark);
            }

        }
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "reason-select " + this.Class);
            __builder.AddAttribute(2, "style", this.Style);
            __builder.AddAttribute(3, "data-flag", "ReasonSelectComp");
            __builder.AddAttribute(4, "b-hbaq8g9hnt");
            // The preset block is omitted entirely when no reasons of this type exist, leaving
            // only the custom input area.
            if (!this.reasons.IsNullOrEmpty())
            {
                __builder.OpenElement(5, "div");
                __builder.AddAttribute(6, "class", "b-reason-options");
                __builder.AddAttribute(7, "b-hbaq8g9hnt");
                foreach (var reason in reasons)
                {
                    // An item is highlighted when its ReasonId equals selectedId, so at most one
                    // preset is marked as long as ReasonIds are distinct.
                    bool selected = this.selectedId == reason.ReasonId;
                    __builder.OpenElement(8, "div");
                    __builder.AddAttribute(9, "class", "b-reason-options__item " + (selected ? "selected" : ""));
                    __builder.AddAttribute(10, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => this.SetRemark(reason)));
                    __builder.AddAttribute(11, "b-hbaq8g9hnt");
                    __builder.OpenElement(12, "span");
                    __builder.AddAttribute(13, "class", "b-reason-options__text");
                    __builder.AddAttribute(14, "b-hbaq8g9hnt");
                    __builder.AddContent(15, reason.ReasonName);
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            // Exactly one of two input areas is rendered: either the open input with its confirm
            // button, or the collapsed box that opens it.
            if (this.customerRemarkVisible)
            {
                __builder.OpenElement(16, "div");
                __builder.AddAttribute(17, "class", "b-reason-input");
                __builder.AddAttribute(18, "b-hbaq8g9hnt");
                __builder.OpenComponent<DALLALIN.RMS.POS.Components.DallalinInput>(19);
                __builder.AddComponentParameter(20, "Class", "b-reason-input__dallalin-input");
                __builder.AddComponentParameter(21, "KeyBoardType", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(DALLALIN.RMS.POS.WinForms.Controls.KeyBoardType.拼音));
                __builder.AddComponentParameter(22, "ShowKeyBoard", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
                __builder.AddComponentParameter(23, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(this.customRemark));
                // Value and ValueChanged form a two-way binding, so every edit in the input is
                // written straight into customRemark.
                __builder.AddComponentParameter(24, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => this.customRemark = __value, this.customRemark))));
                // Captures the input instance each time it is rendered, so SetCustomRemark can
                // focus it afterwards.
                __builder.AddComponentReferenceCapture(25, __value => this.inputComp = (DALLALIN.RMS.POS.Components.DallalinInput)__value);
                __builder.CloseComponent();
                __builder.AddMarkupContent(26, "\r\n            ");
                __builder.OpenElement(27, "button");
                __builder.AddAttribute(28, "class", "b-reason-input__btn");
                __builder.AddAttribute(29, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, this.OnCustomRemarkOk));
                __builder.AddAttribute(30, "b-hbaq8g9hnt");
                __builder.AddMarkupContent(31, "确定");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else
            {
                __builder.OpenElement(32, "div");
                __builder.AddAttribute(33, "class", "b-reason-input");
                __builder.AddAttribute(34, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, this.SetCustomRemark));
                __builder.AddAttribute(35, "b-hbaq8g9hnt");
                __builder.OpenElement(36, "div");
                // Without confirmed custom text, the box shows the placeholder text and class.
                // Otherwise it shows lastCustomRemark with the value class.
                __builder.AddAttribute(37, "class", string.IsNullOrWhiteSpace(this.lastCustomRemark) ? "b-reason-input__placeholder" : "b-reason-input__value");
                __builder.AddAttribute(38, "b-hbaq8g9hnt");
                __builder.AddContent(39, string.IsNullOrWhiteSpace(this.lastCustomRemark) ? "自定义理由" : this.lastCustomRemark);
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
    }
}
