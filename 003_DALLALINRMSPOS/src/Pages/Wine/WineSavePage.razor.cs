/*
 * Runs a wine-deposit screen: a left form collects the depositor's name, phone, remark and two
 * print switches, and a right table lists the items to deposit, each with its own expiry and
 * storage location. Expiry and location options come from lists that SearchWineLab loads at start
 * and reloads whenever a picker dialog reports a change. Leaving the phone field looks up the
 * member. ConfirmDeposit validates the form and calls RightVerifyPower; when no member id is known
 * it registers one through fast card opening. It then submits the deposit, optionally prints a
 * ticket, clears the items and raises OnSaveSuccess. All page state sits in private fields that
 * the render tree binds two-way, so every handler reads the current input values.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Wine;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels.Wine;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Wine;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common.SnowFlake;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Wine;

/// <summary>
/// 酒水寄存
/// </summary>
public class WineSavePage : BasePage
{
    /// <summary>
    /// Attribute name that is added without a value to every element this page builds, and is also
    /// written literally inside each markup string, so all rendered elements carry the same marker.
    /// If it changes, every markup string must change with it, or those elements will no longer
    /// match the others.
    /// </summary>
    private const string ScopeAttribute = "b-6v95s00okx";

    /// <summary>
    /// Rows shown in the table and sent as DishItems on confirm. The page edits this list in place
    /// through remove, clear and batch assignment, so the list object passed in by the parent
    /// changes as well.
    /// </summary>
    [Parameter]
    public List<WineSaveDishItemViewModel> WineSaveDishItems { get; set; } = [];

    /// <summary>
    /// Raised only after a successful save, once the item list has been cleared, with the new order
    /// id and the phone that was used.
    /// </summary>
    [Parameter]
    public EventCallback<(long wineSaveOrderId, string customerPhone)> OnSaveSuccess { get; set; }

    /// <summary>
    /// Initial values that are copied into CustomerPhone and CustomerName once, in
    /// OnInitializedAsync, so later parameter updates do not overwrite what the user has typed.
    /// </summary>
    [Parameter]
    public string SendCustomerPhone { get; set; }
    [Parameter]
    public string SendCustomerName { get; set; }

    /// <summary>
    /// Phone bound to the phone input and checked against the same 11-digit pattern in both
    /// GetMemberInfo and ConfirmDeposit.
    /// </summary>
    private string CustomerPhone { get; set; }

    private string CustomerName { get; set; }
    /// <summary>
    /// Member id that GetMemberInfo found or fast card opening created. Zero means no member is
    /// known, which makes ConfirmDeposit register one.
    /// </summary>
    private long _memberId { get; set; }
    /// <summary>
    /// Set at the very start of each GetMemberInfo call, even one that returns early on a blank or
    /// malformed phone. ConfirmDeposit runs its own lookup only while this is still false.
    /// </summary>
    private bool _isSearchMember;

    /// <summary>
    /// 打印
    /// </summary>
    private bool IsPrintWineSaveOrder { get; set; } = true;

    /// <summary>
    /// 寄存场景
    /// </summary>
    public WineDishScene UseScenario { get; set; }

    /// <summary>
    /// 备注
    /// </summary>
    public string Remark { get; set; }


    /// <summary>
    /// 打印标签
    /// </summary>
    private bool IsPrintLabel { get; set; } = true;

    /// <summary>
    /// Store-wide option lists. The pickers show them in batch mode and for any row that has no
    /// LabItems or LocationItems of its own.
    /// </summary>
    private List<WineExpiredLabParamModel> ExpiredLabItems { get; set; } = [];
    private List<WineLocationParamModel> LocationItems { get; set; } = [];

    /// <summary>
    /// Copies the incoming parameters into the page's fields first, so the inputs start prefilled,
    /// and then loads the expiry and location option lists.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        CustomerPhone = SendCustomerPhone;
        CustomerName = SendCustomerName;
        await SearchWineLab();
        await base.OnInitializedAsync();
    }

    private async Task SearchWineLab()
    {
        // Fetches both option lists with a default parameter model and replaces the current lists
        // as a whole, so any picker opened afterwards shows the fresh sets. The fetch runs under
        // the loading indicator.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            var response = await new WineApi().GetWinLabAsync(new WineLabParamModel());
            ExpiredLabItems = response.ExpiredLabItems;
            LocationItems = response.LocationItems;
        });
    }

    private async Task ShowAddItemDialog(WineDishScene useScenario)
    {
        // The scenario is recorded before the picker opens. The header wording, the colour class
        // of the continue-adding button and the IsCorss flag sent on confirm all follow the last
        // scenario chosen here.
        UseScenario = useScenario;
        var dialogParam = new DialogCompOption
        {
            Title = "",
            Size = Size.ExtraExtraLarge,
            FullScreen = true,
            ModalClass = "m-bs-fullscreen-modal",
            ComponentParamters = new Dictionary<string, object>
            {
                ["WineSaveDishItems"] = WineSaveDishItems,
                ["UseScenario"] = UseScenario
            }
        };
        // The dialog receives the page's own list instance. Its returned list is not read here, so
        // the table shows whatever WineSaveDishItems holds at the next render.
        await AlertDialog.ShowDialog<AddWineItemDialog, List<WineSaveDishItemViewModel>>(dialogParam);
    }

    private async Task GetMemberInfo()
    {
        _isSearchMember = true;
        // A blank phone ends the lookup silently and leaves _memberId unchanged.
        if (CustomerPhone.IsNullOrWhiteSpace())
        {
            return;
        }

        // Accepts exactly 11 digits that start with 1 and have 3 to 9 as the second digit. For
        // example, an 11-digit value starting with 12 fails here and shows the format error.
        if (Regex.IsMatch(CustomerPhone, @"^1[3-9]\d{9}$") == false)
        {
            await AlertDialog.ShowErrorMessage("手机号格式错误");
            return;
        }

        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // Reset before the call, so a phone with no member ends with 0 rather than the id
            // found for a previous phone.
            _memberId = 0;
            var response = await new MemberApi().SearchMemberByMobile(CustomerPhone);
            if (response != null)
            {
                _memberId = response.MemberId;
                // A name the user has already typed is kept; the member's name fills the field
                // only when it is blank.
                CustomerName = CustomerName.IsNullOrWhiteSpace() ? response.MemberName : CustomerName;
            }
        });
    }


    private async Task RemoveItem(WineSaveDishItemViewModel item)
    {
        // The Contains check skips rows that are no longer in the list, and the explicit re-render
        // runs only when a row was actually removed.
        if (WineSaveDishItems.Contains(item))
        {
            WineSaveDishItems.Remove(item);
            StateHasChanged();
        }

        // Returns a completed task so the method fits the async delegate used by the row's delete
        // button.
        await Task.CompletedTask;
    }

    private async Task RemoveAll()
    {
        // Clears in place. The EventCallback that calls this method re-renders the component when
        // it completes, so the table switches to the empty state.
        WineSaveDishItems.Clear();
        await Task.CompletedTask;
    }

    private async Task ShowExpiredLabDialog(WineSaveDishItemViewModel? item)
    {
        // A null item means batch mode. When the target has no LabItems of its own, the dialog
        // lists the store-wide ExpiredLabItems and shows an add button. A row that has its own
        // LabItems sees only those, with no add button. The row's current choice, or an empty
        // model, is passed as the preselection.
        var dialogParam = new DialogCompOption
        {
            Title = "选择有效期",
            Size = Size.Large,
            FullScreen = false,
            ComponentParamters = new Dictionary<string, object>
            {
                ["CanShowAddButton"] = (item?.LabItems?.Count ?? 0) == 0,
                ["DisplayDays"] = (item?.LabItems?.Count ?? 0) == 0 ? ExpiredLabItems : item?.LabItems,
                ["SelectedExpiredLab"] = item?.SelectedExpiredLab ?? new WineExpiredLabParamModel()
            }
        };
        // The dialog returns whether the options changed and which entry was picked. An Id of 0
        // means nothing was picked, so no row is touched.
        var (refreshLab, selectedExpiredLab) = await AlertDialog.ShowDialog<WineExpiredDayDialog, (bool, WineExpiredLabParamModel)>(dialogParam);
        if (selectedExpiredLab.Id > 0)
        {
            if (item == null)
            {
                // Batch assignment skips rows that carry their own LabItems, so their restricted
                // choices are kept.
                WineSaveDishItems.ForEach(x =>
                {
                    if (x.LabItems.Count == 0)
                    {
                        x.SelectedExpiredLab = selectedExpiredLab;
                        // Expiry counts from the moment of picking, on the local clock: a 30-day
                        // entry picked at 10:00 gives 10:00 thirty days later. Picking again
                        // recomputes the expiry from the new moment.
                        x.ExpireTime = DateTime.Now.AddDays(selectedExpiredLab.Day);
                    }
                });
            }
            else
            {
                item.SelectedExpiredLab = selectedExpiredLab;
                item.ExpireTime = DateTime.Now.AddDays(selectedExpiredLab.Day);
            }
        }

        // Reloads the store-wide lists after the selection has been applied, so the next picker
        // shows any options added in the dialog.
        if (refreshLab)
        {
            await SearchWineLab();
        }
    }

    private async Task ShowLocationDialog(WineSaveDishItemViewModel? item)
    {
        // Same flow as the expiry picker, using the row's own LocationItems when it has any and
        // the store-wide LocationItems otherwise. A location carries no derived time value.
        var dialogParam = new DialogCompOption
        {
            Title = "选择寄存位置",
            Size = Size.Large,
            FullScreen = false,
            ComponentParamters = new Dictionary<string, object>
            {
                ["CanShowAddButton"] = (item?.LocationItems?.Count ?? 0) == 0,
                ["DisplayLocations"] = (item?.LocationItems?.Count ?? 0) == 0 ? LocationItems : item?.LocationItems,
                ["SelectedLocation"] = item?.SelectedLocation ?? new WineLocationParamModel(),
            }
        };
        var (refreshLab, selectedLocation) = await AlertDialog.ShowDialog<WineLocationDialog, (bool, WineLocationParamModel)>(dialogParam);

        // An Id of 0 means no location was picked, so no row changes.
        if (selectedLocation.Id > 0)
        {
            if (item == null)
            {
                // In batch mode, rows with their own LocationItems keep their current location.
                WineSaveDishItems.ForEach(x =>
                {
                    if (x.LocationItems.Count == 0)
                    {
                        x.SelectedLocation = selectedLocation;
                    }
                });
            }
            else
            {
                item.SelectedLocation = selectedLocation;
            }

        }
        // Refreshes the store-wide option lists when the dialog reports a change.
        if (refreshLab)
        {
            await SearchWineLab();
        }
    }

    private async Task ConfirmDeposit()
    {
        // The checks run in a fixed order, and each failure shows one message and stops: phone
        // present, phone format, name present, at least one row, and an expiry on every row.
        // Location is not required.
        if (string.IsNullOrWhiteSpace(CustomerPhone))
        {
            await AlertDialog.ShowErrorMessage("请输入寄存人电话");
            return;
        }

        if (Regex.IsMatch(CustomerPhone, @"^1[3-9]\d{9}$") == false)
        {
            await AlertDialog.ShowErrorMessage("手机号格式错误");
            return;
        }

        if (string.IsNullOrWhiteSpace(CustomerName))
        {
            await AlertDialog.ShowErrorMessage("请输入寄存人姓名");
            return;
        }

        if (WineSaveDishItems.Count == 0)
        {
            await AlertDialog.ShowErrorMessage("请先选择商品");
            return;
        }

        // Id 0 is the empty default, so any row without a chosen expiry blocks the deposit.
        if (WineSaveDishItems.Any(x => x.SelectedExpiredLab.Id == 0))
        {
            await AlertDialog.ShowErrorMessage("请先选择寄存天数");
            return;
        }

        // The permission check comes after all form checks, so it runs only for a complete form; a
        // false result stops without further messages here.
        if (!await RightVerifyPower(PosOperateType.WineSave))
        {
            return;
        }

        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // Runs the lookup only when none has happened yet, for example when the phone was
            // prefilled and the field was never left.
            if (!_isSearchMember)
            {
                await GetMemberInfo();
            }
            // Still no member: register one with the typed name and phone, and print the opening
            // card before taking its id.
            if (_memberId == 0)
            {
                try
                {
                    //自动开卡
                    var autoOpenCardParam = new FastOpenCardParamModel
                    {
                        MemberName = CustomerName,
                        Mobile = CustomerPhone
                    };
                    var memberInfo = await new MemberApi().FastOpenCard(autoOpenCardParam);
                    await new PrintService().PrintMemberOpenCard(memberInfo);
                    _memberId = memberInfo.MemberId;
                }
                catch (Exception ex)
                {
                    await AlertDialog.ShowErrorMessage($"注册会员失败:{ex.Message}");
                    // This return leaves only the lambda, but nothing follows the lambda, so the
                    // deposit is not submitted when registration or card printing throws.
                    return;
                }
            }
            // IsCorss is 1 for CrossShop and 0 for any other scenario. BusinessNo is a new
            // snowflake id string on every confirmation. DishItems is the page's own list
            // instance, not a copy.
            var param = new WineSaveParamModel
            {
                MemberId = _memberId,
                CustomerName = CustomerName,
                CustomerPhone = CustomerPhone,
                Remark = Remark,
                DishItems = WineSaveDishItems,
                IsCorss = UseScenario == WineDishScene.CrossShop ? 1 : 0,
                BusinessNo = SnowFlakeUtil.GetIdStr(),
            };



            try
            {
                var result = await new WineService().WineSaveAsync(param);
                // A null result or a zero order id counts as failure and stops before printing,
                // clearing or the callback.
                if (result == null || result.WineSaveOrderId == 0)
                {
                    await AlertDialog.ShowErrorMessage("商品寄存失败");
                    return;
                }
                if (IsPrintWineSaveOrder)
                {
                    try
                    {
                        await OnPrint(param, result);
                    }
                    catch (Exception printEx)
                    {
                        // The deposit is already saved, so a print error is only logged and the
                        // success flow continues.
                        LogUtil.Error($"打印存酒单失败", printEx);
                    }
                }

                // Printing happens before the list is cleared because param.DishItems is this same
                // list; clearing it first would print a ticket with no items.
                await AlertDialog.ShowInfoMessage("商品寄存成功");
                WineSaveDishItems.Clear();
                // Subscribers receive the saved order id and the phone that was used, after the
                // list has already been emptied.
                await OnSaveSuccess.InvokeAsync((result.WineSaveOrderId, CustomerPhone));
            }
            catch (Exception ex)
            {
                // Any exception from the save, the message or the callback ends up here; it shows
                // a generic message and logs the details.
                await AlertDialog.ShowErrorMessage($"商品寄存失败");
                LogUtil.Error($"商品寄存失败", ex);
            }
        });
    }

    private async Task OnPrint(WineSaveParamModel param, WinSaveResponseModel responseModel)
    {
        // Builds one ticket from the submitted param and the returned order number, queues it as a
        // WineSave print task, then calls BatchSaveRecord.
        var printService = new PrintService();

        // CreatedOn keeps only the date while OperatorTime includes seconds. Both come from the
        // local clock at print time, not from the server's save result.
        WineSavePrintModel printModel = new WineSavePrintModel()
        {
            WineSaveOrderNumber = responseModel.WineSaveOrderNumber,
            CustomerName = param.CustomerName,
            CustomerPhone = param.CustomerPhone,
            Remark = param.Remark,
            OperatorName = ServiceContext.Current.User.DisplayName,
            CreatedOn = DateTime.Now.ToString("yyyy-MM-dd"),
            OperatorTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            Dishs = new List<WineSaveDishPrintModel>()
        };
        param.DishItems.ForEach(item =>
        {
            // The spec is added in parentheses when present, so dish A with spec B becomes A(B);
            // without a spec the plain name is used.
            var dishNameWithSpec = item.SpecName.IsNullOrWhiteSpace() ? item.DishName : $"{item.DishName}({item.SpecName})";
            // Rows with IsOutSide equal to 1 get the [外] prefix placed before the name and spec.
            dishNameWithSpec = item.IsOutSide == 1 ? $"[外]{dishNameWithSpec}" : dishNameWithSpec;
            // Opening-bottle rows print their rate description instead of a count. A whole-bottle
            // row with SaveQuantity 2 and unit 瓶 prints 2/瓶.
            string operateQuantity = item.IsSaleAsOpeningBottle == 1 ? item.QuantityRateDesc : item.SaveQuantity.ToString();
            printModel.Dishs.Add(new WineSaveDishPrintModel()
            {
                DishName = dishNameWithSpec,
                OperateQuantity = operateQuantity + "/" + item.UnitName,
                ExpireTime = item.ExpireTime.ToString("yyyy-MM-dd")
            });
        });
        // The ticket is queued first, and BatchSaveRecord runs only after that call completes.
        await printService.AddTicketPrintTask(printModel, PrintTicketType.WineSave);

        await printService.BatchSaveRecord();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals tied to each position in this method, and the
        // renderer uses them to match elements between renders. Each branch needs its own numbers,
        // and none may be computed or reused. Every OpenElement or OpenComponent must be closed in
        // reverse order.
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "page m-page");
        builder.AddAttribute(2, "data-flag", "WineSavePage");
        builder.AddAttribute(3, ScopeAttribute);
        builder.OpenElement(4, "section");
        builder.AddAttribute(5, "class", "main-layout");
        builder.AddAttribute(6, ScopeAttribute);

        // 左侧：寄存人信息
        builder.OpenElement(7, "section");
        builder.AddAttribute(8, "class", "main-layout__left");
        builder.AddAttribute(9, ScopeAttribute);
        builder.OpenElement(10, "section");
        builder.AddAttribute(11, "class", "depositor-info-panel");
        builder.AddAttribute(12, ScopeAttribute);
        builder.AddMarkupContent(13, "<div class=\"depositor-info-panel__header\" b-6v95s00okx><div class=\"depositor-info-panel__title-label\" b-6v95s00okx>填写寄存人信息</div>\r\n                    <div class=\"depositor-info-panel__title-control\" b-6v95s00okx><div class=\"depositor-info-panel__title-value\" b-6v95s00okx>非会员顾客存酒，系统将自动注册会员</div></div></div>\r\n\r\n                ");
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "depositor-info-panel__body");
        builder.AddAttribute(16, ScopeAttribute);
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "depositor-info-panel__body-content");
        builder.AddAttribute(19, ScopeAttribute);
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "m-modal-form depositor-form");
        builder.AddAttribute(22, ScopeAttribute);

        // 顾客姓名
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "m-modal-form__item depositor-form__item");
        builder.AddAttribute(25, ScopeAttribute);
        builder.AddMarkupContent(26, "<div class=\"m-modal-form__label m-modal-form__label--required\" b-6v95s00okx>顾客姓名</div>\r\n                                ");
        builder.OpenElement(27, "div");
        builder.AddAttribute(28, "class", "m-modal-form__control");
        builder.AddAttribute(29, ScopeAttribute);
        // Two-way binding: Value shows CustomerName and ValueChanged writes each new value back
        // into it.
        builder.OpenComponent<DallalinInput>(30);
        builder.AddComponentParameter(31, "Class", "\r\n                                            m-modal-form__dallalin-input \r\n                                            m-modal-form__dallalin-input--text-right\r\n                                        ");
        builder.AddComponentParameter(32, "InputType", DallalinInput.DallalinInputType.Text);
        builder.AddComponentParameter(33, "PlaceHolder", "请输入存酒顾客姓名");
        builder.AddComponentParameter(34, "ShowClear", true);
        builder.AddComponentParameter(35, "UseInputEvent", true);
        builder.AddComponentParameter(36, "Value", CustomerName);
        builder.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CustomerName = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(38, "\r\n                            ");

        // 手机号码
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "m-modal-form__item depositor-form__item");
        builder.AddAttribute(41, ScopeAttribute);
        builder.AddMarkupContent(42, "<div class=\"m-modal-form__label m-modal-form__label--required\" b-6v95s00okx>手机号码</div>\r\n                                ");
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "m-modal-form__control");
        builder.AddAttribute(45, ScopeAttribute);
        builder.OpenComponent<DallalinInput>(46);
        builder.AddComponentParameter(47, "Class", "\r\n                                            m-modal-form__dallalin-stepper \r\n                                            m-modal-form__dallalin-stepper--text-right \r\n                                            m-modal-form__dallalin-stepper--input\r\n                                        ");
        builder.AddComponentParameter(48, "InputType", DallalinInput.DallalinInputType.Number);
        builder.AddComponentParameter(49, "MaxLength", 15);
        builder.AddComponentParameter(50, "PlaceHolder", "请输入存酒顾客手机号码");
        builder.AddComponentParameter(51, "ShowClear", true);
        builder.AddComponentParameter(52, "KeyBoardType", KeyBoardType.数字);
        builder.AddComponentParameter(53, "ShowKeyBoard", true);
        // Leaving the phone field runs the member lookup, which can fill a blank name and sets
        // _memberId.
        builder.AddComponentParameter(54, "onblur", EventCallback.Factory.Create<FocusEventArgs>(this, GetMemberInfo));
        builder.AddComponentParameter(55, "Value", CustomerPhone);
        builder.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CustomerPhone = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(57, "\r\n                            ");

        // 存酒备注
        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "m-modal-form__item depositor-form__item");
        builder.AddAttribute(60, ScopeAttribute);
        builder.AddMarkupContent(61, "<div class=\"m-modal-form__label\" b-6v95s00okx>存酒备注</div>\r\n                                ");
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "m-modal-form__control");
        builder.AddAttribute(64, ScopeAttribute);
        builder.OpenComponent<DallalinInput>(65);
        builder.AddComponentParameter(66, "Class", "\r\n                                            m-modal-form__dallalin-input \r\n                                            m-modal-form__dallalin-input--text-right\r\n                                        ");
        builder.AddComponentParameter(67, "InputType", DallalinInput.DallalinInputType.Text);
        builder.AddComponentParameter(68, "PlaceHolder", "可输入存酒备注信息");
        builder.AddComponentParameter(69, "ShowClear", true);
        builder.AddComponentParameter(70, "UseInputEvent", true);
        builder.AddComponentParameter(71, "Value", Remark);
        builder.AddComponentParameter(72, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Remark = value));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(73, "\r\n                            ");

        // 打印存酒单
        builder.OpenElement(74, "div");
        builder.AddAttribute(75, "class", "m-modal-form__item depositor-form__item");
        builder.AddAttribute(76, ScopeAttribute);
        builder.AddMarkupContent(77, "<div class=\"m-modal-form__label\" b-6v95s00okx>打印存酒单</div>\r\n                                ");
        builder.OpenElement(78, "div");
        builder.AddAttribute(79, "class", "m-modal-form__control");
        builder.AddAttribute(80, ScopeAttribute);
        builder.OpenComponent<Switch>(81);
        builder.AddComponentParameter(82, "Value", IsPrintWineSaveOrder);
        builder.AddComponentParameter(83, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => IsPrintWineSaveOrder = value));
        // ValueExpression points at the same property that Value and ValueChanged read and write.
        builder.AddComponentParameter(84, "ValueExpression", (Expression<Func<bool>>)(() => IsPrintWineSaveOrder));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(85, "\r\n                            ");

        // 打印标签
        builder.OpenElement(86, "div");
        builder.AddAttribute(87, "class", "m-modal-form__item depositor-form__item");
        builder.AddAttribute(88, ScopeAttribute);
        builder.AddMarkupContent(89, "<div class=\"m-modal-form__label\" b-6v95s00okx>打印标签</div>\r\n                                ");
        builder.OpenElement(90, "div");
        builder.AddAttribute(91, "class", "m-modal-form__control");
        builder.AddAttribute(92, ScopeAttribute);
        builder.OpenComponent<Switch>(93);
        builder.AddComponentParameter(94, "Value", IsPrintLabel);
        builder.AddComponentParameter(95, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => IsPrintLabel = value));
        builder.AddComponentParameter(96, "ValueExpression", (Expression<Func<bool>>)(() => IsPrintLabel));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(97, "\r\n                    ");

        // 确认存酒
        builder.OpenElement(98, "div");
        builder.AddAttribute(99, "class", "depositor-info-panel__body-btns");
        builder.AddAttribute(100, ScopeAttribute);
        builder.OpenElement(101, "button");
        builder.AddAttribute(102, "class", "m-btn m-btn--lg m-btn--primary depositor-info-panel__submit-btn");
        // The only path that submits a deposit; all validation and member registration happen
        // inside ConfirmDeposit.
        builder.AddAttribute(103, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ConfirmDeposit));
        builder.AddAttribute(104, ScopeAttribute);
        builder.AddMarkupContent(105, "确认存酒");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(106, "\r\n\r\n        ");

        // 右侧：寄存商品
        builder.OpenElement(107, "section");
        builder.AddAttribute(108, "class", "main-layout__right");
        builder.AddAttribute(109, ScopeAttribute);
        builder.OpenElement(110, "section");
        builder.AddAttribute(111, "class", "wine-items-panel");
        builder.AddAttribute(112, ScopeAttribute);
        builder.OpenElement(113, "div");
        builder.AddAttribute(114, "class", "wine-items-panel__header");
        builder.AddAttribute(115, ScopeAttribute);
        // A null list and an empty list both show the placeholder title.
        if (WineSaveDishItems?.Any() != true)
        {
            builder.AddMarkupContent(116, "<div class=\"wine-items-panel__title\" b-6v95s00okx>请添加商品</div>");
        }
        else
        {
            builder.OpenElement(117, "div");
            builder.AddAttribute(118, "class", "wine-items-panel__title");
            builder.AddAttribute(119, ScopeAttribute);
            builder.AddMarkupContent(120, "已选");
            // The scenario's description provides the middle word of both the title and the button
            // text.
            builder.AddContent(121, UseScenario.GetDescription());
            builder.AddMarkupContent(122, "商品");
            builder.CloseElement();
            builder.AddMarkupContent(123, "\r\n                        ");
            builder.OpenElement(124, "button");
            // The modifier class uses the enum member name, which matches the fixed ThisShop and
            // CrossShop modifiers on the empty-state buttons.
            builder.AddAttribute(125, "class", "m-btn m-btn--md m-btn--primary b-wine-dish-btn-type-color b-wine-dish-btn-type-color--" + UseScenario.ToString());
            // Adds more items in the current scenario; the other scenario can only be chosen from
            // the empty state.
            builder.AddAttribute(126, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowAddItemDialog(UseScenario)));
            builder.AddAttribute(127, ScopeAttribute);
            builder.AddMarkupContent(128, "继续添加");
            builder.AddContent(129, UseScenario.GetDescription());
            builder.AddMarkupContent(130, "商品");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(131, "\r\n                \r\n                ");
        builder.OpenElement(132, "div");
        builder.AddAttribute(133, "class", "wine-items-panel__body");
        builder.AddAttribute(134, ScopeAttribute);
        if (WineSaveDishItems?.Any() == true)
        {
            // Incremented before each use, so the rows are numbered from 1.
            int rowNumber = 0;
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "wine-items-panel__body-top");
            builder.AddAttribute(137, ScopeAttribute);
            builder.OpenElement(138, "div");
            builder.AddAttribute(139, "class", "table-tools");
            builder.AddAttribute(140, ScopeAttribute);
            builder.OpenElement(141, "div");
            builder.AddAttribute(142, "class", "table-tools__summerry");
            builder.AddAttribute(143, ScopeAttribute);

            // 整瓶商品
            builder.OpenElement(144, "div");
            builder.AddAttribute(145, "class", "table-tools__text");
            builder.AddAttribute(146, ScopeAttribute);
            builder.AddMarkupContent(147, "<span b-6v95s00okx>整瓶商品</span>\r\n                                        ");
            builder.OpenElement(148, "span");
            builder.AddAttribute(149, "class", "table-tools__text-number");
            builder.AddAttribute(150, ScopeAttribute);
            // Counts distinct dish names among whole-bottle rows. Two rows of the same dish with
            // quantities 2 and 3 count as 1 kind.
            builder.AddContent(151, WineSaveDishItems.Where(x => x.IsSaleAsOpeningBottle == 0).DistinctBy(x => x.DishName).Count());
            builder.CloseElement();
            builder.AddMarkupContent(152, "\r\n                                        ");
            builder.AddMarkupContent(153, "<span b-6v95s00okx>种，</span>");
            builder.AddMarkupContent(154, "<span b-6v95s00okx>数量</span>\r\n                                        ");
            builder.OpenElement(155, "span");
            builder.AddAttribute(156, "class", "table-tools__text-number ");
            builder.AddAttribute(157, ScopeAttribute);
            // Sums SaveQuantity over the whole-bottle rows; the example above gives 5.
            builder.AddContent(158, WineSaveDishItems.Where(x => x.IsSaleAsOpeningBottle == 0).Sum(x => x.SaveQuantity));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(159, "\r\n                                    ");

            // 开瓶商品
            builder.OpenElement(160, "div");
            builder.AddAttribute(161, "class", "table-tools__text");
            builder.AddAttribute(162, ScopeAttribute);
            builder.AddMarkupContent(163, "<span b-6v95s00okx>开瓶商品</span>");
            builder.OpenElement(164, "span");
            builder.AddAttribute(165, "class", "table-tools__text-number");
            builder.AddAttribute(166, ScopeAttribute);
            // For opening-bottle rows only the number of distinct dish names is shown, with no
            // quantity total.
            builder.AddContent(167, WineSaveDishItems.Where(x => x.IsSaleAsOpeningBottle == 1).DistinctBy(x => x.DishName).Count());
            builder.CloseElement();
            builder.AddMarkupContent(168, "<span b-6v95s00okx>种</span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(169, "\r\n                                ");

            // 批量操作
            builder.OpenElement(170, "div");
            builder.AddAttribute(171, "class", "table-tools__btns");
            builder.AddAttribute(172, ScopeAttribute);
            builder.OpenElement(173, "button");
            builder.AddAttribute(174, "class", "m-btn m-btn--xs m-btn--primary-outlined");
            // Passing null puts the picker in batch mode, which applies the choice to every row
            // without its own options.
            builder.AddAttribute(175, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowExpiredLabDialog(null)));
            builder.AddAttribute(176, ScopeAttribute);
            builder.AddMarkupContent(177, "批量选择有效期");
            builder.CloseElement();
            builder.AddMarkupContent(178, "\r\n                                    ");
            builder.OpenElement(179, "button");
            builder.AddAttribute(180, "class", "m-btn m-btn--xs m-btn--primary-outlined");
            builder.AddAttribute(181, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowLocationDialog(null)));
            builder.AddAttribute(182, ScopeAttribute);
            builder.AddMarkupContent(183, "批量选择存酒位置");
            builder.CloseElement();
            builder.AddMarkupContent(184, "\r\n                                    ");
            builder.OpenElement(185, "button");
            builder.AddAttribute(186, "class", "m-btn m-btn--xs m-btn--default");
            builder.AddAttribute(187, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveAll));
            builder.AddAttribute(188, ScopeAttribute);
            builder.AddMarkupContent(189, "清空");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // 商品表格
            builder.OpenElement(190, "div");
            builder.AddAttribute(191, "class", "wine-items-panel__body-middle");
            builder.AddAttribute(192, ScopeAttribute);
            builder.OpenElement(193, "div");
            builder.AddAttribute(194, "class", "m-table m-table--h-100  m-table--layout-fixed wine-save-table j-mouse-x-scroll j-mouse-y-scroll");
            builder.AddAttribute(195, ScopeAttribute);
            builder.OpenElement(196, "table");
            builder.AddAttribute(197, ScopeAttribute);
            builder.AddMarkupContent(198, "<thead b-6v95s00okx><tr b-6v95s00okx><th b-6v95s00okx>行号</th>\r\n                                            <th b-6v95s00okx>商品名称</th>\r\n                                            <th b-6v95s00okx>存酒数量</th>\r\n                                            <th b-6v95s00okx>单位</th>\r\n                                            <th b-6v95s00okx>有效期</th>\r\n                                            <th b-6v95s00okx>存放位置</th>\r\n                                            <th class=\"m-table__sticky-right\" b-6v95s00okx>操作</th></tr></thead>\r\n\r\n                                    ");
            builder.OpenElement(199, "tbody");
            builder.AddAttribute(200, ScopeAttribute);
            // foreach declares a fresh variable on each pass, so each lambda below captures its
            // own row, and that row's buttons and inputs act on that row.
            foreach (var item in WineSaveDishItems)
            {
                builder.OpenElement(201, "tr");
                builder.AddAttribute(202, ScopeAttribute);
                builder.OpenElement(203, "td");
                builder.AddAttribute(204, ScopeAttribute);
                builder.AddContent(205, ++rowNumber);
                builder.CloseElement();
                builder.AddMarkupContent(206, "\r\n                                                ");
                builder.OpenElement(207, "td");
                builder.AddAttribute(208, ScopeAttribute);
                builder.AddContent(209, item.DishNameDesc);
                builder.CloseElement();
                builder.AddMarkupContent(210, "\r\n                                                ");
                builder.OpenElement(211, "td");
                builder.AddAttribute(212, ScopeAttribute);
                // Whole-bottle rows get an editable integer stepper bound to SaveQuantityStr.
                // Opening-bottle rows show QuantityRateDesc in a disabled text input.
                if (item.IsSaleAsOpeningBottle == 0)
                {
                    builder.OpenComponent<DallalinInput>(213);
                    builder.AddComponentParameter(214, "Class", "wine-save-table__dallalin-stepper");
                    builder.AddComponentParameter(215, "InputType", DallalinInput.DallalinInputType.Int);
                    builder.AddComponentParameter(216, "ShowButton", true);
                    builder.AddComponentParameter(217, "Value", item.SaveQuantityStr);
                    builder.AddComponentParameter(218, "ValueChanged", EventCallback.Factory.Create<string>(this, value => item.SaveQuantityStr = value));
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<DallalinInput>(219);
                    builder.AddComponentParameter(220, "Class", "wine-save-table__dallalin-input");
                    builder.AddComponentParameter(221, "InputType", DallalinInput.DallalinInputType.Text);
                    builder.AddComponentParameter(222, "IsDisabled", true);
                    builder.AddComponentParameter(223, "ShowButton", true);
                    builder.AddComponentParameter(224, "Value", item.QuantityRateDesc);
                    builder.AddComponentParameter(225, "ValueChanged", EventCallback.Factory.Create<string>(this, value => item.QuantityRateDesc = value));
                    builder.CloseComponent();
                }
                builder.CloseElement();
                builder.AddMarkupContent(226, "\r\n                                                ");
                builder.OpenElement(227, "td");
                builder.AddAttribute(228, ScopeAttribute);
                builder.AddContent(229, item.UnitName);
                builder.CloseElement();
                builder.AddMarkupContent(230, "\r\n                                                ");

                // 有效期
                builder.OpenElement(231, "td");
                builder.AddAttribute(232, ScopeAttribute);
                builder.OpenElement(233, "button");
                // The is-empty class and the 请选择 placeholder both appear while the chosen expiry
                // has no name.
                builder.AddAttribute(234, "class", "wine-save-table__choose-btn " + (item.SelectedExpiredLab.Name.IsNullOrEmpty() ? "is-empty" : ""));
                builder.AddAttribute(235, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowExpiredLabDialog(item)));
                builder.AddAttribute(236, ScopeAttribute);
                if (item.SelectedExpiredLab.Name.IsNullOrEmpty())
                {
                    builder.AddMarkupContent(237, "请选择\r\n");
                }
                else
                {
                    builder.OpenElement(238, "span");
                    builder.AddAttribute(239, ScopeAttribute);
                    builder.AddContent(240, item.SelectedExpiredLab.Name);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(241, "\r\n                                                ");

                // 存放位置
                builder.OpenElement(242, "td");
                builder.AddAttribute(243, ScopeAttribute);
                builder.OpenElement(244, "button");
                // The same empty-state rule applies to the chosen location's name.
                builder.AddAttribute(245, "class", "wine-save-table__choose-btn " + (item.SelectedLocation.Name.IsNullOrEmpty() ? "is-empty" : ""));
                builder.AddAttribute(246, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowLocationDialog(item)));
                builder.AddAttribute(247, ScopeAttribute);
                if (item.SelectedLocation.Name.IsNullOrEmpty())
                {
                    builder.AddMarkupContent(248, "请选择\r\n");
                }
                else
                {
                    builder.OpenElement(249, "span");
                    builder.AddAttribute(250, ScopeAttribute);
                    builder.AddContent(251, item.SelectedLocation.Name);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(252, "\r\n                                                ");

                // 操作
                builder.OpenElement(253, "td");
                builder.AddAttribute(254, "class", "m-table__sticky-right");
                builder.AddAttribute(255, ScopeAttribute);
                builder.OpenElement(256, "button");
                builder.AddAttribute(257, "class", "wine-save-table__btn");
                // Removes only this row, through the Contains guard in RemoveItem.
                builder.AddAttribute(258, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveItem(item)));
                builder.AddAttribute(259, ScopeAttribute);
                builder.AddMarkupContent(260, "<i class=\"iconfont icon-shanchu\" b-6v95s00okx></i>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            // The empty state offers both scenarios. Each button sets UseScenario through
            // ShowAddItemDialog, and that scenario stays in effect while rows exist.
            builder.OpenElement(261, "div");
            builder.AddAttribute(262, "class", "m-empty");
            builder.AddAttribute(263, ScopeAttribute);
            builder.AddMarkupContent(264, "<div class=\"m-empty__text\" b-6v95s00okx>暂无存酒商品，请点击下方按钮添加</div>\r\n\r\n                            ");
            builder.OpenElement(265, "div");
            builder.AddAttribute(266, "class", "empty-btns");
            builder.AddAttribute(267, ScopeAttribute);
            builder.OpenElement(268, "button");
            builder.AddAttribute(269, "class", "empty-btns__btn b-wine-dish-btn-type-color b-wine-dish-btn-type-color--ThisShop");
            builder.AddAttribute(270, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowAddItemDialog(WineDishScene.ThisShop)));
            builder.AddAttribute(271, ScopeAttribute);
            builder.AddMarkupContent(272, "添加本店商品");
            builder.CloseElement();
            builder.AddMarkupContent(273, "\r\n                                ");
            builder.OpenElement(274, "button");
            builder.AddAttribute(275, "class", "empty-btns__btn b-wine-dish-btn-type-color b-wine-dish-btn-type-color--CrossShop");
            builder.AddAttribute(276, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowAddItemDialog(WineDishScene.CrossShop)));
            builder.AddAttribute(277, ScopeAttribute);
            builder.AddMarkupContent(278, "添加跨店商品");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        // Closes, in order, the body div, the items panel, the right section, the main layout and
        // the page section.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
