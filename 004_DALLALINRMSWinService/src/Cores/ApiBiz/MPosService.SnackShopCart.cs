/*
 * Three snack-order cart endpoints on the mobile POS service. Each one resolves the snack order
 * for the calling client and device, changes its cart, and returns the order state built by
 * BuildOrderLogicResult. Adding deserializes a JSON item list and appends packing-box child items
 * before one AddToShopCart call. Quantity changes pass straight through to the order. The take-out
 * switch either rebuilds packing boxes for every shown item or removes them all.
 */
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.ViewModels.MPos;
using SqlSugar;
using System.ComponentModel.Design;
using System.Linq;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// 移动Pos 服务
    /// </summary>
    public partial class MPosService : BaseWebApiServiceFacade
    {
        #region 快餐接口

        /// <summary>
        /// 添加到快餐连台购物车
        /// </summary>
        /// <returns></returns>
        public async Task<AddToShopCartResult> SnackAddToShopCart(SnackAddToShopCartRequest request)
        {
            if (request.CartContent.IsNullOrWhiteSpace())
                throw new MessageException("参数错误");

            // The request's cart content is a JSON array of OrderItemData, and it may deserialize
            // to no items.
            var cartData = JsonConvert.DeserializeObject<List<OrderItemData>>(request.CartContent);
            var (clientId, deviceId) = GetClientAndDeviceIds();
            // The add and change-quantity endpoints call the same factory with the same arguments,
            // so both act on the same client and device snack order.
            var consumption = await OrderService.CreatePOSSnackSettle(clientId, deviceId, null, true);
            if (consumption?.OrderLogic == null)
                throw new MessageException("创建快餐单失败");

            // This stays empty when the cart has no items; the current order is still returned.
            string msg = string.Empty;

            if (!cartData.IsNullOrEmpty())
            {
                SellServed(cartData);

                var resultData = GetPackingBoxChildItems(consumption, cartData);
                if (!resultData.IsNullOrEmpty())
                {
                    // Child items go into the same list so that a single AddToShopCart call adds
                    // them with their parents.
                    cartData.AddRange(resultData);
                }

                // The sort key is 1 for items with GroupQty 2 and a PrincipalChildUniFlag, and 0
                // otherwise. OrderBy is stable, so for [A(0), B(1), C(0)] the order becomes A, C,
                // B: those child items go last and the rest keep their order.
                var addToResult = await consumption.AddToShopCart(cartData.OrderBy(x => x.GroupQty == 2 && x.PrincipalChildUniFlag.IsNotEmpty() ? 1 : 0)
                    .ToList(), enableCombineRule: false);

                // Checks the items that AddToShopCart returned, and its text becomes the result's
                // Msg.
                msg = await CheckAddedItemsAsync(consumption, addToResult);
            }
            return new AddToShopCartResult
            {
                OrderLogic = BuildOrderLogicResult(consumption),
                Msg = msg,
            };
        }

        /// <summary>
        /// 改变平板连台加菜中菜品item 数量 0减
        /// </summary>
        /// <returns></returns>
        public async Task<OrderLogicResult?> SnackChangeShopCartItemNum(SnackChangeShopCartItemNumRequest? request)
        {
            if (request == null || request.GroupUniFlag.IsNullOrWhiteSpace())
                throw new MessageException("参数错误");

            var (clientId, deviceId) = GetClientAndDeviceIds();
            var consumption = await OrderService.CreatePOSSnackSettle(clientId, deviceId, null, true);
            if (consumption?.OrderLogic == null)
                throw new MessageException("创建快餐单失败");

            await consumption.ChangeShopCartItemNum(request.GroupUniFlag, request.ChangeNum);

            return BuildOrderLogicResult(consumption);
        }

        /// <summary>
        /// 快餐设置外带和堂食
        /// </summary>
        /// <returns></returns>
        public async Task<OrderLogicResult?> SetSnackTakeOut(SnackSetOrderTakeOutRequest? request)
        {
            if (request == null)
                throw new MessageException("参数错误");

            // Unlike the other two endpoints, this one looks up an existing order instead of
            // calling CreatePOSSnackSettle.
            var consumption = await GetDefaultConsumptionServiceAsync();
            if (consumption == null)
                throw new MessageException("当前终端未找到快餐订单");

            await consumption.SnackSetOrderTakeOut(request.IsTakeOut);
            if (request.IsTakeOut)
            {
                // Items flagged IsEmptyPacking are skipped so packing entries do not produce boxes
                // of their own.
                var cartData = consumption.OrderLogic.GetShowItems().Where(x => !x.IsEmptyPacking).ToList();
                if (!cartData.IsNullOrEmpty())
                {
                    // Boxes are keyed, so when two items yield the same key, the later item's box
                    // replaces the earlier one.
                    var result = new Dictionary<string, OrderItemData>();
                    foreach (var item in cartData)
                    {
                        var packingBoxes = ConsumptionService.GetPackingBoxes(item.Item);
                        foreach (var key in packingBoxes.Keys)
                            result[key] = packingBoxes[key];
                    }

                    // SetAllShopCartPackingBox is called only when at least one box was found.
                    if (result.Count > 0)
                        await consumption.SetAllShopCartPackingBox(result);
                }
            }
            else
            {
                await consumption.RemoveAllShopCartPackingBox();
            }

            return BuildOrderLogicResult(consumption);
        }

        #endregion
    }
}
