/*
 * Exposes handheld POS operations as HTTP actions, each bound by an Api attribute to a string key,
 * and answers with the inherited Local* or Cloud* result helpers. Most actions forward their
 * request unchanged to a static core-logic class and return its result as is. A few build the
 * answer here: three read the shop-info JSON cache, SyncBaseData refreshes local data and then
 * pulls numbering info, Login and CheckUserLastLogin unpack a result wrapper, and
 * SetHasMemberChecked updates one member sale order. The shop-info cache file and CfgMgr.Instance
 * configuration are the state shared between actions.
 */
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.BusinessLogicCommon.Mpos;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Common.ConfigModels;
using DALLALIN.RMS.Common.Extensions;
using DALLALIN.RMS.Common.Helper;
using DALLALIN.RMS.Common.ViewModels;
using DALLALIN.RMS.WinService.Cores.Attributes;
using DALLALIN.RMS.WinService.Cores.Helpers;
using DALLALIN.RMS.WinService.Cores.Mpos;
using DALLALIN.RMS.WinService.Cores.SysConstants;
using static DALLALIN.RMS.WinService.Cores.ApiHandles.MPosRequestModels;
using System.Net.NetworkInformation;
using DALLALIN.RMS.WinService.Cores.MposModels;
using DALLALIN.RMS.WinService.Cores.PosHandles;
using DALLALIN.RMS.Common.Utils;
using System.Runtime.CompilerServices;
using static DALLALIN.RMS.Models.GlobalConstant;
using DALLALIN.RMS.Models.ViewModels.Empolyee;
using DALLALIN.RMS.Models.ViewModels.MPos;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using static DALLALIN.RMS.WinService.Cores.EfficientPoint.SyncEfficientPointCoreLogic;
using static DALLALIN.RMS.WinService.Cores.MposModels.TrackModel;
using DALLALIN.RMS.Models.ParamModel.Member;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles
{
    /// <summary>
    /// MPosApi
    /// </summary>
    public partial class MPosApi : BaseApi
    {
        #region 1、基础接口

        /// <summary>
        /// 测试连接
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.Test")]
        [SkipSign]
        [SkipAuthorize]
        [SkipHandover]
        public async Task<IActionResult> Test()
        {
            // Returns a fixed success text and reads no cache, config or database, so a client can
            // use it to check that the service answers before any other call.
            return CloudSuccess("连接成功");
        }

        /// <summary>
        /// 获取门店信息 - 优先从本地获取，若本地没有 则从云端获取，既关系到除此之外返回登录终端的授权
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetShopInfoFromCloud")]
        [SkipSign]
        [SkipAuthorize]
        [SkipHandover]
        public async Task<IActionResult> GetShopInfoFromCloud(
                        GetShopInfoFromCloudRequest request
            )
        {
            // Passes the request straight to the common core logic and returns its result
            // unchanged; the cache-or-cloud lookup happens there, not in this method.
            return await MposCommonCoreLogic.GetShopInfoFromCloud(request);
        }

        /// <summary>
        /// 获取门店生产配号信息，仅用于手持切换数据库
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetShopInfoForSwitch")]
        [SkipSign]
        [SkipHandover]
        public async Task<IActionResult> GetShopInfoForSwitch()
        {
            // Exceptions become a bare local failure with no message, unlike the LAN actions
            // below, which include the exception text.
            try
            {
                // Reads the same cached shop-info file that GetLanConnectionInfo and
                // InitShopInfoByLAN read.
                ShopInfoModel? shopInfoModel = ReadMposFromJsonFile<ShopInfoModel>(JsonFilePathHelper.GetShopInfoCachePath());

                // The null-conditional chain gives defaults instead of throwing when the cache or
                // its shopInfo part is null: both missing yields ProductBatchNoPre "" and
                // ProductBatchNoSuffixNo 0.
                ShopLanConnectionInfoModel shopLanConnectionInfoModel = new ShopLanConnectionInfoModel()
                {
                    ProductBatchNoPre = shopInfoModel?.shopInfo?.productBatchNoPre ?? "",
                    ProductBatchNoSuffixNo = shopInfoModel?.shopInfo?.productBatchNoSuffixNo ?? 0
                };

                // Only the two numbering fields are set on the model; shop id, code, name and port
                // are left at their defaults.
                return LocalSuccess(shopLanConnectionInfoModel);
            }
            catch (Exception ex)
            {
                return LocalFailure();
            }
        }

        /// <summary>
        /// 获取门店局域网连接信息
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetLanConnectionInfo")]
        [SkipSign]
        [SkipHandover]
        public async Task<IActionResult> GetLanConnectionInfo()
        {
            // Any failure below, including a null cache read, is caught and returned as a local
            // failure carrying the exception message.
            try
            {
                // Collects the IPv4 addresses of this machine's network interfaces so the client
                // can choose an address to reach the port returned with them.
                ICollection<string> ips = IPAddressHelper.GetNetworkInterfaceIPv4s();

                // No null check follows: if this read or its shopInfo member is null, the member
                // accesses below throw and the catch turns that into the failure text.
                ShopInfoModel? shopInfoModel = ReadMposFromJsonFile<ShopInfoModel>(JsonFilePathHelper.GetShopInfoCachePath());

                // Combines cached shop identity with this computer's number and the configured
                // local server port; LocalServerConfigModel is dereferenced with !, so a missing
                // config also ends in the catch.
                ShopLanConnectionInfoModel shopLanConnectionInfoModel = new ShopLanConnectionInfoModel()
                {
                    ShopId = shopInfoModel!.shopInfo.id,
                    ShopCode = shopInfoModel!.shopInfo.code,
                    ShopName = shopInfoModel!.shopInfo.name,
                    ComputerNum = SysConstant.SYS_COMP_NUM,

                    ServerPort = CfgMgr.Instance.LocalServerConfigModel!.ServerPort,
                };

                // The anonymous object's property names, shopLanConnectionInfoModel and ips,
                // become the field names the client sees in the response.
                return LocalSuccess(new
                {
                    shopLanConnectionInfoModel,
                    ips,
                });
            }
            catch (Exception ex)
            {
                // The fixed prefix is joined with ex.Message, so the client receives the
                // underlying reason along with it.
                return LocalFailureWith("初始化门店信息失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 同步基础数据到本地缓存
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SyncBaseData")]
        [SkipAuthorize]
        [SkipHandover]
        public async Task<IActionResult> SyncBaseData(BaseDataCacheSyncRequest requestData)
        {
            // Entry log written before any work, so a sync that fails later still leaves a start
            // marker in the log.
            MposLog.Information($"≥≥≥1、同步基础数据框架，开始授权请求云端 ≤≤≤");

            // Both the sync and the pull below share this try, so an exception from either one is
            // reported the same way.
            try
            {
                // The shop id from the request is converted to Int64 and then narrowed to int for
                // SyncData. A null return means success; any other value is treated as the error
                // description.
                var syncCacheError = MposSyncCoreLogic.SyncData((int)requestData.ShopId.AsInt64());
                // On a sync error the method returns at once and the numbering pull below is not
                // run.
                if (syncCacheError != null)
                {
                    // The error object is formatted into the log text and reused as the response
                    // message just below.
                    MposLog.Error($"≥≥2、同步失败 ≤≤：{syncCacheError}");
                    // Sync errors and exceptions both return a CloudResultWrap with
                    // SystemConstants.Error.NORMAL, so a client cannot tell them apart by code,
                    // only by message.
                    return new CloudResultWrap<string>(SystemConstants.Error.NORMAL, $"{syncCacheError}");
                }

                //执行配号拉取信息
                TrackCoreLogic.PullInfoImm();
            }
            catch (Exception ex)
            {
                // Reached also when PullInfoImm throws after a sync that succeeded, so the client
                // sees a failure even though the local data was already refreshed.
                MposLog.Error($"≥≥2、同步失败 ≤≤：{ex.Message}");
                // The exception message is sent to the client unchanged.
                return new CloudResultWrap<string>(SystemConstants.Error.NORMAL, ex.Message);
            }
            // Reached only when SyncData returned null and PullInfoImm completed without throwing.
            return CloudSuccess("缓存成功", "");
        }

        /// <summary>
        /// Pos手持-主页
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.InitShopInfoByLAN")]
        [SkipSign]
        [SkipAuthorize]
        [SkipHandover]
        public async Task<IActionResult> InitShopInfoByLAN()
        {
            // Unlike GetLanConnectionInfo, this action checks for a missing cache before building
            // the model.
            try
            {
                // Same cache file as the other shop-info actions; its whole content is returned to
                // the client further down.
                var shopInfo = ReadMposFromJsonFile<ShopInfoModel>(JsonFilePathHelper.GetShopInfoCachePath());

                // Only the outer model is tested; a present file whose shopInfo part is null still
                // throws at the member accesses below and ends in the catch.
                if (shopInfo == null)
                {
                    // The same text is logged and returned, so the log entry and the client
                    // message match word for word.
                    MposLog.Information($"《《4、局域网方式-初始化门店信息：缓存失败：未获取到ShopInfoModel》》");
                    // Returns early, before CfgMgr is touched, so a missing config cannot mask the
                    // missing-cache message.
                    return LocalFailureWith("《《4、局域网方式-初始化门店信息：缓存失败：未获取到ShopInfoModel》》");
                }

                // Built the same way as in GetLanConnectionInfo: cached identity plus computer
                // number and configured server port.
                ShopLanConnectionInfoModel shopLanConnectionInfoModel = new ShopLanConnectionInfoModel()
                {
                    ShopId = shopInfo!.shopInfo.id,
                    ShopCode = shopInfo!.shopInfo.code,
                    ShopName = shopInfo!.shopInfo.name,
                    ComputerNum = SysConstant.SYS_COMP_NUM,

                    ServerPort = CfgMgr.Instance.LocalServerConfigModel!.ServerPort,
                };

                // Returns the connection model together with the full cached ShopInfoModel, not
                // the IP list that GetLanConnectionInfo sends.
                return LocalSuccess(new
                {
                    shopLanConnectionInfoModel,
                    shopInfo,
                });
            }
            catch (Exception ex)
            {
                // Catches failures from the member accesses and the config read above and reports
                // them with the exception message.
                return LocalFailureWith("初始化门店信息失败：" + ex.Message);
            }
        }

        #endregion

        #region 2、账户和登录

        /// <summary>
        /// 登录
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.Login")]
        [SkipAuthorize]
        [SkipHandover]
        public async Task<IActionResult> Login(LoginRequest requestData)
        {
            // The core logic returns a wrapper with HasError, errorMsg and two payload items; this
            // action only maps that wrapper to a response.
            var result = MposEmployeeCoreLogic.Login(requestData);

            // When HasError is set, only errorMsg is sent and both payload items are dropped.
            if (result.HasError)
                return LocalFailureWith(result.errorMsg);
            // Item1 and Item2 are renamed to userInfo and menus, which are the field names the
            // client reads.
            return LocalSuccess(new
            {
                userInfo = result.Item1,
                menus = result.Item2
            });
        }

        /// <summary>
        /// 检测员工上次登录单号和是否需要交班
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.CheckUserLastLogin")]
        [SkipAuthorize]
        [SkipHandover]
        public async Task<IActionResult> CheckUserLastLogin(CheckUserLastLoginRequest requestData)
        {
            // Uses the same wrapper shape as Login, but only Item1 is used here.
            var result = MposEmployeeCoreLogic.CheckUserLastLogin(requestData);

            // Error handling matches Login: the errorMsg text becomes a local failure.
            if (result.HasError)
                return LocalFailureWith(result.errorMsg);
            // Only Item1 is returned, without being wrapped in a named field.
            return LocalSuccess(result.Item1);
        }

        #endregion

        #region 3、订单相关接口

        /// <summary>
        /// 查询区域下以某个区域开头的所有台桌列表
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.FindTableOrderList")]
        [SkipAuthorize]
        public async Task<IActionResult> FindTableOrderList(FindTableOrderListRequest requestData)
        {
            // Forwarded unchanged; the table filtering is done entirely in the core logic.
            return await MposTableOrderCoreLogic.FindTableOrderList(requestData);
        }

        /// <summary>
        /// 获取开始交班信息
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.OpenHandover")]
        [SkipHandover]
        public async Task<IActionResult> OpenHandover(MPosOpenHandoverRequest requestData)
        {
            // Forwards the open-handover request and returns the core logic's result as it is.
            return await MposHandOverCoreLogic.OpenHandover(requestData);
        }

        /// <summary>
        /// 获取销售单相关设置
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetSaleoutConfigs")]
        public async Task<IActionResult> GetSaleoutConfigs()
        {
            // Takes no input; the settings come from the core logic.
            return await MposSaleoutCoreLogic.GetSaleoutConfigs();
        }

        /// <summary>
        /// 保存销售单
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SaveSaleout")]
        public async Task<IActionResult> SaveSaleout(CompressedDataRequest compressed)
        {
            // The compressed payload is handed over as received; this action does not unpack it.
            return await MposSaleoutCoreLogic.SaveSaleout(compressed);
        }

        /// <summary>
        /// 保存销售单
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SaveSaleouts")]
        public async Task<IActionResult> SaveSaleouts(CompressedDataRequest compressed)
        {
            // Same payload type as SaveSaleout but calls the plural core method, which is a
            // separate entry point.
            return await MposSaleoutCoreLogic.SaveSaleouts(compressed);
        }

        /// <summary>
        /// 作废菜品
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.CancelSaleout")]
        public async Task<IActionResult> CancelSaleout(CancelSaleoutRequest requestData)
        {
            // Forwards the cancel request directly to the sale-out core logic.
            return await MposSaleoutCoreLogic.CancelSaleout(requestData);
        }

        /// <summary>
        /// 更新剩余份数
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.UpdateSaleoutLeftNum")]
        public async Task<IActionResult> UpdateSaleoutLeftNum(CompressedDataRequest compressed)
        {
            // Handled by the table-order core logic rather than the sale-out one, although the
            // payload type is the same as the save actions.
            return await MposTableOrderCoreLogic.UpdateSaleoutLeftNum(compressed);
        }

        /// <summary>
        /// 清台
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.ClearTable")]
        public async Task<IActionResult> ClearTable(ClearTableRequest requestData)
        {
            // Forwards the clear request directly to the table-order core logic.
            return await MposTableOrderCoreLogic.ClearTable(requestData);
        }

        /// <summary>
        /// 云端开台/会员卡
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.OpenTable")]
        public async Task<IActionResult> OpenTable(AddOrderVModel requestData)
        {
            // Takes the shared AddOrderVModel instead of a request type from MPosRequestModels and
            // forwards it unchanged.
            return await MposTableOrderCoreLogic.OpenTable(requestData);
        }

        /// <summary>
        /// 获取预订单列表
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetBookOrders")]
        public async Task<IActionResult> GetBookOrders(GetBookOrdersRequest requestData)
        {
            // Forwards the booking query to the table-order core logic.
            return await MposTableOrderCoreLogic.GetBookOrders(requestData);
        }

        /// <summary>
        /// 更新预订单到店状态
        /// </summary>
        /// <param name="bookingOrderId"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.BookOrderArrived")]
        public async Task<IActionResult> BookOrderArrived(long bookingOrderId)
        {
            // Takes only the booking order id as a bare long value.
            return await MposTableOrderCoreLogic.BookOrderArrived(bookingOrderId);
        }

        /// <summary>
        /// 预订开台 - 预处理
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.BookOpenTablePrepare")]
        public async Task<IActionResult> BookOpenTablePrepare(BookOpenTablePrepareRequest requestData)
        {
            // The prepare step is a separate action from BookOpenTable; both forward to the
            // table-order core logic.
            return await MposTableOrderCoreLogic.BookOpenTablePrepare(requestData);
        }

        /// <summary>
        /// 预订开台
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.BookOpenTable")]
        public async Task<IActionResult> BookOpenTable(BookOpenTableRequest requestData)
        {
            // Forwards the booking open request and returns its result unchanged.
            return await MposTableOrderCoreLogic.BookOpenTable(requestData);
        }

        #endregion

        #region 4、会员接口

        /// <summary>
        /// 检索会员卡
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SearchMemberCard")]
        public async Task<IActionResult> SearchMemberCard(SearchMemberCardRequest requestData)
        {
            // Forwards the search to the member consume core logic.
            return await MposMemberConsumeCoreLogic.SearchMemberCard(requestData);
        }

        /// <summary>
        /// 检索会员卡
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetMemberCardById")]
        public async Task<IActionResult> GetMemberCardById(long cardId)
        {
            // Lookup by a single card id, passed on without checks.
            return await MposMemberConsumeCoreLogic.GetMemberCardById(cardId);
        }

        /// <summary>
        /// 获取会员标签库
        /// </summary>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetMemberTags")]
        public async Task<IActionResult> GetMemberTags()
        {
            // Takes no input and forwards to the member consume core logic.
            return await MposMemberConsumeCoreLogic.GetMemberTags();
        }

        /// <summary>
        /// 保存会员标签
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="tagIds"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SaveMemberTags")]
        public async Task<IActionResult> SaveMemberTags(Int64 memberId, List<Int64> tagIds)
        {
            // The member id and tag id list are passed through without checks, so empty or
            // duplicate tag ids are left to the core logic.
            return await MposMemberConsumeCoreLogic.SaveMemberTags(memberId, tagIds);
        }

        /// <summary>
        /// 获取会员储值卡列表
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetMemberGiftCards")]
        public async Task<IActionResult> GetMemberGiftCards(QueryMemberGiftCardListParamModel requestData)
        {
            // Uses the gift-card core logic, the only member action here that does.
            return await MposMemberGiftCardCoreLogic.GetMemberGiftCards(requestData);
        }

        /// <summary>
        /// 获取会员金额相关余额信息
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetCanUseBalanceForConsume")]
        public async Task<IActionResult> GetCanUseBalanceForConsume(MPosCanUseBalanceRequest requestData)
        {
            // Forwards the balance query as received.
            return await MposMemberConsumeCoreLogic.GetCanUseBalanceForConsume(requestData);
        }

        /// <summary>
        /// 进行用户密码校验
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.CheckMemberCardPay")]
        public async Task<IActionResult> CheckMemberCardPay(MPosCheckMemberCardPayRequest requestData)
        {
            // Forwards the card payment check to the member consume core logic.
            return await MposMemberConsumeCoreLogic.CheckMemberCardPay(requestData);
        }

        /// <summary>
        /// 设置会员卡是否已经验证（当卡余额为0的时候，直接把单子标记为验证）
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SetHasMemberChecked")]
        public async Task<IActionResult> SetHasMemberChecked(MPosSetHasMemberCheckedRequest request)
        {
            // The success result is built in advance and is returned only if the update below
            // reports success.
            CloudResultWrap<string> cloudResult = CloudSuccess("success", "");

            // The entity carries only Id and the CHECKED state. The result of the update is taken
            // with !, so a null result would throw here, and this method has no catch for it.
            ErrorCode errorCode = MemberSaleOrderEntityHelper.UpdateMemberSaleOrder(new Common.Mapper.MemberSaleOrderEntity()
            {
                Id = request.memberSaleOrderId,
                MemberCheckState = MemberSaleOrderCheckStateType.CHECKED,
            })!.ErrorCode;
            // Any code other than Success is sent back as its string form under
            // SystemConstants.Error.NORMAL.
            if (errorCode != ErrorCode.Success)
                return new CloudResultWrap<string>(SystemConstants.Error.NORMAL, $"{errorCode}");

            // Success body is "success" with an empty second argument, built the same way as
            // SyncBaseData's success result.
            return cloudResult;
        }

        /// <summary>
        /// 发送短信验证码
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.SendMemberVerifyCode")]
        public async Task<IActionResult> SendMemberVerifyCode(SendMemberVerifyCodeRequest requestData)
        {
            // Forwards the send request to the common core logic.
            return await MposCommonCoreLogic.SendMemberVerifyCode(requestData);
        }

        /// <summary>
        /// 校验卡密码
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.VerifyCardPwd")]
        public async Task<IActionResult> VerifyCardPwd(VerifyCardPwdRequest requestData)
        {
            // Forwards the password check to the common core logic.
            return await MposCommonCoreLogic.VerifyCardPwd(requestData);
        }

        /// <summary>
        /// Unlike its neighbours, this action calls the service layer itself and builds its own
        /// cloud result.
        /// </summary>
        [Api("DALLALIN.MPOS.ValidMemberVerifyCode")]
        public async Task<IActionResult> ValidMemberVerifyCode(ValidMemberVerifyCodeRequest requestData)
        {
            // Exceptions from creating the service or from validation are caught and turned into a
            // cloud failure.
            try
            {
                // The service is created from the current HTTP Request, so it is only usable while
                // a request is being handled.
                VerifyResult verifyResult = await ApiBiz.MPosService.Instance(this.Request).ValidVerifyCode(requestData);
                // Any failed check maps to the same REFUND_SECURITY_VERIFY_FAIL_CODE, whatever the
                // reason inside verifyResult.
                if (!verifyResult.Success) return CloudFailureWith(CommonErrorCodes.REFUND_SECURITY_VERIFY_FAIL_CODE);
                // A successful check returns only the text "success", with no data from
                // verifyResult.
                return CloudSuccess("success");
            }
            catch (Exception ex)
            {
                // The exception message is returned as the failure text.
                return CloudFailureWith(ex.Message);
            }
        }

        #endregion

        #region 5、点餐接口

        /// <summary>
        /// 获取订单备注、操作日志
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetOrderLogic")]
        public async Task<IActionResult> GetOrderLogic(GetOrderLogicRequest requestData)
        {
            // Routed to the sale-out core logic, while the other order queries in this section go
            // to the table-order core logic.
            return await MposSaleoutCoreLogic.GetOrderLogic(requestData);
        }

        /// <summary>
        /// 获取订单详情
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetOrderDetail")]
        public async Task<IActionResult> GetOrderDetail(GetOrderDetailRequest requestData)
        {
            // Forwards the detail request to the table-order core logic.
            return await MposTableOrderCoreLogic.GetOrderDetail(requestData);
        }

        /// <summary>
        /// 查询门店订单
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.QueryShopOrders")]
        public async Task<IActionResult> QueryShopOrders(ShopOrderListRequest requestData)
        {
            // Forwards the shop order query as received.
            return await MposTableOrderCoreLogic.QueryShopOrders(requestData);
        }

        /// <summary>
        /// 查询订单操作日志
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.QueryOrderOperationLogs")]
        public async Task<IActionResult> QueryOrderOperationLogs(OrderOperationLogRequest requestData)
        {
            // Forwards the operation-log query to the table-order core logic.
            return await MposTableOrderCoreLogic.QueryOrderOperationLogs(requestData);
        }

        /// <summary>
        /// 查询门店小票
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetPrintOrderRecordList")]
        public async Task<IActionResult> GetPrintOrderRecordList(PrintOrderRecordRequest requestData)
        {
            // The core method is named QueryPrintOrderRecordList, which does not match this
            // action's name; the request is passed on unchanged.
            return await MposTableOrderCoreLogic.QueryPrintOrderRecordList(requestData);
        }

        /// <summary>
        /// 补打小票
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.RepairPrintOrderRecord")]
        public async Task<IActionResult> RepairPrintOrderRecord(RepairPrintRecordRequest requestData)
        {
            // Forwards the reprint request to the table-order core logic.
            return await MposTableOrderCoreLogic.RepairPrintOrderRecord(requestData);
        }

        /// <summary>
        /// 获取小票图片
        /// </summary>
        /// <param name="requestData"></param>
        /// <returns></returns>
        [Api("DALLALIN.MPOS.GetPrintRecordImageBase64")]
        public async Task<IActionResult> GetPrintRecordImageBase64(PrintRecordImageRequest requestData)
        {
            // Forwards the image request; the result is returned as produced by the core logic.
            return await MposTableOrderCoreLogic.GetPrintRecordImageBase64(requestData);
        }

        #endregion
    }
}
