/*
 * Two wine page checks against the cloud, each switched there first with UseCloudAsync. The first
 * saves a wine order of two bottles through WineService, reads its one dish line by the saved
 * order id, and takes both bottles out. It then renders WineTakeoutPage for that order and waits
 * for the order's card to show its status tag. The second opens AddWineItemDialog in the this-shop
 * scene with an empty item list and waits for the shop's wines to render.
 */
using Bunit;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.Wine;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.Models.ViewModels.Wine;
using DALLALIN.RMS.POS.Pages.Wine;

namespace Service.Tests;

/// <summary>
/// 取酒 lists a wine order taken out in full with its status in words; 存酒's 添加本店商品 lists the shop's wines as it opens.
/// </summary>
public partial class PosBusinessJobTests
{
    [Fact]
    public async Task AWineOrderTakenOutInFull_ShowsItsStatusInWords()
    {
        await UseCloudAsync();
        var wine = new WineService();
        // The save and the take-out each get a new GUID as business number, so no two runs share
        // one.
        var saved = await wine.WineSaveAsync(new WineSaveParamModel
        {
            BusinessNo = Guid.NewGuid().ToString("N"), CustomerName = "Wine test", CustomerPhone = "13900000601",
            DishItems = new() { new() { DishId = 3001, DishName = "红酒", SaveQuantity = 2 } }
        });
        // The take-out must name the saved dish line by its id, which the order detail returns;
        // Single fails the test if the save wrote more or fewer than one line.
        var dish = (await new WineApi().GetOrderDetailAsync(saved.WineSaveOrderId)).DishItems.Single();
        // Taking out both bottles saved leaves none.
        await wine.WineTakeOutAsync(new WineTakeOutParamModel
        {
            WineSaveOrderId = saved.WineSaveOrderId, BusinessNo = Guid.NewGuid().ToString("N"),
            WineTakeOutDishItems = new() { new() { WineSaveOrderDishId = dish.Id, DishName = dish.DishName, TakeOutQuantity = 2 } }
        });

        var (context, root, _) = await ShowAsync(_ => Task.CompletedTask, b =>
        {
            b.OpenComponent<WineTakeoutPage>(0);
            b.AddAttribute(1, nameof(WineTakeoutPage.SaveOrderId), saved.WineSaveOrderId);
            b.CloseComponent();
        });
        await using var __ = context;

        // The card is picked by customer name, since the page may list other orders, and the wait
        // allows up to 20 seconds for the page to load.
        root.WaitForAssertion(() => Assert.Equal("已取完", root.FindAll(".wine-card-item").Single(t => t.TextContent.Contains("Wine test")).QuerySelector(".wine-take-statu-tag")!.TextContent.Trim()), TimeSpan.FromSeconds(20));
    }

    [Fact]
    public async Task AddingShopWine_ListsTheWinesAsItOpens()
    {
        await UseCloudAsync();

        // Only the dialog's opening is checked here; its list result is never read.
        var (context, root, _) = await ShowAsync(alert => alert.ShowDialog<AddWineItemDialog, List<WineSaveDishItemViewModel>>(new DialogCompOption
        {
            ComponentParamters = new() { [nameof(AddWineItemDialog.WineSaveDishItems)] = new List<WineSaveDishItemViewModel>(), [nameof(AddWineItemDialog.UseScenario)] = WineDishScene.ThisShop }
        }));
        await using var __ = context;

        root.WaitForAssertion(() => Assert.Contains(root.FindAll(".dish-card__name"), t => t.TextContent.Trim() == "啤酒"), TimeSpan.FromSeconds(20));
    }
}
