/*
 * Blazor routed page that tracks which order tab is shown and an optional data value for it. These
 * come from the route, from other code calling SetTabIndex, or from the tab control's change
 * handler. During initialization a missing tab becomes "1" and a missing data value becomes empty.
 * A static FromPage string is shared by every instance and is reset when the page is disposed.
 */
using Flurl.Http;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.AutoPager;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.Member.CouponPackage;
using DALLALIN.RMS.POS.Pages.Member.EquitiesCard;
using DALLALIN.RMS.POS.Pages.Member.Recharge;
using DALLALIN.RMS.POS.Pages.Print.PrintTask;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using System.Runtime.CompilerServices;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.Entitys;
using static System.Collections.Specialized.BitVector32;

namespace DALLALIN.RMS.POS.Pages.Order
{
    ///<summary>
    ///订单首页
    ///</summary>
    [Route("/order-index")]
    [Route("/order-index/{TabIndex}")]
    [Route("/order-index/{TabIndex}/{DataValue}")]
    public partial class OrderIndexPage : BasePage
    {
        /// <summary>
        /// Static, so one value is shared by all instances in the process; DisposeAsync sets it
        /// back to empty.
        /// </summary>
        public static string FromPage = string.Empty;

        #region 初始化相关逻辑

        [Parameter]
        public string TabIndex { get; set; }
        [Parameter]
        public string DataValue { get; set; }

        /// <summary>
        /// 切换Tab
        /// </summary>
        /// <param name="tabIdx"></param>
        internal void SetTabIndex(string tabIdx, string dataValue = null)
        {
            // dataValue defaults to null, so calling with only a tab replaces any earlier value
            // with null, not the empty string that initialization uses.
            this.TabIndex = tabIdx;
            this.DataValue = dataValue;
            // Needed because other code calls this method, and Blazor re-renders by itself only
            // after its own event handlers and lifecycle steps.
            this.StateHasChanged();
        }

        /// <summary>
        /// 资源释放方法
        /// </summary>
        /// <returns></returns>
        public override async ValueTask DisposeAsync()
        {
            await base.DisposeAsync();
            // Runs after base disposal, so the shared value is cleared only once the base cleanup
            // has finished.
            FromPage = string.Empty;
        }

        protected override Task OnInitializedAsync()
        {
            // The bare "/order-index" route leaves TabIndex unset, so the first tab, "1", is
            // shown.
            if (string.IsNullOrEmpty(TabIndex))
            {
                TabIndex = "1";
            }
            if (string.IsNullOrEmpty(DataValue))
            {
                DataValue = string.Empty;
            }
            return base.OnInitializedAsync();
        }

        /// <summary>
        /// Tab页切换
        /// </summary>
        /// <param name="index"></param>
        private void OnTabChanged(int index)
        {
            // The tab control gives an int, which is stored as a string to match the route
            // parameter (index 2 becomes "2").
            TabIndex = index.ToString();
            StateHasChanged();
        }

        #endregion
    }
}
