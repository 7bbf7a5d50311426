namespace DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models
{
    /// <summary>
    /// 移动点餐登录会话
    /// </summary>
    public class SessionContextCache
    {
        /// <summary>会话ID</summary>
        public string SessionId { get; set; }
        /// <summary>用户ID</summary>
        public long UserId { get; set; }
        /// <summary>门店ID</summary>
        public long ShopId { get; set; }
        /// <summary>登录账号</summary>
        public string MposUserAccount { get; set; }
        /// <summary>登录密码</summary>
        public string MposUserPassword { get; set; }
    }
}
