/*
 * Loads expiry-label print records for a date range and sorts them onto three boards (expired,
 * warning, normal) by their ExpiredStatus. The user ticks records on these boards, then voids
 * them, marks them used up, or reprints them on a label printer. Start-up reads the expiry label
 * ticket style and this terminal's label printers from DataCache, picks the first printer, fetches
 * the records, and builds a preview image of the label. Each board list holds the same
 * MaterialPrintRecord instances as allRecords, so a tick made on a board is seen by every action
 * that filters allRecords. The render tree is written by hand with fixed sequence numbers. Each
 * board sits in its own region, and a successful void or use-up refetches the records, which
 * clears every tick.
 */
using BootstrapBlazor.Components;
using Flurl.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Expiry;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Expiry;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.CommonDialog;
using DALLALIN.RMS.POS.Pages.Expiry;
using DALLALIN.RMS.POS.Pages.Print;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.Print;
using DALLALIN.RMS.Print.PrintModel;
using DALLALIN.RMS.Print.Tool;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Expiry;
using DALLALIN.RMS.Models.ResponseModel.Expiry;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq.Expressions;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Expiry.ExpiryBoard;

/// <summary>
/// 效期看板
/// </summary>
public class ExpiryBoardPage : BasePage
{
    /// <summary>
    /// Attribute name added to every element and to every raw markup fragment so the page's scoped
    /// stylesheet selectors match. The same literal is repeated inside the markup strings below, so
    /// changing this constant alone would leave those fragments unstyled.
    /// </summary>
    private const string CssScope = "b-wwf7ajb8ae";

    /// <summary>
    /// Replaced by a freshly sized tool every time GetPreviewImage runs, so its initial instance is
    /// only used until the first preview is built.
    /// </summary>
    private LabelPrintTool printTool = new();
    /// <summary>
    /// Used for the record query and for the void and used-up calls; the page keeps one instance
    /// for its lifetime.
    /// </summary>
    private ExpiryService service = new ExpiryService();

    /// <summary>
    /// allRecords holds every fetched record. The next three lists hold the same instances split by
    /// ExpiredStatus 0, 1 and 2. A record with any other status sits only in allRecords, appears on
    /// no board, and so can never be ticked.
    /// </summary>
    List<MaterialPrintRecord> allRecords = new();
    List<MaterialPrintRecord> normalRecords = new();
    List<MaterialPrintRecord> expiriedRecords = new();
    List<MaterialPrintRecord> warningRecords = new();
    /// <summary>
    /// Enabled label printers of the current terminal whose PrinterStatus is 1; rebuilt by InitData
    /// and shown as choices in CheckedPrintClick.
    /// </summary>
    List<BiPrinterInfo> printerInfos = new List<BiPrinterInfo>();

    /// <summary>
    /// Data URL of the label preview; stays null until GetPreviewImage succeeds.
    /// </summary>
    public string? base64Image;
    /// <summary>
    /// Null when the cache holds no style of the expiry label ticket type; in that case no preview
    /// is built.
    /// </summary>
    BmTicketStyleInfo ticketStyle;
    /// <summary>
    /// Printer that reprints go to. ReprintClick refuses to print while it is null, and the setting
    /// panel shows the not-set warning with a go-set button instead of the printer name.
    /// </summary>
    BiPrinterInfo checkedPrinterInfo;
    /// <summary>
    /// Copies per label. The input limits it to 1 to 20, and ReprintClick also caps records times
    /// copies at 50.
    /// </summary>
    int printCount = 1;
    /// <summary>
    /// Which quick date tab is highlighted: 1 is today, 2 is tomorrow. The reset tab passes 0, and
    /// 0 highlights nothing.
    /// </summary>
    int timeType;

    /// <summary>
    /// Query sent to the service. The default window runs from 30 days before to 30 days after page
    /// creation, keeping the time of day. SelectTimeType 0 filters by expiry time and 1 by opening
    /// time, per the header dropdown. MaterialName is bound to the search box.
    /// </summary>
    ExpiryMaterialBatchPrintRecordListParamModel param = new ExpiryMaterialBatchPrintRecordListParamModel()
    {
        BeginTime = DateTime.Now.AddDays(-30),
        EndTime = DateTime.Now.AddDays(30),
        SelectTimeType = 0
    };
    /// <summary>
    /// Each flag drives the select-all switch of one board. A single tick recomputes it; flipping
    /// the switch writes it to every record of that board.
    /// </summary>
    bool normalCheckedAll;
    bool expiriedCheckedAll;
    bool warningCheckedAll;

