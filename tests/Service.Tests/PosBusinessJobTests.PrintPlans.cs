/*
 * Builds a front-ticket plan in memory, turns it into the dialog's view model with
 * InitViewModelUtils.GetTicketOutViewModel, and opens EditTicketOutDialog with it. No database row
 * is written. After switching to the 打印单据 tab, the test reads the form's groups into a map from
 * group title to labels. It checks the group titles and which group each named ticket appears in.
 */
using BootstrapBlazor.Components;
using Bunit;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Print.TicketOut;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;

namespace Service.Tests;

/// <summary>
/// 打印方案管理 → 编辑 → 打印单据: a floor (楼面) plan lists its tickets under the groups the dialog shows.
/// </summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task FloorPlanEdit_ListsItsTicketsInTheirGroups()
    {
        // a floor plan as the cloud sends it (bi_ticket_out), naming 结账单, 日结单 and 订金打印
        var plan = InitViewModelUtils.GetTicketOutViewModel(new TicketOutVModel
        {
            TicketOut = new BiTicketOutInfo
            {
                Id = 1, TicketOutId = 1, TicketOutName = "前台单据", TicketOutType = RomTicketOutType.FrontTicket, DishMappingType = 0, RelatedDiningTable = 1,
                OrderSourceList = "1", OrderTypeList = "1",
                RelatedTicketListJson = JsonConvert.SerializeObject(new[] { PrintTicketType.Checkout, PrintTicketType.DailyChange, PrintTicketType.订金打印 }
                    .Select(t => new TicketOutPrintConfig { TicketType = (int)t, PrintCount = 1 })),
            }
        });
        var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<EditTicketOutDialog, DialogResult>(
            new DialogCompOption { ComponentParamters = new Dictionary<string, object> { ["ViewModel"] = plan } }));
        await using var _ = context;

        // The tab is awaited first. The click then uses Single, so a duplicated tab title fails at
        // the click.
        root.WaitForAssertion(() => Assert.NotEmpty(root.FindAll(".tab__item").Where(e => e.TextContent.Trim() == "打印单据")), TimeSpan.FromSeconds(20));
        await root.InvokeAsync(() => root.FindAll(".tab__item").Single(e => e.TextContent.Trim() == "打印单据").ClickAsync(new MouseEventArgs()));

        root.WaitForAssertion(() =>
        {
            // ToDictionary throws on two areas with the same title, and the null-forgiving title
            // lookup assumes every area has a title. Either failure makes the wait retry until it
            // times out.
            var groups = root.FindAll(".print-setting .page-form__area").ToDictionary(
                a => a.QuerySelector(".page-form__title")!.TextContent.Trim(),
                a => a.QuerySelectorAll(".page-form__label").Select(l => l.TextContent.Trim()).ToList());
            // Exactly these group titles must be present, compared as a sequence.
            Assert.Equal(new[] { "收银单据", "报表单据", "会员单据" }, groups.Keys);
            Assert.Contains("结账单", groups["收银单据"]);
            Assert.Contains("订金打印", groups["收银单据"]);
            Assert.Contains("日结单", groups["报表单据"]);
        }, TimeSpan.FromSeconds(20));
    }
}
