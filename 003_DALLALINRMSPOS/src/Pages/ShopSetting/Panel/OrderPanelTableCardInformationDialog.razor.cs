/*
 * Merges the saved table-card items with the OrderTableCardInformationFuncType enum, lets the user
 * reorder them by drag or move-to-top, and saves only the TableCardInformation part of the config.
 * Every step edits localConfig.TableCardInformation.DragDropItems in place. dragDropItemList is
 * then refilled from that list so the rendered list matches it.
 */
using BootstrapBlazor.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;
using WindowsHelper = DALLALIN.RMS.Common.Platforms.WindowsHelper;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Panel;

/// <summary>
/// 桌台卡片信息设置
/// </summary>
public partial class OrderPanelTableCardInformationDialog : BaseDialog<DialogResult>
{
    /// <summary>
    /// The caller's object is edited directly, and OnCancel only closes, so edits made before
    /// cancelling stay in the caller's config.
    /// </summary>
    [Parameter]
    public PosLocalConfigVModel localConfig { get; set; } = new PosLocalConfigVModel();

    //右侧数据列表
    public readonly List<DragDropItemVModel> dragDropItemList = new List<DragDropItemVModel>();

    //组件配置
    private readonly SortableOption _option = new SortableOption
    {
        RootSelector = ".b-setting-drop__list",
        Handle = ".drag-handle"
    };

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await LoadInitialData();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
    }

    private async Task LoadInitialData()
    {
        await InvokeInLoading(async () =>
        {
            // With no saved data, an empty list is created so that every enum value is added below
            // as a new, shown item.
            if (localConfig.TableCardInformation == null)
            {
                localConfig.TableCardInformation = new TableCardInformationVModel();
                localConfig.TableCardInformation.DragDropItems = new List<DragDropItemVModel>();
            }

            // Values are sorted by numeric value, and a new item's SortIndex is its 0-based
            // position here. For example, the third value gets 2.
            var list = Enum.GetValues(typeof(OrderTableCardInformationFuncType))
                .Cast<OrderTableCardInformationFuncType>()
                .OrderBy(e => (int)e)
                .ToList();


            //枚举的类型ID
            var enumIds = list.Select(e => (long)e).ToList();

            // These are the Ids already saved, used to decide which enum values are new.
            var showList = localConfig.TableCardInformation.DragDropItems.Select(item => item.Id).ToList();
            //查找枚举中不存在的数据，添加到列表中
            var addCategoryList = new List<DragDropItemVModel>();

            foreach (var e in list)
            {
                int id = (int)e;

                //过滤掉已存在的数据
                if (!showList.Contains(id))
                {
                    addCategoryList.Add(new DragDropItemVModel
                    {
                        Id = id,
                        Name = e.GetDescription(),
                        IsShow = true, //默认显示
                        SortIndex = list.IndexOf(e)
                    });
                }
                else
                {
                    //同步名称
                    var item = localConfig.TableCardInformation.DragDropItems.First(item => item.Id == id);
                    // Saved items get their Name refreshed from the enum description, but their
                    // IsShow and SortIndex are kept.
                    item.Name = e.GetDescription();
                }
            }

            // New items go after the saved ones. Next, items whose Id is no longer an enum value
            // are dropped.
            localConfig.TableCardInformation.DragDropItems.AddRange(addCategoryList);

            //过滤掉枚举已被删除的数据
            localConfig.TableCardInformation.DragDropItems = localConfig.TableCardInformation.DragDropItems
                .Where(item => enumIds.Contains(item.Id))
                .ToList();

            dragDropItemList.Clear();
            dragDropItemList.AddRange(localConfig.TableCardInformation.DragDropItems);
            await Task.CompletedTask;
        });
    }

    private async Task OnSortChanged(SortableEvent @event)
    {
        var list = localConfig.TableCardInformation.DragDropItems;

        // The item is removed and then inserted at NewIndex. For example, moving OldIndex 0 to
        // NewIndex 2 turns [A,B,C] into [B,C,A], which is then renumbered 1, 2, 3.
        var item = list[@event.OldIndex];
        list.RemoveAt(@event.OldIndex);
        list.Insert(@event.NewIndex, item);

        var index = 1;
        foreach (var i in list)
        {
            i.SortIndex = index;
            index += 1;
        }

        localConfig.TableCardInformation.DragDropItems = list;

        dragDropItemList.Clear();
        dragDropItemList.AddRange(list);

        await Task.CompletedTask;
    }

    private void MoveToTop(DragDropItemVModel context)
    {
        var index = 1;

        foreach (var item in localConfig.TableCardInformation.DragDropItems)
        {
            // Items are matched by Name. The chosen item gets 0 and the others get 1..n in their
            // current order, so sorting puts it first. For example, choosing C in [A,B,C] gives
            // A=1, B=2, C=0, so the order becomes [C,A,B].
            if (item.Name != context.Name)
            {
                item.SortIndex = index;
                index += 1;
            }
            else
            {
                //如果是自己，设置sortIndex为0
                item.SortIndex = 0;
            }
        }

        localConfig.TableCardInformation.DragDropItems =
            localConfig.TableCardInformation.DragDropItems.OrderBy(x => x.SortIndex).ToList();

        dragDropItemList.Clear();
        dragDropItemList.AddRange(localConfig.TableCardInformation.DragDropItems);
    }


    private async Task OnCancel()
    {
        await Close(DialogResult.No);
    }

    private async Task Save()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            //只保存TableCardInformation
            var posConfigService = new PosConfigService();
            // Only the TableCardInformation property is written, keyed by this device's serial.
            // After an info message, the dialog closes with Yes.
            await posConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, ["TableCardInformation"]);

            await AlertDialog.ShowInfoMessage("保存成功！");
            await Close(DialogResult.Yes);
        });
    }
}
