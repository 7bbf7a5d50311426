/*
 * A staff picker dialog that lets the user choose at most one staff member and returns that choice
 * when submitted. It starts with the staff whose StaffId equals DefaultSelectId already chosen, if
 * there is one. A search narrows the visible list without changing the choice. Clicking a staff
 * member either selects them or toggles them off. Submit closes the dialog with the current
 * choice, which may be null.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components.Cores;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    public partial class ChangeItemCommissionStaffDialog : BaseDialog<ChangeItemCommissionStaffDialogResult>
    {
        /// <summary>
        /// The rows currently shown. After a search it is a filtered copy; otherwise it is the
        /// Staffs list itself.
        /// </summary>
        private List<BiStaffInfo> displayStaffs = new List<BiStaffInfo>();
        private BiStaffInfo selectWaiter;
        private string searchKey = string.Empty;
        [Parameter] public List<BiStaffInfo> Staffs { get; set; }
        [Parameter] public long DefaultSelectId { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // If Staffs is null or no StaffId matches DefaultSelectId, the dialog starts with
            // nothing selected.
            selectWaiter = Staffs?.FirstOrDefault(t => t.StaffId == DefaultSelectId);
            displayStaffs = Staffs;
        }

        private Task SelectCommissionSaff(BiStaffInfo staff)
        {
            // Clicking the staff member who is already selected clears the selection. That is how
            // the dialog can return a null SelectWaiter.
            if (selectWaiter?.StaffId == staff.StaffId)
            {
                selectWaiter = null;
            }
            else
            {
                selectWaiter = staff;
            }
            return Task.CompletedTask;
        }

        private async Task DoSearch()
        {
            // Trimming first means a key of only spaces counts as empty and restores the full
            // list.
            var key = searchKey.Trim();
            if (key.IsNullOrWhiteSpace())
            {
                displayStaffs = Staffs;
            }
            else
            {
                // A staff member matches if the key appears, ignoring case, in the serial, the
                // name, or the string CommonUtil.ToFirstChineseSpell returns for the name.
                // Filtering only changes what is shown, so selectWaiter survives even when it is
                // filtered out.
                displayStaffs = Staffs.Where(t =>
                t.StaffSerial.Contains(key, System.StringComparison.OrdinalIgnoreCase)
                || t.StaffName.Contains(key, System.StringComparison.OrdinalIgnoreCase)
                || CommonUtil.ToFirstChineseSpell(t.StaffName).Contains(key, System.StringComparison.OrdinalIgnoreCase)).ToList();
            }
            await Task.CompletedTask;
        }

        public override Task Submit()
        {
            return Invoke(async () => await Close(new ChangeItemCommissionStaffDialogResult { SelectWaiter = selectWaiter }));

        }

    }

    public class ChangeItemCommissionStaffDialogResult
    {
        public BiStaffInfo SelectWaiter { get; set; }

    }
}
