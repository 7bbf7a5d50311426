/*
 * Lets staff compose a seal label from a logo, a shop name and a line of custom text, preview it
 * as an image and send it to a chosen tag printer several times. On initialisation it loads this
 * device's saved seal label setting, or builds defaults from the shop name. It then lists the
 * enabled, connected tag printers of the current terminal, preselects the first and renders a
 * preview. GetLabelTicket lays out the rows; GetPreviewImage renders them into base64Image, while
 * GetPrintCommands turns them into printer byte commands repeated printCount times.
 * StartPrintClick queues those commands, saves the current texts and logo back to the device
 * config, then drains the queue one label at a time, and StopPrintClick empties it. A logo is
 * picked through a Windows Forms file dialog on the main window's thread and scaled to _logoSize
 * by the nested Lanczos scaler.
 */
#pragma warning disable CS8618

using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Print;
using DALLALIN.RMS.Print.PrintModel;
using DALLALIN.RMS.Print.Tool;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.Pages.Print.Printer;

public class PrintSealLabelDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
{
    /// <summary>
    /// Scope attribute added to every element so the component's scoped CSS matches; the literal
    /// markup strings below repeat the same value, so both must change together.
    /// </summary>
    private const string CssScope = "b-o0i3ff0wuk";

    /// <summary>
    /// Data URI of the rendered preview. It stays empty until GetPreviewImage succeeds, and while
    /// it is empty BuildRenderTree shows the "cannot preview" tips instead of an img tag.
    /// </summary>
    private string base64Image;
    /// <summary>
    /// Currently selected printer, or null when no matching printer exists. Layout and preview fall
    /// back to a fixed paper type when it is null, while StartPrintClick refuses to print. The
    /// printer list highlights its entry by reference equality.
    /// </summary>
    private BiPrinterInfo checkedPrinterInfo;

