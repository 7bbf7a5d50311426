/*
 * Edits a dish's unit price. The input starts at the item's origin price minus its package add
 * price and takes focus about 100 ms after the first render. On Submit, a negative price and an
 * empty change-price reason are rejected. Otherwise the dialog closes with a
 * ChangePriceExtraVModel holding the new price, the reason and the current operator. OriginalPrice
 * carries over from any earlier change record, so repeated edits keep the first original price.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.WinForms.Controls;
using System.Linq.Expressions;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    /// <summary>
    /// 菜品改价对话框
    /// </summary>
    public partial class ChangeDishPriceDialog : BaseDialog<ChangePriceExtraVModel>
    {
        [Parameter] public OrderItemData Dish { get; set; }

        #region Ui绑定的数据对象
        private long reasonId = 0;
        private string reasonText = null;
        private string priceStr;
        #endregion

        #region 初始化
        protected override Task OnInitializedAsync()
        {
            // Example: an origin price of 30 with a package add price of 5 shows "25".
            priceStr = (Dish.ItemOriginPrice - Dish.PackageAddPrice).ToString();
            return base.OnInitializedAsync();
        }

        private DallalinInput inputComp;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                // 延迟100毫秒，确保DOM元素完全渲染
                await Task.Delay(100);
                if (inputComp != null)
                {
                    await inputComp.FocusAsync();
                }
            }
        }

        public Task ValueChanged(string value)
        {
            priceStr = value;
            return Task.CompletedTask;
        }
        #endregion

        #region OnClick事件
        /// <summary>
        /// Calls the JavaScript function isTextFoucs and puts focus back on the price input when it
        /// reports false.
        /// </summary>
        private async Task OnBeforSendKey()
        {
            await Invoke(async () =>
            {
                var isFocus = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
                if (!isFocus)
                {
                    await inputComp.FocusAsync();
                }
            });
        }

        public override Task Submit()
        {
            return InvokeInLoading(DoChangePrice, "修改中，请稍候...");
        }

        private async Task DoChangePrice()
        {
            // Text that cannot be parsed converts to 0 here and passes; only values below zero are
            // rejected.
            if (TryConvertUtil.ToDecimal(priceStr, 0) < 0)
                throw new MessageException("单价必需大于零");
            // Runs after the price check, so a bad price is reported before a missing reason.
            LocalBusiness.CheckIsEmptyReason(reasonText, ReasonTypeEnum.改价);

            var oldChangePriceExtraVm = Dish.ChangePriceExtraVm;
            await Close(new ChangePriceExtraVModel
            {
                LastChangeTime = DateTime.Now,
                Reason = reasonText,
                LastPrice = priceStr.ToDecimal(),
                OperatorId = LocalData.CurrentStaffId,
                OperatorName = DataCache.Instance.GetStaffDisplayNameById(LocalData.CurrentStaffId),
                OriginalPrice = oldChangePriceExtraVm?.OriginalPrice ?? Dish.ItemOriginPrice,
            });
        }
        #endregion
    }
}
