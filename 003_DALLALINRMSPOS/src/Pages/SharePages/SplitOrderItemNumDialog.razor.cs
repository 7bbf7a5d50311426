/*
 * Asks for a whole number below CurrentNumber and returns it through Close. After the first render
 * the input gets focus, and whenever the on-screen number pad sends a key, a JavaScript call
 * checks whether the text box still has focus and restores it if not.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    public partial class SplitOrderItemNumDialog: BaseDialog<int>
    {
        private DallalinInput inputComp;
        private string number;

        /// <summary>
        /// 当前数量
        /// </summary>
        [Parameter]
        public int CurrentNumber { get; set; } = 0;


        /// <summary>
        /// inputComp is bound only after rendering, hence the null check; the 100 ms pause gives
        /// the new input a moment before it is focused.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                await Task.Delay(100);
                if (inputComp != null)
                {
                    await inputComp.FocusAsync();
                }
            }
        }

        private async Task OnBeforSendKey()
        {
            //数字键盘触发时，如果文本框丢失焦点，则将焦点还给文本框
            await Invoke(async () =>
            {
                // Focus is checked in JavaScript because the C# side cannot see which element
                // currently has focus.
                var isFoucs = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
                if (!isFoucs)
                {
                    await inputComp.FocusAsync();
                }
            });
        }

        public async override Task Submit()
        {
            // Accepted range is 1 to CurrentNumber - 1: with CurrentNumber 5, "3" closes with 3,
            // while "5", "0" or text that yields the 0 fallback shows an error and keeps the
            // dialog open.
            int inputNumber = number.ToInt(0);
            if (inputNumber <= 0)
            {
                await AlertDialog.ShowErrorMessage("请输入数量");
                return;
            }
            if(inputNumber >= CurrentNumber)
            {
                await AlertDialog.ShowErrorMessage($"最大数量不能超过{CurrentNumber}");
                return;
            }
            await Close(inputNumber);
        }
    }
}
