namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// Request to check a card password against the card id.
    /// </summary>
    public class VerifyCardPwdRequest
    {
        /// <summary>
        /// 卡ID
        /// </summary>
        public long CardId { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Pwd { get; set; }
    }

    /// <summary>
    /// Request to check a verification code sent to a mobile.
    /// </summary>
    public class ValidMemberVerifyCodeRequest
    {
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 验证码
        /// </summary>
        public string Code { get; set; }
    }

    /// <summary>
    /// Shared pass or fail result for card password and code checks.
    /// </summary>
    public class VerifyResult
    {
        /// <summary>
        /// 是否验证成功
        /// </summary>
        public bool Success { get; set; }
    }
}
