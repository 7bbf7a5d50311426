namespace DALLALIN.RMS.Models.ViewModels.MPos
{
    /// <summary>
    /// Member card search by free text; the flag asks for the member login permission check.
    /// </summary>
    public class SearchMemberCardRequest
    {
        /// <summary>
        /// 搜索条件
        /// </summary>
        public string SearchText { get; set; }
        /// <summary>
        /// 是否检查会员登录权限
        /// </summary>
        public bool IsCheckMemberLoginPower { get; set; }
    }

    /// <summary>
    /// Request to send a verification code to the given mobile for the card.
    /// </summary>
    public class SendMemberVerifyCodeRequest
    {
        /// <summary>
        /// 卡ID
        /// </summary>
        public long CardId { get; set; }
        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
    }

    /// <summary>
    /// Reports only whether the code was sent.
    /// </summary>
    public class SendMemberVerifyCodeResult
    {
        /// <summary>
        /// 是否发送成功
        /// </summary>
        public bool Success { get; set; }
    }
}
