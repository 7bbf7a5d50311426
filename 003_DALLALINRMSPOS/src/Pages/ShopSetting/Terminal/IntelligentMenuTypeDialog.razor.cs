/*
 * Sets up the terminal smart-tray settings dialog. Before rendering, it reconciles the
 * checkout-page button sort list in localConfig with the current RestaurantSettleFuncType values.
 * Save persists the whole config for this device's serial number, shows a confirmation and then
 * closes with localConfig. Cancel closes with the same localConfig without saving. Items and
 * DemoValues are fixed option lists for selectors.
 */
#pragma warning disable CS8618

using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.Configs;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Terminal;


/// <summary>
/// 智盘设置
/// </summary>
public partial class IntelligentMenuTypeDialog : BaseDialog<PosLocalConfigVModel>
{
    [Parameter]
    public PosLocalConfigVModel localConfig { get; set; } = new();
    
    /// <summary>
    /// 初始化方法
    /// </summary>
    /// <returns></returns>
    protected override async Task OnInitializedAsync()
    {
        // The sort list is reconciled before the base initialization runs, so the dialog starts
        // from a list that matches the enum.
        await RefreshTableCheckoutPageButtonCustomSort();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// 俏菜结账界面按钮自定义排序
    /// </summary>
    /// <returns></returns>
    private async Task RefreshTableCheckoutPageButtonCustomSort()
    {
        // 获取枚举值并排除None/0
        List<RestaurantSettleFuncType> enumValues = Enum.GetValues(typeof(RestaurantSettleFuncType)).Cast<RestaurantSettleFuncType>().Where(t => t != 0).OrderBy(e => (int)e).ToList();
        // Creates an empty container when the stored config has none, so the steps below can read
        // and extend DragDropItems.
        localConfig.CheckoutPageButtonCustomSort ??= new TableCardInformationVModel
        {
            DragDropItems = []
        };
        // 获取当前列表中已存在的枚举ID
        List<long> existingIds = localConfig.CheckoutPageButtonCustomSort.DragDropItems.Select(item => item.Id).ToList();

        // 创建新项列表
        List<DragDropItemVModel> newItems = [];

        // 检查并添加缺失的枚举项
        foreach (RestaurantSettleFuncType enumValue in enumValues)
        {
            // Example with enum values 1, 2, 3 (0 is excluded) and stored ids 2 and 5: ids 1 and 3
            // are added with SortIndex 0 and 2, id 2 is renamed, and id 5 is removed further down.
            int id = (int)enumValue;
            // If two stored items share an id, First renames only the first one, and both survive
            // the later filter.
            if (!existingIds.Contains(id))
            {
                // 创建新项
                newItems.Add(new DragDropItemVModel
                {
                    Id = id,
                    Name = enumValue.GetDescription(),
                    IsShow = true,
                    SortIndex = enumValues.IndexOf(enumValue)
                });
            }
            else
            {
                // 修改当前名称，已有的菜单如果名字不对，修改名称为最新的名称
                localConfig.CheckoutPageButtonCustomSort.DragDropItems.First(e => e.Id == id).Name = enumValue.GetDescription();
            }
        }

        // 将新项添加到列表中
        localConfig.CheckoutPageButtonCustomSort.DragDropItems.AddRange(newItems);

        // The ids are widened to long so they can be compared with DragDropItemVModel.Id.
        List<long> enumIds = enumValues.Select(e => (long)e).ToList();

        // 删除不在枚举中的项
        localConfig.CheckoutPageButtonCustomSort.DragDropItems = localConfig.CheckoutPageButtonCustomSort.DragDropItems.Where(item => enumIds.Contains(item.Id)).OrderBy(item => enumValues.IndexOf((RestaurantSettleFuncType)item.Id)).ToList();

        await Task.CompletedTask;
    }

    /// <summary>
    /// 关闭弹窗
    /// </summary>
    /// <returns></returns>
    private async Task OnCancel()
    {
        await Close(localConfig);
    }

    /// <summary>
    /// 保存
    /// </summary>
    /// <returns></returns>
    private async Task Save()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            PosConfigService bll = new();
            // The config is stored under the device serial number. The last argument is the
            // literal text "IntelligentSetting".
            await bll.SavePosConfigAsync(WindowsHelper.GetDeviceSn()!, localConfig, nameof(localConfig.IntelligentSetting));

            await AlertDialog.ShowInfoMessage("保存成功！");
        });

        // Close runs only after the loading-wrapped save and its message have finished.
        await Close(localConfig);
    }
    /// <summary>
    /// Option values are the strings "0" to "2", not numbers.
    /// </summary>
    private IEnumerable<BootstrapBlazor.Components.SelectedItem> Items { get; set; } = new BootstrapBlazor.Components.SelectedItem[]
    {
        new BootstrapBlazor.Components.SelectedItem{ Text = "EM13A/EM23",Value="0"},
        new BootstrapBlazor.Components.SelectedItem{ Text = "EM13",Value="1"},
        new BootstrapBlazor.Components.SelectedItem{ Text = "EM18",Value="2"}

    };

    /// <summary>
    /// This constructor takes the value first and the display text second.
    /// </summary>
    public List<BootstrapBlazor.Components.SelectedItem> DemoValues { get; set; } = new List<BootstrapBlazor.Components.SelectedItem>
    {
         new BootstrapBlazor.Components.SelectedItem("0","COM号"),
         new BootstrapBlazor.Components.SelectedItem("1","IP地址"),
    };
}
