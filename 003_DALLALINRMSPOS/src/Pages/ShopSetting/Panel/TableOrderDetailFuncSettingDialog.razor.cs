/*
 * Lets the user reorder the buttons of the table order detail view and show or hide them, then
 * save that layout to this device's POS config. On start-up, LoadInitialData rebuilds
 * localConfig.TableOrderDetailFuncSetting from the TableOrderDetailFuncType values. It then copies
 * the setting's DragDropItems, sorted by SortIndex, into dragDropItemList, which is the list that
 * gets rendered. Dragging (OnSortChanged) and MoveToTop edit DragDropItems in place, renumber
 * SortIndex from 0 and rebuild that list. Save renumbers once more and passes only that setting's
 * property name to the save call. Cancel and the close icon end the dialog with DialogResult.No.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.Models.Enums.Config;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Platforms;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Panel;

/// <summary>
/// 桌台详细功能按钮显示/排序自定义弹窗
/// </summary>
public class TableOrderDetailFuncSettingDialog : BaseDialog<DialogResult>
{
    private const string ScopeId = "b-l30tkhim8t";

    /// <summary>
    /// 本地配置副本
    /// </summary>
    [Parameter]
    public PosLocalConfigVModel localConfig { get; set; } = new PosLocalConfigVModel();

    /// <summary>
    /// 拖拽排序的项目列表
    /// </summary>
    public readonly List<DragDropItemVModel> dragDropItemList = new List<DragDropItemVModel>();

    /// <summary>
    /// Sorting is attached under RootSelector, the list div that BuildDragDropList renders, and a
    /// drag can only start from elements with the drag-handle class, which is the name label of
    /// each row.
    /// </summary>
    private readonly SortableOption _option = new SortableOption
    {
        RootSelector = ".b-setting-drop__list",
        Handle = ".drag-handle"
    };

    /// <summary>
    /// Base initialisation runs first, then the list is filled before the async initialisation
    /// completes and the component renders again.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await LoadInitialData();
    }

    /// <summary>
    /// 初始化加载数据（使用本地缓存）
    /// </summary>
    private async Task LoadInitialData()
    {
        await InvokeInLoading(async () =>
        {
            // InitLocalConfig receives the stored setting and every TableOrderDetailFuncType
            // except None in ascending numeric order, and its result replaces the stored setting.
            localConfig.TableOrderDetailFuncSetting = PosLocalConfigVModel.InitLocalConfig(localConfig.TableOrderDetailFuncSetting, Enum.GetValues<TableOrderDetailFuncType>()
                .Where(t => t != TableOrderDetailFuncType.None)
                .OrderBy(t => (int)t)
                .Cast<Enum>().ToList());

            // Sorting by SortIndex restores the saved order; OrderBy is stable, so items with
            // equal indexes keep the order InitLocalConfig returned.
            localConfig.TableOrderDetailFuncSetting.DragDropItems = localConfig.TableOrderDetailFuncSetting.DragDropItems.OrderBy(item => item.SortIndex).ToList();

            // Clearing first keeps a repeated load from duplicating rows.
            dragDropItemList.Clear();
            dragDropItemList.AddRange(localConfig.TableOrderDetailFuncSetting.DragDropItems);

            // The delegate awaits nothing else; this line only keeps it an async lambda for
            // InvokeInLoading.
            await Task.CompletedTask;
        });
    }

    /// <summary>
    /// Handler for SortableList's OnUpdate. OldIndex is the row's position before the drag and
    /// NewIndex its final position, so removing and then inserting reproduces the move. With
    /// [A,B,C,D], OldIndex 3 and NewIndex 1, removal gives [A,B,C] and insertion gives [A,D,B,C].
    /// </summary>
    private async Task OnSortChanged(SortableEvent @event)
    {
        var items = localConfig.TableOrderDetailFuncSetting.DragDropItems;
        var item = items[@event.OldIndex];
        items.RemoveAt(@event.OldIndex);
        items.Insert(@event.NewIndex, item);
        // Renumbering every item keeps SortIndex equal to list position, 0 to Count-1 with no gaps
        // or repeats.
        for (int i = 0; i < items.Count; i++)
        {
            items[i].SortIndex = i;
        }
        // Rebuilding the copy makes the next render match the order already shown after the drag.
        dragDropItemList.Clear();
        dragDropItemList.AddRange(items);
        await Task.CompletedTask;
    }

    /// <summary>
    /// 置顶按钮点击事件
    /// </summary>
    /// <param name="context">项目上下文</param>
    private void MoveToTop(DragDropItemVModel context)
    {
        // Remove drops the first item equal to context and Insert puts it at index 0, so with
        // [A,B,C], moving C gives [C,A,B] and SortIndex becomes 0, 1, 2.
        var items = localConfig.TableOrderDetailFuncSetting.DragDropItems;
        items.Remove(context);
        items.Insert(0, context);

        for (int i = 0; i < items.Count; i++)
        {
            items[i].SortIndex = i;
        }

        dragDropItemList.Clear();
        dragDropItemList.AddRange(items);
    }

    /// <summary>
    /// 更新排序索引
    /// </summary>
    private void ResetSortIndex()
    {
        // Run before saving so SortIndex matches list position even when nothing was dragged, for
        // example when only visibility changed or the loaded indexes had gaps.
        for (int i = 0; i < localConfig.TableOrderDetailFuncSetting.DragDropItems.Count; i++)
        {
            localConfig.TableOrderDetailFuncSetting.DragDropItems[i].SortIndex = i;
        }
    }

    private async Task OnCancel()
    {
        // Closes without saving; this does not undo changes already made to localConfig's items.
        await Close(DialogResult.No);
    }

    /// <summary>
    /// 保存配置
    /// </summary>
    private async Task Save()
    {
        // The save runs inside the timed loading wrapper. The dialog stays open after the success
        // message, so it is closed afterwards with Cancel or the close icon.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // 在保存前更新排序索引
            ResetSortIndex();

            var _PosConfigService = new PosConfigService();
            // The device serial number is passed with the whole config, and the array names
            // TableOrderDetailFuncSetting as the property being saved.
            await _PosConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, new[] { nameof(localConfig.TableOrderDetailFuncSetting) });
            await AlertDialog.ShowInfoMessage($"保存成功！");
        });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal table-order-detail-layout-modal");
        builder.AddAttribute(2, "data-flag", "TableOrderDetailFuncSettingDialog");
        builder.AddAttribute(3, ScopeId);

        // 标题栏
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, ScopeId);
        builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {ScopeId}>桌台详细功能按钮显示/排序自定义</div>\n");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddAttribute(11, ScopeId);
        builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {ScopeId}></i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(13, "\n");

        // 内容区
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "m-modal__body table-order-detail-layout-modal__body");
        builder.AddAttribute(16, ScopeId);
        builder.AddMarkupContent(17, $"<div class=\"preview-panel\" {ScopeId}><img class=\"preview-panel__image\" src=\"/images/setting/table-order-detail-layout.png\" {ScopeId}></div>\n");
        builder.AddMarkupContent(18, $"<div class=\"info-panel\" {ScopeId}><p {ScopeId}>可[点击名称上下拖拽]或[置顶]，调整桌台详细功能按钮排序</p></div>\n");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "form-panel");
        builder.AddAttribute(21, ScopeId);
        // The rows come from BuildDragDropList as ChildContent and render inside the
        // SortableList's own frames, so their sequence numbers 27 to 56 do not clash with the ones
        // here. OnUpdate is wired to OnSortChanged.
        builder.OpenComponent<SortableList>(22);
        builder.AddComponentParameter(23, "Class", "b-setting-drop j-mouse-y-scroll");
        builder.AddComponentParameter(24, "Option", _option);
        builder.AddComponentParameter(25, "OnUpdate", new Func<SortableEvent, Task>(OnSortChanged));
        builder.AddAttribute(26, "ChildContent", (RenderFragment)BuildDragDropList);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(57, "\n");

        // 底部按钮
        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "m-modal__footer");
        builder.AddAttribute(60, ScopeId);
        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "m-modal__btns m-modal__btns--end");
        builder.AddAttribute(63, ScopeId);
        builder.OpenElement(64, "button");
        builder.AddAttribute(65, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddAttribute(67, ScopeId);
        builder.AddMarkupContent(68, "取消");
        builder.CloseElement();
        builder.AddMarkupContent(69, "\n");
        builder.OpenElement(70, "button");
        builder.AddAttribute(71, "class", "m-modal__btn m-modal__btn--primary");
        builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
        builder.AddAttribute(73, ScopeId);
        builder.AddMarkupContent(74, "保存");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// 拖拽排序列表
    /// </summary>
    private void BuildDragDropList(RenderTreeBuilder builder)
    {
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "b-setting-drop__list");
        builder.AddAttribute(29, ScopeId);
        // Rows carry no @key, so the diff matches them by position; after a reorder, each row's
        // text and handlers are redrawn from the new order.
        foreach (var context in dragDropItemList)
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "b-setting-drop__item");
            builder.AddAttribute(32, ScopeId);

            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "b-setting-drop__label drag-handle");
            builder.AddAttribute(35, ScopeId);
            builder.AddMarkupContent(36, $"<i class=\"b-setting-drop__icon iconfont icon-drop\" {ScopeId}></i>\n");
            builder.OpenElement(37, "span");
            builder.AddAttribute(38, ScopeId);
            builder.AddContent(39, context.Name);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(40, "\n");

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "b-setting-drop__actions");
            builder.AddAttribute(43, ScopeId);
            builder.OpenElement(44, "button");
            builder.AddAttribute(45, "class", "b-setting-drop__action-btn");
            // Each iteration's lambda captures its own context, so the eye button flips IsShow on
            // that row's item, which is the same object held in the config list.
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { context.IsShow = !context.IsShow; }));
            builder.AddAttribute(47, ScopeId);
            builder.OpenElement(48, "i");
            // The icon follows IsShow, and the re-render after a click swaps icon-show and
            // icon-hide.
            builder.AddAttribute(49, "class", "iconfont " + (context.IsShow ? "icon-show" : "icon-hide"));
            builder.AddAttribute(50, ScopeId);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(51, "\n");
            builder.OpenElement(52, "button");
            builder.AddAttribute(53, "class", "b-setting-drop__action-btn");
            // Moves this row's item to index 0 and renumbers the rest.
            builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { MoveToTop(context); }));
            builder.AddAttribute(55, ScopeId);
            builder.AddMarkupContent(56, $"<i class=\"iconfont icon-top\" {ScopeId}></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
