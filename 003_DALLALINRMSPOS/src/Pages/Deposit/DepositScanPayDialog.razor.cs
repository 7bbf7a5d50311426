/*
 * Shows the deposit amount to collect and waits for the customer's payment code, which comes
 * either from scan input or from a separate manual-entry dialog. A scanned value passes a length
 * check, is stored in ParamModel.BarCode and goes to Submit. Submit validates the code again and
 * opens DepositPayInProgressDialog with the same ParamModel. Whichever child dialog runs, its
 * DepositOrderResponseModel becomes this dialog's result through Close.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Deposit;

namespace DALLALIN.RMS.POS.Pages.Deposit
{
    public class DepositScanPayDialog : BaseDialog<DepositOrderResponseModel>
    {
        /// <summary>
        /// 样式隔离标识
        /// </summary>
        private const string CssScope = "b-06gmvk2xmo";

        #region Paramters

        /// <summary>
        /// 订金支付参数
        /// </summary>
        [Parameter]
        public DepositOrderCreateModel ParamModel { get; set; } = default!;
        #endregion

        #region Propertys
        /// <summary>
        /// 处理扫码枪输入
        /// </summary>
        protected override bool HandleScanReceive => true;

        /// <summary>
        /// 不注册回车快捷键
        /// </summary>
        protected override bool RegisterEnterShortcutKey => false;

        #endregion

        #region Methods

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 接收扫描枪输入值
        /// </summary>
        /// <param name="scanValue">输入值</param>
        /// <param name="isFromRegisterDevice">是否来自注册设备。true：扫码枪扫入；false: 键盘输入</param>
        /// <returns></returns>
        protected override async Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
        {
            // isFromRegisterDevice is not used, so keyboard input and scanner input follow the
            // same path. InvokeAsync runs the handling on the component's dispatcher, where the
            // dialog and render calls are made.
            await InvokeAsync(async () =>
            {
                await OnScanInput(scanValue);
            });
        }

        private async Task OnScanInput(string value)
        {
            // There are three length bands. A blank value or one under 10 characters is ignored
            // silently, 10 to 15 characters shows an error, and 16 or more is accepted. A
            // 12-character value alerts; an 18-character value submits.
            if (value.IsNullOrWhiteSpace() || value.Length < 10) return;

            if (value.Length < 16)
            {
                await AlertDialog.ShowErrorMessage("无法识别的付款码");
                return;
            }
            
            // Submit and the in-progress dialog both read the code from ParamModel.BarCode.
            ParamModel.BarCode = value;
            await Submit();
        }

        /// <summary>
        /// 切换为付款码输入框
        /// </summary>
        /// <returns></returns>
        private async Task ChangeToInput()
        {
            // The manual-entry dialog gets the amount as PayAmount along with ParamModel. Whatever
            // it returns closes this dialog, so scanning does not resume afterwards.
            DialogCompOption dialogCompOption = new()
            {
                Title = "扫码支付",
                Size = Size.Large,
                ComponentParamters = new()
                {
                    { nameof(DepositScanPayInputDialog.PayAmount), ParamModel.OperationAmount },
                    { nameof(DepositScanPayInputDialog.ParamModel), ParamModel },
                }
            };
            var result = await AlertDialog.ShowDialog<DepositScanPayInputDialog, DepositOrderResponseModel>(dialogCompOption);
            await Close(result);
        }

        public async override Task Submit()
        {
            await Invoke(async () =>
            {
                if (string.IsNullOrWhiteSpace(ParamModel.BarCode))
                {
                    await AlertDialog.ShowErrorMessage("请输入付款码！");
                    return;
                }
                // Submit requires the trimmed code to have at least 15 characters, one fewer than
                // the scan path, so a 15-character code set by other means still passes here.
                if (ParamModel.BarCode.Trim().Length < 15)
                {
                    await AlertDialog.ShowErrorMessage("付款码错误！");
                    return;
                }

                // The title is left empty. The in-progress dialog receives ParamModel with its
                // BarCode, and its result is passed straight to Close.
                DialogCompOption dialogCompOption = new()
                {
                    Title = "",
                    Size = Size.Large,
                    ComponentParamters = new()
                    {
                        { nameof(DepositPayInProgressDialog.ParamModel), ParamModel },
                    }
                };
                var result = await AlertDialog.ShowDialog<DepositPayInProgressDialog, DepositOrderResponseModel>(dialogCompOption);
                await Close(result);
            });
        }

        /// <summary>
        /// 界面
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The amount is rendered without a format string. The close icon calls the
            // parameterless Close, and the entry button opens ChangeToInput.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal b-scan-pay-modal");
            builder.AddAttribute(2, "data-flag", nameof(DepositScanPayDialog));
            builder.AddAttribute(3, CssScope);

            //标题
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, CssScope);
            builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {CssScope}>扫码支付</div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)Close));
            builder.AddAttribute(11, CssScope);
            builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
            builder.CloseElement();
            builder.CloseElement();

            //内容
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-modal__body");
            builder.AddAttribute(15, CssScope);
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "b-scan-pay");
            builder.AddAttribute(18, CssScope);
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "b-scan-pay__amount");
            builder.AddAttribute(21, CssScope);
            builder.AddContent(22, ParamModel.OperationAmount);
            builder.CloseElement();
            builder.AddMarkupContent(23, $"<div class=\"b-scan-pay__title\" {CssScope}>请顾客出示付款码，对准扫码口</div>");
            builder.AddMarkupContent(24, $"<img class=\"b-scan-pay__image\" src=\"/images/pay/scan_pay.png\" {CssScope}>");
            builder.AddMarkupContent(25, $"<div class=\"b-scan-pay__support\" {CssScope}>当前支持微信/支付宝/云闪付</div>");
            builder.OpenElement(26, "button");
            builder.AddAttribute(27, "class", "m-btn m-btn--default m-btn--xl b-scan-pay__enter-btn");
            builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)ChangeToInput));
            builder.AddAttribute(29, CssScope);
            builder.AddMarkupContent(30, "输入顾客付款码");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
        #endregion
    }
}
