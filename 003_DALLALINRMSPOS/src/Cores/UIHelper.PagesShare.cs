/*
 * Opens the full-screen dine-in ordering page, the snack deposit refund dialog and member search.
 * The two StandardOrderDish overloads take either a POS order summary or an order entity, and both
 * reduce it to a consumption id and table id for ShowStandardOrderDishPage. SnackRefundDeposit
 * builds the consumption's checkout logic first and opens the refund dialog only when some deposit
 * can be refunded; the barcode overload ends here as well. SearchMember trims the keyword, queries
 * the member API, and settles zero, one or several matches.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Restaurant;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.Snack;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 界面公共方法：正餐点菜页、快餐退押金、会员查找
    /// </summary>
    public static partial class UIHelper
    {
        #region 正餐点菜

        /// <summary>
        /// 打开正餐点菜页（全屏弹窗），关闭后返回
        /// </summary>
        /// <param name="alertDialog"></param>
        /// <param name="order">桌台当前订单</param>
        /// <param name="isSettlePage">true 打开结算页（已点列表/只结账），false 打开点菜页</param>
        /// <param name="collectDeposit">打开后先收押金</param>
        /// <param name="isGroupCouponOrderDish">来自团购券点菜</param>
        public static Task StandardOrderDish(AlertDialog alertDialog, PosOrderInfo order, bool isSettlePage, bool collectDeposit = false, bool isGroupCouponOrderDish = false)
        {
            return ShowStandardOrderDishPage(alertDialog, order.ConsumptionId, order.TableId, isSettlePage, collectDeposit, isGroupCouponOrderDish);
        }

        /// <summary>
        /// 打开正餐点菜页（全屏弹窗），关闭后返回
        /// </summary>
        /// <param name="alertDialog"></param>
        /// <param name="order">消费单的主订单</param>
        /// <param name="isSettlePage">true 打开结算页（已点列表/只结账），false 打开点菜页</param>
        /// <param name="collectDeposit">打开后先收押金</param>
        /// <param name="isGroupCouponOrderDish">来自团购券点菜</param>
        public static Task StandardOrderDish(AlertDialog alertDialog, OrderData order, bool isSettlePage, bool collectDeposit = false, bool isGroupCouponOrderDish = false)
        {
            return ShowStandardOrderDishPage(alertDialog, order.ConsumptionId, order.TableId, isSettlePage, collectDeposit, isGroupCouponOrderDish);
        }

        /// <summary>
        /// Both overloads end here with the same parameters; only the source of the consumption id
        /// and table id differs.
        /// </summary>
        private static async Task ShowStandardOrderDishPage(AlertDialog alertDialog, long consumptionId, long tableId, bool isSettlePage, bool collectDeposit, bool isGroupCouponOrderDish)
        {
            var option = new DialogCompOption
            {
                FullScreen = true,
                Size = Size.ExtraExtraLarge,
                ModalClass = "m-bs-fullscreen-modal",
                ShowHeader = false,
                IsKeyboard = false,
                IsBackdrop = false,
                ComponentParamters = new Dictionary<string, object?>
                {
                    [nameof(OrderDishPage.ConsumptionId)] = consumptionId,
                    [nameof(OrderDishPage.TableId)] = tableId,
                    [nameof(OrderDishPage.IsSettlePage)] = isSettlePage,
                    [nameof(OrderDishPage.CollectDeposit)] = collectDeposit,
                    [nameof(OrderDishPage.IsGroupCouponOrderDish)] = isGroupCouponOrderDish,
                }
            };
            // The page's result is thrown away; callers only wait for the page to close.
            await alertDialog.ShowDialog<OrderDishPage, OrderDishPageResult>(option);
        }

        #endregion

        #region 快餐退押金

        /// <summary>
        /// 快餐退押金：按消费单加载结账逻辑，有可退押金时弹出退押金框
        /// </summary>
        /// <returns>退押金成功返回 true</returns>
        public static async Task<bool> SnackRefundDeposit(AlertDialog alertDialog, long consumptionId)
        {
            // The checkout logic is built from the consumption id; a null result means no such
            // consumption, and an error is shown.
            var orderLogic = await ConsumptionService.CreateConsumptionLogicByConsumptionId(consumptionId);
            if (orderLogic == null)
            {
                await alertDialog.ShowErrorMessage("订单不存在");
                return false;
            }
            // Zero or a negative refundable amount shows an error, and the dialog never opens.
            if (orderLogic.AllowRefundDepositAmount <= 0)
            {
                await alertDialog.ShowErrorMessage("没有可退的押金");
                return false;
            }
            var option = new DialogCompOption
            {
                Title = "退押金",
                Size = Size.Medium,
                IsKeyboard = true,
                ComponentParamters = new Dictionary<string, object?>
                {
                    [nameof(SnackPrepareRefundDialog.OrderLogic)] = orderLogic,
                }
            };
            var result = await alertDialog.ShowDialog<SnackPrepareRefundDialog, SnackPrepareRefundDialogResult>(option);
            // A null dialog result, as from closing the dialog, counts as no refund.
            return result?.Success ?? false;
        }

        #endregion

        #region 会员查找

        /// <summary>
        /// 按卡号/卡面号/姓名/手机号查找会员卡：一张直接返回，多张弹框选择；
        /// 找不到时，showUnregisterGuide 且输入的是手机号则返回只有手机号的卡（CardId 为 0，引导注册），否则提示找不到
        /// </summary>
        /// <returns>选中的会员卡；找不到或取消选择返回 null</returns>
        public static async Task<CardVModel> SearchMember(string keyword, AlertDialog alertDialog, bool showUnregisterGuide = false)
        {
            // The blank check runs on the raw keyword, and trimming follows, so input made only of
            // spaces is rejected here.
            if (string.IsNullOrWhiteSpace(keyword))
            {
                await alertDialog.ShowErrorMessage("请输入会员卡号或手机号");
                return null;
            }
            keyword = keyword.Trim();
            List<CardVModel> cards;
            // API exceptions are shown to the user and end with null, so callers never see them
            // thrown.
            try
            {
                cards = await new MemberApi().SearchMembers(new SearchMemberCardPageParam
                {
                    SearchKeyWord = keyword
                });
            }
            catch (Exception ex)
            {
                await alertDialog.ShowErrorMessage(ex);
                return null;
            }

            if (cards == null || cards.Count == 0)
            {
                // The unregistered-guide card is returned only when the flag is set and the
                // trimmed keyword is a valid mobile number; any other keyword with no match shows
                // an error.
                if (showUnregisterGuide && RegexUtil.IsValidChineseMobile(keyword))
                {
                    return new CardVModel { CardId = 0, Mobile = keyword };
                }
                await alertDialog.ShowErrorMessage("找不到会员信息");
                return null;
            }
            if (cards.Count == 1)
            {
                // A single match is returned directly, without the selection dialog.
                return cards[0];
            }

            var option = new DialogCompOption
            {
                Title = "",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object?>
                {
                    [nameof(SelectMemberCardDialog.Cards)] = cards,
                }
            };
            // With two or more matches, the dialog's selection is returned as it is.
            return await alertDialog.ShowDialog<SelectMemberCardDialog, CardVModel>(option);
        }

        #endregion
    }
}
