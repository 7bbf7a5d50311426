/*
 * Renders and drives a form that creates or edits one booking order for a chosen date and business
 * timespan, inside a parent component that owns the table picker and the booking list. On
 * initialization it reads the shop's reservation switch. It then either builds a default order or
 * loads an existing one by OrderId, decompressing its stored dish items and pushing its saved
 * tables back to the parent through SelectedTablesChanged. Each time parameters are set, the
 * parent's SelectedTables are folded into the order's table fields. Form controls write straight
 * into the Order model. CreateBooking validates that model, checks table conflicts against
 * BookingOrders and tables in use, saves it, resets the parent through its callbacks, and can then
 * open a deposit dialog.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.Booking;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.ViewModels.Deposit;
using DALLALIN.RMS.Models.ViewModels.Member;
using DALLALIN.RMS.Models.ViewModels.Sys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Deposit;
using DALLALIN.RMS.POS.Pages.Member;
using NewtonsoftJsonConvert = Newtonsoft.Json.JsonConvert;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Booking
{
    /// <summary>
    /// Page component built on BasePage. It calls the base members Invoke,
    /// InvokeInLoadingWithLoadingTimer, AlertDialog and RightVerifyPower around API calls, dialogs
    /// and permission checks. Its markup is produced by hand in BuildRenderTree rather than from a
    /// template.
    /// </summary>
    public class BookingOrderSavePage : BasePage
    {

        /// <summary>
        /// 预定单Id
        /// </summary>
        [Parameter]
        public long OrderId { get; set; }
        /// <summary>
        /// 预定日期
        /// </summary>
        [Parameter]
        public DateTime SelectedDate { get; set; }
        /// <summary>
        /// 营业时段
        /// </summary>
        [Parameter]
        public BiBusinessTimespanInfo SelectedTimespan { get; set; }
        /// <summary>
        /// 预订单集合
        /// </summary>
        [Parameter]
        public PagedList<BookingOrderLisViewModel> BookingOrders { get; set; }
        /// <summary>
        /// 预订桌台集合
        /// </summary>
        [Parameter]
        public List<BookingTableItemViewModel> SelectedTables { get; set; }
        /// <summary>
        /// 预约状态变化
        /// </summary>
        [Parameter]
        public EventCallback OnBookingStatusChange { get; set; }
        /// <summary>
        /// 预订单Id变化 是否打开界面
        /// </summary>
        [Parameter]
        public EventCallback<(long OrderId, bool IsOpenModule)> OnOrderIdChanged { get; set; }
        /// <summary>
        /// 营业时段变化
        /// </summary>
        [Parameter]
        public EventCallback<BiBusinessTimespanInfo> OnTimeSpanChanged { get; set; }
        /// <summary>
        /// 预订桌台列表选择变化
        /// </summary>
        [Parameter]
        public EventCallback<(List<BookingTableItemViewModel> SelectedTables, bool IsAppointTable)> SelectedTablesChanged { get; set; }

        /// <summary>
        /// Working model that every form control reads and writes. OrderInit replaces it wholesale;
        /// all other methods mutate it in place. It starts as an empty instance so that
        /// UpdateBookingTableConfig and BuildRenderTree never dereference null before
        /// initialization finishes.
        /// </summary>
        private BookingOrderDetailViewModel Order { get; set; } = new BookingOrderDetailViewModel();

        /// <summary>
        /// Member card linked to the order. A CardId of 0 means no card is linked, and
        /// BuildRenderTree combines that with IsSearchedMember to pick what appears under the phone
        /// field. ValidatePhoneInput resets it to an empty instance.
        /// </summary>
        private CardDetailVModel MemberCard { get; set; } = new CardDetailVModel();

        /// <summary>
        /// Dish ordering mode of the page. It defaults to PreOrder and is copied from the loaded
        /// order when editing.
        /// </summary>
        private OrderDishType OrderDishType { get; set; } = OrderDishType.PreOrder;

        /// <summary>
        /// 宴会类型
        /// </summary>
        private List<BanquetTypeViewModel> BanquetTypes { get; set; }
        /// <summary>
        /// BootstrapBlazor树形组件数据源
        /// </summary>
        private List<TreeViewItem<BanquetTypeViewModel>> Items { get; set; }
        /// <summary>
        /// 预订后并收取定金
        /// </summary>
        private bool IsPayDeposit { get; set; } = false;
        /// <summary>
        /// 预定后推送短信
        /// </summary>
        private bool IsSendSms { get; set; } = false;
        /// <summary>
        /// 手机号是否已经检索完成过会员信息
        /// </summary>
        private bool IsSearchedMember { get; set; } = false;

        /// <summary>
        /// Snapshot of DataCache.Instance.OnlineConfig taken in OrderInit. It supplies the default
        /// time mode for new orders. Its AutoFillTableRemarksWithReservationName list makes the
        /// customer name required when it contains 1 and the phone required when it contains 2;
        /// both the validation and the label styling use this rule.
        /// </summary>
        private ShopSystemConfigVModel onlineConfig;

        /// <summary>
        /// Stays false until OrderInit reads the shop. While false, BuildRenderTree shows only the
        /// "module not opened" empty state, and a null shop keeps it false.
        /// </summary>
        private bool isOpenModule = false;

        /// <summary>
        /// 快捷餐位数选项
        /// </summary>
        private List<int> quickDinerNumbers = Enumerable.Range(2, 8).ToList();

        /// <summary>
        /// OrderInit must run before BanquetTypeInit. InitializeTreeItems marks tree nodes active
        /// from the order's banquet type ids, so reversing the calls would build the tree from the
        /// empty placeholder order and no saved banquet type would be highlighted.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await OrderInit();
            BanquetTypeInit();


            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Runs after the first initialization and again whenever the parent re-renders with new
        /// parameters. A table selection made in the parent's picker therefore reaches Order's
        /// table fields here, before the next render.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            OnSelectedTablesChanged();
        }

        #region 数据初始化
        /// <summary>
        /// Loads shop and config state, then prepares Order: a fresh default for OrderId 0, or the
        /// stored order for any other id. Everything runs inside the base Invoke wrapper, so
        /// failures are handled by that wrapper rather than here.
        /// </summary>
        private async Task OrderInit()
        {
            await Invoke(async () =>
            {
                // A null shop or a null IsOpenReservation both leave the reservation module
                // treated as closed.
                var shop = await new ShopApi().GetShop(true);
                isOpenModule = shop?.IsOpenReservation ?? false;
                onlineConfig = DataCache.Instance.OnlineConfig;

                // An OrderId of 0 means a new booking. The defaults are a hall booking, one diner,
                // one table, appoint-table mode on, and the configured default time mode.
                if (OrderId == 0)
                {
                    //新增订单
                    Order = new BookingOrderDetailViewModel
                    {
                        Type = BookingOrderType.Hall,
                        BookingTimeType = onlineConfig.DefaultReservationTimeMode,
                        CustomerGender = (int)BookingCustomerGender.Men,
                        DinerCount = 1,
                        BookingTableCount = 1,
                        IsAppointTable = (int)IfEnum.Yes,
                        OrderDishType = OrderDishType.PreOrder
                    };
                }
                else
                {
                    // Edit path. The order detail is fetched under the loading indicator, and its
                    // dish items are restored from the stored config.
                    await InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        Order = await new BookingApi().GetBookingOrderDetailAsync(OrderId);
                        if (!Order.OrderDishDetailConfig.IsNullOrEmpty())
                        {
                            // OrderDishDetailConfig holds dish items as Zstd-compressed JSON. This
                            // is the reverse of the compress-and-serialize step in CreateBooking,
                            // so the two must keep the same encoding.
                            var unCompressJson = CompressUtil.UnCompressByZstdEncoding(Order.OrderDishDetailConfig);
                            Order.DishItems =
                                JsonConvert.DeserializeObject<List<OrderItemData>>(unCompressJson);
                        }

                        OrderDishType = Order.OrderDishType;
                    });
                }

                // A new order has no BookingTableConfig, so nothing is sent back. An edited
                // order's stored tables become SelectedTables, and the parent is told about them
                // together with whether the order appoints tables, so its picker shows the saved
                // selection.
                if (!Order.BookingTableConfig.IsNullOrEmpty())
                {
                    //新增没有回填 编辑要回填
                    var bookingTableConfig =
                        JsonConvert.DeserializeObject<List<BookingTableItemViewModel>>(Order.BookingTableConfig);
                    SelectedTables = bookingTableConfig;
                    await SelectedTablesChanged.InvokeAsync((SelectedTables, Order.IsAppointTable == (int)IfEnum.Yes));
                }

                // Recomputes the table count, table names and table JSON from SelectedTables. This
                // keeps Order consistent whether the tables came from storage or from the parent.
                UpdateBookingTableConfig();
            });
        }

        /// <summary>
        /// Builds the banquet type list from the cached types that are in normal status and
        /// enabled, projected to view models, then builds the selector tree. Any exception is
        /// logged and swallowed, so the banquet selector can end up with no items instead of
        /// breaking the page.
        /// </summary>
        private void BanquetTypeInit()
        {
            //初始预订宴会类型
            try
            {
                // The filter requires both StatusCode Normal and IsEnable Yes. A disabled or
                // abnormal parent type drops out, and its children then have no root to hang under
                // in InitializeTreeItems.
                var banquetTypes = DataCache.Instance.BookingBanquetTypes.Where(x => x.StatusCode == (int)StatusCodeEnum.Normal && x.IsEnable == (int)IfEnum.Yes).Select(x => new BanquetTypeViewModel
                {
                    Id = x.Id,
                    Name = x.Name,
                    ParentId = x.ParentId,
                    Sort = x.Sort
                }).ToList();

                BanquetTypes = banquetTypes;

                InitializeTreeItems();
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// 初始化树形组件数据
        /// </summary>
        private void InitializeTreeItems()
        {
            // Items is reset to a new list on every call, even when there are no banquet types.
            // The SelectTree therefore gets an empty list, not a stale tree.
            Items = new List<TreeViewItem<BanquetTypeViewModel>>();

            if (BanquetTypes == null || !BanquetTypes.Any())
            {
                return;
            }

            // The tree has exactly two levels. Types with ParentId 0 are roots, and types whose
            // ParentId equals a root's Id become its children. Types nested deeper, or whose
            // parent is not a root, are never added.
            var firstLevelTypes = BanquetTypes.Where(x => x.ParentId == 0).ToList();
            foreach (var firstType in firstLevelTypes)
            {
                // A root is active only when it is the order's first-level type and no
                // second-level type is chosen. For example, First=5 and Second=0 activate root 5,
                // while First=5 and Second=12 leave root 5 inactive and activate child 12 instead.
                var firstLevelItem = new TreeViewItem<BanquetTypeViewModel>(firstType)
                {
                    Text = firstType.Name,
                    Value = firstType,
                    IsActive = Order?.FirstBanquetTypeId == (long)firstType.Id && Order?.SecondBanquetTypeId == 0

                };

                // The child list, the folder-open icon and default expansion are set only for
                // roots that actually have children. Leaf roots keep the component defaults.
                var hasChild = BanquetTypes.Any(x => x.ParentId == firstType.Id);
                // 查找并添加二级菜单项
                if (hasChild)
                {
                    var subTypes = BanquetTypes.Where(x => x.ParentId == firstType.Id).ToList();
                    firstLevelItem.Items = new List<TreeViewItem<BanquetTypeViewModel>>();
                    firstLevelItem.HasChildren = true;
                    firstLevelItem.IsExpand = true; // 默认展开
                    firstLevelItem.ExpandIcon = "fa-solid fa-folder-open"; // 使用图标字体类名

                    foreach (var subType in subTypes)
                    {
                        var subLevelItem = new TreeViewItem<BanquetTypeViewModel>(subType)
                        {
                            Text = subType.Name,
                            Value = subType,
                            IsActive = Order?.SecondBanquetTypeId == (long)subType.Id
                        };
                        firstLevelItem.Items.Add(subLevelItem);
                    }
                }

                Items.Add(firstLevelItem);
            }
        }
        #endregion

        #region 界面操作
        /// <summary>
        /// 预订桌台数变化时
        /// </summary>
        private void OnSelectedTablesChanged()
        {
            // Called from OnParametersSetAsync, so each new table list from the parent is
            // reflected in Order before rendering.
            UpdateBookingTableConfig();
        }

        /// <summary>
        /// 修改预订桌台配置
        /// </summary>
        private void UpdateBookingTableConfig()
        {
            // With any tables selected, appoint-table mode is forced on, and the count, names and
            // JSON come from the list. For example, tables A1 and A2 give count 2, names "A1,A2"
            // and a two-item JSON array.
            if (SelectedTables?.Any() == true)
            {
                Order.IsAppointTable = 1;
                Order.BookingTableCount = SelectedTables.Count;
                Order.BookingTableNameItems = String.Join(",", SelectedTables.Select(x => x.TableName));
                Order.BookingTableConfig = NewtonsoftJsonConvert.SerializeObject(SelectedTables);
            }
            else
            {
                // With no tables, the names are cleared and the JSON is written from whatever
                // SelectedTables holds. The count drops to 0 only in appoint-table mode, so a
                // count typed by hand in no-appoint mode survives parent re-renders.
                Order.BookingTableConfig = NewtonsoftJsonConvert.SerializeObject(SelectedTables);
                Order.BookingTableNameItems = "";
                Order.BookingTableCount = Order.IsAppointTable == (int)IfEnum.Yes ? 0 : Order.BookingTableCount;
            }
        }

        /// <summary>
        /// 获取showTimeTitle
        /// </summary>
        /// <returns></returns>
        private string GetTimeTitle()
        {
            // Builds a title from four parts: an edit or create prefix chosen by whether Order has
            // an Id, the date as month.day plus the culture's short weekday, the timespan name (or
            // the all-day text when none is selected), and the lunar month and day from
            // DateTimeUtil.
            var title = Order?.Id > 0 ? "编辑-" : "创建-";

            var dateDesc = $"{SelectedDate.ToString("MM.dd")}/{SelectedDate.ToString("ddd")}/";
            var timespan = SelectedTimespan == null ? "全天" : SelectedTimespan.BusinessTimespanName;
            var short_date_desc =
                $"{DateTimeUtil.GetChinaMonth(SelectedDate) + DateTimeUtil.GetChinaDay(SelectedDate)}";
            title += $"{dateDesc}/{timespan}/{short_date_desc}";

            return title;
        }


        /// <summary>
        /// Wired as the RadioList's OnValueChanged. Switching to Hall wipes both banquet type
        /// levels and the banquet name, so a hall booking is never saved with leftover banquet
        /// fields from an earlier Banquet choice.
        /// </summary>
        private Task BookingOrderTypeChange(BookingOrderType type)
        {
            Order.Type = type;

            //包厅时清除宴会类型
            if (Order.Type == BookingOrderType.Hall)
            {
                Order.FirstBanquetTypeId = 0;
                Order.FirstBanquetTypeName = "";
                Order.SecondBanquetTypeId = 0;
                Order.SecondBanquetTypeName = "";
                Order.BanquetName = "";
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// 选择预订单宴会类型
        /// </summary>
        private Task SelectBanquetType(BanquetTypeViewModel banquetType)
        {
            // Picking a root sets the first level and clears the second. Picking a child sets the
            // second level and looks up its parent for the first. For example, child 12 with
            // ParentId 5 yields First=5 with root 5's name and Second=12 with the child's name.
            if (banquetType.ParentId == 0)
            {
                //第一级别
                Order.FirstBanquetTypeId = banquetType.Id;
                Order.FirstBanquetTypeName = banquetType.Name;
                Order.SecondBanquetTypeId = 0;
                Order.SecondBanquetTypeName = "";
            }
            else
            {
                //第二级别
                Order.SecondBanquetTypeId = banquetType.Id;
                Order.SecondBanquetTypeName = banquetType.Name;

                // The parent is looked up in BanquetTypes, which holds the same filtered list the
                // tree was built from.
                var first = BanquetTypes.FirstOrDefault(x => x.Id == banquetType.ParentId);
                Order.FirstBanquetTypeId = first.Id;
                Order.FirstBanquetTypeName = first.Name;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// 选择预约桌台模式--指定桌台 不指定桌台
        /// </summary>
        private async Task SelectTableMode(SelectedItem item)
        {
            // The dropdown values are "1" (appoint tables) and "0" (don't appoint). Only the
            // switch to "0" acts here: the shared table list is emptied, the parent is notified so
            // its picker clears, and the count goes back to 1. Switching to "1" waits for the user
            // to pick tables in the parent.
            if (!item.Value.ToBool())
            {
                SelectedTables.Clear();
                await SelectedTablesChanged.InvokeAsync((SelectedTables, Order.IsAppointTable == (int)IfEnum.Yes));
                // Resetting the count to 1 keeps CreateBooking's check that diners are not fewer
                // than tables passable with the minimum of one diner.
                Order.BookingTableCount = 1;
            }
        }

        /// <summary>
        /// 展示桌台名称选择提示
        /// </summary>
        /// <returns></returns>
        private string ShowTableNames()
        {
            // Shows the placeholder hint when nothing is picked, otherwise the count and the
            // names. For example, A1 and A2 give "已选2桌:A1,A2". It relies on BookingTableNameItems
            // having been refreshed by UpdateBookingTableConfig.
            var message = "点击左侧桌位预留,可多选";
            if (SelectedTables.Count > 0)
            {
                message = $"已选{SelectedTables.Count}桌:{Order.BookingTableNameItems}";
            }

            return message;
        }

        /// <summary>
        /// 查询会员
        /// </summary>
        /// <returns></returns>
        private async Task QueryMember()
        {
            // A blank or whitespace-only phone stops the lookup with an error. Any other text is
            // sent as the search keyword unchanged.
            if (Order.CustomerPhone.IsNullOrWhiteSpace())
            {
                await AlertDialog.ShowErrorMessage("请输入正确的电话号");
                return;
            }

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                SearchMemberCardPageParam param = new SearchMemberCardPageParam
                {
                    SearchKeyWord = Order.CustomerPhone
                };
                // Only the first search hit is used. Its card is fetched by CardId and linked to
                // the order, and the member's name fills the customer name only when that field is
                // still empty.
                var members = await new MemberApi().SearchMembers(param);

                if (members?.Count > 0)
                {
                    var memberInfo = members.FirstOrDefault();
                    MemberCard = await new MemberApi().GetMemberCardById(memberInfo.CardId);
                    Order.MemberId = MemberCard.MemberId;
                    Order.MemberCardId = MemberCard.CardId;
                    Order.CustomerName = this.Order.CustomerName.IsNullOrEmpty() ? MemberCard.MemberName : this.Order.CustomerName;
                }

                // Set even when no member matched. With CardId still 0, this makes BuildRenderTree
                // show the non-member label and the one-click join button.
                IsSearchedMember = true;
            });
        }

        /// <summary>
        /// 一键入会
        /// </summary>
        /// <returns></returns>
        private async Task MemberCreate()
        {
            // Opens a card from the typed name and phone, prints the opening slip, reloads the
            // full card and links it to the order. The steps run in that sequence, so an exception
            // at any point shows its message, skips the remaining steps, and leaves the order
            // unlinked.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                try
                {
                    FastOpenCardParamModel param = new FastOpenCardParamModel
                    {
                        MemberName = Order.CustomerName,
                        Mobile = Order.CustomerPhone
                    };

                    MemberOpenCardResponse memberInfo = await new MemberApi().FastOpenCard(param);
                    //开卡后打印会员资料
                    await new PrintService().PrintMemberOpenCard(memberInfo);
                    // 获取会员信息
                    MemberCard = await new MemberApi().GetMemberCardById(memberInfo.CardId);
                    Order.MemberId = MemberCard.MemberId;
                    Order.MemberCardId = MemberCard.CardId;
                    // Like QueryMember, the member's name is used only when no customer name was
                    // typed.
                    Order.CustomerName = this.Order.CustomerName.IsNullOrEmpty() ? MemberCard.MemberName : this.Order.CustomerName;
                    IsSearchedMember = true;
                }
                catch (Exception ex)
                {
                    await AlertDialog.ShowErrorMessage("注册会员失败:" + ex.Message);
                }
            });
        }

        /// <summary>
        /// 查看会员详情
        /// </summary>
        /// <returns></returns>
        private async Task MemberDetail()
        {
            // Opens the member detail dialog for the linked card. The bool result is awaited but
            // not used.
            var option = new DialogCompOption()
            {
                Title = "会员信息",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    { nameof(MemberCardDetailDialog.CardId), MemberCard.CardId }
                }
            };

            await AlertDialog.ShowDialog<MemberCardDetailDialog, bool>(option);
        }

        /// <summary>
        /// 展示预订时间弹窗
        /// </summary>
        /// <returns></returns>
        private async Task ShowBookingTimePickerDialog()
        {
            // Pre-fills the time picker with the order's current mode, timespan, time, expected
            // arrival and select-time flag. The timespan object is looked up from the cache only
            // when an id is set; an id of 0 passes null.
            var option = new DialogCompOption()
            {
                Title = "选择预订时间",
                IsKeyboard = true,
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    { nameof(BookingTimePickerDialog.SelectedDate), SelectedDate },
                    {
                        nameof(BookingTimePickerDialog.BookingTimeSelected), new BookingTimeSelectedModel
                        {
                            TimeType = Order.BookingTimeType,
                            BusinessTimespanId = Order.BusinessTimespanId,
                            BusinessTimespan = Order.BusinessTimespanId == 0
                                ? null
                                : DataCache.Instance.BusinessTimespans.FirstOrDefault(x =>
                                    x.BusinessTimespanId == Order.BusinessTimespanId),
                            BookingTime = Order.BookingTime,
                            ExpectedArriveTime = Order.ExpectedArriveTime,
                            IsSelectTime = Order.IsSelectTime
                        }
                    }
                }
            };

            var result = await AlertDialog.ShowDialog<BookingTimePickerDialog, BookingTimeSelectedModel>(option);
            // A null result means the dialog was dismissed, and the order is left untouched.
            if (result != null)
            {
                Order.BookingTimeType = result.TimeType;
                Order.BookingTime = result.BookingTime;
                Order.ExpectedArriveTime = result.ExpectedArriveTime;
                Order.IsSelectTime = result.IsSelectTime;

                // The timespan fields and the parent callback change only when the dialog returns
                // a timespan. If it returns none, the previous BusinessTimespanId and name stay on
                // the order.
                if (result.BusinessTimespan != null)
                {
                    Order.BusinessTimespanId = result.BusinessTimespanId;
                    Order.BusinessTimespanName = result.BusinessTimespanName;

                    await OnTimeSpanChanged.InvokeAsync(result.BusinessTimespan);
                }
            }
        }

        /// <summary>
        /// 获取预订时间展示信息
        /// </summary>
        /// <returns></returns>
        private string GetBookingTimeDesc()
        {
            // Returns the text "待选择" whenever nothing usable is chosen. BuildRenderTree compares
            // against this exact string to decide between the placeholder and a value, so the two
            // must stay in step.
            var showTime = "待选择";

            if (Order.BookingTimeType == BookingTimeType.Time)
            {
                // Time mode shows the time as HH:mm, or the sentinel when BookingTime is still the
                // default value.
                showTime = Order.BookingTime.IsDefaultDateTime() ? "待选择" : Order.BookingTime.ToString("HH:mm");
            }

            //时段
            if (Order.BookingTimeType == BookingTimeType.Timespan)
            {
                // Timespan mode prefers the parent's selected timespan and falls back to a cache
                // lookup by the order's id. That lookup can give null when the id is not found,
                // and the placeholder check then treats it as a real value.
                if (SelectedTimespan == null)
                {
                    showTime = DataCache.Instance.BusinessTimespans
                        .FirstOrDefault(x => x.BusinessTimespanId == Order.BusinessTimespanId)?.DisplayName;
                }
                else
                {
                    showTime = SelectedTimespan?.DisplayName;
                }

                if (Order.IsSelectTime == IfEnum.Yes.ToInt())
                {
                    // With select-time on, the expected arrival is appended straight after the
                    // timespan name. For example, "Lunch" with 3 March 12:30 becomes "Lunch03月03日
                    // 12:30到店".
                    showTime = showTime + Order.ExpectedArriveTime.ToString($"MM月dd日 HH:mm") + "到店";
                }
            }

            return showTime;
        }

        /// <summary>
        /// 点菜
        /// </summary>
        /// <returns></returns>
        private async Task SelectDishes()
        {
            // The dialog receives Order itself, so dish edits land directly on Order.DishItems. A
            // No result clears the dishes and the consumption remark; any other result keeps what
            // the dialog left. IsOrderDish is then derived from the dish count.
            var option = new DialogCompOption()
            {
                Title = $"预点菜-{Order.OrderDishType.GetDescription()}",
                IsKeyboard = true,
                FullScreen = true,
                ModalClass = "m-bs-fullscreen-modal",
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    { nameof(BookingAddDishDialog.Order), Order }
                }
            };
            var result = await AlertDialog.ShowDialog<BookingAddDishDialog, DialogResult>(option);
            if (result == DialogResult.No)
            {
                Order.DishItems.Clear();
                Order.ConsumptionRemark = string.Empty;
            }

            Order.IsOrderDish = Order.DishItems.Count > 0 ? 1 : 0;
        }

        /// <summary>
        /// 打开客户经理选择门框
        /// </summary>
        /// <returns></returns>
        private async Task ShowCustomerManagerDialog()
        {
            // The account manager picker opens only after the permission check passes. A failed
            // check returns silently here.
            if (!await RightVerifyPower(PosOperateType.PreOrderAccountManagerRight))
            {
                return;
            }

            var option = new DialogCompOption()
            {
                Title = "选择客户经理",
                IsKeyboard = true,
                Size = Size.Large,
                ComponentParamters = new Dictionary<string, object>
                {
                    { nameof(CustomerManagerDialog.SelectedManagerId), Order.AccountManagerId }
                }
            };

            var staff = await AlertDialog.ShowDialog<CustomerManagerDialog, BiStaffInfo>(option);

            // A null staff means the dialog was cancelled, and the previous manager is kept.
            if (staff != null)
            {
                Order.AccountManagerId = staff.StaffId;
                Order.AccountManagerName = staff.StaffName;
            }
        }

        /// <summary>
        /// 保存预定单
        /// </summary>
        private async Task CreateBooking()
        {
            // Save flow: permission, field validation in a fixed sequence, optional conflict
            // confirmation, then save. Every failed check shows one message and returns before
            // anything is sent.
            if (!await RightVerifyPower(PosOperateType.BookingAdd))
            {
                return;
            }

            // Time mode needs a non-default BookingTime. Timespan mode needs a non-zero
            // BusinessTimespanId.
            if ((Order.BookingTimeType == BookingTimeType.Time &&
                 Order.BookingTime.IsDefaultDateTime())
                || (Order.BookingTimeType == BookingTimeType.Timespan && Order.BusinessTimespanId == 0))
            {
                await AlertDialog.ShowErrorMessage("请选择预订时间");
                return;
            }

            // For example, 2 diners with 3 tables is rejected, while 3 diners with 3 tables
            // passes.
            if (Order.DinerCount < this.Order.BookingTableCount)
            {
                await AlertDialog.ShowErrorMessage("预订人数不可小于桌台数");
                return;
            }

            // In appoint-table mode at least one table must be present in the order's parsed table
            // config.
            if (Order.IsAppointTable == (int)IfEnum.Yes && Order.BookingTableConfigObject.Count == 0)
            {
                await AlertDialog.ShowErrorMessage("请选择桌台");
                return;
            }

            //预约人姓名必填
            if (onlineConfig.AutoFillTableRemarksWithReservationName.Contains(1) && string.IsNullOrEmpty(Order.CustomerName))
            {
                // A 1 in the config's list makes the customer name mandatory, matching the
                // required-label styling in BuildRenderTree.
                await AlertDialog.ShowErrorMessage("请输入用户正确的预订人名称");
                return;
            }

            // A 2 in the same list makes the phone mandatory.
            if (onlineConfig.AutoFillTableRemarksWithReservationName.Contains(2) && string.IsNullOrEmpty(Order.CustomerPhone))
            {
                await AlertDialog.ShowErrorMessage("请输入用户正确的电话号码");
                return;
            }

            // Any non-empty phone must pass RegexUtil's mobile check, even when the config does
            // not require a phone.
            if (!string.IsNullOrEmpty(Order.CustomerPhone) && !RegexUtil.IsValidChineseMobile(Order.CustomerPhone))
            {
                await AlertDialog.ShowErrorMessage("请输入用户正确的电话号码");
                return;
            }

            //宴会一级 二级菜单都不选提示
            if (Order.Type == BookingOrderType.Banquet && Order.FirstBanquetTypeId == 0 && Order.SecondBanquetTypeId == 0)
            {
                await AlertDialog.ShowErrorMessage("请选择预订宴会类型");
                return;
            }

            // An account manager is required for every booking type.
            if (Order.AccountManagerId == 0)
            {
                await AlertDialog.ShowErrorMessage("请选择客户经理");
                return;
            }

            List<BookingConflictOrderViewModel> conflictOrders = new List<BookingConflictOrderViewModel>();
            // Conflict detection runs only when BookingTableConfig holds text. Orders whose table
            // JSON is empty skip straight to saving.
            if (!string.IsNullOrEmpty(Order.BookingTableConfig))
            {
                //冲突检测
                conflictOrders = GetBookingConflictOrderList(Order);
                if (conflictOrders.Any())
                {
                    var option = new DialogCompOption()
                    {
                        Title = "预订桌台冲突提醒",
                        IsKeyboard = true,
                        Size = Size.Large,
                        ComponentParamters = new Dictionary<string, object>
                        {
                            { nameof(BookingTableConflictDialog.ShowTimeDesc), SelectedDate.ToDateString() + " " + Order.GetShowTime() },
                            { nameof(BookingTableConflictDialog.ConflictOrders), conflictOrders },
                            { nameof(BookingTableConflictDialog.TableName), Order.BookingTableNameItems??"" },
                        }
                    };

                    // Only an explicit No cancels the save. Any other result from the conflict
                    // dialog lets the booking go ahead despite the listed conflicts.
                    var result = await AlertDialog.ShowDialog<BookingTableConflictDialog, DialogResult>(option);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                }
            }

            //预订桌存入配置中
            var saveResult = await InvokeInLoadingWithLoadingTimer<PosBookingOrderInfo>(async () =>
            {
                // Just before saving, dish items are serialized and Zstd-compressed into
                // OrderDishDetailConfig, which is the format OrderInit reads back. The table JSON
                // is rebuilt from BookingTableConfigObject.
                Order.OrderDishDetailConfig =
                    CompressUtil.CompressByZstdEncoding(NewtonsoftJsonConvert.SerializeObject(Order.DishItems));
                Order.BookingTableConfig = NewtonsoftJsonConvert.SerializeObject(Order.BookingTableConfigObject);
                return await new BookingService().BookingOrderSaveAsync(Order);
            });


            // A null result leaves the form and its state as they are, so the user can correct the
            // input and retry.
            if (saveResult != null)
            {
                // SelectedTables is the list object the parent passed in, so Clear empties the
                // parent's list as well. The timespan is dropped locally.
                SelectedTables.Clear();
                SelectedTimespan = null;

                // Tells the parent the edited order is finished (id -1) and that the module should
                // not stay open, then clears its timespan.
                await OnOrderIdChanged.InvokeAsync((-1, false));
                await OnTimeSpanChanged.InvokeAsync(null);

                //门店设置预订收定金+预订并收取定金勾选
                if (IsPayDeposit)
                {
                    //下定金
                    var payoption = new DialogCompOption()
                    {
                        Title = $"",
                        Size = Size.ExtraExtraLarge,
                        FullScreen = true,
                        ModalClass = "m-bs-fullscreen-modal",
                        ComponentParamters = new Dictionary<string, object>
                        {
                            {
                                nameof(DepositIndexDialog.InitData), new DepositInitVModel
                                {
                                    BookingOrderId = saveResult.Id,
                                    BookingOrderNumber = saveResult.SerialNumber,
                                    CustomerName = Order.CustomerName,
                                    CustomerPhone = Order.CustomerPhone,
                                    DepositType = DepositType.Booking
                                }
                            },
                            { nameof(DepositIndexDialog.CheckCustomerInfo), true },
                            { nameof(DepositIndexDialog.OnlyPayDeposit), true }
                        }
                    };

                    // The deposit dialog is opened only when the checkbox was ticked. It is bound
                    // to the saved order's id and serial number and limited to paying a deposit.
                    // Its result is not used further here.
                    var payResult =
                        await AlertDialog.ShowDialog<DepositIndexDialog, DepositOrderResponseModel>(payoption);
                }

                // The parent is notified only after the optional deposit dialog closes, so a
                // refresh it triggers can include the deposit.
                await OnBookingStatusChange.InvokeAsync();
            }
        }

        /// <summary>
        /// For each table in the order's table JSON, lists two kinds of conflict: other pending
        /// bookings in BookingOrders.Items that use the same TableId (excluding this order's own
        /// Id), and the table being occupied now. For example, a table shared with two pending
        /// orders that is also in use yields three entries. Only orders on the current page of
        /// BookingOrders are checked.
        /// </summary>
        private List<BookingConflictOrderViewModel> GetBookingConflictOrderList(BookingOrderDetailViewModel order)
        {
            List<BookingConflictOrderViewModel> conflictOrders = new List<BookingConflictOrderViewModel>();
            var list = JsonConvert.DeserializeObject<List<BookingTableItemViewModel>>(order.BookingTableConfig);

            list.ForEach(table =>
            {
                //预订单冲突检测
                var tempOrders = BookingOrders.Items?.Where(o =>
                    o.BookingTableConfigObject?.Any(s => s.TableId == table.TableId) == true &&
                    o.Status == BookingOrderStatus.Pending && o.Id != order.Id)?.ToList() ??
                                 new List<BookingOrderLisViewModel>();

                tempOrders.ForEach(o =>
                {
                    conflictOrders.Add(new BookingConflictOrderViewModel()
                    {
                        Type = (int)BookingConflictType.Booking,
                        Title = $"[{table.TableName}] 有预订 {o.GetShowTime()}",
                        CustomerNamePhone =
                            $"{(string.IsNullOrEmpty(o.CustomerName) ? "匿名" : o.CustomerName)}{(string.IsNullOrEmpty(o.CustomerPhone) ? "" : "-" + o.CustomerPhone.Substring(o.CustomerPhone.Length - 4))}",
                        DinerCount = o.DinerCount,
                        SerialNumber = o.SerialNumber
                    });
                });

                //桌台正在用餐检测
                var diningTable =
                    TableOrderDataManager.AllTables.FirstOrDefault(x => !x.IsEmpty && x.TableId == table.TableId);
                // A table counts as in use when its entry in TableOrderDataManager.AllTables is
                // not empty. The entry's own name is used in the title.
                if (diningTable != null)
                {
                    conflictOrders.Add(new BookingConflictOrderViewModel()
                    {
                        Type = (int)BookingConflictType.Dining,
                        Title = $"[{diningTable.TableName}] 用餐中"
                    });
                }
            });

            return conflictOrders;
        }

        /// <summary>
        /// Cancel handler. It empties the shared table list, tells the parent the form is closing
        /// (id -1, module off), then sends the emptied list so the parent's picker clears too.
        /// </summary>
        public async Task Close()
        {
            //清空桌台信息
            SelectedTables.Clear();

            //窗口关闭
            await OnOrderIdChanged.InvokeAsync((-1, false));
            await SelectedTablesChanged.InvokeAsync((SelectedTables, Order.IsAppointTable == (int)IfEnum.Yes));

        }

        /// <summary>
        /// 手机号输入验证
        /// </summary>
        private void ValidatePhoneInput(string input)
        {
            // 只允许数字输入
            string digitsOnly = new string(input.Where(char.IsDigit).ToArray());

            // 限制长度为11位
            if (digitsOnly.Length > 11)
            {
                // Non-digit characters are dropped first, then the text is cut to 11 digits. For
                // example, "138-1234-5678 9" becomes "138123456789" and then "13812345678".
                digitsOnly = digitsOnly.Substring(0, 11);
            }

            Order.CustomerPhone = digitsOnly;
            // Any phone change unlinks the member. The card, member id and card id are reset and
            // IsSearchedMember goes false, so the member area disappears until QueryMember or
            // MemberCreate runs again.
            MemberCard = new CardDetailVModel();
            Order.MemberId = 0;
            Order.MemberCardId = 0;
            IsSearchedMember = false;
        }
        #endregion

        #region 界面布局
        /// <summary>
        /// Builds the markup by hand. Each call site has its own fixed sequence number, and the
        /// branches use distinct numbers, so the renderer can diff consistently. The quick diner
        /// buttons reuse the same numbers on every loop pass.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "booking-order-save-page");
            builder.AddAttribute(2, "data-flag", "BookingOrderSavePage");

            // While the reservation module is closed, only the empty-state message is rendered
            // inside the section.
            if (!isOpenModule)
            {
                builder.AddMarkupContent(3, "<div class=\"m-empty cus-empty\"><div class=\"m-empty__text\">当前未开通预订模块</div></div>");
            }
            else
            {
                // A missing config or list gives no required styling. This mirrors the 1 and 2
                // checks in CreateBooking.
                var requiredFields = onlineConfig?.AutoFillTableRemarksWithReservationName;
                var nameRequiredClass = requiredFields?.Contains(1) == true ? "m-modal-form__label--required" : "";
                var phoneRequiredClass = requiredFields?.Contains(2) == true ? "m-modal-form__label--required" : "";

                //头部
                builder.OpenElement(4, "header");
                builder.AddAttribute(5, "class", "booking-order-save-page__header");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "header-info");
                builder.AddMarkupContent(8, "<div class=\"header-info__title\">新增预订单</div>");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "header-info__right");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "header-info__date");
                // Header date followed by a weekday name from DateTimeUtil, then the lunar date,
                // all derived from SelectedDate.
                builder.AddContent(13, $"{SelectedDate.ToDateString()}({DateTimeUtil.GetCurrentWeekName(SelectedDate, 2)})");
                builder.CloseElement();
                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "header-info__lunar-calendar-date");
                builder.AddContent(16, $"(农历:{DateTimeUtil.GetChinaDate(SelectedDate)})");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                //表单
                builder.OpenElement(17, "main");
                builder.AddAttribute(18, "class", "booking-order-save-page__body");
                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "m-modal-form fill-form");

                //预订顾客
                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "m-modal-form__item fill-form__item");
                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "fill-form__item-control");
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "m-modal-form__label  " + nameRequiredClass);
                builder.AddContent(27, "预订顾客");
                builder.CloseElement();
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "m-modal-form__control");
                builder.OpenComponent<DallalinInput>(30);
                builder.AddComponentParameter(31, "Class", "m-modal-form__dallalin-input m-modal-form__dallalin-input--text-right");
                builder.AddComponentParameter(32, "PlaceHolder", "请输入姓名");
                builder.AddComponentParameter(33, "InputType", DallalinInput.DallalinInputType.Text);
                builder.AddComponentParameter(34, "ShowClear", false);
                builder.AddComponentParameter(35, "Value", Order.CustomerName);
                // The customer name is written directly to Order with no trimming. This is the
                // field QueryMember and MemberCreate fill when it is empty.
                builder.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Order.CustomerName = value));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "fill-form__item-extra fill-form__item-extra--border");
                builder.OpenElement(39, "div");
                builder.AddAttribute(40, "class", "m-modal-form__control");
                builder.OpenComponent<RadioList<int>>(41);
                builder.AddComponentParameter(42, "Class", "m-modal-form__bs-radio-list fill-form__bs-radio-list");
                // Gender values 1, 2 and 3 are parsed into the int CustomerGender. New orders
                // start as Men.
                builder.AddComponentParameter(43, "Items", new List<SelectedItem>
                {
                    new SelectedItem("1", "先生"),
                    new SelectedItem("2", "女士"),
                    new SelectedItem("3", "保密")
                });
                builder.AddComponentParameter(44, "IsButton", true);
                builder.AddComponentParameter(45, "Value", Order.CustomerGender);
                builder.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Order.CustomerGender = value));
                builder.AddComponentParameter(47, "ValueExpression", (Expression<Func<int>>)(() => Order.CustomerGender));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                //预订人电话
                builder.OpenElement(48, "div");
                builder.AddAttribute(49, "class", "m-modal-form__item fill-form__item");
                builder.AddAttribute(50, "style", "padding-right: 0");
                builder.OpenElement(51, "div");
                builder.AddAttribute(52, "class", "fill-form__item-control");
                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "m-modal-form__label " + phoneRequiredClass);
                builder.AddMarkupContent(55, "<span>预订人电话</span>");
                builder.OpenElement(56, "button");
                builder.AddAttribute(57, "class", "query-btn");
                // The member lookup button sits inside the phone label and runs QueryMember with
                // the phone as currently typed.
                builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, QueryMember));
                builder.AddContent(59, "识别会员");
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "m-modal-form__control");
                builder.OpenComponent<DallalinInput>(62);
                builder.AddComponentParameter(63, "Class", "m-modal-form__dallalin-stepper m-modal-form__dallalin-stepper--text-left m-modal-form__dallalin-stepper--input fill-form__phone-dallalin-stepper");
                builder.AddComponentParameter(64, "PlaceHolder", "请输入电话");
                builder.AddComponentParameter(65, "InputType", DallalinInput.DallalinInputType.Number);
                builder.AddComponentParameter(66, "MaxLength", 11);
                builder.AddComponentParameter(67, "UseInputEvent", true);
                builder.AddComponentParameter(68, "Value", Order.CustomerPhone);
                // Every value the phone input reports is routed through ValidatePhoneInput, which
                // both sanitizes the digits and unlinks any member.
                builder.AddComponentParameter(69, "ValueChanged", EventCallback.Factory.Create<string>(this, ValidatePhoneInput));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                // Three states: nothing before a search or link; "非会员" plus a join button after a
                // search with no card; otherwise the card type and level tags with a details
                // button.
                if (MemberCard.CardId != 0 || IsSearchedMember)
                {
                    if (MemberCard.CardId == 0 && IsSearchedMember)
                    {
                        builder.OpenElement(70, "div");
                        builder.AddAttribute(71, "class", "fill-form__item-extra");
                        builder.AddMarkupContent(72, "<span class=\"member-card__desc\">非会员</span>");
                        builder.OpenElement(73, "button");
                        builder.AddAttribute(74, "class", "query-btn");
                        builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MemberCreate));
                        builder.AddContent(76, "一键入会");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(77, "div");
                        builder.AddAttribute(78, "class", "fill-form__item-extra");
                        builder.OpenElement(79, "div");
                        builder.AddAttribute(80, "class", "member-card");
                        builder.OpenElement(81, "div");
                        builder.AddAttribute(82, "class", "member-card__control");
                        builder.OpenElement(83, "div");
                        builder.AddAttribute(84, "class", "member-card__tag");
                        builder.AddContent(85, MemberCard.CardTypeName);
                        builder.CloseElement();
                        builder.OpenElement(86, "div");
                        builder.AddAttribute(87, "class", "member-card__tag");
                        builder.AddContent(88, MemberCard.LevelName);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.OpenElement(89, "button");
                        builder.AddAttribute(90, "class", "member-card__detail-btn");
                        builder.AddAttribute(91, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, MemberDetail));
                        builder.AddMarkupContent(92, "<span>详情</span><i class=\"iconfont icon-arrow-right\"></i>");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();

                //预订类型
                builder.OpenElement(93, "div");
                builder.AddAttribute(94, "class", "m-modal-form__item fill-form__item");
                builder.OpenElement(95, "div");
                builder.AddAttribute(96, "class", "fill-form__item-control");
                builder.AddMarkupContent(97, "<div class=\"m-modal-form__label m-modal-form__label--required\">预订类型</div>");
                builder.OpenElement(98, "div");
                builder.AddAttribute(99, "class", "m-modal-form__control");
                // The radio offers only Hall and Banquet. OnValueChanged runs
                // BookingOrderTypeChange, so switching to Hall also clears the banquet fields.
                builder.OpenComponent<RadioList<BookingOrderType>>(100);
                builder.AddComponentParameter(101, "Class", "m-modal-form__bs-radio-list fill-form__bs-radio-list");
                builder.AddComponentParameter(102, "Items", new List<BookingOrderType> { BookingOrderType.Hall, BookingOrderType.Banquet }
                    .Select(t => new SelectedItem { Text = t.GetDescription(), Value = t.ToStr() }));
                builder.AddComponentParameter(103, "IsButton", true);
                builder.AddComponentParameter(104, "OnValueChanged", new Func<BookingOrderType, Task>(BookingOrderTypeChange));
                builder.AddComponentParameter(105, "Value", Order.Type);
                builder.AddComponentParameter(106, "ValueChanged", EventCallback.Factory.Create<BookingOrderType>(this, value => Order.Type = value));
                builder.AddComponentParameter(107, "ValueExpression", (Expression<Func<BookingOrderType>>)(() => Order.Type));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                //宴会类型
                if (Order.Type == BookingOrderType.Banquet)
                {
                    // The banquet type tree is rendered only for banquet bookings. Selections go
                    // through SelectBanquetType, which fills both levels on Order.
                    builder.OpenElement(108, "div");
                    builder.AddAttribute(109, "class", "m-modal-form__item fill-form__item");
                    builder.OpenElement(110, "div");
                    builder.AddAttribute(111, "class", "fill-form__item-control");
                    builder.AddMarkupContent(112, "<div class=\"m-modal-form__label m-modal-form__label--required\">宴会类型</div>");
                    builder.OpenElement(113, "div");
                    builder.AddAttribute(114, "class", "m-modal-form__control");
                    builder.OpenComponent<SelectTree<BanquetTypeViewModel>>(115);
                    builder.AddAttribute(116, "Class", "m-modal-form__bs-select fill-form__banquet-type-bs-select");
                    builder.AddComponentParameter(117, "Items", Items);
                    builder.AddComponentParameter(118, "OnSelectedItemChanged", new Func<BanquetTypeViewModel, Task>(SelectBanquetType));
                    builder.AddComponentParameter(119, "PlaceHolder", "请选择宴会类型");
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                //预订桌台
                builder.OpenElement(120, "div");
                builder.AddAttribute(121, "class", "m-modal-form__item fill-form__item");
                // For banquets the table row only displays names, or a hint pointing to the
                // left-hand picker. Tables come solely from the parent there, since no mode
                // dropdown is shown.
                if (Order.Type == BookingOrderType.Banquet)
                {
                    builder.OpenElement(122, "div");
                    builder.AddAttribute(123, "class", "fill-form__item-control");
                    builder.AddMarkupContent(124, "<div class=\"m-modal-form__label\">预订桌台</div>");
                    builder.OpenElement(125, "div");
                    builder.AddAttribute(126, "class", "m-modal-form__control");
                    if (SelectedTables.Count > 0)
                    {
                        builder.OpenElement(127, "div");
                        builder.AddAttribute(128, "class", "m-modal-form__value");
                        builder.AddContent(129, ShowTableNames());
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.AddMarkupContent(130, "<div class=\"m-modal-form__placeholder\">点击左侧桌位预留,可多选</div>");
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // For hall bookings the row adds the appoint-or-not dropdown plus either a manual
                // table count or the picked table names.
                if (Order.Type == BookingOrderType.Hall)
                {
                    builder.AddMarkupContent(131, "<div class=\"fill-form__item-control\"><div class=\"m-modal-form__label\">预订桌台</div></div>");
                    builder.OpenElement(132, "div");
                    builder.AddAttribute(133, "class", "fill-form__item-extra");
                    builder.OpenElement(134, "div");
                    builder.AddAttribute(135, "class", "table-choose");
                    builder.OpenElement(136, "div");
                    builder.AddAttribute(137, "class", "table-choose__left");
                    builder.OpenComponent<Dropdown<int>>(138);
                    // Values "1" and "0" map to IsAppointTable. The two-way binding and
                    // SelectTableMode both react to a change.
                    builder.AddComponentParameter(139, "Items", new List<int> { 1, 0 }
                        .Select(x => new SelectedItem { Text = x == 1 ? "指定桌台" : "不指定桌台", Value = x.ToStr() }));
                    builder.AddComponentParameter(140, "OnSelectedItemChanged", new Func<SelectedItem, Task>(SelectTableMode));
                    builder.AddComponentParameter(141, "Value", Order.IsAppointTable);
                    builder.AddComponentParameter(142, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Order.IsAppointTable = value));
                    builder.AddComponentParameter(143, "ValueExpression", (Expression<Func<int>>)(() => Order.IsAppointTable));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.OpenElement(144, "div");
                    builder.AddAttribute(145, "class", "table-choose__right");
                    // In no-appoint mode the table count is typed by hand with a minimum of 1.
                    // UpdateBookingTableConfig leaves that count alone in this mode.
                    if (Order.IsAppointTable == 0)
                    {
                        builder.AddMarkupContent(146, "<div class=\"m-modal-form__value\">桌数</div>");
                        builder.OpenElement(147, "div");
                        builder.AddAttribute(148, "class", "m-modal-form__bs-input-box");
                        builder.OpenComponent<BootstrapInputNumber<int>>(149);
                        builder.AddComponentParameter(150, "class", "m-modal-form__bs-input-number");
                        builder.AddComponentParameter(151, "ShowButton", true);
                        builder.AddComponentParameter(152, "Min", "1");
                        builder.AddComponentParameter(153, "Value", Order.BookingTableCount);
                        builder.AddComponentParameter(154, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Order.BookingTableCount = value));
                        builder.AddComponentParameter(155, "ValueExpression", (Expression<Func<int>>)(() => Order.BookingTableCount));
                        builder.CloseComponent();
                        builder.CloseElement();
                    }
                    else if (SelectedTables.Count > 0)
                    {
                        builder.OpenElement(156, "div");
                        builder.AddAttribute(157, "class", "m-modal-form__value");
                        builder.AddContent(158, ShowTableNames());
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.AddMarkupContent(159, "<div class=\"m-modal-form__placeholder\">点击左侧桌位预留,可多选</div>");
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                //宴会名称
                if (Order.Type == BookingOrderType.Banquet)
                {
                    builder.OpenElement(160, "div");
                    builder.AddAttribute(161, "class", "m-modal-form__item fill-form__item");
                    builder.OpenElement(162, "div");
                    builder.AddAttribute(163, "class", "fill-form__item-control");
                    builder.AddMarkupContent(164, "<div class=\"m-modal-form__label m-modal-form__label--required\">宴会名称</div>");
                    builder.OpenElement(165, "div");
                    builder.AddAttribute(166, "class", "m-modal-form__control");
                    builder.OpenComponent<DallalinInput>(167);
                    builder.AddComponentParameter(168, "Class", "m-modal-form__dallalin-input m-modal-form__dallalin-input--text-right");
                    builder.AddComponentParameter(169, "PlaceHolder", "请输入宴会名称");
                    builder.AddComponentParameter(170, "InputType", DallalinInput.DallalinInputType.Text);
                    builder.AddComponentParameter(171, "ShowKeyBoard", true);
                    builder.AddComponentParameter(172, "ShowClear", true);
                    builder.AddComponentParameter(173, "Value", Order.BanquetName);
                    builder.AddComponentParameter(174, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Order.BanquetName = value));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                //预订时间
                builder.OpenElement(175, "div");
                builder.AddAttribute(176, "class", "m-modal-form__item fill-form__item");
                // The whole row is clickable and opens the time picker dialog.
                builder.AddAttribute(177, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowBookingTimePickerDialog));
                builder.OpenElement(178, "div");
                builder.AddAttribute(179, "class", "fill-form__item-control");
                builder.AddMarkupContent(180, "<div class=\"m-modal-form__label m-modal-form__label--required\">预订时间</div>");
                builder.OpenElement(181, "div");
                builder.AddAttribute(182, "class", "m-modal-form__control");
                // GetBookingTimeDesc is evaluated once for the sentinel check and again for the
                // displayed value.
                if (GetBookingTimeDesc() == "待选择")
                {
                    builder.AddMarkupContent(183, "<div class=\"m-modal-form__placeholder\">请选择</div>");
                }
                else
                {
                    builder.OpenElement(184, "div");
                    builder.AddAttribute(185, "class", "m-modal-form__value");
                    builder.AddContent(186, GetBookingTimeDesc());
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(187, "<i class=\"iconfont icon-deposit-link m-modal-form__arrow-icon\"></i>");
                builder.CloseElement();
                builder.CloseElement();

                //预订人数
                builder.OpenElement(188, "div");
                builder.AddAttribute(189, "class", "m-modal-form__item fill-form__item");
                builder.OpenElement(190, "div");
                builder.AddAttribute(191, "class", "fill-form__item-control");
                builder.AddMarkupContent(192, "<div class=\"m-modal-form__label m-modal-form__label--required\">预订人数</div>");
                builder.OpenElement(193, "div");
                builder.AddAttribute(194, "class", "m-modal-form__control");
                builder.OpenElement(195, "div");
                builder.AddAttribute(196, "class", "m-modal-form__bs-input-box");
                builder.OpenComponent<BootstrapInputNumber<int>>(197);
                builder.AddComponentParameter(198, "class", "m-modal-form__bs-input-number");
                builder.AddComponentParameter(199, "ShowButton", true);
                builder.AddComponentParameter(200, "Min", "1");
                builder.AddComponentParameter(201, "Value", Order.DinerCount);
                builder.AddComponentParameter(202, "ValueChanged", EventCallback.Factory.Create<int>(this, value => Order.DinerCount = value));
                builder.AddComponentParameter(203, "ValueExpression", (Expression<Func<int>>)(() => Order.DinerCount));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(204, "div");
                builder.AddAttribute(205, "class", "fill-form__item-extra");
                builder.OpenElement(206, "div");
                builder.AddAttribute(207, "class", "quick-numbers");
                // Enumerable.Range(2, 8) gives the buttons 2 through 9. Each button sets
                // DinerCount to its own number, and the one matching the current count gets the
                // selected class.
                foreach (var number in quickDinerNumbers)
                {
                    builder.OpenElement(208, "button");
                    builder.AddAttribute(209, "class", "quick-numbers__item " + (Order.DinerCount == number ? "selected" : ""));
                    // Each loop pass captures its own number, so every button sets its own value
                    // rather than the last one in the list.
                    builder.AddAttribute(210, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Order.DinerCount = number));
                    builder.AddContent(211, number);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                //餐标标准
                if (Order.Type == BookingOrderType.Banquet)
                {
                    builder.OpenElement(212, "div");
                    builder.AddAttribute(213, "class", "m-modal-form__item fill-form__item");
                    builder.OpenElement(214, "div");
                    builder.AddAttribute(215, "class", "fill-form__item-control");
                    builder.AddMarkupContent(216, "<div class=\"m-modal-form__label\">餐标标准</div>");
                    builder.OpenElement(217, "div");
                    builder.AddAttribute(218, "class", "m-modal-form__control");
                    builder.OpenComponent<DallalinInput>(219);
                    builder.AddComponentParameter(220, "Class", "m-modal-form__dallalin-stepper m-modal-form__dallalin-stepper--text-left m-modal-form__dallalin-stepper--input");
                    builder.AddComponentParameter(221, "PlaceHolder", "输入桌均标准");
                    builder.AddComponentParameter(222, "InputType", DallalinInput.DallalinInputType.Number);
                    builder.AddComponentParameter(223, "UseInputEvent", true);
                    builder.AddComponentParameter(224, "ShowKeyBoard", true);
                    // The table standard is bound as text through TableStandardAmountStr and only
                    // appears for banquets.
                    builder.AddComponentParameter(225, "Value", Order.TableStandardAmountStr);
                    builder.AddComponentParameter(226, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Order.TableStandardAmountStr = value));
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }

                //预订点菜
                builder.OpenElement(227, "div");
                builder.AddAttribute(228, "class", "m-modal-form__item fill-form__item");
                // The row opens the dish dialog. DishShowText decides between the placeholder and
                // a summary.
                builder.AddAttribute(229, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectDishes));
                builder.OpenElement(230, "div");
                builder.AddAttribute(231, "class", "fill-form__item-control fill-form__item-control--border");
                builder.AddMarkupContent(232, "<div class=\"m-modal-form__label\">预订点菜</div>");
                builder.OpenElement(233, "div");
                builder.AddAttribute(234, "class", "m-modal-form__control");
                if (Order.DishShowText.IsNullOrEmpty())
                {
                    builder.AddMarkupContent(235, "<div class=\"m-modal-form__placeholder\">请选择</div>");
                }
                else
                {
                    builder.OpenElement(236, "div");
                    builder.AddAttribute(237, "class", "m-modal-form__value");
                    builder.AddContent(238, Order.DishShowText);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(239, "<i class=\"iconfont icon-deposit-link m-modal-form__arrow-icon\"></i>");
                builder.CloseElement();
                builder.CloseElement();

                //业务员
                builder.OpenElement(240, "div");
                builder.AddAttribute(241, "class", "m-modal-form__item fill-form__item");
                // Clicking opens the manager picker, which first checks the account manager
                // permission.
                builder.AddAttribute(242, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowCustomerManagerDialog));
                builder.OpenElement(243, "div");
                builder.AddAttribute(244, "class", "fill-form__item-control fill-form__item-control--border");
                builder.AddMarkupContent(245, "<div class=\"m-modal-form__label m-modal-form__label--required\">业务员</div>");
                builder.OpenElement(246, "div");
                builder.AddAttribute(247, "class", "m-modal-form__control");
                if (Order.AccountManagerName.IsNullOrEmpty())
                {
                    builder.AddMarkupContent(248, "<div class=\"m-modal-form__placeholder\">请选择</div>");
                }
                else
                {
                    builder.OpenElement(249, "div");
                    builder.AddAttribute(250, "class", "m-modal-form__value");
                    builder.AddContent(251, Order.AccountManagerName);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(252, "<i class=\"iconfont icon-deposit-link m-modal-form__arrow-icon\"></i>");
                builder.CloseElement();
                builder.CloseElement();

                //备注
                builder.OpenElement(253, "div");
                builder.AddAttribute(254, "class", "m-modal-form__item fill-form__item");
                builder.OpenElement(255, "div");
                builder.AddAttribute(256, "class", "fill-form__item-control fill-form__item-control--border");
                builder.AddMarkupContent(257, "<div class=\"m-modal-form__label\">备注</div>");
                builder.OpenElement(258, "div");
                builder.AddAttribute(259, "class", "m-modal-form__control");
                builder.OpenComponent<DallalinInput>(260);
                builder.AddComponentParameter(261, "Class", "m-modal-form__dallalin-input m-modal-form__dallalin-input--text-right");
                builder.AddComponentParameter(262, "PlaceHolder", "可输入备注信息");
                builder.AddComponentParameter(263, "InputType", DallalinInput.DallalinInputType.Text);
                // Remarks are limited to 200 characters by the input.
                builder.AddComponentParameter(264, "MaxLength", 200);
                builder.AddComponentParameter(265, "ShowKeyBoard", true);
                builder.AddComponentParameter(266, "ShowClear", true);
                builder.AddComponentParameter(267, "Value", Order.Remark);
                builder.AddComponentParameter(268, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Order.Remark = value));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();

                //底部操作
                builder.OpenElement(269, "footer");
                builder.AddAttribute(270, "class", "booking-order-save-page__footer");
                builder.OpenElement(271, "div");
                builder.AddAttribute(272, "class", "check-operate");

                builder.OpenElement(273, "div");
                builder.AddAttribute(274, "class", "check-operate__item");
                builder.OpenComponent<Checkbox<bool>>(275);
                builder.AddComponentParameter(276, "class", "check-operate__bs-checkbox");
                builder.AddComponentParameter(277, "State", CheckboxState.Checked);
                builder.AddComponentParameter(278, "Value", IsSendSms);
                builder.AddComponentParameter(279, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => IsSendSms = value));
                builder.AddComponentParameter(280, "ValueExpression", (Expression<Func<bool>>)(() => IsSendSms));
                builder.AddComponentParameter(281, "ChildContent", (RenderFragment)(childBuilder =>
                    childBuilder.AddMarkupContent(282, "<span class=\"check-operate__text\">预定后推送短信</span>")));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(283, "div");
                builder.AddAttribute(284, "class", "check-operate__item");
                builder.OpenComponent<Checkbox<bool>>(285);
                builder.AddComponentParameter(286, "class", "check-operate__bs-checkbox");
                builder.AddComponentParameter(287, "State", CheckboxState.Checked);
                // IsPayDeposit is read by CreateBooking after a successful save to decide whether
                // to open the deposit dialog.
                builder.AddComponentParameter(288, "Value", IsPayDeposit);
                builder.AddComponentParameter(289, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => IsPayDeposit = value));
                builder.AddComponentParameter(290, "ValueExpression", (Expression<Func<bool>>)(() => IsPayDeposit));
                builder.AddComponentParameter(291, "ChildContent", (RenderFragment)(childBuilder =>
                    childBuilder.AddMarkupContent(292, "<span class=\"check-operate__text\">预订并收取定金</span>")));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(293, "div");
                builder.AddAttribute(294, "class", "footer-actions");
                builder.OpenElement(295, "button");
                builder.AddAttribute(296, "class", "m-btn m-btn--lg m-btn--default");
                // Cancel runs Close, which resets the parent's table selection and closes the
                // form.
                builder.AddAttribute(297, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
                builder.AddContent(298, "取消");
                builder.CloseElement();
                builder.OpenElement(299, "button");
                builder.AddAttribute(300, "class", "m-btn m-btn--lg m-btn--primary footer-actions__confirm-btn");
                // Confirm runs CreateBooking, which performs all validation before saving.
                builder.AddAttribute(301, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateBooking));
                builder.AddContent(302, "确定预订");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Closes the outer section, which is opened in both the module-closed and module-open
            // branches.
            builder.CloseElement();
        }
        #endregion
    }
}
