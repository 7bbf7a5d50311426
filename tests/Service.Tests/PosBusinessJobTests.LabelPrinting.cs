/*
 * Exercises the dish-code label dialog against the database the fixture shares. Both tests replace
 * ServiceContext.CurrentRunTerminalInfo with a record carrying the fixture's TerminalId and put
 * the previous value back in finally. Both call DataCache.Instance.ClearAll after changing rows,
 * so the dialog reads those rows afresh. ShowDishCodeLabelsAsync is the only way either test opens
 * the dialog, and each caller disposes the context it returns.
 */
using BootstrapBlazor.Components;
using Bunit;
using Bunit.Rendering;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Print.Printer;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 打印菜品码标签 on this terminal: a label printer saved at the printer stand-in is offered once the printer check has run, and
/// the dish picker lists the dishes under their small types.
/// </summary>
public partial class PosBusinessJobTests
{
    /// <summary>
    /// Opens PrintDishCodeLabelDialog with an empty parameter dictionary and passes a delegate that
    /// does nothing as ShowAsync's second argument.
    /// </summary>
    private static async Task<(BunitContext Context, IRenderedComponent<ContainerFragment> Root, Task Closed)> ShowDishCodeLabelsAsync() =>
        await ShowAsync(alert => alert.ShowDialog<PrintDishCodeLabelDialog, DialogResult>(
            new DialogCompOption { Title = "打印菜品码标签", ComponentParamters = new Dictionary<string, object>() }), _ => { });

    [Fact]
    public async Task SavedLabelPrinter_IsOfferedForDishCodeLabels_AfterTheCheck()
    {
        // A fixed id, so the finally block deletes exactly this row and nothing else.
        const long printerId = 990000000000620;
        var terminal = ServiceContext.CurrentRunTerminalInfo;
        // Points the running terminal at TerminalId, the same id the printer row below is saved
        // under.
        ServiceContext.CurrentRunTerminalInfo = new BiTerminalInfo { TerminalId = TerminalId };
        // saved as the printer dialog saves it: its status not yet checked, no detection flag
        await ExecuteAsync("INSERT INTO `bi_printer` (`printer_id`, `printer_name`, `connect_type`, `terminal_id`, `printer_type`, `is_enable`, `net_printer_ip`, `net_msg_port`, `status_code`) " +
                           "VALUES (@id, 'Test label printer', 1, @terminal, 3, 1, '127.0.0.1', @port, 1)", ("@id", printerId), ("@terminal", TerminalId), ("@port", _service.PrinterPort));
        // Cleared after the insert so that cached printer data does not hide the new row.
        DataCache.Instance.ClearAll();
        try
        {
            // The check runs before the dialog opens, because the row was inserted with its status
            // not yet checked.
            await PrinterTestService.Instance.ManualRunPrinterTest(); // 打印机管理's 刷新
            var (context, root, _) = await ShowDishCodeLabelsAsync();
            await using var __ = context;

            root.WaitForAssertion(() => Assert.Contains("Test label printer", root.Markup), TimeSpan.FromSeconds(20));
        }
        finally
        {
            // Restored before the row is deleted, whether or not the assertion passed.
            ServiceContext.CurrentRunTerminalInfo = terminal;
            await ExecuteAsync("DELETE FROM `bi_printer` WHERE `printer_id` = @id", ("@id", printerId));
            // Cleared again so that later tests do not get the deleted printer from the cache.
            DataCache.Instance.ClearAll();
        }
    }

    [Fact]
    public Task DishCodeLabels_PickTheDishesOfASmallType() => WithDishesAsync(async () =>
    {
        var terminal = ServiceContext.CurrentRunTerminalInfo;
        ServiceContext.CurrentRunTerminalInfo = new BiTerminalInfo { TerminalId = TerminalId };
        // the test dishes' type as a small type under a big type
        await ExecuteAsync("UPDATE `bi_dish_type` SET `parent_id` = 990000000000621 WHERE `dish_type_id` = @type", ("@type", DishTypeId));
        DataCache.Instance.ClearAll();
        try
        {
            var (context, root, _) = await ShowDishCodeLabelsAsync();
            await using var __ = context;
            // Waits for the picker's placeholder before clicking, because the dialog fills in
            // asynchronously.
            root.WaitForAssertion(() => Assert.Contains("请选择菜品", root.Markup), TimeSpan.FromSeconds(20));
            // The click's task is discarded rather than awaited. The next wait polls the markup
            // for the picker's content instead.
            _ = root.InvokeAsync(() => root.FindAll(".m-modal-form__placeholder").First(e => e.TextContent == "请选择菜品").ClickAsync(new MouseEventArgs()));

            // Passes once a test dish's name appears in the picker's listing.
            root.WaitForAssertion(() => Assert.Contains("Test noodles", root.Markup), TimeSpan.FromSeconds(20));
        }
        finally
        {
            // Only the terminal is put back here.
            ServiceContext.CurrentRunTerminalInfo = terminal;
        }
    });
}