    /// <summary>
    /// All setup runs inside the base dialog's Invoke wrapper: config loading, printer filtering,
    /// default selection and the first preview render, in that order, because the preview needs the
    /// loaded texts and the selected printer's paper type.
    /// </summary>
    protected override async System.Threading.Tasks.Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await Invoke(async () =>
        {
            // The local config is keyed by the device serial number, so each device keeps its own
            // seal label texts and logo; StartPrintClick writes back under the same key.
            var posLocalConfig = Business.DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
            var config = posLocalConfig.SealLabelSetting;
            // With no saved setting, defaults are built from the customText field initializer, an
            // empty logo (so no logo row is printed) and the current shop's name.
            if (config == null)
            {
                config = new SealLabelVModel();
                config.CustomText = customText;
                config.LogoImg = "";
                config.OrgName = Business.Infrastructure.ServiceContext.Current.Shop.ShopName;
            }
            // The saved or default values overwrite the form fields, so a saved setting wins over
            // the field initializers.
            orgName = config.OrgName;
            logoImage = config.LogoImg;
            customText = config.CustomText;

            // Only printers that are enabled, belong to the running terminal, are of tag printer
            // type and report a connected status are offered; a disconnected printer disappears
            // from the selector until its status changes in the cache.
            this.printerInfos = Business.DataCache.Instance.PrinterInfos.Where(x => x.IsEnable == 1 && x.TerminalId == Business.Infrastructure.ServiceContext.CurrentRunTerminalInfo.TerminalId && x.PrinterType == (int)PrinterType.TagPrinter && x.PrinterStatus == (int)PrinterStatusType.Connected).ToList();
            // The first match is preselected. With no match checkedPrinterInfo stays null and the
            // form shows a hint to add a tag printer instead of the list.
            if (this.printerInfos.Count > 0)
            {
                checkedPrinterInfo = this.printerInfos[0];
            }

            // A failed preview is only logged, so the dialog still opens; base64Image then stays
            // empty and the no-preview tips are shown.
            try
            {
                await GetPreviewImage();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.ToString());
            }
        });
    }


    /// <summary>
    /// Stacks three rows from the top of the label: the logo centred horizontally, the shop name 24
    /// high beneath it, and the custom text 48 high beneath that, both centred (Align 1). For a
    /// bitmap width of 320 and an 80 logo, the logo sits at X 120, the name at Y 80 and the text at
    /// Y 104. Without a logo the name moves to Y 0 and the text to Y 24. The texts are read from
    /// the fields at call time, so edits made after the last preview still reach the printer.
    /// </summary>
    private async Task<LabelTicket> GetLabelTicket()
    {
        LabelPrintTool printTool = new LabelPrintTool();

        // With no printer selected the layout uses paper type 200, so the preview can still be
        // drawn during initialisation before any printer exists.
        int paperType = checkedPrinterInfo?.PaperType ?? 200;
        printTool.SetPaperType((PrinterPaperType)paperType);

        // The width and height are read from the tool only after the paper type has been set on
        // it; only the width is used, for the full-width text rows and for centring the logo.
        int paperWidth = printTool.BitmapWidth;
        int paperHeight = printTool.BitmapHeight;
        LabelTicket labelTicket = new LabelTicket();
        int logoSize = _logoSize;
        // An empty or whitespace logo collapses the logo row to size 0, which also moves both text
        // rows up, because their Y values are offsets from logoSize.
        if (string.IsNullOrWhiteSpace(logoImage))
        {
            logoSize = 0;
        }
        labelTicket.Rows = new()
        {
            new LabelTicketRow
            {
                Data=logoImage,
                Height=logoSize,
                Width=logoSize,
                RowType=LabelTicketRowType.Logo,
                X=(paperWidth-logoSize)/2,
                Style=new LabelTicketStyle()
            },
            new LabelTicketRow
            {
                Data=orgName,
                Height=24,
                Width=paperWidth,
                RowType=LabelTicketRowType.Text,
                X=0,
                Y=logoSize,
                Style=new LabelTicketStyle()
                {
                    Align=1,
                }
            },
            new LabelTicketRow
            {
                Data=customText,
                Height=48,
                Width=paperWidth,
                RowType=LabelTicketRowType.Text,
                X=0,
                Y=logoSize+24,
                Style=new LabelTicketStyle()
                {
                    Align=1,
                }
            }
        };
        // No asynchronous work happens here; the ticket is complete before the task is created.
        return await Task.FromResult(labelTicket);
    }

    /// <summary>
    /// Renders the current layout to a bitmap with the selected paper type (or the 200 fallback)
    /// and stores it in base64Image as a data URI that the preview img tag shows. The field is only
    /// assigned after encoding succeeds, so a failure keeps the previous preview.
    /// </summary>
    private async Task GetPreviewImage()
    {
        var labelTicket = await GetLabelTicket();

        LabelPrintTool printTool = new LabelPrintTool();

        int paperType = checkedPrinterInfo?.PaperType ?? 200;
        printTool.SetPaperType((PrinterPaperType)paperType);

        List<LabelPrintRowData> labelRows = new();
        foreach (var labelTicketRow in labelTicket.Rows)
        {
            var data = labelTicketRow.Data;

            var labelPrintRow = new LabelPrintRowData()
            {
                Align = labelTicketRow.Style.Align,
                FontColor = labelTicketRow.Style.FontColor,
                FontSize = labelTicketRow.Style.FontSize,
                IsBold = labelTicketRow.Style.IsBold,
                IsReverseColor = labelTicketRow.Style.IsReverseColor,
                ImgUrl = labelTicketRow.ImgUrl,
                Title = labelTicketRow.Title,
                X = labelTicketRow.X,
                Y = labelTicketRow.Y,
                Height = labelTicketRow.Height,
                Width = labelTicketRow.Width,
                IsImage = labelTicketRow.RowType == LabelTicketRowType.Image,
                IsBarcode = labelTicketRow.RowType == LabelTicketRowType.Barcode,
                IsQrcode = labelTicketRow.RowType == LabelTicketRowType.QrCode,
                PrintLocation = labelTicketRow.PrintLocation,
                ExceedWidth = labelTicketRow.ExceedWidth,

                Data = labelTicketRow.Data,
            };
            labelPrintRow.PrintText = data;
            labelRows.Add(labelPrintRow);
        }

        // The print data comes straight from the ticket; PrintDataToBitmap then draws it with the
        // argument 1.
        var printData = printTool.GetPrintData(labelTicket) as BasePrintData;
        Bitmap temp = await printTool.PrintDataToBitmap(printData, 1);

        try
        {
            using (var stream = new MemoryStream())
            {
                // Encoding the bytes into a data URI lets the img tag show the preview without
                // writing a file.
                temp.Save(stream, temp.RawFormat);
                byte[] byteArray = stream.ToArray();
                base64Image = $"data:image/png;base64,{Convert.ToBase64String(byteArray)}";
            }
        }
        finally
        {
            // The finally block releases the bitmap even when Save or encoding throws, and the
            // exception still reaches the caller, where initialisation logs it.
            temp?.Dispose();
        }
    }

    /// <summary>
    /// Builds the byte commands for one label, then returns that same list printCount times, so a
    /// count of 3 yields three references to one identical command list and the printer prints
    /// three identical labels. It dereferences checkedPrinterInfo without a fallback, so callers
    /// must make sure a printer is selected first.
    /// </summary>
    private async Task<List<List<byte[]>>> GetPrintCommands()
    {
        List<List<byte[]>> result = new List<List<byte[]>>();

        var labelTicket = await GetLabelTicket();

        LabelPrintTool printTool = new LabelPrintTool();
        // Unlike the preview, the printer's own paper type is used here, with no fallback.
        printTool.SetPaperType((PrinterPaperType)checkedPrinterInfo.PaperType);
        var printData = printTool.GetPrintData(labelTicket) as BasePrintData;

        // The printer info and the brand-specific command set are assigned to the tool before
        // PrintDataToByte, which turns the drawn label into the bytes sent to the device. The
        // label flag is 1 only when the printer's type is the label printer type.
        printTool.PrinterInfo = checkedPrinterInfo;
        int isLable = checkedPrinterInfo.PrinterType == (int)PrinterType.LabelPrinter ? 1 : 0;
        printTool.PosCommands = EscPosCommandHelper.GetCommandByPrinterBrand((PrinterBrandType)checkedPrinterInfo.PrinterBrand, isLable, true);

        //画图指令
        List<byte[]> datas = new List<byte[]>();
        // The bottom blank count is capped at 20: a configured 35 becomes 20, while 8 stays 8.
        int blank = checkedPrinterInfo.BottomBlankCount > 20 ? 20 : checkedPrinterInfo.BottomBlankCount;
        int printMode = checkedPrinterInfo.PrintMode;
        datas = await printTool.PrintDataToByte(printData, printMode, blank);


        // A printCount of 0 or less adds nothing, and StartPrintClick treats the empty result as
        // nothing to print.
        for (int i = 0; i < printCount; i++)
        {
            result.Add(datas);
        }

        return result;
    }

    // 创建一个队列来存储打印指令
    ConcurrentQueue<List<byte[]>> queue = new ConcurrentQueue<List<byte[]>>();

    /// <summary>
    /// Emptying the queue stops the draining loop in StartPrintClick once the label currently being
    /// sent completes, because that loop re-checks the count before each label.
    /// </summary>
    private async Task StopPrintClick()
    {
        queue.Clear();
        await AlertDialog.ShowInfoMessage("已停止打印");
    }

    private async Task StartPrintClick()
    {
        // A non-empty queue means an earlier StartPrintClick is still draining, so starting again
        // would interleave two batches on the same printer.
        if (queue.Count > 0)
        {
            await AlertDialog.ShowErrorMessage("打印机还在打印中，等待打印完毕再继续");
            return;
        }

        if (queue.Count > 50)
        {
            await AlertDialog.ShowErrorMessage("一次最多打印50张");
            return;
        }

        // This check must come before GetPrintCommands, which reads the printer's paper type,
        // brand and settings directly.
        if (checkedPrinterInfo == null)
        {
            await AlertDialog.ShowErrorMessage("请选择标签打印机再打印");
            return;
        }

        // The command list is empty when printCount is 0 or less, and then nothing is queued,
        // saved or sent.
        var commands = await GetPrintCommands();
        if (commands.Count == 0)
        {
            return;
        }
        foreach (var command in commands)
        {
            queue.Enqueue(command);
        }
        await AlertDialog.ShowInfoMessage("已发送打印指令");

        // The current texts and logo are saved only after the print commands are queued, and only
        // the SealLabelSetting section is named for writing. A failed save is logged and printing
        // goes on, so the next opening of the dialog may show the previously saved values.
        try
        {
            var posLocalConfig = Business.DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
            posLocalConfig.SealLabelSetting = new SealLabelVModel
            {
                CustomText = customText,
                LogoImg = logoImage,
                OrgName = orgName
            };
            PosConfigService service = new PosConfigService();
            await service.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), posLocalConfig, ["SealLabelSetting"]);
        }
        catch (Exception ex)
        {
            LogUtil.Error(ex.ToString());
        }

        // 发出打印指令，打印指令队列
        var printInfo = checkedPrinterInfo;
        // The printer is captured before the loop, so choosing another printer while a batch runs
        // does not redirect the remaining labels. Each label is awaited before the next is taken,
        // which lets StopPrintClick clear the queue in between; if it empties the queue between
        // the count check and TryDequeue, the dequeue fails and the loop exits on its next check.
        while (queue.Count > 0)
        {
            // 从队列中取出下一个打印指令
            if (queue.TryDequeue(out var command))
            {
                // 发送打印指令
                await PrintTaskService.Instance.PrinterPrint(command, printInfo);
            }
        }
    }


    /// <summary>
    /// Clearing the logo and re-rendering the preview drops the logo row, so the text rows move to
    /// the top of the label.
    /// </summary>
    private async Task DeleteLogoClick()
    {
        logoImage = "";
        await Invoke(async () =>
        {
            await GetPreviewImage();
        });
    }
    /// <summary>
    /// The file dialog is a Windows Forms control, so it is posted with BeginInvoke to the MainApp
    /// form resolved from the service provider and this method returns before a file is chosen. The
    /// chosen image is scaled, encoded into logoImage, and the component re-renders through
    /// InvokeAsync. Errors inside the posted callback are shown in its own message box, while the
    /// outer catch only covers resolving the form or posting the call.
    /// </summary>
    private void SetLogoClick()
    {
        try
        {
            WindowsHelper.ServiceProvider.GetRequiredService<MainApp>().BeginInvoke(async () =>
            {
                try
                {
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    // 设置文件过滤器，只显示图片文件
                    openFileDialog.Filter = "图片文件 (*.jpg; *.jpeg; *.png; *.bmp)|*.jpg; *.jpeg; *.png; *.bmp|所有文件 (*.*)|*.*";
                    openFileDialog.Title = "选择一张图片";
                    openFileDialog.RestoreDirectory = true;

                    // Cancelling the dialog leaves logoImage unchanged.
                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // 加载并显示图片
                        var source = new Bitmap(openFileDialog.FileName);
                        // The image is scaled to a square of _logoSize on both sides whatever its
                        // shape, so a 400 by 200 image becomes 80 by 80, shrinking its width five
                        // times and its height two and a half times.
                        var temp = LanczosScaler.ScaleWithLanczos3(source, _logoSize, _logoSize);
                        using (var stream = new MemoryStream())
                        {
                            // The scaled bitmap is written in the source file's format, then
                            // base64 encoded into the data URI that both the logo thumbnail and
                            // the label's logo row use.
                            temp.Save(stream, source.RawFormat);
                            byte[] byteArray = stream.ToArray();
                            logoImage = $"data:image/png;base64,{Convert.ToBase64String(byteArray)}";
                            await InvokeAsync(StateHasChanged);
                        }
                    }
                }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("加载图片时出现错误: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });
        }
        catch (Exception ex)
        {
            MessageBox.Show("加载图片时出现错误: " + ex.Message, "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Hand-written render tree for the dialog. It has a header with a back link, the preview
    /// block, the settings form (printer choice, logo, shop name, custom text, print count) and the
    /// footer buttons. The sequence numbers are fixed per source position for Blazor's diffing, so
    /// they must stay unique and constant when elements are added or moved, including inside the
    /// branches and the printer loop.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "page m-page");
        builder.AddAttribute(2, "data-flag", "PrintSealLabelDialog");
        builder.AddAttribute(3, CssScope);

        // 顶部导航栏
        builder.OpenElement(4, "header");
        builder.AddAttribute(5, "class", "page__header");
        builder.AddAttribute(6, CssScope);
        builder.OpenElement(7, "nav");
        builder.AddAttribute(8, "class", "m-navbar navbar");
        builder.AddAttribute(9, CssScope);
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "m-navbar__left");
        builder.AddAttribute(12, CssScope);
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "m-navbar__menu");
        // The back link calls the base dialog's Close.
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, Close));
        builder.AddAttribute(16, CssScope);
        builder.AddMarkupContent(17, "<i class=\"iconfont icon-back\" b-o0i3ff0wuk></i>\r\n                    ");
        builder.AddMarkupContent(18, "<span b-o0i3ff0wuk>返回</span>");
        builder.CloseElement();
        builder.AddMarkupContent(19, "\r\n                ");
        builder.AddMarkupContent(20, "<div class=\"m-navbar__title\" b-o0i3ff0wuk><span b-o0i3ff0wuk>打印封签单</span></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(21, "\r\n    ");

        builder.OpenElement(22, "main");
        builder.AddAttribute(23, "class", "page__body");
        builder.AddAttribute(24, CssScope);

        // 封签单预览
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "example");
        builder.AddAttribute(27, CssScope);
        builder.AddMarkupContent(28, "<div class=\"example__title\" b-o0i3ff0wuk>封签单示例</div>\r\n            ");
        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "example__detail");
        builder.AddAttribute(31, CssScope);
        // The preview shows either the rendered image with a note that the real print may differ,
        // or tips saying the style cannot be previewed when no image was produced.
        if (string.IsNullOrWhiteSpace(base64Image))
        {
            builder.AddMarkupContent(32, "<div class=\"example__tips\" b-o0i3ff0wuk><div b-o0i3ff0wuk>该票据样式不存在，无法预览</div>\r\n                        <div b-o0i3ff0wuk>如需查看或修改票据样式，请前往商家中心后台</div></div>");
        }
        else
        {
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "example__img");
            builder.AddAttribute(35, CssScope);
            builder.OpenElement(36, "img");
            builder.AddAttribute(37, "src", base64Image);
            builder.AddAttribute(38, CssScope);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(39, "\r\n                    ");
            builder.AddMarkupContent(40, "<div class=\"example__tips\" b-o0i3ff0wuk><div b-o0i3ff0wuk>\r\n                            以上为封签单示意图，实际效果以出票为准\r\n                        </div></div>");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(41, "\r\n        ");

        // 封签单设置
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "setting");
        builder.AddAttribute(44, CssScope);
        builder.AddMarkupContent(45, "<div class=\"setting__title\" b-o0i3ff0wuk>设置封签单</div>\r\n            ");
        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "setting__body");
        builder.AddAttribute(48, CssScope);
        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "m-modal-form setting-form");
        builder.AddAttribute(51, CssScope);

        // 选择标签打印机
        builder.AddMarkupContent(52, "<div class=\"setting-form__title\" b-o0i3ff0wuk>\r\n                        选择标签打印机\r\n                    </div>\r\n                    ");
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "m-modal-form__item");
        builder.AddAttribute(55, CssScope);
        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "m-modal-form__control setting-form__control--flex-start");
        builder.AddAttribute(58, CssScope);
        // One clickable entry is shown per available printer. The entry whose object is
        // checkedPrinterInfo gets the isSelect class, and a click makes that printer the selection
        // for the next print.
        if (printerInfos.Count > 0)
        {
            foreach (var item in printerInfos)
            {
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", item == checkedPrinterInfo ? "isSelect" : "");
                // Each lambda captures its own item because a foreach variable is fresh on every
                // iteration, so each entry selects its own printer.
                builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => checkedPrinterInfo = item));
                builder.AddAttribute(62, CssScope);
                builder.AddContent(63, item.PrinterName);
                builder.CloseElement();
            }
        }
        else
        {
            builder.AddMarkupContent(64, "<div b-o0i3ff0wuk>\r\n                                    该功能需要有标签打印机，请在打印机管理处新增标签打印机\r\n                                </div>");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(65, "\r\n\r\n                    ");
        builder.AddMarkupContent(66, "<div class=\"setting-form__title\" b-o0i3ff0wuk>编辑打印内容</div>\r\n\r\n                    ");

        // 门店Logo
        builder.OpenElement(67, "div");
        builder.AddAttribute(68, "class", "setting-form__content");
        builder.AddAttribute(69, CssScope);
        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "m-modal-form__item");
        builder.AddAttribute(72, CssScope);
        builder.AddMarkupContent(73, "<div class=\"m-modal-form__label\" b-o0i3ff0wuk>门店Logo</div>\r\n                            ");
        builder.OpenElement(74, "div");
        builder.AddAttribute(75, "class", "m-modal-form__control");
        builder.AddAttribute(76, CssScope);
        builder.OpenElement(77, "div");
        builder.AddAttribute(78, "class", "setting-form__control-stepper");
        builder.AddAttribute(79, CssScope);
        // Without a logo an upload button is shown; with one, its thumbnail and a delete button
        // are shown.
        if (string.IsNullOrWhiteSpace(logoImage))
        {
            builder.OpenElement(80, "div");
            // SetLogoClick returns before the file dialog closes, so this click handler finishes
            // immediately and the form refreshes later from the posted callback.
            builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => SetLogoClick()));
            builder.AddAttribute(82, CssScope);
            builder.AddMarkupContent(83, "\r\n                                            +\r\n                                            上传\r\n                                        ");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(84, "img");
            builder.AddAttribute(85, "src", logoImage);
            builder.AddAttribute(86, CssScope);
            builder.CloseElement();
            builder.AddMarkupContent(87, "\r\n                                        ");
            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, DeleteLogoClick));
            builder.AddAttribute(90, CssScope);
            builder.AddMarkupContent(91, "删除");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(92, "\r\n                                ");
        builder.AddMarkupContent(93, "<div class=\"setting-form__tips\" b-o0i3ff0wuk>如果没有上传图片，系统将不打印图片</div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(94, "\r\n\r\n                    ");

        // 门店名称
        builder.OpenElement(95, "div");
        builder.AddAttribute(96, "class", "setting-form__content");
        builder.AddAttribute(97, CssScope);
        builder.OpenElement(98, "div");
        builder.AddAttribute(99, "class", "m-modal-form__item");
        builder.AddAttribute(100, CssScope);
        builder.AddMarkupContent(101, "<div class=\"m-modal-form__label\" b-o0i3ff0wuk>门店名称</div>\r\n                            ");
        builder.OpenElement(102, "div");
        builder.AddAttribute(103, "class", "m-modal-form__control");
        builder.AddAttribute(104, CssScope);
        builder.OpenElement(105, "div");
        builder.AddAttribute(106, "class", "setting-form__control-stepper");
        builder.AddAttribute(107, CssScope);
        builder.OpenComponent<DallalinInput>(108);
        builder.AddComponentParameter(109, "Class", "setting-form__dallalin-input");
        builder.AddComponentParameter(110, "ShowKeyBoard", true);
        builder.AddComponentParameter(111, "MaxLength", 50);
        builder.AddComponentParameter(112, "PlaceHolder", "请输入门店名称");
        builder.AddComponentParameter(113, "Value", orgName);
        // ValueChanged writes the typed text back into orgName. The preview image is not rebuilt,
        // but printing reads the field, so the printed label uses the latest text.
        builder.AddComponentParameter(114, "ValueChanged", EventCallback.Factory.Create<string>(this, value => orgName = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(115, "\r\n                                ");
        builder.OpenElement(116, "div");
        builder.AddAttribute(117, "class", "setting-form__tips");
        builder.AddAttribute(118, CssScope);
        // The counter shows the current character count of the bound text.
        builder.AddContent(119, orgName.Length);
        builder.AddContent(120, "/20");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(121, "\r\n\r\n                    ");

        // 自定义文案
        builder.OpenElement(122, "div");
        builder.AddAttribute(123, "class", "setting-form__content");
        builder.AddAttribute(124, CssScope);
        builder.OpenElement(125, "div");
        builder.AddAttribute(126, "class", "m-modal-form__item");
        builder.AddAttribute(127, CssScope);
        builder.AddMarkupContent(128, "<div class=\"m-modal-form__label\" b-o0i3ff0wuk>自定义文案</div>\r\n                            ");
        builder.OpenElement(129, "div");
        builder.AddAttribute(130, "class", "m-modal-form__control");
        builder.AddAttribute(131, CssScope);
        builder.OpenElement(132, "div");
        builder.AddAttribute(133, "class", "setting-form__control-stepper");
        builder.AddAttribute(134, CssScope);
        builder.OpenComponent<DallalinInput>(135);
        builder.AddComponentParameter(136, "Class", "setting-form__dallalin-input");
        builder.AddComponentParameter(137, "ShowKeyBoard", true);
        builder.AddComponentParameter(138, "MaxLength", 50);
        builder.AddComponentParameter(139, "PlaceHolder", "自定义文案");
        builder.AddComponentParameter(140, "Value", customText);
        builder.AddComponentParameter(141, "ValueChanged", EventCallback.Factory.Create<string>(this, value => customText = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(142, "\r\n                                ");
        builder.OpenElement(143, "div");
        builder.AddAttribute(144, "class", "setting-form__tips");
        builder.AddAttribute(145, CssScope);
        builder.AddContent(146, customText.Length);
        builder.AddContent(147, "/20");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(148, "\r\n\r\n                    ");

        // 打印张数
        builder.OpenElement(149, "div");
        builder.AddAttribute(150, "class", "setting-form__content");
        builder.AddAttribute(151, CssScope);
        builder.OpenElement(152, "div");
        builder.AddAttribute(153, "class", "m-modal-form__item");
        builder.AddAttribute(154, CssScope);
        builder.AddMarkupContent(155, "<div class=\"m-modal-form__label\" b-o0i3ff0wuk>打印张数</div>\r\n                            ");
        builder.OpenElement(156, "div");
        builder.AddAttribute(157, "class", "m-modal-form__control");
        builder.AddAttribute(158, CssScope);
        builder.OpenElement(159, "div");
        builder.AddAttribute(160, "class", "setting-form__control-stepper");
        builder.AddAttribute(161, CssScope);
        builder.OpenComponent<BootstrapInputNumber<int>>(162);
        builder.AddComponentParameter(163, "class", "m-modal-form__bs-input-number");
        builder.AddComponentParameter(164, "IsSelectAllTextOnFocus", true);
        builder.AddComponentParameter(165, "IsAutoFocus", true);
        // The bounds come from the min and max fields, 1 and 50, formatted as strings for the
        // component parameters.
        builder.AddComponentParameter(166, "Min", $"{min}");
        builder.AddComponentParameter(167, "Max", $"{max}");
        builder.AddComponentParameter(168, "PlaceHolder", "不打印");
        builder.AddComponentParameter(169, "ShowButton", true);
        builder.AddComponentParameter(170, "Step", "1");
        builder.AddComponentParameter(171, "Value", printCount);
        builder.AddComponentParameter(172, "ValueChanged", EventCallback.Factory.Create<int>(this, value => printCount = value));
        // ValueExpression names printCount as the bound field, as Blazor input components expect
        // alongside Value and ValueChanged.
        builder.AddComponentParameter(173, "ValueExpression", (System.Linq.Expressions.Expression<Func<int>>)(() => printCount));
        builder.CloseComponent();
        builder.AddMarkupContent(174, "\r\n                                    ");
        builder.AddMarkupContent(175, "<div class=\"setting-form__tips\" b-o0i3ff0wuk>请不要一次性打印超过50张，一次性打印过多可能会发热进而损坏打印机</div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(176, "\r\n            ");

        // 底部按钮
        builder.OpenElement(177, "div");
        builder.AddAttribute(178, "class", "setting__footer");
        builder.AddAttribute(179, CssScope);
        builder.OpenElement(180, "button");
        builder.AddAttribute(181, "class", "m-btn m-btn--sm m-btn--primary-outlined");
        // Stop only empties the pending queue; it cannot recall a label already being sent.
        builder.AddAttribute(182, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, StopPrintClick));
        builder.AddAttribute(183, CssScope);
        builder.AddMarkupContent(184, "停止打印");
        builder.CloseElement();
        builder.AddMarkupContent(185, "\r\n                ");
        builder.OpenElement(186, "button");
        builder.AddAttribute(187, "class", "m-btn m-btn--sm m-btn--primary");
        // Start queues printCount copies of the current label and then sends them one by one.
        builder.AddAttribute(188, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, StartPrintClick));
        builder.AddAttribute(189, CssScope);
        builder.AddMarkupContent(190, "开始打印");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Starts as an empty list so the printer loop in BuildRenderTree has a list to read even
    /// before initialisation has filtered the printers.
    /// </summary>
    List<BiPrinterInfo> printerInfos = new();
    /// <summary>
    /// Number of identical labels per batch; GetPrintCommands repeats the command list this many
    /// times.
    /// </summary>
    int printCount = 1;
    int min = 1;
    int max = 50;
    /// <summary>
    /// Either empty, meaning no logo row is printed, or a data URI produced by SetLogoClick or
    /// loaded from the saved setting.
    /// </summary>
    string logoImage = "";
    string orgName = "";
    /// <summary>
    /// The default custom text, used when the device has no saved seal label setting.
    /// </summary>
    string customText = "请在收餐时确保封条完好，祝用餐愉快";
    /// <summary>
    /// Used both as the square size the uploaded logo is scaled to and as the logo row's size in
    /// the label layout, so changing it moves the text rows too.
    /// </summary>
    int _logoSize = 80;

    /// <summary>
    /// LanczosScaler，这个类提供方法用于使用Lanczos3算法缩放图片。
    /// </summary>
    public static class LanczosScaler
    {
        /// <summary>
        /// Lanczos kernel with three lobes: sinc(x) times sinc(x/3), zero for distances of 3 or
        /// more and 1 at the centre. For example x 1.5 gives 3·sin(1.5π)·sin(0.5π)/(π²·2.25) ≈
        /// −0.135, and x 1 gives 0 because sin(π) is 0.
        /// </summary>
        static double LanczosKernel(double x)
        {
            x = Math.Abs(x);
            // Beyond three units the kernel contributes nothing.
            if (x >= 3) return 0;
            if (x < double.Epsilon) return 1;
            // The centre case is handled separately above because this formula divides by x²,
            // which is zero at x 0.
            return 3 * Math.Sin(Math.PI * x) * Math.Sin(Math.PI * x / 3) / (Math.PI * Math.PI * x * x);
        }

        /// <summary>
        /// 使用Lanczos3算法将Bitmap缩放到目标尺寸。
        /// </summary>
        /// <param name="source">源图片</param>
        /// <param name="targetWidth"></param>
        /// <param name="targetHeight"></param>
        public static Bitmap ScaleWithLanczos3(Bitmap source, int targetWidth, int targetHeight)
        {
            // Maps each target pixel back to a fractional source position, weights a five by five
            // block of nearby source pixels with the kernel in both directions, and normalises the
            // weighted sums. Distances are divided by the scale factor, so when shrinking the
            // kernel is measured in target pixels: with a 400 wide source and an 80 wide target,
            // scaleX is 5, target x 10 maps to source 50, and the taps 48 to 52 lie at distances
            // 0.4, 0.2, 0, 0.2 and 0.4.
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (targetWidth <= 0 || targetHeight <= 0) throw new ArgumentOutOfRangeException("目标尺寸必须大于0");

            // 获取源图片的尺寸
            int sourceWidth = source.Width;
            int sourceHeight = source.Height;

            // 创建新的Bitmap作为目标图片
            var result = new Bitmap(targetWidth, targetHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // The result keeps the source's DPI so it reports the same physical resolution.
            result.SetResolution(source.HorizontalResolution, source.VerticalResolution);

            // 计算缩放因子
            double scaleX = (double)sourceWidth / targetWidth;
            // The scale factors are source size per target pixel, above 1 when shrinking and below
            // 1 when enlarging.
            double scaleY = (double)sourceHeight / targetHeight;

            // 锁定源图片的数据以便进行直接的位图操作
            var srcData = source.LockBits(new Rectangle(0, 0, sourceWidth, sourceHeight),
                System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // 锁定目标图片的数据
            var destData = result.LockBits(new Rectangle(0, 0, targetWidth, targetHeight),
                System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // 直接处理内存中的图像数据以提高效率
            int srcStride = srcData.Stride;
            // Both buffers are locked as 32-bit ARGB, which GDI+ converts to whatever the source
            // format is, so every pixel is 4 bytes stored in blue, green, red, alpha order; the
            // stride is the padded byte length of one row.
            int destStride = destData.Stride;
            IntPtr srcScan0 = srcData.Scan0;
            IntPtr destScan0 = destData.Scan0;

            byte[] srcPixels = new byte[srcStride * sourceHeight];
            byte[] destPixels = new byte[destStride * targetHeight];

            // 将源像素数据复制到字节数组中
            Marshal.Copy(srcScan0, srcPixels, 0, srcPixels.Length);

            // 为目标图片中的每个像素执行插值计算
            for (int y = 0; y < targetHeight; y++)
            {
                // Target row y lands at source row y times scaleY, and its floor is the centre of
                // the vertical taps.
                double sourceY = y * scaleY; // 源图片中的Y坐标（浮动）
                int srcInitY = (int)Math.Floor(sourceY); // 源图片中的起始Y坐标（向下取整）

                for (int x = 0; x < targetWidth; x++)
                {
                    // The column is mapped the same way, giving the centre of the horizontal taps.
                    double sourceX = x * scaleX; // 源图片中的X坐标（浮动）
                    int srcInitX = (int)Math.Floor(sourceX); // 源图片中的起始X坐标（向下取整）

                    // 初始化颜色值
                    double red = 0, green = 0, blue = 0, alpha = 0;

                    // 在周围25个像素上应用Lanczos3核
                    double weightSum = 0;
                    // The taps run from two below to two above the floored centre in each
                    // direction; positions outside the image are clamped, so border pixels are
                    // repeated.
                    for (int j = -2; j <= 2; j++)
                    {
                        for (int i = -2; i <= 2; i++)
                        {
                            int srcX = Math.Clamp(srcInitX + i, 0, sourceWidth - 1);
                            int srcY = Math.Clamp(srcInitY + j, 0, sourceHeight - 1);
                            // The horizontal and vertical weights are multiplied, so the filter is
                            // separable: a tap at distance 0 in both directions gets weight 1, one
                            // at distance 1 in either direction gets 0.
                            double weightX = LanczosKernel((sourceX - srcX) / scaleX);
                            double weightY = LanczosKernel((sourceY - srcY) / scaleY);
                            double weight = weightX * weightY;

                            // The test is signed, so negative weights are skipped along with tiny
                            // positive ones and only non-negative contributions are summed.
                            if (weight < 1e-6) continue; // 忽略权重非常小的情况

                            // 获取源像素的颜色值（ARGB格式）
                            int srcOffset = srcY * srcStride + srcX * 4;
                            // The channels are read in memory order for 32-bit ARGB: blue, green,
                            // red, then alpha.
                            byte b = srcPixels[srcOffset];
                            byte g = srcPixels[srcOffset + 1];
                            byte r = srcPixels[srcOffset + 2];
                            byte a = srcPixels[srcOffset + 3];

                            // 累加颜色和权重
                            red += r * weight;
                            green += g * weight;
                            blue += b * weight;
                            alpha += a * weight;
                            weightSum += weight;
                        }
                    }

                    // 如果有足够的权重，则归一化颜色值
                    if (weightSum > 1e-6)
                    {
                        // Dividing by the weight total makes the weights sum to 1, so an evenly
                        // coloured area keeps its exact colour; when the total is tiny the sums
                        // are left as they are.
                        red /= weightSum;
                        green /= weightSum;
                        blue /= weightSum;
                        alpha /= weightSum;
                    }

                    // 将颜色值写入目标图片
                    int destOffset = y * destStride + x * 4;
                    // Each channel is clamped to 0–255 before the byte cast and written back in
                    // blue, green, red, alpha order to match the locked format.
                    destPixels[destOffset] = (byte)Math.Clamp(blue, 0, 255);
                    destPixels[destOffset + 1] = (byte)Math.Clamp(green, 0, 255);
                    destPixels[destOffset + 2] = (byte)Math.Clamp(red, 0, 255);
                    destPixels[destOffset + 3] = (byte)Math.Clamp(alpha, 0, 255);
                }
            }

            // 将目标像素数据复制回Bitmap
            Marshal.Copy(destPixels, 0, destScan0, destPixels.Length);

            // 解锁Bitmap
            source.UnlockBits(srcData);
            // The scaled pixels only become part of the result bitmap after the byte copy-back and
            // this unlock.
            result.UnlockBits(destData);

            // The caller receives a new bitmap and is responsible for disposing it.
            return result;
        }
    }
}
