using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.ShopSetting;
using static Service.Tests.ServiceFixture;

namespace Service.Tests;

/// <summary>
/// 电子菜单设计: a saved design turns the second screen's no-order display to the e-menu.
/// </summary>
public partial class PosBusinessJobTests
{
    private const long SecondScreenPlanId = 990000000000183;

    [Fact]
    public async Task SavedEMenuDesign_ShowsTheEMenuWithoutOrders()
    {
        // the second-screen settings saved with 轮播图片, the latest plan
        await ExecuteAsync("INSERT INTO `bi_second_screen_setting_plan` (`id`, `whitout_order_show_type`, `whitout_order_config`, `ordering_show_type`, `is_enable`, `created_on`, `modified_on`, `status_code`) " +
                           "VALUES (@id, 1, '{}', 1, 1, NOW(), '2099-01-01', 1)", ("@id", SecondScreenPlanId));
        // the cloud stand-in keeps the plan too (settings/appconfig.json beside the tests, as the POS has it)
        Directory.CreateDirectory(Path.GetDirectoryName(ShopConfig.AppConfigFilePath));
        await File.WriteAllTextAsync(ShopConfig.AppConfigFilePath, "{\"ApiUrl\":\"http://127.0.0.1:5080\"}");
        DataCache.Instance.ClearAll();
        try
        {
            // as the 副屏设置 page opens it; the modals' script answers (its save runs under a loading modal)
            var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<EMenuDesignPage, string>(new DialogCompOption { FullScreen = true }), _ => { });
            await using var __ = context;

            await ClickAsync(root, "保存");

            Assert.True(await _service.EventuallyAsync(async () => (int)SecondScreenWithoutOrderShowType.EMenu ==
                Convert.ToInt32(await ScalarAsync("SELECT `whitout_order_show_type` FROM `bi_second_screen_setting_plan` WHERE `id` = @id", ("@id", SecondScreenPlanId))), TimeSpan.FromSeconds(10)));
        }
        finally
        {
            await ExecuteAsync("DELETE FROM `bi_second_screen_setting_plan` WHERE `id` = @id", ("@id", SecondScreenPlanId));
            DataCache.Instance.ClearAll();
        }
    }
}
