/*
 * Takes sale-out save requests from mobile ordering, rejects empty ones, logs the user and passes
 * each dish to SaleoutService.SaveSaleout. The batch path copies the shared setting once per dish,
 * so every save gets its own model.
 */
using DALLALIN.RMS.Business.Services.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.ViewModels.MPos;

using Newtonsoft.Json;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 移动点餐（MPos）发来的订单相关请求：沽清的保存
    /// </summary>
    public class PosOrderService
    {
        /// <summary>
        /// 实例
        /// </summary>
        public static PosOrderService Instance { get; } = new PosOrderService();

        /// <summary>
        /// 保存一个菜品的沽清（整单沽清时今日停售）
        /// </summary>
        public async Task HandleSaleout(SaveSaleoutRequest request, string userId)
        {
            // A null request or missing model is rejected before anything is logged or saved.
            if (request?.SaleOutModel == null) throw new MessageException("沽清数据为空");
            LogUtil.Info($"MPos保存沽清，用户：{userId}，菜品：{request.SaleOutModel.DishName}");
            await new SaleoutService().SaveSaleout(request.SaleOutModel, request.TimespanConfigList, request.IsAllSaleout);
        }

        /// <summary>
        /// 批量保存沽清：每个菜品按请求中的沽清设置各保存一条
        /// </summary>
        public async Task HandleSaleouts(SaveSaleoutsRequest request, string userId)
        {
            // The batch also needs a shared model and at least one dish; otherwise nothing is
            // saved.
            if (request?.SaleOutModel == null || request.Dishes == null || request.Dishes.Count == 0) throw new MessageException("沽清数据为空");
            LogUtil.Info($"MPos批量保存沽清，用户：{userId}，菜品数：{request.Dishes.Count}");
            var service = new SaleoutService();
            foreach (var dish in request.Dishes)
            {
                // The JSON round trip makes an independent copy, so setting dish fields never
                // changes the request's model or an earlier dish's copy.
                var model = JsonConvert.DeserializeObject<SaleOutVModel>(JsonConvert.SerializeObject(request.SaleOutModel));
                // Id is reset so each dish is saved from a model carrying no record Id.
                model.Id = 0;
                model.DishId = dish.DishId;
                model.DishName = dish.DishName;
                model.SpecId = dish.SpecId;
                model.SpecName = dish.SpecName;
                // Saves run one after another; if one throws, the remaining dishes are not
                // attempted.
                await service.SaveSaleout(model, request.TimespanConfigList, request.IsAllSaleout);
            }
        }
    }
}
