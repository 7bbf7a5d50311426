/*
 * Serves a tablet electronic-menu client check. It validates the shop code and the credentials,
 * checks the staff account, and requires EMenuVerType 2 from the remote shop lookup. It then
 * returns the shop's connection data as JSON: each field DES-encrypted under its own key, with the
 * whole string encrypted again.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Sys;
using System;
using System.Threading.Tasks;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// 电子菜单平板端业务
    /// </summary>
    public class WebApiServiceFacadeEMenu : BaseWebApiServiceFacade
    {
        /// <summary>
        /// Builds a new facade on every call, bound to the given HTTP request.
        /// </summary>
        public static WebApiServiceFacadeEMenu Instance(HttpRequest request)
        {
            return new WebApiServiceFacadeEMenu(request);
        }

        private WebApiServiceFacadeEMenu(HttpRequest request)
        {
            _request = request;
        }

        /// <summary>
        /// 平板检测客户端是否已对接
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Object> PadCheckClient(EMenuRequests.PadCheckClientRequest request)
        {
            //1、判断参数
            if (request.ShopCode.IsNullOrWhiteSpace() || request.UserName.IsNullOrWhiteSpace() || request.UserPwd.IsNullOrWhiteSpace())
            {
                // All three fields must be non-blank before any lookup happens; the shop code is
                // only checked for presence.
                throw new MessageException("参数错误");
            }
            //2、判断用户账户密码
            var staff = DataCache.Instance.GetStaffBySerial(request.UserName);
            if (staff == null)
            {
                throw new MessageException("员工不存在！");
            }
            // Unlike GetOperateAuthorizer, the enabled check runs before the password check, so a
            // disabled account reports that it is disabled whatever password was sent.
            if (staff.IsEnable != (int)BusinessLogicCommon.Enums.EnableStatus.Enable)
            {
                throw new MessageException("用户已被停用！");
            }
            if (!staff.LoginPassword.Equals(SecurityUtil.ConvertToMD5(request.UserPwd), StringComparison.OrdinalIgnoreCase))
            {
                throw new MessageException("密码输入错误！");
            }

            //3、再判断是否为智慧版本
            Models.ViewModels.Sys.ShopVModel shopInfo = await new ShopApi().GetShop(true);
            // Only the EMenuVerType value 2 passes; any other value rejects the call after the
            // credentials have already been accepted.
            if (shopInfo.EMenuVerType != 2)
            {
                throw new MessageException("基础版不支持此功能，请开通智慧版！");
            }

            var hostUrl = DataCache.Instance.OfflineConfig.HostUrl;
            // Every field except IsRegistered is DES-encrypted on its own with a separate key;
            // IsRegistered is sent as a plain boolean.
            var str = JsonConvert.SerializeObject(new
            {
                ShopKey = SecurityUtil.DesEncrypt("__SHOP_KEY_DES_KEY__", ShopConfig.Instance.ShopKey),
                ShopCode = SecurityUtil.DesEncrypt("__SHOP_CODE_DES_KEY__", ShopConfig.Instance.ShopCode),
                ShopName = SecurityUtil.DesEncrypt("__SHOP_NAME_DES_KEY__", ShopConfig.Instance.ShopName),
                OrgId = SecurityUtil.DesEncrypt("__ORG_ID_DES_KEY__", ShopConfig.Instance.OrgId.ToString()),
                IsRegistered = ShopConfig.Instance.IsRegistered,
                ImageHost = SecurityUtil.DesEncrypt("__IMAGE_HOST_DES_KEY__", DataCache.Instance.OfflineConfig.ImageHost),
                HostUrl = SecurityUtil.DesEncrypt("__HOST_URL_DES_KEY__", hostUrl)
            });
            // The serialized JSON is encrypted once more under another key, and the resulting
            // string is the whole response.
            return SecurityUtil.DesEncrypt("__ENCRYPT_DES_KEY__", str);
        }
    }
}
