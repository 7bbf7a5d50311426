/*
 * Builds and edits this device's ordered list of quick-payment methods from the cached local
 * config and the enabled payment types. Loading merges the two: saved entries whose payment type
 * still qualifies keep their order, and new qualifying types are appended. dragDropItemList
 * mirrors localConfig.FastPaymentSettingSort.DragDropItems for display, and each edit refreshes
 * it. Dragging and move-to-top renumber SortIndex, the show toggle is capped at MAX_SHOW_NUM, and
 * Save writes only FastPaymentSettingSort.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;
using static DALLALIN.RMS.Common.Extends.ObjectExtend;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public partial class LocalFastPaymentPage : BaseComponent
    {

        public PosLocalConfigVModel localConfig = new ();

        /// <summary>
        /// Checked only when an item is switched on; saved configs with more shown items are not
        /// trimmed on load.
        /// </summary>
        private const int MAX_SHOW_NUM = 4;
        
        private List<BiPaymentPatternInfo> paymentPatterns = new ();
        
        /// <summary>
        /// Readonly, so every refresh uses Clear plus AddRange rather than assigning a new list.
        /// </summary>
        public readonly List<DragDropItemVModel> dragDropItemList = new ();

        private ShopSystemConfigVModel onlineConfig = new();

        /// <summary>
        /// Dragging starts only from a .drag-handle element inside the .b-setting-drop__list
        /// container.
        /// </summary>
        private readonly SortableOption _option = new()
        {
            RootSelector = ".b-setting-drop__list",
            Handle = ".drag-handle",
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
                onlineConfig = DataCache.Instance.OnlineConfig.DeepCloneByEmit();
                
                localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());

                // PayScene and PayTerminal are strings, so these are substring checks for the text
                // of 100.
                paymentPatterns = DataCache.Instance.PaymentTypes
                    .Where(t => t.IsEnable == 1 && t.PaymentPatternType != 200 && t.PaymentPatternType != 102 )  
                    .Where(t=> t.PayScene.Contains(100.ToStr()) && t.PayTerminal.Contains(100.ToStr()) )
                    .OrderBy(e => e.SortIndex)
                    .ToList();
            
                // With no saved ordering, the list starts empty and every qualifying pattern is
                // added as new below.
                localConfig.FastPaymentSettingSort ??= new()
                {
                    DragDropItems = new ()
                };
                
                var sourceList = localConfig.FastPaymentSettingSort.DragDropItems;
                var updatedList = new List<DragDropItemVModel>();
                
                // The first pass keeps saved entries in saved order with their IsShow and
                // SortIndex. It drops entries whose payment pattern is disabled or no longer
                // passes the filter.
                foreach (var item in sourceList)
                {
                    if (paymentPatterns.Any(p => p.PaymentPatternId == item.Id))
                    {
                        updatedList.Add(item);
                    }
                }
                
                // The second pass appends unsaved patterns, shown by default only for the two
                // named payment types. Each gets the current maximum plus one: kept SortIndex 1,
                // 2, 5 gives 6, then 7; an empty list starts at 1.
                foreach (var pattern in paymentPatterns)
                {
                    if (!sourceList.Any(i => i.Id == pattern.PaymentPatternId))
                    {
                        updatedList.Add(new DragDropItemVModel
                        {
                            Id = pattern.PaymentPatternId,
                            Name = pattern.PaymentPatternName,
                            IsShow = pattern.PaymentPatternName is "人民币" or "扫码支付",
                            SortIndex = updatedList.Count > 0 ? updatedList.Max(t => t.SortIndex) + 1 : 1
                        });
                    }
                }
                
                localConfig.FastPaymentSettingSort.DragDropItems = updatedList;
                dragDropItemList.Clear();
                dragDropItemList.AddRange(localConfig.FastPaymentSettingSort.DragDropItems);
                
                await Task.CompletedTask;
            });
        }
        
        /// <summary>
        /// OldIndex and NewIndex are treated as positions in the config list, so it must be in the
        /// displayed order. Example: [A,B,C] with C dragged from 2 to 0 becomes [C,A,B], renumbered
        /// 1, 2, 3.
        /// </summary>
        private async Task OnSortChanged(SortableEvent @event)
        {
            var sourceList = localConfig.FastPaymentSettingSort.DragDropItems;
            int oldIndex = @event.OldIndex;
            int newIndex = @event.NewIndex;
            var itemToMove = sourceList[oldIndex];
            sourceList.RemoveAt(oldIndex);
            sourceList.Insert(newIndex, itemToMove);
            int sortIndex = 1;
            foreach (var item in sourceList)
            {
                item.SortIndex = sortIndex;
                sortIndex++;
            }
            localConfig.FastPaymentSettingSort.DragDropItems = sourceList;
            dragDropItemList.Clear();
            dragDropItemList.AddRange(sourceList);
            await Task.CompletedTask;
        }
        
        /// <summary>
        /// Example: A1, B2, C3 with C chosen gives A1, B2, C0, sorted to C, A, B. The top item
        /// holds 0, not 1, until a drag renumbers from 1; OrderBy is stable, so the rest keep their
        /// order.
        /// </summary>
        private async Task MoveToTop(DragDropItemVModel context)
        {
            var sourceList = localConfig.FastPaymentSettingSort.DragDropItems;

            var sortIndex = 1;
            foreach (var item in sourceList)
            {
                if (item.Id != context.Id)
                {
                    item.SortIndex = sortIndex;
                    sortIndex++;
                }
                else
                {
                    item.SortIndex = 0;
                }
            }
            localConfig.FastPaymentSettingSort.DragDropItems = sourceList
                .OrderBy(x => x.SortIndex)
                .ToList();
            
            dragDropItemList.Clear();
            dragDropItemList.AddRange(localConfig.FastPaymentSettingSort.DragDropItems);
            
            await Task.CompletedTask;
        }

        private async Task ChangeShowStatus(bool show, DragDropItemVModel item)
        {
            if (show)
            {
                // The count is taken before the change, so a fifth switch-on is refused. Switching
                // off always passes.
                if (dragDropItemList.Count(t => t.IsShow) >= MAX_SHOW_NUM)
                {
                    await AlertDialog.ShowErrorMessage($"最只能设置{MAX_SHOW_NUM}个快捷支付");
                    // Re-renders so the toggle redraws from the unchanged IsShow value.
                    StateHasChanged();
                    return;
                }
            }
            
            item.IsShow = show;
            
            StateHasChanged();
        }

        private async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var posConfigService = new PosConfigService();
                // Only FastPaymentSettingSort is named, stored under the device serial number used
                // when loading.
                await posConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, 
                    nameof(localConfig.FastPaymentSettingSort));
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...");
        }
    }
}
