/*
 * Lets the user edit a list of coupon gift settings and returns that list as the dialog result. On
 * start, each coupon's numeric count is copied into a text field that the form edits. Deleting a
 * coupon removes it from the same list. Submitting parses the text back into counts before closing
 * with the list.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Coupon;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.Member.Recharge
{
    public partial class MemberRechargeUpdateCouponDialog:BaseDialog<List<GiveCouponConfig>>
    {
        /// <summary>
        /// 默认赠送优惠券
        /// </summary>
        [Parameter]
        public List<GiveCouponConfig> GiveCoupons { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // GiveCoupons must be set before initialisation, since a null list throws here.
            foreach (var coupon in GiveCoupons)
            {
                coupon.GiveCountStr = coupon.GiveCount.ToString();
            }
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }

        private async Task OnDelCoupon(GiveCouponConfig coupon)
        {
            // This removes the coupon from the list instance passed in as the parameter, so the
            // caller's list loses it too.
            this.GiveCoupons.Remove(coupon);

            await Task.CompletedTask;
        }

        private async Task Sumbit()
        {
            foreach (var item in GiveCoupons)
            {
                // If the text is empty or not a number, TryParse leaves giveCount at 0, so "abc"
                // saves as a count of 0.
                int.TryParse(item.GiveCountStr, out int giveCount);
                item.GiveCount = giveCount;
            }

            await Close(GiveCoupons);
        }


        /// <summary>
        /// Closing this way still returns the list with any removals. Edited count text is not
        /// parsed, so each GiveCount keeps its earlier value.
        /// </summary>
        public override async Task Close()
        {
            await base.Close(GiveCoupons);
        }
    }
}
