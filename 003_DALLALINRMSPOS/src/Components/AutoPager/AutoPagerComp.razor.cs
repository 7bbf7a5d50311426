/*
 * Hosts a carousel driven by a JavaScript module. It cascades its Id and ItemClassName to its
 * child parts, and each child renders an element whose id is a fixed prefix plus that Id.
 * InvokeInitAsync hands the script those same ids (container, prev, next, number and list number)
 * along with the item class, loop flag and direction. The child markup and the script must
 * therefore agree on every prefix. DisposeAsync asks the script to release the instance keyed by
 * the container id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Components.AutoPager;

/// <summary>
/// 自動輪播組件
/// </summary>
[ModuleAutoLoader(JSObjectReference = true)]
public class AutoPagerComp : BaseModuleComp
{
    /// <summary>
    /// 內容
    /// </summary>
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// 輪播項目 Class 名稱
    /// </summary>
    [Parameter]
    public string ItemClassName { get; set; }

    /// <summary>
    /// 方向
    /// </summary>
    [Parameter]
    public DirectionType Direction { get; set; }

    /// <summary>
    /// 迴圈
    /// </summary>
    [Parameter]
    public bool Loop { get; set; }

    /// <summary>
    /// 分頁清單啟用 Class 名稱
    /// </summary>
    [Parameter]
    public string PageListItemActiveClassName { get; set; }

    /// <summary>
    /// 分頁清單項目 Class 名稱
    /// </summary>
    [Parameter]
    public string PageListItemClassName { get; set; }

    /// <summary>
    /// JS釋放資源
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        // Uses the same "pager_"+Id key that init received, so the script can find the instance it
        // set up; the base disposal runs after this call.
        await Invoke(async () => await InvokeVoidAsync("dispose", "pager_" + Id), null, null);
        await base.DisposeAsync();
    }

    protected override Task OnInitializedAsync()
    {
        return base.OnInitializedAsync();
    }

    /// <summary>
    /// 初始化(可手動呼叫 JS)
    /// </summary>
    /// <returns></returns>
    protected override Task InvokeInitAsync()
    {
        // The arguments are positional. With Id "a1" the ids sent are "pager_a1", "pager_prev_a1",
        // "pager_next_a1", "pager_number_a1" and "pager_list_number_a1".
        return InvokeVoidAsync("init", "pager_" + Id, ItemClassName, "pager_prev_" + Id, "pager_next_" + Id, "pager_number_" + Id, "pager_list_number_" + Id, PageListItemClassName, PageListItemActiveClassName, Loop, Direction.ToStr());
    }

    /// <summary>
    /// 供 API 調用
    /// </summary>
    /// <returns></returns>
    public async Task JsInitAsync()
    {
        await InvokeInitAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<string>>(0);
        builder.AddAttribute(1, "Value", Id);
        // IsFixed makes the cascaded value fixed, so children read Id and ItemClassName once and
        // later changes are not pushed to them.
        builder.AddAttribute(2, "IsFixed", true);
        builder.AddAttribute(3, "Name", "Id");
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(idContent =>
        {
            idContent.OpenComponent<CascadingValue<string>>(5);
            idContent.AddAttribute(6, "Value", ItemClassName);
            idContent.AddAttribute(7, "IsFixed", true);
            idContent.AddAttribute(8, "Name", "ItemClassName");
            idContent.AddAttribute(9, "ChildContent", (RenderFragment)(itemContent => itemContent.AddContent(10, ChildContent)));
            idContent.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
