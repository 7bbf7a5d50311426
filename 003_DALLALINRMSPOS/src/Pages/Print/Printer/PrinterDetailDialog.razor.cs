/*
 * A detail dialog for one printer record, with actions to edit it, enable or disable it, delete
 * it, run a test print and manage its linked print schemes. Enable and delete call the remote
 * PrinterApi first and touch the local PrintService only when that call returns true. They then
 * close this dialog with Yes. Child dialogs for editing the printer or choosing a scheme close
 * this dialog too, passing their result back, unless they return No.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Print.TicketOut;
using System.Linq;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Print.Printer;

/// <summary>
/// 设备详情(打印机、客显、钱箱)
/// </summary>
public partial class PrinterDetailDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// Defaults to an empty model so the view never binds to null. The same instance is handed to
    /// the edit and scheme-choice dialogs.
    /// </summary>
    [Parameter]
    public PrinterViewModel PrinterVModel { get; set; } = new PrinterViewModel();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

    }

    /// <summary>
    /// 编辑信息
    /// </summary>
    private async Task EditPrinter()
    {
        // The dialog title is built from the description of the connection type, so each
        // connection kind gets its own heading.
        var title = "编辑" + PrinterVModel.ConnectType.GetDescription();
        var compOption = new DialogCompOption()
        {
            Title = title,
            Size = BootstrapBlazor.Components.Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                { nameof(PrinterVModel), PrinterVModel },
            }
        };
        var res = await AlertDialog.ShowDialog<EditPrinterDialog, DialogResult>(compOption);

        // Any result other than No, such as Yes or a close, ends this dialog and forwards that
        // result to the caller.
        if (res != BootstrapBlazor.Components.DialogResult.No)
        {
            await Close(res);
        }
    }

    /// <summary>
    /// 启用/停用
    /// </summary>
    /// <returns></returns>
    private async Task UpdatePrinterStatus()
    {
        var msg = "确认停用打印机";
        var ret = await AlertDialog.ShowConfirm(msg, "操作提示", true, true, Size.Small, "确认", "取消");
        if (ret != DialogResult.Yes)
        {
            return;
        }

        await this.InvokeInLoading(async () =>
        {
            // Toggles the flag. 0 becomes 1, and any nonzero value (1, or even 2) becomes 0.
            var enable = PrinterVModel.IsEnable == 0 ? 1 : 0;
            try
            {
                var printerApi = new PrinterApi();
                var ret = await printerApi.EnbalePrinter(PrinterVModel.PrinterId, enable);
                // The local print service and the in-memory model change only after the server
                // accepts. This keeps local state from running ahead of the server.
                if (ret)
                {
                    await PrintService.EnbalePrinter(PrinterVModel.PrinterId, enable);
                    PrinterVModel.IsEnable = enable;
                }

                // Closes with Yes whether or not the API returned true. A rejected change
                // therefore gives no separate message.
                await Close(DialogResult.Yes);
            }
            catch (Exception err)
            {
                // On an exception the error is logged and shown, and the dialog stays open so the
                // user can retry.
                LogUtil.Error($"EditPrinterDialog.UpdatePrinterStatus：{err}");
                await AlertDialog.ShowErrorMessage("保存异常：" + err.Message);
            }
        }, loadingMsg: "加载中，请稍候...");
    }

    /// <summary>
    /// 删除
    /// </summary>
    /// <returns></returns>
    private async Task DeletePrinter()
    {
        var msg = "确认删除打印机";
        var ret = await AlertDialog.ShowConfirm(msg, "操作提示", true, true, Size.Small, "确认", "取消");
        if (ret != DialogResult.Yes)
        {
            return;
        }

        await this.InvokeInLoading(async () =>
        {
            try
            {
                var printerApi = new PrinterApi();
                var ret = await printerApi.DeletePrinter(PrinterVModel.PrinterId);
                // The local copy is removed only after the server reports the delete succeeded.
                if (ret)
                {
                    await PrintService.DeletePrinter(PrinterVModel.PrinterId);
                }

                await Close(DialogResult.Yes);
            }
            catch (Exception err)
            {
                LogUtil.Error($"EditPrinterDialog.UpdatePrinterStatus：{err}");
                await AlertDialog.ShowErrorMessage("保存异常：" + err.Message);
            }
        }, loadingMsg: "加载中，请稍候...");
    }

    /// <summary>
    /// 打印测试
    /// </summary>
    private async Task PrintTest()
    {
        // FirstOrDefault returns null when the id is not in the cached printer list. That null is
        // passed on unchanged.
        var printer = DataCache.Instance.PrinterInfos.FirstOrDefault(x => x.PrinterId == PrinterVModel.PrinterId);
        var retMsg = await PrintTaskService.Instance.PrintTestData(printer);
        // The message returned by the print task is shown as-is, whether it reports success or
        // failure.
        await AlertDialog.ShowInfoMessage(retMsg);
    }

    /// <summary>
    /// 添加打印方案
    /// </summary>
    private async Task RelatedTicketOut()
    {
        var title = "选择打印方案";
        var compOption = new DialogCompOption()
        {
            Title = title,
            Size = BootstrapBlazor.Components.Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                { nameof(PrinterVModel), PrinterVModel },
            }
        };
        var res = await AlertDialog.ShowDialog<ChoiceTicketOutDialog, DialogResult>(compOption);

        if (res != BootstrapBlazor.Components.DialogResult.No)
        {
            await Close(res);
        }
    }

    /// <summary>
    /// 编辑方案
    /// </summary>
    private async Task EditTicketOut(TicketOutVModel ticketOutVModel)
    {
        // Builds a separate view model for the scheme editor rather than passing the list row
        // directly.
        var viewModel = InitViewModelUtils.GetTicketOutViewModel(ticketOutVModel);
        var compOption = new DialogCompOption()
        {
            Title = "",
            FullScreen = true,
            Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
            ModalClass = "m-bs-fullscreen-modal",
            ComponentParamters = new Dictionary<string, object>
            {
                { "ViewModel", viewModel },
            }
        };
        var ret = await AlertDialog.ShowDialog<EditTicketOutDialog, DialogResult>(compOption);
        // Only a Yes result re-renders this dialog. Unlike the printer edit, the detail dialog
        // stays open afterwards.
        if (ret == DialogResult.Yes)
        {
            this.StateHasChanged();
        }
    }

    /// <summary>
    /// 方案详情
    /// </summary>
    private async Task TicketOutDetial(TicketOutVModel ticketOutVModel)
    {
        var compOption = new DialogCompOption()
        {
            Size = BootstrapBlazor.Components.Size.Large,
            ComponentParamters = new Dictionary<string, object>
            {
                { nameof(TicketOutDetialDialog.TicketOutId), ticketOutVModel.TicketOut.TicketOutId },
            }
        };
        // The result is ignored because viewing a scheme changes nothing here.
        await AlertDialog.ShowDialog<TicketOutDetialDialog, DialogResult>(compOption);
    }
}
