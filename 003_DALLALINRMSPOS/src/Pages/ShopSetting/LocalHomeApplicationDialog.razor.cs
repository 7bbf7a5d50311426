/*
 * Lets the user reorder and show or hide the home-page application entries for this device. On
 * init the device's local config is loaded, then the working list `dragDropItems` is built from
 * it, or from `NavPageFuncType` when nothing is saved. Drag-sorting and "move to top" renumber
 * `SortIndex` in that list and point `localConfig.IndexPageSetting.DragDropItems` at the result.
 * Save writes that list back and persists only the `IndexPageSetting` property under the device
 * serial, then closes with Yes.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.FuncSelfDefine;


namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public partial class LocalHomeApplicationDialog : BaseDialog<DialogResult>
    {
        public PosLocalConfigVModel localConfig = new PosLocalConfigVModel();
        /// <summary>
        /// Working list bound to the sortable UI; its order and `SortIndex` values are what `Save`
        /// persists.
        /// </summary>
        List<DragDropItemVModel> dragDropItems = new List<DragDropItemVModel>();
        #region 方法
        protected override async Task OnInitializedAsync()
        {
            // Must run first, because `RefreshIndexPageSetting` reads `localConfig` to decide
            // between saved and default items.
            await RefreshGlobalConfig();
            await RefreshIndexPageSetting();

            await base.OnInitializedAsync();
        }

        private async Task RefreshGlobalConfig()
        {
            localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
            await Task.CompletedTask;
        }

        /// <summary>
        /// 初始化首页应用配置
        /// </summary>
        private async Task RefreshIndexPageSetting()
        {
            dragDropItems.Clear();

            // With no saved items, a default list is built with every enum entry shown, in
            // ascending numeric order.
            if (localConfig.IndexPageSetting == null
                || localConfig.IndexPageSetting.DragDropItems.Count == 0)
            {
                localConfig.IndexPageSetting = new();
                var orderedValues = Enum.GetValues<NavPageFuncType>()
                    .OrderBy(e => (int)e)
                    .ToList();

                // 使用数组索引到Id的映射关系
                for (int i = 0; i < orderedValues.Count; i++)
                {
                    var enumValue = orderedValues[i];
                    int id = (int)enumValue;  // 原始枚举值转换为int
                    string name = enumValue.GetDescription();  // 获取枚举描述

                    // Default `SortIndex` starts at 0 here, while the sorting handlers below
                    // renumber from 1; only the relative order matters.
                    dragDropItems.Add(new DragDropItemVModel
                    {
                        Id = id,
                        Name = name,
                        IsShow = true,
                        SortIndex = i  // 直接使用数组索引作为SortIndex
                    });
                }
            }
            else
            {
                // Saved items are re-sorted by `SortIndex` so the UI shows them in their stored
                // order.
                dragDropItems.AddRange(localConfig.IndexPageSetting.DragDropItems.OrderBy(x => x.SortIndex).ToList());
            }
            await Task.CompletedTask;
        }


        // 拖拽排序改变时触发
        private async Task OnSortChanged(SortableEvent @event)
        {
            // 获取当前拖拽的列表
            var draggedList = dragDropItems;

            // 更新列表顺序
            var movedItem = draggedList[@event.OldIndex];
            // Remove-then-insert applies `NewIndex` to the list after removal. For example, A,B,C
            // with OldIndex 2 and NewIndex 0 becomes C,A,B.
            draggedList.RemoveAt(@event.OldIndex);
            draggedList.Insert(@event.NewIndex, movedItem);

            // 更新排序索引
            int newIndex = 1;
            foreach (var item in draggedList)
            {
                // Renumbers from 1 in list order, so C,A,B gets 1,2,3.
                item.SortIndex = newIndex;
                newIndex++;
            }

            // 更新配置
            localConfig.IndexPageSetting.DragDropItems = draggedList;
            await Task.CompletedTask;
        }


        // 移动到最前面
        private async Task MoveToTop(DragDropItemVModel context)
        {
            int newIndex = 1;
            // 调整顺序
            foreach (var item in dragDropItems)
            {
                // The chosen item gets 0 and the rest get 1..n in their current order. For
                // example, A,B,C with C chosen gives A=1, B=2, C=0, which sorts to C,A,B.
                if (item.Id != context.Id)
                {
                    // 将指定项排在第一位，其他项按顺序递增
                    item.SortIndex = newIndex;
                    newIndex++;
                }
                else
                {
                    item.SortIndex = 0; // 将指定项的SortIndex设置为0，表示排在最前面
                }
            }

            // 根据新的排序索引重新排序
            localConfig.IndexPageSetting.DragDropItems = dragDropItems.OrderBy(x => x.SortIndex).ToList();

            // 清除并重新添加排序后的项目
            dragDropItems.Clear();
            // `ToList` above materializes the sorted copy before `Clear`, so the items survive the
            // clear and are re-added in the new order.
            dragDropItems.AddRange(localConfig.IndexPageSetting.DragDropItems);
            await Task.CompletedTask;
        }


        private async Task OnCancel()
        {
            await Close(DialogResult.No);
        }

        /// <summary>
        /// 保存
        /// </summary>
        private async Task Save()
        {
            await base.InvokeInLoadingWithLoadingTimer(
             func: async () =>
             {
                 var service = new PosConfigService();

                 // 更新数据
                 localConfig.IndexPageSetting.DragDropItems = dragDropItems;

                 // Only `IndexPageSetting` is named for saving, so other fields of `localConfig`
                 // are not written by this dialog.
                 await service.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, [nameof(PosLocalConfigVModel.IndexPageSetting)]);
                 await AlertDialog.ShowInfoMessage("排序和显示状态已成功保存！");

                 // The dialog closes only after the save and message succeed; `OnCancel` closes
                 // with No without saving.
                 await Close(DialogResult.Yes);
             },
             loadingMsg: "保存中...");
        }
        #endregion

        #region 控件数据
        /// <summary>
        /// Sorting is limited to elements under the `.b-setting-drop__list` root, and dragging
        /// starts only from `.drag-handle` elements.
        /// </summary>
        private readonly SortableOption _option = new()
        {
            RootSelector = ".b-setting-drop__list",
            Handle = ".drag-handle",
        };
        #endregion
    }
}
