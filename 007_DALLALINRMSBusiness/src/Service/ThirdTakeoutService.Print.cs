/*
 * Prints a third-party takeout order from the consumption it was turned into. It checks the
 * takeout row and its ConsumptionId, loads that consumption through ConsumptionService, and keeps
 * the ordered, not-returned items. It then sends the takeout ticket through PrintService and the
 * kitchen tickets through the consumption service. Every failed check throws MessageException, so
 * nothing prints unless both the takeout order and its consumption exist.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.ThirdPlatform.ThirdTakeout;
using DALLALIN.RMS.BusinessLogicCommon;

namespace DALLALIN.RMS.Business.Services.ThirdTakeout
{
    public partial class ThirdTakeoutService
    {
        /// <summary>
        /// 打印外卖订单（外卖单、后厨总单、堂口单按参数选择）：外卖订单须已生成消费单，按消费单中已下单未退的菜品打印
        /// </summary>
        /// <param name="param">外卖订单与要打印的小票</param>
        /// <param name="isRepair">是否补打</param>
        public async Task Print(ThirdTakeoutPrintParamModel param, bool isRepair)
        {
            if (param == null || param.TakeoutOrderId <= 0)
            {
                throw new MessageException("参数错误");
            }
            long takeoutOrderId = param.TakeoutOrderId;
            var takeoutOrder = await new CommonBusiness().GetDb().Queryable<TpThirdTakeoutOrderInfo>()
                .Where(t => t.Id == takeoutOrderId).FirstAsync();
            if (takeoutOrder == null)
            {
                throw new MessageException("外卖订单不存在");
            }
            // A takeout order whose ConsumptionId is 0 or less has no consumption to read items or
            // fees from, so printing stops here.
            if (takeoutOrder.ConsumptionId <= 0)
            {
                throw new MessageException("外卖订单尚未生成消费单，不能打印");
            }
            LogUtil.Info($"打印外卖订单：{takeoutOrder.Id}（{takeoutOrder.ThirdOrderSerial}），外卖单 {param.IsPrintTakeout}，后厨总单 {param.IsPrintTakeoutKitchenTotal}，堂口单 {param.IsPrintTakeoutTangkou}，补打 {isRepair}");

            var service = await ConsumptionService.CreateConsumptionServiceByConsumptionId(takeoutOrder.ConsumptionId);
            var logic = service.OrderLogic;
            var main = logic?.MainOrder;
            // One check covers a null service logic, a null main order and a main order without
            // Order data.
            if (main?.Order == null)
            {
                throw new MessageException("订单不存在!");
            }
            // Amounts are calculated on the logic before its items and fees are read into the
            // ticket model below.
            logic.CalcConsumptionAmount();
            // Shopping-cart lines and lines whose IsReturn is not 0 are left out. This same list
            // feeds both the takeout ticket and the kitchen tickets.
            var items = logic.OrderItems.Where(t => !t.IsShopCart && t.IsReturn == 0).ToList();

            if (param.IsPrintTakeout)
            {
                var printService = new PrintService();
                await printService.AddTicketPrintTask(new PrintOrderModel
                {
                    TicketName = $"{takeoutOrder.ThirdDaySeq}外卖单",
                    Logic = logic,
                    OrderModel = new OrderModel(main.Order, logic.OrderFees, items)
                }, PrintTicketType.TakeoutCenter, isRepair, isRepair ? "补打" : string.Empty);
                // Saves the records queued by AddTicketPrintTask on this same PrintService
                // instance, so it has to come after that call.
                await printService.BatchSaveRecord();
            }
            // The takeout ticket above still prints when the list is empty, but kitchen tickets
            // need at least one item.
            if ((param.IsPrintTakeoutKitchenTotal || param.IsPrintTakeoutTangkou) && items.Count > 0)
            {
                // 后厨总单：每张订单的菜品合打一张；堂口单：每个菜品一张
                await service.PrintKitchenItemsAsync(items, param.IsPrintTakeoutTangkou, param.IsPrintTakeoutKitchenTotal, isRepair);
            }
        }
    }
}
