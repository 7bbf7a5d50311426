/*
 * Dialog for printing dish code labels: it loads the enabled label ticket style and the label
 * printers of this terminal, renders a preview image from the style's sample data, and lets the
 * user pick dish specs through a category choice dialog. Print requests turn each picked spec into
 * a print model, render it to printer command bytes through LabelPrintTool, and send them through
 * PrintTaskService. A full run goes through a shared queue, so a second run is refused while
 * labels remain and the stop action can empty it mid-run.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.CommonDialog;
using DALLALIN.RMS.Print;
using DALLALIN.RMS.Print.PrintModel;
using DALLALIN.RMS.Print.Tool;
using System.Collections.Concurrent;
using System.Drawing.Imaging;

namespace DALLALIN.RMS.POS.Pages.Print.Printer
{
    public partial class PrintDishCodeLabelDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// Ids of the dish specs picked in the choice dialog; they are matched against
        /// DishCodeLabelViewModel.Id when printing.
        /// </summary>
        private List<long> checkedDishSpecIds = new List<long>();
        /// <summary>
        /// Copies per selected spec; GetPrintCommands adds each rendered label this many times.
        /// </summary>
        private int printCount = 1;
        private int max = 50;
        private int min = 1;
        private List<BiPrinterInfo> printerInfos = new List<BiPrinterInfo>();
        private List<DishCodeLabelViewModel> dishCodeLabelViews = new List<DishCodeLabelViewModel>();
        /// <summary>
        /// Pending label command sets for a full run; a non-empty queue means a run is still in
        /// progress.
        /// </summary>
        private ConcurrentQueue<List<byte[]>> queue = new ConcurrentQueue<List<byte[]>>();
        /// <summary>
        /// Data URL of the preview image, set by GetPreviewImage.
        /// </summary>
        private string base64Image;
        /// <summary>
        /// Printer used for test and full prints, preset to the first matching printer at startup.
        /// </summary>
        private BiPrinterInfo checkedPrinterInfo;
        /// <summary>
        /// Label ticket style whose ContentJson describes the label layout; null when no enabled
        /// style of the required type exists.
        /// </summary>
        private BmTicketStyleInfo ticketStyle;
        /// <summary>
        /// Replaced by the tool built in GetPreviewImage once a preview has been rendered.
        /// </summary>
        private DALLALIN.RMS.Print.Tool.LabelPrintTool printTool = new LabelPrintTool();
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Picks the first enabled ticket style of this type; if none exists, no preview is
            // drawn and printing later reports that the label is missing.
            ticketStyle = DataCache.Instance.TicketStyles.Where(x => x.TicketStyleType == 503 && x.IsEnable == 1).FirstOrDefault();
            // Only enabled printers of this terminal with the given type and status are offered.
            printerInfos = DALLALIN.RMS.Business.DataCache.Instance.PrinterInfos.Where(x => x.IsEnable == 1 && x.TerminalId == ServiceContext.CurrentRunTerminalInfo.TerminalId
            && x.PrinterType == 3
            && x.PrinterStatus == 1).ToList();
            if (printerInfos.Count > 0)
            {
                checkedPrinterInfo = printerInfos[0];
            }
            try
            {
                // Errors while rendering the preview are only logged, so the dialog still opens
                // without an image.
                if (ticketStyle != null)
                {
                    await GetPreviewImage();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex?.ToString());
            }
        }
        /// <summary>
        /// Renders the style's layout filled with its simulated data to a bitmap and keeps it as a
        /// base64 data URL for display.
        /// </summary>
        private async Task GetPreviewImage()
        {
            LabelTicket ticket = Newtonsoft.Json.JsonConvert.DeserializeObject<LabelTicket>(ticketStyle.ContentJson) ?? new LabelTicket();
            LabelPrintTool printTool = new LabelPrintTool();
            // A width or height under 10 falls back to 40 by 30, for example 8 by 30 becomes 40 by
            // 30; this changes the cached style object itself.
            if (ticketStyle.PaperWidth < 10 || ticketStyle.PaperHeight < 10)
            {
                ticketStyle.PaperWidth = 40;
                ticketStyle.PaperHeight = 30;
            }
            printTool.SetPaperWidth(ticketStyle.PaperWidth, ticketStyle.PaperHeight);
            var rows = new List<LabelPrintRowData>();
            foreach (var item in ticket.Rows)
            {
                string text = "";
                item.Data = item.SimulatedData;
                // A value of 0 puts the title before the data, so title "Price:" and data "12"
                // give "Price:12".
                if (item.IsVisibleTitle == 0)
                {
                    text = item.Title + item.Data;
                }
                else
                {
                    text = item.Data;
                }
                if (item.Pres?.Count > 0)
                {
                    // Each prefix is put in front of the text built so far, so prefixes A then B
                    // on text T give "BAT".
                    foreach (LabelTicketRowPre pre in item.Pres)
                    {
                        pre.Data = pre.SimulatedData;
                        text = pre.Data + text;
                    }
                }
                LabelPrintRowData row = new LabelPrintRowData()
                {
                    Align = item.Style.Align,
                    FontColor = item.Style.FontColor,
                    FontSize = item.Style.FontSize,
                    IsBold = item.Style.IsBold,
                    IsReverseColor = item.Style.IsReverseColor,
                    ImgUrl = item.ImgUrl,
                    Title = item.Title,
                    X = item.X,
                    Y = item.Y,
                    Height = item.Height,
                    Width = item.Width,
                    IsImage = item.RowType == LabelTicketRowType.Image,
                    IsBarcode = item.RowType == LabelTicketRowType.Barcode,
                    IsQrcode = item.RowType == LabelTicketRowType.QrCode,
                    PrintLocation = item.PrintLocation,
                    ExceedWidth = item.ExceedWidth,
                    Data = item.Data,
                    PrintText = text
                };
                rows.Add(row);
            }
            this.printTool = printTool;
            // Passing null as the model makes the tool use the ticket's own data, which the loops
            // above set to the simulated values.
            var printData = printTool.GetPrintData<LabelTicket>(ticket, null);
            var bitmap = await printTool.PrintDataToBitmap(printData, 1);
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // The bitmap is written in its own raw format and the finally block disposes
                    // it even if saving fails.
                    bitmap.Save(ms, bitmap.RawFormat);
                    var imageBytes = ms.ToArray();
                    var base64String = $"data:image/png;base64,{Convert.ToBase64String(imageBytes)}";
                    base64Image = base64String;
                }
            }
            finally
            {
                if (bitmap != null)
                {
                    bitmap.Dispose();
                }
            }
        }
        /// <summary>
        /// Builds the dish spec choice list from the cache, shows it grouped by dish category, and
        /// stores the ids the dialog returns as the new selection.
        /// </summary>
        private async Task OnCheckedDishClick()
        {
            await base.Invoke(async () =>
            {
                var choiceTableViewModels = new List<ChoiceTableViewModel>();
                // Only dishes of the goods property are offered; each of their specs becomes one
                // selectable row.
                var dishModels = DataCache.Instance.DishViewList.Where(x => x.Dish.DishProperty == DALLALIN.RMS.BusinessLogicCommon.Enums.DishPropertyType.Goods) ?? Array.Empty<DishViewModel>();
                var dishTypes = (DataCache.Instance.DishTypes ?? new());
                var dishSpecMaps = DataCache.Instance.DishSpecMaps;
                dishCodeLabelViews = dishModels.SelectMany(x => x.Specs.Select(w => new DishCodeLabelViewModel()
                {
                    Dish = x.Dish,
                    Id = w.Id,
                    DishName = $"{x.Dish.DishName}{(x.Specs.Count > 1 ? $"({w.SpecName})" : "")}",
                    Spec = w,
                })).ToList();
                // Only categories with a non-zero parent are listed, so dishes placed directly in
                // a top-level category cannot be picked.
                foreach (var item in dishTypes.Where(x => x.ParentId != 0L).ToList())
                {
                    choiceTableViewModels.Add(new ChoiceTableViewModel()
                    {
                        Id = item.DishTypeId,
                        Name = item.DishTypeName,
                        ChoiceDatas = dishCodeLabelViews.Where(x => x.Dish.DishTypeId == item.DishTypeId).Select(x => new ChoiceTableViewModel.ChoiceData()
                        {
                            Id = x.Id,
                            IsChecked = checkedDishSpecIds?.Exists(w => w == x.Id) ?? false,
                            Description = "",
                            Name = x.DishName
                        }).ToList()
                    });
                }
                var _option = new DialogCompOption()
                {
                    Title = "",
                    ComponentParamters = new Dictionary<string, object?>()
                    {
                        { "Title", "选择关联的出票菜品" },
                        { "ViewModels", choiceTableViewModels },
                        { "IsShowSerach", true }
                    },
                };
                var result = await AlertDialog.ShowDialog<ChoiceTableDialog, List<ChoiceTableViewModel>>(_option);
                if (result != null)
                {
                    // The new selection is every Id in the returned groups; a null result from a
                    // cancelled dialog keeps the old selection.
                    checkedDishSpecIds = result.SelectMany(x => x.ChoiceDatas).Select(x => x.Id).ToList();
                    StateHasChanged();
                }
            });
        }
        /// <summary>
        /// Prints one label for the first selected spec to check the layout; although
        /// GetPrintCommands returns printCount copies, only the first is sent.
        /// </summary>
        private async Task PrintTestClick()
        {
            if (checkedPrinterInfo == null)
            {
                await AlertDialog.ShowErrorMessage("请选择标签打印机再打印");
                return;
            }
            var infos = dishCodeLabelViews.Where(x => checkedDishSpecIds.Contains(x.Id)).ToList();
            if (infos.Count == 0)
            {
                await AlertDialog.ShowErrorMessage("请选择菜品再打印");
                return;
            }
            // The 50-label limit is checked against one dish, so a test print is refused only when
            // printCount itself exceeds 50.
            var cmds = await GetPrintCommands(new List<DishCodeLabelViewModel>() { infos[0] });
            if (cmds.Count == 0)
            {
                return;
            }
            await PrintTaskService.Instance.PrinterPrint(cmds[0], checkedPrinterInfo);
        }
        /// <summary>
        /// Sends every selected spec printCount times through the queue, one command set at a time.
        /// </summary>
        private async Task StartPrintClick()
        {
            // Refuses a new run while an earlier run still has queued labels.
            if (queue.Count>0)
            {
                await AlertDialog.ShowErrorMessage("打印机还在打印中，等待打印完毕再继续");
                return;
            }
            if (checkedPrinterInfo == null)
            {
                await AlertDialog.ShowErrorMessage("请选择标签打印机再打印");
                return;
            }
            var infos = dishCodeLabelViews.Where(x => checkedDishSpecIds.Contains(x.Id)).ToList();
            if (infos.Count == 0)
            {
                await AlertDialog.ShowErrorMessage("请选择菜品再打印");
                return;
            }
            var cmds = await GetPrintCommands(infos);
            if (cmds.Count == 0)
            {
                return;
            }
            foreach (var item in cmds)
            {
                queue.Enqueue(item);
            }
            await AlertDialog.ShowInfoMessage("已发送打印指令");
            // The printer is captured here, so changing the selection during the run does not
            // redirect labels already queued.
            var printInfo=checkedPrinterInfo;
            // The loop ends when the queue empties, either after the last label or when
            // StopPrintClick clears it; a label already handed to the printer still finishes.
            while (queue.Count > 0)
            {
                if (queue.TryDequeue(out var cmd))
                {
                    await PrintTaskService.Instance.PrinterPrint(cmd, printInfo);
                }
            }
        }
        /// <summary>
        /// Converts the given specs into printer command sets, one per label copy, or returns an
        /// empty list after showing an error.
        /// </summary>
        private async Task<List<List<byte[]>>> GetPrintCommands(List<DishCodeLabelViewModel> dishes)
        {
            // The total label count is limited to 50, so 5 dishes with 10 copies pass while 6
            // dishes with 9 copies (54) are refused.
            if (dishes.Count * printCount > 50)
            {
                await AlertDialog.ShowErrorMessage("一次最多只能打印50张标签");
                return new List<List<byte[]>>();
            }
            var org = DataCache.Instance.Organizations.Where(x => x.OrganizationId == ServiceContext.Current.Shop.OrgId).FirstOrDefault();
            if (ticketStyle == null)
            {
                await AlertDialog.ShowErrorMessage("菜品码标签不存在，请前往后台设置");
                return new List<List<byte[]>>();
            }
            List<List<byte[]>> result = new List<List<byte[]>>();
            var printModels = new List<DishCodeLabelPrintModel>();
            foreach (var item in dishes)
            {
                var text = item.Spec.Barcode;
                DishCodeLabelPrintModel model = new DishCodeLabelPrintModel()
                {
                    DishName = item.DishName,
                    DishDescription = item.Dish.DishDescription,
                    PrintTime = DateTime.Now.ToString("MM-dd HH:mm"),
                    ProductionDate = DateTime.Now.ToString("MM-dd HH:mm"),
                    Producer = ServiceContext.Current.User.UserName,
                    OrgName = ServiceContext.Current.Shop.ShopName,
                    MerchantAddress = org.Address,
                    Phone = org.Mobile,
                    DishBarcode = text,
                    DishQRcode = text,
                    DishBarcodeNumber = item.Spec.Barcode,
                    DishPrice = item.Spec.DishPrice.ToString("0.####"),
                    ShelfLife = item.Dish.ShelfLife,
                    ProducingArea = "",
                    IngredientDescription = "",
                    ProductPromotion = ""
                };
                printModels.Add(model);
            }
            LabelPrintTool printTool = new LabelPrintTool();
            foreach (var item in printModels)
            {
                try
                {
                    printTool.SetPaperType((PrinterPaperType)checkedPrinterInfo.PaperType);
                    // The layout is deserialized again for each label, so every label is filled
                    // from a fresh copy of the ticket.
                    LabelTicket ticket = Newtonsoft.Json.JsonConvert.DeserializeObject<LabelTicket>(ticketStyle.ContentJson) ?? new LabelTicket();
                    var printData = printTool.GetPrintData<LabelTicket>(ticket, item);
                    printTool.BaseTicket = ticket;
                    printTool.PrinterInfo = checkedPrinterInfo;
                    // Printer type 2 selects command template 1, any other type selects 0.
                    int printTemplateType = checkedPrinterInfo.PrinterType == 2 ? 1 : 0;
                    printTool.PosCommands = EscPosCommandHelper.GetCommandByPrinterBrand((DALLALIN.RMS.BusinessLogicCommon.Enums.Print.PrinterBrandType)checkedPrinterInfo.PrinterBrand, printTemplateType, true);
                    printTool.SetPaperType((PrinterPaperType)checkedPrinterInfo.PaperType);
                    var cmd = new List<byte[]>();
                    // Blank lines after a label are capped at 20, so a setting of 35 feeds 20
                    // lines.
                    int extendLines = checkedPrinterInfo.BottomBlankCount > 20 ? 20 : checkedPrinterInfo.BottomBlankCount;
                    int mode = checkedPrinterInfo.PrintMode;
                    cmd = await printTool.PrintDataToByte(printData, mode, extendLines);
                    // The same command list is added once per copy rather than rendered again.
                    for (int i = 0; i < printCount; i++)
                    {
                        result.Add(cmd);
                    }

                }
                catch (Exception)
                {
                }
            }
            return result;
        }
        /// <summary>
        /// Empties the queue so the loop in StartPrintClick stops after the label being sent now.
        /// </summary>
        private async Task StopPrintClick()
        {
            queue.Clear();
            await AlertDialog.ShowInfoMessage("已停止打印");
        }
        #region Model
        /// <summary>
        /// One selectable dish spec; Id is the spec id and DishName already carries the spec suffix
        /// when the dish has several specs.
        /// </summary>
        public class DishCodeLabelViewModel
        {
            public DishModel Dish { get; set; }
            public DishSpecViewModel Spec { get; set; }
            public long Id { get; set; }
            public string DishName { get; set; }
        }
        #endregion
    }
}
