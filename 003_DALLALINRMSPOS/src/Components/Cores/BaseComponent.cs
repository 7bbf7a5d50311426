/*
 * Provides a shared base for POS Blazor components: page navigation, keyboard shortcut
 * registration through the injected KeyService, operator permission checks, wrappers that run
 * async work with error dialogs and loading indicators, the dish sale-out settings dialog, a
 * polling wait and logout. Dialogs, errors and loading overlays all go through the injected
 * AlertDialog, whose ListShowDialog stack is also read by Logout. The current user, login flags
 * and auth staff id live in the static LocalData, and the per-device config comes from DataCache
 * keyed by the device serial number. Subclasses call these helpers instead of calling the services
 * directly.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Common;
using DALLALIN.RMS.POS.Pages.Saleout;
using DALLALIN.RMS.POS.Pages.SharePages.Pays;
using DALLALIN.RMS.POS.Cores.Models;

namespace DALLALIN.RMS.POS.Components.Cores
{
    public class BaseComponent : BootstrapComponentBase
    {
        /// <summary>
        /// Single dialog host for the component: error messages, loading overlays, permission
        /// prompts and the sale-out dialog all go through it, and Logout closes its open dialogs.
        /// </summary>
        [Inject]
        public AlertDialog AlertDialog { get; set; }

        [Inject]
        protected KeyService KeyService { get; set; }

        [Inject]
        protected NavigationManager navigationManager { get; set; }

        public void NavigateToPage(string uri)
        {
            // The third argument asks NavigationManager to replace the current history entry
            // instead of pushing a new one, so going back does not return to the page being left.
            navigationManager.NavigateTo(uri, false, true);
        }

        protected void AddShortcutKey(Dictionary<string, Func<Task>> shortcutKeys)
        {
            // Unlike the other overloads, these callbacks are handed over as they are, without
            // being wrapped in InvokeAsync.
            KeyService.RegisterShortcutKey(shortcutKeys);
        }
        protected void AddShortcutKey(KeyboardHelper.VirtualKeyCode keycode, Func<Task> func)
        {
            // The enum member name is used as the key string, so this shares one key space with
            // the string overload; InvokeAsync runs the callback on this component's dispatcher.
            KeyService.RegisterShortcutKey(keycode.ToString(), async () => await InvokeAsync(func));
        }
        protected void AddEscKey(Func<Task> callback)
        {
            KeyService.RegisterEscKey(async () => await InvokeAsync(callback));
        }
        /// <summary>
        /// 将回车键透传到里层
        /// </summary>
        /// <param name="callback"></param>
        protected void AddEnterKey(Func<Task> callback)
        {
            KeyService.RegisterEnterKey(async () => await InvokeAsync(callback));
        }

        /// <summary>
        /// 将快捷键透传到里外
        /// </summary>
        /// <param name="key"></param>
        /// <param name="func"></param>
        protected void AddShortcutKey(string key, Func<Task> func)
        {
            KeyService.RegisterShortcutKey(key, async () => await InvokeAsync(func));
        }
        /// <summary>
        /// 权限验证
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="staffId"></param>
        /// <param name="msg"></param>
        /// <returns>(验证状态)</returns>
        public async Task<bool> RightVerifyPower(PosOperateType operation, long staffId = 0, string msg = "", Func<Task<string>> andOtherPower = null, Func<LoginInfo, Task<string>> checkOtherPower = null)
        {
            // Passes this component's AlertDialog so any credential prompt raised during the check
            // appears on the same dialog host.
            return await UIHelper.RightVerifyPower(operation, AlertDialog, staffId, msg, andOtherPower, checkOtherPower);
        }

        /// <summary>
        /// 判断 当前操作员是否有权限
        /// </summary>
        /// <param name="operation"></param>
        /// <returns></returns>
        public VerifyPowerStatus VerifyPower(PosOperateType operation)
        {
            return UIHelper.VerifyPower(operation);
        }


        /// <summary>
        /// 检查权限
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="loginUser"></param>
        /// <returns></returns>
        public VerifyPowerStatus VerifyPower(PosOperateType operation, LoginInfo loginUser)
        {
            // With no user given, the check falls back to the current operator through UIHelper.
            if (loginUser == null)
                return VerifyPower(operation);

            // A super admin passes every operation without consulting the Operations list.
            if (loginUser.IsSupperAdmin) return VerifyPowerStatus.YES;
            if (loginUser.Operations != null)
            {
                // Operations holds integer codes; the enum is cast to int and matched exactly, so
                // a null list or no match yields NO.
                foreach (var value in loginUser.Operations)
                {
                    if ((int)operation == value)
                        return VerifyPowerStatus.YES;
                }
            }
            return VerifyPowerStatus.NO;
        }

        /// <summary>
        /// 服务员模式下是否登录
        /// </summary>
        /// <returns></returns>
        public async Task<bool> WaiterModeCheck()
        {
            var config = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
            // Outside waiter mode no prompt is shown and the method reports success at once.
            if (config.IsWaiterMode)
            {
                var dialogoption = new DialogCompOption()
                {
                    Title = "登录校验",
                    Size = Size.Medium,
                    ComponentParamters = new Dictionary<string, object>() { 
                        { nameof(ConfirmAuthDialog.CurrentOperation), default }, 
                        { nameof(ConfirmAuthDialog.Msg), "请输入用户和密码" } }
                };
                // A null result means the dialog was cancelled; in that case LocalData is left
                // untouched and false is returned.
                var loginInfo = await AlertDialog.ShowDialog<ConfirmAuthDialog, LoginInfo>(dialogoption);
                if (loginInfo != null)
                {
                    // A successful login replaces both the auth staff id and the current user, so
                    // later permission checks use this person.
                    LocalData.AuthStaffId = loginInfo.StaffId;
                    LocalData.CurrentUser = loginInfo;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 重写InvokeAsync
        /// </summary>
        /// <param name="func"></param>
        /// <param name="loadingMsg"></param>
        /// <param name="catchFunc"></param>
        /// <param name="finallyAction"></param>
        /// <returns></returns>
        public Task InvokeInLoading(Func<Task> func, string loadingMsg = "加载中，请稍候...", Func<Task> catchFunc = null, Func<Task> finallyAction = null, int showLoadingTimer = 0)
        {
            // The WithLoadingTimer variants below are identical except that showLoadingTimer
            // defaults to 200 instead of 0.
            return AlertDialog.InvokeInLoading(func, catchFunc, finallyAction, loadingMsg, showLoadingTimer);
        }
        public Task InvokeInLoadingWithLoadingTimer(Func<Task> func, string loadingMsg = "加载中，请稍候...", Func<Task> catchFunc = null, Func<Task> finallyAction = null, int showLoadingTimer = 200)
        {
            return AlertDialog.InvokeInLoading(func, catchFunc, finallyAction, loadingMsg, showLoadingTimer);
        } 
        public Task<T> InvokeInLoadingWithLoadingTimer<T>(Func<Task<T>> func, string loadingMsg = "加载中，请稍候...", Func<Task> catchFunc = null, Func<Task> finallyAction = null, int showLoadingTimer = 200)
        {
            return AlertDialog.InvokeInLoading(func, catchFunc, finallyAction, loadingMsg, showLoadingTimer);
        }
        public Task<T> InvokeInLoading<T>(Func<Task<T>> func, string loadingMsg = "加载中，请稍候...", Func<Task> catchFunc = null, Func<Task> finallyAction = null, int showLoadingTimer = 0)
        {
            return AlertDialog.InvokeInLoading(func, catchFunc, finallyAction, loadingMsg, showLoadingTimer);
        }
        /// <summary>
        /// Runs before and then func inside one try, so an exception from before skips func and is
        /// handled the same way. A MessageException only shows its message, while any other
        /// exception is also logged with its full ToString. catchFunc runs after the message is
        /// shown, and the outer finally guarantees finallyAction even if catchFunc or the error
        /// dialog throws.
        /// </summary>
        public async Task Invoke(Func<Task> func, Func<Task> catchFunc = null, Func<Task> finallyAction = null, Func<Task> before = null)
        {
            try
            {
                try
                {
                    if (before != null) await before();
                    if (func != null)
                        await func();
                }
                catch (MessageException ex)
                {
                    await AlertDialog.ShowErrorMessage(ex.Message);
                    if (catchFunc != null) await catchFunc();
                }
                catch (Exception ex)
                {
                    await AlertDialog.ShowErrorMessage(ex.Message);
                    LogUtil.Error(ex.ToString());
                    if (catchFunc != null) await catchFunc();
                }
            }
            finally
            {
                if (finallyAction != null) await finallyAction();
            }
        }

        /// <summary>
        /// Same handling as Invoke, except that a null func or any handled exception yields
        /// default(T), so a bool caller gets false.
        /// </summary>
        public async Task<T> Invoke<T>(Func<Task<T>> func, Func<Task> catchFunc = null, Func<Task> finallyAction = null)
        {
            try
            {
                try
                {
                    if (func != null)
                        return await func();
                }
                catch (MessageException ex)
                {
                    await AlertDialog.ShowErrorMessage(ex.Message);
                    if (catchFunc != null) await catchFunc();
                }
                catch (Exception ex)
                {
                    await AlertDialog.ShowErrorMessage(ex.Message);
                    LogUtil.Error(ex.ToString());
                    if (catchFunc != null) await catchFunc();
                }
                // Reached only when func is null or an exception was caught and handled above.
                return default;
            }
            finally
            {
                if (finallyAction != null) await finallyAction();
            }
        }

        protected void ThrowMsgEx(string msg)
        {
            // Exceptions raised here are shown by Invoke without being written to the error log.
            throw MessageException.GetException(msg);
        }

        protected void ThrowMsgExIF(bool isThrow, string msg)
        {
            if (isThrow)
                ThrowMsgEx(msg);
        }
        /// <summary>
        /// Re-entry guard for the sale-out flow: while it is true, further SetDishSaleOut(s) calls
        /// return false immediately instead of opening a second dialog.
        /// </summary>
        bool isExcuteSaleout = false;
        public async Task<bool> SetDishSaleOut(DishPriceModel dish)
        {
            return await SetDishSaleOuts([dish]);
        }
        public async Task<bool> SetDishSaleOuts(List<DishPriceModel> dishes)
        {
            // A null or empty list returns false before the guard is set, so the guard cannot be
            // left stuck by this early exit.
            if (dishes.IsNullOrEmpty()) return false;
            if (isExcuteSaleout) return false;
            isExcuteSaleout = true;
            bool result = false;

            // One dish loads its existing sale-out record to edit; several dishes start from a
            // blank model and are set as a batch.
            if (dishes.Count == 1)
            {
                return await Invoke<bool>(async () =>
                {
                    var dish = dishes.FirstOrDefault();
                    var saleOutDialogModel = await InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        var saleOuts = await new DishSaleOutBusiness().GetDishOrCookingSaleOutList([dish.Dish.DishId]);
                        // The record is matched on the dish's first spec only, so for a dish with
                        // several specs only the first spec's sale-out is edited.
                        var saleout = saleOuts?.Find(t => t.SpecId == dish.Specs.FirstOrDefault().SpecId);
                        if (saleout == null)
                        {
                            // When no record exists, a new one with Id 0 and EndDay type is built;
                            // ItemType is Feeding only when IsFeedingDish equals 1, otherwise
                            // Dish.
                            saleout = new SaleOutVModel()
                            {
                                Id = 0,
                                ItemType = (dish.Dish.IsFeedingDish == 1 ? BusinessLogicCommon.Enums.DishSaleOutItemType.Feeding : BusinessLogicCommon.Enums.DishSaleOutItemType.Dish),
                                DishId = dish.Dish.DishId,
                                DishName = dish.Dish.DishName,
                                SpecId = dish.Specs.FirstOrDefault().SpecId,
                                SpecName = dish.Specs.FirstOrDefault().SpecName,
                                SaleOutType = BusinessLogicCommon.Enums.DishSaleOutType.EndDay
                            };
                        }
                        return saleout;
                    }, finallyAction: async () => isExcuteSaleout = false);
                    var dialogoption = new DialogCompOption()
                    {
                        Title = $"沽清设置:{dish.Dish.DishName}(单位:{dish.Specs.FirstOrDefault().SpecName})",
                        Size = Size.Large,
                        ComponentParamters = new Dictionary<string, object>() {
                        { nameof(SaleoutDishSettingDialog.SaleOutModel), saleOutDialogModel },
                        { nameof(SaleoutDishSettingDialog.Dishes),new List<DishPriceModel>() }
                    }
                    };
                    var dialogResult = await AlertDialog.ShowDialog<SaleoutDishSettingDialog, DialogResult>(dialogoption);
                    // Only a Yes result counts as success; any other dialog result, or an
                    // exception handled by Invoke, returns false.
                    if (dialogResult == DialogResult.Yes)
                    {
                        result = true;
                    }
                    return result;
                }, finallyAction: async () => isExcuteSaleout = false);
            }
            else
            {
                return await Invoke<bool>(async () =>
                {
                    var dish = dishes.FirstOrDefault();
                    // In batch mode only ItemType carries information, taken from the first dish;
                    // ids are 0 and names empty, and the actual dishes go in the Dishes parameter.
                    SaleOutVModel saleOutDialogModel = new()
                    {
                        Id = 0,
                        ItemType = (dish.Dish.IsFeedingDish == 1 ? BusinessLogicCommon.Enums.DishSaleOutItemType.Feeding : BusinessLogicCommon.Enums.DishSaleOutItemType.Dish),
                        DishId = 0,
                        DishName = string.Empty,
                        SpecId = 0,
                        SpecName = string.Empty,
                        SaleOutType = BusinessLogicCommon.Enums.DishSaleOutType.EndDay
                    };
                    Dictionary<string, object> parameter = new Dictionary<string, object>()
                    {
                        { nameof(SaleoutDishSettingDialog.SaleOutModel), saleOutDialogModel },
                        { nameof(SaleoutDishSettingDialog.Dishes), dishes }
                    };
                    var dialogoption = new DialogCompOption()
                    {
                        Title = $"沽清设置:批量设置({dishes.Count}个菜品)",
                        Size = Size.Large,
                        ComponentParamters = parameter
                    };
                    var dialogResult = await AlertDialog.ShowDialog<SaleoutDishSettingDialog, DialogResult>(dialogoption);
                    if (dialogResult == DialogResult.Yes)
                    {
                        result = true;
                    }
                    return result;
                }, finallyAction: async () => isExcuteSaleout = false);
            }

        }
        /// <summary>
        /// Polls waitCon every 5 ms. maxCount is timeOut seconds divided into 5 ms steps: the
        /// default 5 gives 5000/5 = 1000, and the loop breaks once counter exceeds it, after 1001
        /// delays. Timing out is silent, so callers must recheck the condition themselves; timeOut
        /// 0 still waits one delay.
        /// </summary>
        protected async Task WaitIf(Func<bool> waitCon, int timeOut = 5)
        {
            int counter = 0;
            int maxCount = (int)(timeOut * 1000m / 5);
            while (!waitCon())
            {
                await Task.Delay(5);
                counter++;
                if (counter > maxCount)
                    break;
            }
        }
        /// <summary>
        /// 注销 
        /// </summary>
        /// <returns></returns>
        protected async Task Logout()
        {
            // 注销后登录到哪个页面
            try
            {
                // While a loading overlay or scan-pay dialog is open, logout is abandoned
                // entirely: the return leaves the method, skipping the state reset and navigation
                // below.
                foreach (var dialog in AlertDialog.ListShowDialog)
                {
                    if (dialog is LoadingComp) return;
                    if (dialog is BeginScanPayDialog) return;
                }
                // Closes dialogs from the top of the stack; the loop ends only when Close removes
                // entries from ListShowDialog or LastOrDefault yields null.
                while (!AlertDialog.ListShowDialog.IsNullOrEmpty())
                {
                    var dialog = AlertDialog.ListShowDialog.LastOrDefault();
                    if (dialog == null) break;
                    await dialog.Close();
                }

                var config = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
                // The logout operation log is written only when someone is logged in.
                if (LocalData.IsLogin)
                {
                    // 注销日志
                    await BaseService.AddSystemOperationLog(LogOperationType.Logout, "注销：" + LocalData.CurrentStaffName);
                }
                // In waiter mode the process exits after a short delay instead of returning to the
                // login page, so nothing below runs.
                if (config.IsWaiterMode)
                {
                    await Task.Delay(100);
                    Environment.Exit(0);
                    return;
                }
                await Task.Delay(100);
            }
            catch (Exception ex)
            {
                // A failure while closing dialogs or writing the log is only logged; logout still
                // continues to reset state and navigate.
                LogUtil.Error("写注销日志错误", ex);
            }
            // The last login name is kept before IsLoginFlag is cleared, so it is still available
            // after the user is dropped.
            LocalData.LastLoginName = LocalData.CurrentUser?.LoginName;
            LocalData.IsLoginFlag = false;
            NavigateToPage("login");
            // A default-constructed SecondScreenMsgData is sent to the second screen once the user
            // has been logged out.
            UIHelper.SendSecondScreenMsg(new SecondScreenMsgData());

        }

    }
}
