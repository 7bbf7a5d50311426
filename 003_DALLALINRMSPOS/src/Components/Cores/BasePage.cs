/*
 * Base for POS pages: each time a page initializes, it resets the shared KeyService and then lets
 * subclasses opt in to shortcut keys and input-focus confirmation by overriding virtual
 * properties. It also turns a navigation-bar entry, passed as a numeric string, into an icon class
 * and an action. The action either awaits a full-screen dialog through AlertDialog or navigates to
 * a route. GetNavigateIndexIconName and GoNavigateIndex parse the string the same way and cover
 * the same eleven NavigationBarTableOrderType values, so any other value gives an empty icon name
 * and no action.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Credit;
using DALLALIN.RMS.POS.Pages.Deposit;
using DALLALIN.RMS.POS.Pages.Member;
using DALLALIN.RMS.POS.Pages.Order;
using DALLALIN.RMS.POS.Pages.Print.Printer;
using DALLALIN.RMS.POS.Pages.Restaurant;
using DALLALIN.RMS.POS.Pages.TakeNumber;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Components.Cores
{
    public class BasePage : BaseModuleComp
    {
        /// <summary>
        /// Every shortcut, key-input and focus registration left in KeyService is cleared before
        /// this page registers its own, so the page starts with empty stacks; doing the clearing
        /// after OpenShortcutKey would wipe this page's new shortcut map.
        /// </summary>
        protected override void OnInitialized()
        {
            KeyService.ClearShortcutKey(this);
            KeyService.ClearAllRegisterKeyInputCallback(this);
            // Empties the saved focus flags, so the BeginFoucsMonitoring call below pushes onto an
            // empty stack and sets only this page's value.
            KeyService.ClearFoucsMonitoringSign();
            if (EnabledShortcutKey)
            {
                // OpenShortcutKey has to come before the registration hook, because
                // KeyService.RegisterShortcutKey throws when no shortcut map is open.
                KeyService.OpenShortcutKey(this);
                RegisterShortcutKey();
            }
            // Pushes the previous flag and makes NeedConfirmInputFoucs current; when it is true,
            // KeyService holds back typed keys while its focus callback reports a focused input.
            KeyService.BeginFoucsMonitoring(NeedConfirmInputFoucs);
            base.OnInitialized();
        }

        /// <summary>
        /// 是否需要确认输入焦点
        /// </summary>
        protected virtual bool NeedConfirmInputFoucs
        {
            // Default false: key-input callbacks run without asking whether an input field has
            // focus.
            get { return false; }
        }

        /// <summary>
        /// Called only when EnabledShortcutKey is true, right after OpenShortcutKey has made this
        /// page's shortcut map current; the base version registers nothing.
        /// </summary>
        protected virtual void RegisterShortcutKey()
        {
        }

        /// <summary>
        /// 全局快捷键
        /// </summary>
        protected virtual bool EnabledShortcutKey
        {
            // Default false: the page opens no shortcut map, so single keys skip the shortcut
            // lookup and go straight to the current key-input callback.
            get { return false; }
        }

        /// <summary>
        /// TryConvertUtil.ToInt parses navigatePage and the result is cast to
        /// NavigationBarTableOrderType; for example, a string whose integer equals MenuMember gives
        /// "icon-huiyuan", and an unmatched value gives string.Empty.
        /// </summary>
        protected string GetNavigateIndexIconName(string navigatePage)
        {
            switch ((NavigationBarTableOrderType)TryConvertUtil.ToInt(navigatePage))
            {
                case NavigationBarTableOrderType.MenuPrintSeal:
                    return "icon-fengqian";
                case NavigationBarTableOrderType.MenuSaleout:
                    return "icon-guqing";
                case NavigationBarTableOrderType.MenuExpired:
                    return "icon-xiaoqi";
                case NavigationBarTableOrderType.MenuTakeNumber:
                    return "icon-call-number";
                case NavigationBarTableOrderType.MenuBill:
                    return "icon-yuding";
                case NavigationBarTableOrderType.MenuDeposit:
                    return "icon-dingjin";
                case NavigationBarTableOrderType.MenuOrders:
                    return "icon-dingdan";
                case NavigationBarTableOrderType.MenuMember:
                    return "icon-huiyuan";
                case NavigationBarTableOrderType.MenuPrintCode:
                    return "icon-caipinma";
                case NavigationBarTableOrderType.MenuDiningTable:
                    return "icon-diancan";
                case NavigationBarTableOrderType.MenuCreditManagement:
                    return "icon-xiaozhang";
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Parses navigatePage the same way as GetNavigateIndexIconName. For the orders and
        /// dining-table entries, the type of fromPage decides the target route.
        /// </summary>
        protected async Task GoNavigateIndex(string navigatePage, BasePage fromPage)
        {
            var btnType = (NavigationBarTableOrderType)TryConvertUtil.ToInt(navigatePage);
            switch (btnType)
            {
                case NavigationBarTableOrderType.MenuPrintSeal:
                    // Print-seal dialog, full screen with no component parameters; the
                    // DialogResult it returns is not used.
                    var printSealOption = new DialogCompOption()
                    {
                        Title = "打印封签单",
                        FullScreen = true,
                        ModalClass = "m-bs-fullscreen-modal",
                        ComponentParamters = new Dictionary<string, object>()
                    };
                    await AlertDialog.ShowDialog<PrintSealLabelDialog, DialogResult>(printSealOption);
                    break;
                case NavigationBarTableOrderType.MenuSaleout:
                    await UIHelper.OpenSaleoutSetting(AlertDialog);
                    break;
                case NavigationBarTableOrderType.MenuExpired:
                    NavigateToPage("expiry-index");
                    break;
                case NavigationBarTableOrderType.MenuBill:
                    NavigateToPage("booking-index");
                    break;
                case NavigationBarTableOrderType.MenuDeposit:
                    // The deposit dialog gets a new DepositInitVModel with CheckCustomerInfo true
                    // and OnlyPayDeposit false; the DepositOrderResponseModel it returns is
                    // discarded.
                    var depositOption = new DialogCompOption()
                    {
                        Title = "",
                        FullScreen = true,
                        Size = Size.ExtraExtraLarge,
                        ModalClass = "m-bs-fullscreen-modal",
                        ComponentParamters = new Dictionary<string, object>() {
                            { "InitData",new DepositInitVModel()},
                            { "CheckCustomerInfo",true},
                            { "OnlyPayDeposit",false }
                        }
                    };
                    await AlertDialog.ShowDialog<DepositIndexDialog, DALLALIN.RMS.Models.ViewModels.Deposit.DepositOrderResponseModel>(depositOption);
                    break;
                case NavigationBarTableOrderType.MenuOrders:
                    // OrderIndexPage.FromPage is static and is set before NavigateToPage:
                    // "table-index" when coming from DiningTablePage, otherwise
                    // "snack-orderdish-index".
                    if (fromPage is DiningTablePage)
                    {
                        OrderIndexPage.FromPage = "table-index";
                    }
                    else
                    {
                        OrderIndexPage.FromPage = "snack-orderdish-index";
                    }
                    NavigateToPage("order-index");
                    break;
                case NavigationBarTableOrderType.MenuMember:
                    NavigateToPage("/member-index");
                    break;
                case NavigationBarTableOrderType.MenuPrintCode:
                    var dialOption = new DialogCompOption()
                    {
                        Title = "菜品码",
                        FullScreen = true,
                        ModalClass = "m-bs-fullscreen-modal",
                        ComponentParamters = new Dictionary<string, object>()
                    };
                    await AlertDialog.ShowDialog<PrintDishCodeLabelDialog, DialogResult>(dialOption);
                    break;
                case NavigationBarTableOrderType.MenuDiningTable:
                    // Switches views: from DiningTablePage it opens the snack ordering page; from
                    // any other page it opens the table page.
                    if (fromPage is DiningTablePage)
                    {
                        NavigateToPage("snack-orderdish-index");
                    }
                    else
                    {
                        NavigateToPage("table-index");
                    }
                    break;
                case NavigationBarTableOrderType.MenuCreditManagement:
                    NavigateToPage("credit-customer-list");
                    break;
                case NavigationBarTableOrderType.MenuTakeNumber:
                    // Take-number dialog at ExtraExtraLarge size with no parameters; its result is
                    // ignored.
                    var takeNumberOption = new DialogCompOption()
                    {
                        Title = "",
                        FullScreen = true,
                        Size = Size.ExtraExtraLarge,
                        ModalClass = "m-bs-fullscreen-modal",
                        ComponentParamters = new Dictionary<string, object>()
                    };
                    await AlertDialog.ShowDialog<TakeNumberIndexDialog, DialogResult>(takeNumberOption);
                    break;
                // Values outside the handled entries do nothing.
                default:
                    break;
            }
        }
    }
}
