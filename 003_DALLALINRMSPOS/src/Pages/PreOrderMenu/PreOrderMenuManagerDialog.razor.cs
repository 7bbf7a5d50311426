/*
 * Manages pre-arranged menus from a dialog. It lists the cached menus, filtered by a keyword, and
 * loads the selected menu's detail along with its parsed amount logic. From there the user can
 * create, edit, delete or print a menu, or open a table with it. selectedId drives the flow:
 * OnSelect sets it, and LoadDetail fills detail and orderLogic, which Edit, Delete and Print then
 * read. A saved edit or a delete ends in OnRefresh, which re-reads the cache, reapplies the search
 * and reloads the detail. The dialog closes with ResultType 1 when a menu is picked, or 2 after a
 * table is opened with it.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.PreOrderMenu;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages;
using DALLALIN.RMS.POS.Pages.Restaurant;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;

namespace DALLALIN.RMS.POS.Pages.PreOrderMenu;

/// <summary>
/// 排菜单管理
/// </summary>
public partial class PreOrderMenuManagerDialog : BaseDialog<PreOrderMenuManagerDialogResult>
{
    /// <summary>
    /// Full list taken from DataCache; displayOrderMenus is the filtered subset shown, rebuilt by
    /// DoSearch whenever the list or keyword changes.
    /// </summary>
    private List<PreOrderMenuVModel> orderMenus = new();
    private List<PreOrderMenuVModel> displayOrderMenus = new();
    private string searchKeyword = string.Empty;

    [Parameter] public bool OnlySelect { get; set; }
    /// <summary>
    /// detail and orderLogic describe the menu in selectedId; LoadDetail clears orderLogic when the
    /// menu is gone but leaves detail holding whatever the service returned.
    /// </summary>
    private PosPreorderMenuInfo? detail;
    private ConsumptionLogic? orderLogic;
    /// <summary>
    /// Zero means nothing is selected; edit, delete, print, confirm and open-table all return early
    /// on zero.
    /// </summary>
    private long selectedId = 0;


    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await Invoke(async () =>
        {
            orderMenus = DataCache.Instance.PreOrderMenus;
            await DoSearch();
        });
    }

    private async Task OnSelect(PreOrderMenuVModel model)
    {
        // Clicking the already-selected menu again does nothing, so its detail is not fetched
        // twice.
        if (selectedId == model.Id)
        {
            return;
        }

        selectedId = model.Id;
        await LoadDetail();
    }

    private async Task LoadDetail()
    {
        // After Delete resets selectedId, OnRefresh reaches here and skips fetching the removed
        // menu.
        if (selectedId == 0)
        {
            return;
        }

        await Invoke(async () =>
        {
            var service = new PreOrderMenuService();
            detail = await service.GetById(selectedId);
            // A null record or StatusCode 0 is treated as deleted, so orderLogic is cleared and an
            // error is shown instead of parsing stale content.
            if (detail == null || detail.StatusCode == 0)
            {
                orderLogic = null;
                await AlertDialog.ShowErrorMessage("选中的排菜单已被删除");
                return;
            }

            // Content holds the serialized amount logic; Print later reads the main order remark
            // and the order items from it.
            orderLogic = ConsumptionLogic.DeserializeAmountLogic(detail.Content);
        });
    }

    private Task DoSearch()
    {
        // Starts from every menu, so an empty or whitespace keyword shows the full list.
        var linq = orderMenus.AsEnumerable();

        if (!searchKeyword.IsNullOrWhiteSpace())
        {
            string keyword = searchKeyword.Trim();
            // The trimmed keyword matches name or remark case-insensitively, e.g. " soup " matches
            // a menu named "Seafood Soup Set".
            linq = linq.Where(t => t.MenuName.Contains(keyword, System.StringComparison.OrdinalIgnoreCase) ||
                                   t.MenuRemark.Contains(keyword, System.StringComparison.OrdinalIgnoreCase));
        }

        displayOrderMenus = linq.ToList();
        return Task.CompletedTask;
    }

    /// <summary>
    /// 刷新
    /// </summary>
    /// <returns></returns>
    private async Task OnRefresh()
    {
        await Invoke(async () =>
        {
            // The cache is re-read and the current keyword reapplied, so the filter survives a
            // refresh; LoadDetail re-fetches the selection, reporting it if another user removed
            // it.
            orderMenus = DataCache.Instance.PreOrderMenus;
            await DoSearch();
            await LoadDetail();
            await AlertDialog.ShowInfoMessage("刷新成功");
        });
    }

    /// <summary>
    /// 创建
    /// </summary>
    /// <returns></returns>
    private async Task OnCreate()
    {
        await Invoke(async () =>
        {
            if (!await RightVerifyPower(Role.PosOperateType.CreatePreOrderMenu))
            {
                return;
            }

            var option = new DialogCompOption()
            {
                Title = "",
                FullScreen = true,
                Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object>() { }
            };
            // A non-null result means the edit dialog saved something; cancelling skips the
            // refresh.
            var reuslt = await AlertDialog.ShowDialog<EditPreOrderMenuDialog, EditPreOrderMenuDialogResult>(option);
            if (reuslt is not null)
            {
                await OnRefresh();
            }
        });
    }

    /// <summary>
    /// 编辑
    /// </summary>
    /// <returns></returns>
    private async Task Edit()
    {
        if (selectedId == 0)
        {
            return;
        }

        await Invoke(async () =>
        {
            if (detail == null)
            {
                return;
            }

            // Menus created by another staff member need the separate third-party modify
            // permission; a staff member's own menus need only the ordinary one.
            if (detail.CreatedBy != LocalData.CurrentStaffId)
            {
                if (!await RightVerifyPower(Role.PosOperateType.ModifyPreOrderMenuThirdPartyMenu))
                {
                    return;
                }
            }
            else
            {
                if (!await RightVerifyPower(Role.PosOperateType.ModifyPreOrderMenu))
                {
                    return;
                }
            }


            var option = new DialogCompOption()
            {
                Title = "",
                FullScreen = true,
                Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object>
                {
                    ["EditId"] = selectedId
                }
            };
            var reuslt = await AlertDialog.ShowDialog<EditPreOrderMenuDialog, EditPreOrderMenuDialogResult>(option);
            if (reuslt is not null)
            {
                await OnRefresh();
            }
        });
    }

    /// <summary>
    /// 删除
    /// </summary>
    /// <returns></returns>
    private async Task Delete()
    {
        if (selectedId == 0)
        {
            return;
        }

        // Permission is checked before the confirm prompt, so unauthorised staff never see it.
        if (!await RightVerifyPower(Role.PosOperateType.DeletePreOrderMenu))
        {
            return;
        }

        await Invoke(async () =>
        {
            var result =
                await AlertDialog.ShowConfirm("确定要删除排菜单[" + detail?.MenuName + "]吗？", "操作提示", true, true).ConfigureAwait(false);
            if (result != BootstrapBlazor.Components.DialogResult.Yes)
            {
                return;
            }

            var service = new PreOrderMenuService();
            await service.DeleteAsync(selectedId).ConfigureAwait(false);
            // Clearing the selection before OnRefresh makes LoadDetail skip, so no fetch of the
            // deleted menu is attempted.
            selectedId = 0;
            await OnRefresh();
        });
    }

    /// <summary>
    /// 打印
    /// </summary>
    /// <returns></returns>
    private async Task Print()
    {
        if (selectedId == 0)
        {
            return;
        }

        await Invoke(async () =>
        {
            var printService = new PrintService();
            var printModel = new PreOrderMenuPrintModel()
            {
                TicketName = "排菜单",
                OrderMemo = orderLogic.MainOrder.Order.RemakStr,
                PreOrderMenuMemo = detail.MenuRemark,
                PreOrderMenuName = detail.MenuName,
                OrgName = ServiceContext.Current.Shop.ShopName,
                Price = detail.TotalAmount.ToString("0.####"),
                OrderItems = orderLogic.OrderItems,
            };
            // The ticket is queued first, then BatchSaveRecord persists the queued print records.
            await printService.AddTicketPrintTask<PreOrderMenuPrintModel>(printModel, PrintTicketType.PreOrderMenu);
            await printService.BatchSaveRecord();
            // 弹框
            await AlertDialog.ShowInfoMessage("已发送打印指令");
        });
    }

    /// <summary>
    /// 确认选择
    /// </summary>
    /// <returns></returns>
    private async Task ConfrimSelect()
    {
        if (selectedId == 0)
        {
            return;
        }

        // ResultType 1 tells the caller to use SelectMenuId rather than an open-table result.
        await this.Close(new PreOrderMenuManagerDialogResult()
        {
            ResultType = 1,
            SelectMenuId = selectedId
        });
    }

    /// <summary>
    /// 进入开台
    /// </summary>
    /// <returns></returns>
    private async Task OpenTable()
    {
        if (selectedId == 0)
        {
            return;
        }

        await Invoke(async () =>
        {
            if (!await RightVerifyPower(Role.PosOperateType.OpenTablePreOrderMenu))
            {
                return;
            }

            var option = new DialogCompOption()
            {
                Title = "",
                Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object>
                {
                    ["Title"] = "排菜单开台",
                    ["SelectedTitle"] = "已选",
                    ["LockOrderTitle"] = "",
                    ["LockIsDisabled"] = true,
                    ["Multiple"] = false,
                    ["AllTables"] = TableOrderDataManager.AllTables,
                    ["LockSignFlags"] = TableOrderDataManager.AllTables.Where(t => !t.IsEmpty).Select(t => t.SignFlag)
                        .ToList(),
                }
            };
            var result = await AlertDialog.ShowDialog<SelectTableDialog, List<TableOrderVModel>>(option);
            // 返回的结果是有限可能是null
            if ((!result.IsNullOrEmpty()) && result!.Count == 1)
            {
                var model = result.FirstOrDefault();
                // The selected menu id rides along in the open-table parameters.
                var opResult = await UIHelper.InternalBeginOpenTable(AlertDialog,
                    model,
                    new InternalBeginOpenTableParam()
                    {
                        PreOrderMenuId = selectedId
                    });
                // The open-table outcome is handed back with ResultType 2 whatever it contains,
                // and this dialog closes.
                await Close(new PreOrderMenuManagerDialogResult()
                {
                    ResultType = 2,
                    OpenTableResult = opResult
                });
            }
        });
    }
}
