using System.Globalization;
using Bunit;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.Enums.Invoice;
using DALLALIN.RMS.Models.ViewModels.Invoice;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Member.Recharge;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>储值开票记录: the card's 可开票金额额度 grows by a paid recharge and shrinks by the invoice issued on it, which its list under 全部 shows and the card counts;
/// an invoice flushed red there reads voided at once.</summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task RechargeInvoiceQuota_OffersThePaidRecharge_UntilItIsInvoiced()
    {
        var before = await MemberAsync();
        await CashRechargeAsync(40);
        var quota = (await new MemberApi().GetMemberCardById(MemberCardId)).InvoiceQuota;

        // 开发票 as the dialog sends it after 重置: the card's quota, no order
        await new InvoiceApi().ApplyInvoice(new ApplyInvoiceRequestVModel { OrderType = InvoiceOrderType.StoreValueCardRecharge, CardId = MemberCardId, InvoiceAmount = quota, StaffId = StaffId });

        var records = await new InvoiceApi().GetOpenInvoiceRecord(new GetOpenInvoiceRecordRequestVModel { CardId = MemberCardId, InvoiceStatus = InvoiceStatus.All });
        var after = await new MemberApi().GetMemberCardById(MemberCardId);

        Assert.Equal(before.InvoiceQuota + 40, quota);
        Assert.Equal((0m, before.InvoiceRecordCount + 1, after.InvoiceRecordCount), (after.InvoiceQuota, after.InvoiceRecordCount, records.Count));
    }

    [Fact]
    public async Task RechargeInvoiceFlushedRedInItsList_ReadsVoidedAtOnce_NamingItsIssuer()
    {
        // the POS's culture (MainApp), whose month names the list's date picker shows
        CultureInfo.CurrentUICulture = CultureInfo.CurrentCulture = new CultureInfo("zh-CN");
        await MemberAsync();
        await CashRechargeAsync(1);
        // 开发票 after 重置: the signed-in staff issues it
        await new InvoiceApi().ApplyInvoice(new ApplyInvoiceRequestVModel { OrderType = InvoiceOrderType.StoreValueCardRecharge, CardId = MemberCardId, InvoiceAmount = 0.37m, StaffId = StaffId });
        var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<MemberRechargeInvoiceRecordDialog, bool>(new DialogCompOption
        {
            ComponentParamters = new Dictionary<string, object> { [nameof(MemberRechargeInvoiceRecordDialog.CardId)] = MemberCardId }
        }), _ => { });
        await using var __ = context;
        AngleSharp.Dom.IElement Row() => root.FindAll("tr").Single(r => r.Children.Any(c => c.TextContent.Trim() == "0.37"));
        root.WaitForAssertion(() => Assert.Contains(PosContext.User.DisplayName, Row().TextContent), TimeSpan.FromSeconds(30));

        // 冲红 › 确定
        _ = root.InvokeAsync(() => Row().QuerySelector("button")!.ClickAsync(new MouseEventArgs()));
        root.WaitForAssertion(() => Assert.Contains("确定冲红发票", root.Markup));
        _ = root.InvokeAsync(() => root.FindAll(".m-modal--confirm .m-modal__btn--primary").Last().ClickAsync(new MouseEventArgs()));

        root.WaitForAssertion(() => Assert.Contains("已作废", Row().TextContent), TimeSpan.FromSeconds(30));
    }
}
