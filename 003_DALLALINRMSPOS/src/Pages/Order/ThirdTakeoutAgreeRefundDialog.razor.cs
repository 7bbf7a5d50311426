/*
 * Dialog that, on submit, closes itself and returns a result holding one print flag, which starts
 * as true; the caller passes the takeout order in as a parameter.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Models.ViewModels.ThirdTakeout;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Order;

public partial class ThirdTakeoutAgreeRefundDialog : BaseDialog<ThirdTakeoutAgreeRefundDialog.DialogResult>
{
    public class DialogResult
    {
        public bool IsPrintRefundDish { get; set; }
    }

    [Parameter]
    public ThirdTakeoutOrderVModel TakeoutOrder { get; set; }

    /// <summary>
    /// Starts as true, so the result asks for printing unless this changes before Submit.
    /// </summary>
    private bool isPrintRefundDish = true;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }
    
    public override Task Submit()
    {
        return Invoke(async () =>
        {
            // The bool is copied into the result when Submit runs.
            var data = new DialogResult() { IsPrintRefundDish = isPrintRefundDish };
            await Close(data);
        });
    }
}
