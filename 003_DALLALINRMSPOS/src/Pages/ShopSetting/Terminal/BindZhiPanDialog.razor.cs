/*
 * Lets the user pick a dish and write its serial code onto the ZhiPan tags that the embedded
 * ZhiPanComp currently reports. After the first render it loads the enabled dishes in SortIndex
 * order and builds a serial-to-name map. Tag-read and tag-removed events keep _tags in step with
 * the device, and each tag's name is looked up in that map. A dish click passes business checks
 * and the component's code validation before it becomes _selectedDish. Save needs a connection, at
 * least one tag and a selected dish, and updates only the tags whose write succeeded.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Dish;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.ZhiPan;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Terminal
{
    /// <summary>
    /// 绑定智盘菜品
    /// </summary>
    public partial class BindZhiPanDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
    {
        // ── 顶部搜索 ──────────────────────────────────────────────────────────
        private List<DishPriceModel> _allDishes = new();
        private List<BiDishTypeInfo> _dishTypes = new();
        private string _searchKeyword = string.Empty;

        // ── 已选菜品的标签内容 ──────────────────────────────────────────────
        private string _selectedDishDisplay = string.Empty;

        // ── 智盘标签列表 ──────────────────────────────────────────────────────
        private List<BindZhiPanTagItem> _tags = new();

        // ── 智盘通信组件（嵌入页面） ────────────────────────────────────────
        private ZhiPanComp? _zhiPanComp;

        // ── 菜品列表组件（用于刷新菜品） ──────────────────────────────────────
        private DishDataListComp? _dishListComp;

        // ── 当前选中菜品 ──────────────────────────────────────────────────────
        private DishPriceModel? _selectedDish;

        // ── 连接状态 ──────────────────────────────────────────────────────────
        private bool _isZhiPanConnected = false;

        /// <summary>
        /// Keys are trimmed DishSerial values and values are dish names, rebuilt by LoadDishData.
        /// If two dishes share a serial, the later one in sort order wins.
        /// </summary>
        private readonly Dictionary<string, string> _codeToNameMap = new();
        #region 生命周期

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            // Loading waits for the first render because component references such as
            // _dishListComp are only assigned after rendering.
            if (firstRender)
            {
                await LoadDishData();
                StateHasChanged();
            }
        }

        #endregion
        #region 加载菜品数据

        private async Task LoadDishData()
        {
            await InvokeInLoading(async () =>
            {
                _dishTypes = DataCache.Instance.DishTypes;
                // Only dishes with IsEnable == 1 are kept, then ordered by SortIndex, so the list
                // component shows them in that order.
                _allDishes = ObjectCopyUtil.DeepCloneByEmit(
                    BusinessLogicBiz.FindDishPriceViewList().FindAll(o => o.Dish.IsEnable == 1)
                );
                _allDishes = _allDishes.OrderBy(t => t.Dish.SortIndex).ToList();
                // Clearing first stops codes of dishes that were removed or disabled from still
                // resolving to a name.
                _codeToNameMap.Clear();
                foreach (var d in _allDishes)
                {
                    var code = d.Dish?.DishSerial;
                    if (!string.IsNullOrWhiteSpace(code))
                    {
                        _codeToNameMap[code.Trim()] = d.Dish.DishName;
                    }
                }

                if (_dishListComp != null)
                {
                    await _dishListComp.Refresh();
                }
            }, "加载中，请稍候...", null, null, 200);
        }

        /// <summary>
        /// 菜品列表组件的数据获取回调
        /// </summary>
        private Tuple<List<BiDishTypeInfo>, List<DishPriceModel>> GetDishDatas()
        {
            // Null lists are replaced with empty ones, so the list component always receives two
            // non-null lists.
            return Tuple.Create(_dishTypes ?? new(), _allDishes ?? new());
        }

        #endregion
        #region 交互处理方法

        /// <summary>
        /// 菜品列表组件点击回调
        /// </summary>
        private async Task OnDishClick(DishClickEventData ev)
        {
            var selected = ev?.Dish;
            if (selected?.Dish is null) return;

            // Business rules run before the device check, so a blocked dish shows its business
            // reason first.
            var bizError = CheckDishSelectable(selected);
            if (bizError != null)
            {
                await AlertDialog.ShowErrorMessage(bizError);
                return;
            }

            var code = selected.Dish.DishSerial ?? string.Empty;
            // Even a dish that passes the business rules is rejected if ZhiPanComp cannot accept
            // its code as block data.
            var (isCodeValid, codeError) = _zhiPanComp.ValidateBlockData(code);
            if (!isCodeValid)
            {
                await AlertDialog.ShowErrorMessage($"菜品编码不可用：{codeError}");
                return;
            }

            // Selection changes only after both checks pass, so a rejected click keeps the
            // previous selection.
            _selectedDish = selected;
            _selectedDishDisplay = $"{selected.Dish.DishName}（{code}）";
            await InvokeAsync(StateHasChanged);
        }

        #endregion
        #region 硬约束
        /// <summary>
        /// Returns the first rule that fails as a message, or null when the dish can be bound. The
        /// checks run in order, so a weighed multi-spec dish reports only the weighing rule.
        /// </summary>
        private static string? CheckDishSelectable(DishPriceModel dish)
        {
            if (dish.Dish.DishSerial.IsNullOrWhiteSpace())
                return "菜品编码不能为空";
            if (dish.Dish.DishProperty == DishPropertyType.宴席套餐)
                return "宴席套餐不可绑定";
            if (dish.Dish.DishProperty == DishPropertyType.临时套餐)
                return "临时套餐不可绑定";
            if (dish.Dish.DishProperty == DishPropertyType.套餐)
            {
                var pv = DataCache.Instance.PackageView.Find(t => t.Dish.Dish.DishId == dish.Dish.DishId);
                if (pv == null)
                    return "套餐不存在";
                // A package passes only if no group has optional dishes and no required dish has
                // replacements. For example, one required dish with a single substitute blocks the
                // whole package.
                if (!pv.PackageGroupList.All(g =>
                    g.PackageGroupNotMustDishList.IsNullOrEmpty() &&
                    g.PackageGroupMustDishList.All(p => p.ReplacePackageDishList.IsNullOrEmpty())))
                    return "含可选/可替换子菜的分组套餐不可绑定";
            }
            if (dish.Dish.IsConfirmWeight == 1)
                return "称重菜不可绑定";
            if (dish.Specs.Count > 1)
                return "多规格菜不可绑定";
            if (dish.Dish.IsTemporary == 1)
                return "临时菜不可绑定";
            if (dish.Dish.IsCurrentPrice == 1)
                return "时价菜不可绑定";
            if (dish.Dish.IsModifyNum == 1)
                return "即时修改数量菜不可绑定";
            return null;
        }
        #endregion
        #region 智盘事件回调

        /// <summary>
        /// 智盘连接状态变化
        /// </summary>
        private string connectErrMsg = "智盘未连接，请检查设备连接";
        /// <summary>
        /// A failure with an empty message keeps the last error text. A later success leaves that
        /// text unchanged for the next disconnect.
        /// </summary>
        private async Task OnConnectionChanged(ZhiPanConnectionEventArgs e)
        {
            _isZhiPanConnected = e.Success;
            if (!e.Success && !e.Message.IsNullOrWhiteSpace())
            {
                connectErrMsg = e.Message;
            }
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// 标签读取事件
        /// </summary>
        private async Task OnTagRead(ZhiPanTagReadEventArgs e)
        {
            // Tags are deduplicated by Uid, so a repeated read of the same tag does not refresh
            // its BlockData or name.
            if (_tags.Any(t => t.Uid == e.Uid))
                return;

            _tags.Add(new BindZhiPanTagItem
            {
                Uid = e.Uid,
                BlockData = NormalizeBlockData(e.BlockData),
                DishName = ResolveDishName(e.BlockData),
            });
            await InvokeAsync(StateHasChanged);
        }

        private async Task OnTagRemoved(ZhiPanTagReadEventArgs e)
        {
            _tags.RemoveAll(t => t.Uid == e.Uid);
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Blank codes, all-zero codes and codes missing from _codeToNameMap all resolve to the
        /// same unbound label.
        /// </summary>
        private string ResolveDishName(string code)
        {
            var normalized = NormalizeBlockData(code);
            if (string.IsNullOrEmpty(normalized))
            {
                return "未绑定";
            }

            if (!_codeToNameMap.TryGetValue(normalized, out var name))
            {
                return "未绑定";
            }

            return name;
        }
        private static string NormalizeBlockData(string blockData)
        {
            if (string.IsNullOrWhiteSpace(blockData)) return string.Empty;
            var normalized = blockData.Trim();
            // For example, " 1001 " becomes "1001", while "0000" becomes empty and is therefore
            // treated as unbound.
            return normalized.All(c => c == '0') ? string.Empty : normalized;
        }

        #endregion
        #region 保存逻辑

        /// <summary>
        /// This property is the single gate for saving: connected, at least one tag, and a dish
        /// selected.
        /// </summary>
        private bool CanSave => _isZhiPanConnected && _tags.Count > 0 && _selectedDish != null;

        private async Task OnSave()
        {
            // The gate is checked again because the state can change between rendering and the
            // click.
            if (!CanSave) return;

            await InvokeInLoading(async () =>
            {
                var code = _selectedDish!.Dish.DishSerial;
                // The unnormalized DishSerial is written, while the success path below uses the
                // same value for both BlockData and the name lookup.
                var results = await _zhiPanComp.WriteBlockToAllTags(code);

                // 成功写入后才更新 _tags
                foreach (var tag in _tags)
                {
                    // Results are matched to tags by Uid, so a tag missing from the results keeps
                    // its old data.
                    var wr = results.FirstOrDefault(x => x.Uid == tag.Uid);
                    if (wr != null && wr.Success)
                    {
                        tag.BlockData = code;
                        tag.DishName = ResolveDishName(code);
                    }
                }

                // Counts come from the write results, not from _tags, so the summary reflects what
                // the component reported.
                var successCount = results.Count(r => r.Success);
                var failCount = results.Count - successCount;

                var msg = failCount == 0
                    ? $"保存成功，已写入 {successCount} 个标签"
                    : $"保存完成：成功 {successCount} 个，失败 {failCount} 个";

                await AlertDialog.ShowInfoMessage(msg);
                await InvokeAsync(StateHasChanged);
            }, "正在写入标签...", null, null, 0);
        }
        #endregion
        #region 页头操作

        private async Task GoHome()
        {
            // Closes the dialog without saving anything.
            await Close();
        }

        #endregion
    }
}
