/*
 * Finds printers this machine can reach and lets the user pick one or add one by hand. On init it
 * loads the saved printers, then runs three searches at once: USB devices, Windows-installed
 * printers, and a probe of every host on the local IPv4 /24 subnet. USB and Windows devices are
 * matched to saved printers by DeviceId, so saved settings are reused; unmatched devices and every
 * network hit get a new default ticket-printer model. Every hit is added to serachPrinterList
 * through InvokeAsync, followed by a re-render. Each Task.Run gets its token from a shared
 * CancellationTokenSource with a 60-second timeout, and Close cancels it.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Print.Tool;
using System.Collections.Generic;
using System.Threading;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Print.Printer
{
    public partial class AddPrintDialog
    {
        /// <summary>
        /// Saved printers, used as the lookup table that lets found devices keep their stored
        /// settings.
        /// </summary>
        private List<PrinterViewModel> printerList = new List<PrinterViewModel>();
        /// <summary>
        /// Search results shown to the user. It is rebuilt on every search and filled from several
        /// background tasks at once.
        /// </summary>
        private List<PrinterViewModel> serachPrinterList = new List<PrinterViewModel>();
        /// <summary>
        /// True while a search runs. The last callback passed to Invoke in SearchPrinter sets it
        /// back to false.
        /// </summary>
        private bool isSerach = true;
        private CancellationTokenSource cts = new CancellationTokenSource(60000); // 创建一个CancellationTokenSource实例

        protected override async Task OnInitializedAsync()
        {
            // This must finish before SearchPrinter, because the USB and Windows lookups read
            // printerList.
            printerList = await Invoke(PrintService.GetAllPrinterList);
            await SearchPrinter();
            await base.OnInitializedAsync();
        }

        public override async Task Close()
        {
            // Cancels the token shared with the search tasks, then closes with DialogResult.Unset.
            cts.Cancel();
            await base.Close(DialogResult.Unset);
        }

        private async Task SearchPrinter()
        {
            await Invoke(async () =>
            {
                serachPrinterList = new List<PrinterViewModel>();
                // A fresh source for each search, so an earlier cancel or timeout does not stop
                // this run.
                cts = new CancellationTokenSource(60000);
                isSerach = true;

                Task usbTask = Task.Run(async () =>
                {
                    var list = DeviceConverter.GetAllUsbPrinter();
                    foreach (var item in list)
                    {
                        // When the DeviceId is already saved, the existing model instance is
                        // listed instead of a new default one.
                        var old = printerList.FirstOrDefault(x => x.DeviceId == item.DeviceId);
                        if (old == null)
                        {
                            old = new PrinterViewModel()
                            {
                                PrinterName = item.DeviceName,
                                DeviceId = item.DeviceId,
                                NetPrinterIp = "",
                                PrinterBrand = PrinterBrandType.Default,
                                ConnectType = PrinterConnectType.Usb,
                                BottomBlankCount = 4,
                                PrintMode = PrintMode.Default,
                                PrinterType = PrinterType.Ticket
                            };
                        }
                        // The three searches run on pool threads. Adding through InvokeAsync puts
                        // each Add on the component's dispatcher, so adds to the plain List are
                        // not done in parallel.
                        await InvokeAsync(() => serachPrinterList.Add(old));
                    }
                    await InvokeAsync(StateHasChanged);
                }, cts.Token);

                // Same as the USB search, but new entries get ConnectType Local.
                Task winTask = Task.Run(async () =>
                {
                    var list = DeviceConverter.GetAllWinPrinter();
                    foreach (var item in list)
                    {
                        var old = printerList.FirstOrDefault(x => x.DeviceId == item.DeviceId);
                        if (old == null)
                        {
                            old = new PrinterViewModel()
                            {
                                PrinterName = item.DeviceName,
                                DeviceId = item.DeviceId,
                                NetPrinterIp = "",
                                PrinterBrand = PrinterBrandType.Default,
                                ConnectType = PrinterConnectType.Local,
                                BottomBlankCount = 4,
                                PrintMode = PrintMode.Default,
                                PrinterType = PrinterType.Ticket
                            };
                        }
                        await InvokeAsync(() => serachPrinterList.Add(old));
                    }
                    await InvokeAsync(StateHasChanged);
                }, cts.Token);

                // Only the inner probes in SearchNetPrinter receive cts.Token; this wrapping task
                // does not.
                Task netTask = Task.Run(async () =>
                {
                    await SearchNetPrinter();
                });

                List<Task> task = new List<Task>()
                {
                    usbTask,winTask,netTask
                };
                // Exceptions from any search, including cancellations, are swallowed. The final
                // re-render still happens and isSerach still gets reset.
                try
                {
                    await Task.WhenAll(task);
                }
                catch (Exception)
                {
                }

                await InvokeAsync(StateHasChanged);
            }, null, () =>
            {
                isSerach = false;
                return Task.CompletedTask;
            });
        }

        private async Task SearchNetPrinter()
        {
            // ips is always empty here, so the machine's own address from WindowsHelper is always
            // used.
            string ips = string.Empty;
            if (string.IsNullOrWhiteSpace(ips))
            {
                ips = WindowsHelper.GetIPAddress();
            }
            var ipPoints = ips.Split('.');
            List<Task> taskList = new List<Task>();

            for (int i = 1; i < 255; i++)
            {
                if (i != ipPoints[3].ToInt())
                {
                    // Copies the loop value so each closure gets its own host number and not the
                    // shared loop variable.
                    var temp = i;

                    Task task = Task.Run(async () =>
                    {
                        var ip = $"{ipPoints[0]}.{ipPoints[1]}.{ipPoints[2]}.{temp.ToInt()}";
                        // Probes the address with message port 9100 and test port 4000.
                        var status = await new DALLALIN.RMS.Print.PrinterService.NetPrinter()
                        {
                            PrinterInfo = new()
                            {
                                NetPrinterIp = ip,
                                NetMsgPort = 9100,
                                PrinterBrand = 0,
                                ConnectType = 1,
                                NetTestPort = 4000
                            }
                        }.GetStatus(2);
                        // Only a host that reports Idle counts as a found printer. Any other
                        // status is dropped without notice.
                        if (status == PrinterStatus.Idle)
                        {
                            // Network hits use the IP as both name and DeviceId. Unlike USB and
                            // Windows devices, they are not matched against printerList.
                            PrinterViewModel printer = new PrinterViewModel()
                            {
                                PrinterName = ip,
                                DeviceId = ip,
                                NetPrinterIp = ip,
                                NetMsgPort = 9100,
                                NetTestPort = 4000,
                                PrinterBrand = PrinterBrandType.Default,
                                ConnectType = PrinterConnectType.Wifi,
                                BottomBlankCount = 4,
                                PrintMode = PrintMode.Default,
                                PrinterType = PrinterType.Ticket
                            };
                            await InvokeAsync(() => serachPrinterList.Add(printer));
                            // Re-renders after each hit, so network printers show up one by one as
                            // they answer.
                            await InvokeAsync(StateHasChanged);
                        }
                    }, cts.Token);

                    taskList.Add(task);
                }
            }

            try
            {
                // Waits for all probes and ignores any failure or cancellation, so one bad host
                // cannot end the sweep early.
                await Task.WhenAll(taskList);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens EditPrinterDialog on the chosen model. Any result except No closes this dialog and
        /// passes that result on to the caller.
        /// </summary>
        private async Task ConfirmPrinter(PrinterViewModel printerVModel)
        {
            var options = new DialogCompOption()
            {
                Title = "确认打印机信息",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>()
                {
                    {nameof(EditPrinterDialog.PrinterVModel), printerVModel }
                }
            };
            var dialogResult = await AlertDialog.ShowDialog<EditPrinterDialog, DialogResult>(options);
            if (dialogResult != DialogResult.No)
            {
                await Close(dialogResult);
            }
        }

        /// <summary>
        /// Opens the dialog for choosing a connection type. As in ConfirmPrinter, any result except
        /// No closes this dialog with that result.
        /// </summary>
        private async Task ManuallyAddPrinter()
        {
            var options = new DialogCompOption()
            {
                Title = "选择打印机连接方式",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>()
            };
            var dialogResult = await AlertDialog.ShowDialog<ChoicePrinterConnectTypeDialog, DialogResult>(options);
            if (dialogResult != DialogResult.No)
            {
                await Close(dialogResult);
            }
        }
    }
}
