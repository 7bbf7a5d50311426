/*
 * Exposes e-menu queries as named API actions: member edit data and gift cards, MQTT
 * configuration, order details and status, pre-order menus, print records and images, sell-out
 * settings, items required when saving an order, and shop info for switching. Each action gets
 * EMenuService through Instance with the current Request, awaits one service call, and wraps its
 * result in Success with the message "ok". No action inspects or changes the result, so its
 * content and any errors come from the service. The actions share no state here and need no
 * particular call order.
 */
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Sys;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using System.Collections.Concurrent;
using DALLALIN.RMS.WinService.Cores.Attributes;
using static DALLALIN.RMS.WinService.Cores.ApiBiz.EMenuService;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    public partial class EMenuApi : BaseApi
    {

        [Api("DALLALIN.EMenu.GetMemberEditInitData")]
        public async Task<IActionResult> GetMemberEditInitData(long cardId)
        {
            // The cardId is forwarded unchanged; zero or negative values are not checked here.
            var result = await EMenuService.Instance(this.Request).GetMemberEditInitData(cardId);

            return Success("ok", result);
        }

        [Api("DALLALIN.EMenu.GetMemberGiftCards")]
        public async Task<IActionResult> GetMemberGiftCards(QueryMemberGiftCardListParamModel requestData)
        {
            var result = await EMenuService.Instance(this.Request).GetMemberGiftCards(requestData);

            return Success("ok", result);
        }

        [Api("DALLALIN.EMenu.GetMqttConfigInfo")]
        public async Task<IActionResult> GetMqttConfigInfo()
        {
            // Takes no input, and the configuration the service returns is passed back as
            // received.
            var result = await EMenuService.Instance(this.Request).GetMqttConfigInfo();

            return Success("ok", result);
        }

        // 查询订单详情
        [Api("DALLALIN.EMenu.GetOrderDetail")]
        public async Task<IActionResult> GetOrderDetail(GetOrderDetailRequest requestData)
        {
            var result = await EMenuService.Instance(this.Request).GetOrderLogic(requestData);

            return Success("ok", result);
        }

        // 查询订单离散状态
        [Api("DALLALIN.EMenu.GetOrderLogic")]
        public async Task<IActionResult> GetOrderLogic(GetOrderLogicRequest requestData)
        {
            var result = await EMenuService.Instance(this.Request).GetOrderLogic(requestData);

            return Success("ok", result);
        }

        [Api("DALLALIN.EMenu.GetPreOrderMenuById")]
        public async Task<IActionResult> GetPreOrderMenuById(long id)
        {
            // The id is forwarded as received to the service's GetPreOrderMenu, without any range
            // check.
            var result = await EMenuService.Instance(this.Request).GetPreOrderMenu(id);

            return Success("ok", result);
        }

        [Api("DALLALIN.EMenu.GetPrintOrderRecordList")]
        public async Task<IActionResult> GetPrintOrderRecordList(PrintOrderRecordRequest requestData)
        {
            // The list request goes to the service's PrintOrderRecord unchanged, with no paging or
            // filtering added here.
            var result = await EMenuService.Instance(this.Request).PrintOrderRecord(requestData);

            return Success("ok", result);
        }

        [Api("DALLALIN.EMenu.GetPrintRecordImageBase64")]
        public async Task<IActionResult> GetPrintOrderRecordBase64(PrintRecordImageRequest requestData)
        {
            // The API is named GetPrintRecordImageBase64, which differs from this method's name,
            // and the PrintRecordImage result is returned unchanged.
            var result = await EMenuService.Instance(this.Request).PrintRecordImage(requestData);

            return Success("ok", result);
        }

        [Api("DALLALIN.EMenu.GetSaleoutConfigs")]
        public async Task<IActionResult> GetSaleoutConfigs()
        {
            var result = await EMenuService.Instance(this.Request).GetSaleoutConfigs();

            return Success("ok", result);
        }

        [Api("DALLALIN.EMenu.GetSaveOrderMustItems")]
        public async Task<IActionResult> GetSaveOrderMustItems(GetSaveOrderMustItemsRequest requestData)
        {
            var result = await EMenuService.Instance(this.Request).GetSaveOrderMustItems(requestData);

            return Success("ok", result);
        }

        /// <summary>
        /// Unlike the other actions here, this one has the SkipHandover and SkipSign attributes and
        /// takes no parameters.
        /// </summary>
        [Api("DALLALIN.EMenu.GetShopInfoForSwitch")]
        [SkipHandover]
        [SkipSign]
        public async Task<IActionResult> GetShopInfoForSwitch()
        {
            var result = await EMenuService.Instance(this.Request).GetShopInfoForSwitch();

            return Success("ok", result);
        }
    }
}
