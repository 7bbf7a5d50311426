/*
 * Checks that printing dish-code labels finds the shop's organization when the shop is seeded as
 * registration writes it. The test swaps the current terminal, then inserts a label printer on the
 * fixture's printer port, a dish-code ticket style and a parent for the test dish type. It also
 * inserts the organization row if none exists and clears DataCache. It then selects the test
 * noodles on the dish-code page and clicks 开始打印, requiring no new ErrorBoundary entries in the
 * day's error log. Everything it changed is undone in finally, and the organization row is deleted
 * only if this test inserted it.
 */
using Bunit;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>菜品码 → 开始打印 on the shop seeded as registration writes it: the shop's organization (its OrgId) is found for the label.</summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public Task DishCodeLabels_StartPrinting_FindsTheShopsOrganization() => WithDishesAsync(async () =>
    {
        const long printerId = 990000000000906, styleId = 990000000000907, bigType = 990000000000908, organizationId = 1001; // data/shops.json's OrgId
        // The current terminal is saved here and restored in finally, because ServiceContext is
        // shared by the whole run.
        var terminal = ServiceContext.CurrentRunTerminalInfo;
        ServiceContext.CurrentRunTerminalInfo = new BiTerminalInfo { TerminalId = TerminalId };
        await ExecuteAsync("INSERT INTO `bi_printer` (`printer_id`, `printer_name`, `connect_type`, `terminal_id`, `printer_type`, `is_enable`, `net_printer_ip`, `net_msg_port`, `status_code`) " +
                           "VALUES (@id, 'Test label printer', 1, @terminal, 3, 1, '127.0.0.1', @port, 1)", ("@id", printerId), ("@terminal", TerminalId), ("@port", _service.PrinterPort));
        // The ticket style has type 503, a 40 by 30 paper size and no rows of content.
        await ExecuteAsync("INSERT INTO `bm_ticket_style` (`id`, `ticket_style_id`, `ticket_style_name`, `ticket_style_type`, `is_enable`, `paper_width`, `paper_height`, `content_json`, `status_code`) " +
                           "VALUES (@id, @id, 'Test dish code', 503, 1, 40, 30, '{\"Rows\":[]}', 1)", ("@id", styleId));
        // The test dish type is given a parent type.
        await ExecuteAsync("UPDATE `bi_dish_type` SET `parent_id` = @big WHERE `dish_type_id` = @type", ("@big", bigType), ("@type", DishTypeId));
        // the organization the login downloads (data/sync_bi_organization.json), where the database has none yet
        var addedOrganization = await ExecuteAsync("INSERT IGNORE INTO `bi_organization` (`organization_id`, `organization_name`, `address`, `mobile`, `status_code`) VALUES (@id, '测试门店', '测试路1号', '02000001001', 1)", ("@id", organizationId)) > 0;
        // The cache is cleared after the seeding, so the page reads the new printer, style and
        // organization.
        DataCache.Instance.ClearAll();
        try
        {
            // The printer test runs before the page is shown.
            await PrinterTestService.Instance.ManualRunPrinterTest();
            var (context, root, _) = await ShowDishCodeLabelsAsync();
            await using var __ = context;
            root.WaitForAssertion(() => Assert.Contains("Test label printer", root.Markup), TimeSpan.FromSeconds(20));
            // The click's task is discarded, and the dish list is awaited through WaitForAssertion
            // instead.
            _ = root.InvokeAsync(() => root.FindAll(".m-modal-form__placeholder").First(e => e.TextContent == "请选择菜品").ClickAsync(new MouseEventArgs()));
            root.WaitForAssertion(() => Assert.Contains(root.FindAll(".choice-tables__item"), e => e.TextContent.Contains("Test noodles")), TimeSpan.FromSeconds(20));
            await root.InvokeAsync(() => root.FindAll(".choice-tables__item").First(e => e.TextContent.Contains("Test noodles")).ClickAsync(new MouseEventArgs()));
            await ClickAsync(root, "保存");
            // The selection counts as saved once the page reports exactly one selected dish.
            root.WaitForAssertion(() => Assert.Contains("已选择1个菜品", root.Markup), TimeSpan.FromSeconds(20));

            // what ErrorBoundaryLogger logged so far
            var log = LogUtil.GetLogFileName("Error", DateTime.Now);
            // Split returns one more piece than there are matches, and a missing file yields 0;
            // only the before-and-after comparison matters.
            int BoundaryErrors() => File.Exists(log) ? File.ReadAllText(log).Split("] ErrorBoundary").Length : 0;
            var boundaryErrors = BoundaryErrors();

            // the labels are drawn (on Windows) after the organization is looked up
            await ClickAsync(root, "开始打印");

            // An equal count means clicking 开始打印 logged no new ErrorBoundary entry.
            Assert.Equal(boundaryErrors, BoundaryErrors());
        }
        finally
        {
            ServiceContext.CurrentRunTerminalInfo = terminal;
            await ExecuteAsync("DELETE FROM `bi_printer` WHERE `printer_id` = @id", ("@id", printerId));
            await ExecuteAsync("DELETE FROM `bm_ticket_style` WHERE `id` = @id", ("@id", styleId));
            // The organization row is removed only if this test inserted it, so a row that was
            // there before stays.
            if (addedOrganization) await ExecuteAsync("DELETE FROM `bi_organization` WHERE `organization_id` = @id", ("@id", organizationId));
            DataCache.Instance.ClearAll();
        }
    });
}
