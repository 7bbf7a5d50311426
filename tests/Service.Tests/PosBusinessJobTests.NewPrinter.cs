using BootstrapBlazor.Components;
using Bunit;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Print.Printer;
using Microsoft.AspNetCore.Components.Web;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 新增打印机: a network printer confirmed in the add dialog (下一步) is saved enabled, so it prints.
/// </summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task NewPrinter_IsSavedEnabled()
    {
        var name = DevicePrefix + "new-printer";
        var terminal = ServiceContext.CurrentRunTerminalInfo;
        // what the POS's start sets: the terminal it runs on, and the cloud (which saves the printer first) in settings/appconfig.json
        ServiceContext.CurrentRunTerminalInfo = new BiTerminalInfo { TerminalId = TerminalId };
        Directory.CreateDirectory(Path.GetDirectoryName(ShopConfig.AppConfigFilePath));
        await File.WriteAllTextAsync(ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\"}");
        try
        {
            var printer = new PrinterViewModel { ConnectType = PrinterConnectType.Net, PrinterType = PrinterType.Receipt, PrinterName = name, NetPrinterIp = "127.0.0.1" };
            var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<EditPrinterDialog, DialogResult>(
                new DialogCompOption { Title = "确认网口信息", ComponentParamters = new Dictionary<string, object> { ["PrinterVModel"] = printer } }), _ => { });
            await using var __ = context;

            // 下一步 saves, then waits in the plan choice (选择打印方案) that it opens
            root.WaitForAssertion(() => Assert.NotNull(Button(root, "下一步")), TimeSpan.FromSeconds(20));
            _ = root.InvokeAsync(() => Button(root, "下一步").ClickAsync(new MouseEventArgs()));

            Assert.True(await _service.EventuallyAsync(async () => Convert.ToInt32(await ScalarAsync(
                "SELECT COUNT(*) FROM `bi_printer` WHERE `printer_name` = @name AND `is_enable` = 1", ("@name", name))) == 1, TimeSpan.FromSeconds(10)));
        }
        finally
        {
            ServiceContext.CurrentRunTerminalInfo = terminal;
            await ExecuteAsync("DELETE FROM `bi_printer` WHERE `printer_name` = @name", ("@name", name));
        }
    }
}
