/*
 * Both member checks go through ShowVerifyMemberCard and differ only in the flags they pass: login
 * checks the password only, while asset use also allows an SMS code when the caller passes
 * includedPhone. The shared helper rejects a missing card and makes sure it has full card details,
 * fetching them if only a summary model was given. It then opens VerifyMemberCardDialog with the
 * two flags and reports success only when the dialog returns Yes.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.SharePages;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 界面公共方法：会员身份校验
    /// </summary>
    public static partial class UIHelper
    {
        #region 会员校验

        /// <summary>
        /// 会员登录时校验会员密码（会员设置要求登录验密时调用）
        /// </summary>
        /// <returns>校验通过返回 true；取消或未通过返回 false</returns>
        public static Task<bool> VerifyMemberLogin(AlertDialog alertDialog, CardVModel card)
        {
            // SMS is always off here, whatever phone number the card holds.
            return ShowVerifyMemberCard(alertDialog, card, enablePassword: true, enableSms: false);
        }

        /// <summary>
        /// 使用会员资产（储值、积分、券）前校验会员身份：会员密码，includedPhone 时也可用短信验证码
        /// </summary>
        /// <returns>校验通过返回 true；取消或未通过返回 false</returns>
        public static Task<bool> VerifyMemberAsset(AlertDialog alertDialog, CardVModel card, bool includedPhone)
        {
            return ShowVerifyMemberCard(alertDialog, card, enablePassword: true, enableSms: includedPhone);
        }

        /// <summary>
        /// 弹出会员校验框；传入的不是会员详情时先按卡号取详情（校验框要用手机号发短信）
        /// </summary>
        private static async Task<bool> ShowVerifyMemberCard(AlertDialog alertDialog, CardVModel card, bool enablePassword, bool enableSms)
        {
            // With no card, the error is shown and false is returned before any API call or
            // dialog.
            if (card == null)
            {
                await alertDialog.ShowErrorMessage("请先登录会员");
                return false;
            }
            // A card that is already a CardDetailVModel is reused as it is; any other CardVModel
            // leads to a fetch by CardId, and a null result ends with an error.
            var detail = card as CardDetailVModel ?? await new MemberApi().GetMemberCardById(card.CardId);
            if (detail == null)
            {
                await alertDialog.ShowErrorMessage("会员卡不存在");
                return false;
            }
            var option = new DialogCompOption()
            {
                Title = "",
                Size = Size.Medium,
                IsKeyboard = true,
                ComponentParamters = new Dictionary<string, object>
                {
                    [nameof(VerifyMemberCardDialog.Card)] = detail,
                    [nameof(VerifyMemberCardDialog.EnablePassword)] = enablePassword,
                    [nameof(VerifyMemberCardDialog.EnableSMS)] = enableSms,
                }
            };
            var result = await alertDialog.ShowDialog<VerifyMemberCardDialog, DialogResult>(option);
            // Any result other than Yes counts as a failed check, including a closed or cancelled
            // dialog.
            return result == DialogResult.Yes;
        }

        #endregion
    }
}
