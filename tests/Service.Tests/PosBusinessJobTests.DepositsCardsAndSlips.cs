/*
 * Runs POS flows against the cloud API chosen by UseCloudAsync or MemberAsync and checks the
 * cloud's records afterwards. The flows are a booking deposit refunded, a refund refused at
 * checkout, a refund slip printed, physical cards shown and sold, a balance change seen on a
 * physical card, and wine saved and taken out. UI cases render components through ShowAsync and
 * drive them with bUnit typing and clicks on the renderer's dispatcher. They then poll MemberApi,
 * BookingApi or WineApi instead of awaiting the click. Tests that change shared state undo it in
 * finally: deleted rows, a removed listener, a reversed balance change.
 */
using Bunit;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services.MemberCard;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Business.Services.Wine;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Deposit;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.Wine;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Deposit;
using DALLALIN.RMS.POS.Pages.Member.PhysicalCardPage;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// Against the cloud stand-in: a booking's deposit refunded, a slip printed on the downloaded front-desk plan, a physical card for
/// sale (PC0018) on its page, one (PC0019) sold to 李四, one (PC0001) sold by bank card, and the wine records' operator.
/// </summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task BookingDepositRefunded_LeavesTheBookingWithoutADeposit()
    {
        await UseCloudAsync();
        // The booking is created first because its Id is what ties the deposit below to it.
        var booking = await new BookingService().BookingOrderSaveAsync(new BookingOrderDetailViewModel
        {
            CustomerName = "Refund guest", CustomerPhone = "13900000381", BookingTime = DateTime.Now.AddHours(1), DinerCount = 2
        });
        try
        {
            // BusinessId from this response is the key that the refund below is made against.
            var deposit = await new DepositService().DepositOrderPayAsync(new DepositOrderCreateModel
            {
                Type = DepositType.Booking, BookingOrderId = booking.Id, CustomerName = "Refund guest", CustomerPhone = "13900000381",
                OperationAmount = 100m, PaymentPatternId = CashPatternId, PaymentPatternName = "Test cash", PaymentPatternType = (int)PaymentPatternType.Cash
            });

            // 退订金: the whole 100 back
            await new DepositService().DepositOrderRefundAsync(new DepositOrderRefundParamModel
            {
                BusinessId = deposit.BusinessId, RefundAmount = 100m, OperationAmount = 100m, TradeNo = Guid.NewGuid().ToString("N"), Remark = "退订金"
            });
            var detail = await new BookingApi().GetBookingOrderDetailAsync(booking.Id);

            // Refunding 100 of a 100 deposit should leave 100 − 100 = 0 for both the booking's
            // deposit amount and its remaining amount.
            Assert.Equal((0m, 0m), (detail.DepositAmount, detail.DepositRemainAmount));
        }
        finally
        {
            // Only the booking row is deleted, and this runs even when an assertion fails.
            await ExecuteAsync("DELETE FROM `pos_booking_order` WHERE `id` = @id", ("@id", booking.Id));
        }
    }

    [Fact]
    public async Task DepositRefundAtCheckout_TheCloudRefuses_ShowsItsReason()
    {
        await UseCloudAsync();
        var errors = new List<object>();
        // The listener is attached before the dialog opens, so the cloud's refusal, sent as a
        // ShowErrorMessage event, lands in errors.
        Action<object, MsgEventArgs> listen = (_, e) => errors.Add(e.Data); // Main shows these
        MsgEvent.Receive("ShowErrorMessage", listen);
        try
        {
            // 退订金 at checkout of a deposit the cloud does not hold
            var (context, root, closed) = await ShowAsync(alert => alert.ShowDialog<DepositRefundAndTransferDialog, List<DepositRefundResponseModel>>(new DialogCompOption
            {
                ComponentParamters = new() { ["ParamModel"] = new DepositOrderRefundAndTransferParamModel { RemainAmount = 10m, Items = [new() { BusinessId = 990000000003801, RefundAmount = 10m, OperationAmount = 10m }] } }
            }));
            await using var __ = context;

            await ClickAsync(root, "退款并结账");
            // closed completes when the dialog shuts; the 30-second limit fails the test if it
            // never does.
            await closed.WaitAsync(TimeSpan.FromSeconds(30));
            // Contains on a list of objects uses equality, so one message must be exactly this
            // text, not merely include it.
            Assert.Contains("订金单不存在", errors);
        }
        finally
        {
            // The listener is removed so that later tests' messages are not added to this list.
            MsgEvent.RemoveListener("ShowErrorMessage", listen);
        }
    }

    [Fact]
    public async Task DepositRefundSlip_PrintsOnTheDownloadedFrontDeskPlan()
    {
        await UseCloudAsync();
        // the login's download of 打印与出品: the stand-in's printer 1001 on its plans 后厨出品 and 前台单据
        await new SyncDataService().SyncAllData(new SyncDataTypePackage(6, "打印与出品", "bi_printer", "bi_printer_ticket_out_map", "bi_ticket_out"));
        // One PrintService both queues the slip and saves the records, and the check reads
        // pos_print_order_record only after BatchSaveRecord.
        var printService = new PrintService();
        try
        {
            await printService.AddTicketPrintTask(new RefundDepositPrintModel { OrgName = "测试门店", DepositNumber = "D-P38", OperatorName = "Service test" }, PrintTicketType.押金退款单);
            await printService.BatchSaveRecord();

            // The newest refund-slip record must name printer 1001 and the 前台单据 plan, not 后厨出品.
            Assert.Equal("1001/前台单据", Convert.ToString(await ScalarAsync(
                "SELECT CONCAT(`printer_id`, '/', `ticket_out_name`) FROM `pos_print_order_record` WHERE `print_ticket_type` = @type ORDER BY `created_on` DESC LIMIT 1",
                ("@type", (int)PrintTicketType.押金退款单))));
        }
        finally
        {
            // Print records go first, then the printer-plan links and plans 1101 and 1102, and the
            // printer row last, so no remaining row names one already deleted.
            await ExecuteAsync("DELETE FROM `pos_print_record` WHERE `use_printer_id` = 1001");
            await ExecuteAsync("DELETE FROM `pos_print_order_record` WHERE `printer_id` = 1001");
            await ExecuteAsync("DELETE FROM `bi_printer_ticket_out_map` WHERE `printer_id` = 1001");
            await ExecuteAsync("DELETE FROM `bi_ticket_out` WHERE `ticket_out_id` IN (1101, 1102)");
            await ExecuteAsync("DELETE FROM `bi_printer` WHERE `printer_id` = 1001");
        }
    }

    [Fact]
    public async Task PhysicalCardForSale_OffersTheSaleOnItsPage()
    {
        await UseCloudAsync();
        // No dialog is opened here; the builder renders PhysicalCardIndexPage directly.
        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b =>
        {
            b.OpenComponent<PhysicalCardIndexPage>(0);
            b.CloseComponent();
        });
        await using var __ = context;

        Type(root.Find(".search-control__dallalin-input input"), "PC0018");
        // The click goes through InvokeAsync so that its handler runs on the renderer's
        // dispatcher.
        await root.InvokeAsync(() => root.Find(".search-control__btn").ClickAsync(new MouseEventArgs()));

        // Retries for up to 20 seconds until the search result shows the card as 待售 with a 售卡
        // button.
        root.WaitForAssertion(() =>
        {
            Assert.Equal("待售", root.Find(".result-card__statu").TextContent.Trim());
            Assert.Contains(root.FindAll(".detail-layout__footer-btn"), t => t.TextContent.Trim() == "售卡");
        }, TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task PhysicalCardSoldToAMember_IsBoundToHim()
    {
        await MemberAsync();
        // Card 6019 is the id whose face number PC0019 and balance flows are read back below.
        var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<PhysicalCardSalesDialog, BootstrapBlazor.Components.DialogResult>(new DialogCompOption
        {
            ComponentParamters = new() { ["CardId"] = 6019L }
        }), _ => { });
        await using var __ = context;

        // 售卡: 绑定会员 李四 by his phone, 100 on the card, the first payment (cash)
        root.WaitForAssertion(() => Assert.NotNull(root.Find("[data-flag=PhysicalCardSalesDialog] .member-bind input")), TimeSpan.FromSeconds(20));
        await root.InvokeAsync(() => Type(root.Find(".member-bind input"), "13900005678"));
        await ClickAsync(root, "查询");
        // Waits until the lookup shows 李四, so the sale below has a member to bind before the
        // amount is typed.
        root.WaitForAssertion(() => Assert.Contains("李四", root.Find(".member-bind").TextContent), TimeSpan.FromSeconds(20));
        await root.InvokeAsync(() => Type(root.Find("[data-flag=PhysicalCardSalesDialog] .dallalin-stepper__input"), "100"));
        // Not awaited: the sale's outcome is polled from the cloud below instead of waiting on the
        // click.
        _ = root.InvokeAsync(() => Button(root, "售卡并充值").ClickAsync(new MouseEventArgs()));

        // EventuallyAsync retries the card lookup for up to 20 seconds until its status is Sold.
        Assert.True(await _service.EventuallyAsync(async () => (await new MemberApi().GetPhysicalCardByCardFaceNum("PC0019")).SalesStatus == CardSalesStatus.Sold, TimeSpan.FromSeconds(20)));
        var sold = await new MemberApi().GetPhysicalCardByCardFaceNum("PC0019");
        // its 充值与消费记录: the 100 it was sold with
        var flows = await new MemberApi().GetBalanceFlowPageList(new QueryAccountFlowPageListParamModel { CardId = 6019, PageNum = 1, PageSize = 100, BusinessType = BusinessType.AllMethod });
        // Expects member 7002 on the card, a balance of 100, and balance flows that sum to the 100
        // it was sold with.
        Assert.Equal((7002L, 100m, 100m), (sold.MemberId, sold.Balance, flows.Items.Sum(f => f.ChangeMoney)));
    }

    [Fact]
    public async Task PhysicalCardSoldByBankCard_IsSold()
    {
        await MemberAsync();
        const long bankCardPatternId = 990000000004401;
        // Adds a payment pattern of type 40, named Test bank card, for the dialog to offer.
        await ExecuteAsync("INSERT INTO `bi_payment_pattern` (`id`, `payment_pattern_id`, `payment_pattern_type`, `payment_pattern_name`, `is_enable`, `pay_scene`, `pay_terminal`, `extra_config_json`, `status_code`) " +
                           "VALUES (@id, @id, 40, 'Test bank card', 1, '110', '100', '{}', 1)", ("@id", bankCardPatternId));
        // The cache is cleared so the dialog reads payment patterns again and finds the inserted
        // one.
        DataCache.Instance.ClearAll();
        try
        {
            var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<PhysicalCardSalesDialog, BootstrapBlazor.Components.DialogResult>(new DialogCompOption
            {
                ComponentParamters = new() { ["CardId"] = 6001L }
            }), _ => { });
            await using var __ = context;

            // 售卡 of the gift card PC0001 alone, paid 银行卡 (taken on the bank's terminal)
            AngleSharp.Dom.IElement BankCard() => root.FindAll(".pay-methods__item").FirstOrDefault(t => t.TextContent.Contains("Test bank card"));
            root.WaitForAssertion(() => Assert.NotNull(BankCard()), TimeSpan.FromSeconds(20));
            await root.InvokeAsync(() => BankCard().ClickAsync(new MouseEventArgs()));
            _ = root.InvokeAsync(() => Button(root, "售卡并充值").ClickAsync(new MouseEventArgs()));

            Assert.True(await _service.EventuallyAsync(async () => (await new MemberApi().GetPhysicalCardByCardFaceNum("PC0001")).SalesStatus == CardSalesStatus.Sold, TimeSpan.FromSeconds(20)));
        }
        finally
        {
            // The pattern is deleted and the cache cleared again so that later tests do not see
            // it.
            await ExecuteAsync("DELETE FROM `bi_payment_pattern` WHERE `id` = @id", ("@id", bankCardPatternId));
            DataCache.Instance.ClearAll();
        }
    }

    [Fact]
    public async Task MembersPhysicalCard_FollowsItsCard()
    {
        await MemberAsync();
        // 余额调整 +20 on 张三's card 880001, whose physical card is PC0002
        await new BalanceChangeService().BalanceChangeAsync(true, new MemberCardBalanceChangeParamModel { CardId = 5001, SelfBalance = 20, TradeNo = $"9{ShopCode}{DateTime.Now.Ticks}" });
        try
        {
            var card = await new MemberApi().GetMemberCardById(5001);
            var physical = await new MemberApi().GetPhysicalCardByCardFaceNum("PC0002");
            // the 充值与消费记录 of its page
            var flows = await new MemberApi().GetBalanceFlowPageList(new QueryAccountFlowPageListParamModel { CardId = physical.CardId, PageNum = 1, PageSize = 20 });

            // The physical card must carry the member card's TotalMoney as its balance and POS as
            // its source.
            Assert.Equal((card.TotalMoney, TerminalType.POS), (physical.Balance, physical.SourceType));
            // A year above 1 means OperateTime was set and not left at DateTime's default.
            Assert.True(physical.OperateTime.Year > 1);
            Assert.Contains(flows.Items, f => f.ChangeMoney == 20);
        }
        finally
        {
            // 张三's balance as the other tests read it
            await new BalanceChangeService().BalanceChangeAsync(false, new MemberCardBalanceChangeParamModel { CardId = 5001, SelfBalance = 20, TradeNo = $"9{ShopCode}{DateTime.Now.Ticks}" });
        }
    }

    [Fact]
    public async Task WineSavedAndTakenOut_RecordsNameTheOperator()
    {
        await UseCloudAsync();
        var wine = new WineService();
        var saved = await wine.WineSaveAsync(new WineSaveParamModel
        {
            BusinessNo = Guid.NewGuid().ToString("N"), CustomerName = "Wine operator", CustomerPhone = "13900000391",
            DishItems = new() { new() { DishId = 3001, DishName = "红酒", SaveQuantity = 2 } }
        });
        // Single fails unless the saved order holds exactly one dish; that dish's Id is what the
        // take-out names.
        var dish = (await new WineApi().GetOrderDetailAsync(saved.WineSaveOrderId)).DishItems.Single();
        await wine.WineTakeOutAsync(new WineTakeOutParamModel
        {
            WineSaveOrderId = saved.WineSaveOrderId, BusinessNo = Guid.NewGuid().ToString("N"),
            WineTakeOutDishItems = new() { new() { WineSaveOrderDishId = dish.Id, DishName = dish.DishName, TakeOutQuantity = 1 } }
        });

        var records = (await new WineApi().GetOrderDetailAsync(saved.WineSaveOrderId)).RecordItems;

        // Expects exactly two records, the save and the take-out, each naming Service test as
        // operator.
        Assert.Equal(new[] { "Service test", "Service test" }, records.Select(r => r.OperUserName));
    }
}
