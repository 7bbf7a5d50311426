using Bunit;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Member;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// The member's bills at the cloud stand-in as the member pages read them: a bill of 43 for the stand-in's member 李四 (card 5002),
/// paid in cash and uploaded by the service, in 会员消费明细, its 查看详情 and the card's 消费信息.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long BillMemberId = 7002, BillMemberCardId = 5002;

    /// <summary>A checked-out bill of 李四 with one dish (Test noodles 43.00) and 43.00 paid in cash, uploaded; its serial number.</summary>
    private async Task<string> UploadedMemberBillAsync()
    {
        var id = Random.Shared.NextInt64(1L << 60, long.MaxValue);
        var serial = "M" + id % 100000000;
        _service.Track(id);
        await ExecuteAsync("INSERT INTO `pos_consumption` (`id`, `serial_number`, `consumption_status`, `business_date`, `end_time`, `member_id`, `member_name`, `member_mobile`, " +
                           "`total_origin_amount`, `total_actual_amount`, `people_num`, `status_code`) VALUES (@id, @serial, 99, @day, @now, @member, '李四', '13900005678', 43, 43, 2, 1)",
            ("@id", id), ("@serial", serial), ("@day", DateTime.Today), ("@now", DateTime.Now), ("@member", BillMemberId));
        await ExecuteAsync("INSERT INTO `pos_order` (`id`, `consumption_id`, `people_num`, `total_origin_amount`, `order_status`, `status_code`) VALUES (@order, @id, 2, 43, 99, 1)", ("@order", id - 1), ("@id", id));
        await ExecuteAsync("INSERT INTO `pos_order_dish` (`id`, `consumption_id`, `order_id`, `item_type`, `item_id`, `item_name`, `item_num`, `item_origin_price`, `item_origin_amount`, `item_actual_amount`, `status_code`) " +
                           "VALUES (@dish, @id, @order, 1, 990000000000131, 'Test noodles', 1, 43, 43, 43, 1)", ("@dish", id - 2), ("@id", id), ("@order", id - 1));
        await ExecuteAsync("INSERT INTO `pos_consumption_pay` (`id`, `consumption_id`, `payment_pattern_id`, `payment_name`, `payment_sub_name`, `paid_amount`, `pay_status`, `status_code`) " +
                           "VALUES (@id, @id, @cash, 'Test cash', 'Test cash', 43, 3, 1)", ("@id", id), ("@cash", CashPatternId));
        await _service.UploadForReportsAsync(id);
        return serial;
    }

    [Fact]
    public async Task MemberConsumeList_ListsTheUploadedBill_AndItsDetailShowsDishesAndPays()
    {
        var serial = await UploadedMemberBillAsync();
        var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<MemberConsumeListDialog, BootstrapBlazor.Components.DialogResult>(new DialogCompOption
        {
            ComponentParamters = new() { [nameof(MemberConsumeListDialog.MemberId)] = BillMemberId }
        }), _ => { }); // the list's and the detail's loading dialogs answer as in the browser
        await using var __ = context;

        root.WaitForAssertion(() => Assert.Contains(root.FindAll("tbody tr"), r => r.TextContent.Contains(serial) && r.TextContent.Contains("43")), TimeSpan.FromSeconds(20));
        _ = root.InvokeAsync(() => root.FindAll("tbody tr").First(r => r.TextContent.Contains(serial)).QuerySelector("button")!.ClickAsync(new MouseEventArgs()));

        // the detail dialog: the bill's dish and its cash pay
        root.WaitForAssertion(() => Assert.Contains(root.FindAll("[data-flag=MemberConsumeDetailDialog]"), d => d.TextContent.Contains("Test noodles") && d.TextContent.Contains("Test cash")
            && d.TextContent.Contains(serial)), TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task MemberCard_ConsumeInfo_CountsTheMembersUploadedBill()
    {
        await CloudAsync();
        var before = await new MemberApi().GetMemberCardById(BillMemberCardId);
        await UploadedMemberBillAsync();

        var card = await new MemberApi().GetMemberCardById(BillMemberCardId);

        Assert.Equal((before.ConsumeTimes + 1, before.ConsumeAmount + 43), (card.ConsumeTimes, card.ConsumeAmount));
        Assert.Equal(DateTime.Today, DateTime.Parse(card.LastConsumeTime).Date);
    }
}
