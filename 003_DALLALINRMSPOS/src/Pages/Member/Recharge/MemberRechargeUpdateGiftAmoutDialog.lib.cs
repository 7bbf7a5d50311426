/*
 * Lets the user edit a gift amount and returns it as a decimal. The amount passed in is shown as
 * text, and that text is selected after the first render. Before a key is sent, focus moves back
 * to the input if no text field has it. Submitting converts the text to a decimal and uses it as
 * the result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Threading.Tasks;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.Member.Recharge
{
    public partial class MemberRechargeUpdateGiftAmoutDialog:BaseDialog<decimal>
    {
        [Parameter]
        public decimal GiveAmount { get; set; }

        [Parameter] public int Type { get; set; } = 1;

        private string giveAmount;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // This runs after base initialisation and gives the input its starting text, so 50.00
            // shows as "50.00".
            giveAmount = GiveAmount.ToString();
        }
        private DallalinInput inputComp;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                // There is a 100 ms wait before selecting the text. inputComp is checked because
                // the component reference may not be assigned yet.
                await Task.Delay(100);
                if (inputComp != null)
                {
                    await inputComp.SelectAllTextAsync();
                }
            }
        }

        private async Task OnBeforSendKey()
        {
            await Invoke(async () =>
            {
                // The page script reports whether a text field has focus. If none does, this input
                // takes focus so it receives the key.
                var isTextFocus = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
                if (!isTextFocus)
                {
                    await inputComp.FocusAsync();
                }
            });
        }

        private async Task Sumbit()
        {
            // The result comes from the edited text through ToDecimal, not from the GiveAmount
            // parameter.
            await Close(giveAmount.ToDecimal());
        }
    }
}
