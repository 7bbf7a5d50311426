/*
 * Runs an HTTP API that receives every business call as one signed JSON envelope and dispatches it
 * by name to a handler method found by reflection. DoAction checks the request's age, that this
 * host may serve requests, that the database is ready, the signature, the login, operation rights
 * and the open shift, in that order. It then binds the envelope's data to the handler's parameters
 * and invokes it. Every exception becomes an HTTP 200 reply with a status code and message, built
 * by ProcessException. ProcessCloudRequest replays a request that arrives with no HTTP call of its
 * own through the same pipeline.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business.Services.Handover;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Enums.WebApi;
using DALLALIN.RMS.WinService.Cores.Attributes;
using DALLALIN.RMS.WinService.Cores.ApiBiz;
using DALLALIN.RMS.WinService.Cores.ApiHandles;
using DALLALIN.RMS.WinService.Cores.Exceptions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;

namespace DALLALIN.RMS.WinService.Cores
{
    /// <summary>
    /// Everything routes under /api: a GET test endpoint and a single POST endpoint that takes all
    /// actions.
    /// </summary>
    [ApiController]
    [Route("/api")]
    public class ApiController : Controller
    {
        [HttpGet("test")]
        public Task<IActionResult> Test()
        {
            // Does no checks, so it answers even when the database is down or the caller is not
            // signed in.
            return Task.FromResult<IActionResult>(new JsonResult("ok"));
        }

        /// <summary>
        /// The handler is chosen by dto.name, and dto.data holds the handler's arguments as a JSON
        /// string.
        /// </summary>
        [HttpPost("")]
        public async Task<IActionResult> DoAction([FromBody] ActionDataModel dto)
        {
            // Exceptions thrown before binding, such as bad time, signature, login or shift, are
            // caught by the outer handler and are not logged with the request body.
            try
            {
                var reqTime = dto.timestamp;
                var reqWaitTime = DateTime.Now - reqTime;
                // The request time must be within 1440 minutes (24 hours) of local time in either
                // direction, because Math.Abs is used. A timestamp 25 hours old or 25 hours ahead
                // is rejected.
                if (Math.Abs(reqWaitTime.TotalMinutes) > 1440)
                {
                    throw new MessageException("无效的请求时间");
                }

                // When CanRun reports false, the reply names the first address in ServiceIPList,
                // or nothing after the colon if the list is empty.
                var hasRight = await ServiceHelper.CanRun(true).ConfigureAwait(false);
                if (!hasRight)
                {
                    throw new MessageException("非主机服务，当前主机服务IP为：" + DataCache.Instance.OfflineConfig.ServiceIPList.FirstOrDefault());
                }

                if (!DbConnectHelper.IsDbOk || !ShopConfig.Instance.IsRegistered)
                {
                    throw new MessageException("系统未初始化或未连接到数据库");
                }

                // The tuple supplies a handler instance, the MethodInfo used for attribute and
                // parameter checks, and a delegate taking (instance, argument array). The request
                // and raw data string are set on the instance before the handler runs.
                var (api, medthod, action) = ApiManager.GetApi(dto.name);
                api.Request = this.Request;
                api.OriginalData = dto.data;

                // Handlers marked SkipSign skip the signature check. All other checks below still
                // apply to them.
                if (medthod.GetCustomAttribute<SkipSignAttribute>() == null)
                {
                    //验证签名
                    ValidateSign(dto);
                }

                // The context is cleared before the checks so they start empty rather than with
                // whatever was last assigned. ValidateAuthorize fills it, and ValidateHandOver
                // reads it, loading the session itself only when the context is still empty, as
                // happens for SkipAuthorize handlers.
                ServiceContext.Current = null;
                WriteTerminal();
                ValidateAuthorize(medthod);
                await ValidateHandOver(medthod);

                var parameters = medthod?.GetParameters();
                var paramCount = parameters != null ? parameters.Length : 0;
                //调用时处理参数
                if (paramCount != 0)
                {
                    try
                    {
                        var firstParam = parameters?.FirstOrDefault();
                        object[] paramArrays = new object[paramCount];

                        // With one parameter, the whole data string is that parameter, not a
                        // property named after it. For example, data {"Id":5} for Foo(FooReq r)
                        // becomes a FooReq with Id 5, which is then checked with data annotations
                        // on all properties.
                        if (paramCount == 1)
                        {
                            var param = JsonConvert.DeserializeObject(api.OriginalData, firstParam.ParameterType);
                            if (param != null)
                            {
                                var validContext = new ValidationContext(param);
                                var ms = new List<ValidationResult>();
                                Validator.TryValidateObject(param, validContext, ms, true);

                                // The first validation error ends the request as a
                                // MessageException, so the caller only sees that one message.
                                foreach (var m in ms)
                                {
                                    throw new MessageException(m.ErrorMessage);
                                }
                            }

                            // If data deserializes to null, null is passed and no validation runs.
                            paramArrays[0] = param;
                        }
                        else
                        {
                            // With several parameters, data must be a JSON object keyed by
                            // parameter name. For M(long id, bool flag, int page = 1) and data
                            // {"id":"12","flag":"True"}, the array becomes [12L, true, 1]: page is
                            // missing from data, so it takes its declared default.
                            var param = JsonConvert.DeserializeObject<Dictionary<string, object>>(api.OriginalData);
                            int i = 0;
                            foreach (var p in parameters)
                            {
                                if (param.ContainsKey(p.Name) == false)
                                    paramArrays[i] = p.DefaultValue;
                                else if (p.ParameterType == typeof(string))
                                    paramArrays[i] = param[p.Name];
                                else if (p.ParameterType == typeof(long))
                                    paramArrays[i] = param[p.Name].ToLong();
                                else if (p.ParameterType == typeof(int))
                                    paramArrays[i] = param[p.Name].ToInt();
                                else if (p.ParameterType == typeof(uint))
                                    paramArrays[i] = TryConvertUtil.ToUInt(param[p.Name]);
                                else if (p.ParameterType == typeof(ulong))
                                    paramArrays[i] = TryConvertUtil.ToUInt64(param[p.Name], 0ul);
                                else if (p.ParameterType == typeof(decimal))
                                    paramArrays[i] = param[p.Name].ToDecimal();
                                else if (p.ParameterType == typeof(double))
                                    paramArrays[i] = (double)param[p.Name].ToDecimal();
                                else if (p.ParameterType == typeof(float))
                                    paramArrays[i] = TryConvertUtil.ToFloat(param[p.Name]);
                                else if (p.ParameterType == typeof(DateTime))
                                    paramArrays[i] = param[p.Name].ToDateTime();
                                else if (p.ParameterType == typeof(short))
                                    paramArrays[i] = TryConvertUtil.ToShort(param[p.Name], (short)0);
                                else if (p.ParameterType == typeof(ushort))
                                    paramArrays[i] = TryConvertUtil.ToShort(param[p.Name], (short)0);
                                else if (p.ParameterType == typeof(bool))
                                {
                                    // Boolean parsing ignores case and only "1" or "true" give
                                    // true. Any other value, such as "yes" or "0", gives false.
                                    var pValue = param[p.Name].ToStr().ToLower();
                                    paramArrays[i] = pValue == "1" || pValue == "true";
                                }
                                else
                                    paramArrays[i] =
                                        JsonConvert.DeserializeObject(param[p.Name].ToString(), p.ParameterType);
                                // The index follows the declaration order of the parameters, which
                                // is the order the delegate expects.
                                i++;
                            }
                        }

                        // A handler returning Task<IActionResult> has Task as its base type, so it
                        // takes the awaited branch. A handler returning IActionResult directly is
                        // called synchronously.
                        if (medthod.ReturnType.BaseType == typeof(Task))
                        {
                            var task = (Func<object, object[], Task<IActionResult>>)action;
                            var result = await task(api, paramArrays);
                            return result;
                        }
                        else
                        {
                            var func = (Func<object, object[], IActionResult>)action;
                            var result = func(api, paramArrays);
                            return result;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures during binding or inside the handler are logged with the whole
                        // envelope and data, then turned into the same status reply as the other
                        // failures.
                        LogUtil.Error("发生错误,request body: " + JsonConvert.SerializeObject(dto) + " ;request data:" + api.OriginalData + ";errsg:" + ex.ToString());
                        return ProcessException(ex);
                    }
                }
                else
                {
                    try
                    {
                        //无参数
                        if (medthod.ReturnType.BaseType == typeof(Task))
                        {
                            // Handlers with no parameters are bound straight to the api instance
                            // with CreateDelegate, and the action delegate from GetApi is not
                            // used. The method's signature must match the delegate type exactly,
                            // or CreateDelegate throws and the error is caught below.
                            var task = (Func<Task<IActionResult>>)medthod.CreateDelegate(typeof(Func<Task<IActionResult>>), api);
                            var result = await task();
                            return result;
                        }
                        else
                        {
                            var func = (Func<IActionResult>)medthod.CreateDelegate(typeof(Func<IActionResult>), api);
                            var result = await Task.FromResult(func());
                            return result;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtil.Error("发生错误,request data:" + JsonConvert.SerializeObject(dto) + ";errsg:" + ex.ToString());
                        return ProcessException(ex);
                    }
                }
            }
            catch (Exception e)
            {
                return ProcessException(e);
            }
        }

        /// <summary>
        /// 处理异常
        /// </summary>
        /// <param name="ex"></param>
        private IActionResult ProcessException(Exception ex)
        {
            // The reply is always HTTP 200. The outcome is carried in "status" (an
            // ActionResultCode cast to int) and "msg". Business, login, shift, rights and
            // login-check failures pass their own messages through.
            if (ex is MessageException)
            {
                return Ok(new Dictionary<string, dynamic>
                {
                    { "status", (int)ActionResultCode.Failed },
                    { "msg", ex.Message }
                });
            }

            if (ex is AuthenticationException)
            {
                return Ok(new Dictionary<string, dynamic>
                {
                    { "status", (int)ActionResultCode.Relogin },
                    { "msg", ex.Message }
                });
            }

            if (ex is NeedOpenHandoverException)
            {
                return Ok(new Dictionary<string, dynamic>
                {
                    { "status", (int)ActionResultCode.NeedOpenHandover },
                    { "msg", ex.Message }
                });
            }

            if (ex is AuthorizationException)
            {
                return Ok(new Dictionary<string, dynamic>
                {
                    { "status", (int)ActionResultCode.Error },
                    { "msg", ex.Message }
                });
            }


            if (ex is CheckLoginException)
            {
                return Ok(new Dictionary<string, dynamic>
                {
                    { "status", (int)ActionResultCode.CheckLoginError },
                    { "msg", ex.Message }
                });
            }

            // Timeouts and unknown exceptions get fixed messages instead of the exception text.
            // Only unknown exceptions are logged here.
            if (ex is TimeoutException)
            {
                return Ok(new Dictionary<string, dynamic>
                {
                    { "status", (int)ActionResultCode.Failed },
                    { "msg", "请求连接超时！" }
                });
            }

            LogUtil.Error("发生未知错误", ex);
            return Ok(new Dictionary<string, dynamic>
            {
                { "status", (int)ActionResultCode.Failed },
                { "msg", "非常抱歉，系统运行发生了错误！" }
            });
        }

        /// <summary>
        /// Steps, in order: SkipAuthorize ends the check, a login session must exist, the service
        /// context is set from it, and the operator id in the request must equal the session's
        /// StaffId.
        /// </summary>
        private void ValidateAuthorize(System.Reflection.MethodInfo medthod)
        {
            var skipAuth = medthod.GetCustomAttributes<SkipAuthorizeAttribute>()?.ToList();
            if (skipAuth != null && skipAuth.Count > 0)
            {
                return;
            }

            var userSession = WebApiHelper.GetLoginSession(Request);
            if (userSession == null)
            {
                throw new AuthenticationException("您还未登陆，不能进行此操作！");
            }

            userSession.LoginUserSessionId = WebApiHelper.GetSessionId(Request);

            WebApiHelper.SetServiceContext(userSession, this.Request);
            var sUserId = WebApiHelper.GetOperatorUserId(this.Request);
            if (sUserId != userSession.StaffId)
            {
                throw new AuthenticationException("您还未登陆，不能进行此操作！");
            }

            // The operate authorizer can differ from the signed-in user, which lets another
            // account approve an operation. Its StaffId, or 0 if there is none, is recorded as
            // LastOperateAuthId.
            var user = WebApiHelper.GetOperateAuthorizer(this.Request);
            if (ServiceContext.Current != null && ServiceContext.Current.User != null)
            {
                ServiceContext.Current.LastOperateAuthId = user?.StaffId ?? 0;
            }

            var verifyAttr = medthod.GetCustomAttributes<VerifyOperationAttribute>()?.ToList();
            if (verifyAttr != null && verifyAttr.Count > 0)
            {
                // Only the first VerifyOperation attribute is checked. A disabled authorizer fails
                // with the numeric operation type as both messages, and a system account (IsSystem
                // == 1) skips the rights lookup.
                var v = verifyAttr[0];
                var u = user;
                var opType = v.OperatorType;
                if (u.IsEnable != 1)
                {
                    throw new AuthorizationException(((int)opType).ToString(), ((int)opType).ToString());
                }

                if (u.IsSystem == 1)
                {
                    return;
                }

                var right = AccountService.CheckUserRight(u, (int)opType);
                if (right)
                {
                    return;
                }

                // The denial names the operation by its attribute's OperationName, or by the enum
                // description of the operator type when no name is given.
                string s = string.IsNullOrWhiteSpace(v.OperationName) ? opType.GetDescription() : v.OperationName;
                throw new AuthorizationException("没有【" + s + "】操作权限", "没有【" + s + "】操作权限，请输入有权限的账号和密码");
            }
        }

        /// <summary>
        /// Runs only when shifts are switched on (IsOpenHandover == 1) and the handler is not
        /// marked SkipHandover. It needs a signed-in user and checks the shift id sent with the
        /// request.
        /// </summary>
        private async Task ValidateHandOver(System.Reflection.MethodInfo medthod)
        {
            if (medthod.GetCustomAttribute<SkipHandoverAttribute>() != null)
            {
                return;
            }

            if (DataCache.Instance.OnlineConfig.IsOpenHandover != 1)
            {
                return;
            }

            if (ServiceContext.Current?.User == null)
            {
                var userSession = WebApiHelper.GetLoginSession(Request);
                if (userSession != null)
                {
                    WebApiHelper.SetServiceContext(userSession, Request);
                }
            }

            if (ServiceContext.Current?.User == null)
            {
                throw new AuthenticationException("您还未登陆，不能进行此操作！");
            }

            // A missing current shift, or one with Id of 0 or less, raises
            // NeedOpenHandoverException, which the caller sees as the NeedOpenHandover status.
            var curHandover = await HandoverService.GetCurrentHandoverAsync();
            if (curHandover == null || curHandover.Id <= 0)
            {
                throw new NeedOpenHandoverException("当前未开班，请先开班");
            }

            // The request must carry the current shift's id. If a client sends shift 7 after shift
            // 8 has opened, it is told to open the shift again.
            var handoverId = WebApiHelper.GetHandoverId(Request);
            if (handoverId <= 0 || handoverId != curHandover.Id)
            {
                throw new NeedOpenHandoverException("当前班次已变化，请重新开班");
            }
        }

        /// <summary>
        /// Does nothing when the request has no device id. Otherwise it fills a terminal record
        /// from the request headers and the cached terminal list.
        /// </summary>
        private void WriteTerminal()
        {
            var deviceId = WebApiHelper.GetClientDeviceId(Request);
            if (deviceId.IsNullOrWhiteSpace())
            {
                return;
            }

            var common = new CommonBusiness();

            var deviceInfo = new DefaultRequestTerminal();
            deviceInfo.TerminalType = WebApiHelper.GetTerminalType(Request);
            var ip = WebApiHelper.GetClientIP(Request);


            // The terminal name is matched by UniqueCode against the cached terminals and is empty
            // when no terminal matches.
            deviceInfo.Name = DataCache.Instance.Terminals.FirstOrDefault(p => p.UniqueCode == deviceId)?.TerminalName ?? "";
            deviceInfo.IP = ip;
            deviceInfo.Code = deviceId;
        }

        /// <summary>
        /// Builds the string to hash from the keys in sorted order: app_key, data, format, name,
        /// timestamp, version. The data key is left out when data is null.
        /// </summary>
        private static void ValidateSign(ActionDataModel dtoModel)
        {
            var sign = dtoModel.sign;
            var signDict = new System.Collections.Generic.SortedDictionary<string, string>();

            if (dtoModel.data != null)
            {
                signDict.Add("data", dtoModel.data);
            }
            signDict.Add("app_key", dtoModel.shop_key);
            signDict.Add("format", dtoModel.format);
            signDict.Add("name", dtoModel.name);
            signDict.Add("timestamp", dtoModel.timestamp.ToDateTimeString());
            signDict.Add("version", dtoModel.version);
            StringBuilder signStr = new StringBuilder();
            foreach (string key in signDict.Keys)
            {
                // Each key is followed directly by its value with no separators. For example,
                // app_key=K and format=json give "app_keyKformatjson…".
                signStr.Append(key).Append(signDict[key]);
            }
            // The joined string is wrapped in the shop code on both sides and MD5-hashed. The hash
            // must match dto.sign, ignoring case, and the timestamp uses ToDateTimeString, so
            // clients must format it the same way.
            var sourceData = ShopConfig.Instance.ShopCode + signStr.ToString() + ShopConfig.Instance.ShopCode;
            var newSn = SecurityUtil.ConvertToMD5(sourceData);
            if (!newSn.Equals(sign, StringComparison.OrdinalIgnoreCase))
            {
                throw new MessageException("签名错误！");
            }
        }

        /// <summary>
        /// Creates a controller with an empty DefaultHttpContext so that DoAction, and the
        /// WebApiHelper calls that read Request, can run without a live HTTP request.
        /// </summary>
        public static async Task<IActionResult> ProcessCloudRequest(ActionDataModel dto, Dictionary<string, string> headers)
        {
            var ctrl = new ApiController() { ControllerContext = new ControllerContext() { HttpContext = new DefaultHttpContext() } };
            try
            {
                var hs = ctrl.Request.Headers;
                // Only headers with non-empty values are copied, and each overwrites any header
                // already present under the same key.
                foreach (var item in headers)
                {
                    if (!string.IsNullOrEmpty(item.Value))
                    {
                        hs[item.Key] = item.Value;
                    }
                }

                // DoAction turns its own failures into replies, so this catch only sees exceptions
                // that escape it.
                return await ctrl.DoAction(dto);
            }
            catch (Exception ex)
            {
                // Failures are mapped much as ProcessException does, but the status holds the enum
                // value itself rather than an int, and both login and rights failures are reported
                // as Relogin.
                if (ex is MessageException)
                {
                    var result = new Dictionary<string, dynamic>
                {
                    { "status", ActionResultCode.Failed },
                    { "msg", ex.Message }
                };
                    return new OkObjectResult(result);
                }
                else
                {
                    if (ex is NeedOpenHandoverException)
                    {
                        var result = new Dictionary<string, dynamic>
                    {
                        { "status", ActionResultCode.NeedOpenHandover },
                        { "msg", ex.Message }
                    };
                        return new OkObjectResult(result);
                    }

                    if (ex is AuthenticationException)
                    {
                        var result = new Dictionary<string, dynamic>()
                    {
                        { "status", ActionResultCode.Relogin },
                        { "msg", ex.Message }
                    };
                        return new OkObjectResult(result);
                    }

                    if (ex is AuthorizationException)
                    {
                        var result = new Dictionary<string, dynamic>()
                    {
                        { "status", ActionResultCode.Relogin },
                        { "msg", ex.Message }
                    };
                        return new OkObjectResult(result);
                    }

                    if (ex is TimeoutException)
                    {
                        var result = new Dictionary<string, dynamic>()
                    {
                        { "status", ActionResultCode.Failed },
                        { "msg", "请求连接超时！" }
                    };
                        return new OkObjectResult(result);
                    }


                    // Unknown exceptions are logged and the caller gets only the generic message.
                    LogUtil.Error("发生未知错误", ex);
                    var unknownErrorResult = new Dictionary<string, dynamic>()
                {
                    { "status", ActionResultCode.Failed },
                    { "msg", "非常抱歉，系统运行发生了错误！" }
                };
                    return new OkObjectResult(unknownErrorResult);
                }
            }
        }
    }
}
