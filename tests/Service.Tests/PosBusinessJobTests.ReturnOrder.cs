/*
 * Covers two kinds of return on a checked-out bill: 退单 of the whole bill, and 退菜 of dishes through
 * ReturnOrderItemForSettledDialog. Each test builds and settles its own table bill with the
 * fixture's helpers. It then either calls the service directly or drives the rendered dialog, and
 * checks the result in the order centre markup, on the member card through MemberApi, or in
 * `pos_order_dish` rows read straight from the database. The return-limit test swaps
 * PosContext.User and inserts a `pos_staff_authorizer_amount_map` row. Its finally block restores
 * the user and deletes the row, so later tests see neither.
 */
using Bunit;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.SharePages;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>The order centre's 退单 of a checked-out bill: its label in 其他信息, a pay from the member's balance going back to the card, and 退菜 of twelve of its dishes.</summary>
public partial class PosBusinessJobTests
{
    /// <summary>
    /// LimitedCashierId and ReturnLimitId are used only by the return-limit test: one is the staff
    /// the signed-in user is swapped to, the other is the id of the amount row it inserts and then
    /// deletes.
    /// </summary>
    private const long ReturnLabelTable = 990000000000402, ReturnMemberPayTable = 990000000000403, ReturnDishesTable = 990000000003606,
        LimitReturnTable = 990000000004002, LimitedCashierId = 990000000004003, ReturnLimitId = 990000000004004;

    /// <summary>
    /// Returns the whole bill by its consumption id, always with the same reason and with the
    /// fixture's staff as operator.
    /// </summary>
    private static Task ReturnOrderAsync(long consumptionId) =>
        ConsumptionService.ReturnOrder(new ReturnOrderParamVModel { ConsumptionId = consumptionId, ReasonName = "Test return", OperatorId = StaffId, OperatorName = "Service test" });

    [Fact]
    public async Task ReturnedBill_ReadsReturnOrderInItsOtherInfo()
    {
        var bill = await CheckedOutTableBillAsync(ReturnLabelTable);
        await ReturnOrderAsync(bill.OrderLogic.Consumption.Id);

        var (context, root) = await ShowOrderCentreAsync(bill.OrderLogic.Consumption.SerialNumber);
        await using var _ = context;

        // The label is read from the rendered order centre, so the wait allows up to 30 seconds
        // for it to load.
        root.WaitForAssertion(() => Assert.Equal("退单", root.Find(".other-info__label").TextContent.Trim()), TimeSpan.FromSeconds(30));
    }

