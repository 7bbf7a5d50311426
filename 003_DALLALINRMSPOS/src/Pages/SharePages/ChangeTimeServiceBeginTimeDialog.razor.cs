/*
 * A dialog that edits the begin time of a time-based service. On submit it checks that
 * CurrentDateTime is no earlier than MinDateTime and no later than the upper bound. If a check
 * fails, it shows an error and stays open. If both pass, it closes and returns the chosen time.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    public partial class ChangeTimeServiceBeginTimeDialog : BaseDialog<DateTime>
    {
        private DateTime maxDateTime = DateTime.MaxValue;
        [Parameter] public DateTime MinDateTime { get; set; }
        [Parameter] public DateTime CurrentDateTime { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        public override Task Submit()
        {
            return Invoke(async () =>
            {
                // A failed check shows the error and returns early, so the dialog stays open for
                // correction.
                if(CurrentDateTime < MinDateTime)
                {
                    await AlertDialog.ShowErrorMessage("时间不能小于" + MinDateTime.ToDateTimeString());
                    return;
                }

                // While maxDateTime is still DateTime.MaxValue, the upper bound is the current
                // local time. For example, a begin time one minute from now is rejected.
                var max = maxDateTime == DateTime.MaxValue ? DateTime.Now : maxDateTime;
                if (CurrentDateTime > max)
                {
                    await AlertDialog.ShowErrorMessage("时间不能大于" + max.ToDateTimeString());
                    return;
                }

                await Close(CurrentDateTime);
            });
        }
    }
}
