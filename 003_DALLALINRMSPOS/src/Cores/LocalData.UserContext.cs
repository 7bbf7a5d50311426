/*
 * Fills in missing user and terminal data on the current ServiceContext. It also records the
 * logged-in user together with a fallback cache that is used for that purpose.
 */
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon;

namespace DALLALIN.RMS.POS.Cores;

public partial class LocalData
{
    /// <summary>
    /// 补上当前流程的默认用户数据：扫码等事件可能在没有登录上下文的线程上到达，
    /// 此时用本机已登录的用户（没有时用最近一次登录缓存）和本机终端信息填入业务上下文
    /// </summary>
    public static void SetUserDefData()
    {
        var context = ServiceContext.Current;
        if (context.User == null)
        {
            // Prefers the current user and falls back to a clone of the last-login cache; if
            // neither exists, the user stays null.
            context.User = _currentUser ?? (_lastLoginUser == null ? null : _lastLoginUser.DeepCloneByEmit());
        }
        if (context.RequestTerminal == null)
        {
            context.RequestTerminal = LocalData.TerminalInfo?.DeepCloneByEmit() ?? new DefaultRequestTerminal();
        }
    }

    /// <summary>
    /// 登录成功后记下当前用户：写入 CurrentUser，并留一份最近登录缓存（没有登录上下文的线程补用户数据时用它）
    /// </summary>
    public static void SetCurrentUser(LoginInfo loginInfo)
    {
        CurrentUser = loginInfo;
        // A null login clears CurrentUser but keeps the previous cache.
        if (loginInfo != null)
        {
            RestLoginCache(loginInfo);
        }
    }
}
