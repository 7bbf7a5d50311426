/*
 * Lets staff open a table that has bookings. On start it checks that the table is empty and has
 * booking orders; if not, it shows an error and closes. Otherwise it loads the full booking
 * records by the table's booking ids. The user can open the table from one booking, which needs
 * two permission checks and closes with Action 2. The user can instead choose a normal opening,
 * which closes with Action 1.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using System.Data;
using System.Linq.Expressions;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    public partial class TableBookOrderConfirmDialog : BaseDialog<TableBookOrderConfirmDialogResult>
    {

        /// <summary>
        /// Must be set by the caller, since OnInitializedAsync reads it without a null check.
        /// </summary>
        [Parameter] public TableOrderVModel Table { get; set; } = null!;

        /// <summary>
        /// Filled once during initialization from the order query, and stays empty when
        /// initialization stops early.
        /// </summary>
        List<PosBookingOrderInfo> bookOrders = new();




        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Only an empty table carrying at least one booking may continue. An occupied table,
            // or one without bookings, shows an error and closes the dialog.
            if (!Table.IsEmpty || Table.BookOrders.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage("预订数据错误");
                await Close();
                return;
            }

            await Invoke(async () =>
            {
                // The HashSet drops duplicate ids before they are used in the query filter.
                var ids = Table.BookOrders.Select(t => t.Id).ToHashSet();
                var bookOrders = await new OrderBusiness().QueryAsync<PosBookingOrderInfo>(t => ids.Contains(t.Id));
                this.bookOrders = bookOrders;
            });
        }


        /// <summary>
        /// Both permissions must pass. If either check fails, the method returns without opening
        /// the table or closing the dialog.
        /// </summary>
        private async Task OnBookOpenTable(PosBookingOrderInfo book)
        {
            await Invoke(async () =>
            {
                //【开台】权限校验
                if (!await RightVerifyPower(Role.PosOperateType.OpenTable))
                {
                    return;
                }
                //【开台-预订开台】权限校验
                if (!await RightVerifyPower(Role.PosOperateType.BookOpenTable))
                {
                    return;
                }

                await UIHelper.BookOpenTable(AlertDialog, book.Id);
                // Runs only after BookOpenTable has completed, so the caller sees Action 2 after
                // the booking opening.
                await Close(new TableBookOrderConfirmDialogResult
                {
                    Action = 2
                });
            });
        }

        private async Task NormalOpenTable()
        {
            // Action 1 lets the caller carry on with its own normal table opening.
            await Close(new TableBookOrderConfirmDialogResult
            {
                Action = 1
            });
        }


        private string GetStatusClass(BookingOrderStatus status)
        {
            // Any status not listed maps to an empty class name.
            return status switch
            {
                BookingOrderStatus.NotArrived => "not-arrived",
                BookingOrderStatus.Arrived => "arrived",
                BookingOrderStatus.Overdue => "overdue",
                BookingOrderStatus.Cancel => "cancel",
                _ => ""
            };
        }
    }
}
