/*
 * Gives API service facades two request-bound helpers: a permission check that resolves the
 * calling staff member from the HTTP request, and terminal registration keyed on the client device
 * id. Both read the protected request field, so a subclass must set it before calling either.
 * Failures surface as MessageException or AuthorizationException rather than as return values.
 */
using Microsoft.AspNetCore.Http;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public abstract class BaseWebApiServiceFacade
    {
        //service的权限校验方法，当前权限校验提取到service中
        protected HttpRequest _request;
        /// <summary>
        /// Checks run in order: missing authorizer, disabled account, system account (which skips
        /// the right lookup), then the per-operation right; only a failed right check reaches the
        /// descriptive denial.
        /// </summary>
        protected BiStaffInfo CheckRole(PosOperateType op, string operationName = "")
        {
            var authorizer = WebApiHelper.GetOperateAuthorizer(this._request);
            if (authorizer == null)
            {
                throw new MessageException("用户权限错误!");
            }
            string message = string.Empty;
            if (authorizer.IsEnable == 0)
            {
                throw new AuthorizationException(((int)op).ToString(),((int)op).ToString());
            }
            if (authorizer.IsSystem == 1)
            {
                return authorizer;
            }
            bool hasRight = AccountService.CheckUserRight(authorizer, (int)op);
            if (hasRight)
            {
                return authorizer;
            }
            // A non-blank operationName replaces the enum description in both messages.
            throw new AuthorizationException("没有【" + (string.IsNullOrWhiteSpace(operationName) ? op.GetDescription() : operationName) + "】操作权限", "没有【" + (string.IsNullOrWhiteSpace(operationName) ? op.GetDescription() : operationName) + "】操作权限，请输入有权限的账号和密码");
        }

        protected BiStaffInfo GetAuthUser()
        {
            // Unlike CheckRole, returns the authorizer with no null or enabled check.
            return WebApiHelper.GetOperateAuthorizer(this._request);
        }
        
        /// <exception cref="MessageException"></exception>
        internal async Task RegisterTerminalAsync()
        {
            //1.请求合法性校验
            var deviceId = "";
            //1.1.是否包含了设备名
            deviceId = WebApiHelper.GetClientDeviceId(this._request);
            if (string.IsNullOrEmpty(deviceId))
            {
                throw new MessageException("设备号为空，请检查！");
            }


            //2.如果终端未绑定，那么,注册终端
            try
            {
                //从请求头中获取特征，转化为终端类型
                var terminalType = WebApiHelper.GetTerminalType(this._request);
                await (new SystemService().CheckAndRegisterTerminal(deviceId, terminalType)); //2.将终端注册到数据库中
            }
            catch (Exception ex)
            {
                LogUtil.Error("注册终端失败：" + ex.ToString());
                // Any registration failure, including one from GetTerminalType, is logged in full
                // but rethrown with only its message.
                throw new MessageException("注册终端失败：" + ex.Message);
            }
        }
    }
}
