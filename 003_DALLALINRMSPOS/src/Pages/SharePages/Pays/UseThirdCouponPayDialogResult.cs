/*
 * Pairs the coupon-preparation response with the payment extra model produced after a coupon is
 * used. Both are plain settable properties with no logic.
 */
using Flurl.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Win32;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.ResponseModel.ThirdPlatform.ThirdCoupon;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays
{
    /// <summary>
    /// Nothing here sets either property, so either one may still be null when read.
    /// </summary>
    public class UseThirdCouponPayDialogResult
    {
        /// <summary>
        /// 准备使用的券包结果模型
        /// </summary>
        public ThirdCouponPrepareResponseModel PrepareResponseModel { get; set; }
        /// <summary>
        /// 使用券后的结果模型
        /// </summary>
        public ThirdGroupCouponPayExtraVModel PayCouponResult { get; set; }
    }
}
