/*
 * Checks order view-model rules with the models and ConsumptionLogic. A spec's sale info falls
 * back to the spec's own price when no sale result is loaded, and coupon extras round-trip through
 * a payment's BusinessExtra string. Changing a cart line's spec reprices that line, and the
 * whole-order manual discount ceiling changes with whether dishes marked as not manually
 * discountable are counted. Each test builds its own ConsumptionLogic, so no cart state is shared
 * between tests.
 */
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;

namespace Models.Tests;

/// <summary>
/// Rules of the order view models: a spec's sale info, and the coupon extra kept in a payment's BusinessExtra.
/// </summary>
public class OrderModelRulesTests
{
    [Fact]
    public void Sale_info_uses_the_loaded_result_and_otherwise_the_spec_price()
    {
        var spec1 = new DishSpecModel { SpecId = 1, OriginPrice = 30m };
        var spec2 = new DishSpecModel { SpecId = 2, OriginPrice = 40m };
        var dish = new DishPriceModel { Specs = { spec1, spec2 } };
        // Only spec1 gets a loaded sale result. spec2 has none, so GetSaleInfo must build one from
        // spec2's OriginPrice and report it as sellable.
        dish.SpecSaleInfos.Add(new DishSpecSaleResult { Spec = spec1, SalePrice = 25m, CanSale = false });

        Assert.False(dish.GetSaleInfo(spec1).CanSale);
        Assert.Equal(25m, dish.GetSaleInfo(spec1).SalePrice);
        Assert.True(dish.GetSaleInfo(spec2).CanSale);
        Assert.Equal(40m, dish.GetSaleInfo(spec2).SalePrice);
    }

    [Fact]
    public void Coupon_extra_is_stored_in_business_extra_and_read_back()
    {
        var pay = new ConsumptionPayData { CouponExtraVm = new CouponPayExtraVModel { UsedCouponNum = 2, NoDeductionMsg = "" } };
        // The copy receives only the BusinessExtra string, so reading CouponExtraVm back shows the
        // setter serialized the extra into that string.
        var copy = new ConsumptionPayData { BusinessExtra = pay.BusinessExtra };

        Assert.Equal(2, copy.CouponExtraVm.UsedCouponNum);
        // BusinessExtra that cannot be parsed yields a default extra instead of an exception, so
        // UsedCouponNum reads as 0.
        Assert.Equal(0, new ConsumptionPayData { BusinessExtra = "not json" }.ThirdCouponExtraVm.UsedCouponNum);
    }

    [Fact]
    public void Changing_a_cart_item_spec_reprices_it()
    {
        var logic = new ConsumptionLogic();
        // AddToShopCart returns the added line instances, and the test keeps one, so later
        // assertions see the changes ChangeOrderItemSpec makes to it in place.
        var item = logic.AddToShopCart(new List<OrderItemData> { new OrderItemData { ItemId = 1, SpecId = 1, ItemNum = 2, ItemPrice = 10m, ItemOriginPrice = 10m } })[0];

        // Worked example: 2 items at the new sale price of 15 give TotalActualAmount 2 × 15 = 30,
        // replacing the earlier 2 × 10.
        Assert.True(logic.ChangeOrderItemSpec(item.GroupUniFlag, new ChangeOrderItemSpecParamVModel { SpecId = 2, SpecName = "大份", SalePrice = 15m }));
        Assert.Equal(2, item.SpecId);
        Assert.Equal(30m, item.TotalActualAmount);
        // An unknown GroupUniFlag makes ChangeOrderItemSpec return false rather than throw.
        Assert.False(logic.ChangeOrderItemSpec("missing", new ChangeOrderItemSpecParamVModel()));
    }

    [Fact]
    public void Whole_order_discount_maximum_leaves_out_no_discount_dishes_unless_forced()
    {
        var logic = new ConsumptionLogic();
        logic.AddToShopCart(new List<OrderItemData>
        {
            new OrderItemData { ItemId = 1, SpecId = 1, ItemNum = 2, ItemPrice = 10m, ItemOriginPrice = 10m },
            new OrderItemData { ItemId = 2, SpecId = 1, ItemNum = 1, ItemPrice = 30m, ItemOriginPrice = 30m, DishExtra = "{\"IsManualDiscount\":false}" }
        });
        // A whole-order amount reduction of 5 is set first, so the maximum is checked while
        // another manual discount is already present.
        logic.SetOrderManualDiscount(new ManualOrderDiscountParamVModel { Type = ManualOrderDiscountParamVModel.DiscountType.Amount, DiscountOrAmount = 5m }, false);

        // 已有的整单减免不计入，会被新的整单折扣替换
        Assert.Equal(20m, logic.GetOrderManualDiscountMaxAmount(false));
        // When forced, every line counts: 2 × 10 + 30 = 50. The unforced call above leaves out the
        // line whose DishExtra sets IsManualDiscount to false, giving 20.
        Assert.Equal(50m, logic.GetOrderManualDiscountMaxAmount(true));
        // For this cart, a default discount parameter produces exactly one conflict entry.
        Assert.Single(logic.CheckManualOrderDiscountPromoConflict(new ManualOrderDiscountParamVModel()));
    }
}
