/*
 * Decides from the cached member business setting whether a member password check applies to three
 * actions: logging in, using member coupons and paying with points. All three return false when
 * there is no card or no setting, so a missing configuration means no check. Login needs a check
 * only for card-number, mobile or manual-input logins. Its out flag separates two cases: verifying
 * an existing password, and a card that has no password set.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.Business.Services
{
    public partial class ConsumptionService
    {
        #region 会员密码验证（会员业务设置 mem_member_setting）

        /// <summary>
        /// 会员登录是否需要验证：会员业务设置要求登录验证密码，且以卡号、手机号或手动输入登录
        /// （读卡、授权码、刷脸、小程序码、微信会员卡、免密登录本身已验证持有人，不再验证）
        /// </summary>
        /// <param name="card">会员卡</param>
        /// <param name="loginType">登录方式</param>
        /// <param name="needVerifyPwd">需要验证时：卡已设置密码为 true（验证密码），未设置密码为 false</param>
        public static bool IsLoginNeedPassword(CardDetailVModel card, MemberLoginType loginType, out bool needVerifyPwd)
        {
            // The out value is set first, so every early return leaves it false.
            needVerifyPwd = false;
            if (card == null)
            {
                return false;
            }
            var setting = DataCache.Instance.MemberConfig;
            if (setting == null || !setting.IsLoginNeedPassword)
            {
                return false;
            }
            // Any login type outside these three returns false, even when the setting asks for a
            // password.
            if (loginType != MemberLoginType.Card && loginType != MemberLoginType.Mobile && loginType != MemberLoginType.Input)
            {
                return false;
            }
            // Reaching this line means a check is required. needVerifyPwd is true only when the
            // card has a password, so a card with an empty password returns true with
            // needVerifyPwd false.
            needVerifyPwd = !card.IsEmptyPwd;
            return true;
        }

        /// <summary>
        /// 订单使用会员券是否需要验证会员密码：订单已登录会员，且会员业务设置要求使用会员券验证密码
        /// </summary>
        public static bool MemberCouponNeedCheckPassword(ConsumptionLogic orderLogic)
        {
            if (orderLogic?.CardInfo == null)
            {
                return false;
            }
            // Comparing with true makes a null setting, or a null flag, mean no password check.
            return DataCache.Instance.MemberConfig?.IsUseCouponNeedPassword == true;
        }

        /// <summary>
        /// 积分抵扣是否需要验证会员密码：订单已登录会员，且会员业务设置要求积分抵扣验证密码
        /// </summary>
        public static bool ScorePayNeedCheckPassword(ConsumptionLogic orderLogic)
        {
            if (orderLogic?.CardInfo == null)
            {
                return false;
            }
            return DataCache.Instance.MemberConfig?.IsScorePayNeedPassword == true;
        }

        #endregion
    }
}
