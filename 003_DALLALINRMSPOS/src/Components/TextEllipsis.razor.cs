/*
 * Renders text clamped to Lines lines and asks a JS module to detect overflow. When overflow is
 * detected, a question-mark icon with a Popover showing FullText is added. The JS side is given
 * the element, the line count, the Interop object and the name "UpdateValue" so it can call back.
 * The first "overflow" report is treated as provisional: it renders the icon and then, after that
 * render, requests one "reflow". The measurement can then be repeated with the icon in place
 * before later reports are applied as they arrive.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Win32;
using DALLALIN.RMS.POS.Components.Cores;
using BootstrapBlazor;
using BootstrapBlazor.Components;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Components
{
    [ModuleAutoLoader(JSObjectReference = true)]
    public class TextEllipsis : BaseModuleComp
    {
        private ElementReference TextElement;


        /// <summary>
        /// 显示行数  
        /// </summary>
        [Parameter]
        public int Lines { get; set; } = 1;

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string FullText { get; set; }

        private bool IsOverflow
        {
            get; set;
        }

        /// <summary>
        /// _needsConfirm marks that a reflow is due after the next render. _confirmed records that
        /// the one-time confirmation has already run.
        /// </summary>
        private bool _needsConfirm;
        private bool _confirmed;

        public async override ValueTask DisposeAsync()
        {
            // The JS "dispose" call for the element is made before the base class releases its
            // resources.
            await base.Invoke(async () => {
                await this.InvokeVoidAsync("dispose", TextElement);
            });
            await base.DisposeAsync();
        }
        protected  override Task OnInitializedAsync()
        {
            return base.OnInitializedAsync();
        }

        protected override Task InvokeInitAsync()
        {
            return this.InvokeVoidAsync("init", TextElement, this.Lines,this.Interop,"UpdateValue");
        }

        /// <summary>
        /// This public entry point lets an owner re-run the JS init, for example after the content
        /// changes.
        /// </summary>
        public async Task JsInitAsync()
        {
           await this.InvokeInitAsync();
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // The flag is cleared before awaiting, so a render that happens during the JS call
            // does not request a second reflow.
            if (_needsConfirm)
            {
                _needsConfirm = false;
                _confirmed = true;

                await InvokeVoidAsync("reflow", TextElement, Lines, Interop, "UpdateValue");
            }
        }

        public async Task Reflow()
        {
             await this.InvokeVoidAsync("reflow", TextElement, this.Lines,this.Interop, "UpdateValue");
        }

        [JSInvokable]
        public async Task UpdateValue(bool value)
        {
            // Trace: JS reports true, so the icon renders, then the reflow runs, then JS reports
            // again. If that report is false, the else branch hides the icon. After _confirmed is
            // set, every report goes straight to IsOverflow.
            if (value && !_confirmed)
            {
                IsOverflow = true;
                _needsConfirm = true;
                StateHasChanged();
            }
            else
            {
                IsOverflow = value;
                StateHasChanged();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // Lines=2 yields the class "text-ellipsis-2". The clamping itself depends on
            // stylesheet rules for that class name.
            builder.AddAttribute(1, "class", "text-container  " + $"text-ellipsis-{this.Lines}");
            // TextElement is filled in only when this render is applied. JS calls that pass it
            // rely on the element having already been rendered.
            builder.AddElementReferenceCapture(3, element => TextElement = element);
            // 文本溢出时显示提示图标
            if (IsOverflow)
            {
                builder.OpenElement(4, "span");
                builder.AddAttribute(5, "class", "text-container__icon-wrapper");
                builder.OpenComponent<Popover>(7);
                builder.AddAttribute(8, "Title", "备注");
                builder.AddAttribute(9, "CustomClass", "m-bs-popover m-bs-popover--custom");
                builder.AddAttribute(10, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.AddMarkupContent(11, "<i class=\"iconfont icon-question\"></i>");
                }));
                builder.AddAttribute(12, "Template", (RenderFragment)(textBuilder =>
                {
                    textBuilder.OpenElement(13, "span");
                    textBuilder.AddAttribute(14, "class", "popover-text");
                    textBuilder.AddContent(16, this.FullText);
                    textBuilder.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "text-container__text-wrapper");
            builder.AddContent(20, this.ChildContent);
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
