/*
 * Reads client and session metadata from HTTP request headers and keeps per-session state for the
 * web API. Each header getter returns an empty string or 0 when the request, the header or its
 * values are missing; only GetSessionId throws. Session values live in a static in-memory map
 * keyed by the SessionID header, and the login info is also written to the PosApiSessionInfo
 * table, so GetLoginSession can rebuild it from the database when memory has no entry.
 * SetServiceContext then copies the login and terminal data into ServiceContext.Current and the
 * request's HttpContext.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    /// <summary>
    /// Web Api封装类，提供基础的封装
    /// </summary>
    public static class WebApiHelper
    {
        /// <summary>
        /// Single lock for the outer session map, shared by every request because the class and its
        /// fields are static.
        /// </summary>
        static object lockerSession = new object();
        /// <summary>
        /// Session id to that session's value bag; the "login_info" key holds its LoginInfo. Bags
        /// are created on first lookup and are removed only by RemoveSession.
        /// </summary>
        static Dictionary<string, Dictionary<string, object>> _apiSession = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// 获取授权人
        /// Auth-User 和 Auth-Pwd 同时有值时候为要授权人的账号和登陆密码；
        /// 否则为当前登陆用户；
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static BiStaffInfo GetOperateAuthorizer(HttpRequest request)
        {
            // Returns null before any header is read when there is no current service context.
            if (ServiceContext.Current == null) return null;

            // A non-blank Auth-User header selects an explicit authorizer. If Auth-Pwd is missing,
            // the empty string is hashed and compared like any other password.
            string staffSerial = WebApiHelper.GetAuthorizerStaffSerial(request);
            if (!string.IsNullOrWhiteSpace(staffSerial))
            {
                string password = GetAuthPassword(request);

                var staff = DataCache.Instance.GetStaffBySerial(staffSerial);
                if (staff == null)
                {
                    throw new AuthorizationException("此账号不存在", "此账号不存在");
                }
                // The stored password is compared, ignoring case, with the MD5 conversion of the
                // supplied one. Checks run in order: existence, then password, then enabled, so a
                // disabled account with a wrong password reports the password error.
                if (!staff.LoginPassword.Equals(SecurityUtil.ConvertToMD5(password), StringComparison.OrdinalIgnoreCase))
                {
                    throw new AuthorizationException("密码错误", "密码错误");
                }
                if (staff.IsEnable != (int)EnableStatus.Enable)
                {
                    throw new AuthorizationException("此账号已停用", "此账号已停用");
                }
                return staff;
            }
            else
            {
                // With no Auth-User header, the authorizer is the staff record of the user already
                // logged into the current context.
                return DataCache.Instance.GetStaffById(ServiceContext.Current.User.StaffId);
            }
        }

        public static string GetTerminalsSystemName(TerminalType terminal)
        {
            return EnumDescription.GetDescription(terminal);
        }

        /// <summary>
        /// All the simple header getters follow one pattern: they take the first value of the
        /// header and fall back to an empty string when the request, the header or its values are
        /// absent.
        /// </summary>
        public static string GetClientIP(HttpRequest request)
        {
            if (request == null) return string.Empty;
            if (!request.Headers.ContainsKey("IP")) return string.Empty;
            var ss = request.Headers["IP"];
            if (ss.Count() == 0) return string.Empty;
            return ss.First();
        }

        public static string GetClientDeviceId(HttpRequest request)
        {
            if (request == null) return string.Empty;
            if (!request.Headers.ContainsKey("DeviceId")) return string.Empty;
            var ss = request.Headers["DeviceId"];
            if (ss.Count() == 0) return string.Empty;
            return ss.First();
        }

        /// <summary>
        /// The first Operator-Id value is converted with ToLong; an absent header gives 0, not an
        /// error.
        /// </summary>
        public static long GetOperatorUserId(HttpRequest request)
        {
            if (request == null) return 0;
            if (!request.Headers.ContainsKey("Operator-Id")) return 0;
            var ss = request.Headers["Operator-Id"];
            if (ss.Count() == 0) return 0;
            return ss.First().ToLong();
        }

        /// <summary>
        /// 获取交接单ID
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static long GetHandoverId(HttpRequest request)
        {
            if (request == null) return 0;
            if (!request.Headers.ContainsKey("Handover-Id")) return 0;
            var ss = request.Headers["Handover-Id"];
            if (ss.Count() == 0) return 0;
            return ss.First().ToLong();
        }

        /// <summary>
        /// The device id is required here: a blank one throws. Every character that
        /// Path.GetInvalidFileNameChars reports is then removed, so "pad/01" becomes "pad01". An id
        /// made only of such characters comes back empty without throwing.
        /// </summary>
        public static string GetInvalidFileNameClientDeviceId(HttpRequest request)
        {
            var deviceId = GetClientDeviceId(request);
            if (string.IsNullOrWhiteSpace(deviceId)) throw new MessageException("设备ID错误！");

            var invaidChars = Path.GetInvalidFileNameChars();
            foreach (var c in invaidChars)
            {
                deviceId = deviceId.Replace(c.ToString(), "");
            }
            return deviceId;
        }

        /// <summary>
        /// Machine-Name is expected as Base64 of UTF-8 text. If decoding throws, the raw header
        /// value is returned unchanged.
        /// </summary>
        public static string GetClientMachineName(HttpRequest request)
        {
            if (request == null) return string.Empty;
            if (!request.Headers.ContainsKey("Machine-Name")) return string.Empty;
            var ss = request.Headers["Machine-Name"];
            if (ss.Count() == 0) return string.Empty;

            var machineName = ss.First();
            if (string.IsNullOrWhiteSpace(machineName)) return string.Empty;
            try
            {
                return CommonUtil.DecodeBase64(System.Text.Encoding.UTF8, machineName);
            }
            catch
            {
                return machineName;
            }

        }


        /// <summary>
        /// 获取客户终端版本
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static string GetClientTerminalVersion(HttpRequest request)
        {
            if (request == null || !request.Headers.ContainsKey("X-Version"))
            {
                return string.Empty;
            }
            var headerValue = request.Headers["X-Version"];
            if (headerValue.Count != 0)
            {
                return headerValue.First();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取客户终端类型，业务数据
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public static TerminalType GetTerminalType(HttpRequest request)
        {
            // The first Terminal-Type value is parsed as an integer and cast to TerminalType. A
            // missing header yields the enum value 0.
            if (request == null) return 0;
            if (!request.Headers.ContainsKey("Terminal-Type")) return 0;
            var ss = request.Headers["Terminal-Type"];
            if (ss.Count() == 0) return 0;
            return (TerminalType)ss.First().ToInt();
        }

        /// <summary>
        /// Goes through GetSessionId, so a request without a SessionID header throws instead of
        /// reaching a shared bag.
        /// </summary>
        public static Dictionary<string, object> ApiSession(HttpRequest request)
        {
            string sessionId = GetSessionId(request);
            return ApiSession(sessionId);
        }

        /// <summary>
        /// Creates an empty bag on first access and always returns the same dictionary instance for
        /// an id. Values a caller writes into it are therefore seen by later requests that carry
        /// the same id.
        /// </summary>
        public static Dictionary<string, object> ApiSession(string sessionId)
        {
            lock (lockerSession)
            {
                if (!_apiSession.ContainsKey(sessionId))
                {
                    _apiSession.Add(sessionId, new Dictionary<string, object>());
                }

                return _apiSession[sessionId];
            }
        }

        /// <summary>
        /// Throws MessageException when the request is null, the header is absent or it has no
        /// values. A present but empty value is returned as is.
        /// </summary>
        public static string GetSessionId(HttpRequest request)
        {
            if (request == null) throw new MessageException("SID不能为空！");
            if (!request.Headers.ContainsKey("SessionID")) throw new MessageException("SID不能为空！");
            var ss = request.Headers["SessionID"];
            if (ss.Count() == 0) throw new MessageException("SID不能为空！");
            var sessionId = ss.First();
            return sessionId;
        }

        public static string GetAuthorizerStaffSerial(HttpRequest request)
        {
            if (request == null) return string.Empty;
            if (!request.Headers.ContainsKey("Auth-User")) return string.Empty;
            var ss = request.Headers["Auth-User"];
            if (ss.Count() == 0) return string.Empty;
            return TryConvertUtil.ToString(ss.First());
        }

        public static string GetAuthPassword(HttpRequest request)
        {
            if (request == null) return string.Empty;
            if (!request.Headers.ContainsKey("Auth-Pwd")) return string.Empty;
            var ss = request.Headers["Auth-Pwd"];
            if (ss.Count() == 0) return string.Empty;
            return ss.First();
        }

        /// <summary>
        /// 删除接口登录会话数据
        /// </summary>
        /// <param name="request"></param>
        public static void RemoveSession(HttpRequest request)
        {
            // Removes the entry from memory and then from the table. This stops a later
            // GetLoginSession from restoring the session out of the database.
            var sessionId = GetSessionId(request);
            lock (lockerSession) _apiSession.Remove(sessionId);
            RemoveApiSession(sessionId);
        }
        /// <summary>
        /// 保存登陆会话数据
        /// </summary>
        /// <param name="request"></param>
        /// <param name="loginInfo"></param>
        public static void SaveLoginSession(HttpRequest request, LoginInfo loginInfo)
        {
            // Null arguments are ignored silently, but a missing SessionID header still throws
            // from GetSessionId.
            if (request == null || loginInfo == null) return;
            var sessionId = GetSessionId(request);
            var dic = ApiSession(sessionId);
            dic["login_info"] = loginInfo;
            // Memory is updated first. A database failure is only logged, so the login still works
            // for as long as the in-memory entry lasts.
            SaveApiSession(sessionId, request, loginInfo);
        }
        /// <summary>
        /// Overload for callers that already have the session id and do not read it from the
        /// SessionID header.
        /// </summary>
        public static void SaveLoginSession(string sessionId, HttpRequest request, LoginInfo loginInfo)
        {
            var dic = ApiSession(sessionId);
            dic["login_info"] = loginInfo;
            SaveApiSession(sessionId, request, loginInfo);
        }

        public static LoginInfo GetLoginSession(HttpRequest request)
        {
            return GetLoginSession(GetSessionId(request));
        }

        /// <summary>
        /// Looks in memory first. On a miss it falls back to the table and caches the restored
        /// value, and it returns null when neither place has one. The ApiSession call leaves an
        /// empty bag behind even on a miss.
        /// </summary>
        public static LoginInfo GetLoginSession(string sessionId)
        {
            var dic = ApiSession(sessionId);
            if (dic.ContainsKey("login_info"))
            {
                // The as-cast returns null if something other than a LoginInfo was stored under
                // this key.
                return dic["login_info"] as LoginInfo;
            }
            var loginInfo = GetApiSession(sessionId);
            if (loginInfo != null)
            {
                dic["login_info"] = loginInfo;
            }
            return loginInfo;
        }

        /// <summary>
        /// Stores the session row keyed by session id, with the whole LoginInfo as JSON. The row
        /// expires three calendar months after this save. Every save also deletes the expired rows
        /// of all sessions, and any failure is logged and not rethrown.
        /// </summary>
        static void SaveApiSession(string sessionId, HttpRequest request, LoginInfo loginInfo)
        {
            const int ApiSessionKeepMonths = 3;
            try
            {
                var now = DateTime.Now;
                var db = new CommonBusiness().GetDb();
                db.Storageable(new PosApiSessionInfo
                {
                    SessionId = sessionId,
                    StaffId = loginInfo.StaffId,
                    StaffSerial = loginInfo.LoginName,
                    DeviceId = GetClientDeviceId(request),
                    TerminalType = (int)GetTerminalType(request),
                    SessionData = JsonConvert.SerializeObject(loginInfo),
                    CreatedOn = now,
                    ModifiedOn = now,
                    LastAccessOn = now,
                    ExpireOn = now.AddMonths(ApiSessionKeepMonths)
                }).ExecuteCommand();

                db.Deleteable<PosApiSessionInfo>().Where(t => t.ExpireOn < now).ExecuteCommand();
            }
            catch (Exception ex)
            {
                LogUtil.Error("保存ApiSession失败", ex);
            }
        }

        /// <summary>
        /// Loads the row by primary key. Expired rows, and rows whose SessionData deserializes to
        /// null, are deleted and give null. Otherwise only LastAccessOn is updated: ExpireOn is not
        /// extended, so expiry counts from the last save. Any exception is logged and also gives
        /// null, so a database error looks the same as having no session.
        /// </summary>
        static LoginInfo GetApiSession(string sessionId)
        {
            try
            {
                var now = DateTime.Now;
                var db = new CommonBusiness().GetDb();
                var sessionInfo = db.Queryable<PosApiSessionInfo>().InSingle(sessionId);
                if (sessionInfo == null) return null;

                if (sessionInfo.ExpireOn < now)
                {
                    db.Deleteable<PosApiSessionInfo>().In(sessionId).ExecuteCommand();
                    return null;
                }
                var loginInfo = JsonConvert.DeserializeObject<LoginInfo>(sessionInfo.SessionData);
                if (loginInfo == null)
                {
                    db.Deleteable<PosApiSessionInfo>().In(sessionId).ExecuteCommand();
                    return null;
                }
                db.Updateable<PosApiSessionInfo>()
                    .SetColumns(t => t.LastAccessOn == now)
                    .Where(t => t.SessionId == sessionId).ExecuteCommand();

                return loginInfo;
            }
            catch (Exception ex)
            {
                LogUtil.Error("恢复ApiSession失败", ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes the row by key; a failure is only logged.
        /// </summary>
        static void RemoveApiSession(string sessionId)
        {
            try
            {
                var db = new CommonBusiness().GetDb();
                db.Deleteable<PosApiSessionInfo>().In(sessionId).ExecuteCommand();
            }
            catch (Exception ex)
            {
                LogUtil.Error("删除ApiSession失败", ex);
            }
        }

        /// <summary>
        /// Needs a non-null ServiceContext.Current, which it overwrites with the user and the
        /// terminal.
        /// </summary>
        public static DefaultRequestTerminal SetServiceContext(LoginInfo loginInfo, HttpRequest request)
        {
            ServiceContext.Current.User = loginInfo;
            DefaultRequestTerminal requestTerminal = new DefaultRequestTerminal();
            requestTerminal.TerminalType = GetTerminalType(request);
            requestTerminal.IP = GetClientIP(request);
            requestTerminal.Code = GetClientDeviceId(request);
            try
            {
                // The default name is the description of the TerminalType enum value. If that
                // lookup throws, Name stays unset and the failure is swallowed.
                requestTerminal.Name = GetTerminalsSystemName(requestTerminal.TerminalType);
            }
            catch
            { }
            // A cached terminal whose UniqueCode equals the DeviceId header supplies both the id
            // and the name. Without a match, DeviceId is 0 and the default name is kept.
            var terminal = DataCache.Instance.Terminals.Where(t => t.UniqueCode == requestTerminal.Code).FirstOrDefault();
            requestTerminal.DeviceId = terminal == null ? 0 : terminal.TerminalId;
            requestTerminal.Name = terminal == null ? requestTerminal.Name : terminal.TerminalName;
            ServiceContext.Current.RequestTerminal = requestTerminal;

            // Stores the context in HttpContext.Items under "__ServiceContext__", which makes it
            // reachable from the request itself for the rest of that request.
            request.HttpContext.Items["__ServiceContext__"] = ServiceContext.Current;

            return requestTerminal;
        }


    }
}
