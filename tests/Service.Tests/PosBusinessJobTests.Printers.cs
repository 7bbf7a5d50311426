/*
 * Covers three printing dialogs and pages that need no database rows of their own: the
 * connection-type chooser, the printer editor opened for a new network label printer, and the
 * print record page. Each renders through ShowAsync, disposes the returned context when done, and
 * polls the markup for up to 20 seconds.
 */
using BootstrapBlazor.Components;
using Bunit;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Print.Printer;
using DALLALIN.RMS.POS.Pages.Print.PrintTask;
using Microsoft.AspNetCore.Components;

namespace Service.Tests;

/// <summary>
/// 打印: adding a printer (its connection types, a label printer's paper) and the print task list by printer with its date range.
/// </summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task AddPrinter_OffersEachConnectionTypeOnce()
    {
        var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<ChoicePrinterConnectTypeDialog, DialogResult>(
            new DialogCompOption { Title = "选择打印机连接方式", ComponentParamters = new Dictionary<string, object>() }));
        await using var _ = context;

        // The comparison is ordered, so a repeated, missing or reordered connection type fails.
        root.WaitForAssertion(() => Assert.Equal(new[] { "网口", "USB", "驱动" }, root.FindAll(".printer__name").Select(e => e.TextContent.Trim())), TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task NewLabelPrinter_OffersLabelPaper()
    {
        // The view model is handed to the dialog and read back afterwards, so the dialog's choice
        // of paper type is visible on this object.
        var printer = new PrinterViewModel { ConnectType = PrinterConnectType.Net, PrinterType = PrinterType.Label };
        var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<EditPrinterDialog, DialogResult>(
            new DialogCompOption { Title = "确认网口信息", ComponentParamters = new Dictionary<string, object> { ["PrinterVModel"] = printer } }));
        await using var _ = context;

        // Seeing 反向打印 means the label settings have rendered, so the paper type can be checked.
        root.WaitForAssertion(() => Assert.Contains("反向打印", root.Markup), TimeSpan.FromSeconds(20));
        // PaperType is never set in this test, so Label40X30 must come from the dialog.
        Assert.Equal(PrinterPaperType.Label40X30, printer.PaperType);
    }

    [Fact]
    public async Task PrintTasksByPrinter_OpenWithTheirDateRange()
    {
        // The first argument does nothing, and PrintRecordPage is rendered directly as the root's
        // content.
        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b => { b.OpenComponent<PrintRecordPage>(0); b.CloseComponent(); });
        await using var _ = context;

        // Exactly one date range control must appear on the page.
        root.WaitForAssertion(() => Assert.Single(root.FindAll(".datetime-range")), TimeSpan.FromSeconds(20));
    }
}
