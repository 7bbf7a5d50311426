/*
 * Lets the user reorder the table-status filter tabs and switch each one on or off, then saves the
 * result to the device's POS configuration. On initialisation the saved item list in localConfig
 * is reconciled with the DiningTableStatusType enum: missing statuses are appended, names are
 * refreshed, and items for statuses no longer in the enum are dropped. dragDropItemList mirrors
 * that list for rendering. Drags reorder and renumber the saved list and refresh the mirror, and
 * switches write IsShow into the shared item objects. Save writes localConfig and closes with Yes,
 * while cancel closes with No.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DialogResult = BootstrapBlazor.Components.DialogResult;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Panel;

/// <summary>
/// 桌台筛选栏自定义
/// </summary>
public class TableFilterCustomizeRowDialog : BaseDialog<DialogResult>
{
    private const string ScopeId = "b-johfs6oa4g";

    [Parameter]
    public PosLocalConfigVModel localConfig { get; set; } = new();
    /// <summary>
    /// Holds the same item objects as localConfig.TableFilterCustomizeRow.DragDropItems, so a
    /// switch toggle on a rendered row changes the saved item too; it is cleared and refilled after
    /// loading and after each drag.
    /// </summary>
    public readonly List<DragDropItemVModel> dragDropItemList = [];

    /// <summary>
    /// RootSelector matches the list div rendered inside the SortableList content, and Handle
    /// limits dragging to each row's label, leaving the switch clickable without starting a drag.
    /// </summary>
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
            // A config that has never stored this row starts with an empty list, so every status
            // is added below as a new item.
            if (localConfig.TableFilterCustomizeRow == null)
            {
                localConfig.TableFilterCustomizeRow = new TableCardInformationVModel
                {
                    DragDropItems = []
                };
            }

            // Statuses in ascending numeric order; a new item's SortIndex is its 0-based position
            // in this list.
            var diningTableStatusTypeList = Enum.GetValues(typeof(DiningTableStatusType))
                .Cast<DiningTableStatusType>()
                .OrderBy(e => (int)e)
                .ToList();
            var enumIds = localConfig.TableFilterCustomizeRow.DragDropItems.Select(item => item.Id).ToList();

            var tempDragDropItems = new List<DragDropItemVModel>();
            foreach (var item in diningTableStatusTypeList)
            {
                int id = (int)item;
                // Example: saved Ids 2 and 0 with enum values 0, 1 and 2 gives a new item for 1,
                // appended after the saved ones, so the list becomes 2, 0, 1.
                if (!enumIds.Contains(id))
                {
                    tempDragDropItems.Add(new DragDropItemVModel
                    {
                        Id = id,
                        Name = item.GetRemark(),
                        IsShow = true,
                        SortIndex = diningTableStatusTypeList.IndexOf(item),
                    });
                }
                else
                {
                    // Existing items keep their order and IsShow and only take the current remark
                    // as their name; with duplicate saved Ids only the first is renamed.
                    localConfig.TableFilterCustomizeRow.DragDropItems.First(item => item.Id == id).Name = item.GetRemark();
                }
            }

            localConfig.TableFilterCustomizeRow.DragDropItems.AddRange(tempDragDropItems);

            // Rebuilt from the enum's own values, so the filter keeps only items whose Id is still
            // a status; duplicates of a valid Id both stay.
            enumIds = diningTableStatusTypeList.Select(e => (long)e).ToList();
            localConfig.TableFilterCustomizeRow.DragDropItems = localConfig.TableFilterCustomizeRow.DragDropItems.Where(item => enumIds.Contains(item.Id)).ToList();

            dragDropItemList.Clear();
            dragDropItemList.AddRange(localConfig.TableFilterCustomizeRow.DragDropItems);

            // Nothing is awaited inside, so this only gives the lambda an awaited task.
            await Task.CompletedTask;
        }, "加载中，请稍候...", null, null, 200);
    }

    /// <summary>
    /// Called by SortableList after a drag with the row's old and new positions, which index the
    /// saved list because the rows render in that list's order.
    /// </summary>
    private async Task OnSortChanged(SortableEvent @event)
    {
        var items = localConfig.TableFilterCustomizeRow.DragDropItems;
        var oldIndex = @event.OldIndex;
        var newIndex = @event.NewIndex;
        var item = items[oldIndex];
        // Remove then insert moves the item: dragging 0 to 2 in A, B, C gives B, C, A.
        items.RemoveAt(oldIndex);
        items.Insert(newIndex, item);

        // After a drag every SortIndex is renumbered 1-based by position, e.g. B=1, C=2, A=3.
        var index = 1;
        foreach (var dragItem in items)
        {
            dragItem.SortIndex = index;
            index += 1;
        }

        // dragDropItemList is reordered to match, so the rendered rows follow the saved list.
        localConfig.TableFilterCustomizeRow.DragDropItems = items;
        dragDropItemList.Clear();
        dragDropItemList.AddRange(items);

        await Task.CompletedTask;
    }

    /// <summary>
    /// Nothing is undone here: reordering and switch changes already made stay on localConfig,
    /// which this dialog received as a parameter.
    /// </summary>
    async Task OnCancel()
    {
        await Close(DialogResult.No);
    }

    async Task Save()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // Sends the whole localConfig with the device serial and the name of the changed
            // property; if this call throws, the success message and Close(Yes) after it do not
            // run.
            var posConfigService = new PosConfigService();
            await posConfigService.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, nameof(PosLocalConfigVModel.TableFilterCustomizeRow));
            await AlertDialog.ShowInfoMessage("保存成功！");
            await Close(DialogResult.Yes);
        }, "保存中...", null, null, 200);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal dining-table-filter-modal");
        builder.AddAttribute(2, "data-flag", "TableFilterCustomizeRowDialog");
        builder.AddAttribute(3, ScopeId);

        // 标题栏
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, ScopeId);
        builder.AddMarkupContent(7, $"<div class=\"m-modal__title\" {ScopeId}>POS桌台筛选栏</div>");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "m-modal__close-btn");
        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddAttribute(11, ScopeId);
        builder.AddMarkupContent(12, $"<i class=\"iconfont icon-modal-close\" {ScopeId}></i>");
        builder.CloseElement();
        builder.CloseElement();

        // 预览与拖动列表
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "m-modal__body dining-table-filter-modal__body");
        builder.AddAttribute(16, ScopeId);
        builder.AddMarkupContent(17, $"<div class=\"preview-panel\" {ScopeId}><img class=\"preview-panel__image\" src=\"/images/setting/dining_table_status_filter_preview_bg.png\" {ScopeId}></div>");
        builder.AddMarkupContent(18, $"<div class=\"info-panel\" {ScopeId}><p {ScopeId}>标签信息支持拖动改变顺序，超出显示区域需滑动查看</p></div>");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "form-panel");
        builder.AddAttribute(21, ScopeId);
        builder.OpenComponent<SortableList>(22);
        builder.AddComponentParameter(23, "Class", "b-setting-drop j-mouse-y-scroll");
        builder.AddComponentParameter(24, "Option", _option);
        // Drag results come back through OnUpdate, which routes them to OnSortChanged.
        builder.AddComponentParameter(25, "OnUpdate", new Func<SortableEvent, Task>(OnSortChanged));
        builder.AddAttribute(26, "ChildContent", (RenderFragment)(listBuilder =>
        {
            listBuilder.OpenElement(27, "div");
            listBuilder.AddAttribute(28, "class", "b-setting-drop__list");
            listBuilder.AddAttribute(29, ScopeId);
            foreach (var item in dragDropItemList)
            {
                listBuilder.OpenElement(30, "div");
                listBuilder.AddAttribute(31, "class", "b-setting-drop__item");
                listBuilder.AddAttribute(32, ScopeId);

                listBuilder.OpenElement(33, "div");
                listBuilder.AddAttribute(34, "class", "b-setting-drop__label drag-handle");
                listBuilder.AddAttribute(35, ScopeId);
                listBuilder.AddMarkupContent(36, $"<i class=\"b-setting-drop__icon iconfont icon-drop\" {ScopeId}></i>");
                listBuilder.OpenElement(37, "span");
                listBuilder.AddAttribute(38, ScopeId);
                listBuilder.AddContent(39, item.Name);
                listBuilder.CloseElement();
                listBuilder.CloseElement();

                listBuilder.OpenElement(41, "div");
                listBuilder.AddAttribute(42, "class", "b-setting-drop__actions");
                listBuilder.AddAttribute(43, ScopeId);
                listBuilder.OpenComponent<Switch>(44);
                // The row with Id 0 cannot be switched here, so its IsShow stays as loaded.
                listBuilder.AddComponentParameter(45, "IsDisabled", item.Id == 0L);
                listBuilder.AddComponentParameter(46, "Value", item.IsShow);
                // The value is written straight into the item shared with localConfig, so Save
                // persists it without further copying.
                listBuilder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<bool>(this, value =>
                {
                    item.IsShow = value;
                }));
                listBuilder.AddComponentParameter(48, "ValueExpression", (Expression<Func<bool>>)(() => item.IsShow));
                listBuilder.CloseComponent();
                listBuilder.CloseElement();

                listBuilder.CloseElement();
            }
            listBuilder.CloseElement();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // 底部按钮
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "m-modal__footer");
        builder.AddAttribute(52, ScopeId);
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "m-modal__btns m-modal__btns--end");
        builder.AddAttribute(55, ScopeId);
        builder.OpenElement(56, "button");
        builder.AddAttribute(57, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddAttribute(59, ScopeId);
        builder.AddMarkupContent(60, "取消");
        builder.CloseElement();
        builder.OpenElement(62, "button");
        builder.AddAttribute(63, "class", "m-modal__btn m-modal__btn--primary");
        // Only this button saves; the close icon and the cancel button both go through OnCancel.
        builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
        builder.AddAttribute(65, ScopeId);
        builder.AddMarkupContent(66, "保存");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
