using AngleSharp.Dom;
using Bunit;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.MemberCard;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Member;
using DALLALIN.RMS.POS.Pages.Member.EquitiesCard;
using DALLALIN.RMS.POS.Pages.Member.Recharge;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// A member's assets on the POS, against the cloud stand-in's member 赵六 (card 5017, 储值卡, 200 on the card) and its unsold
/// physical card PC0017: balance adjustment, the recharge list, a card sold without a top-up, an equities card bought in cash,
/// and a table bill paid from the balance. The stand-in takes the cash payments at once.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long MemberCardId = 5017, PhysicalCardId = 6017, StoredPatternId = 990000000000317, MemberPayTable = 990000000000318;
    private const string MemberMobile = "13600004321";

    /// <summary>The POS finds the cloud in settings/appconfig.json beside it.</summary>
    private static async Task CloudAsync()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ShopConfig.AppConfigFilePath)!);
        await File.WriteAllTextAsync(ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\",\"MqttHost\":\"127.0.0.1\"}");
    }

    /// <summary>A 储值充值 of the member's card paid in cash, as the recharge dialog sends it (the stand-in records it paid at once); answers its trade number.</summary>
    private static async Task<string> CashRechargeAsync(decimal amount, long handoverId = 0, long staffId = 0)
    {
        var tradeNo = $"{(int)BusinessType.StoredValueRecharge}{ShopCode}{DateTime.Now.Ticks}";
        await new RechargeService().OrderPayAsync(new MemberRechargeParamModel
        {
            CardId = MemberCardId, Amount = amount, BusinessType = BusinessType.StoredValueRecharge, PaymentPatternId = CashPatternId, PaymentPatternName = "Test cash",
            PaymentPatternType = (int)PaymentPatternType.Cash, TradeNo = tradeNo, HandoverId = handoverId, StaffId = staffId
        });
        return tradeNo;
    }

    /// <summary>The stand-in's card 5017, the signed-in staff member working the pages.</summary>
    private static async Task<CardDetailVModel> MemberAsync()
    {
        await CloudAsync();
        LocalData.SetCurrentUser(new AccountService().AccountLogin(StaffSerial, StaffPassword, false));
        return await new MemberApi().GetMemberCardById(MemberCardId);
    }

    /// <summary>Types into a DallalinInput as the keyboard does (its value binds on change or on input).</summary>
    private static void Type(IElement input, string text)
    {
        try
        {
            input.Change(text);
        }
        catch (MissingEventHandlerException)
        {
            input.Input(text);
        }
    }

    [Fact]
    public async Task BalanceAdjustment_AddsToTheCardsBalance()
    {
        var card = await MemberAsync();
        var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<MemberCardBalanceChangeDialog, bool>(new DialogCompOption
        {
            ComponentParamters = new() { [nameof(MemberCardBalanceChangeDialog.CardInfo)] = card }
        }));
        await using var __ = context;

        // the dialog opens on 余额减少, whose limits are the card's balances that the shop settles: loaded from the cloud
        await Task.Delay(2000);
        Assert.False(context.Renderer.UnhandledException.IsCompleted);
        await root.InvokeAsync(() => root.FindAll(".tab-label__item").First(t => t.TextContent.Trim() == "余额增加").ClickAsync(new MouseEventArgs()));
        await root.InvokeAsync(() => Type(root.Find(".dallalin-stepper__input"), "20"));
        await ClickAsync(root, "确认调整");

        Assert.Equal(card.TotalMoney + 20, (await new MemberApi().GetMemberCardById(MemberCardId)).TotalMoney);
    }

    [Fact]
    public async Task GiftCardRecharge_ByStaffWithTheRechargeRight_GoesOnWithoutAuthorisation()
    {
        await MemberAsync();
        // the signed-in staff member holds 充值 (ChargeSave) alone
        var signedIn = ServiceContext.Current.User;
        var staff = new AccountService().AccountLogin(StaffSerial, StaffPassword, false);
        (staff.IsSupperAdmin, staff.Operations) = (false, [(int)PosOperateType.ChargeSave]);
        ServiceContext.Current.User = staff;
        var errors = new List<object>();
        Action<object, MsgEventArgs> listen = (_, e) => errors.Add(e.Data); // Main shows these
        MsgEvent.Receive("ShowErrorMessage", listen);
        try
        {
            // the stand-in's sold gift card PC0003, 充值并收款 before an amount is chosen
            var card = (await new MemberApi().GetMemberGiftCards("PC0003")).Single();
            var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<GiftCardRechargeDialog, BootstrapBlazor.Components.DialogResult>(new DialogCompOption
            {
                ComponentParamters = new() { [nameof(GiftCardRechargeDialog.CardId)] = card.CardId }
            }));
            await using var __ = context;

            root.WaitForAssertion(() => Assert.NotNull(Button(root, "充值并收款")), TimeSpan.FromSeconds(20));
            await ClickAsync(root, "充值并收款");
            Assert.Contains("充值金额不能为0！", errors);
        }
        finally
        {
            MsgEvent.RemoveListener("ShowErrorMessage", listen);
            ServiceContext.Current.User = signedIn;
        }
    }

    [Fact]
    public async Task PasswordChange_ClosesTheDialogWithTrue()
    {
        var card = await MemberAsync();
        var changed = false;
        var (context, root, closed) = await ShowAsync(async alert => changed = await alert.ShowDialog<MemberCardUpdatePwdDialog, bool>(new DialogCompOption
        {
            ComponentParamters = new() { [nameof(MemberCardUpdatePwdDialog.CardInfo)] = card }
        }), _ => { });
        await using var __ = context;
        try
        {
            // a first password: 新密码 and 确认密码, no 原密码
            await root.InvokeAsync(() => Type(root.FindAll("input[type=password]")[1], "654321"));
            await root.InvokeAsync(() => Type(root.FindAll("input[type=password]")[2], "654321"));
            await ClickAsync(root, "确定");

            await closed.WaitAsync(TimeSpan.FromSeconds(20));
            Assert.True(changed);
        }
        finally
        {
            // the card is left without a password, as the stand-in holds it
            await new MemberApi().UpdateMemberCardPwd(new MemberCardUpdatePwdParamModel { CardId = MemberCardId, OldPwd = SHA256Util.PasswrodEncrypt("654321", ShopConfig.Instance.MerchantCode), NewPwd = "" });
        }
    }

    [Fact]
    public async Task ScoreFlow_ListsAScoreAdjustment_UnderAllTypes()
    {
        await MemberAsync();
        await new BalanceChangeService().ScoreChangeAsync(true, new MemberCardScoreChangeParamModel { CardId = MemberCardId, Score = 7, TradeNo = $"9{ShopCode}{DateTime.Now.Ticks}" });

        // the score flow dialog's query as it opens (and after 重置): every type, page 1
        var flows = await new MemberApi().GetScoreFlowPageList(new QueryAccountFlowPageListParamModel { CardId = MemberCardId, PageNum = 1, PageSize = 10, BusinessType = BusinessType.AllMethod });

        Assert.Contains(flows.Items, f => f.BusinessType == BusinessType.MemberScoreChange && f.IsAdd == 1 && f.ChangeScore == 7);
    }

    [Fact]
    public async Task RechargeList_ShowsThePosTopUp_AsARefundableMemberRecharge()
    {
        await MemberAsync();
        // the recharge dialog's top-up (储值充值), its order numbered by the trade
        var tradeNo = await CashRechargeAsync(50);
        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b =>
        {
            b.OpenComponent<MemberRechargeListPage>(0);
            b.AddAttribute(1, nameof(MemberRechargeListPage.QueryRequest), new QueryRechargePageListParamModel { Mobile = MemberMobile, PageSize = 20 });
            b.CloseComponent();
        });
        await using var __ = context;

        // the top-up's row: 会员充值, with 退款 offered while its principal is unrefunded
        root.WaitForAssertion(() => Assert.Contains(root.FindAll("tbody tr"), r => r.TextContent.Contains(tradeNo) && r.TextContent.Contains("会员充值") && r.TextContent.Contains("退款")),
            TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task PhysicalCardSoldWithoutATopUp_ShowsItsSaleTimeAndChannel()
    {
        await MemberAsync();

        // the sales dialog's card-only sale: no principal, the card's nominal fee collected
        await new RechargeService().PhysicalCardSaleAndRecahrgeAsync(new MemberRechargeParamModel
        {
            CardId = PhysicalCardId, BusinessType = BusinessType.CombineBuyCard, NominalFee = 10, PaymentPatternId = CashPatternId, PaymentPatternName = "Test cash",
            PaymentPatternType = (int)PaymentPatternType.Cash, TerminalType = TerminalType.POS, TradeNo = $"{(int)BusinessType.CombineBuyCard}{ShopCode}{DateTime.Now.Ticks}"
        });
        var sold = await new MemberApi().GetPhysicalCardByCardFaceNum("PC0017");

        Assert.Equal((CardSalesStatus.Sold, DateTime.Today, TerminalType.POS), (sold.SalesStatus, sold.OperateTime.Date, sold.SourceType));
    }

    [Fact]
    public async Task EquitiesCard_IsBoughtInCashAtItsTierPrice()
    {
        var card = await MemberAsync();
        var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<MemberBuyEquitiesCardDialog, BootstrapBlazor.Components.DialogResult>(new DialogCompOption
        {
            ComponentParamters = new() { [nameof(MemberBuyEquitiesCardDialog.CurrentMemberCard)] = card }
        }), _ => { }); // the loading dialog of the purchase answers as in the browser
        await using var __ = context;

        root.WaitForAssertion(() => Assert.NotEmpty(root.FindAll(".card-type-tab__item")), TimeSpan.FromSeconds(20));
        await root.InvokeAsync(() => root.FindAll(".card-type-tab__item").First(t => t.TextContent.Contains("月享卡")).ClickAsync(new MouseEventArgs()));
        root.WaitForAssertion(() => Assert.Equal("30.00", root.Find(".equity-card-modal-footer__left-text--light").TextContent.Trim()));
        _ = root.InvokeAsync(() => Button(root, "购买").ClickAsync(new MouseEventArgs()));
        await ClickAsync(root, "收款");

        Assert.True(await _service.EventuallyAsync(async () => (await new MemberApi().GetMemberEquitiesCards(new QueryMemberEquitiesCardListParamModel { CardId = MemberCardId }))
            .Any(c => c.EquitiesCardId == 61), TimeSpan.FromSeconds(20)));
        // 权益卡订单 names who sold it: the signed-in staff, whom the stand-in's staff list doesn't hold by name
        var order = (await new MemberApi().EquitiesCardBuyQueryPageList(new QueryEquitiesCardPageListParamModel { Mobile = card.Mobile, PageNum = 1, PageSize = 100 })).Items.OrderBy(o => o.CreatedOn).Last();
        Assert.Equal(LocalData.CurrentStaffId, order.CreatedBy);
    }

    [Fact]
    public async Task TableBill_IsPaidFromTheMembersBalance()
    {
        var card = await MemberAsync();
        // the shop's stored-value method (会员储值), offered for restaurant bills at the settle terminal
        await ExecuteAsync("INSERT INTO `bi_payment_pattern` (`id`, `payment_pattern_id`, `payment_pattern_type`, `payment_pattern_name`, `is_enable`, `pay_scene`, `pay_terminal`, `extra_config_json`, `status_code`) " +
                           "VALUES (@id, @id, 2, '会员储值', 1, '100', '100', '{}', 1)", ("@id", StoredPatternId));
        DataCache.Instance.ClearAll();
        try
        {
            var bill = await OpenTableWithDishAsync(MemberPayTable);
            await bill.StandartSaveOrder(SaveParam(), null);
            await bill.MemberLogin(card);
            var (context, root, _) = await ShowOrderPageAsync(bill, true);
            await using var __ = context;

            // the method's click returns when the member card pay dialog closes
            root.WaitForAssertion(() => Assert.NotNull(Button(root, "会员储值")));
            _ = root.InvokeAsync(() => Button(root, "会员储值").ClickAsync(new MouseEventArgs()));
            // loaded: the amount the card can pay filled in
            root.WaitForAssertion(() => Assert.Contains(root.FindAll(".dallalin-stepper__input"), i => i.GetAttribute("value") == "12.5"), TimeSpan.FromSeconds(20));
            await ClickAsync(root, "支付");

            Assert.Equal(12.5m, Convert.ToDecimal(await ScalarAsync("SELECT IFNULL(SUM(`paid_amount`), 0) FROM `pos_consumption_pay` WHERE `consumption_id` = @id AND `payment_pattern_type` = 2",
                ("@id", bill.OrderLogic.Consumption.Id))));
            Assert.Equal(card.TotalMoney - 12.5m, (await new MemberApi().GetMemberCardById(MemberCardId)).TotalMoney);
        }
        finally
        {
            await ExecuteAsync("DELETE FROM `bi_payment_pattern` WHERE `id` = @id", ("@id", StoredPatternId));
            DataCache.Instance.ClearAll();
        }
    }
}
