using System.Collections.Generic;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MemberSetting
{
    /// <summary>
    /// 会员业务设置（mem_member_setting 的业务设置JSON）
    /// </summary>
    public class BusinessSettingConfig
    {
        /// <summary>未注册会员时显示引导</summary>
        public bool IsUnregisterShowGuide { get; set; }
        /// <summary>注册需验证手机号的门店</summary>
        public List<BiOrganizationInfo> RegisterPhoneNumberVerifyOrgs { get; set; }
        /// <summary>会员登录（卡号、手机号、手动输入）需验证密码</summary>
        public bool IsLoginNeedPassword { get; set; }
        /// <summary>使用会员券需验证密码</summary>
        public bool IsUseCouponNeedPassword { get; set; }
        /// <summary>积分抵扣需验证密码</summary>
        public bool IsScorePayNeedPassword { get; set; }
        /// <summary>会员卡储值支付需验证密码</summary>
        public bool IsCardPayNeedPassword { get; set; }
        /// <summary>储值支付免密限额（不超过时免验证密码，0 为不免密）</summary>
        public decimal CardPayFreeCheckAmount { get; set; }
    }
}
