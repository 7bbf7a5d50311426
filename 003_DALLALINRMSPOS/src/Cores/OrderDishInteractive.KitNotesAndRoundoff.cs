/*
 * Edits cart items, prints kitchen notes and applies manual round-off to the current consumption,
 * all through the amwf service. Each path ends by reloading the order dishes so the view matches
 * the service state. Paths that finish set the shared isSuccess flag, which nothing here resets.
 * Kitchen printing runs inside amwf.RunPosDirectWork only when the service's view model asks for a
 * cook print. Round-off goes to the service only after the permission check returns a non-blank
 * handler.
 */
using HF_ReaderLib;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Exceptions;
using DALLALIN.RMS.Business.ExternalApiService.EleMeService;
using DALLALIN.RMS.Business.ExternalApiService.MeiTuanService;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Common.DBModels;
using DALLALIN.RMS.BusinessLogicCommon.ExternalAppModels;
using DALLALIN.RMS.BusinessLogicCommon.ExternalAppModels.MeiTuan;
using DALLALIN.RMS.BusinessLogicCommon.ModelExtensions;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ResponseModels;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.SubOrderLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Shops;
using DALLALIN.RMS.Common.Attributes;
using DALLALIN.RMS.Common.Extensions;
using DALLALIN.RMS.Common.Tools;
using DALLALIN.RMS.Common.Utilities;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.POS.AppHost;
using DALLALIN.RMS.POS.Common;
using DALLALIN.RMS.POS.Common.HardDevices;
using DALLALIN.RMS.POS.Common.UIComponents;
using DALLALIN.RMS.POS.Component;
using DALLALIN.RMS.POS.Pages.SharePages;
using DALLALIN.RMS.POS.Pages.SharePages.Dialogs;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;
using DALLALIN.RMS.POS.Properties;
using DALLALIN.RMS.Print;
using ZXing;
using ZXing.Windows.Compatibility;
using static DALLALIN.RMS.POS.Pages.SharePages.Pays.UnKnownPayTypeDialogShowView;

namespace DALLALIN.RMS.POS.Cores
{
    public sealed partial class OrderDishInteractive : BaseOrderDishInteractive, IAsyncDisposable
    {
        public async Task ChangeDishInfo(ShowOrderItemVModel dish, List<OrderItemData> listOrderDishes)
        {
            // Replaces the cart entry with dish.Id using the edited list, then confirms and
            // reloads, so the view shows the saved values.
            await amwf.Service.ChangeShopCartMultilInfo(dish.Id, listOrderDishes);
            await amwf.Container.AlertDialog.ShowInfoMessage("修改成功");
            await amwf.RefreshOrderDishes();
        }
        public async Task ChangePackageInfo(ShowOrderItemVModel packageItem, List<OrderItemData> listOrderDishes)
        {
            // Same flow as ChangeDishInfo, but for a package entry keyed by packageItem.Id.
            await amwf.Service.ChangeShopCartPackageInfo(packageItem.Id, listOrderDishes);
            await amwf.Container.AlertDialog.ShowInfoMessage("修改成功");
            await amwf.RefreshOrderDishes();
        }

        public async Task PrintItemKitNote(bool printForCook, bool printForRefund)
        {
            // The two flags only shape the view model. Whether anything prints is decided by
            // result.IsPrintForCooker.
            var result = await amwf.Service.GetPrintItemKitNoticVmodel(printForCook, printForRefund);
            if (result.IsPrintForCooker)
            {
                // Print, refresh and success flag share one delegate, so an exception from
                // PrintItemKitNote stops before isSuccess is set.
                await amwf.RunPosDirectWork(async () =>
                {
                    await amwf.Service.PrintItemKitNote(result);
                    await amwf.RefreshOrderDishes();
                    isSuccess = true;
                });
            }
            else
            {
                // With no cook print needed the order is still reloaded and counted as a success.
                await amwf.RefreshOrderDishes();
                isSuccess = true;
            }
        }

        public async Task PrintOrderKitNote()
        {
            // Whole-order counterpart of PrintItemKitNote, with the same branch on
            // IsPrintForCooker.
            var result = await amwf.Service.GetPrintOrderKitNoticVmodel();
            if (result.IsPrintForCooker)
            {
                await amwf.RunPosDirectWork(async () =>
                {
                    await amwf.Service.PrintOrderKitNote(result);
                    await amwf.RefreshOrderDishes();
                    isSuccess = true;
                });
            }
            else
            {
                await amwf.RefreshOrderDishes();
                isSuccess = true;
            }
        }


        public async Task ManualRoundoffConsumption(decimal amount)
        {
            // A null or whitespace handler makes the method return with nothing changed and
            // isSuccess left as it was.
            var handler = await UIHelper.CheckManualRoundOffSpecialPermission(amwf.Container.AlertDialog, amwf.Service.OrderLogic.Consumption.Id, amount, LocalData.CurrentUser);
            if (!string.IsNullOrWhiteSpace(handler))
            {
                // The record carries both an authorizing staff and an operator, taken from
                // separate LocalData values.
                await amwf.Service.ManualRoundoff(new ManualRoundoffParamVModel()
                {
                    AuthId = LocalData.AuthStaffId,
                    AuthName = LocalData.AuthStaffName,
                    OperatorId = LocalData.CurrentStaffId,
                    OperatorName = LocalData.CurrentStaffName,
                    Amount = amount,
                });
                await amwf.RefreshOrderDishes();
                isSuccess = true;
            }
        }

        /// <summary>
        /// Prompting overload. Its body repeats the other overload after input, so a change to the
        /// round-off flow must be made in both.
        /// </summary>
        public async Task ManualRoundoffConsumption()
        {
            amwf.Container.NumberKeyBoard.NumberTitle = L["输入抹零额"];
            // decimal.MaxValue as the limit means the keyboard puts no upper cap on the amount. A
            // null result ends the method without a permission check.
            var result = await amwf.Container.NumberKeyBoard.ShowNumberKeyBoard(decimal.MaxValue, false, false, false, false, false, false, false, false);
            if (result.HasValue)
            {
                // The entered value is checked for permission and sent to the service unchanged.
                var handler = await UIHelper.CheckManualRoundOffSpecialPermission(amwf.Container.AlertDialog, amwf.Service.OrderLogic.Consumption.Id, result.Value, LocalData.CurrentUser);
                if (!string.IsNullOrWhiteSpace(handler))
                {
                    await amwf.Service.ManualRoundoff(new ManualRoundoffParamVModel()
                    {
                        AuthId = LocalData.AuthStaffId,
                        AuthName = LocalData.AuthStaffName,
                        OperatorId = LocalData.CurrentStaffId,
                        OperatorName = LocalData.CurrentStaffName,
                        Amount = result.Value,
                    });
                    await amwf.RefreshOrderDishes();
                    isSuccess = true;
                }
            }
        }
    }
}
