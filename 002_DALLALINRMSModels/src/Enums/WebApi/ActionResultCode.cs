/*
 * Names API result codes, each with a user-facing Description message.
 */
using System.ComponentModel;

namespace DALLALIN.RMS.Models.Enums.WebApi
{
    /// <summary>
    /// Api请求返回的数据
    /// </summary>
    public enum ActionResultCode
    {
        /// <summary>
        /// Success, not Failed, is 0, so a default or unset code reads as success.
        /// </summary>
        [Description("请求失败")]
        Failed = 1,
        [Description("操作成功")]
        Success = 0,
        /// <summary>
        /// 系统/第三方错误
        /// </summary>
        [Description("系统异常，请联系服务提供商")]
        Error = 2,
        [Description("登录过期，请重新登录")]
        Relogin = 3,
        [Description("请先开班")]
        NeedOpenHandover = 4,

        [Description("请先登录")]
        CheckLoginError = 5
    }
}