    [Fact]
    public async Task ReturnedBill_PaidFromTheMembersBalance_CreditsTheCard()
    {
        // The card is read before anything is paid; its TotalMoney is the baseline for the final
        // assertion.
        var card = await MemberAsync();
        var bill = await OpenTableWithDishAsync(ReturnMemberPayTable);
        await bill.StandartSaveOrder(SaveParam(), null);
        // The card is attached to the bill before MemberPay, which takes the amount from it.
        await bill.MemberLogin(card);
        // 12.5 is the one dish's full price, so the balance covers the whole bill and checkout can
        // follow.
        await bill.MemberPay(new MemberCardPayParamVModel { Amount = 12.5m, OperatorId = StaffId, OperatorName = "Service test" },
            new BiPaymentPatternInfo { PaymentPatternId = StoredPatternId, PaymentPatternType = 2, PaymentPatternName = "会员储值" });
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });

        await ReturnOrderAsync(bill.OrderLogic.Consumption.Id);

        // Worked through: 12.50 leaves the balance at the pay and comes back at the return, so
        // TotalMoney must equal the snapshot taken before the pay.
        Assert.Equal(card.TotalMoney, (await new MemberApi().GetMemberCardById(MemberCardId)).TotalMoney);
    }

    [Fact]
    public async Task TwelveDishesReturnedFromACheckedOutBill_AreReturned()
    {
        // twelve lines, whose ids (about 9e17 each) add up past a long
        var bill = await OpenTableWithDishAsync(ReturnDishesTable, Enumerable.Range(0, 12).SelectMany(_ => Dish(1)).ToList());
        await bill.StandartSaveOrder(SaveParam(), null);
        // Paying exactly TotalObligationAmount settles the bill, which is the state the
        // settled-bill dialog is given.
        await bill.CashPay(new CashPayParamVModel { Amount = bill.OrderLogic.TotalObligationAmount, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });

        // the order centre's 退菜: 1 of each line, refunded to the cash pay
        var (context, root, closed) = await ShowAsync(alert => alert.ShowDialog<ReturnOrderItemForSettledDialog, DialogResult>(new DialogCompOption
        {
            ComponentParamters = new Dictionary<string, object> { [nameof(ReturnOrderItemForSettledDialog.OrderLogic)] = bill.OrderLogic }
        }), _ => { });
        await using var __ = context;
        // The steppers are queried again on each pass, so each typed value goes into the current
        // render's input.
        for (var index = 0; index < 12; index++)
        {
            await root.InvokeAsync(() => Type(root.FindAll("[data-flag=ReturnOrderItemForSettledDialog] .stepper input")[index], "1"));
        }
        await root.InvokeAsync(() => root.Find("[data-flag=ReturnOrderItemForSettledDialog] .m-modal__btn--primary").ClickAsync(new MouseEventArgs()));
        // The closed task completes when the dialog closes after its confirm button is pressed.
        await closed.WaitAsync(TimeSpan.FromSeconds(30));

        // One returned row per line is expected, so twelve rows with `is_return` = 1.
        Assert.Equal(12L, Convert.ToInt64(await ScalarAsync("SELECT COUNT(*) FROM `pos_order_dish` WHERE `consumption_id` = @id AND `is_return` = 1", ("@id", bill.OrderLogic.Consumption.Id))));
    }

    [Fact]
    public async Task DishReturnedFromACheckedOutBill_CountsAgainstTheReturnLimitAtItsPrice()
    {
        // a bowl of 12.50 sold at 10.00 in its sale period (no promo, as 部分退菜 asks), paid in cash
        var onSale = new DishPriceModel { Dish = Noodles.Dish, Specs = Noodles.Specs, SpecSaleInfos = [new() { Spec = Noodles.Specs[0], SalePrice = 10m }] };
        var bill = await OpenTableWithDishAsync(LimitReturnTable, [BusinessLogicBiz.OrderOneDish(onSale, null, 1)]);
        await bill.StandartSaveOrder(SaveParam(), null);
        await bill.CashPay(new CashPayParamVModel { Amount = bill.OrderLogic.TotalObligationAmount, OperatorId = StaffId, OperatorName = "Service test" }, await CashAsync());
        await bill.StandartCheckOut(new CheckoutParamVModel { OperatorId = StaffId, OperatorName = "Service test" });
        // This confirms that no promotion applies to the bill, so the only thing separating 10.00
        // from 12.50 is the sale price.
        Assert.Empty(bill.OrderLogic.ConsumptionPromos);
        // a cashier with the 退菜 right and 11.00 of returns today (permission type 3)
        await ExecuteAsync("INSERT INTO `pos_staff_authorizer_amount_map` (`id`, `staff_id`, `date`, `amount`, `premission_type`, `status_code`) VALUES (@id, @staff, @date, 11, 3, 1)",
            ("@id", ReturnLimitId), ("@staff", LimitedCashierId), ("@date", int.Parse(DateTime.Today.ToString("yyyyMMdd"))));
        var user = PosContext.User;
        // The swapped-in user has only the ReturnOrderItem operation, and its staff id matches the
        // inserted amount row. The row's date is today as an eight-digit year-month-day integer.
        PosContext.User = new LoginInfo { StaffId = LimitedCashierId, DisplayName = "Test cashier", Operations = { (int)PosOperateType.ReturnOrderItem } };
        try
        {
            var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<ReturnOrderItemForSettledDialog, DialogResult>(new DialogCompOption
            {
                ComponentParamters = new Dictionary<string, object> { [nameof(ReturnOrderItemForSettledDialog.OrderLogic)] = bill.OrderLogic }
            }), _ => { });
            await using var __ = context;
            await root.InvokeAsync(() => Type(root.Find("[data-flag=ReturnOrderItemForSettledDialog] .stepper input"), "1"));
            // The click is not awaited because the return stays pending behind the authorization
            // dialog, which this test never answers.
            _ = root.InvokeAsync(() => root.Find("[data-flag=ReturnOrderItemForSettledDialog] .m-modal__btn--primary").ClickAsync(new MouseEventArgs()));

            // the bowl counts at its 12.50, past the cashier's 11.00: someone has to authorize it
            root.WaitForAssertion(() => Assert.NotNull(root.Find("[data-flag=ConfirmAuthDialog]")), TimeSpan.FromSeconds(30));
            // While authorization is pending, no dish of the bill may be marked returned.
            Assert.Equal(0L, Convert.ToInt64(await ScalarAsync("SELECT COUNT(*) FROM `pos_order_dish` WHERE `consumption_id` = @id AND `is_return` = 1", ("@id", bill.OrderLogic.Consumption.Id))));
        }
        finally
        {
            // Restoring the user and deleting the row happen even when an assertion fails.
            PosContext.User = user;
            await ExecuteAsync("DELETE FROM `pos_staff_authorizer_amount_map` WHERE `id` = @id", ("@id", ReturnLimitId));
        }
    }
}
