using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Models.Enums.Invoice;
using DALLALIN.RMS.Models.ViewModels.Invoice;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>储值开票记录: the card's 可开票金额额度 grows by a paid recharge and shrinks by the invoice issued on it, which its list under 全部 shows and the card counts.</summary>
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
}
