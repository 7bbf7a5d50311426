/*
 * Shows a dialog listing USB or driver-installed Windows printers on this machine that are not yet
 * configured, so one can be chosen and added. On init it loads the configured printers from
 * PrintService, then runs SearchPrinter, which scans on a background task for the kind named by
 * PrinterConnectType and keeps only devices whose DeviceId is not already configured. The render
 * tree is built by hand. It has a header, a search bar that shows a searching message or a result
 * count with a re-search button, and then a grid of found printers or empty-state tips. Picking a
 * printer opens EditPrinterDialog, and this dialog closes with that dialog's result unless the
 * result is No.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;

using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Print.PrintModel;
using DALLALIN.RMS.Print.Tool;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ViewModels.Print;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Print.Printer
{
    /// <summary>
    /// Dialog whose result is passed to Close: No from the back button, or whatever
    /// EditPrinterDialog returned when a printer is confirmed.
    /// </summary>
    public class ChoiceUsbOrDrivePrinterDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Scope attribute put on every element and in every markup string, so styles scoped to
        /// this attribute match the hand-built markup.
        /// </summary>
        private const string CssScope = "b-nd2rjwy2rf";

        /// <summary>
        /// Hover text for the help icon in the search bar, handed to the Popover as HTML because
        /// IsHtml is set to true.
        /// </summary>
        private const string SearchTipsHtml =
            "<div>怎样才能搜索到打印机?</div>" +
            "<div>网口打印机: 将网口打印机的IP地址和POS收银机的IP地址设置在同一个网段</div>" +
            "<div>USB打印机: 将USB打印机连接到POS机上</div>" +
            "<div>驱动打印机:在POS机上安装打印机的驱动</div>";

        /// <summary>
        /// Picks which scanner SearchPrinter runs. Usb and Win each start one task; any other value
        /// starts none, so the search finishes at once with zero results and the empty tips appear.
        /// </summary>
        [Parameter]
        public PrinterConnectType PrinterConnectType { get; set; }

        /// <summary>
        /// Printers already configured, loaded once on init; the scan uses it only to filter out
        /// devices whose DeviceId is already set up.
        /// </summary>
        List<PrinterViewModel> printerList = new();
        /// <summary>
        /// Scan results shown in the grid. It is replaced by a new list at the start of each
        /// search, so a re-search never keeps stale entries.
        /// </summary>
        List<PrinterViewModel> serachPrinterList = new();

        /// <summary>
        /// Starts true so the first render shows the searching message rather than the empty tips;
        /// it is set back to false once the search has finished.
        /// </summary>
        bool isSerach = true;
        /// <summary>
        /// Replaced with a new 60-second timeout at the start of every search, including
        /// re-searches, so each search gets its own time limit. A cancelled scan is swallowed
        /// below and the list keeps whatever was collected.
        /// </summary>
        CancellationTokenSource cts = new CancellationTokenSource(1000 * 60);

        /// <summary>
        /// The configured list must be loaded before the search runs, because the scan's DeviceId
        /// filter reads printerList.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            var printers = await Invoke(async () => await PrintService.GetAllPrinterList());

            printerList = printers;

            await SearchPrinter();
            await base.OnInitializedAsync();
        }

        private async Task GoBack()
        {
            await Close(DialogResult.No);
        }

        /// <summary>
        /// Resets the result list, timeout and searching flag, starts the scan for the chosen
        /// connect type, waits for it, and re-renders; the last delegate handed to Invoke then
        /// clears isSerach.
        /// </summary>
        private async Task SearchPrinter()
        {
            await Invoke(async () =>
            {
                // A new list is assigned, not cleared, so the grid drops the previous run's
                // results once it re-renders.
                serachPrinterList = new();
                cts = new CancellationTokenSource(1000 * 60);
                isSerach = true;

                var taskList = new List<Task>();

                #region 启动线程搜索Usb打印机
                if (PrinterConnectType == PrinterConnectType.Usb)
                {
                    var task = Task.Run(async () =>
                    {
                        // Runs on a thread-pool task, so the device query does not hold up the UI
                        // thread.
                        var usbList = DeviceConverter.GetAllUsbPrinter();
                        foreach (var item in usbList)
                        {
                            // A device already in printerList, matched by DeviceId, is skipped.
                            // For example, with configured IDs A and B and found devices A and C,
                            // only C is listed.
                            var temp = printerList.FirstOrDefault(x => x.DeviceId == item.DeviceId);
                            if (temp == null)
                            {
                                // New entries get defaults (unknown brand, 4 blank bottom lines,
                                // bitmap mode, ticket type) that the user can check in
                                // EditPrinterDialog before adding.
                                temp = new PrinterViewModel
                                {
                                    PrinterName = item.DeviceName,
                                    DeviceId = item.DeviceId,
                                    NetPrinterIp = "",
                                    PrinterBrand = PrinterBrandType.Unknown,
                                    ConnectType = PrinterConnectType.Usb,
                                    BottomBlankCount = 4,
                                    PrintMode = PrintMode.Bitmap,
                                    PrinterType = PrinterType.Ticket,
                                };
                                serachPrinterList.Add(temp);
                            }
                        }
                        // StateHasChanged is routed through InvokeAsync because this code runs on
                        // a pool thread, not on the renderer's context.
                        await  InvokeAsync(() =>
                        {
                             StateHasChanged();
                        });
                    }, cts.Token);

                    taskList.Add(task);
                }

                #endregion

                #region 启动线程搜索驱动打印机
                else if (PrinterConnectType == PrinterConnectType.Win)
                {
                    // Same flow as the USB branch, but it lists Windows driver printers and marks
                    // new entries with the Win connect type.
                    var task = Task.Run(async () =>
                     {
                         var winList = DeviceConverter.GetAllWinPrinter();
                         foreach (var item in winList)
                         {
                             // Skips printers already configured, matched by DeviceId as in the
                             // USB scan.
                             var temp = printerList.FirstOrDefault(x => x.DeviceId == item.DeviceId);
                             if (temp == null)
                             {
                                 temp = new PrinterViewModel
                                 {
                                     PrinterName = item.DeviceName,
                                     DeviceId = item.DeviceId,
                                     NetPrinterIp = "",
                                     PrinterBrand = PrinterBrandType.Unknown,
                                     ConnectType = PrinterConnectType.Win,
                                     BottomBlankCount = 4,
                                     PrintMode = PrintMode.Bitmap,
                                     PrinterType = PrinterType.Ticket
                                 };
                                 serachPrinterList.Add(temp);
                             }
                         }
                         await InvokeAsync(() =>
                         {
                             StateHasChanged();
                         });
                     }, cts.Token);

                    taskList.Add(task);
                }
                #endregion

                try
                {
                    // Any exception from the scan task, including cancellation, is caught and
                    // ignored, so the search still ends and shows whatever was collected.
                    await Task.WhenAll(taskList);
                }
                catch (Exception)
                {

                }
                // Re-renders after the wait so the final list is shown even when no scan task ran.
                await InvokeAsync(() =>
                {
                    StateHasChanged();
                });
            }, null, () =>
            {
                // Clearing the flag switches the search bar from the searching message to the
                // count and re-search button, and allows the empty tips to show.
                isSerach = false;
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Opens EditPrinterDialog for the chosen printer. A result other than No closes this
        /// dialog with that result, passing it to the caller; No keeps this dialog open for another
        /// choice.
        /// </summary>
        private async Task ConfirmPrinter(PrinterViewModel printerVModel)
        {
            // The dictionary key must match the parameter name EditPrinterDialog expects for the
            // view model.
            var option = new DialogCompOption()
            {
                Title = "确认打印机信息",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["PrinterVModel"] = printerVModel,
                }
            };

            var result = await AlertDialog.ShowDialog<EditPrinterDialog, DialogResult>(option);
            if (result != DialogResult.No)
            {
                await Close(result);
            }
        }

        /// <summary>
        /// Sequence numbers are fixed per call site, and each helper uses its own range (0–9,
        /// 10–23, 30–58, 60–92, 100–109), so no two call sites share a number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal print-modal");
            builder.AddAttribute(2, "data-flag", nameof(ChoiceUsbOrDrivePrinterDialog));
            builder.AddAttribute(3, CssScope);

            BuildHeader(builder);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__body print-modal__body");
            builder.AddAttribute(6, CssScope);

            BuildSearchBar(builder);

            // The null-conditional makes a null list count as empty, so no grid is drawn.
            if (serachPrinterList?.Count > 0)
            {
                BuildPrinterGrid(builder);
            }

            // The empty tips show only after the search ends with zero results; during a search
            // with no results yet, only the searching message shows.
            if (!isSerach && serachPrinterList.Count == 0)
            {
                BuildEmptyTips(builder);
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Header with a back button that closes with No, the title, and a close button that calls
        /// Close with no result argument.
        /// </summary>
        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-modal__header");
            builder.AddAttribute(12, CssScope);

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "print-modal__btn-back");
            // The back button goes through GoBack, which closes with DialogResult.No.
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
            builder.AddAttribute(16, CssScope);
            builder.AddMarkupContent(17, $"<i class=\"iconfont icon-back\" {CssScope}></i>");
            builder.CloseElement();

            builder.AddMarkupContent(18, $"<div class=\"m-modal__title\" {CssScope}>选择需要添加的打印机</div>");

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "m-modal__close-btn");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddAttribute(22, CssScope);
            builder.AddMarkupContent(23, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Search bar: while isSerach is true it shows the searching message, otherwise the found
        /// count, the re-search button, and a help line with a Popover icon.
        /// </summary>
        private void BuildSearchBar(RenderTreeBuilder builder)
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "print-search");
            builder.AddAttribute(32, CssScope);

            if (isSerach)
            {
                builder.AddMarkupContent(33, $"<div class=\"print-search__result\" {CssScope}><span {CssScope}>正在搜索打印机，请稍等</span></div>");
            }
            else
            {
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "print-search__result");
                builder.AddAttribute(36, CssScope);
                builder.AddMarkupContent(37, $"<span {CssScope}>共搜索到</span>");

                builder.OpenElement(38, "span");
                builder.AddAttribute(39, "class", "print-tips__count");
                builder.AddAttribute(40, CssScope);
                // Shows how many printers are in the current result list.
                builder.AddContent(41, serachPrinterList.Count);
                builder.CloseElement();

                builder.AddMarkupContent(42, $"<span {CssScope}>台打印机</span>");

                builder.OpenElement(43, "div");
                // Re-search starts with a new token, so each run gets its own 60-second
                // limit.
                builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchPrinter));
                builder.AddAttribute(45, CssScope);
                builder.AddMarkupContent(46, $"<i class=\"iconfont icon-refresh\" {CssScope}></i>重新搜索");
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "print-search__tips");
            builder.AddAttribute(49, CssScope);

            builder.OpenElement(50, "span");
            builder.AddAttribute(51, CssScope);
            builder.AddContent(52, "怎样才能搜索到打印机 ");

            // The Popover shows SearchTipsHtml when the question icon inside it is used.
            builder.OpenComponent<Popover>(53);
            builder.AddComponentParameter(54, "Placement", Placement.Bottom);
            builder.AddComponentParameter(55, "IsHtml", true);
            builder.AddComponentParameter(56, "Content", SearchTipsHtml);
            // The child content is only the question icon, wrapped in the Popover as its trigger.
            builder.AddComponentParameter(57, "ChildContent", (RenderFragment)(tip =>
            {
                tip.AddMarkupContent(58, $"<i class=\"iconfont icon-question\" {CssScope}></i>");
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Draws one card per search result, with a connect-type icon, the name, optional tags and
        /// an add button.
        /// </summary>
        private void BuildPrinterGrid(RenderTreeBuilder builder)
        {
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "print-grid");
            builder.AddAttribute(62, CssScope);

            foreach (var item in serachPrinterList)
            {
                // Sequence numbers 63–92 repeat on every loop pass, because they identify the call
                // site, not the item.
                builder.OpenElement(63, "div");
                builder.AddAttribute(64, "class", "printer");
                builder.AddAttribute(65, CssScope);

                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "printer__img");
                builder.AddAttribute(68, CssScope);
                builder.OpenElement(69, "img");
                // The image file name comes from the entry's connect type.
                builder.AddAttribute(70, "src", "/images/print/" + GetPrintConnectTypeIconName(item.ConnectType));
                builder.AddAttribute(71, CssScope);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(72, "div");
                builder.AddAttribute(73, "class", "printer__content");
                builder.AddAttribute(74, CssScope);

                builder.OpenElement(75, "div");
                builder.AddAttribute(76, "class", "printer__name");
                builder.AddAttribute(77, CssScope);
                builder.AddContent(78, item.PrinterName);
                builder.CloseElement();

                // Brand and ticket tags are drawn only for entries with a positive PrinterId.
                if (item.PrinterId > 0)
                {
                    builder.OpenElement(79, "div");
                    builder.AddAttribute(80, "class", "printer__tags");
                    builder.AddAttribute(81, CssScope);

                    builder.OpenElement(82, "span");
                    builder.AddAttribute(83, CssScope);
                    builder.AddContent(84, item.PrinterBrand.GetDescription());
                    builder.CloseElement();

                    // The ticket tag is skipped when its text is null, empty or only whitespace.
                    if (!string.IsNullOrWhiteSpace(item.TicketOutNameStr))
                    {
                        builder.OpenElement(85, "span");
                        builder.AddAttribute(86, CssScope);
                        builder.AddContent(87, item.TicketOutNameStr);
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                }

                builder.CloseElement();

                builder.OpenElement(88, "button");
                builder.AddAttribute(89, "class", "m-btn m-btn--primary printer__btn ");
                // The lambda captures this pass's item, so each add button confirms its own
                // printer.
                builder.AddAttribute(90, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmPrinter(item)));
                builder.AddAttribute(91, CssScope);
                builder.AddContent(92, "添加");
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Empty-state panel with help on finding network, USB and driver printers, and a refresh
        /// button that starts SearchPrinter again.
        /// </summary>
        private void BuildEmptyTips(RenderTreeBuilder builder)
        {
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "search-main");
            builder.AddAttribute(102, CssScope);

            builder.AddMarkupContent(103, $"<div class=\"search-main__title\" {CssScope}>怎样才能搜索到打印机?</div>");
            builder.AddMarkupContent(104,
                $"<div class=\"search-main__desc\" {CssScope}>" +
                $"<div {CssScope}>网口打印机: 将网口打印机的IP地址和POS</div>" +
                $"<div {CssScope}>收银机的IP地址设置在同一个网段</div>" +
                $"<div {CssScope}>USB打印机: 将USB打印机连接到POS机上</div>" +
                $"<div {CssScope}>驱动打印机:在POS机上安装打印机的驱动</div>" +
                "</div>");

            builder.OpenElement(105, "button");
            builder.AddAttribute(106, "class", "m-btn search-main__btn");
            // Refresh runs the same search as the re-search button, with a new list and a new
            // timeout.
            builder.AddAttribute(107, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchPrinter));
            builder.AddAttribute(108, CssScope);
            builder.AddMarkupContent(109, $"<i class=\"iconfont icon-refresh\" {CssScope}></i><div {CssScope}>刷新</div>");
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
