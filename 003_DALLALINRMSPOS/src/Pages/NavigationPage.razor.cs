/*
 * Renders the point-of-sale navigation menu and sends each menu tile to a page or dialog. On
 * initialization it reads device details, builds a map from function type to icon path, and starts
 * a background shop lookup for the reservation switch. On first render it filters funcTypeItems
 * against the saved local layout and the online feature switches. Every render re-initializes the
 * JavaScript module with the stored pager index, which JavaScript reports back through
 * SaveNavigationPageIndex. Tile clicks go through OnFuncItemExecute, which checks waiter mode and
 * a busy flag before acting, and GoBack picks a return route from BackPage, lastBackPage or a
 * default.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.Sys;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.FuncSelfDefine;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Wine;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Pages.Deposit;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.Pages
{
    [ModuleAutoLoader(JSObjectReference = true)]
    [Route("/navigation-menu")]
    [Route("/navigation-menu/{BackPage}")]
    public partial class NavigationPage : BasePage
    {
        /// <summary>
        /// Route value from the second route template. It is blank when the page is opened as plain
        /// /navigation-menu, and then GoBack falls back to lastBackPage.
        /// </summary>
        [Parameter]
        public string BackPage { get; set; }
        /// <summary>
        /// Filled in OnInitializedAsync; it stays null if reading device details throws before this
        /// assignment.
        /// </summary>
        private string? ip;
        private bool isTest;
        /// <summary>
        /// Busy flag set by OnFuncItemExecute and cleared by the last callback that method hands to
        /// Invoke, so a second tap while an action is still pending is dropped.
        /// </summary>
        private bool isExecuteIteming = false;
        /// <summary>
        /// Written from a background task in InitMenus. It is false until the shop lookup answers,
        /// and it is set back to false if the lookup throws.
        /// </summary>
        private bool isOpenBookModule = false; // 是否开启预订模块，用于控制预订图标是否显示

        /// <summary>
        /// Base disposal runs first, then BackPage is copied into lastBackPage so a later GoBack
        /// with no route value can return to the same place; any error in the copy is swallowed.
        /// </summary>
        public override async ValueTask DisposeAsync()
        {
            await base.DisposeAsync();

            try
            {
                lastBackPage = BackPage;
            }
            catch { }
        }

        /// <summary>
        /// Opts this page into the base page's keyboard shortcut handling.
        /// </summary>
        protected override bool EnabledShortcutKey => true;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                // Data loads only once per component instance. StateHasChanged is needed because
                // funcTypeItems changes after the first render has already been produced.
                await Invoke(async () =>
                {
                    await LoadData();
                    StateHasChanged();
                });
            }

            // 无论是否第一次渲染，都需要重新初始化JS（因为组件重新创建时需要重新绑定JS互操作）
            await InvokeVoidAsync("init", Id, _currentPageIndex, Interop, nameof(SaveNavigationPageIndex));
        }

        /// <summary>
        /// Wraps RefreshConfig in the base loading helper so the menu shows a busy state while the
        /// tile list is rebuilt.
        /// </summary>
        private async Task LoadData()
        {
            await InvokeInLoading(async () =>
            {
                await RefreshConfig();
            });
        }

        /// <summary>
        /// 读取最新配置,刷新配置 如果本地没有,保持默认配置
        /// </summary>
        /// <returns></returns>
        private async Task RefreshConfig()
        {
            // Reads a copy of this device's local configuration, looked up by its serial number,
            // so changes made here do not touch the cached instance.
            var config = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
            var indexConfig = config.IndexPageSetting;
            // If there is no saved layout, or it is empty, funcTypeItems keeps the list it already
            // held, and only the online switches below trim it.
            if (indexConfig != null && indexConfig.DragDropItems?.Count > 0)
            {
                // Keeps visible items in ascending SortIndex order and casts each Id to
                // NavPageFuncType. For example, {Report, SortIndex 2, shown}, {Order, SortIndex 1,
                // shown} and {Print, SortIndex 0, hidden} yield [Order, Report].
                this.funcTypeItems = indexConfig.DragDropItems.Where(x => x.IsShow == true).OrderBy(x => x.SortIndex).Select(x=>(NavPageFuncType)x.Id).ToList();
            }

            // Every step from here only removes entries, so a function hidden by the layout is
            // never added back by an online switch.
            var onlineConfig = DataCache.Instance.OnlineConfig;
            if (onlineConfig.WineStorageSettings != 1)
            {
                this.funcTypeItems.RemoveAll(t => t == NavPageFuncType.StoreWine);
            }
            if (onlineConfig.UseReservationService != 1)
            {
                this.funcTypeItems.RemoveAll(t => t == NavPageFuncType.Book);
            }
            // OrderingMode 1 or 3 keeps TableOrder and 2 or 3 keeps QuickOrder. So mode 3 keeps
            // both tiles, and any value other than 1, 2 or 3 drops both.
            if (onlineConfig.OrderingMode != 1 && onlineConfig.OrderingMode != 3)
            {
                this.funcTypeItems.RemoveAll(t => t == NavPageFuncType.TableOrder);
            }
            if (onlineConfig.OrderingMode != 2 && onlineConfig.OrderingMode != 3)
            {
                this.funcTypeItems.RemoveAll(t => t == NavPageFuncType.QuickOrder);
            }
            if (onlineConfig.UseDepositService != 1)
            {
                this.funcTypeItems.RemoveAll(t => t == NavPageFuncType.Deposit);
            }
            // These three switches remove an entry only when the flag is exactly 0. The checks
            // above remove an entry unless the flag is exactly 1.
            if (onlineConfig.IsOpenHandover == 0 && funcTypeItems.Contains(NavPageFuncType.Handover))
            {
                funcTypeItems.Remove(NavPageFuncType.Handover);
            }
            if (onlineConfig.IsOpenDaySettlement == 0 && funcTypeItems.Contains(NavPageFuncType.Settlement))
            {
                funcTypeItems.Remove(NavPageFuncType.Settlement);
            }
            if (onlineConfig.CallNumberPickupSwitch == 0 && funcTypeItems.Contains(NavPageFuncType.CallNumberPickUp))
            {
                funcTypeItems.Remove(NavPageFuncType.CallNumberPickUp);
            }
            // Nothing above awaits; this line only satisfies the async signature.
            await Task.CompletedTask;
        }

        /// <summary>
        /// 静态回调方法，用于保存翻页器当前页索引
        /// </summary>
        [JSInvokable]
        public void SaveNavigationPageIndex(int pageIndex)
        {
            // JavaScript calls this by the name passed to init. The stored index goes back to init
            // on the next render, so the pager reopens on the same page.
            _currentPageIndex = pageIndex;
        }

        protected override async Task OnInitializedAsync()
        {
            // Device and version reads are best effort. On a failure, fields not yet reached keep
            // their defaults and initialization continues.
            try
            {
                deviceSn = WindowsHelper.GetDeviceSn();
                deviceName = WindowsHelper.GetDeviceName();
                ip = WindowsHelper.GetIPAddress();
                version = Application.ProductVersion;
                oemContact = DataCache.Instance.OfflineConfig.OEM_CONTACT;
            }
            catch
            {
            }
            // InitMenus runs before base initialization. RefreshConfig has not yet run in this
            // instance, so the icon map is built from funcTypeItems as it stands before filtering.
            await InitMenus();

            await base.OnInitializedAsync();
        }

        private async ValueTask InitMenus()
        {
            // 异步获取预订模块开关（不阻塞页面初始化）
            _ = Task.Run(async () =>
            {
                try
                {
                    // The lookup is fire-and-forget: initialization does not wait for it, so the
                    // reservation flag may change after the first render.
                    var shopApi = new ShopApi();
                    var shop = await shopApi.GetShop();
                    isOpenBookModule = shop?.IsOpenReservation ?? false;
                }
                catch (Exception ex)
                {
                    // 获取失败时默认不显示预订图标
                    LogUtil.Error("获取预订模块开关失败", ex);
                    isOpenBookModule = false;
                }
                // 更新UI以显示/隐藏预订图标（需要在UI线程上更新）
                await InvokeAsync(StateHasChanged);
            });

            // 预先计算并缓存图标图片路径（避免每次渲染都重新判断 sortType）
            // 图标路径在渲染时通过 iconImageMap 动态获取
            // 根据列表中的功能类型，直接填充图标映射表
            foreach (var funcType in funcTypeItems)
            {
                // Existing entries are kept, so each function type gets its icon path generated at
                // most once for this map.
                if (!iconImageMap.ContainsKey((int)funcType))
                {
                    // 根据功能类型直接确定图标路径
                    string iconPath = string.Empty;
                    // Each listed type maps to its own image; any other value falls to the default
                    // branch and reuses the settings image. Every path goes through
                    // _fileVersionProvider.Generate before it is stored.
                    switch (funcType)
                    {
                        case NavPageFuncType.TableOrder:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_table_order.png");
                            break;
                        case NavPageFuncType.Settlement:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_settlement.png");
                            break;
                        case NavPageFuncType.StoreWine:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_store_wine.png");
                            break;
                        case NavPageFuncType.SaleOut:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_sale_out.png");
                            break;
                        case NavPageFuncType.MerchantCenter:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_merchant_center.png");
                            break;
                        case NavPageFuncType.QuickOrder:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_quick_order.png");
                            break;
                        case NavPageFuncType.Book:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_book.png");
                            break;
                        case NavPageFuncType.Deposit:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_deposit.png");
                            break;
                        case NavPageFuncType.WriteOff:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_write_off.png");
                            break;
                        case NavPageFuncType.Report:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_report.png");
                            break;
                        case NavPageFuncType.Order:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_order.png");
                            break;
                        case NavPageFuncType.Handover:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_handover.png");
                            break;
                        case NavPageFuncType.Member:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_member.png");
                            break;
                        case NavPageFuncType.OperationLog:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_operation_logs.png");
                            break;
                        case NavPageFuncType.Setting:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_setting.png");
                            break;
                        case NavPageFuncType.ExpiryDate:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_expiry_date.png");
                            break;
                        case NavPageFuncType.CallNumberPickUp:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_call_number_pickup.png");
                            break;
                        case NavPageFuncType.Print:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_print.png");
                            break;
                        default:
                            iconPath = _fileVersionProvider.Generate("images/menu/menu_setting.png");
                            break;
                    }

                    // Every branch above assigns a path, so this check skips the store only if
                    // Generate returns null or empty.
                    if (!string.IsNullOrEmpty(iconPath))
                    {
                        iconImageMap[(int)funcType] = iconPath;
                    }
                }
            }
            await ValueTask.CompletedTask;
        }

        /// <summary>
        /// Return priority is the route's BackPage, then lastBackPage saved at disposal, then the
        /// table index page.
        /// </summary>
        private Task GoBack()
        {
            if (!BackPage.IsNullOrWhiteSpace())
            {
                NavigateToPage(BackPage);
            }
            else if (!lastBackPage.IsNullOrWhiteSpace())
            {
                NavigateToPage(lastBackPage);
            }
            else
            {
                NavigateToPage("table-index");
            }
            return Task.CompletedTask;
        }

        private Task GoToHelper()
        {
            try
            {
                // Builds the help address with the merchant code as a path segment and the shop
                // code as a query value. A failure to open the browser is logged and not shown to
                // the user.
                UIHelper.OpenBrowserUrl("https://help.example/" + ShopConfig.Instance.MerchantCode + "?f=pos&sc=" + ShopConfig.Instance.ShopCode);
            }
            catch (Exception ex)
            {
                LogUtil.Error("打开帮助中心错误", ex);
            }
            return Task.CompletedTask;
        }

        private async Task OnFuncItemExecute(NavPageFuncType funcType)
        {
            // Read once before the guards. The QuickOrder and TableOrder cases check OrderingMode
            // against this snapshot with the same rules RefreshConfig uses to hide those tiles.
            var onlineConfig = DataCache.Instance.OnlineConfig;
            // If the base waiter-mode check fails, nothing runs and the busy flag is left
            // unchanged.
            if(!await base.WaiterModeCheck())
            {
                return;
            }
            if (isExecuteIteming)
            {
                return;
            }

            // Set before Invoke, so a repeated click that arrives while the dialog or navigation
            // is still pending returns at the check above.
            isExecuteIteming = true;

            await Invoke(async () =>
            {
                switch (funcType)
                {
                    case NavPageFuncType.StoreWine:
                        // Opens the wine storage dialog full screen with no parameters; its result
                        // is ignored.
                        var storeWineDlg = new DialogCompOption()
                        {
                            Title = "",
                            FullScreen = true,
                            Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
                            ModalClass = "m-bs-fullscreen-modal",
                            ComponentParamters = new Dictionary<string, object?>()
                            {
                            }
                        };
                        await AlertDialog.ShowDialog<WineIndexDialog, BootstrapBlazor.Components.DialogResult>(storeWineDlg);
                        break;
                    case NavPageFuncType.Setting:
                        NavigateToPage("shop-setting-index");
                        break;
                    case NavPageFuncType.Report:
                        NavigateToPage("report-index");
                        break;
                    case NavPageFuncType.Book:
                        NavigateToPage("booking-index");
                        break;
                    case NavPageFuncType.Deposit:
                        // Opens the deposit dialog with an empty DepositInitVModel, customer-info
                        // checking on and OnlyPayDeposit off; the deposit order it returns is not
                        // used here.
                        var depositDlg = new DialogCompOption()
                        {
                            Title = "",
                            FullScreen = true,
                            Size = BootstrapBlazor.Components.Size.ExtraExtraLarge,
                            ModalClass = "m-bs-fullscreen-modal",
                            ComponentParamters = new Dictionary<string, object?>()
                            {
                                [nameof(DALLALIN.RMS.POS.Pages.Deposit.DepositIndexDialog.InitData)] = new DepositInitVModel(),
                                [nameof(DALLALIN.RMS.POS.Pages.Deposit.DepositIndexDialog.CheckCustomerInfo)] = true,
                                [nameof(DALLALIN.RMS.POS.Pages.Deposit.DepositIndexDialog.OnlyPayDeposit)] = false,
                            }
                        };
                        await AlertDialog.ShowDialog<DALLALIN.RMS.POS.Pages.Deposit.DepositIndexDialog,DepositOrderResponseModel>(depositDlg);
                        break;
                    case NavPageFuncType.WriteOff:
                        NavigateToPage("credit-customer-list");
                        break;
                    case NavPageFuncType.SaleOut:
                        await UIHelper.OpenSaleoutSetting(AlertDialog);
                        break;
                    case NavPageFuncType.MerchantCenter:
                        await GoToHelper();
                        break;
                    case NavPageFuncType.QuickOrder:
                        if (onlineConfig.OrderingMode != 2 && onlineConfig.OrderingMode != 3)
                        {
                            await AlertDialog.ShowErrorMessage("没有开启快餐点餐");
                            // This return exits only the lambda, after showing the error, so no
                            // navigation happens.
                            return;
                        }
                        NavigateToPage("snack-orderdish-index");
                        break;
                    case NavPageFuncType.OperationLog:
                        NavigateToPage("operation-index");
                        break;
                    case NavPageFuncType.Settlement:
                        NavigateToPage("/daysettlement-index");
                        break;
                    case NavPageFuncType.Member:
                        NavigateToPage("/member-index");
                        break;
                    case NavPageFuncType.TableOrder:
                        if (onlineConfig.OrderingMode != 1 && onlineConfig.OrderingMode != 3)
                        {
                            await AlertDialog.ShowErrorMessage("没有开启正餐点餐");
                            return;
                        }
                        NavigateToPage("/table-index");
                        break;
                    case NavPageFuncType.Handover:
                        NavigateToPage("handover-index");
                        break;
                    case NavPageFuncType.Order:
                        NavigateToPage("order-index");
                        break;
                    case NavPageFuncType.Print:
                        NavigateToPage("print-index");
                        break;
                    case NavPageFuncType.CallNumberPickUp:
                        NavigateToPage("take-number-index");
                        break;
                    case NavPageFuncType.ExpiryDate:
                        NavigateToPage("expiry-index");
                        break;
                }
            }, null, () =>
            {
                // Clears the busy flag so the menu accepts the next tile click.
                isExecuteIteming = false;
                return Task.CompletedTask;
            });
        }

        private async Task OnClickStaffCenter()
        {
            // The staff center opens as an extra-large right-side panel with a backdrop and no
            // header close button; its result is not used.
            var dlg = new DialogCompOption()
            {
                Title = "",
                Size = Size.ExtraLarge,
                ModalClass = "m-bs-custom-modal m-bs-custom-modal--right",
                ShowHeaderCloseButton = false,
                IsBackdrop = true,
                ComponentParamters = new Dictionary<string, object?>
                {
                }
            };
            await AlertDialog.ShowDialog<StaffCenterDialog, BootstrapBlazor.Components.DialogResult>(dlg);
        }
    }
}
