using HF_ReaderLib;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;
using DALLALIN.RMS.POS.Properties;
using DALLALIN.RMS.Print;
using ZXing;
using ZXing.Windows.Compatibility;

namespace DALLALIN.RMS.POS.Cores
{
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        public async Task ChangeDishInfo(ShowOrderItemVModel dish, List<OrderItemData> listOrderDishes)
        {
            // The saved change is confirmed to staff before the order list is reloaded.
            await this.Service.ChangeShopCartMultilInfo(dish.Id, listOrderDishes);
            await this.Container.AlertDialog.ShowInfoMessage("修改成功");
            await this.RefreshOrderDishes();
        }
        public async Task ChangePackageInfo(ShowOrderItemVModel packageItem, List<OrderItemData> listOrderDishes)
        {
            await this.Service.ChangeShopCartPackageInfo(packageItem.Id, listOrderDishes);
            await this.Container.AlertDialog.ShowInfoMessage("修改成功");
            await this.RefreshOrderDishes();
        }

        public async Task PrintItemKitNote(bool printForCook, bool printForRefund)
        {
            var result = await this.Service.GetPrintItemKitNoticVmodel(printForCook, printForRefund);
            // When nothing needs to go to the cook, the order is still refreshed and the call
            // counts as a success, so callers treat "nothing to print" the same as a finished
            // print.
            if (result.IsPrintForCooker)
            {
                // The print and refresh run inside RunPosDirectWork, and isSuccess is set only if
                // the print call completes without throwing.
                await this.RunPosDirectWork(async () =>
                {
                    await this.Service.PrintItemKitNote(result);
                    await this.RefreshOrderDishes();
                    isSuccess = true;
                });
            }
            else
            {
                await this.RefreshOrderDishes();
                isSuccess = true;
            }
        }

        public async Task PrintOrderKitNote()
        {
            var result = await this.Service.GetPrintOrderKitNoticVmodel();
            // Whole-order notes follow the same rule as item notes: print only when flagged for
            // the cook, otherwise just refresh.
            if (result.IsPrintForCooker)
            {
                await this.RunPosDirectWork(async () =>
                {
                    await this.Service.PrintOrderKitNote(result);
                    await this.RefreshOrderDishes();
                    isSuccess = true;
                });
            }
            else
            {
                await this.RefreshOrderDishes();
                isSuccess = true;
            }
        }


        /// <summary>
        /// Applies a round-off for a known amount. Nothing changes unless the permission check
        /// returns a non-blank handler, so a refused or cancelled check leaves the order and
        /// isSuccess untouched.
        /// </summary>
        public async Task ManualRoundoffConsumption(decimal amount)
        {
            var handler = await UIHelper.CheckManualRoundOffSpecialPermission(this.Container.AlertDialog, this.Service.OrderLogic.Consumption.Id, amount, LocalData.CurrentUser);
            if (!string.IsNullOrWhiteSpace(handler))
            {
                // The record keeps the authorizing staff separate from the operator, since the
                // permission check may be passed by someone other than the current user.
                await this.Service.ManualRoundoff(new ManualRoundoffParamVModel()
                {
                    AuthId = LocalData.AuthStaffId,
                    AuthName = LocalData.AuthStaffName,
                    OperatorId = LocalData.CurrentStaffId,
                    OperatorName = LocalData.CurrentStaffName,
                    Amount = amount,
                });
                // Refresh only after the round-off is saved, so staff see the recalculated bill
                // rather than the old total.
                await this.RefreshOrderDishes();
                isSuccess = true;
            }
        }

        public async Task ManualRoundoffConsumption()
        {
            this.Container.NumberKeyBoard.NumberTitle = L["输入抹零额"];
            // The keypad's upper limit is decimal.MaxValue, so it sets no real cap on the amount;
            // the permission check receives the entered value as it stands.
            var result = await this.Container.NumberKeyBoard.ShowNumberKeyBoard(decimal.MaxValue, false, false, false, false, false, false, false, false);
            // A null result means the keypad was dismissed, so no permission prompt is shown and
            // the order is unchanged.
            if (result.HasValue)
            {
                var handler = await UIHelper.CheckManualRoundOffSpecialPermission(this.Container.AlertDialog, this.Service.OrderLogic.Consumption.Id, result.Value, LocalData.CurrentUser);
                if (!string.IsNullOrWhiteSpace(handler))
                {
                    await this.Service.ManualRoundoff(new ManualRoundoffParamVModel()
                    {
                        AuthId = LocalData.AuthStaffId,
                        AuthName = LocalData.AuthStaffName,
                        OperatorId = LocalData.CurrentStaffId,
                        OperatorName = LocalData.CurrentStaffName,
                        Amount = result.Value,
                    });
                    await this.RefreshOrderDishes();
                    isSuccess = true;
                }
            }
        }
    }
}
