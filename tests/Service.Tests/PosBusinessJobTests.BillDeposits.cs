using Bunit;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Reflection;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// Deposits that belong on a bill: 收订金 on the order page, and a booking's deposit at 到店开台.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>
    /// Each test uses its own table id.
    /// </summary>
    private const long DepositTable = 990000000000520, BookedTable = 990000000000521, LeftDepositTable = 990000000004001;

    /// <summary>Runs <paramref name="pay"/> against the cloud stand-in, which takes a cash payment at once.</summary>
    private static async Task PaidAsync(Func<Task> pay)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ShopConfig.AppConfigFilePath)!);
        await File.WriteAllTextAsync(ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\",\"MqttHost\":\"127.0.0.1\"}");
        await pay();
    }

    /// <summary>
    /// Sums balance_amount over the bill's deposits with status_code 1. IFNULL turns an empty set
    /// into 0, which the polling loop treats as not recorded yet.
    /// </summary>
    private static async Task<decimal> BillDepositAsync(long consumptionId) => Convert.ToDecimal(await ScalarAsync(
        "SELECT IFNULL(SUM(`balance_amount`), 0) FROM `pos_consumption_deposit` WHERE `consumption_id` = @id AND `status_code` = 1", ("@id", consumptionId)));

    [Fact]
    public async Task DepositTakenOnTheOrderPage_IsOnTheBill()
    {
        LocalData.SetCurrentUser(new AccountService().AccountLogin(StaffSerial, StaffPassword, false));
        var bill = await OpenTableWithDishAsync(DepositTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        var (context, root, _) = await ShowOrderPageAsync(bill, false);
        await using var __ = context;

        // 更多 → 订金 (its click returns when the deposit dialog closes)
        await root.InvokeAsync(() => root.Find(".func-more").ClickAsync(new MouseEventArgs()));
        // The click is discarded rather than awaited, because awaiting would block until the
        // dialog closes, and the test still has to fill that dialog.
        _ = root.InvokeAsync(() => root.FindAll(".shortcut__item").First(t => t.TextContent.Trim() == "订金").ClickAsync(new MouseEventArgs()));
        root.WaitForAssertion(() => Assert.NotNull(root.Find("input[placeholder=请输入手机号]")), TimeSpan.FromSeconds(30));
        root.Find("input[placeholder=请输入手机号]").Input("13800001234");
        root.Find("[data-flag=DepositIndexDialog] input[placeholder=请输入金额]").Input("30");
        // Selecting the payment method is not awaited either, for the same reason.
        _ = root.InvokeAsync(() => root.FindAll(".method-options__item").First(t => t.TextContent.Contains("Test cash")).ClickAsync(new MouseEventArgs()));
        // 收款 is clicked inside PaidAsync, so the config file exists when the payment goes out.
        await PaidAsync(() => ClickAsync(root, "收款"));

        // Polls up to 60 × 500 ms, thirty seconds, until the bill's deposit sum is no longer 0.
        for (var i = 0; i < 60 && await BillDepositAsync(bill.OrderLogic.Consumption.Id) == 0; i++) await Task.Delay(500);
        Assert.Equal(30m, await BillDepositAsync(bill.OrderLogic.Consumption.Id));
    }

    [Fact]
    public async Task BookingDepositPaidAfterSaving_IsOnTheTableAtArrival()
    {
        // Inserts a fresh table, TP521, that the booking names through BookingTableConfig.
        await ExecuteAsync("INSERT INTO `bi_dining_table` (`dining_table_id`, `floor_id`, `table_serial`, `table_name`, `table_people_num`, `sort_index`, `table_status`, `status_code`) " +
                           "VALUES (@id, @floor, 'TP521', 'TP521', 4, 9100, 1, 1)", ("@id", BookedTable), ("@floor", FloorId));
        _tables.Add(BookedTable);
        // 预订并收取定金: the booking is saved, then its deposit taken in cash
        var booking = await new BookingService().BookingOrderSaveAsync(new BookingOrderDetailViewModel
        {
            CustomerName = "Test guest", CustomerPhone = "13800001234", BookingTime = DateTime.Now.AddHours(1), DinerCount = 2, IsAppointTable = 1, BookingTableCount = 1,
            BookingTableConfig = $"[{{\"TableId\":{BookedTable},\"TableName\":\"TP521\"}}]"
        });
        // The finally block deletes the saved booking row whatever fails after this point.
        try
        {
            // The 100 cash deposit is tied to the booking by BookingOrderId after the booking is
            // already saved.
            await PaidAsync(() => new DepositService().DepositOrderPayAsync(new DepositOrderCreateModel
            {
                Type = DepositType.Booking, BookingOrderId = booking.Id, CustomerName = "Test guest", CustomerPhone = "13800001234",
                OperationAmount = 100m, PaymentPatternId = CashPatternId, PaymentPatternName = "Test cash", PaymentPatternType = (int)PaymentPatternType.Cash
            }));

            long orderId = 0;
            var (context, _, opened) = await ShowAsync(async alert => orderId = await UIHelper.BookOpenTable(alert, booking.Id));
            await using var __ = context;
            // Waits up to 30 seconds for the table to open before orderId is read.
            await opened.WaitAsync(TimeSpan.FromSeconds(30));
            // Looks up the new order's consumption id so the bill deposit can be summed for it.
            var consumptionId = Convert.ToInt64(await ScalarAsync("SELECT `consumption_id` FROM `pos_order` WHERE `id` = @id", ("@id", orderId)));
            Track(consumptionId);

            // The whole 100 booking deposit has moved onto the opened table's bill.
            Assert.Equal(100m, await BillDepositAsync(consumptionId));
        }
        finally
        {
            await ExecuteAsync("DELETE FROM `pos_booking_order` WHERE `id` = @id", ("@id", booking.Id));
        }
    }

    [Fact]
    public async Task DepositLeftAtCheckout_UnderTheRefundPolicy_IsRefundedWithItsBalance()
    {
        LocalData.SetCurrentUser(new AccountService().AccountLogin(StaffSerial, StaffPassword, false));
        var (bill, deposit) = await DepositPayingBillAsync(LeftDepositTable, 0);
        var (context, root, _) = await ShowOrderPageAsync(bill, true);
        await using var __ = context;
        var policy = DataCache.Instance.OnlineConfig.DepositHandlingPolicyForRemainingBalance;
        // The old policy is restored in finally, because DataCache.Instance is a shared singleton.
        DataCache.Instance.OnlineConfig.DepositHandlingPolicyForRemainingBalance = 2; // what is left goes back to the guest
        try
        {
            var interactive = root.FindComponent<OrderDishDialogComp>().Instance.ParentContainer;
            var refund = typeof(OrderDishInteractive).GetMethod("OnDepositRefundAndTransferForROrPOrS", BindingFlags.Instance | BindingFlags.NonPublic)!;
            Task<List<DepositRefundResponseModel>> refunded = null;
            // The refund runs on the renderer's dispatcher. Its task is kept rather than awaited
            // because it completes only after the dialog below is confirmed.
            await root.InvokeAsync(() => { refunded = (Task<List<DepositRefundResponseModel>>)refund.Invoke(interactive, null); });
            root.WaitForAssertion(() => Assert.NotNull(root.Find("[data-flag=DepositRefundOrTransferDialog] .m-modal__btn--primary")), TimeSpan.FromSeconds(30));
            await PaidAsync(() => root.InvokeAsync(() => root.Find("[data-flag=DepositRefundOrTransferDialog] .m-modal__btn--primary").ClickAsync(new MouseEventArgs())));

            // the 47.50 the bill left of the deposit
            var result = Assert.Single(await refunded.WaitAsync(TimeSpan.FromSeconds(30)));
            // The one refund carries SUCCESS, the 47.5 balance and the deposit's own business
            // number.
            Assert.Equal((PayStatus.SUCCESS, 47.5m, deposit.BusinessNumber), (result.PayStatus, result.RefundAmount, result.BusinessNumber));
        }
        finally
        {
            DataCache.Instance.OnlineConfig.DepositHandlingPolicyForRemainingBalance = policy;
        }
    }
}
