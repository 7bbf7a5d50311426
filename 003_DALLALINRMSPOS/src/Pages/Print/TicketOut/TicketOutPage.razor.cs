/*
 * Lists print (ticket-out) schemes under four tabs: all, floor, kitchen and label. InitData loads
 * every scheme through InitViewModelUtils, fills each tab's Detials list, then sets showTicketOuts
 * from the selected tab, filtered by the search text. Clicking a tab swaps in that tab's list, and
 * SelectClick reapplies the name filter. The add and edit dialogs call InitData after they close,
 * whatever result they return; the detail dialog does not reload.
 */
using BootstrapBlazor.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Cores;

namespace DALLALIN.RMS.POS.Pages.Print.TicketOut;

public partial class TicketOutPage
{
    /// <summary>
    /// 展示的出票方案列表
    /// </summary>
    private List<TicketOutViewModel> showTicketOuts = new List<TicketOutViewModel>();

    /// <summary>
    /// Tab entries, read by position: InitData assigns Detials to indexes 0 to 3 in the order all,
    /// floor, kitchen, label, so their order must not change.
    /// </summary>
    private List<ViewModel> viewModels = new();

    private List<SelectedItem> addTicketOut = new();

    /// <summary>
    /// Search text, matched as a substring of TicketOutName; blank or whitespace means no filter.
    /// </summary>
    private string selectStr = "";

    private List<TicketOutViewModel> ticketOuts = new ();
    
    protected override async Task OnInitializedAsync()
    {
         //  init diglog data
        addTicketOut = new List<SelectedItem>
        {
            new SelectedItem(){Text = "新增楼面打印方案",Value = "1"},
            new SelectedItem(){Text = "新增后厨打印方案",Value = "2"},
            new SelectedItem(){Text = "新增标签打印方案",Value = "3"},
        };
        
        await InitData();
        
        await base.OnInitializedAsync();
    }
    
    
    private async Task InitData()
    {
        await Invoke(async()=>
        {
            ticketOuts= InitViewModelUtils.GetAllTicketOutViewModel();

            // The tabs are built only on the first load, so the selected tab survives a refresh;
            // later calls only replace each tab's Detials.
            if (viewModels.Count == 0)
            {
                viewModels.Add(new ViewModel
                {
                    IsSelect = true,
                    TicketOutTypeName = "全部",
                });
                viewModels.Add(new ViewModel
                {
                    IsSelect = false,
                    TicketOutTypeName = "楼面打印",
                });
                viewModels.Add(new ViewModel
                {
                    IsSelect = false,
                    TicketOutTypeName = "后厨打印",
                });
                viewModels.Add(new ViewModel
                {
                    IsSelect = false,
                    TicketOutTypeName = "标签打印",
                });
            }

            // The "all" tab holds the same list instance as ticketOuts.
            viewModels[0].Detials = ticketOuts;

            viewModels[1].Detials = ticketOuts.Where(x => x.TicketOutType == RomTicketOutType.楼面打印).ToList();

            viewModels[2].Detials = ticketOuts.Where(x => x.TicketOutType == RomTicketOutType.后厨打印).ToList();

            viewModels[3].Detials = ticketOuts.Where(x => x.TicketOutType == RomTicketOutType.标签打印).ToList();

            // First throws if no tab is selected; the tab is built selected on first load and
            // OnTicketOutTypeClick always leaves one selected.
            var selectData = viewModels.First(x => x.IsSelect).Detials;

            if (!string.IsNullOrWhiteSpace(selectStr))
            {
                showTicketOuts = selectData.Where(x => x.TicketOutName.Contains(selectStr)).ToList();
            }
            else
            {
                // Without search text, showTicketOuts is the tab's own list object, not a copy.
                showTicketOuts = selectData;
            }

            await Task.CompletedTask;
        });
    }
    
    private async Task OnTicketOutTypeClick(ViewModel viewModel)
    {
        // Clicking the tab that is already selected keeps the flags as they are and only resets
        // the shown list.
        if (!viewModel.IsSelect)
        {
            foreach (var item in viewModels)
            {
                item.IsSelect = false;
            }

            viewModel.IsSelect = true;
        }

        // The search text is not applied here, so the shown list stays unfiltered until
        // SelectClick or InitData runs.
        showTicketOuts = viewModel.Detials;

        await Task.CompletedTask;
    }

    private async Task Refresh()
    {
        await InitData();
        
        await Task.CompletedTask;
    }

    #region 操作页面点击事件   

    /// <summary>
    /// 编辑出票方案
    /// </summary>
    private async Task OnEditTicketClick(TicketOutViewModel ticketOutView)
    {
        var option = new DialogCompOption
        {
            Title = "",
            FullScreen = true,
            Size = Size.ExtraExtraLarge,
            ModalClass = "m-bs-fullscreen-modal",
            ComponentParamters = new Dictionary<string, object>()
            {
                {"ViewModel", ticketOutView},
            }
        };
        var isOk = await AlertDialog.ShowDialog<EditTicketOutDialog, DialogResult>(option);

        // Reloads whatever the dialog returned, so changes saved in the dialog show on the page.
        await InitData();
    }

    /// <summary>
    /// 打印详情
    /// </summary>
    private async Task OnTicketDetailClick(TicketOutViewModel ticketOutView)
    {
        var option = new DialogCompOption
        {
            Size = Size.Large,
            ComponentParamters = new Dictionary<string, object>()

            {
                {"TicketOutId", ticketOutView.TicketOutId},
            }
        };

        var isOk = await AlertDialog.ShowDialog<TicketOutDetialDialog, DialogResult>(option);
    }

    /// <summary>
    /// 新增出票方案弹窗
    /// </summary>
    private async Task OnFuncItemSelected(SelectedItem func)
    {
        // Menu values map "2" to kitchen and "3" to label; "1" and any other value fall back to
        // floor printing.
        var type = RomTicketOutType.楼面打印; //1 楼面 2 后厨 3 标签

        if (func.Value == "2")
        {
            type = RomTicketOutType.后厨打印;
        }
        else if (func.Value == "3")
        {
            type = RomTicketOutType.标签打印;
        }

        // Adding reuses the edit dialog, passing a new view model that carries only the chosen
        // type.
        var option = new DialogCompOption
        {
            Title = "",
            ComponentParamters = new Dictionary<string, object>()
            {
                {
                    "ViewModel", new TicketOutViewModel
                    {
                        TicketOutType = type,
                    }
                },
            }
        };

        var isOk = await AlertDialog.ShowDialog<EditTicketOutDialog, DialogResult>(option);

        await InitData();
    }

    /// <summary>
    /// 搜索显示数据
    /// </summary>
    private async Task SelectClick()
    {
        // Same filter as the end of InitData, but on the data already loaded, with no reload.
        var selectData = viewModels.First(x => x.IsSelect).Detials;

        if (!string.IsNullOrWhiteSpace(selectStr))
        {
            showTicketOuts = selectData.Where(x => x.TicketOutName.Contains(selectStr)).ToList();
        }
        else
        {
            showTicketOuts = selectData;
        }

        await Task.CompletedTask;
    }

    #endregion

    private int layoutTab = 0; //0---卡片模式 1--列表模式
    
    /// <summary>
    /// 界面展示用VM
    /// </summary>
    private class ViewModel
    {
        public string  TicketOutTypeName { get; set; }

        /// <summary>
        /// Gives 0 when Detials is still null.
        /// </summary>
        public int TicketOutCount => Detials?.Count ?? 0;
        
        public List<TicketOutViewModel> Detials { get; set; }

        public bool IsSelect { get; set; }
    }
}
