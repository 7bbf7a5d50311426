/*
 * Staff picker dialog: on initialization it takes a copy of the cached staff list and, when
 * IsContainNull is set, puts a "无" entry first. Typing filters the shown list, clicking a row
 * records it in CurStaff, and Submit closes the dialog with that staff.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Common;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public partial class StaffChooseDialogComp:BaseDialog<BiStaffInfo>
    {
        private List<BiStaffInfo> allStaffList = new List<BiStaffInfo>();
        private List<BiStaffInfo> bindStaffList = new List<BiStaffInfo>();
        private String searchText = String.Empty;
  
        [Parameter] public bool IsContainNull{get; set; }
        /// <summary>
        /// 当前业务员
        /// </summary>
        [Parameter] public BiStaffInfo CurStaff { get; set; }
        protected override async Task OnInitializedAsync()
        {
            allStaffList = ObjectCopyUtil.DeepCloneByEmit<List<BiStaffInfo>>(DataCache.Instance.Staffs);
            if (IsContainNull)
            {
                // The placeholder has an empty StaffSerial, so it is found only by an empty search
                // or by text contained in "无".
                allStaffList.Insert(0,new BiStaffInfo { StaffSerial = "", StaffName = "无" });
            }
            // Both fields start as the same list, so an unfiltered view is simply allStaffList.
            bindStaffList = allStaffList;
            await base.OnInitializedAsync();
        }


        /// <summary>
        /// 搜索
        /// </summary>
        private async Task OnSearch()
        {
            // This is a case-sensitive substring match on name or serial. An empty searchText
            // matches every entry, which restores the full list.
            bindStaffList = allStaffList.FindAll(o => o.StaffName.Contains(searchText) || o.StaffSerial.Contains(searchText));
            await Task.CompletedTask;
        }

        private async Task OnStaffChange(BiStaffInfo staff)
        {
            // Picking a row only records it. The dialog stays open until Submit.
            CurStaff = staff;      
            await Task.CompletedTask;
        }
        public override async Task Submit()
        { 
            // If no row was picked, this returns whatever CurStaff held when the dialog opened.
            await Close(CurStaff);
        }
    }
}
