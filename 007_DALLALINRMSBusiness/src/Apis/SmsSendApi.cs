/*
 * Sends and checks member SMS verification codes through the cloud "sms" endpoints, trimming the
 * phone number and code before posting.
 */
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.Business.Apis
{
    /// <summary>
    /// 短信验证码接口（云端）
    /// </summary>
    public class SmsSendApi : BaseApi
    {
        private const string Area = "sms";

        /// <summary>
        /// 发送会员验证码（cardId 为 0 时按手机号发送，如新开卡、挂账客户）
        /// </summary>
        public async Task<bool> SendMemberVerifyCode(long cardId, string mobile)
        {
            // Sending with a blank mobile throws MessageException; cardId is posted as is,
            // including 0.
            if (mobile.IsNullOrWhiteSpace()) throw new MessageException("手机号不能为空");
            return await PostAsync<bool>($"{Area}/SendMemberVerifyCode", new { cardId, mobile = mobile.Trim() });
        }

        /// <summary>
        /// 校验会员验证码
        /// </summary>
        public async Task<bool> ValidMemberVerifyCode(string mobile, string code)
        {
            // Checking is softer than sending: a blank mobile or code returns false without
            // contacting the cloud.
            if (mobile.IsNullOrWhiteSpace() || code.IsNullOrWhiteSpace()) return false;
            return await PostAsync<bool>($"{Area}/ValidMemberVerifyCode", new { mobile = mobile.Trim(), code = code.Trim() });
        }
    }
}
