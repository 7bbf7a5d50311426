/*
 * Lets the user pick which print schemes (ticket-outs) are linked to one printer. On
 * initialization it loads every scheme, keeps only those matching the printer's kind, and
 * pre-checks the ones whose ids the printer already holds. Rows can be toggled, opened for detail,
 * edited, or added through nested dialogs, and a Yes result from edit or add reloads the list.
 * Save sends the checked ids through PrinterApi.RelatedTicketOut, applies the returned mapping to
 * PrintService, then closes with Yes.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Print.TicketOut;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Print.Printer;

public partial class ChoiceTicketOutDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// 打印方案列表
    /// </summary>
    private List<TicketOutViewModel> ticketOutList = new List<TicketOutViewModel>();

    private int selectTicketoutType;

    /// <summary>
    /// 打印机
    /// </summary>
    [Parameter]
    public PrinterViewModel PrinterVModel { get; set; }

    #region
    protected async override Task OnInitializedAsync()
    {
        await InitData();
        await base.OnInitializedAsync();
    }
    #endregion
    #region 详情
    private async Task TicketOutDetail(TicketOutViewModel choiceTicketOut)
    {
        var option = new DialogCompOption()
        {
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object>() { ["TicketOutId"] = choiceTicketOut.TicketOutId },
        };
        // The detail dialog gets only the id, and its result is ignored, so the list is not
        // reloaded afterwards.
        await AlertDialog.ShowDialog<TicketOutDetialDialog, DialogResult>(option);
    }
    #endregion

    #region 编辑
    /// <summary>
    /// 编辑
    /// </summary>
    /// <returns></returns>
    private async Task EditTicketOut(TicketOutViewModel choiceTicketOut)
    {
        // Looks the row up again by id in the current list. The error path only happens when that
        // id is no longer among the loaded, type-filtered schemes.
        var viewModel = this.ticketOutList.Find(x => x.TicketOutId == choiceTicketOut.TicketOutId);
        if (viewModel == null)
        {
            await AlertDialog.ShowErrorMessage($"打印方案【{choiceTicketOut.TicketOutId}】不存在");
            return;
        }
        var option = new DialogCompOption()
        {
            Title = "",
            FullScreen = true,
            Size = Size.ExtraExtraLarge,
            ModalClass= "m-bs-fullscreen-modal",
            ComponentParamters = new Dictionary<string, object>() { ["ViewModel"] = viewModel }
        };
        var result = await AlertDialog.ShowDialog<EditTicketOutDialog, DialogResult>(option);
        // Only Yes triggers a reload and re-render; any other result leaves the list untouched.
        if (result == DialogResult.Yes)
        {
            await InitData();
            this.StateHasChanged();
        }
    }
    #endregion

    #region InitData 数据加载
    /// <summary>
    /// 数据加载
    /// </summary>
    /// <returns></returns>
    private async Task InitData()
    {
        await Invoke(async () =>
        {
            var list = InitViewModelUtils.GetAllTicketOutViewModel();
            //标签打印机 只能选择标签方案
            if (this.PrinterVModel.PrinterType == PrinterType.Tag) //标签打印方案
            {
                // A tag printer sees only Tag schemes.
                list = list.Where(x => x.TicketOutType == RomTicketOutType.Tag).ToList();
            }
            else
            {
                // Every other printer type sees all schemes except Tag ones, so the two choices
                // never overlap.
                list = list.Where(x => x.TicketOutType != RomTicketOutType.Tag).ToList();
            }

            // Makes the printer's id list non-null so the Contains check below cannot throw; this
            // assigns into the parameter object itself.
            this.PrinterVModel.TicketOutIdList ??= new List<long>();
            foreach (var choiceTicketOut in list)
            {
                choiceTicketOut.CanChecked = true;
                // Checked state is rebuilt from the printer's saved ids, so a reload after edit or
                // add discards any toggles not yet saved.
                choiceTicketOut.IsChecked = this.PrinterVModel.TicketOutIdList.Contains(choiceTicketOut.TicketOutId);
            }
            this.ticketOutList = list.ToList();
            await Task.CompletedTask;
        });
    }

    #endregion

    #region AddTicketOut  添加打印方案
    /// <summary>
    /// 添加打印方案
    /// </summary>
    /// <returns></returns>
    private async Task AddTicketOut(RomTicketOutType ticketOutType)
    {
        // The new scheme's type comes from the caller. Unlike edit, this dialog opens at default
        // size, not full screen.
        var ticketOut = new TicketOutViewModel()
        {
            TicketOutType = ticketOutType
        };
        var option = new DialogCompOption()
        {
            Title = "",
            ComponentParamters = new Dictionary<string, object>() { ["ViewModel"] = ticketOut }
        };
        var result = await AlertDialog.ShowDialog<EditTicketOutDialog, DialogResult>(option);
        if (result == DialogResult.Yes)
        {
            await InitData();
            this.StateHasChanged();
        }
    }
    #endregion

    #region CheckTickOut
    private async Task CheckTickOut(TicketOutViewModel choice)
    {
        // Only flips the in-memory flag; nothing is persisted until Save.
        choice.IsChecked = !choice.IsChecked;
        await Task.CompletedTask;
    }
    #endregion

    #region Save
    private async Task Save()
    {
        await InvokeInLoading(async () =>
        {
            // If nothing is checked, an empty list is still sent.
            var choiceTicketOutList = this.ticketOutList.Where(x => x.IsChecked).Select(x => x.TicketOutId).ToList();
           
            try
            {
                var mapTicketOutList = await new PrinterApi().RelatedTicketOut(this.PrinterVModel.PrinterId, choiceTicketOutList);
                // A null result leaves the dialog open with no message.
                if (mapTicketOutList != null)
                {
                    //更新内存数据
                    await PrintService.RelatedTicketOut(this.PrinterVModel.PrinterId, mapTicketOutList);
                    // Closes only after the in-memory mapping has been updated.
                    await this.Close(DialogResult.Yes);
                }
            }
            catch (Exception ex)
            {
                // Any failure from the API or PrintService is logged and shown, and the dialog
                // stays open for another try.
                LogUtil.Error($"ChoiceTicketOutDialog.Save：{ex}");
                await AlertDialog.ShowErrorMessage("保存异常：" + ex.Message);
            }
        });
    }
    #endregion
}
