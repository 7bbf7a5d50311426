/*
 * Backs a printer management page that sorts the printer list into four connection-type tabs (all,
 * network, driver, USB), tracks which tab is selected, and exposes that tab's list as the visible
 * grid. InitData loads the printers and publishes them with their status reset. It then starts a
 * background task that runs a printer test, waits, reloads the list and asks the page to
 * re-render. Each dialog handler calls InitData again once its dialog closes. The tab lists and
 * the visible list are written under one lock because the background task also writes them.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Print.Printer
{
    public partial class PrinterManagePage : BasePage
    {
        /// <summary>
        /// The list the grid renders; it is assigned the selected tab's own Detials list rather
        /// than a copy, so the two stay the same object until the next reload.
        /// </summary>
        List<PrinterViewModel> showPrinterViews = new List<PrinterViewModel>();
        /// <summary>
        /// Tabs are looked up by position: index 0 is all printers, then network, driver and USB,
        /// matching the assignments in InitData.
        /// </summary>
        List<ViewModel> viewModels = new List<ViewModel>();
        /// <summary>
        /// Static, so every instance of this page shares one lock.
        /// </summary>
        static object printerViewsLock = new object();

        protected override async Task OnInitializedAsync()
        {
            await InvokeInLoading(async () => await InitData());
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <returns></returns>
        async Task RefreshClick()
        {
            await InvokeInLoading(async () => { await Task.Delay(1000); await InitData(); });
        }

        async Task InitData()
        {
            await Invoke(async () =>
            {
                // Tabs are built only on the first load, so later refreshes keep the user's tab
                // selection.
                if (viewModels.Count == 0)
                {
                    viewModels.Add(new ViewModel() { IsSelect = true, PrinterConnectTypeName = "全部", Detials = new List<PrinterViewModel>() });
                    viewModels.Add(new ViewModel() { IsSelect = false, PrinterConnectTypeName = "网口打印机", Detials = new List<PrinterViewModel>() });
                    viewModels.Add(new ViewModel() { IsSelect = false, PrinterConnectTypeName = "驱动打印机", Detials = new List<PrinterViewModel>() });
                    viewModels.Add(new ViewModel() { IsSelect = false, PrinterConnectTypeName = "USB打印机", Detials = new List<PrinterViewModel>() });
                }
                // 获取原始数据
                var printerList = await PrintService.GetAllPrinterList();
                // 更新UI数据
                #region 更新UI数据
                lock (printerViewsLock)
                {
                    // Only the first tab gets the unfiltered list, so a printer whose ConnectType
                    // is none of the three values is counted only under the first tab.
                    viewModels[0].Detials = printerList;
                    viewModels[1].Detials = printerList.Where(x => x.ConnectType == BusinessLogicCommon.Enums.Print.PrinterConnectType.Net).ToList();
                    viewModels[2].Detials = printerList.Where(x => x.ConnectType == BusinessLogicCommon.Enums.Print.PrinterConnectType.Drive).ToList();
                    viewModels[3].Detials = printerList.Where(x => x.ConnectType == BusinessLogicCommon.Enums.Print.PrinterConnectType.USB).ToList();

                    // First throws if no tab is selected; PrinterTypeClick and the initial setup
                    // keep exactly one selected.
                    var showTypeView = viewModels.First(x => x.IsSelect).Detials;

                    // 如果刷新的时候有状态为空的打印机那么直接更新UI
                    if (printerList.Exists(x => x.PrinterStatus == BusinessLogicCommon.Enums.Print.PrinterStatus.None))
                    {
                        // Returning here ends the delegate before the background test is started,
                        // so a refresh while any printer still has status None only redisplays the
                        // lists and runs no new test.
                        showPrinterViews = showTypeView;
                        return;
                    }

                    // 重置打印机状态为未知，是避免在运行手动测试代码时刷新页面无限变为检测中
                    foreach (var item in printerList)
                        item.PrinterStatus = BusinessLogicCommon.Enums.Print.PrinterStatus.None;
                    // 更新UI使显示未知的取值，再显示检测中的情况。
                    showPrinterViews = showTypeView;
                }
                #endregion

                // Not awaited, so InitData and the loading wrapper finish as soon as the reset
                // statuses are shown; the test results appear later.
                Task.Run(async () =>
                {
                    // 执行打印机测试
                    await PrinterTestService.Instance.ManualRunPrinterTest();
                    // 延迟等待UI刷新
                    await Task.Delay(5 * 1000);
                    // 重新获取新的打印机状态信息
                    printerList = await PrintService.GetAllPrinterList();
                    // Takes the same lock as the first update because this runs on a thread-pool
                    // thread while a tab click may be reading or switching the lists.
                    lock (printerViewsLock)
                    {
                        viewModels[0].Detials = printerList;
                        viewModels[1].Detials = printerList.Where(x => x.ConnectType == BusinessLogicCommon.Enums.Print.PrinterConnectType.Net).ToList();
                        viewModels[2].Detials = printerList.Where(x => x.ConnectType == BusinessLogicCommon.Enums.Print.PrinterConnectType.Drive).ToList();
                        viewModels[3].Detials = printerList.Where(x => x.ConnectType == BusinessLogicCommon.Enums.Print.PrinterConnectType.USB).ToList();

                        // Reads whichever tab is selected when the test finishes, so a tab switch
                        // made during the five-second wait is kept.
                        var showTypeView = viewModels.First(x => x.IsSelect).Detials;
                        showPrinterViews = showTypeView;
                    }
                    // The render request is passed through InvokeAsync because this code runs
                    // outside the component's rendering context.
                    await InvokeAsync(() => StateHasChanged());
                });
            });
        }

        async Task PrintDishCodeLabel()
        {
            DialogCompOption dialogCompOption = new DialogCompOption()
            {
                Title = "打印菜品码标签",
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object>(),
            };
            // The dialog result is ignored; the list is reloaded however the dialog was closed.
            var result = await AlertDialog.ShowDialog<PrintDishCodeLabelDialog, DialogResult>(dialogCompOption);
            await InitData();
        }

        async Task PrintSealLabel()
        {
            DialogCompOption dialogCompOption = new DialogCompOption()
            {
                Title = "打印封签单",
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                ComponentParamters = new Dictionary<string, object>(),
            };
            var result = await AlertDialog.ShowDialog<PrintSealLabelDialog, DialogResult>(dialogCompOption);
            await InitData();
        }

        async Task AddPrinter()
        {
            DialogCompOption dialogCompOption = new DialogCompOption()
            {
                Title = "添加打印机",
                Size = BootstrapBlazor.Components.Size.Large,
                ComponentParamters = new Dictionary<string, object>(),
            };
            // Reloads after the dialog so a newly added printer shows up in the grid and in the
            // tab counts.
            var result = await AlertDialog.ShowDialog<AddPrintDialog, DialogResult>(dialogCompOption);
            await InitData();
        }

        async Task ViewPrinter(PrinterViewModel printerVModel)
        {
            DialogCompOption dialogCompOption = new DialogCompOption()
            {
                Title = "打印机详情",
                Size = BootstrapBlazor.Components.Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    { "PrinterVModel", printerVModel },
                },
            };
            // The selected printer's view model is handed to the dialog under the parameter name
            // PrinterVModel.
            var result = await AlertDialog.ShowDialog<PrinterDetailDialog, DialogResult>(dialogCompOption);
            await InitData();
        }

        async Task PrinterTypeClick(ViewModel printerTypeView)
        {
            // Clicking the tab that is already selected does nothing; otherwise all flags are
            // cleared before one is set, keeping exactly one tab selected.
            if (!printerTypeView.IsSelect)
            {
                foreach (var item in viewModels)
                    item.IsSelect = false;
                printerTypeView.IsSelect = true;
                // Switches the grid from the cached tab lists without fetching printers again.
                showPrinterViews = printerTypeView.Detials;
            }
            await Task.CompletedTask;
        }

        async Task ManuallyAddPrinter()
        {
            DialogCompOption dialogCompOption = new DialogCompOption()
            {
                Title = "选择打印机连接方式",
                Size = BootstrapBlazor.Components.Size.Large,
                ComponentParamters = new Dictionary<string, object>(),
            };
            var result = await AlertDialog.ShowDialog<ChoicePrinterConnectTypeDialog, DialogResult>(dialogCompOption);
            // Reloads only when the dialog result is not Yes; a Yes result leaves the current
            // lists as they are.
            if (result != DialogResult.Yes)
                await InitData();
        }

        async Task PrintTest(PrinterViewModel printerVModel)
        {
            // Looks up the cached printer info by id; if no entry matches, FirstOrDefault yields
            // null and that null is passed to PrintTestData as is.
            var printerInfo = DataCache.Instance.PrinterInfos.FirstOrDefault(x => x.PrinterId == printerVModel.PrinterId);
            var tipMsg = await PrintTaskService.Instance.PrintTestData(printerInfo);
            await AlertDialog.ShowInfoMessage(tipMsg);
        }

        class ViewModel
        {
            public string PrinterConnectTypeName { get; set; }

            /// <summary>
            /// Yields 0 when Detials is null; the page shows this number in brackets after the tab
            /// name, for example 3 network printers are shown as (3).
            /// </summary>
            public int PrinterCount => Detials?.Count ?? 0;

            public List<PrinterViewModel> Detials { get; set; }

            public bool IsSelect { get; set; }
        }
    }
}