    /// <summary>
    /// Base initialisation runs first so that whatever the base page prepares is ready before
    /// InitData touches the cache and dialogs.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await InitData();
    }

    /// <summary>
    /// Shared set-up, also re-run by GoSetPrint after the printer manager closes so that newly
    /// added printers appear. Records are fetched before the preview, and preview errors are only
    /// logged, so a broken template never hides the boards.
    /// </summary>
    async Task InitData()
    {
        await Invoke(async () =>
        {
            // The first cached style of the expiry label ticket type wins; the result is null when
            // there is none.
            ticketStyle = DataCache.Instance.TicketStyles.FirstOrDefault(x => x.TicketStyleType == (int)BusinessLogicCommon.Enums.PrintTicketType.果蜂效期贴标签小票);

            // A printer must pass all four tests: enabled, bound to the running terminal, of label
            // type, and PrinterStatus equal to 1.
            printerInfos = DataCache.Instance.PrinterInfos.Where(x => x.IsEnable == (int)BusinessLogicCommon.Enums.EnableStatusEnum.启用 && x.TerminalId == ServiceContext.CurrentRunTerminalInfo.TerminalId && x.PrinterType == (int)BusinessLogicCommon.Enums.Print.PrinterType.Label && x.PrinterStatus==1).ToList();

            // When no printer matches, checkedPrinterInfo keeps whatever value it already had;
            // otherwise the first match becomes the default, replacing any earlier pick.
            if (printerInfos.Count > 0)
            {
                checkedPrinterInfo = printerInfos[0];
            }

            await GetPrintRecord();

            // Bad template JSON or a failed image step ends up here and is written to the log,
            // leaving base64Image at its previous value.
            try
            {
                if (ticketStyle != null)
                {
                    await GetPreviewImage();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex?.ToString());
            }
        });
    }

    /// <summary>
    /// 跳转到打印管理
    /// </summary>
    /// <param name="printNav"></param>
    /// <returns></returns>
    async Task ToPrinterManage(PrintNavEnum printNav)
    {
        // Opens the print management dialog full screen. CurrentNav chooses the tab it opens on,
        // and the expiry label ticket type is passed so that the dialog works with this label
        // kind.
        var option = new DialogCompOption()
        {
            Size = BootstrapBlazor.Components.Size.Large,
            FullScreen = true,
            ModalClass = "m-bs-fullscreen-modal",
            ComponentParamters = new Dictionary<string, object>()
            {
                { "CurrentNav", printNav },
                { "SelectType", 1 },
                { "PrintTicketType", BusinessLogicCommon.Enums.PrintTicketType.果蜂效期贴标签小票 },
            }
        };

        // The dialog result is not used; callers that need fresh data reload it themselves, as
        // GoSetPrint does.
        await AlertDialog.ShowDialog<PrintIndexDialog, DialogResult>(option);
    }

    /// <summary>
    /// Runs the query with whatever dates, time type and name are in param at that moment; the date
    /// pickers and search box only store values, and fetching happens here.
    /// </summary>
    private async Task SearchClick()
    {
        await GetPrintRecord();
    }

    /// <summary>
    /// Quick date filters. Called at 15:00, type 1 sets the window to midnight today through
    /// midnight tomorrow, and type 2 sets it to midnight tomorrow through midnight the day after.
    /// Both force SelectTimeType back to expiry time. Any other type restores now minus and plus 30
    /// days, with the time of day kept, and leaves SelectTimeType as it was. Every branch ends with
    /// a refetch.
    /// </summary>
    private async Task SetTimeClick(int type)
    {
        timeType = type;

        if (timeType == 1)
        {
            param.SelectTimeType = 0;

            param.BeginTime = DateTime.Now.Date;
            param.EndTime = DateTime.Now.Date.AddDays(1);
        }
        else if (timeType == 2)
        {
            param.SelectTimeType = 0;

            param.BeginTime = DateTime.Now.Date.AddDays(1);
            param.EndTime = DateTime.Now.Date.AddDays(2);
        }
        else
        {
            param.BeginTime = DateTime.Now.AddDays(-30);
            param.EndTime = DateTime.Now.AddDays(30);
        }

        await GetPrintRecord();
    }

    /// <summary>
    /// 获取打印记录
    /// </summary>
    /// <returns></returns>
    private async Task GetPrintRecord()
    {
        // Refills all four lists from the service inside the base page's loading wrapper. If the
        // call throws, the error message is shown and the code continues with an empty list, so
        // every board is emptied instead of showing stale records.
        await InvokeInLoading(async () =>
        {
            List<ExpiryMaterialBatchPrintRecordResponse> records = new List<ExpiryMaterialBatchPrintRecordResponse>();

            try
            {
                records = await service.GetExpiryMaterailBatchPrintRecord(param);
            }
            catch (Exception ex)
            {
                await AlertDialog.ShowErrorMessage(ex.Message ?? "");
            }

            // A null reply from the service is treated the same as no records.
            if(records == null)
            {
                records = new List<ExpiryMaterialBatchPrintRecordResponse>();
            }

            // Fresh list instances replace the old ones, so no tick and no old record survives a
            // reload.
            normalRecords = new List<MaterialPrintRecord>();
            warningRecords = new List<MaterialPrintRecord>();
            expiriedRecords = new List<MaterialPrintRecord>();
            allRecords = new List<MaterialPrintRecord>();

            foreach (var i in records)
            {
                // Copies the response into the page's own record type. The int ExpiryTimeType is
                // cast to the enum, and the response's RemainingTime is stored as ReminderTime.
                var record = new MaterialPrintRecord
                {
                    BatchId = i.BatchId,
                    ExpiryTime = i.ExpiryTime,
                    ExpirationTime = i.ExpirationTime,
                    MaterialId = i.MaterialId,
                    ExpiryTimeType = (ExpiryTimeType)i.ExpiryTimeType,
                    MaterialName = i.MaterialName,
                    RemainingStr = i.RemainingStr,
                    RuleNameStr = i.RuleNameStr,
                    MaterialCount = i.MaterialCount,
                    MaterialRuleId = i.MaterialRuleId,
                    PrintTime = i.PrintTime,
                    ReminderTime = i.RemainingTime,
                    WarningTime = i.WarningTime
                };

                // Status 0 goes to the normal board, 1 to the warning board and 2 to the expired
                // board. The checks are independent ifs, but a single status value can match at
                // most one of them.
                if (i.ExpiredStatus == 0)
                {
                    normalRecords.Add(record);
                }

                if (i.ExpiredStatus == 1)
                {
                    warningRecords.Add(record);
                }

                if (i.ExpiredStatus == 2)
                {
                    expiriedRecords.Add(record);
                }

                // Every record goes into allRecords whatever its status; the actions and the
                // selected-card count all read from this list.
                allRecords.Add(record);
            }
        });
    }

    /// <summary>
    /// Builds the label preview from the ticket style's JSON template filled with each row's sample
    /// data. The rows of label are changed in place, with SimulatedData copied into Data, and label
    /// itself is what GetPrintData receives. The resulting bitmap is encoded into base64Image.
    /// </summary>
    private async Task GetPreviewImage()
    {
        // A template that deserialises to null is replaced by an empty ticket, which then has no
        // rows to walk.
        LabelTicket label = JsonConvert.DeserializeObject<LabelTicket>(ticketStyle.ContentJson) ?? new LabelTicket();

        LabelPrintTool labelToAdd = new LabelPrintTool();
        // Either side below 10 resets both sides. For example, width 5 and height 30 become 40 by
        // 30. The new size is written back onto the ticketStyle object.
        if (ticketStyle.PaperWidth<10||ticketStyle.PaperHeight<10)
        {
            ticketStyle.PaperWidth = 40; 
            ticketStyle.PaperHeight = 30;
        }

        labelToAdd.SetPaperWidth(ticketStyle.PaperWidth, ticketStyle.PaperHeight);

        List<LabelPrintRowData> rows = new();

        foreach (var item in label.Rows)
        {
            string text = "";
            item.Data = item.SimulatedData;
            // An IsVisibleTitle of 0 puts the title in front of the data. For example, title
            // "Name:" and data "Milk" give "Name:Milk"; any other value gives "Milk" alone.
            if (item.IsVisibleTitle == 0)
            {
                text = item.Title + item.Data;
            }
            else
            {
                text = item.Data;
            }

            // Each prefix is placed in front of the text built so far, so the last one ends up
            // first. Prefixes A then B around text T give "BAT".
            if (item.Pres?.Count > 0)
            {
                foreach (var pre in item.Pres)
                {
                    pre.Data = pre.SimulatedData;
                    text = pre.Data + text;
                }
            }

            // Copies layout and style from the template row. The three Is flags are derived from
            // RowType, so at most one of image, barcode and QR code is true.
            LabelPrintRowData rowData = new LabelPrintRowData()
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
                IsImage = item.RowType == LabelTicketRowType.图片,
                IsBarcode = item.RowType == LabelTicketRowType.Barcode,
                IsQrcode = item.RowType == LabelTicketRowType.Qrcode,
                PrintLocation = item.PrintLocation,
                ExceedWidth = item.ExceedWidth,
                Data = item.Data,
                PrintText = text
            };

            rows.Add(rowData);
        }

        // Replaces the page's tool with the newly sized one, so later calls on printTool use the
        // current paper size.
        this.printTool = labelToAdd;

        BasePrintData? printData = this.printTool.GetPrintData(label);

        Bitmap? image = await this.printTool.PrintDataToBitmap(printData, 1);

        // The bitmap is disposed in finally, whether or not encoding and saving succeed.
        try
        {
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, image.RawFormat);
                byte[] imageBytes = ms.ToArray();
                // The bytes are wrapped as a data URL so that the value can be used directly as an
                // image source in markup.
                string client = $"data:image/png;base64,{Convert.ToBase64String(imageBytes)}";

                base64Image = client;
            }
        }
        finally
        {
            image?.Dispose();
        }

    }

    /// <summary>
    /// Lets the user switch the label printer. The dialog gets every printer with the current one
    /// pre-checked. When the dialog returns a list, the first checked entry decides the printer. A
    /// list with nothing checked gives a null id, no printer matches it, and the selection becomes
    /// null, so the not-set warning appears. A null result, such as a cancel, keeps the current
    /// printer. With no printers nothing happens.
    /// </summary>
    private async Task CheckedPrintClick()
    {
        if(printerInfos.Count>0)
        {
            var itemList = new List<SingleChoiceViewModel>();

            foreach (var item in printerInfos)
            {
                itemList.Add(new SingleChoiceViewModel
                {
                    Id = item.PrinterId,
                    IsChecked = checkedPrinterInfo?.PrinterId == item.PrinterId,
                    Name = item.PrinterName
                });
            }

            var option = new DialogCompOption()
            {
                Title = "",
                ComponentParamters = new Dictionary<string, object>()
                {
                    { "Title", "选择标签打印机" },
                    { "ListViewModels", itemList },
                }
            };

            var result = await AlertDialog.ShowDialog<SingleChoiceDialog, List<SingleChoiceViewModel>>(option);

            if (result != null)
            {
                var printId = result.Where(x => x.IsChecked).FirstOrDefault()?.Id;
                checkedPrinterInfo = printerInfos.FirstOrDefault(x => x.PrinterId == printId);
            }
        }
      

        await Task.CompletedTask;
    }

    /// <summary>
    /// Runs after the board's switch has already stored the new flag, and copies that flag onto
    /// every record of the normal board.
    /// </summary>
    async Task NormalCheckedAllClick()
    {
        foreach (var item in normalRecords)
        {
            item.IsChecked = normalCheckedAll;
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// Same as the normal board's select-all, applied to the expired board's records.
    /// </summary>
    async Task ExpiriedCheckedAllClick()
    {
        foreach (var item in expiriedRecords)
        {
            item.IsChecked = expiriedCheckedAll;
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// Same as the normal board's select-all, applied to the warning board's records.
    /// </summary>
    async Task WarningCheckedAllClick()
    {
        foreach (var item in warningRecords)
        {
            item.IsChecked = warningCheckedAll;
        }

        await Task.CompletedTask;
    }

    /// <summary>
    /// Toggles one record, then sets the board flag to true only when no record is left unticked.
    /// With three records of which two are ticked, ticking the third sets the flag to true, and
    /// unticking any one sets it back to false.
    /// </summary>
    async Task NormalCheckedClick(MaterialPrintRecord record)
    {
        record.IsChecked = !record.IsChecked;

        normalCheckedAll = !normalRecords.Exists(x => !x.IsChecked);

        await Task.CompletedTask;
    }

    /// <summary>
    /// Expired-board counterpart of the single toggle; keeps expiriedCheckedAll in step with the
    /// records.
    /// </summary>
    async Task ExpiriedCheckedClick(MaterialPrintRecord record)
    {
        record.IsChecked = !record.IsChecked;

        expiriedCheckedAll = !expiriedRecords.Exists(x => !x.IsChecked);

        await Task.CompletedTask;
    }

    /// <summary>
    /// Warning-board counterpart of the single toggle; keeps warningCheckedAll in step with the
    /// records.
    /// </summary>
    async Task WarningCheckedClick(MaterialPrintRecord record)
    {

        record.IsChecked = !record.IsChecked;

        warningCheckedAll = !warningRecords.Exists(x => !x.IsChecked);

        await Task.CompletedTask;
    }

    /// <summary>
    /// 废弃
    /// </summary>
    /// <returns></returns>
    async Task InvalidClick()
    {
        // Status 1 selects the void call in UpdateRecordStatus.
        await UpdateRecordStatus(1);
    }

    /// <summary>
    /// 用完
    /// </summary>
    /// <returns></returns>
    async Task UseupClick()
    {
        // Status 2 selects the used-up call in UpdateRecordStatus.
        await UpdateRecordStatus(2);
        await Task.CompletedTask;
    }

    /// <summary>
    /// Shared flow for void and used up. It gathers ticked records from all three boards through
    /// allRecords and asks for a quantity per batch, from 1 up to the batch's MaterialCount and
    /// defaulting to the full count. It then sends batch id and quantity pairs. For example, a
    /// batch of 5 set to 2 sends Num 2. A null dialog result, such as a cancel, sends nothing.
    /// </summary>
    private async Task UpdateRecordStatus(int status)
    {
        var recordList = allRecords.Where(x => x.IsChecked).ToList();

        if (recordList.Count <= 0)
        {
            await AlertDialog.ShowErrorMessage("请勾选物料");
            return;
        }

        // One quantity row per ticked record, keyed by BatchId so that the dialog's reply can be
        // mapped back to the batch.
        var itemList = recordList.Select(x => new MaterialNumViewModel
        {
          Description= x.RuleNameStr,
          MaxNum= x.MaterialCount,
          MinNum=1,
          Id=x.BatchId,
          Name=x.MaterialName,
          Num= x.MaterialCount,

        }).ToList();

        var option = new DialogCompOption()
        {
            Title = "",
            ComponentParamters = new Dictionary<string, object>()
                {
                    { "ViewModels", itemList },
                }
        };

        var listResult = await AlertDialog.ShowDialog<SetMaterialNumDialog, List<MaterialNumViewModel>>(option);

        if (listResult != null)
        {
            // This local param hides the page's field of the same name inside this block; the
            // reload below still uses the field.
            var param = listResult.Select(x => new ExpiryBatchOperationParamModel
            {
                BatchId=x.Id,
                Num=x.Num,
            }).ToList();

            try
            {
                // Status values other than 1 or 2 call neither service method but still reload the
                // records.
                if (status==1)
                {
                    await service.InvalidPrintRecord(param);
                    await AlertDialog.ShowInfoMessage("作废成功");
                }

                if(status==2)
                {
                    await service.UseupPrintRecord(param);
                    await AlertDialog.ShowInfoMessage("提交成功");
                }

                // Reloads after a successful call so that the boards show the new counts; this
                // also drops every tick.
                await GetPrintRecord();
            }
            catch (Exception ex)
            {
                // Shows the whole exception text, not just its message, in the error dialog.
                await AlertDialog.ShowErrorMessage(ex?.ToString() ?? "");
            }
        }
    }

    /// <summary>
    /// 补打
    /// </summary>
    /// <returns></returns>
    private async Task ReprintClick()
    {
        // Checks run in this order: printer chosen, at least one record ticked, total labels
        // within 50. Nothing is queued unless all three pass.
        if (checkedPrinterInfo == null)
        {
            await AlertDialog.ShowErrorMessage("请选择标签打印机再打印");
            return;
        }

        var recordList = allRecords.Where(x => x.IsChecked).ToList();

        if (recordList.Count <= 0)
        {
            await AlertDialog.ShowErrorMessage("请勾选物料");
            return;
        }

        // Total labels equal ticked records times copies. Ten records at 5 copies make 50 and are
        // allowed; at 6 copies they make 60 and are rejected.
        if (recordList.Count * printCount > 50)
        {
            await AlertDialog.ShowErrorMessage("一次性打印数量最多50张");
            return;
        }

        // The current shop's organisation from the cache supplies the address and phone printed on
        // every label.
        BiOrganizationInfo org = DataCache.Instance.Organizations.FirstOrDefault(x => x.OrganizationId == ServiceContext.Current.Shop.OrgId);

        var itemList = new List<ExpiryLabelPrintModel>();

        foreach (var item in recordList)
        {
            var model = new ExpiryLabelPrintModel
            {
                OrgName = ServiceContext.Current.Shop.ShopName,
                OperatorName = ServiceContext.Current.User.DisplayName,
                MerchantAddress = org.Address,
                MaterialName = item.MaterialName,
                ExpirationTime = item.ExpirationTime.ToString("yyyy-MM-dd HH:mm"),
                ReminderTime = item.WarningTime > 0 ? item.ReminderTime.ToString("yyyy-MM-dd HH:mm") : "",
                Phone = org.Mobile,
                PrintTime = item.PrintTime.ToString("yyyy-MM-dd HH:mm"),
                RuleName = item.RuleNameStr,
                ShelfLife = $"{item.ExpiryTime}{item.ExpiryTimeType.GetDescription()}",
                MaterialBarcode = new EncodeBarcodeRule(item.MaterialRuleId).ExpiryMaterialBarcode,
            };

            itemList.Add(model);
        }

        // One print service gathers a task for every label, each carrying printCount copies for
        // the chosen printer. BatchSaveRecord is then called once, after every task has been
        // added.
        PrintService printService = new PrintService();

        foreach (var item in itemList)
        {
            await printService.AddTicketPrintTask(item, BusinessLogicCommon.Enums.PrintTicketType.果蜂效期贴标签小票, false, string.Empty, null, checkedPrinterInfo.PrinterId, printCount);
        }

        await printService.BatchSaveRecord();

        // This message only confirms that the tasks were handed over, not that anything has
        // printed.
        await AlertDialog.ShowInfoMessage("已发送打印命令");
        await Task.CompletedTask;
    }

    /// <summary>
    /// 去设置打印机
    /// </summary>
    /// <returns></returns>
    public async Task GoSetPrint()
    {
        await ToPrinterManage(PrintNavEnum.PrinterManage);
        await InitData();
    }

    /// <summary>
    /// Hand-written render tree. Sequence numbers are fixed literals that Blazor uses to match
    /// elements between renders, so every position needs its own constant number. The header uses 4
    /// to 100 in this same numbering. Each board opens a region at 117, 198 or 279, and the setting
    /// panel starts at 360.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "expiry-board-page");
        builder.AddAttribute(2, "data-flag", "ExpiryBoardPage");
        builder.AddAttribute(3, CssScope);

        RenderSearchHeader(builder);
        builder.AddMarkupContent(101, "\r\n");

        builder.OpenElement(102, "div");
        builder.AddAttribute(103, "class", "expiry-board-page__body");
        builder.AddAttribute(104, CssScope);

        builder.OpenElement(105, "div");
        builder.AddAttribute(106, "class", "expiry-board-page__body-left");
        builder.AddAttribute(107, CssScope);
        builder.OpenElement(108, "div");
        builder.AddAttribute(109, "class", "setting");
        builder.AddAttribute(110, CssScope);
        builder.OpenElement(111, "div");
        builder.AddAttribute(112, "class", "setting__body");
        builder.AddAttribute(113, CssScope);
        builder.OpenElement(114, "div");
        builder.AddAttribute(115, "class", "expiry-board-list");
        builder.AddAttribute(116, CssScope);

        // Boards are drawn in the order expired, warning, normal. Each call receives its list, its
        // single-toggle handler and its flag. It also gets a setter plus an expression so that the
        // Switch can write the flag back, and the handler that applies the flag to the records.
        RenderBoard(builder, 117, "pink", "expiried", "已过期", "expiried", "已清理干净",
            expiriedRecords, ExpiriedCheckedClick,
            expiriedCheckedAll, value => expiriedCheckedAll = value, ExpiriedCheckedAllClick, () => expiriedCheckedAll);
        builder.AddMarkupContent(197, "\r\n");
        RenderBoard(builder, 198, "orange", "warning", "即将过期", "warning", "无数据",
            warningRecords, WarningCheckedClick,
            warningCheckedAll, value => warningCheckedAll = value, WarningCheckedAllClick, () => warningCheckedAll);
        builder.AddMarkupContent(278, "\r\n");
        RenderBoard(builder, 279, "green", "normal", "未到期", "normal", "无数据",
            normalRecords, NormalCheckedClick,
            normalCheckedAll, value => normalCheckedAll = value, NormalCheckedAllClick, () => normalCheckedAll);

        // These four closes match the expiry-board-list, setting__body, setting and left-column
        // divs opened above, in reverse order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(359, "\r\n");
        // The setting panel is rendered inside the body div, beside the left column.
        RenderSettingPanel(builder);

        // These two closes end the body div and the outer section, in that order.
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Writes into the caller's builder without a region, so its numbers 4 to 100 share the page's
    /// numbering and must not clash with the numbers used elsewhere.
    /// </summary>
    private void RenderSearchHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "expiry-board-page__header");
        builder.AddAttribute(6, CssScope);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "second-search-nav");
        builder.AddAttribute(9, CssScope);

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "second-search-nav__left");
        builder.AddAttribute(12, CssScope);

        builder.OpenComponent<Dropdown<int>>(13);
        builder.AddComponentParameter(14, "class", "second-search-nav__bs-dropdown");
        builder.AddComponentParameter(15, "MenuAlignment", Alignment.Left);
        // Item values "0" and "1" become the int SelectTimeType: 0 filters by expiry time and 1 by
        // opening time.
        builder.AddComponentParameter(16, "Items", new List<SelectedItem>
        {
            new SelectedItem { Text = "到期时间", Value = "0" },
            new SelectedItem { Text = "开封时间", Value = "1" }
        });
        builder.AddComponentParameter(17, "Value", param.SelectTimeType);
        // Changing the time type refetches at once, unlike the date pickers and the search box,
        // which only store their values.
        builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<int>(this, async value =>
        {
            param.SelectTimeType = value;
            await GetPrintRecord();
        }));
        builder.AddComponentParameter(19, "ValueExpression", (Expression<Func<int>>)(() => param.SelectTimeType));
        // The dropdown button shows the chosen item's text followed by a down-arrow icon.
        builder.AddComponentParameter(20, "ButtonTemplate", (RenderFragment<SelectedItem>)(context => buttonBuilder =>
        {
            buttonBuilder.OpenElement(21, "span");
            buttonBuilder.AddAttribute(22, CssScope);
            buttonBuilder.AddContent(23, context.Text);
            buttonBuilder.CloseElement();
            buttonBuilder.AddMarkupContent(24, "\r\n<i class=\"iconfont icon-pack-down\" b-wwf7ajb8ae></i>");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(25, "\r\n");

        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "date-range-choose");
        builder.AddAttribute(28, CssScope);
        builder.OpenComponent<DateTimePicker<DateTime>>(29);
        builder.AddComponentParameter(30, "class", "date-range-choose__bs-datetime");
        builder.AddComponentParameter(31, "PlaceHolder", "请选择日期");
        builder.AddComponentParameter(32, "Value", param.BeginTime);
        // A picked start date is only stored; the search button or a tab triggers the query.
        builder.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => param.BeginTime = value));
        builder.AddComponentParameter(34, "ValueExpression", (Expression<Func<DateTime>>)(() => param.BeginTime));
        builder.CloseComponent();
        builder.AddMarkupContent(35, "\r\n");
        builder.AddMarkupContent(36, "<span class=\"date-range-choose__text\" b-wwf7ajb8ae>至</span>\r\n");
        builder.OpenComponent<DateTimePicker<DateTime>>(37);
        builder.AddComponentParameter(38, "class", "date-range-choose__bs-datetime");
        builder.AddComponentParameter(39, "PlaceHolder", "请选择日期");
        builder.AddComponentParameter(40, "Value", param.EndTime);
        // A picked end date is likewise only stored until a search or a tab click.
        builder.AddComponentParameter(41, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => param.EndTime = value));
        builder.AddComponentParameter(42, "ValueExpression", (Expression<Func<DateTime>>)(() => param.EndTime));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(43, "\r\n");

        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "date-tab");
        builder.AddAttribute(46, CssScope);
        builder.OpenElement(47, "div");
        // The selected class follows timeType, so only the last quick tab clicked is highlighted.
        builder.AddAttribute(48, "class", "date-tab__item " + (timeType == 1 ? "selected" : ""));
        builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetTimeClick(1)));
        builder.AddAttribute(50, CssScope);
        builder.AddMarkupContent(51, "今天到期");
        builder.CloseElement();
        builder.AddMarkupContent(52, "\r\n");
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "date-tab__item " + (timeType == 2 ? "selected" : ""));
        builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetTimeClick(2)));
        builder.AddAttribute(56, CssScope);
        builder.AddMarkupContent(57, "明天到期");
        builder.CloseElement();
        builder.AddMarkupContent(58, "\r\n");
        builder.OpenElement(59, "div");
        // The reset tab never gets the selected class; clicking it sets timeType to 0, which
        // clears both highlights.
        builder.AddAttribute(60, "class", "date-tab__item ");
        builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetTimeClick(0)));
        builder.AddAttribute(62, CssScope);
        builder.AddMarkupContent(63, "重置日期");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(64, "\r\n");

        builder.OpenElement(65, "div");
        builder.AddAttribute(66, "class", "m-navbar-search header-search");
        builder.AddAttribute(67, CssScope);
        builder.AddMarkupContent(68, "<div class=\"header-search__prefix\" b-wwf7ajb8ae><i class=\"iconfont icon-search\" b-wwf7ajb8ae></i></div>\r\n");
        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "m-navbar-search__content");
        builder.AddAttribute(71, CssScope);
        // Name filter input, limited to 30 characters, with the on-screen keyboard turned off; its
        // value goes into param.MaterialName.
        builder.OpenComponent<DallalinInput>(72);
        builder.AddComponentParameter(73, "Class", "m-navbar-search__dallalin-input");
        builder.AddComponentParameter(74, "MaxLength", 30);
        builder.AddComponentParameter(75, "ForceDisabledAutoKeybord", true);
        builder.AddComponentParameter(76, "PlaceHolder", "效期贴名称");
        builder.AddComponentParameter(77, "UseInputEvent", true);
        builder.AddComponentParameter(78, "ShowKeyBoard", false);
        builder.AddComponentParameter(79, "KeyBoardType", KeyBoardType.字母);
        builder.AddComponentParameter(80, "KeyboardPosition", KeyboardPosition.ScreenBottomCenter);
        builder.AddComponentParameter(81, "Value", param.MaterialName);
        builder.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<string>(this, value => param.MaterialName = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(83, "\r\n");
        builder.OpenElement(84, "div");
        builder.AddAttribute(85, "class", "header-search__suffix");
        builder.AddAttribute(86, CssScope);
        builder.OpenElement(87, "div");
        builder.AddAttribute(88, "class", "header-search__btn");
        // Searching uses whatever the pickers and the name box currently hold.
        builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SearchClick));
        builder.AddAttribute(90, CssScope);
        builder.AddMarkupContent(91, "搜索");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(92, "\r\n");

        builder.OpenElement(93, "div");
        builder.AddAttribute(94, "class", "second-search-nav__right");
        builder.AddAttribute(95, CssScope);
        builder.OpenElement(96, "button");
        builder.AddAttribute(97, "class", "log-btn");
        // Opens print management on its print task tab, which lists print records.
        builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToPrinterManage(PrintNavEnum.PrintTask)));
        builder.AddAttribute(99, CssScope);
        builder.AddMarkupContent(100, "查看打印记录 >>");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 效期分组看板
    /// </summary>
    private void RenderBoard(RenderTreeBuilder builder, int sequence, string headerColor, string icon, string title, string status, string emptyText,
        List<MaterialPrintRecord> records, Func<MaterialPrintRecord, Task> checkedClick,
        bool checkedAll, Action<bool> setCheckedAll, Func<Task> checkedAllClick, Expression<Func<bool>> checkedAllExpression)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "expiry-board");
        builder.AddAttribute(2, CssScope);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", $"expiry-board__header expiry-board__header--bg-color-{headerColor}");
        builder.AddAttribute(5, CssScope);
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "expiry-board__title");
        builder.AddAttribute(8, CssScope);
        builder.AddMarkupContent(9, $"<img class=\"expiry-board__title-img\" src=\"images/expiry/{icon}.png\" b-wwf7ajb8ae>\r\n<span b-wwf7ajb8ae>{title}</span>\r\n");
        builder.OpenElement(10, "span");
        builder.AddAttribute(11, "class", "expiry-board__title-number");
        builder.AddAttribute(12, CssScope);
        builder.AddContent(13, "(");
        // The header adds up MaterialCount rather than counting records. Records with counts 3 and
        // 4 show (7).
        builder.AddContent(14, records.Sum(x => x.MaterialCount));
        builder.AddContent(15, ")");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(16, "\r\n");

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "expiry-board__body");
        builder.AddAttribute(19, CssScope);
        // With no records the list is replaced by the caller's empty text.
        if (records?.Count > 0)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "material-list");
            builder.AddAttribute(22, CssScope);
            builder.OpenComponent<Virtualize<MaterialPrintRecord>>(23);
            builder.AddComponentParameter(24, "Items", records);
            builder.AddComponentParameter(25, "ChildContent", (RenderFragment<MaterialPrintRecord>)(item => itemBuilder =>
            {
                itemBuilder.OpenElement(26, "div");
                itemBuilder.AddAttribute(27, "class", "material " + (item.IsChecked ? "selected" : ""));
                // Clicking a record card calls the board's own toggle, which also updates that
                // board's select-all flag.
                itemBuilder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => checkedClick(item)));
                itemBuilder.AddAttribute(29, CssScope);
                itemBuilder.OpenElement(30, "span");
                itemBuilder.AddAttribute(31, "class", $"material__tag material__tag--statu-{status}");
                itemBuilder.AddAttribute(32, CssScope);
                // RemainingStr from the service is shown as the status tag, coloured by the
                // board's status class.
                itemBuilder.AddContent(33, item.RemainingStr);
                itemBuilder.CloseElement();
                itemBuilder.AddMarkupContent(34, "\r\n");
                itemBuilder.OpenElement(35, "div");
                itemBuilder.AddAttribute(36, "class", "material__left");
                itemBuilder.AddAttribute(37, CssScope);
                itemBuilder.OpenElement(38, "div");
                itemBuilder.AddAttribute(39, "class", "material__title");
                itemBuilder.AddAttribute(40, CssScope);
                itemBuilder.AddContent(41, item.MaterialName ?? "");
                itemBuilder.CloseElement();
                itemBuilder.AddMarkupContent(42, "\r\n");
                itemBuilder.OpenElement(43, "div");
                itemBuilder.AddAttribute(44, "class", "material__desc");
                itemBuilder.AddAttribute(45, CssScope);
                itemBuilder.AddContent(46, item.RuleNameStr);
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();
                itemBuilder.AddMarkupContent(47, "\r\n");
                itemBuilder.OpenElement(48, "div");
                itemBuilder.AddAttribute(49, "class", "material__right");
                itemBuilder.AddAttribute(50, CssScope);
                itemBuilder.OpenElement(51, "div");
                itemBuilder.AddAttribute(52, "class", "material__number");
                itemBuilder.AddAttribute(53, CssScope);
                itemBuilder.AddContent(54, "x ");
                itemBuilder.AddContent(55, item.MaterialCount);
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(56, $"<div class=\"expiry-board__empty\" b-wwf7ajb8ae><div class=\"m-empty\" b-wwf7ajb8ae><div class=\"m-empty__text\" b-wwf7ajb8ae>{emptyText}</div></div></div>");
        }
        builder.CloseElement();
        builder.AddMarkupContent(57, "\r\n");

        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "expiry-board__footer");
        builder.AddAttribute(60, CssScope);
        // The footer controls appear only when the board has records.
        if (records.Count > 0)
        {
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "expiry-board__enable");
            builder.AddAttribute(63, CssScope);
            builder.AddMarkupContent(64, "<span class=\"expiry-board__enable-text\" b-wwf7ajb8ae>全选</span>\r\n");
            builder.OpenComponent<Switch>(65);
            builder.AddComponentParameter(66, "Value", checkedAll);
            // The new value is stored first through the setter, and then the select-all handler
            // copies it onto the records; reversing the order would apply the old value.
            builder.AddComponentParameter(67, "ValueChanged", EventCallback.Factory.Create<bool>(this, async value =>
            {
                setCheckedAll(value);
                await checkedAllClick();
            }));
            builder.AddComponentParameter(68, "ValueExpression", checkedAllExpression);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "expiry-board__total");
            builder.AddAttribute(71, CssScope);
            builder.AddMarkupContent(72, "<span b-wwf7ajb8ae>已选</span>\r\n");
            builder.OpenElement(73, "span");
            builder.AddAttribute(74, "class", "expiry-board__total-num");
            builder.AddAttribute(75, CssScope);
            // The footer counts ticked records on this board only, while the setting panel counts
            // ticked records across all boards.
            builder.AddContent(76, records.Count(x => x.IsChecked));
            builder.CloseElement();
            builder.AddMarkupContent(77, "\r\n");
            builder.AddMarkupContent(78, "<span b-wwf7ajb8ae>个</span>");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseRegion();
    }

    /// <summary>
    /// Right-hand panel. It shows the printer name, clickable to change it, or a warning with a
    /// go-set button when no printer is chosen. Below come the ticked records, the copies input and
    /// the void, used-up and reprint buttons.
    /// </summary>
    private void RenderSettingPanel(RenderTreeBuilder builder)
    {
        builder.OpenElement(360, "div");
        builder.AddAttribute(361, "class", "expiry-board-page__body-right");
        builder.AddAttribute(362, CssScope);
        builder.OpenElement(363, "div");
        builder.AddAttribute(364, "class", "setting");
        builder.AddAttribute(365, CssScope);

        builder.OpenElement(366, "div");
        builder.AddAttribute(367, "class", "setting__header");
        builder.AddAttribute(368, CssScope);
        builder.OpenElement(369, "div");
        builder.AddAttribute(370, "class", "print-name");
        builder.AddAttribute(371, CssScope);
        builder.OpenElement(372, "div");
        builder.AddAttribute(373, "class", "print-name__title");
        builder.AddAttribute(374, CssScope);
        builder.AddMarkupContent(375, "<span b-wwf7ajb8ae>标签打印机</span>");
        if (checkedPrinterInfo != null)
        {
            builder.OpenElement(376, "span");
            builder.AddAttribute(377, "class", "print-name__real-name");
            builder.AddAttribute(378, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CheckedPrintClick));
            builder.AddAttribute(379, CssScope);
            builder.AddMarkupContent(380, "（");
            builder.AddContent(381, checkedPrinterInfo.PrinterName);
            builder.AddMarkupContent(382, "）");
            builder.CloseElement();
        }
        builder.CloseElement();
        if (checkedPrinterInfo == null)
        {
            builder.OpenElement(383, "div");
            builder.AddAttribute(384, "class", "print-name__control");
            builder.AddAttribute(385, CssScope);
            builder.AddMarkupContent(386, "<span class=\"print-name__warning-text\" b-wwf7ajb8ae>未设置标签打印机</span>\r\n");
            builder.OpenElement(387, "button");
            builder.AddAttribute(388, "class", "print-name__btn");
            builder.AddAttribute(389, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoSetPrint));
            builder.AddAttribute(390, CssScope);
            builder.AddMarkupContent(391, "去设置 >>");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(392, "\r\n");

        builder.OpenElement(393, "div");
        builder.AddAttribute(394, "class", "setting__body");
        builder.AddAttribute(395, CssScope);
        builder.OpenElement(396, "div");
        builder.AddAttribute(397, "class", "choosed-card");
        builder.AddAttribute(398, CssScope);
        builder.OpenElement(399, "div");
        builder.AddAttribute(400, "class", "choosed-card__header");
        builder.AddAttribute(401, CssScope);
        builder.AddMarkupContent(402, "<span class=\"choosed-card__title-text\" b-wwf7ajb8ae>已选效期贴</span>\r\n");
        builder.OpenElement(403, "div");
        builder.AddAttribute(404, "class", "choosed-card__title-text");
        builder.AddAttribute(405, CssScope);
        builder.OpenElement(406, "span");
        builder.AddAttribute(407, CssScope);
        builder.AddMarkupContent(408, "已选");
        builder.OpenElement(409, "span");
        builder.AddAttribute(410, "class", "choosed-card__title-number");
        builder.AddAttribute(411, CssScope);
        // Counts ticked records across all boards through allRecords.
        builder.AddContent(412, allRecords.Count(x => x.IsChecked));
        builder.CloseElement();
        builder.AddMarkupContent(413, "个");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(414, "\r\n");

        builder.OpenElement(415, "div");
        builder.AddAttribute(416, "class", "choosed-card__body");
        builder.AddAttribute(417, CssScope);
        // Ticked records are listed in board order, expired first, then warning, then normal,
        // whatever order they were ticked in.
        if (allRecords.Exists(x => x.IsChecked))
        {
            var selectedRecords = new List<MaterialPrintRecord>();
            selectedRecords.AddRange(expiriedRecords.Where(x => x.IsChecked));
            selectedRecords.AddRange(warningRecords.Where(x => x.IsChecked));
            selectedRecords.AddRange(normalRecords.Where(x => x.IsChecked));

            builder.OpenComponent<Virtualize<List<MaterialPrintRecord>>>(418);
            // Each list yielded by GetBlockList(2) becomes one card row holding the names of its
            // records.
            builder.AddComponentParameter(419, "Items", selectedRecords.GetBlockList(2));
            builder.AddComponentParameter(420, "ChildContent", (RenderFragment<List<MaterialPrintRecord>>)(rowItems => rowBuilder =>
            {
                rowBuilder.OpenElement(421, "div");
                rowBuilder.AddAttribute(422, "class", "choosed-card__card-row");
                rowBuilder.AddAttribute(423, CssScope);
                foreach (var record in rowItems)
                {
                    rowBuilder.OpenElement(424, "div");
                    rowBuilder.AddAttribute(425, "class", "material");
                    rowBuilder.AddAttribute(426, CssScope);
                    rowBuilder.OpenElement(427, "div");
                    rowBuilder.AddAttribute(428, "class", "material__left  material__left--center");
                    rowBuilder.AddAttribute(429, CssScope);
                    rowBuilder.OpenElement(430, "div");
                    rowBuilder.AddAttribute(431, "class", "material__title");
                    rowBuilder.AddAttribute(432, CssScope);
                    rowBuilder.AddContent(433, record.MaterialName);
                    rowBuilder.CloseElement();
                    rowBuilder.CloseElement();
                    rowBuilder.CloseElement();
                }
                rowBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.AddMarkupContent(434, "<div class=\"m-empty\" b-wwf7ajb8ae><div class=\"m-empty__text\" b-wwf7ajb8ae>请在左侧选择效期贴</div></div>");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(435, "\r\n");

        builder.OpenElement(436, "div");
        builder.AddAttribute(437, "class", "setting__footer");
        builder.AddAttribute(438, CssScope);
        builder.OpenElement(439, "div");
        builder.AddAttribute(440, "class", "m-modal-form setting-form");
        builder.AddAttribute(441, CssScope);
        builder.OpenElement(442, "div");
        builder.AddAttribute(443, "class", "m-modal-form__item setting-form__item");
        builder.AddAttribute(444, CssScope);
        builder.AddMarkupContent(445, "<div class=\"m-modal-form__label\" b-wwf7ajb8ae>\r\n打印数量\r\n</div>\r\n");
        builder.OpenElement(446, "div");
        builder.AddAttribute(447, "class", "m-modal-form__control");
        builder.AddAttribute(448, CssScope);
        builder.OpenElement(449, "div");
        builder.AddAttribute(450, "class", "m-modal-form__bs-input-box");
        builder.AddAttribute(451, CssScope);
        builder.OpenComponent<BootstrapInputNumber<int>>(452);
        builder.AddComponentParameter(453, "class", "m-modal-form__bs-input-number");
        builder.AddComponentParameter(454, "IsSelectAllTextOnFocus", true);
        builder.AddComponentParameter(455, "IsAutoFocus", false);
        // Min and Max are passed as strings and bound the copies input to 1 through 20;
        // ReprintClick still applies the 50-label limit on top of this.
        builder.AddComponentParameter(456, "Min", "1");
        builder.AddComponentParameter(457, "Max", "20");
        builder.AddComponentParameter(458, "ShowButton", true);
        builder.AddComponentParameter(459, "Step", "1");
        builder.AddComponentParameter(460, "Value", printCount);
        builder.AddComponentParameter(461, "ValueChanged", EventCallback.Factory.Create<int>(this, value => printCount = value));
        builder.AddComponentParameter(462, "ValueExpression", (Expression<Func<int>>)(() => printCount));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(463, "\r\n");

        builder.OpenElement(464, "div");
        builder.AddAttribute(465, "class", "setting__btns");
        builder.AddAttribute(466, CssScope);
        builder.OpenElement(467, "button");
        builder.AddAttribute(468, "class", "m-btn m-btn--md m-btn--default setting__btn");
        // Void and used up share UpdateRecordStatus; only the status code passed differs.
        builder.AddAttribute(469, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, InvalidClick));
        builder.AddAttribute(470, CssScope);
        builder.AddMarkupContent(471, "废弃");
        builder.CloseElement();
        builder.AddMarkupContent(472, "\r\n");
        builder.OpenElement(473, "button");
        builder.AddAttribute(474, "class", "m-btn m-btn--md m-btn--default setting__btn");
        builder.AddAttribute(475, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UseupClick));
        builder.AddAttribute(476, CssScope);
        builder.AddMarkupContent(477, "用完");
        builder.CloseElement();
        builder.AddMarkupContent(478, "\r\n");
        builder.OpenElement(479, "button");
        builder.AddAttribute(480, "class", "m-btn m-btn--md m-btn--primary setting__btn");
        // Reprint uses checkedPrinterInfo and printCount as they stand at the moment of the click.
        builder.AddAttribute(481, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ReprintClick));
        builder.AddAttribute(482, CssScope);
        builder.AddMarkupContent(483, "补打");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Page-side copy of one print record from the service, with the extra IsChecked tick state
    /// that exists only on this page and is lost on every reload.
    /// </summary>
    class MaterialPrintRecord
    {
        public long BatchId { get; set; }

        public long MaterialId { get; set; }

        public long MaterialRuleId { get; set; }

        /// <summary>
        /// Set by single toggles and by select-all; read by every action and by the counts shown on
        /// the page.
        /// </summary>
        public bool IsChecked { get; set; }

        public DateTime PrintTime { get; set; }

        /// <summary>
        /// Quantity in the batch. It is summed in the board header and used as both the upper limit
        /// and the default in the quantity dialog.
        /// </summary>
        public int MaterialCount { get; set; }

        public string RuleNameStr { get; set; }

        /// <summary>
        /// Remaining-time text from the service, shown unchanged as the card's tag.
        /// </summary>
        public string RemainingStr { get; set; }

        /// <summary>
        /// Shelf-life amount printed with the description of ExpiryTimeType as its unit.
        /// </summary>
        public int ExpiryTime { get; set; }

        /// <summary>
        /// A value above zero enables the reminder time on reprinted labels.
        /// </summary>
        public int WarningTime {  get; set; }

        public DateTime ExpirationTime { get; set; }

        /// <summary>
        /// Filled from the response's RemainingTime and printed as the reminder time.
        /// </summary>
        public DateTime ReminderTime { get; set; }

        public ExpiryTimeType ExpiryTimeType { get; set; }

        public string MaterialName { get; set; }
    }
}
