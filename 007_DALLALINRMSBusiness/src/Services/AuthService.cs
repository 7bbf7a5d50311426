/*
 * Creates a login session once a third party has confirmed a handheld login, through one shared
 * AuthService instance. The result carries only the session and leaves sessionUserTokenHandler
 * unset.
 */
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 授权服务：第三方（手持终端登录）验证通过后创建登录会话。
    /// </summary>
    public class AuthService
    {
        /// <summary>
        /// 单例
        /// </summary>
        public static AuthService Instance { get; } = new AuthService();

        /// <summary>
        /// The private constructor makes Instance the only way to get an AuthService.
        /// </summary>
        private AuthService()
        { }

        /// <summary>
        /// 第三方验证通过后创建登录会话；未通过时抛出 AuthorizationException
        /// </summary>
        /// <param name="sessionId">会话Id</param>
        /// <param name="isThirdPartyAuthed">第三方是否已验证通过</param>
        /// <param name="expireHours">会话有效时长（小时）</param>
        /// <param name="loginInfo">登录信息</param>
        public Task<AuthSessionResult> CreateSessionAfterThirdPartyAuth(string sessionId, bool isThirdPartyAuthed, int expireHours, LoginInfo loginInfo)
        {
            // A missing session id or login info is refused the same way as a failed third-party
            // check, so all three cases raise AuthorizationException.
            if (!isThirdPartyAuthed || loginInfo == null || sessionId.IsNullOrWhiteSpace())
            {
                LogUtil.Warn($"第三方验证未通过，拒绝创建会话：{loginInfo?.LoginName}（{sessionId}）");
                throw new AuthorizationException("第三方验证未通过", "第三方验证未通过，无法登录");
            }
            // The expiry is local time plus expireHours. A value of 0 gives a session that expires
            // at once, and 8 at 10:00 gives 18:00.
            var session = new AuthUserSession { SessionId = sessionId, ExpireTime = DateTime.Now.AddHours(expireHours) };
            // Nothing here is awaited, so the returned task is already complete.
            return Task.FromResult(new AuthSessionResult { userSession = session });
        }
    }

    /// <summary>
    /// 授权后创建会话的结果
    /// </summary>
    public class AuthSessionResult
    {
        /// <summary>
        /// 用户会话
        /// </summary>
        public AuthUserSession userSession { get; set; }

        /// <summary>
        /// 令牌处理（传入原令牌，返回会话令牌），可为空
        /// </summary>
        public Func<string, string> sessionUserTokenHandler { get; set; }
    }

    /// <summary>
    /// 用户会话
    /// </summary>
    public class AuthUserSession
    {
        /// <summary>
        /// 会话Id
        /// </summary>
        public string SessionId { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public DateTime ExpireTime { get; set; }
    }
}
