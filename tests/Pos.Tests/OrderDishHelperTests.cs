/*
 * Checks how OrderDishHelper counts quantities already ordered, and checks its private sold-out
 * test through reflection. GetDishOrderNums picks its filter from the argument's Type: dish id,
 * small category, big category or an id list. It then sums ItemNum over matching lines and skips
 * package display lines. The sold-out test starts the static SaleoutStateManager with a loader
 * that returns prepared records. It ends the manager in finally so the state does not outlive the
 * test.
 */
using System.Reflection;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Cores;

namespace Pos.Tests;

/// <summary>
/// 已点数量统计（限购、起售校验用）：OrderDishHelper.GetDishOrderNums
/// </summary>
public class OrderDishHelperTests
{
    private static OrderItemData Line(long itemId, decimal num, long small = 0, long big = 0, OrderDishPackageFlag flag = default)
    {
        var item = new OrderItemData { ItemId = itemId, ItemNum = num, PackageFlag = flag };
        // Category ids are set through RefreshItemTypeExtra, which is where the counting reads
        // small and big categories from.
        item.RefreshItemTypeExtra(new ItemTypeExtraVModel { SmallDishTypeId = small, BigDishTypeId = big });
        return item;
    }

    /// <summary>
    /// Dish 1 has counted lines of 2 and 1.5 plus a display line of 3 that is skipped. Dish 2 has
    /// 4, and all lines share big category 100.
    /// </summary>
    private static readonly List<OrderItemData> Lines =
    [
        Line(1, 2, small: 10, big: 100),
        Line(1, 1.5m, small: 10, big: 100),
        // 套餐里的明细行不计数
        Line(1, 3, small: 10, big: 100, flag: OrderDishPackageFlag.DisplayDish),
        Line(2, 4, small: 11, big: 100),
    ];

    [Fact]
    public void CountsByDishId_SkipsPackageSubLines()
    {
        Assert.Equal(3.5m, OrderDishHelper.GetDishOrderNums(Lines, new GetDishOrderNumbersArg { Type = 1, ItemId = 1 }));
    }

    [Fact]
    public void CountsBySmallOrBigCategoryOrIdList_OtherTypesGiveZero()
    {
        // Small category 10 holds only dish 1's counted lines, 2 + 1.5 = 3.5. Big category 100
        // adds dish 2, 3.5 + 4 = 7.5.
        Assert.Equal(3.5m, OrderDishHelper.GetDishOrderNums(Lines, new GetDishOrderNumbersArg { Type = 2, ItemId = 10 }));
        Assert.Equal(7.5m, OrderDishHelper.GetDishOrderNums(Lines, new GetDishOrderNumbersArg { Type = 3, ItemId = 100 }));
        // Of ids 2 and 9, only dish 2 is in the cart, giving 4. An empty id list gives 0.
        Assert.Equal(4m, OrderDishHelper.GetDishOrderNums(Lines, new GetDishOrderNumbersArg { Type = 10, DishIds = [2, 9] }));
        Assert.Equal(0m, OrderDishHelper.GetDishOrderNums(Lines, new GetDishOrderNumbersArg { Type = 10, DishIds = [] }));
        // Type 4 selects nothing, and a null line list gives 0 instead of throwing.
        Assert.Equal(0m, OrderDishHelper.GetDishOrderNums(Lines, new GetDishOrderNumbersArg { Type = 4, ItemId = 1 }));
        Assert.Equal(0m, OrderDishHelper.GetDishOrderNums(null, new GetDishOrderNumbersArg { Type = 1, ItemId = 1 }));
    }

    /// <summary>
    /// 点菜前的售罄判断（OrderDish 拒点已售罄的菜）：没有规格算售罄；
    /// 每个规格都有售罄设置且全部售罄才算售罄，有一个规格没有设置或还有余量就仍可点
    /// </summary>
    [Fact]
    public async Task DishIsSaleout_OnlyWhenEverySpecHasASoldOutRecord()
    {
        // IsDishSaleout is private and static, so it is fetched by reflection and invoked with a
        // null target.
        var isSaleout = typeof(OrderDishHelper).GetMethod("IsDishSaleout", BindingFlags.Static | BindingFlags.NonPublic)!;
        var dish = new DishPriceModel
        {
            Dish = new DishModel { DishId = 7 },
            Specs = [new DishSpecModel { SpecId = 1 }, new DishSpecModel { SpecId = 2 }],
        };
        SaleOutVModel SoldOut(long specId) => new() { DishId = 7, SpecId = specId, SaleOutType = DishSaleOutType.Permanent };
        async Task<bool> With(params SaleOutVModel[] saleouts)
        {
            // Each call restarts the manager with only the given records, so one case never sees
            // another case's records.
            await SaleoutStateManager.BeginAsync(SaleoutContextScope.All, () => Task.FromResult(saleouts.ToList()));
            return (bool)isSaleout.Invoke(null, [dish])!;
        }

        try
        {
            Assert.True(await With(SoldOut(1), SoldOut(2)));
            // Spec 2 has no sold-out record, so the dish can still be ordered.
            Assert.False(await With(SoldOut(1)));
            // A LimitedForTotal record with TotalSaleNum 3 leaves stock on spec 2, so the dish is
            // not sold out even though spec 1 is.
            var left = SoldOut(2); left.SaleOutType = DishSaleOutType.LimitedForTotal; left.TotalSaleNum = 3;
            Assert.False(await With(SoldOut(1), left));
            // A dish with no specs counts as sold out.
            Assert.True((bool)isSaleout.Invoke(null, [new DishPriceModel { Dish = dish.Dish, Specs = [] }])!);
        }
        finally
        {
            SaleoutStateManager.End();
        }
    }
}
