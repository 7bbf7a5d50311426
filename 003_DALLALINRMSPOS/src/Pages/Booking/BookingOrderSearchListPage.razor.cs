/*
 * Code-behind for a list of booking orders. It takes a paged list of orders as a parameter and
 * keeps the selected order's id. When an order is selected, it passes that id to OnOrderIdChanged
 * with the edit flag false. On initialization it selects the first order, if there is one, and
 * then checks whether full customer phone numbers may be shown. Helper methods build the
 * spare-table label and pick a card CSS class for each order status.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.POS.Components.Cores;
using SqlSugar;

namespace DALLALIN.RMS.POS.Pages.Booking
{
    public partial class BookingOrderSearchListPage : BasePage
    {
        /// <summary>
        /// 订单ID变更事件
        /// </summary>
        [Parameter]
        public EventCallback<(long, bool)> OnOrderIdChanged { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        private long OrderId { get; set; }

        /// <summary>
        /// 明文显示顾客手机号 当高级权限(明文显示顾客手机号)时显示,否则显示编码明文,如139****1006
        /// </summary>
        private bool IsShowCompletePhone { get; set; }

        /// <summary>
        /// 预订单结果集合
        /// </summary>
        [Parameter]
        public PagedList<BookingOrderLisViewModel> BookingOrders { get; set; } = new();

        protected override async Task OnInitializedAsync()
        {
            // An empty list selects nothing. When Any is true, FirstOrDefault cannot return null,
            // so the null-forgiving operator holds.
            if (BookingOrders.Items.Any())
            {
                await OnOrderDetailClick(BookingOrders.Items.FirstOrDefault()!.Id);
            }

            // This runs after the selection callback, so IsShowCompletePhone is still false while
            // that callback runs.
            IsShowCompletePhone = VerifyPower(PosOperateType.显示完整的顾客信息) == VerifyPowerStatus.Success;

            await base.OnInitializedAsync();
        }

        private async Task OnOrderDetailClick(long orderId)
        {
            // The id is stored before the callback fires, so this component already shows the
            // selection when the caller reacts.
            OrderId = orderId;
            //关闭进入编辑
            await OnOrderIdChanged.InvokeAsync((orderId, false));
        }

        /// <summary>
        /// 构建备用桌信息
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        string GetBackupTableName(BookingOrderLisViewModel order)
        {
            // For example, counts 2, 0 and 1 give "备用桌:空桌×2 冷桌×0 整桌×1".
            return $"备用桌:空桌×{order.SpareEmptyTableCount} 冷桌×{order.SpareColdTableCount} 整桌×{order.SpareWholeTableCount}";
        }

        /// <summary>
        /// 获取预订单卡片样式类
        /// </summary>
        /// <param name="status">预订单状态</param>
        /// <returns></returns>
        string GetStatusClass(DALLALIN.RMS.BusinessLogicCommon.Enums.Booking.BookingOrderStatus status)
        {
            // Any status not listed maps to an empty string, so its card gets no extra class.
            return status switch
            {
                DALLALIN.RMS.BusinessLogicCommon.Enums.Booking.BookingOrderStatus.到店未结束 => "not-arrived",
                DALLALIN.RMS.BusinessLogicCommon.Enums.Booking.BookingOrderStatus.到店已结束 => "arrived",
                DALLALIN.RMS.BusinessLogicCommon.Enums.Booking.BookingOrderStatus.预计超时 => "overdue",
                DALLALIN.RMS.BusinessLogicCommon.Enums.Booking.BookingOrderStatus.取消预订 => "cancel",
                _ => ""
            };
        }
    }
}
