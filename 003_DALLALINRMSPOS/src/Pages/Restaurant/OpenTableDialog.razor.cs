/*
 * Runs the modal that opens a dining table: it collects head count, dining type, banquet details,
 * member card, commission staff, business period, pre-order menu, table card number and remarks,
 * then creates one order and closes with its id and a follow-up action. OnInitializedAsync fills
 * every list from DataCache before the first render, and BuildRenderTree draws a left form and a
 * right panel chosen by rightShowType. Clicking a form row only switches rightShowType, and the
 * right panel edits the matching field. The four footer handlers all funnel into OpenTable(bool,
 * bool, bool), which validates, builds an AddOrderVModel, calls OrderService.AddOrderBySingle and,
 * on a positive id, refreshes table data before closing.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NetCoreServer;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.Models.ViewModels.PreOrderMenu;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.Pages.PreOrderMenu;
using DALLALIN.RMS.POS.WinForms.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using IConfig = System.Configuration.Configuration;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    /// <summary>
    /// Dialog whose result is an OpenTableResultVModel, handed back through Close once an order has
    /// been created; closing by the header icon or the footer close button calls Close with no
    /// result.
    /// </summary>
    public class OpenTableDialog : BaseDialog<OpenTableResultVModel>
    {
        /// <summary>
        /// Table being opened; it must be set, because initialisation reads Table.FloorId and
        /// Table.TablePeopleNum without a null check.
        /// </summary>
        [Parameter] public BiDiningTableInfo Table { get; set; }

        /// <summary>
        /// Optional extra settings; every read goes through ?. so a null value behaves like no
        /// table sharing, no preset pre-order menu and all follow-up buttons shown.
        /// </summary>
        [Parameter] public InternalBeginOpenTableParam OtherParam { get; set; }

        private List<SelectedItem> waiterList;
        /// <summary>
        /// Dining type options bound to the radio list; value "2" is the banquet choice that the
        /// code tests everywhere with Equals("2"). The list is built per dialog instance, so the
        /// RemoveAt in initialisation only affects this dialog.
        /// </summary>
        private List<SelectedItem> diningTypes = [
            new SelectedItem(){ Text="普通", Value="1" },
            new SelectedItem(){ Text="宴席", Value="2" },
        ];

        /// <summary>
        /// Head count as text from the stepper input; it starts as the table's seat count and is
        /// parsed when the order is built.
        /// </summary>
        private string peopleNumber;

        /// <summary>
        /// Commission staff picked in the PushStaff panel; despite the name it is sent as the
        /// order's WaiterId, and null sends 0.
        /// </summary>
        private BiStaffInfo selectWaiter = null;

        private string tableCardNo;

        /// <summary>
        /// Banquet count as text, starting at "1"; it is only validated when the dining type is
        /// "2", but is sent as BanquetNum for every order.
        /// </summary>
        private string banquetnum = "1";

        private string selectedDiningType = "1";

        private string memberSearchKey;

        /// <summary>
        /// Full member card fetched after a search or a card read; null means no member, and it
        /// switches the member row between the search input and the name display with a clear
        /// button.
        /// </summary>
        private CardDetailVModel card;

        /// <summary>
        /// Top-level banquet types with their children, built once in OnInitializedAsync and fed to
        /// the SelectTree shown for banquet orders.
        /// </summary>
        private List<TreeViewItem<BoBookingBanquetTypeInfo>> banquetTypeTrees = new();

        private BoBookingBanquetTypeInfo selectedBanquetType;

        /// <summary>
        /// References captured during rendering so the keyboard handlers can select or focus the
        /// right input; they stay null until the matching input has been rendered.
        /// </summary>
        private DallalinInput peopleNumInput;
        private DallalinInput banquetnumInput;
        private DallalinInput memberKeyInput;
        private DallalinInput tableCardInput;

        private BiBusinessTimespanInfo selectedBussinessTimeSpan;

        private List<BiBusinessTimespanInfo> bussinessTimeSpanList = new();

        private List<BiReasonInfo> tableRemarkList = new();

        /// <summary>
        /// Remarks chosen for the order, from the preset list or as one custom entry with ReasonId
        /// 0; kept sorted by ReasonId descending so the custom entry comes last.
        /// </summary>
        private List<BiReasonInfo> selectedRemarks = new();

        private string customRemark = "";

        /// <summary>
        /// True shows the editable custom remark input, false shows its text as a clickable label;
        /// it starts true so the input appears the first time the Remark panel opens.
        /// </summary>
        private bool isEditCustomRemark = true;

        private DallalinInput inputRemarkComp;

        private List<BiStaffInfo> commissStaffs = new();

        private BiFloorInfo floorInfo;


        /// <summary>
        /// Pre-order menus from DataCache; when the list is empty the pre-order menu row is not
        /// rendered at all.
        /// </summary>
        private List<PreOrderMenuVModel> preOrderMenus = new();

        private PreOrderMenuVModel selectPreOrderMenu = null;

        /// <summary>
        /// How the current card was obtained; CheckMemberLogin uses it to decide whether a password
        /// check is needed, and it is sent with the order as LoginType.
        /// </summary>
        private MemberLoginType memberLoginType;

        private bool memberHasChecked;


        protected override async Task OnInitializedAsync()
        {
            // All cached data is loaded inside one Invoke so every list is ready before the first
            // render reads it.
            await Invoke(() =>
            {
                onlineConfig = DataCache.Instance.OnlineConfig;
                preOrderMenus = DataCache.Instance.PreOrderMenus;
                floorInfo = DataCache.Instance.GetFloorById(Table.FloorId);

                commissStaffs = DataCache.Instance.GetConsumptionCommissionSaffs();

                // The head count starts at the table's configured seat count, so the operator only
                // edits it when it differs.
                peopleNumber = Table.TablePeopleNum.ToStr();

                // The business periods are deep-cloned, so the selection below points into this
                // dialog's own copy rather than the shared cache.
                this.bussinessTimeSpanList = DataCache.Instance.BusinessTimespans.DeepCloneByEmit();

                // Preset remarks are the cached reasons with ReasonType 34, capped at the first 50
                // and cloned so later changes stay local to the dialog.
                tableRemarkList = DataCache.Instance.Reasons.Where(t => t.ReasonType == 34).Take(50).ToList().DeepCloneByEmit();


                var currentBusiness = DataCache.Instance.GetCurrentBusinessTimespan();
                // The current business period is looked up by id in the cloned list; if there is
                // no current period, nothing is selected and opening fails until the operator
                // picks one.
                this.selectedBussinessTimeSpan = this.bussinessTimeSpanList.FirstOrDefault(t => t.BusinessTimespanId == currentBusiness?.BusinessTimespanId);

                this.waiterList = DataCache.Instance.Staffs.Select(t => new SelectedItem()
                {
                    Text = t.StaffDisplayName,
                    Value = t.StaffId.ToStr()
                }).ToList();
                this.waiterList.Insert(0, new SelectedItem()
                {
                    Text = "无",
                    Value = "0",
                });

                selectWaiter = null;


                // A positive PreOrderMenuId in OtherParam preselects that menu; if no menu has
                // that id the selection stays null and the row remains clickable.
                selectPreOrderMenu = OtherParam?.PreOrderMenuId > 0 ? this.preOrderMenus.FirstOrDefault(t => t.Id == OtherParam.PreOrderMenuId) : null;


                var banquetTypes = DataCache.Instance.BookingBanquetTypes;
                // Builds a two-level tree from active types (StatusCode 1, IsEnable 1): roots have
                // ParentId 0 and children come from the same filter. A root with children is
                // disabled, so only its children can be chosen; a root without children is itself
                // selectable. For example, root A with children A1 and A2 lets the user pick A1 or
                // A2 but not A.
                this.banquetTypeTrees = banquetTypes.Where(x => x.StatusCode == 1 && x.IsEnable == 1).Where(t => t.ParentId == 0).Select(t =>
                {
                    var items = banquetTypes.Where(c => c.ParentId == t.Id && c.StatusCode == 1 && c.IsEnable == 1).Select(c => new TreeViewItem<BoBookingBanquetTypeInfo>(c)
                    {
                        Text = c.Name,
                    }).ToList();
                    TreeViewItem<BoBookingBanquetTypeInfo> node = new(t)
                    {
                        Text = t.Name,
                        IsExpand = true,
                        IsDisabled = !items.IsNullOrEmpty(),
                        Items = items,
                    };
                    return node;
                }).ToList();

                // When the shop allows no banquet seats, the banquet option at index 1 is dropped;
                // with one option left, the dining type row is not rendered and the type stays
                // "1".
                if (DataCache.Instance.OnlineConfig.OrderSupportBanquetSeatsCount == 0)
                {
                    this.diningTypes.RemoveAt(1);
                }
                return Task.CompletedTask;
            });

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Set after each render and cleared by SetCustomRemark, so that method can wait for the
        /// render that creates the custom remark input.
        /// </summary>
        private bool hasRander = false;
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            hasRander = true;
        }

        /// <summary>
        /// Choosing the banquet type moves the right panel to the banquet-count keyboard; choosing
        /// the ordinary type leaves the panel as it is.
        /// </summary>
        private Task AfterDiningTypeChanged()
        {
            if (this.selectedDiningType.Equals("2"))
            {
                this.rightShowType = RightShowType.BanquetNum;
            }
            return Task.CompletedTask;
        }


        /// <summary>
        /// Toggles a preset remark by ReasonId: a selected one is removed, any other is added. The
        /// list is then re-sorted descending, so with ids 12 and 5 plus the custom entry 0 the
        /// order is 12, 5, 0, and that order is what TableRemark joins.
        /// </summary>
        private Task SelectRemak(BiReasonInfo remark)
        {
              if (selectedRemarks.Any(t => t.ReasonId == remark.ReasonId))
            {
                selectedRemarks.RemoveAll(t => t.ReasonId == remark.ReasonId);
            }
              else
            {
                  selectedRemarks.Add(remark);
            }
                     selectedRemarks = selectedRemarks.OrderByDescending(t => t.ReasonId).ToList();
               return Task.CompletedTask;
        }

        /// <summary>
        /// Only one custom remark exists at a time: the old ReasonId 0 entry is always removed, and
        /// the trimmed text is added back only if it is not blank, so confirming an empty input
        /// deletes the custom remark.
        /// </summary>
        private Task ChangeCustomRemark()
        {
            var tmpRemark = customRemark.Trim();

            this.selectedRemarks.RemoveAll(t => t.ReasonId == 0);

            if (!tmpRemark.IsNullOrWhiteSpace())
            {
                this.selectedRemarks.Add(new BiReasonInfo()
                {
                    ReasonId = 0,
                    ReasonName = tmpRemark
                });
                this.selectedRemarks = this.selectedRemarks.OrderByDescending(t => t.ReasonId).ToList();
            }
            // Switching to label mode makes the Remark panel show the text as a clickable label
            // until SetCustomRemark reopens the input.
            this.isEditCustomRemark = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Clicking the selected staff member again deselects them, so the commission staff can be
        /// cleared; any other click replaces the current choice.
        /// </summary>
        private Task SelectCommissionSaff(BiStaffInfo staff)
        {
            if (this.selectWaiter?.StaffId == staff.StaffId)
            {
                selectWaiter = null;
            }
            else
            {
                selectWaiter = staff;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called by the on-screen number keyboard before it sends a key. For the four text-entry
        /// panels it asks the page script isTextFoucs whether an input already has manual focus; if
        /// not, it clears the active field first.
        /// </summary>
        private async Task OnBeforSendKey()
        {
            await Invoke(async () =>
            {
                switch (this.rightShowType)
                {
                    case RightShowType.PeopleNum:
                    case RightShowType.BanquetNum:
                    case RightShowType.MemberKey:
                    case RightShowType.TableCard:

                        var onManullFoucsInput = await JSRuntime.InvokeAsync<bool>("isTextFoucs");
                        if (!onManullFoucsInput)
                        {
                            await OnClearInput();
                        }
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Resets the field that belongs to the active panel. Numeric fields are set to null, then
        /// after a 10 ms pause their text is selected, which gives the cleared value time to reach
        /// the input. Text fields are set to empty and focused. Each branch does nothing while its
        /// input reference has not yet been captured.
        /// </summary>
        private async Task OnClearInput()
        {
            switch (this.rightShowType)
            {
                case RightShowType.BanquetNum:
                    if (this.banquetnumInput != null)
                    {
                        this.banquetnum = null;
                        await Task.Delay(10);
                        await banquetnumInput.SelectAllTextAsync();
                    }
                    break;
                case RightShowType.PeopleNum:
                    if (this.peopleNumInput != null)
                    {
                        this.peopleNumber = null;
                        await Task.Delay(10);
                        await peopleNumInput.SelectAllTextAsync();
                    }
                    break;
                case RightShowType.MemberKey:
                    if (this.memberKeyInput != null)
                    {
                        this.memberSearchKey = string.Empty;
                        await this.memberKeyInput.FocusAsync();
                    }
                    break;
                case RightShowType.TableCard:
                    if (this.tableCardInput != null)
                    {
                        this.tableCardNo = string.Empty;
                        await this.tableCardInput.FocusAsync();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opening the Remark panel is a plain state change; the following render swaps the right
        /// panel to the remark options.
        /// </summary>
        private async Task SetRightShowTypeRemark()
        {
            rightShowType = RightShowType.Remark;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Opens the table without a follow-up action (gotoDish false), so the result carries
        /// OpenTableAfterAction.None.
        /// </summary>
        private Task OpenTable()
        {
            return OpenTable(false);
        }
        private Task OpenTableAndOrderDish()
        {
            return OpenTable(true);
        }
        /// <summary>
        /// Passes gotoDish true and checkGroupCoupon true; because the coupon flag is checked last
        /// in OpenTable, the result action is ToOrderItemAndCheckGroupCoupon.
        /// </summary>
        private Task OpenTableCheckGroupCoupon()
        {
            return OpenTable(true, false, true);
        }
        private Task OpenTableAndDeposit()
        {
            return OpenTable(true, true);
        }

        /// <summary>
        /// Reopens the custom remark input and focuses it. The input only exists after a render, so
        /// hasRander is cleared, a render is requested, and WaitIf waits for OnAfterRenderAsync to
        /// set the flag before inputRemarkComp is used; if the wait ends without the input, no
        /// focus is attempted.
        /// </summary>
        private async Task SetCustomRemark()
        {
            this.isEditCustomRemark = true;

            hasRander = false;
            StateHasChanged(); // notify UI

            await WaitIf(() => hasRander, 3);

            if (inputRemarkComp != null)
            {
                await inputRemarkComp.FocusAsync();
            }

        }
         
        /// <summary>
        /// Member lookup from the typed key: a blank key shows an error, then the operator must
        /// pass RightVerifyPower for PosOperateType.切换会员卡. A found summary card is expanded into a
        /// full card through MemberApi.GetMemberCardById, marked as an account login and passed
        /// through CheckMemberLogin, which may clear it again.
        /// </summary>
        private async Task SearchMember()
        {
            await Invoke(async () =>
            {
                if (memberSearchKey.IsNullOrWhiteSpace())
                {
                    await AlertDialog.ShowErrorMessage("请输入会员卡号或手机号或手机号后4位");
                    return;
                }

                if (!await this.RightVerifyPower(PosOperateType.切换会员卡, 0, ""))
                {
                    return;
                }


                var simpleCard = await UIHelper.SearchMember(this.memberSearchKey, AlertDialog);

                if (simpleCard != null)
                {
                    this.card = await InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        var api = new MemberApi();
                        var data = await api.GetMemberCardById(simpleCard.CardId);
                        return data;
                    });

                    if (this.card != null)
                    {
                        this.memberLoginType = MemberLoginType.账号登录;
                        await this.CheckMemberLogin();
                    }
                }
            });
        }

        /// <summary>
        /// Member lookup from the card reader. A read number goes through the same permission check
        /// and search as SearchMember but is marked as a card-read login. A blank number shows the
        /// device error text when the reader gives one, otherwise a generic read error.
        /// </summary>
        private async Task OnReadCardNo()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var cardNo = ICCardDeviceHelper.Reader(out var deviceError);
                if (!cardNo.IsNullOrWhiteSpace())
                {
                    if (!await this.RightVerifyPower(PosOperateType.切换会员卡, 0, ""))
                    {
                        return;
                    }

                    var simpleCard = await UIHelper.SearchMember(cardNo, AlertDialog);

                    if (simpleCard != null)
                    {
                        await InvokeInLoadingWithLoadingTimer(async () =>
                        {
                            var api = new MemberApi();
                            var data = await api.GetMemberCardById(simpleCard.CardId);
                            this.card = data;

                            this.memberLoginType = MemberLoginType.读卡登录;
                            await this.CheckMemberLogin();
                        });
                    }

                }
                else if (!deviceError.IsNullOrWhiteSpace())
                {
                    await AlertDialog.ShowErrorMessage(deviceError);
                }
                else
                {
                    await AlertDialog.ShowErrorMessage("读卡错误,未读取到卡号");
                }
            }, "读卡中...");

        }

        /// <summary>
        /// When ConsumptionService says this card and login type need a password and no hidden
        /// verification applies, the operator is prompted; a failed prompt clears the card and
        /// login type so no unverified member is sent with the order.
        /// </summary>
        private async Task CheckMemberLogin()
        {
            if (ConsumptionService.IsLoginNeedPassword(this.card, this.memberLoginType, out var hasHideVerify) && !hasHideVerify)
            {
                var verified = await UIHelper.VerifyMemberLogin(AlertDialog, this.card);
                if (!verified)
                {
                    this.card = null;
                    this.memberLoginType = MemberLoginType.None;
                }
            }
        }

        /// <summary>
        /// Clears the member and its login state so the row goes back to the search input and the
        /// order carries no card.
        /// </summary>
        private Task ClearMember()
        {
            this.card = null;
            this.memberHasChecked = false;
            this.memberLoginType = MemberLoginType.None;

            return Task.CompletedTask;
        }


        /// <summary>
        /// Opens the pre-order menu manager full screen with OnlySelect true; only ResultType 1
        /// changes the selection, and the returned id is resolved against this dialog's menu list,
        /// so an unknown id leaves null.
        /// </summary>
        private Task OnSelectPreOrderMenu()
        {
            return Invoke(async () =>
            {
                var param = new DialogCompOption()
                {
                    Title = "",
                    FullScreen = true,
                    Size = Size.ExtraExtraLarge,
                    ModalClass = "m-bs-fullscreen-modal",
                    ComponentParamters = new()
                    {
                        ["OnlySelect"]=true
                    }
                };
                var dialogResult = await AlertDialog.ShowDialog<PreOrderMenuManagerDialog, PreOrderMenuManagerDialogResult>(param);
                if (dialogResult?.ResultType == 1)
                {
                    selectPreOrderMenu = this.preOrderMenus.FirstOrDefault(t => t.Id == dialogResult.SelectMenuId);
                }
            });
        }

        /// <summary>
        /// Guards against double submission: set at the start of OpenTable and cleared only by the
        /// last callback handed to Invoke, so clicks made while a request is running return at
        /// once.
        /// </summary>
        private bool isBusiness = false;
        /// <summary>
        /// Core open-table flow: validate input, build the order, create it and close with a
        /// follow-up action. Validation failures throw MessageException inside Invoke before any
        /// order request is made. The flags only choose the follow-up action, and a later flag
        /// overrides an earlier one: checkGroupCoupon over deposit over gotoDish.
        /// </summary>
        private async Task OpenTable(bool gotoDish, bool deposit = false, bool checkGroupCoupon = false)
        {
            if (isBusiness)
            {
                return;
            }
            isBusiness = true;

            await Invoke(async () =>
            {
                // Banquet orders also need a banquet count and a banquet type; ordinary orders
                // skip both checks.
                if (this.selectedDiningType.Equals("2"))
                {
                    if (this.banquetnum.ToInt() < 1)
                    {
                        throw new MessageException("宴席数必需大于1");
                    }
                    if (this.selectedBanquetType == null)
                    {
                        throw new MessageException("请选择宴席类型");
                    }
                }

                if (this.peopleNumber.ToInt() <= 0)
                {
                    throw new MessageException("请输入人数！");
                }

                // A missing business period maps to id 0, which is rejected here so every order
                // has a period.
                var timeSpanId = this.selectedBussinessTimeSpan?.BusinessTimespanId ?? 0;
                if (timeSpanId == 0)
                {
                    throw new MessageException("请选择市别！");
                }

                // Maps the form to the order request; the waiter, the banquet type and the
                // pre-order menu fall back to 0 or "" when unset, and table sharing falls back to
                // false when OtherParam is null.
                var param = new AddOrderVModel()
                {
                    TableId = this.Table.DiningTableId,
                    PeopleNum = this.peopleNumber.IsNullOrWhiteSpace() ? this.Table.TablePeopleNum : this.peopleNumber.ToInt(0),
                    TableRemark = selectedRemarks.IsNullOrEmpty() ? "" : string.Join(",", this.selectedRemarks.Select(t => t.ReasonName)),
                    TableRemarkExtra = selectedRemarks.IsNullOrEmpty() ? "" : JsonConvert.SerializeObject(this.selectedRemarks.Select(t => new TableRemarkExtraVModel()
                    {
                        Id = t.ReasonId,
                        Name = t.ReasonName,
                    })),
                    WaiterId = this.selectWaiter?.StaffId ?? 0,
                    BusinessTimespanId = timeSpanId,
                    AuthId = LocalData.AuthStaffId,
                    TableCardNo = this.tableCardNo,
                    CreateBy = LocalData.CurrentStaffId,
                    OrderSource = OrderSourceType.开台,
                    PropertyType = OrderPropertyType.堂食,
                    OrderType = OrderType.普通订单,
                    BanquetNum = this.banquetnum.IsNullOrWhiteSpace() ? 1 : this.banquetnum.ToInt(1),
                    IsBanquet = this.selectedDiningType.Equals("2"),
                    MemberCard = this.card,
                    LoginType = this.memberLoginType,
                    HasMemberChecked = memberHasChecked,
                    BanquetTypeId = this.selectedBanquetType?.Id ?? 0,
                    BanquetTypeName = this.selectedBanquetType?.Name ?? "",
                    TableShare=OtherParam?.TableShare ?? false,
                    PreOrderMenuId= selectPreOrderMenu?.Id??0
                };

                // The limit applies to the joined text, commas included: remarks "A" and "BC" give
                // "A,BC", four characters.
                if (param.TableRemark.Length > 200)
                {
                    throw new MessageException("备注不能超过200个字符");
                }

                // The order is created under a loading indicator; the returned id decides whether
                // the dialog closes.
                var orderId = await InvokeInLoadingWithLoadingTimer(async () =>
                {
                    return await OrderService.AddOrderBySingle(param);
                }, "开台中，请稍候...");

                // Only a positive id counts as success; otherwise the dialog stays open with its
                // input intact.
                if (orderId > 0)
                {
                    await InvokeInLoadingWithLoadingTimer(async () =>
                    {
                        // Other screens are told to refresh tables and the local table and order
                        // data is queried again before closing, so the caller sees the new order
                        // state.
                        LocalData.LocalMessage.SendTableRefreshMsg();

                        await TableOrderDataManager.ManaulQuery();

                        OpenTableAfterAction afterAction = OpenTableAfterAction.None;
                        if (gotoDish)
                        {
                            afterAction = OpenTableAfterAction.ToOrderItem;
                        }
                        if (deposit)
                        {
                            afterAction = OpenTableAfterAction.ToOrderItemAndDeposit;
                        }
                        if (checkGroupCoupon)
                        {
                            afterAction = OpenTableAfterAction.ToOrderItemAndCheckGroupCoupon;
                        }

                        await Close(new OpenTableResultVModel()
                        {
                            OrderId = orderId,
                            AfterAction = afterAction
                        });
                    });
                }

            },null, () =>
            {
                isBusiness = false;
                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Draws the whole dialog. The left column holds one row per field, and clicking a row sets
        /// rightShowType. The right column renders the panel for that value: a number keyboard,
        /// staff grid, remark options or business period grid. Optional rows depend on dialog
        /// state: dining type when more than one option remains, banquet count for type "2",
        /// commission staff when the list is not empty, pre-order menu when menus exist.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal ot-modal");
            builder.AddAttribute(2, "data-flag", "OpenTableDialog");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "m-modal__title");
            builder.OpenElement(10, "span");
            // The title gains the table-share prefix only when OtherParam asks for a shared table.
            builder.AddContent(12, OtherParam?.TableShare ?? false ? "拼桌" : "");
            builder.AddMarkupContent(13, "开台");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "m-modal__sub-title");
            builder.OpenElement(18, "span");
            builder.AddContent(20, floorInfo?.FloorName ?? "");
            builder.CloseElement();
            builder.OpenElement(22, "span");
            builder.AddContent(24, Table?.TableName);
            builder.CloseElement();
            builder.OpenElement(26, "span");
            builder.AddContent(28, Table?.TablePeopleNum ?? 0);
            builder.AddMarkupContent(29, "人");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "m-modal__close-btn");
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddMarkupContent(35, "<i class=\"iconfont icon-modal-close\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "m-modal__body ot-modal__body main-body");
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "main-body__cell");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "m-modal-form ot-modal-form");

            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "m-modal-form__item");
            builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { rightShowType = RightShowType.PeopleNum; }));
            builder.AddMarkupContent(50, "<div class=\"m-modal-form__label m-modal-form__label--required\">就餐人数</div>");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "m-modal-form__control");
            builder.OpenComponent<DallalinInput>(54);
            builder.AddComponentParameter(55, "Class", "m-modal-form__dallalin-stepper");
            builder.AddComponentParameter(56, "InputType", DallalinInput.DallalinInputType.Int);
            builder.AddComponentParameter(57, "Max", "999");
            builder.AddComponentParameter(58, "Min", "1");
            builder.AddComponentParameter(59, "ShowButton", true);
            builder.AddComponentParameter(60, "UseInputEvent", true);
            builder.AddComponentParameter(61, "Value", peopleNumber);
            builder.AddComponentParameter(62, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { peopleNumber = value; }));
            builder.AddComponentReferenceCapture(63, value => { peopleNumInput = (DallalinInput)value; });
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // The row click selects the head-count keyboard, but the control area stops click
            // propagation, so choosing a radio button or a banquet type does not change the right
            // panel.
            if (diningTypes.Count > 1)
            {
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "class", "m-modal-form__item ot-modal-form__cus-item");
                builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { rightShowType = RightShowType.PeopleNum; }));
                builder.AddMarkupContent(68, "<div class=\"m-modal-form__label m-modal-form__label--required\">点餐类型</div>");
                builder.OpenElement(69, "div");
                builder.AddAttribute(70, "class", "m-modal-form__control");
                builder.AddEventStopPropagationAttribute(71, "onclick", true);
                builder.OpenComponent<RadioList<string>>(73);
                builder.AddComponentParameter(74, "Class", "m-modal-form__bs-radio-list");
                builder.AddComponentParameter(75, "IsButton", true);
                builder.AddComponentParameter(76, "Items", diningTypes);
                builder.AddComponentParameter(77, "Value", selectedDiningType);
                builder.AddComponentParameter(78, "ValueChanged", EventCallback.Factory.Create<string>(this, async (string value) =>
                {
                    selectedDiningType = value;
                    await AfterDiningTypeChanged();
                }));
                builder.AddComponentParameter(79, "ValueExpression", (Expression<Func<string>>)(() => selectedDiningType));
                builder.CloseComponent();
                // The banquet type tree sits next to the radio buttons and only while the banquet
                // type is chosen.
                if (selectedDiningType.Equals("2"))
                {
                    builder.OpenComponent<SelectTree<BoBookingBanquetTypeInfo>>(80);
                    builder.AddComponentParameter(81, "Class", "m-modal-form__bs-select");
                    builder.AddComponentParameter(82, "Style", "margin-left: 0.75rem;");
                    builder.AddComponentParameter(83, "Items", banquetTypeTrees);
                    builder.AddComponentParameter(84, "PlaceHolder", "请选择类型");
                    builder.AddComponentParameter(85, "Value", selectedBanquetType);
                    builder.AddComponentParameter(86, "ValueChanged", EventCallback.Factory.Create<BoBookingBanquetTypeInfo>(this, (BoBookingBanquetTypeInfo value) => { selectedBanquetType = value; }));
                    builder.AddComponentParameter(87, "ValueExpression", (Expression<Func<BoBookingBanquetTypeInfo>>)(() => selectedBanquetType));
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            if (selectedDiningType.Equals("2"))
            {
                builder.OpenElement(88, "div");
                builder.AddAttribute(89, "class", "m-modal-form__item");
                builder.AddAttribute(90, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { rightShowType = RightShowType.BanquetNum; }));
                builder.AddMarkupContent(92, "<div class=\"m-modal-form__label m-modal-form__label--required\">宴席数</div>");
                builder.OpenElement(93, "div");
                builder.AddAttribute(94, "class", "m-modal-form__control");
                builder.OpenComponent<DallalinInput>(96);
                builder.AddComponentParameter(97, "Class", "m-modal-form__dallalin-stepper");
                builder.AddComponentParameter(98, "InputType", DallalinInput.DallalinInputType.Int);
                builder.AddComponentParameter(99, "Max", "999");
                builder.AddComponentParameter(100, "Min", "1");
                builder.AddComponentParameter(101, "ShowButton", true);
                builder.AddComponentParameter(102, "UseInputEvent", true);
                builder.AddComponentParameter(103, "Value", banquetnum);
                builder.AddComponentParameter(104, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { banquetnum = value; }));
                builder.AddComponentReferenceCapture(105, value => { banquetnumInput = (DallalinInput)value; });
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }

            // With a card loaded, the row shows the member name and encoded mobile plus a clear
            // button; without one, it shows the search input and buttons.
            if (card != null)
            {
                builder.OpenElement(106, "div");
                builder.AddAttribute(107, "class", "m-modal-form__item");
                builder.AddMarkupContent(109, "<div class=\"m-modal-form__label\">会员登录</div>");
                builder.OpenElement(110, "div");
                builder.AddAttribute(111, "class", "m-modal-form__control");
                builder.OpenElement(113, "div");
                builder.AddAttribute(114, "class", "m-modal-form__value");
                builder.AddContent(116, ((CardVModel)card).MemberName + " " + ((CardVModel)card).EncodeMobile);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(118, "div");
                builder.AddAttribute(119, "class", "m-modal-form__suffix");
                builder.OpenElement(121, "button");
                builder.AddAttribute(122, "class", "m-modal-form__suffix-btn");
                builder.AddAttribute(123, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ClearMember)));
                builder.AddMarkupContent(125, "清除");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(126, "div");
                builder.AddAttribute(127, "class", "m-modal-form__item ot-modal-form__item ot-modal-form__item--member");
                builder.AddAttribute(128, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { rightShowType = RightShowType.MemberKey; }));
                builder.AddMarkupContent(130, "<div class=\"m-modal-form__label ot-modal-form__label\"><span>会员登录</span></div>");
                builder.OpenElement(131, "div");
                builder.AddAttribute(132, "class", "m-modal-form__control");
                builder.OpenComponent<DallalinInput>(134);
                builder.AddComponentParameter(135, "Class", "m-modal-form__dallalin-input m-modal-form__dallalin-input--text-right");
                builder.AddComponentParameter(136, "PlaceHolder", "会员卡号/手机号/手机后4位");
                builder.AddComponentParameter(137, "MaxLength", 30);
                builder.AddComponentParameter(138, "ShowClear", true);
                builder.AddComponentParameter(139, "UseInputEvent", true);
                builder.AddComponentParameter(140, "Value", memberSearchKey);
                builder.AddComponentParameter(141, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { memberSearchKey = value; }));
                builder.AddComponentReferenceCapture(142, value => { memberKeyInput = (DallalinInput)value; });
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(144, "div");
                builder.AddAttribute(145, "class", "m-modal-form__suffix");
                builder.OpenElement(147, "button");
                builder.AddAttribute(148, "class", "m-modal-form__suffix-btn");
                builder.AddAttribute(149, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(SearchMember)));
                builder.AddMarkupContent(151, "搜索");
                builder.CloseElement();
                builder.CloseElement();
                // The read-card button appears only when a card reader device is configured.
                if (ICCardDeviceHelper.UsedEntryCardReaderDevice)
                {
                    builder.OpenElement(152, "button");
                    builder.AddAttribute(153, "class", "ot-modal-form__readcard-btn");
                    builder.AddAttribute(154, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnReadCardNo)));
                    builder.AddMarkupContent(156, "读卡");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // The commission staff row is hidden when no staff earn consumption commission; the
            // chosen name, or a placeholder, is shown in it.
            if (!commissStaffs.IsNullOrEmpty())
            {
                builder.OpenElement(157, "div");
                builder.AddAttribute(158, "class", "m-modal-form__item");
                builder.AddAttribute(159, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { rightShowType = RightShowType.PushStaff; }));
                builder.AddMarkupContent(161, "<div class=\"m-modal-form__label\">提成人</div>");
                builder.OpenElement(162, "div");
                builder.AddAttribute(163, "class", "m-modal-form__control");
                builder.OpenElement(165, "div");
                builder.AddAttribute(166, "class", selectWaiter == null ? "m-modal-form__placeholder" : "m-modal-form__value");
                builder.AddContent(168, selectWaiter == null ? "请选择" : selectWaiter.StaffDisplayName);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(169, "<i class=\"iconfont icon-deposit-link m-modal-form__arrow-icon\"></i>");
                builder.CloseElement();
            }

            builder.OpenElement(170, "div");
            builder.AddAttribute(171, "class", "m-modal-form__item");
            builder.AddAttribute(172, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { rightShowType = RightShowType.TimeSpan; }));
            builder.AddMarkupContent(174, "<div class=\"m-modal-form__label\">市别</div>");
            builder.OpenElement(175, "div");
            builder.AddAttribute(176, "class", "m-modal-form__control");
            builder.OpenElement(178, "div");
            builder.AddAttribute(179, "class", selectedBussinessTimeSpan == null ? "m-modal-form__placeholder" : "m-modal-form__value");
            builder.AddContent(181, selectedBussinessTimeSpan?.BusinessTimespanName ?? "请选择");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(182, "<i class=\"iconfont icon-deposit-link m-modal-form__arrow-icon\"></i>");
            builder.CloseElement();

            // When OtherParam preset a menu and it was found, clicking the row does nothing, so a
            // menu supplied by the caller cannot be changed here.
            if (!preOrderMenus.IsNullOrEmpty())
            {
                builder.OpenElement(183, "div");
                builder.AddAttribute(184, "class", "m-modal-form__item");
                builder.AddAttribute(185, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() =>
                {
                    if (OtherParam?.PreOrderMenuId > 0 && selectPreOrderMenu != null)
                    {
                        return Task.CompletedTask;
                    }
                    return OnSelectPreOrderMenu();
                })));
                builder.AddMarkupContent(187, "<div class=\"m-modal-form__label\">排菜单</div>");
                builder.OpenElement(188, "div");
                builder.AddAttribute(189, "class", "m-modal-form__control");
                builder.OpenElement(191, "div");
                builder.AddAttribute(192, "class", selectPreOrderMenu == null ? "m-modal-form__placeholder" : "m-modal-form__value");
                builder.AddContent(194, selectPreOrderMenu == null ? "请选择" : selectPreOrderMenu.MenuName);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(195, "<i class=\"iconfont icon-deposit-link m-modal-form__arrow-icon\"></i>");
                builder.CloseElement();
            }

            builder.OpenElement(196, "div");
            builder.AddAttribute(197, "class", "m-modal-form__item");
            builder.AddAttribute(198, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { rightShowType = RightShowType.TableCard; }));
            builder.AddMarkupContent(200, "<div class=\"m-modal-form__label\">台卡号</div>");
            builder.OpenElement(201, "div");
            builder.AddAttribute(202, "class", "m-modal-form__control");
            builder.OpenComponent<DallalinInput>(204);
            builder.AddComponentParameter(205, "Class", "m-modal-form__dallalin-input m-modal-form__dallalin-input--text-right");
            builder.AddComponentParameter(206, "PlaceHolder", "请输入");
            builder.AddComponentParameter(207, "MaxLength", 50);
            builder.AddComponentParameter(208, "ShowClear", true);
            builder.AddComponentParameter(209, "UseInputEvent", true);
            builder.AddComponentParameter(210, "Value", tableCardNo);
            builder.AddComponentParameter(211, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { tableCardNo = value; }));
            builder.AddComponentReferenceCapture(212, value => { tableCardInput = (DallalinInput)value; });
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(214, "div");
            builder.AddAttribute(215, "class", "m-modal-form__item");
            builder.AddAttribute(216, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(SetRightShowTypeRemark)));
            builder.AddMarkupContent(218, "<div class=\"m-modal-form__label\">备注</div>");
            builder.OpenElement(219, "div");
            builder.AddAttribute(220, "class", "m-modal-form__control");
            // The remark row shows the selected remarks joined by commas in their sorted order,
            // the same text that is sent as TableRemark.
            if (selectedRemarks.IsNullOrEmpty())
            {
                builder.AddMarkupContent(222, "<div class=\"m-modal-form__placeholder\">请选择</div>");
            }
            else
            {
                builder.OpenElement(223, "div");
                builder.AddAttribute(224, "class", "m-modal-form__value");
                builder.AddContent(226, string.Join(",", selectedRemarks.Select(t => t.ReasonName)));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(227, "<i class=\"iconfont icon-deposit-link m-modal-form__arrow-icon\"></i>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(229, "div");
            builder.AddAttribute(230, "class", "main-body__cell");
            builder.OpenElement(232, "div");
            builder.AddAttribute(233, "class", "ot-props");
            // Right panel for the active field. The four text-entry kinds share one number
            // keyboard and differ only in their title, while None shows an empty panel.
            switch (rightShowType)
            {
                case RightShowType.PeopleNum:
                case RightShowType.BanquetNum:
                case RightShowType.MemberKey:
                case RightShowType.TableCard:
                    if (rightShowType == RightShowType.PeopleNum)
                    {
                        builder.AddMarkupContent(235, "<div class=\"ot-props__title\">请输入人数</div>");
                    }
                    else if (rightShowType == RightShowType.BanquetNum)
                    {
                        builder.AddMarkupContent(236, "<div class=\"ot-props__title\">请输入席数</div>");
                    }
                    else if (rightShowType == RightShowType.MemberKey)
                    {
                        builder.AddMarkupContent(237, "<div class=\"ot-props__title\">请输入会员卡号/手机号/手机后4位</div>");
                    }
                    else if (rightShowType == RightShowType.TableCard)
                    {
                        builder.AddMarkupContent(238, "<div class=\"ot-props__title\">请输入台卡号</div>");
                    }
                    builder.OpenElement(239, "div");
                    builder.AddAttribute(240, "class", "ot-props__content");
                    builder.OpenComponent<NumberKeyboardCompForSystem>(242);
                    builder.AddComponentParameter(243, "Class", "ot-props__keyboard");
                    builder.AddComponentParameter(244, "BeforSendKey", new Func<Task>(OnBeforSendKey));
                    builder.AddComponentParameter(245, "ClearInput", new Func<Task>(OnClearInput));
                    builder.CloseComponent();
                    builder.CloseElement();
                    break;
                case RightShowType.PushStaff:
                    builder.AddMarkupContent(246, "<div class=\"ot-props__title\">请选择提成人</div>");
                    builder.OpenElement(247, "div");
                    builder.AddAttribute(248, "class", "ot-props__content");
                    builder.OpenElement(250, "div");
                    builder.AddAttribute(251, "class", "ot-grid-options");
                    // Each staff tile is highlighted by comparing StaffId, and a masked mobile
                    // number is shown only when the staff member has one.
                    foreach (var staff in commissStaffs)
                    {
                        var isSelected = selectWaiter?.StaffId == staff.StaffId;
                        builder.OpenElement(253, "div");
                        builder.AddAttribute(254, "class", "ot-grid-options__item " + (isSelected ? "selected" : ""));
                        builder.AddAttribute(255, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectCommissionSaff(staff)));
                        builder.OpenElement(257, "div");
                        builder.AddAttribute(258, "class", "ot-grid-options__text");
                        builder.AddContent(260, staff.StaffDisplayName);
                        builder.CloseElement();
                        if (!staff.Mobile.IsNullOrWhiteSpace())
                        {
                            builder.OpenElement(261, "div");
                            builder.AddAttribute(262, "class", "ot-grid-options__sub-text");
                            builder.AddContent(264, CommonUtil.HideMoblie(staff.Mobile));
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    break;
                case RightShowType.Remark:
                    builder.AddMarkupContent(265, "<div class=\"ot-props__title\">请选择选择或输入自定义桌台备注</div>");
                    builder.OpenElement(266, "div");
                    builder.AddAttribute(267, "class", "ot-props__content");
                    builder.OpenElement(269, "div");
                    builder.AddAttribute(270, "class", "b-reason-options");
                    // A preset remark tile is highlighted when a selected remark has the same
                    // ReasonId, since the lists hold separate objects.
                    foreach (var remark in tableRemarkList)
                    {
                        var isSelected = selectedRemarks.Exists(t => t.ReasonId == remark.ReasonId);
                        builder.OpenElement(272, "div");
                        builder.AddAttribute(273, "class", "b-reason-options__item " + (isSelected ? "selected" : ""));
                        builder.AddAttribute(274, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectRemak(remark)));
                        builder.OpenElement(276, "div");
                        builder.AddAttribute(277, "class", "b-reason-options__text");
                        builder.AddContent(279, remark.ReasonName);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    // The custom remark input is also forced open when there are no preset
                    // remarks, so the panel always offers a way to enter a remark.
                    if (isEditCustomRemark || tableRemarkList.IsNullOrEmpty())
                    {
                        builder.OpenElement(280, "div");
                        builder.AddAttribute(281, "class", "b-reason-input");
                        builder.OpenComponent<DallalinInput>(283);
                        builder.AddComponentParameter(284, "Class", "b-reason-input__dallalin-input");
                        builder.AddComponentParameter(285, "PlaceHolder", "请输入备注");
                        builder.AddComponentParameter(286, "KeyBoardType", KeyBoardType.手写);
                        builder.AddComponentParameter(287, "MaxLength", 50);
                        builder.AddComponentParameter(288, "Value", customRemark);
                        builder.AddComponentParameter(289, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { customRemark = value; }));
                        builder.AddComponentReferenceCapture(290, value => { inputRemarkComp = (DallalinInput)value; });
                        builder.CloseComponent();
                        builder.OpenElement(292, "button");
                        builder.AddAttribute(293, "class", "b-reason-input__btn");
                        builder.AddAttribute(294, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ChangeCustomRemark)));
                        builder.AddMarkupContent(296, "确定");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(297, "div");
                        builder.AddAttribute(298, "class", "b-reason-input");
                        builder.AddAttribute(299, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(SetCustomRemark)));
                        builder.OpenElement(301, "div");
                        builder.AddAttribute(302, "class", customRemark.IsNullOrEmpty() ? "b-reason-input__placeholder" : "b-reason-input__value");
                        builder.AddContent(304, customRemark.IsNullOrEmpty() ? "请输入自定义备注" : customRemark);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    break;
                case RightShowType.TimeSpan:
                    builder.AddMarkupContent(305, "<div class=\"ot-props__title\">请选择市别</div>");
                    builder.OpenElement(306, "div");
                    builder.AddAttribute(307, "class", "ot-props__content");
                    // With no business periods, an empty-state message is shown above an empty
                    // grid, and opening will fail the period check.
                    if (bussinessTimeSpanList.IsNullOrEmpty())
                    {
                        builder.AddMarkupContent(309, "<div class=\"m-empty\"><div class=\"m-empty__text\">当前没有市别，请先创建市别</div></div>");
                    }
                    builder.OpenElement(310, "div");
                    builder.AddAttribute(311, "class", "ot-grid-options");
                    foreach (var bs in bussinessTimeSpanList)
                    {
                        // The selection is compared by id; clicking a tile stores that list
                        // element as the selected period.
                        var isSelected = bs.BusinessTimespanId == selectedBussinessTimeSpan?.BusinessTimespanId;
                        builder.OpenElement(313, "div");
                        builder.AddAttribute(314, "class", "ot-grid-options__item " + (isSelected ? "selected" : ""));
                        builder.AddAttribute(315, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { selectedBussinessTimeSpan = bs; }));
                        builder.OpenElement(317, "div");
                        builder.AddAttribute(318, "class", "ot-grid-options__text");
                        builder.AddContent(320, bs.BusinessTimespanName);
                        builder.CloseElement();
                        builder.OpenElement(322, "div");
                        builder.AddAttribute(323, "class", "ot-grid-options__sub-text");
                        builder.AddContent(325, bs.StartTime.ToStr());
                        builder.AddContent(326, "-");
                        builder.AddContent(327, bs.EndTime.ToStr());
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    break;
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(329, "div");
            builder.AddAttribute(330, "class", "m-modal__footer");
            builder.OpenElement(332, "div");
            builder.AddAttribute(333, "class", "m-modal__btns m-modal__btns--avg");
            builder.OpenElement(335, "button");
            builder.AddAttribute(336, "class", "m-modal__btn m-modal__btn--primary-outlined");
            builder.AddAttribute(337, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddMarkupContent(339, "关闭");
            builder.CloseElement();
            // Follow-up buttons are hidden when OtherParam.OnlyOpenTable is true. The coupon and
            // deposit buttons also need their shop settings equal to 1 in onlineConfig, while the
            // plain open button is always shown.
            if (!(OtherParam?.OnlyOpenTable ?? false) && onlineConfig.ValidateGroupBuyingVoucherWhenOpeningTable == 1)
            {
                builder.OpenElement(340, "button");
                builder.AddAttribute(341, "class", "m-modal__btn m-modal__btn--primary-outlined");
                builder.AddAttribute(342, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OpenTableCheckGroupCoupon)));
                builder.AddMarkupContent(344, "开台并验券");
                builder.CloseElement();
            }
            if (!(OtherParam?.OnlyOpenTable ?? false) && onlineConfig.CollectDepositFirstOnTableOpening == 1)
            {
                builder.OpenElement(345, "button");
                builder.AddAttribute(346, "class", "m-modal__btn m-modal__btn--primary");
                builder.AddAttribute(347, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OpenTableAndDeposit)));
                builder.AddMarkupContent(349, "开台并收押金");
                builder.CloseElement();
            }
            builder.OpenElement(350, "button");
            builder.AddAttribute(351, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(352, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OpenTable)));
            builder.AddMarkupContent(354, "开台");
            builder.CloseElement();
            if (!(OtherParam?.OnlyOpenTable ?? false))
            {
                builder.OpenElement(355, "button");
                builder.AddAttribute(356, "class", "m-modal__btn m-modal__btn--primary");
                builder.AddAttribute(357, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OpenTableAndOrderDish)));
                builder.AddMarkupContent(359, "开台并点单");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Which right panel is shown; only the member names are used by the shown code, so the
        /// numeric values are never compared.
        /// </summary>
        private enum RightShowType
        {
            None = 0,

            PeopleNum =1,

            BanquetNum =2,

            TableCard = 6,

            MemberKey = 3,

            PushStaff = 4,

            TimeSpan = 5,

            Remark =7


        }
        /// <summary>
        /// Starts on the head-count keyboard, so the first keys typed go to the head count.
        /// </summary>
        private RightShowType rightShowType = RightShowType.PeopleNum;

        /// <summary>
        /// Placeholder config until OnInitializedAsync replaces it with the cached shop settings
        /// that the footer buttons read.
        /// </summary>
        ShopSystemConfigVModel onlineConfig = new ShopSystemConfigVModel();


    }
}
