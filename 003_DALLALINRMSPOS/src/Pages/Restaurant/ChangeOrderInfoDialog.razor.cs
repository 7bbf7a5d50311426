/*
 * Edits the header details of one open restaurant order in a modal dialog: guest count, normal or
 * banquet dining with banquet type and count, commission staff, business timespan, table card
 * number and table remarks. OnInitializedAsync copies the current values from the Order parameter
 * and DataCache into private fields. The render methods bind those fields to a left-hand form and
 * a right-hand editing panel, and rightShowType decides which panel is shown. Tapping a form row
 * switches the panel, and the panel's keyboard, grids and remark inputs write back into the same
 * fields. Submit validates the fields, packs them into a ChangeOrderVModel and passes it to the
 * base dialog's Close.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.Consumption;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.Restaurant
{
    /// <summary>
    /// The tree is built by hand in BuildRenderTree and its helpers. Each helper is its own
    /// RenderFragment, so each one numbers its render sequence from 0 independently. The dialog
    /// reads Order throughout with the null-forgiving operator, so Order must be supplied before
    /// initialization.
    /// </summary>
    public class ChangeOrderInfoDialog : BaseDialog<ChangeOrderVModel>
    {

        /// <summary>
        /// Source of every initial value and of TableId on save. OnInitializedAsync, RenderHeader
        /// and Submit dereference it without a null check.
        /// </summary>
        [Parameter]
        public BusinessLogicCommon.OrderAmountLogic.OrderData? Order { get; set; }

        /// <summary>
        /// Only used to decide whether the timespan row is shown: it appears when this logic's main
        /// order has the same Id as Order.
        /// </summary>
        [Parameter]
        public BusinessLogicCommon.OrderAmountLogic.ConsumptionLogic? OrderLogic { get; set; }

        /// <summary>
        /// 服务员集合
        /// </summary>
        List<BootstrapBlazor.Components.SelectedItem> waiterList = null!;
        /// <summary>
        /// 就餐类型集合
        /// </summary>
        List<BootstrapBlazor.Components.SelectedItem> diningTypes = new()
        {
            new BootstrapBlazor.Components.SelectedItem(){Text = "普通",Value="1"},
            new BootstrapBlazor.Components.SelectedItem(){Text = "宴席",Value="2"},
        };
        /// <summary>
        /// 要修改的人数
        /// </summary>
        string peopleNumber = null!;
        /// <summary>
        /// 要修改的服务员
        /// </summary>
        BiStaffInfo? selectWaiter = null;
        /// <summary>
        /// 台卡号
        /// </summary>
        string tableCardNo = null!;
        /// <summary>
        /// 席数
        /// </summary>
        string banquetnum = "1";
        /// <summary>
        /// 餐桌类别，是否是宴席
        /// </summary>
        string selectedDiningType = "1";
        /// <summary>
        /// 宴会类型
        /// </summary>
        List<TreeViewItem<BoBookingBanquetTypeInfo>> banquetTypeTrees = [];
        /// <summary>
        /// Banquet type chosen in the SelectTree. It stays null unless the order was already a
        /// banquet with an active, enabled type or the user picks one. Submit rejects a banquet
        /// order while it is null.
        /// </summary>
        BoBookingBanquetTypeInfo? selectedBanquetType;

        /// <summary>
        /// People Number 的输入组件
        /// </summary>
        private DallalinInput? peopleNumInput;

        /// <summary>
        /// Banquet Number 的输入组件
        /// </summary>
        private DallalinInput? banquetnumInput;
        /// <summary>
        /// 台卡号的输入组件
        /// </summary>
        private DallalinInput? tableCardInput;

        /// <summary>
        /// 要修改的市别
        /// </summary>
        BiBusinessTimespanInfo? selectedBussinessTimeSpan;
        /// <summary>
        /// 市别列表
        /// </summary>
        List<BiBusinessTimespanInfo> bussinessTimeSpanList = [];

        /// <summary>
        /// 桌台备注列表
        /// </summary>
        List<BiReasonInfo> tableRemarkList = [];
        /// <summary>
        /// 选择的备注
        /// </summary>
        List<BiReasonInfo> selectedRemarks = [];
        /// <summary>
        /// 自定义备注
        /// </summary>
        string customRemark = string.Empty;
        /// <summary>
        /// 备注是否处于编辑状态
        /// </summary>
        bool isEditCustomRemark = true;

        /// <summary>
        /// 服务员提成员工列表
        /// </summary>
        List<BiStaffInfo> commissStaffs = [];

        /// <summary>
        /// 当前显示的右侧编辑区域
        /// </summary>
        private RightShowType rightShowType = RightShowType.PeopleNum;

        /// <summary>
        /// OnInitializedAsync
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {

            // All initial state is filled inside the base Invoke wrapper. The fields must be
            // populated before the first render reads them, and Order is dereferenced throughout.
            await Invoke(() =>
            {
                // Commission staff fill the PushStaff grid. An empty result hides the commission
                // row entirely, and it also limits which waiter can be preselected below.
                commissStaffs = DataCache.Instance.GetConsumptionCommissionSaffs();
                //深copy市别集合
                bussinessTimeSpanList = ObjectCopyUtil.DeepCloneByEmit(DataCache.Instance.BusinessTimespans);

                //过滤出有效的TableRemark
                tableRemarkList = ObjectCopyUtil.DeepCloneByEmit(DataCache.Instance.Reasons.Where(t => t.ReasonType == 34).Take(50).ToList());

                // Preselects the order's current timespan in the copied list. The match is by
                // BusinessTimespanId, so a later reference comparison against list items is not
                // needed; RenderProps compares Ids as well. With no match the field stays null and
                // Submit refuses to save until one is picked.
                selectedBussinessTimeSpan = bussinessTimeSpanList.FirstOrDefault(t => t.BusinessTimespanId == Order!.BusinessTimespanId);

                //获取所有服务员的数据
                waiterList = DataCache.Instance.Staffs.Select(t => new BootstrapBlazor.Components.SelectedItem()
                {
                    Text = t.StaffDisplayName,
                    Value = t.StaffId.ToStr()
                }).ToList();
                // Prepends an entry with Value "0" to the waiter list. SearchWaiter returns the
                // whole list, including this entry, when the keyword is blank.
                waiterList.Insert(0, new BootstrapBlazor.Components.SelectedItem() { Text = "无", Value = "0" });
                // The current waiter is looked up only among commission staff. If Order.WaiterId
                // belongs to someone outside that list, selectWaiter stays null and Submit sends
                // WaiterId 0 unless a staff member is chosen.
                selectWaiter = commissStaffs?.FirstOrDefault(t => t.StaffId == Order!.WaiterId);
                //宴会类型树
                var banquetTypes = DataCache.Instance.BookingBanquetTypes;
                // Builds a two-level tree: roots are types with ParentId 0, StatusCode 1 and
                // IsEnable 1. Children are the types whose ParentId is a root's Id and which pass
                // the same status filters. Deeper levels are not included.
                banquetTypeTrees = banquetTypes.Where(x => x.StatusCode == 1 && x.IsEnable == 1).Where(t => t.ParentId == 0).Select(t =>
                {
                    // Children are collected before the root node is created, because the root's
                    // IsDisabled flag depends on whether any children were found.
                    var children = banquetTypes.Where(c => c.ParentId == t.Id && c.StatusCode == 1 && c.IsEnable == 1).Select(c =>
                    {
                        // Child nodes carry only their Text; expansion and disabling are left at
                        // the TreeViewItem defaults.
                        return new TreeViewItem<BoBookingBanquetTypeInfo>(c) { Text = c.Name };
                    }).ToList();

                    // A root that has children is disabled, so the choice is made from its
                    // children. A root without children stays selectable. For example, a root with
                    // two active children shows expanded with both children and cannot itself be
                    // picked.
                    return new TreeViewItem<BoBookingBanquetTypeInfo>(t)
                    {
                        Text = t.Name,
                        IsExpand = true,
                        IsDisabled = !children.IsNullOrEmpty(),
                        Items = children
                    };
                }).ToList();

                // Overwrites the field initializer value "1" with the order's stored banquet count
                // converted to a string for the stepper input.
                banquetnum = Order!.TableBanquetNum.ToStr();
                tableCardNo = Order!.TableCardNo;
                // TableRemarkExtra holds a JSON array of { Id, Name } objects, the same shape
                // Submit writes. It is only parsed when it has content, so a blank value leaves
                // selectedRemarks empty.
                if (!string.IsNullOrWhiteSpace(Order!.TableRemarkExtra))
                {
                    // Deserialization failures are not caught here, so malformed JSON stops
                    // initialization inside Invoke.
                    var remarks = JsonConvert.DeserializeObject<List<TableRemarkExtraVModel>>(Order.TableRemarkExtra);
                    // Restores configured remarks by matching ReasonId against each stored Id.
                    // Only entries present in tableRemarkList, which holds at most the first 50
                    // reasons of type 34, can be restored.
                    selectedRemarks = tableRemarkList.Where(t => remarks!.Any(r => t.ReasonId == r.Id)).ToList();
                    //如果有自定义的备注，且没有配置该备注，则单独加入到Value里面去
                    var customExtra = remarks!.FirstOrDefault(t => t.Id == 0 && !t.Name.IsNullOrWhiteSpace());
                    // An entry with Id 0 and a non-blank Name is the free-text remark. Only the
                    // first such entry is used.
                    if (customExtra != null)
                    {
                        // The custom text is copied into the edit box and also appended to the
                        // selection so it appears in the form summary and is saved again.
                        customRemark = customExtra.Name;
                        // This entry sets only ReasonName, so its ReasonId keeps the type's
                        // default value.
                        selectedRemarks.Add(new BiReasonInfo { ReasonName = customExtra.Name });
                    }
                }
                // An IsBanquet value of 1 switches the dialog into banquet mode and tries to
                // restore the banquet type.
                if (Order.IsBanquet == 1)
                {
                    selectedDiningType = "2";
                    // The type is looked up in the raw cache with the same active and enabled
                    // filters as the tree. A type that is now inactive or disabled gives null,
                    // which forces a new choice before Submit accepts the form.
                    selectedBanquetType = DataCache.Instance.BookingBanquetTypes.Where(x => x.StatusCode == 1 && x.IsEnable == 1).FirstOrDefault(t => t.Id == Order.BanquetType);
                }
                else
                {
                    selectedDiningType = "1";
                }

                // peopleNumber is a string because it binds directly to the DallalinInput Value.
                // Submit converts it back with ToInt.
                peopleNumber = Order!.PeopleNum.ToStr();

                return Task.CompletedTask;
            });

            // Base initialization runs after the dialog state has been filled.
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// OnAfterRenderAsync
        /// </summary>
        /// <param name="firstRender"></param>
        /// <returns></returns>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Only forwards to the base implementation; the dialog does no post-render work of its
            // own.
            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// 桌台类型发生变更后触发事件
        /// </summary>
        /// <returns></returns>
        private Task AfterDiningTypeChanged()
        {
            // Choosing the banquet option ("2") moves the right panel to the banquet count
            // keyboard, so the newly shown count field can be typed into at once. Switching back
            // to "1" leaves the panel as it was.
            if (selectedDiningType.Equals("2"))
            {
                rightShowType = RightShowType.BanquetNum;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// 就餐服务员发生变更后触发事件
        /// </summary>
        /// <returns></returns>
        private Task SelectCommissionSaff(BiStaffInfo staff)
        {
            //第二次点击取消选中
            if (selectWaiter?.StaffId == staff.StaffId)
            {
                // Tapping the already selected staff member again clears the selection. Submit
                // then sends WaiterId 0.
                selectWaiter = null;
            }
            else
            {
                // Selection is by StaffId, so a different object with the same Id counts as the
                // same person on the next tap.
                selectWaiter = staff;
            }
            return Task.CompletedTask;
        }
        /// <summary>
        /// 选择桌台备注
        /// </summary>
        /// <param name="remark"></param>
        /// <returns></returns>
        private Task SelectRemak(BiReasonInfo remark)
        {
            // Toggles a configured remark: present means remove, absent means add. All entries
            // with that ReasonId are removed, so duplicates cannot survive a deselect.
            if (selectedRemarks.Any(t => t.ReasonId == remark.ReasonId))
            {
                selectedRemarks.RemoveAll(t => t.ReasonId == remark.ReasonId);
            }
            else
            {
                selectedRemarks.Add(remark);
            }
            // Sorting by ReasonId descending keeps the custom remark at the end. For example,
            // selected Ids 5, 12 and the custom 0 become 12, 5, 0, and the saved text is joined in
            // that order.
            selectedRemarks = selectedRemarks.OrderByDescending(t => t.ReasonId).ToList();
            return Task.CompletedTask;
        }
        /// <summary>
        ///改变自定义备注
        /// </summary>
        /// <returns></returns>
        private Task ChangeCustomRemark()
        {
            // The typed text is trimmed before use, so surrounding spaces are not saved.
            var newCustomRemark = customRemark.Trim();
            // Any previous custom entry (ReasonId 0) is removed first, so there is never more than
            // one. Confirming an empty box just deletes the custom remark.
            selectedRemarks.RemoveAll(t => t.ReasonId == 0);
            if (!newCustomRemark.IsNullOrWhiteSpace())
            {
                // The new custom remark gets ReasonId 0 explicitly, so a later confirm can find
                // and replace it.
                selectedRemarks.Add(new BiReasonInfo { ReasonId = 0, ReasonName = newCustomRemark });
                selectedRemarks = selectedRemarks.OrderByDescending(t => t.ReasonId).ToList();
            }
            // After confirming, the remark panel shows the text read-only until it is tapped
            // again, unless there are no configured remarks.
            isEditCustomRemark = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Passed to the number keyboard as BeforSendKey. It only acts while the right panel is one
        /// of the three keyboard-driven fields.
        /// </summary>
        private async Task OnBeforSendKey()
        {
            // When the JavaScript function isTextFoucs returns false, the active field is cleared
            // and refocused before the key is delivered. The first keyboard press then replaces
            // the old value instead of being appended to it.
            await Invoke(async () =>
            {
                //只有输入框处于焦点 才往输入框输入数据
                if (rightShowType is RightShowType.PeopleNum or RightShowType.BanquetNum or RightShowType.TableCard)
                {
                    // The JavaScript call is awaited, so the clear below finishes before the
                    // keyboard sends its key.
                    if (!await JSRuntime.InvokeAsync<bool>("isTextFoucs"))
                    {
                        // Clears only the field matching rightShowType. The people and banquet
                        // fields get their text selected, and the table card field gets focus.
                        await OnClearInput();
                    }
                }
            });
        }
        /// <summary>
        /// 清除改变值
        /// </summary>
        /// <returns></returns>
        private async Task OnClearInput()
        {
            // Each case does nothing if its input reference has not been captured yet, which
            // happens when that input is not rendered, such as the banquet count field in normal
            // dining mode.
            switch (rightShowType)
            {
                case RightShowType.BanquetNum:
                    if (banquetnumInput != null)
                    {
                        // The bound value is nulled first. A 10 ms pause then separates that
                        // change from SelectAllTextAsync on the input.
                        banquetnum = null!;
                        await Task.Delay(10);
                        await banquetnumInput.SelectAllTextAsync();
                    }
                    break;
                case RightShowType.PeopleNum:
                    if (peopleNumInput != null)
                    {
                        // Same sequence as the banquet count: clear the bound string, pause 10 ms,
                        // then select all text in the input.
                        peopleNumber = null!;
                        await Task.Delay(10);
                        await peopleNumInput.SelectAllTextAsync();
                    }
                    break;
                case RightShowType.TableCard:
                    if (tableCardInput != null)
                    {
                        // The table card is reset to an empty string rather than null and only
                        // focused, with no pause and no text selection.
                        tableCardNo = string.Empty!;
                        await tableCardInput.FocusAsync();
                    }
                    break;
            }
        }
        /// <summary>
        /// 搜索服务员
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        private List<BootstrapBlazor.Components.SelectedItem> SearchWaiter(string keyword)
        {
            // A blank keyword returns the full prepared waiterList, including the leading Value
            // "0" entry.
            if (keyword.IsNullOrWhiteSpace())
            {
                return waiterList;
            }
            // A non-blank keyword searches all cached staff, not only commission staff, and the
            // result has no Value "0" entry. Matching is case-insensitive against the name, the
            // serial number, or the output of CommonUtil.ToFirstChineseSpell on the name. For
            // example, if that output is "ZSF", the keyword "zs" matches.
            return DataCache.Instance.Staffs
                .Where(staff =>
                    // 匹配服务员姓名
                    (staff.StaffName?.Contains(keyword, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    // 匹配服务员编号
                    (staff.StaffSerial?.Contains(keyword, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    // 匹配姓名拼音首字母
                    (!string.IsNullOrWhiteSpace(staff.StaffName) &&
                     CommonUtil.ToFirstChineseSpell(staff.StaffName)
                        .Contains(keyword, StringComparison.OrdinalIgnoreCase))
                )
                .Select(t => new BootstrapBlazor.Components.SelectedItem()
                {
                    Text = t.StaffDisplayName,
                    Value = t.StaffId.ToStr()
                })
                .ToList();
        }
        /// <summary>
        /// 保存修改
        /// </summary>
        /// <returns></returns>
        public override Task Submit()
        {
            // Validation runs inside Invoke. The first failing check throws a MessageException, so
            // Close is not reached and the dialog stays open with its fields unchanged.
            return Invoke(async () =>
            {
                //验证宴会点餐
                if (selectedDiningType.Equals("2"))
                {
                    // In banquet mode the count must convert to more than 1. For example, "1" or
                    // an empty field is rejected, while "2" passes.
                    if (banquetnum.ToInt() <= 1)
                    {
                        throw new MessageException("宴席数必需大于1");
                    }
                    if (selectedBanquetType == null)
                    {
                        throw new MessageException("请选择宴席类型");
                    }
                }
                // People count must convert to a positive number. A field cleared by the keyboard
                // and left empty fails here.
                if (peopleNumber.ToInt() <= 0)
                {
                    throw new MessageException("请输入人数！");
                }
                // Missing or zero timespan selections both give 0 and are rejected. This applies
                // even when the timespan row is hidden because OrderLogic does not match, in which
                // case only the value preset from Order can satisfy it.
                var businessTimespanId = selectedBussinessTimeSpan?.BusinessTimespanId ?? 0;
                if (businessTimespanId == 0)
                {
                    throw new MessageException("请选择市别！");
                }
                // TableRemark is the joined display text and TableRemarkExtra is the JSON array
                // that OnInitializedAsync parses on the next open. Both are empty strings when
                // nothing is selected. For example, remarks 12 "A" and 0 "B" give "A,B" and
                // [{"Id":12,"Name":"A"},{"Id":0,"Name":"B"}]. Banquet count and type are sent
                // whatever the dining type, and IsBanquet carries the actual choice.
                ChangeOrderVModel view = new()
                {
                    TableId = Order!.TableId,
                    PeopleNum = peopleNumber.ToInt(1),
                    TableRemark = selectedRemarks.IsNullOrEmpty() ? "" : string.Join(",", selectedRemarks.Select(t => t.ReasonName)),
                    TableRemarkExtra = selectedRemarks.IsNullOrEmpty() ? "" : JsonConvert.SerializeObject(selectedRemarks.Select(t => new TableRemarkExtraVModel
                    {
                        Id = t.ReasonId,
                        Name = t.ReasonName
                    })),
                    WaiterId = selectWaiter?.StaffId ?? 0,
                    BusinessTimespanId = businessTimespanId,
                    AuthId = LocalData.AuthStaffId,
                    TableCardNo = tableCardNo,
                    BanquetNum = banquetnum.ToInt(1),
                    BanquetTypeId = selectedBanquetType?.Id ?? 0,
                    BanquetTypeName = selectedBanquetType?.Name ?? "",
                    IsBanquet = selectedDiningType.Equals("2")
                };
                // The limit is checked on the joined text including commas. For example, three
                // names totalling 199 characters plus two commas make 201 and are rejected.
                if (view.TableRemark.Length > 200)
                {
                    throw new MessageException("备注不能超过200个字符");
                }
                // Only a fully validated view model reaches Close, which hands it back as the
                // dialog result through the base dialog.
                await Close(view);
            });
        }

        /// <summary>
        /// 页面布局
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The outer div wraps three separate fragments, so header, body and footer each keep
            // their own sequence numbering.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal coi-modal");
            builder.AddAttribute(2, "data-flag", "ChangeOrderInfoDialog");
            builder.AddContent(3, new RenderFragment(RenderHeader));
            builder.AddContent(4, new RenderFragment(RenderBody));
            builder.AddContent(5, new RenderFragment(RenderFooter));
            builder.CloseElement();
        }

        /// <summary>
        /// 标题栏
        /// </summary>
        /// <param name="builder"></param>
        private void RenderHeader(RenderTreeBuilder builder)
        {
            // The subtitle shows floor, table and guest count from Order as it was passed in, not
            // the edited peopleNumber.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal__header");
            builder.AddMarkupContent(2, "<div class=\"m-modal__title\"><span>修改桌台信息</span></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-modal__sub-title");
            builder.OpenElement(5, "span");
            builder.AddContent(6, Order!.FloorName);
            builder.CloseElement();
            builder.AddContent(7, " ");
            builder.OpenElement(8, "span");
            builder.AddContent(9, Order.TableName);
            builder.CloseElement();
            builder.AddContent(10, " ");
            builder.OpenElement(11, "span");
            builder.AddContent(12, Order.PeopleNum);
            builder.AddContent(13, "人");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__close-btn");
            // The close icon calls the parameterless Close, so no view model is returned and
            // nothing is saved.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddMarkupContent(17, "<i class=\"iconfont icon-modal-close\"></i>");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 主体：左侧表单，右侧编辑区域
        /// </summary>
        /// <param name="builder"></param>
        private void RenderBody(RenderTreeBuilder builder)
        {
            // Two cells side by side: the left holds the form rows and the right holds the panel
            // chosen by rightShowType.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal__body coi-modal__body main-body");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "main-body__cell");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal-form coi-modal-form");
            builder.AddContent(6, new RenderFragment(RenderFormItems));
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "main-body__cell");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "coi-props");
            builder.AddContent(11, new RenderFragment(RenderProps));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 左侧表单项
        /// </summary>
        /// <param name="builder"></param>
        private void RenderFormItems(RenderTreeBuilder builder)
        {
            //就餐人数
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal-form__item");
            // Every form row sets rightShowType on click. That re-renders the right panel, so
            // tapping a row is how the user reaches its editor.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => rightShowType = RightShowType.PeopleNum));
            builder.AddMarkupContent(3, "<div class=\"m-modal-form__label m-modal-form__label--required\">就餐人数</div>");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal-form__control");
            // Guest count stepper, limited to 1–999 as an integer. UseInputEvent pushes each
            // keystroke into peopleNumber through ValueChanged.
            builder.OpenComponent<DallalinInput>(6);
            builder.AddComponentParameter(7, "Class", "m-modal-form__dallalin-stepper");
            builder.AddComponentParameter(8, "InputType", DallalinInput.DallalinInputType.Int);
            builder.AddComponentParameter(9, "Max", "999");
            builder.AddComponentParameter(10, "Min", "1");
            builder.AddComponentParameter(11, "ShowButton", true);
            builder.AddComponentParameter(12, "UseInputEvent", true);
            builder.AddComponentParameter(13, "Value", peopleNumber);
            builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => peopleNumber = value));
            // The captured reference is what OnClearInput uses to select the text after the
            // keyboard clears it.
            builder.AddComponentReferenceCapture(15, input => peopleNumInput = (DallalinInput)input);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // The dining type, banquet type and banquet count rows exist only when
            // Order.GroupSerial is 0. If Order is null, the comparison is false and they are
            // hidden.
            if (Order?.GroupSerial == 0)
            {
                //点餐类型
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "m-modal-form__item");
                // Clicking this row outside the radio buttons brings back the people keyboard,
                // because this row has no editor of its own.
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => rightShowType = RightShowType.PeopleNum));
                builder.AddMarkupContent(19, "<div class=\"m-modal-form__label m-modal-form__label--required\">点餐类型</div>");
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "m-modal-form__control");
                // Stops clicks on the radio buttons and tree from bubbling to the row's onclick,
                // so choosing a dining type does not reset the right panel.
                builder.AddEventStopPropagationAttribute(22, "onclick", true);
                builder.OpenComponent<RadioList<string>>(23);
                builder.AddComponentParameter(24, "class", "m-modal-form__bs-radio-list");
                builder.AddComponentParameter(25, "IsButton", true);
                builder.AddComponentParameter(26, "Items", diningTypes);
                builder.AddComponentParameter(27, "Value", selectedDiningType);
                // The handler sets the value first and then calls AfterDiningTypeChanged, so that
                // method sees the new choice.
                builder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<string>(this, async value =>
                {
                    selectedDiningType = value;
                    await AfterDiningTypeChanged();
                }));
                builder.AddComponentParameter(29, "ValueExpression", (Expression<Func<string>>)(() => selectedDiningType));
                builder.CloseComponent();
                // The banquet type tree appears next to the radios only in banquet mode. Its
                // disabled parent nodes force a choice among their children.
                if (selectedDiningType.Equals("2"))
                {
                    builder.OpenComponent<SelectTree<BoBookingBanquetTypeInfo>>(30);
                    builder.AddComponentParameter(31, "class", "m-modal-form__bs-select");
                    builder.AddComponentParameter(32, "Style", "margin-left: 0.75rem;");
                    builder.AddComponentParameter(33, "Items", banquetTypeTrees);
                    builder.AddComponentParameter(34, "PlaceHolder", "请选择类型");
                    builder.AddComponentParameter(35, "Value", selectedBanquetType);
                    builder.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<BoBookingBanquetTypeInfo>(this, value => selectedBanquetType = value));
                    builder.AddComponentParameter(37, "ValueExpression", (Expression<Func<BoBookingBanquetTypeInfo?>>)(() => selectedBanquetType));
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.CloseElement();

                // The banquet count row appears only in banquet mode. While it is hidden,
                // banquetnumInput is not re-captured, but banquetnum keeps its value.
                if (selectedDiningType.Equals("2"))
                {
                    //宴席数
                    builder.OpenElement(38, "div");
                    builder.AddAttribute(39, "class", "m-modal-form__item");
                    builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => rightShowType = RightShowType.BanquetNum));
                    builder.AddMarkupContent(41, "<div class=\"m-modal-form__label m-modal-form__label--required\">宴席数</div>");
                    builder.OpenElement(42, "div");
                    builder.AddAttribute(43, "class", "m-modal-form__control");
                    builder.OpenComponent<DallalinInput>(44);
                    builder.AddComponentParameter(45, "Class", "m-modal-form__dallalin-stepper");
                    builder.AddComponentParameter(46, "Style", "margin-left: 0.75rem;");
                    builder.AddComponentParameter(47, "InputType", DallalinInput.DallalinInputType.Int);
                    builder.AddComponentParameter(48, "Max", "999");
                    builder.AddComponentParameter(49, "Min", "1");
                    builder.AddComponentParameter(50, "ShowButton", true);
                    builder.AddComponentParameter(51, "UseInputEvent", true);
                    builder.AddComponentParameter(52, "Value", banquetnum);
                    builder.AddComponentParameter(53, "ValueChanged", EventCallback.Factory.Create<string>(this, value => banquetnum = value));
                    // Captured for OnClearInput, which skips the banquet case when this reference
                    // is null.
                    builder.AddComponentReferenceCapture(54, input => banquetnumInput = (DallalinInput)input);
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }

            // Hidden when no commission staff are cached. In that case selectWaiter can only be
            // null, because it is looked up in the same list.
            if (!commissStaffs.IsNullOrEmpty())
            {
                //提成人
                builder.OpenElement(55, "div");
                builder.AddAttribute(56, "class", "m-modal-form__item");
                builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => rightShowType = RightShowType.PushStaff));
                builder.AddMarkupContent(58, "<div class=\"m-modal-form__label\">提成人</div>");
                builder.OpenElement(59, "div");
                builder.AddAttribute(60, "class", "m-modal-form__control");
                // Shows the placeholder when no staff member is selected, otherwise the selected
                // staff's display name.
                if (selectWaiter == null)
                {
                    builder.AddMarkupContent(61, "<div class=\"m-modal-form__placeholder\">[请选择]</div>");
                }
                else
                {
                    builder.OpenElement(62, "div");
                    builder.AddAttribute(63, "class", "m-modal-form__value");
                    builder.AddContent(64, selectWaiter.StaffDisplayName);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(65, "<i class=\"iconfont icon-deposit-link m-modal-form__arrow-icon\"></i>");
                builder.CloseElement();
            }

            // The timespan row is shown only when OrderLogic is set and its main order is this
            // Order. Order is dereferenced here only after the OrderLogic null test.
            if (OrderLogic != null && OrderLogic.MainOrder.Order.Id == Order!.Id)
            {
                //市别
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "class", "m-modal-form__item");
                builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => rightShowType = RightShowType.TimeSpan));
                builder.AddMarkupContent(69, "<div class=\"m-modal-form__label\">市别</div>");
                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "m-modal-form__control");
                // A selected timespan with an empty name falls back to the placeholder, as if
                // nothing were selected.
                if (selectedBussinessTimeSpan != null && !selectedBussinessTimeSpan.BusinessTimespanName.IsNullOrEmpty())
                {
                    builder.OpenElement(72, "div");
                    builder.AddAttribute(73, "class", "m-modal-form__value");
                    builder.AddContent(74, selectedBussinessTimeSpan.BusinessTimespanName);
                    builder.CloseElement();
                }
                else
                {
                    builder.AddMarkupContent(75, "<div class=\"m-modal-form__placeholder\">[请选择]</div>");
                }
                builder.CloseElement();
                builder.AddMarkupContent(76, "<i class=\"iconfont icon-deposit-link m-modal-form__arrow-icon\"></i>");
                builder.CloseElement();
            }

            //台卡号
            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "m-modal-form__item");
            builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => rightShowType = RightShowType.TableCard));
            builder.AddMarkupContent(80, "<div class=\"m-modal-form__label\">台卡号</div>");
            builder.OpenElement(81, "div");
            builder.AddAttribute(82, "class", "m-modal-form__control");
            // Table card input, limited to 50 characters with a clear button. Its value is saved
            // as typed, with no validation in Submit.
            builder.OpenComponent<DallalinInput>(83);
            builder.AddComponentParameter(84, "Class", "m-modal-form__dallalin-input m-modal-form__dallalin-input--text-right");
            builder.AddComponentParameter(85, "PlaceHolder", "请输入");
            builder.AddComponentParameter(86, "MaxLength", 50);
            builder.AddComponentParameter(87, "ShowClear", true);
            builder.AddComponentParameter(88, "UseInputEvent", true);
            builder.AddComponentParameter(89, "Value", tableCardNo);
            builder.AddComponentParameter(90, "ValueChanged", EventCallback.Factory.Create<string>(this, value => tableCardNo = value));
            builder.AddComponentReferenceCapture(91, input => tableCardInput = (DallalinInput)input);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            //备注
            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "m-modal-form__item");
            builder.AddAttribute(94, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => rightShowType = RightShowType.Remark));
            builder.AddMarkupContent(95, "<div class=\"m-modal-form__label\">备注</div>");
            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "m-modal-form__control");
            // The summary joins selected remark names with commas, in the same order Submit saves
            // them.
            if (selectedRemarks.IsNullOrEmpty())
            {
                builder.AddMarkupContent(98, "<div class=\"m-modal-form__placeholder\">[请选择]</div>");
            }
            else
            {
                builder.OpenElement(99, "div");
                builder.AddAttribute(100, "class", "m-modal-form__value");
                builder.AddContent(101, string.Join(",", selectedRemarks.Select(t => t.ReasonName)));
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(102, "<i class=\"iconfont icon-deposit-link m-modal-form__arrow-icon\"></i>");
            builder.CloseElement();
        }

        /// <summary>
        /// 右侧编辑区域
        /// </summary>
        /// <param name="builder"></param>
        private void RenderProps(RenderTreeBuilder builder)
        {
            // Renders nothing for None. The dialog starts on PeopleNum, so the guest count
            // keyboard shows first.
            switch (rightShowType)
            {
                case RightShowType.PeopleNum:
                case RightShowType.BanquetNum:
                case RightShowType.TableCard:
                    // Only the title differs between the three keyboard cases; they share one
                    // number keyboard wired to OnBeforSendKey and OnClearInput.
                    if (rightShowType == RightShowType.PeopleNum)
                    {
                        builder.AddMarkupContent(0, "<div class=\"coi-props__title\">请输入人数</div>");
                    }
                    else if (rightShowType == RightShowType.BanquetNum)
                    {
                        builder.AddMarkupContent(1, "<div class=\"coi-props__title\">请输入席数</div>");
                    }
                    else if (rightShowType == RightShowType.TableCard)
                    {
                        builder.AddMarkupContent(2, "<div class=\"coi-props__title\">请输入台卡号</div>");
                    }
                    builder.OpenElement(3, "div");
                    builder.AddAttribute(4, "class", "coi-props__content");
                    builder.OpenComponent<NumberKeyboardCompForSystem>(5);
                    builder.AddComponentParameter(6, "Class", "coi-props__keyboard");
                    // The keyboard calls BeforSendKey before each key and ClearInput on its clear
                    // action. Both act on whichever field rightShowType selects at that moment.
                    builder.AddComponentParameter(7, "BeforSendKey", new Func<Task>(OnBeforSendKey));
                    builder.AddComponentParameter(8, "ClearInput", new Func<Task>(OnClearInput));
                    builder.CloseComponent();
                    builder.CloseElement();
                    break;
                case RightShowType.PushStaff:
                    builder.AddMarkupContent(9, "<div class=\"coi-props__title\">请选择提成人</div>");
                    builder.OpenElement(10, "div");
                    builder.AddAttribute(11, "class", "coi-props__content");
                    builder.OpenElement(12, "div");
                    builder.AddAttribute(13, "class", "coi-grid-options");
                    // One tile per commission staff member. The tile matching selectWaiter by
                    // StaffId gets the "selected" class.
                    foreach (var staff in commissStaffs)
                    {
                        var isSelected = selectWaiter?.StaffId == staff.StaffId;
                        builder.OpenElement(14, "div");
                        builder.AddAttribute(15, "class", "coi-grid-options__item " + (isSelected ? "selected" : ""));
                        // The closure captures this iteration's staff, so each tile toggles its
                        // own person through SelectCommissionSaff.
                        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectCommissionSaff(staff)));
                        builder.OpenElement(17, "div");
                        builder.AddAttribute(18, "class", "coi-grid-options__text");
                        builder.OpenComponent<TextEllipsis>(19);
                        builder.AddComponentParameter(20, "Lines", 2);
                        builder.AddComponentParameter(21, "FullText", staff.StaffDisplayName);
                        builder.AddAttribute(22, "ChildContent", (RenderFragment)(child => child.AddContent(0, staff.StaffDisplayName)));
                        builder.CloseComponent();
                        builder.CloseElement();
                        // The mobile line is shown only when a number exists, and it is passed
                        // through CommonUtil.HideMoblie before display.
                        if (!staff.Mobile.IsNullOrWhiteSpace())
                        {
                            builder.OpenElement(23, "div");
                            builder.AddAttribute(24, "class", "coi-grid-options__sub-text");
                            builder.AddContent(25, CommonUtil.HideMoblie(staff.Mobile));
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    break;
                case RightShowType.Remark:
                    builder.AddMarkupContent(26, "<div class=\"coi-props__title\">请选择选择或输入自定义桌台备注</div>");
                    builder.OpenElement(27, "div");
                    builder.AddAttribute(28, "class", "coi-props__content");
                    builder.OpenElement(29, "div");
                    builder.AddAttribute(30, "class", "b-reason-options");
                    // Only configured remarks get tiles. The custom remark (ReasonId 0) is edited
                    // in the input below, not here.
                    foreach (var remark in tableRemarkList)
                    {
                        var isSelected = selectedRemarks.Exists(t => t.ReasonId == remark.ReasonId);
                        builder.OpenElement(31, "div");
                        builder.AddAttribute(32, "class", "b-reason-options__item " + (isSelected ? "selected" : ""));
                        // Each tile toggles its own remark through SelectRemak, which also
                        // re-sorts the selection.
                        builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectRemak(remark)));
                        builder.OpenElement(34, "div");
                        builder.AddAttribute(35, "class", "b-reason-options__text");
                        builder.AddContent(36, remark.ReasonName);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    // The editable box is shown while editing, and always when there are no
                    // configured remarks, so a custom remark can still be entered.
                    if (isEditCustomRemark || tableRemarkList.IsNullOrEmpty())
                    {
                        builder.OpenElement(37, "div");
                        builder.AddAttribute(38, "class", "b-reason-input");
                        builder.OpenComponent<DallalinInput>(39);
                        builder.AddComponentParameter(40, "Class", "b-reason-input__dallalin-input");
                        builder.AddComponentParameter(41, "PlaceHolder", "请输入备注");
                        builder.AddComponentParameter(42, "MaxLength", 50);
                        builder.AddComponentParameter(43, "ShowClear", true);
                        // Requests the handwriting keyboard for free-text remarks, unlike the
                        // number keyboard used elsewhere.
                        builder.AddComponentParameter(44, "KeyBoardType", WinForms.Controls.KeyBoardType.手写);
                        builder.AddComponentParameter(45, "Value", customRemark);
                        builder.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => customRemark = value));
                        builder.CloseComponent();
                        builder.OpenElement(47, "button");
                        builder.AddAttribute(48, "class", "b-reason-input__btn");
                        // The confirm button commits customRemark into selectedRemarks. Typing
                        // alone only changes customRemark, so unconfirmed text is not saved unless
                        // it was loaded at open.
                        builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ChangeCustomRemark)));
                        builder.AddContent(50, "确定");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(51, "div");
                        builder.AddAttribute(52, "class", "b-reason-input");
                        // Tapping the read-only line reopens the editable box with the current
                        // text.
                        builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => isEditCustomRemark = true));
                        builder.OpenElement(54, "div");
                        builder.AddAttribute(55, "class", customRemark.IsNullOrEmpty() ? "b-reason-input__placeholder" : "b-reason-input__value");
                        builder.AddContent(56, customRemark.IsNullOrEmpty() ? "请输入自定义备注" : customRemark);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    break;
                case RightShowType.TimeSpan:
                    builder.AddMarkupContent(57, "<div class=\"coi-props__title\">请选择市别</div>");
                    builder.OpenElement(58, "div");
                    builder.AddAttribute(59, "class", "coi-props__content");
                    builder.OpenElement(60, "div");
                    builder.AddAttribute(61, "class", "coi-props__grid");
                    // The empty message is shown in place of tiles when no timespans are cached.
                    // Submit then cannot pass, since the selection stays null.
                    if (bussinessTimeSpanList.IsNullOrEmpty())
                    {
                        builder.AddMarkupContent(62, "<div class=\"m-empty\"><div class=\"m-empty__text\">当前没有市别，请先创建市别</div></div>");
                    }
                    builder.OpenElement(63, "div");
                    builder.AddAttribute(64, "class", "coi-grid-options");
                    foreach (var timeSpan in bussinessTimeSpanList)
                    {
                        // Selection is compared by BusinessTimespanId, matching how
                        // OnInitializedAsync picked the initial timespan.
                        var isSelected = timeSpan.BusinessTimespanId == selectedBussinessTimeSpan?.BusinessTimespanId;
                        builder.OpenElement(65, "div");
                        builder.AddAttribute(66, "class", "coi-grid-options__item " + (isSelected ? "selected" : ""));
                        // Tapping a tile sets the timespan directly; tapping it again does not
                        // clear it, unlike the staff tiles.
                        builder.AddAttribute(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => selectedBussinessTimeSpan = timeSpan));
                        builder.OpenElement(68, "div");
                        builder.AddAttribute(69, "class", "coi-grid-options__text");
                        builder.AddContent(70, timeSpan.BusinessTimespanName);
                        builder.CloseElement();
                        builder.OpenElement(71, "div");
                        builder.AddAttribute(72, "class", "coi-grid-options__sub-text");
                        // The subtitle shows the timespan's range as StartTime-EndTime in their
                        // ToStr form.
                        builder.AddContent(73, timeSpan.StartTime.ToStr());
                        builder.AddContent(74, "-");
                        builder.AddContent(75, timeSpan.EndTime.ToStr());
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    break;
            }
        }

        /// <summary>
        /// 底部按钮
        /// </summary>
        /// <param name="builder"></param>
        private void RenderFooter(RenderTreeBuilder builder)
        {
            // Two equal-width buttons: the left calls the parameterless Close and discards the
            // edits, and the right runs Submit.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal__footer");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-modal__btns m-modal__btns--avg");
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "class", "m-modal__btn m-modal__btn--primary-outlined");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddContent(7, "关闭");
            builder.CloseElement();
            builder.OpenElement(8, "button");
            builder.AddAttribute(9, "class", "m-modal__btn m-modal__btn--primary");
            // Submit is wrapped as an onclick callback. Its validation errors are thrown inside
            // Invoke, which leaves the dialog open.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
            builder.AddContent(11, "保存");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 枚举 右侧当前内容
        /// </summary>
        private enum RightShowType
        {
            /// <summary>
            /// 无右侧内容
            /// </summary>
            None,
            /// <summary>
            /// 就餐人数
            /// </summary>
            PeopleNum,
            /// <summary>
            /// 宴席数
            /// </summary>
            BanquetNum,
            /// <summary>
            /// 提成员工
            /// </summary>
            PushStaff = 4,
            /// <summary>
            /// 市别
            /// </summary>
            TimeSpan,
            /// <summary>
            /// 台卡号
            /// </summary>
            TableCard,
            /// <summary>
            /// 备注
            /// </summary>
            Remark
        }
    }
}
