/*
 * Exposes MPos endpoints for member data, orders, pre-orders, print records, sell-out settings and
 * required dishes, each registered under the name in its Api attribute. Every action passes its
 * argument unchanged to a service object obtained from MPosService.Instance(Request), awaits the
 * result, and returns it through the base class's Success helper with the message "ok". No action
 * here catches exceptions, so a failure in the service leaves the action without reaching Success.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.WinService.Cores.Attributes;
using DALLALIN.RMS.Common.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    /// <summary>
    /// MPos项目接口
    /// </summary>
    public partial class MPosApi : BaseApi
    {
        /// <summary>
        /// 获取会员可用次卡
        /// </summary>
        /// <param name="memberId"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetMemberCouponList")]
        public async Task<IActionResult> GetMemberCouponList(long memberId)
        {
            // The current Request is handed to MPosService.Instance. The member id goes through as
            // is, so zero or an id with no match is left to the service to handle.
            var response = await MPosService.Instance(Request).GetMemberCouponList(memberId);
            // Success is reached only after the awaited call completes without throwing; the
            // service result is passed through unchanged.
            return Success("ok", response);
        }

        /// <summary>
        /// 获取会员创建前置数据
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetMemberCreateInitData")]
        public async Task<IActionResult> GetMemberCreateInitData()
        {
            // Takes no input, so the result depends only on what the service reads for this
            // request.
            var response = await MPosService.Instance(Request).GetMemberCreateInitData();
            return Success("ok", response);
        }


        /// <summary>
        /// 获取会员编辑前置数据
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetMemberEditInitData")]
        public async Task<IActionResult> GetMemberEditInitData(long cardId)
        {
            // The card id goes through as is, so an unknown id is handled by the service.
            var response = await MPosService.Instance(Request).GetMemberEditInitData(cardId);
            return Success("ok", response);
        }

        /// <summary>
        /// 获取会员礼品卡列表
        /// </summary>
        [Api("DALLALIN.MPOS.GetMemberGiftCards")]
        public async Task<IActionResult> GetMemberGiftCards(QueryMemberGiftCardListParamModel requestData)
        {
            // The whole parameter model is forwarded; any filtering or paging fields it carries
            // are interpreted by the service, not here.
            var response = await MPosService.Instance(Request).GetMemberGiftCards(requestData);
            return Success("ok", response);
        }

        /// <summary>
        /// 获取会员标签
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetMemberTags")]
        public async Task<IActionResult> GetMemberTags()
        {
            var response = await MPosService.Instance(Request).GetMemberTags();
            return Success("ok", response);
        }


        /// <summary>
        /// 获取Mqtt配置信息
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetMqttConfigInfo")]
        [SkipAuthorize]
        [SkipHandover]
        public async Task<IActionResult> GetMqttConfigInfo()
        {
            // Unlike every other action in this class, this one carries SkipAuthorize and
            // SkipHandover, so whatever checks those attributes exempt do not apply to it.
            var response = await MPosService.Instance(Request).GetMqttConfigInfo();
            return Success("ok", response);
        }


        /// <summary>
        /// 获取订单详情
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetOrderDetail")]
        public async Task<IActionResult> GetOrderDetail(GetOrderDetailRequest requestData)
        {
            // Despite the endpoint name, this calls the service's GetOrderLogic. The compiler
            // picks the overload by the GetOrderDetailRequest argument type, which differs from
            // the type the GetOrderLogic endpoint below passes.
            var response = await MPosService.Instance(Request).GetOrderLogic(requestData);
            return Success("ok", response);
        }



        /// <summary>
        /// 获取订单数据
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetOrderLogic")]
        public async Task<IActionResult> GetOrderLogic(GetOrderLogicRequest requestData)
        {
            // This is the same service method name as in the detail endpoint above, but with
            // GetOrderLogicRequest, so overload resolution selects by this parameter type.
            var response = await MPosService.Instance(Request).GetOrderLogic(requestData);
            return Success("ok", response);
        }



        /// <summary>
        /// 获取预订单内容
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetPreOrderMenuById")]
        public async Task<IActionResult> GetPreOrderMenuById(long id)
        {
            // The endpoint is named ById, but it maps to the service's GetPreOrderMenu with the id
            // forwarded unchanged.
            var response = await MPosService.Instance(Request).GetPreOrderMenu(id);
            return Success("ok", response);
        }


        /// <summary>
        /// 获取打印小票记录列表
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetPrintOrderRecordList")]
        public async Task<IActionResult> GetPrintOrderRecordList(PrintOrderRecordRequest requestData)
        {
            // This list endpoint maps to the service's PrintOrderRecord, and its result is
            // returned without further shaping.
            var response = await MPosService.Instance(Request).PrintOrderRecord(requestData);
            return Success("ok", response);
        }

        /// <summary>
        /// 获取打印小票记录图片
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetPrintRecordImageBase64")]
        public async Task<IActionResult> GetPrintRecordImageBase64(PrintRecordImageRequest requestData)
        {
            // The result of PrintRecordImage is returned unchanged, so any Base64 encoding the
            // endpoint name refers to happens inside the service.
            var response = await MPosService.Instance(Request).PrintRecordImage(requestData);
            return Success("ok", response);
        }

        /// <summary>
        /// 获取沽清设置信息
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetSaleoutConfigs")]
        public async Task<IActionResult> GetSaleoutConfigs()
        {
            // Takes no input, and the sell-out settings returned come entirely from the service.
            var response = await MPosService.Instance(Request).GetSaleoutConfigs();
            return Success("ok", response);
        }


        /// <summary>
        /// 获取下单必须点的菜品
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetSaveOrderMustItems")]
        public async Task<IActionResult> GetSaveOrderMustItems(GetSaveOrderMustItemsRequest requestData)
        {
            // The request model is forwarded whole, so deciding which dishes are required rests
            // with the service.
            var response = await MPosService.Instance(Request).GetSaveOrderMustItems(requestData);
            return Success("ok", response);
        }
    }
}
