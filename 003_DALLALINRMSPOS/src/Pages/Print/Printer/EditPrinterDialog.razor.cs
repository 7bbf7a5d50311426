/*
 * Code-behind for a Blazor dialog that edits one printer's settings, held in the PrinterViewModel
 * parameter. On start it loads the enum option lists and narrows the paper-type choices to the
 * current printer type. The Set* handlers write the user's picks straight into the view model, and
 * changing the printer type redoes that narrowing. Saving checks the name and, for LAN printers,
 * the IP, then sends the model to the remote API and stores the returned record locally. With
 * isNext it then opens ChoiceTicketOutDialog. A test print builds a printer record from the
 * unsaved model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.CommonDialog;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Print.Printer
{
    public partial class EditPrinterDialog
    {
        /// <summary>
        /// This object is edited in place: every handler writes into it, and it is handed on to the
        /// child dialogs as the same instance.
        /// </summary>
        [Parameter]
        public PrinterViewModel PrinterVModel { get; set; }

        private List<PrintMode> printModeList { get; set; }

        private List<PrinterBrandType> printerBrandList { get; set; } = new List<PrinterBrandType>();

        private List<PrinterType> printerTypeList { get; set; } = new List<PrinterType>();

        /// <summary>
        /// Paper types offered for the selected printer type, a subset of allPrinterPaperTypeList
        /// rebuilt by GetPrinterTypeList.
        /// </summary>
        private List<PrinterPaperType> printerPaperTypeList { get; set; } = new List<PrinterPaperType>();

        private List<PrinterPaperType> allPrinterPaperTypeList { get; set; } = new List<PrinterPaperType>();

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // A PrinterId of zero or less marks a printer not yet saved, so it gets a default
            // paper type. GetPrinterTypeList below may still replace that default if the printer
            // type does not allow it.
            if (PrinterVModel.PrinterId <= 0)
            {
                PrinterVModel.PaperType = PrinterPaperType.Paper80;
            }
            printerBrandList = EnumUtil.GetEnumList<PrinterBrandType>();
            printerTypeList = EnumUtil.GetEnumList<PrinterType>();
            allPrinterPaperTypeList = EnumUtil.GetEnumList<PrinterPaperType>();
            printModeList = EnumUtil.GetEnumList<PrintMode>();
            // This must follow the loading of allPrinterPaperTypeList, because the filter reads
            // from it.
            GetPrinterTypeList(PrinterVModel.PrinterType);
        }

        private void SetPrintBrand(PrinterBrandType printerBrand)
        {
            PrinterVModel.PrinterBrand = printerBrand;
        }

        private void SetPrinterType(PrinterType printerType)
        {
            PrinterVModel.PrinterType = printerType;
            // Refiltering here keeps the paper choices and PaperType in step with the new type.
            GetPrinterTypeList(printerType);
        }

        /// <summary>
        /// Picks the paper types allowed for a printer type by enum value range. For example, a
        /// value of 150 passes the thermal filter, and a value of 210 passes the label filter. For
        /// any other printer type the previous list is kept unchanged.
        /// </summary>
        private void GetPrinterTypeList(PrinterType printerType)
        {
            switch (printerType)
            {
                case PrinterType.ThermalPrinter:
                    printerPaperTypeList = allPrinterPaperTypeList.Where(x => (int)x >= 100 && (int)x < 200).ToList();
                    break;
                case PrinterType.NeedlePrinter:
                    printerPaperTypeList = allPrinterPaperTypeList.Where(x => x == PrinterPaperType.Paper76).ToList();
                    break;
                case PrinterType.LableA4Printer:
                    printerPaperTypeList = allPrinterPaperTypeList.Where(x => (int)x >= 200 && (int)x < 300).ToList();
                    break;
            }
            // If the current paper type is not allowed for this printer type, it is replaced by
            // the last entry of the filtered list. This keeps the model from holding a paper type
            // that the dropdown cannot show.
            if (!printerPaperTypeList.Contains(PrinterVModel.PaperType))
            {
                PrinterVModel.PaperType = printerPaperTypeList[printerPaperTypeList.Count - 1];
            }
        }

        private void SetPrinterPaperType(PrinterPaperType printerPaper)
        {
            PrinterVModel.PaperType = printerPaper;
        }

        private void SetPrintMode(PrintMode printMode)
        {
            PrinterVModel.PrintMode = printMode;
        }

        private async Task SavePrinterNextStep(bool isNext = false)
        {
            if (string.IsNullOrWhiteSpace(PrinterVModel.PrinterName))
            {
                await AlertDialog.ShowErrorMessage("打印机名称不能为空");
                return;
            }
            // TerminalId is set, and the printer enabled, only for new records. An edited printer
            // keeps the terminal it was saved under and its enabled state.
            if (PrinterVModel.PrinterId <= 0)
            {
                PrinterVModel.TerminalId = ServiceContext.CurrentRunTerminalInfo.TerminalId;
                PrinterVModel.IsEnable = 1;
            }
            // DeviceId is copied from the IP before the IP is checked, so it is overwritten even
            // when the save stops on an empty IP.
            if (PrinterVModel.ConnectType == PrinterConnectType.LAN)
            {
                PrinterVModel.DeviceId = PrinterVModel.NetPrinterIp;
                if (string.IsNullOrWhiteSpace(PrinterVModel.NetPrinterIp))
                {
                    await AlertDialog.ShowErrorMessage("ip地址不能为空");
                    return;
                }
            }
            await InvokeInLoading(async () =>
            {
                try
                {
                    // The remote API save comes first. Only a non-null result is then copied back
                    // and stored locally.
                    BiPrinterInfo printer = await new PrinterApi().SavePrinter(PrinterVModel);
                    if (printer != null)
                    {
                        // Copying the new PrinterId back makes a later save in this dialog skip
                        // the new-record branch above.
                        PrinterVModel.PrinterId = printer.PrinterId;
                        PrinterVModel.OrgId = printer.OrgId;
                        await PrintService.SavePrinter(printer);
                        await AlertDialog.ShowInfoMessage("保存成功");
                    }
                    else
                    {
                        await AlertDialog.ShowErrorMessage("保存失败");
                        isNext = false;
                    }
                }
                catch (Exception ex)
                {
                    LogUtil.Error("EditPrinterDialog.SavePrinterNextStep：" + ex);
                    await AlertDialog.ShowErrorMessage("保存异常：" + ex.Message);
                    // A failed save clears isNext, so the routing dialog does not open for an
                    // unsaved printer. A null result with no exception clears isNext as well.
                    isNext = false;
                }
            }, "加载中，请稍候...", null, null, 0);
            // isNext is false here when it was passed as false, when the API returned null, or
            // when an exception was thrown.
            if (!isNext)
            {
                return;
            }
            string title = "选择打印方案";
            DialogCompOption option = new DialogCompOption
            {
                Title = title,
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    ["PrinterVModel"] = PrinterVModel
                }
            };
            DialogResult result = await AlertDialog.ShowDialog<ChoiceTicketOutDialog, DialogResult>(option);
            // Any result other than No closes this dialog and passes that result on. On No, this
            // dialog stays open for more edits.
            if (result != DialogResult.No)
            {
                await Close(result);
            }
        }

        private async Task Back()
        {
            await Close(DialogResult.No);
        }

        private async Task SetStandbyPrinter()
        {
            DialogCompOption option = new DialogCompOption
            {
                Title = "选择备用打印机",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    ["PrinterVModel"] = PrinterVModel
                }
            };
            // The same view model instance is passed in, and the returned result is not used.
            await AlertDialog.ShowDialog<StandbyPrinterDialog, DialogResult>(option);
        }

        private async Task SetIpClick()
        {
            DialogCompOption option = new DialogCompOption
            {
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    ["Ip"] = PrinterVModel.NetPrinterIp
                }
            };
            string ip = await AlertDialog.ShowDialog<IpInputDialog, string>(option);
            // A null return leaves the current IP unchanged.
            if (ip != null)
            {
                PrinterVModel.NetPrinterIp = ip;
            }
        }

        private async Task PrintTest()
        {
            if (PrinterVModel.ConnectType == PrinterConnectType.LAN)
            {
                PrinterVModel.DeviceId = PrinterVModel.NetPrinterIp;
                if (string.IsNullOrWhiteSpace(PrinterVModel.NetPrinterIp))
                {
                    await AlertDialog.ShowErrorMessage("ip地址不能为空");
                    return;
                }
            }
            // The record is built from the current, possibly unsaved, edits. Detection is fixed on
            // and opening the cash box is fixed off for the test.
            BiPrinterInfo printerInfo = new BiPrinterInfo
            {
                PrinterId = PrinterVModel.PrinterId,
                BeepCount = PrinterVModel.BeepCount,
                BottomBlankCount = PrinterVModel.BottomBlankCount,
                ConnectType = (int)PrinterVModel.ConnectType,
                IsDetection = 1,
                IsOpenCashBox = 0,
                NetPrinterIp = PrinterVModel.NetPrinterIp,
                PaperType = (int)PrinterVModel.PaperType,
                PrinterBrand = (int)PrinterVModel.PrinterBrand,
                PrinterName = PrinterVModel.PrinterName,
                OffsetX = PrinterVModel.OffsetX,
                OffsetY = PrinterVModel.OffsetY,
                IsReversePrint = PrinterVModel.IsReversePrint,
                PrinterStatus = (int)PrinterVModel.PrinterStatus,
                PrinterType = (int)PrinterVModel.PrinterType,
                PrintMode = (int)PrinterVModel.PrintMode,
                StandbyPrinterId = PrinterVModel.StandbyPrinterId,
                NetMsgPort = PrinterVModel.NetMsgPort,
                NetTestPort = PrinterVModel.NetTestPort,
                RetryCount = PrinterVModel.RetryCount,
                TerminalId = PrinterVModel.TerminalId,
                DeviceId = PrinterVModel.DeviceId,
                ModifiedOn = DateTime.Now,
                ModifiedBy = ServiceContext.Current.User.StaffId,
                IsEnable = PrinterVModel.IsEnable
            };
            // Whatever message the print service returns is shown as info, whether or not the test
            // succeeded.
            string message = await PrintTaskService.Instance.PrintTestData(printerInfo);
            await AlertDialog.ShowInfoMessage(message);
        }
    }
}
