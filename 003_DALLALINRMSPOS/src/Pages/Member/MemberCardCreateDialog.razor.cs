/*
 * A Blazor dialog that enrolls a member on one card type from the POS and closes with a
 * MemberOpenCardResponse. On init it reads cached member settings to decide whether the current
 * shop's organization needs SMS verification, seeds the request from the CardTypeId and Mobile
 * parameters, and loads card levels and member tags. The mobile is looked up when its field loses
 * focus and again on submit. An existing member is sent toward recharge or offered the current
 * card; otherwise the form is validated, a new member is created and a receipt printed. A
 * System.Timers.Timer drives the SMS resend countdown, and the hand-built render tree binds every
 * control to CreateRequest or to the password and code fields.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.MemberSetting;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Components;
using DALLALIN.RMS.POS.WinForms.Controls;
using System.Linq.Expressions;
using System.Timers;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Member;

/// <summary>
/// The generic argument is the type handed to Close; here it carries the card type, the mobile, the
/// member id and whether the caller should go on to recharge.
/// </summary>
public class MemberCardCreateDialog : BaseDialog<MemberOpenCardResponse>
{
    /// <summary>
    /// Pre-sized for three entries and replaced by a three-item list in OnInitializedAsync; its
    /// Value strings 0, 1 and 2 match the Sex codes that the sex tabs in BuildRenderTree write.
    /// </summary>
    private List<SelectedItem> MemberSexs { get; set; } = new( 3 );
    /// <summary>
    /// Filled only when the card level cache holds levels for CardTypeId; otherwise it stays empty,
    /// so the level select has no options and CardLevelId keeps its default of 0.
    /// </summary>
    private List<SelectedItem> MemberCardLevels { get; set; } = new();
    /// <summary>
    /// Options for the tag multi-select, with each tag value converted to a string; it stays empty
    /// when the tag call returns null or nothing.
    /// </summary>
    private List<SelectedItem> MemberTags { get; set; } = new();

    /// <summary>
    /// The card type being issued. It is copied into CreateRequest at init, filters the card
    /// levels, is matched against an existing member's card types, and is sent in the old-member
    /// open-card request.
    /// </summary>
    [Parameter]
    public long CardTypeId { get; set; }
    /// <summary>
    /// Used only for display, in brackets after the dialog title.
    /// </summary>
    [Parameter]
    public string CardTypeName { get; set; }
    /// <summary>
    /// The starting mobile, copied into CreateRequest once at init; later edits go to
    /// CreateRequest.Mobile, and this parameter is not read again.
    /// </summary>
    [Parameter]
    public string Mobile { get; set; }

    #region 参数

    /// <summary>
    /// Set once at init. When true, the render adds the verification-code row and OnSubmit requires
    /// a code that the server accepts.
    /// </summary>
    private bool _isCheckPhone;
    /// <summary>
    /// Created in OnInitializedAsync before its first await, so it already exists when the first
    /// render reads its fields.
    /// </summary>
    private MemberCardCreateParamModel CreateRequest { get; set; }
    /// <summary>
    /// Optional plain-text consumption password. Only its hash goes into the request, and only when
    /// it is not blank.
    /// </summary>
    private string NewPwd { get; set; }
    /// <summary>
    /// Confirmation entry, compared with NewPwd only when NewPwd is not blank.
    /// </summary>
    private string SurePwd { get; set; }

    /// <summary>
    /// Id of the member found for the current mobile, reset to 0 at each lookup; a value above 0
    /// means the existing-member path applies.
    /// </summary>
    private long OldMemberId { get; set; }
    /// <summary>
    /// Staff member picked through ChoiceStaff; a null value shows as 无 in the footer.
    /// </summary>
    private BiStaffInfo CurStaff { get; set; }

    /// <summary>
    /// 老会员验证码
    /// </summary>
    private string smsCode;

    //计时
    private System.Timers.Timer? _timer;
    //计时时间
    public int CountdownSeconds { get; set; } = 60;

    //倒计时
    private int RemainingSeconds { get; set; }
    //是否已发送短信验证码
    private bool IsSendSMSCode { get; set; }
    /// <summary>
    /// Replaced at init by the cached config; the null-conditional reads there still cover a null
    /// cache entry.
    /// </summary>
    private BusinessSettingConfig _memberConfig = new();

    //样式隔离标识
    private const string ScopeId = "b-ahbaqbd2xs";
    #endregion

    /// <summary>
    /// The steps run in a fixed order: the verification flag and request are set first, then the
    /// option lists are loaded under a loading indicator, then the base initialization runs.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // The cache can yield null, so the next line uses null-conditional access and falls back
        // to no verification.
        _memberConfig = DataCache.Instance.MemberConfig;
        // Example: if the config lists organizations 10 and 20 and the shop's OrgId is 20,
        // verification is required; a null config, a null list or no match gives false.
        _isCheckPhone = _memberConfig?.RegisterPhoneNumberVerifyOrgs?.Any(x => x.OrganizationId == ServiceContext.Current.Shop.OrgId) ?? false;

        // Only the card type and mobile are seeded; every other request field starts at its
        // default until the form binds it.
        CreateRequest = new MemberCardCreateParamModel() { CardTypeId = CardTypeId, Mobile = Mobile };

        // The option lists load inside the loading wrapper, and the lambda returns true once it
        // finishes.
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // The texts are undisclosed, male and female, keyed 0, 1 and 2.
            MemberSexs = new List<SelectedItem>( 3 )
            {
                new() { Text = "保密", Value ="0" },
                new() { Text = "男", Value ="1" },
                new() { Text = "女", Value ="2" }
            };
            //数据来源
            var dataTxts = DataCache.Instance.CardLevels.Where( t => t.CardTypeId == CardTypeId );
            // When no cached level belongs to this card type, the empty list set at declaration
            // stays in place.
            if (dataTxts.Any())
            {
                // Each level becomes an option whose Value is the level id as a string; the
                // Select<long> in the render binds it back to CardLevelId.
                MemberCardLevels = dataTxts.Select( m => new SelectedItem()
                {
                    Text = m.CardLevelName,
                    Value = m.CardLevelId.ToString()
                } ).ToList();
            }

            //获取会员标签
            var tags = await new MemberApi().GetMemberTags();
            // A null or empty tag list leaves MemberTags empty instead of throwing.
            if (tags?.Count > 0)
            {
                MemberTags = tags.ConvertAll( m => new SelectedItem()
                {
                    Text = m.Text,
                    Value = m.Value.ToString()
                } );
            }

            return true;
        } );

        // Runs after the option lists are loaded, so any base initialization sees them already
        // filled.
        await base.OnInitializedAsync();
    }

    #region 唯一手机号验证:是否老会员 

    /// <summary>
    /// 唯一手机号验证:是否老会员 
    /// </summary>
    /// <returns></returns>
    private async Task SearchMemberByMobile()
    {
        // Reset first, so an id from an earlier lookup with a different mobile cannot steer
        // OnSubmit.
        OldMemberId = 0;
        // The default instance is overwritten by the API result, which may be null; in that case
        // OldMemberId stays 0 and memberInfo is never dereferenced below.
        MemberResponse memberInfo = new MemberResponse();
        // A blank mobile returns with OldMemberId at 0, so OnSubmit goes on to its own validation.
        if (CreateRequest.Mobile.IsNullOrWhiteSpace())
        {
            return;
        }

        await InvokeInLoading( async () =>
        {
            memberInfo = await new MemberApi().SearchMemberByMobile( CreateRequest.Mobile );
            if (memberInfo != null)
            {
                OldMemberId = memberInfo.MemberId;
            }
            return true;
        } );

        // Only a positive id counts as an existing member.
        if (OldMemberId > 0)
        {
            // The member already holds this card type. Answering Yes closes the dialog with
            // IsGoRecharge true for that member. Answering No leaves the dialog open, but
            // OldMemberId stays above 0, so a submit stops early.
            if (memberInfo.CardTypes.Exists( m => m.Value == CardTypeId ))
            {
                if (await AlertDialog.ShowConfirm( $"手机号码\"{CreateRequest.Mobile}\"已是会员，是否需要充值", "会员已存在" ) == DialogResult.Yes)
                {
                    await Close( new MemberOpenCardResponse()
                    {
                        CardTypeId = CardTypeId,
                        Mobile = CreateRequest.Mobile,
                        MemberId = memberInfo.MemberId,
                        IsGoRecharge = true
                    } );
                }
            }
            else
            {
                // The member holds other card types. The prompt names the first of them, or shows
                // blank text when there is none, and offers to add the current card.
                var f = memberInfo.CardTypes?.FirstOrDefault();
                if (await AlertDialog.ShowConfirm( $"手机号码\"{CreateRequest.Mobile}\"已是{f?.Text}会员，是否领取当前会员卡", "" ) == DialogResult.Yes)
                {
                    // Adds the current card to the found member, prints, and closes the dialog.
                    await OldMemberOpenCard();
                }
            }
        }

    }

    #endregion

    #region 保存/发卡 

    /// <summary>
    /// 保存/发卡 
    /// </summary>
    private async Task OnSubmit(bool isGoRecharge)
    {
        // The lookup runs again so the decision uses the mobile as it is now, not only as it was
        // at the last blur.
        await SearchMemberByMobile();
        // Any existing member stops the submit here, whatever was answered; the lookup's prompts
        // already handled closing or issuing the card.
        if (OldMemberId > 0)
        {
            //老会员不用提醒创建
            return;
        }
        // The password is optional; both checks below apply only when something other than
        // whitespace was typed.
        if (!NewPwd.IsNullOrWhiteSpace())
        {
            // Length must be exactly 6; for example, 12345 is rejected here before any comparison.
            if (NewPwd.Length != 6)
            {
                await AlertDialog.ShowErrorMessage( "密码必须为6位数" );
                return;
            }
            // Reached only with a non-blank NewPwd, so SurePwd must equal it; 123456 against an
            // empty confirmation fails.
            if (!NewPwd.IsNullOrEmpty() || !SurePwd.IsNullOrEmpty())
            {
                if (NewPwd != SurePwd)
                {
                    await AlertDialog.ShowErrorMessage( "两次输入的密码不一致" );
                    return;
                }
            }

        }
        // Runs only for organizations that need verification; the code must be present and then
        // accepted by the server for this mobile.
        if (_isCheckPhone)
        {
            if (smsCode.IsNullOrEmpty())
            {
                await AlertDialog.ShowErrorMessage( "请输入验证码" );
                return;
            }

            // The code is validated against CreateRequest.Mobile as it is at submit time, so
            // changing the mobile after sending the code makes this check use the new number.
            if (!await new SmsSendApi().ValidMemberVerifyCode( CreateRequest.Mobile, smsCode ))
            {
                await AlertDialog.ShowErrorMessage( "短信验证失败" );
                return;
            }
        }

        // Stays null unless the creation call returns a response, and a null result never reaches
        // Close.
        MemberOpenCardResponse result = null;//默认为关闭弹框

        // The dialog closes only when this call yields true, and the lambda reports true only when
        // a response with a positive CardTypeId came back.
        if (await InvokeInLoading( async () =>
         {
             // OldMemberId is always 0 here because positive ids returned earlier, so this branch
             // always runs.
             if (OldMemberId <= 0)
             {
                 result = await NewMemberOpenCard();
             }

             return result?.CardTypeId > 0;
         } ))
        {
            // The flag comes from the button pressed: 发卡后充值 passes true and 确定发卡 passes false.
            result.IsGoRecharge = isGoRecharge;
            await Close( result );
        }
    }

    /// <summary>
    /// 新会员发卡
    /// </summary>
    private async Task<MemberOpenCardResponse> NewMemberOpenCard()
    {
        //密码优先
        if (!NewPwd.IsNullOrWhiteSpace())
        {
            // The six-digit password is hashed with the merchant code before it is sent; a blank
            // password leaves CreateRequest.Password untouched.
            CreateRequest.Password = SHA256Util.PasswrodEncrypt( NewPwd, ShopConfig.Instance.MerchantCode );
        }

        //发卡结果数据
        var result = await new MemberApi().NewMemberOpenCard( CreateRequest );
        // Printing is awaited before the result is returned, so the dialog closes only after the
        // print call completes.
        await new PrintService().PrintMemberOpenCard( result );

        return result;
    }

    /// <summary>
    /// 老会员开卡
    /// </summary>
    /// <returns></returns>
    private async Task OldMemberOpenCard()
    {
        // This empty response is what the dialog closes with; openCardResult below is used only
        // for printing.
        MemberOpenCardResponse result = new MemberOpenCardResponse();

        if (await InvokeInLoading( async () =>
            {
                //老会员,往老会员里面加会员卡
                if (OldMemberId > 0)
                {
                    // Adds the dialog's card type and the level chosen in the form to the found
                    // member.
                    var openCardResult = await new MemberApi().MemberOpenCard( new MemberOpenCardParamModel()
                    {
                        MemberId = OldMemberId,
                        CardTypeId = CardTypeId,
                        CardLevelId = CreateRequest.CardLevelId
                    } );
                    await new PrintService().PrintMemberOpenCard( openCardResult );
                }
                return true;
            } ))
        {
            // Closes only when the loading wrapper yields true, which the lambda returns once the
            // request and printing finish.
            await Close( result );
        }

    }

    #endregion


    /// <summary>
    /// 切换员工
    /// </summary>
    /// <returns></returns>
    private async Task ChoiceStaff()
    {
        // Passes the current selection and IsContainNull to the chooser; a null result leaves
        // CurStaff unchanged.
        var staff = await AlertDialog.ShowDialog<StaffChooseDialogComp, BiStaffInfo>( new DialogCompOption()
        {
            Title = "业务员选择",
            Size = Size.Medium,
            ComponentParamters = new Dictionary<string, object>()
            {
                ["IsContainNull"] = true,
                ["CurStaff"] = CurStaff
            }
        } );
        if (staff != null)
        {
            CurStaff = staff;
        }
    }

    /// <summary>
    /// 发送注册验证码
    /// </summary>
    /// <returns></returns>
    private async Task OnSendSmsCheckCode()
    {
        // The format is checked locally before any network call, so a malformed or blank mobile
        // never triggers a send.
        if (!RegexUtil.IsValidChineseMobile( CreateRequest.Mobile ))
        {
            await AlertDialog.ShowErrorMessage( "手机号格式不正确" );
            return;
        }
        // The countdown starts only after the send succeeds; on failure an error is shown and the
        // send link stays available.
        await InvokeInLoadingWithLoadingTimer( async () =>
         {
             //发送注册验证码
             if (!await new SmsSendApi().SendMemberVerifyCode( 0, CreateRequest.Mobile ))
             {
                 await AlertDialog.ShowErrorMessage( "发送短信验证码失败" );
                 return;
             }
             StartCountdown();
         } );
    }

    //开始倒计时
    private void StartCountdown()
    {
        // Switches the render from the send link to the disabled countdown text.
        IsSendSMSCode = true;
        // With the default of 60, the text starts at 60s and drops by one each tick.
        RemainingSeconds = CountdownSeconds;
        // Any timer left from an earlier send is stopped before a new one replaces it, so two
        // timers never run together here.
        _timer?.Stop();
        _timer = null;
        // One-second interval with AutoReset, so Elapsed fires repeatedly until StopCountdown
        // stops it.
        _timer = new System.Timers.Timer( 1000 );
        _timer.Elapsed += OnTimerElapsed;
        _timer.AutoReset = true;
        _timer.Start();
    }

    //计时器
    private async void OnTimerElapsed(object sender, ElapsedEventArgs e)
    {
        // Elapsed runs on a thread-pool thread, so the re-render is marshalled through InvokeAsync
        // onto the component's dispatcher.
        RemainingSeconds--;
        await InvokeAsync( StateHasChanged );
        // Starting from 60, the sixtieth tick brings the value to 0 and ends the countdown.
        if (RemainingSeconds <= 0)
        {
            StopCountdown();
        }
    }

    //停止计时
    private void  StopCountdown()
    {
        // The timer is stopped, unhooked and disposed only while it is still running.
        if (_timer?.Enabled == true)
        {
            _timer.Stop();
            _timer.Elapsed -= OnTimerElapsed;
            _timer.Dispose();
            _timer = null;
        }
        // Clearing the flag brings back the send link on the next render, so the code can be
        // requested again.
        IsSendSMSCode = false;
        RemainingSeconds = 0;
        // Not awaited; it only queues the re-render that shows the send link again.
        InvokeAsync( StateHasChanged );
    }

    #region 页面布局

    /// <summary>
    /// Sequence numbers are constants tied to each call site, as Blazor's diffing requires; new
    /// elements need new unique literals, never numbers computed at runtime.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement( 0, "div" );
        builder.AddAttribute( 1, "class", "m-modal card-modal" );
        builder.AddAttribute( 2, "data-flag", "MemberCardCreateDialog" );
        // A value-less attribute that marks the element for scoped CSS; the markup strings below
        // carry the same literal for the same reason.
        builder.AddAttribute( 3, ScopeId );

        //标题栏
        builder.OpenElement( 4, "div" );
        builder.AddAttribute( 5, "class", "m-modal__header card-modal__header" );
        builder.AddAttribute( 6, ScopeId );
        builder.OpenElement( 7, "div" );
        builder.AddAttribute( 8, "class", "m-modal__title card-modal__title" );
        builder.AddAttribute( 9, ScopeId );
        builder.AddMarkupContent( 10, "<span class=\"card-modal__header-title\" b-ahbaqbd2xs>新增会员</span> " );
        builder.OpenElement( 11, "span" );
        builder.AddAttribute( 12, "class", "card-modal__header-card-type" );
        builder.AddAttribute( 13, ScopeId );
        builder.AddContent( 14, "[" );
        builder.AddContent( 15, CardTypeName );
        builder.AddContent( 16, "]" );
        builder.CloseElement();
        builder.AddMarkupContent( 17, " " );
        builder.OpenElement( 18, "div" );
        // The change-card-type control calls Close with no result, so the caller gets no response
        // from it.
        builder.AddAttribute( 19, "onclick", EventCallback.Factory.Create<MouseEventArgs>( this, new Func<Task>( Close ) ) );
        builder.AddAttribute( 20, "class", "card-modal__change-btn" );
        builder.AddAttribute( 21, ScopeId );
        builder.AddMarkupContent( 22, "<span b-ahbaqbd2xs>切换卡类型</span> <i class=\"iconfont icon-convert\" b-ahbaqbd2xs></i>" );
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent( 23, " " );
        builder.OpenElement( 24, "div" );
        builder.AddAttribute( 25, "class", "m-modal__close-btn" );
        // The header close icon also calls Close with no result.
        builder.AddAttribute( 26, "onclick", EventCallback.Factory.Create<MouseEventArgs>( this, new Func<Task>( Close ) ) );
        builder.AddAttribute( 27, ScopeId );
        builder.AddMarkupContent( 28, "<i class=\"iconfont icon-modal-close\" b-ahbaqbd2xs></i>" );
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent( 29, " " );

        //表单
        builder.OpenElement( 30, "div" );
        builder.AddAttribute( 31, "class", "m-modal__body card-modal__body" );
        builder.AddAttribute( 32, ScopeId );
        builder.OpenElement( 33, "div" );
        builder.AddAttribute( 34, "class", "m-modal-form-2" );
        builder.AddAttribute( 35, ScopeId );

        //手机号码
        builder.OpenElement( 36, "div" );
        builder.AddAttribute( 37, "class", "m-modal-form-2__item" );
        builder.AddAttribute( 38, ScopeId );
        builder.AddMarkupContent( 39, "<div class=\"m-modal-form-2__label m-modal-form-2__label--required\" b-ahbaqbd2xs>手机号码</div> " );
        builder.OpenElement( 40, "div" );
        builder.AddAttribute( 41, "class", "m-modal-form-2__control" );
        builder.AddAttribute( 42, ScopeId );
        // Mobile input limited to 11 characters. Losing focus runs SearchMemberByMobile, and each
        // change is written to CreateRequest.Mobile.
        builder.OpenComponent<DallalinInput>( 43 );
        builder.AddComponentParameter( 44, "MaxLength", 11 );
        builder.AddComponentParameter( 45, "Class", "m-modal-form2__dallalin-stepper m-modal-form__dallalin-stepper--input" );
        builder.AddComponentParameter( 46, "InputType", DallalinInput.DallalinInputType.Number );
        builder.AddComponentParameter( 47, "PlaceHolder", "请输入" );
        builder.AddComponentParameter( 48, "UseInputEvent", true );
        builder.AddComponentParameter( 49, "onblur", EventCallback.Factory.Create<FocusEventArgs>( this, SearchMemberByMobile ) );
        builder.AddComponentParameter( 50, "ShowKeyBoard", true );
        builder.AddComponentParameter( 51, "KeyBoardType", KeyBoardType.数字 );
        builder.AddComponentParameter( 52, "Value", CreateRequest.Mobile );
        builder.AddComponentParameter( 53, "ValueChanged", EventCallback.Factory.Create<string>( this, value => CreateRequest.Mobile = value ) );
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent( 54, " " );

        //等级
        builder.OpenElement( 55, "div" );
        builder.AddAttribute( 56, "class", "m-modal-form-2__item" );
        builder.AddAttribute( 57, ScopeId );
        builder.AddMarkupContent( 58, "<div class=\"m-modal-form-2__label\" b-ahbaqbd2xs>等级</div> " );
        builder.OpenElement( 59, "div" );
        builder.AddAttribute( 60, "class", "m-modal-form-2__control" );
        builder.AddAttribute( 61, ScopeId );
        // The options carry level ids as strings, and the selection is bound as a long to
        // CreateRequest.CardLevelId.
        builder.OpenComponent<Select<long>>( 62 );
        builder.AddComponentParameter( 63, "Class", "m-modal-form-2__bs-select" );
        builder.AddComponentParameter( 64, "Items", (IEnumerable<SelectedItem>)MemberCardLevels );
        builder.AddComponentParameter( 65, "Value", CreateRequest.CardLevelId );
        builder.AddComponentParameter( 66, "ValueChanged", EventCallback.Factory.Create<long>( this, value => CreateRequest.CardLevelId = value ) );
        builder.AddComponentParameter( 67, "ValueExpression", (Expression<Func<long>>)(() => CreateRequest.CardLevelId) );
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        //短信验证码
        if (_isCheckPhone)
        {
            builder.OpenElement( 68, "div" );
            builder.AddAttribute( 69, "class", "m-modal-form-2__item" );
            builder.AddAttribute( 70, ScopeId );
            builder.OpenElement( 71, "div" );
            // Inside this block _isCheckPhone is true, so the label always gets the required
            // modifier.
            builder.AddAttribute( 72, "class", "m-modal-form-2__label m-modal-form-2__label--" + (_isCheckPhone ? "required" : "") );
            builder.AddAttribute( 73, ScopeId );
            builder.AddMarkupContent( 74, "验证码" );
            builder.CloseElement();
            builder.AddMarkupContent( 75, " " );
            builder.OpenElement( 76, "div" );
            builder.AddAttribute( 77, "class", "m-modal-form-2__control" );
            builder.AddAttribute( 78, ScopeId );
            builder.OpenElement( 79, "div" );
            builder.AddAttribute( 80, "class", "SMS-container" );
            builder.AddAttribute( 81, ScopeId );
            builder.OpenElement( 82, "div" );
            builder.AddAttribute( 83, "class", "SMS-container__control" );
            builder.AddAttribute( 84, ScopeId );
            builder.OpenComponent<DallalinInput>( 85 );
            builder.AddComponentParameter( 86, "MaxLength", 6 );
            builder.AddComponentParameter( 87, "Class", "m-modal-form2__dallalin-stepper m-modal-form__dallalin-stepper--input SMS-container__dallalin-stepper" );
            builder.AddComponentParameter( 88, "InputType", DallalinInput.DallalinInputType.Number );
            builder.AddComponentParameter( 89, "PlaceHolder", "请输入短信验证码" );
            builder.AddComponentParameter( 90, "ShowKeyBoard", true );
            builder.AddComponentParameter( 91, "ShowClear", true );
            builder.AddComponentParameter( 92, "KeyBoardType", KeyBoardType.数字 );
            builder.AddComponentParameter( 93, "Value", smsCode );
            builder.AddComponentParameter( 94, "ValueChanged", EventCallback.Factory.Create<string>( this, value => smsCode = value ) );
            builder.CloseComponent();
            builder.CloseElement();
            // Until a code is sent, a clickable link calls OnSendSmsCheckCode; during the
            // countdown a disabled span shows the remaining seconds instead.
            if (!IsSendSMSCode)
            {
                builder.OpenElement( 95, "div" );
                builder.AddAttribute( 96, "class", "SMS-container__suffix" );
                builder.AddAttribute( 97, ScopeId );
                builder.OpenElement( 98, "span" );
                builder.AddAttribute( 99, "class", "SMS-container__suffix-text" );
                builder.AddAttribute( 100, "onclick", EventCallback.Factory.Create<MouseEventArgs>( this, OnSendSmsCheckCode ) );
                builder.AddAttribute( 101, ScopeId );
                builder.AddMarkupContent( 102, "获取验证码" );
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement( 103, "div" );
                builder.AddAttribute( 104, "class", "SMS-container__suffix" );
                builder.AddAttribute( 105, ScopeId );
                builder.OpenElement( 106, "span" );
                builder.AddAttribute( 107, "type", "button" );
                builder.AddAttribute( 108, "class", "SMS-container__suffix-text" );
                builder.AddAttribute( 109, "disabled" );
                builder.AddAttribute( 110, ScopeId );
                builder.AddMarkupContent( 111, " 重新发送" );
                builder.AddContent( 112, RemainingSeconds );
                builder.AddMarkupContent( 113, "s " );
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        //性别
        builder.OpenElement( 114, "div" );
        builder.AddAttribute( 115, "class", "m-modal-form-2__item" );
        builder.AddAttribute( 116, ScopeId );
        builder.AddMarkupContent( 117, "<div class=\"m-modal-form-2__label\" b-ahbaqbd2xs>性别</div> " );
        builder.OpenElement( 118, "div" );
        builder.AddAttribute( 119, "class", "m-modal-form-2__control" );
        builder.AddAttribute( 120, ScopeId );
        builder.OpenElement( 121, "div" );
        builder.AddAttribute( 122, "class", "m-modal-form-2__tab-select" );
        builder.AddAttribute( 123, ScopeId );
        builder.OpenElement( 124, "div" );
        // Each tab is marked active when CreateRequest.Sex equals its code, and clicking it sets
        // that code; the event callback triggers a re-render that moves the highlight.
        builder.AddAttribute( 125, "class", "m-modal-form-2__tab-select-item " + (CreateRequest.Sex == 0 ? "active" : "") );
        builder.AddAttribute( 126, "onclick", EventCallback.Factory.Create<MouseEventArgs>( this, () => { CreateRequest.Sex = 0; } ) );
        builder.AddAttribute( 127, ScopeId );
        builder.AddMarkupContent( 128, "保密" );
        builder.CloseElement();
        builder.AddMarkupContent( 129, " " );
        builder.OpenElement( 130, "div" );
        builder.AddAttribute( 131, "class", "m-modal-form-2__tab-select-item " + (CreateRequest.Sex == 1 ? "active" : "") );
        builder.AddAttribute( 132, "onclick", EventCallback.Factory.Create<MouseEventArgs>( this, () => { CreateRequest.Sex = 1; } ) );
        builder.AddAttribute( 133, ScopeId );
        builder.AddMarkupContent( 134, "男" );
        builder.CloseElement();
        builder.AddMarkupContent( 135, " " );
        builder.OpenElement( 136, "div" );
        builder.AddAttribute( 137, "class", "m-modal-form-2__tab-select-item " + (CreateRequest.Sex == 2 ? "active" : "") );
        builder.AddAttribute( 138, "onclick", EventCallback.Factory.Create<MouseEventArgs>( this, () => { CreateRequest.Sex = 2; } ) );
        builder.AddAttribute( 139, ScopeId );
        builder.AddMarkupContent( 140, "女" );
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent( 141, " " );

        //消费密码
        builder.OpenElement( 142, "div" );
        builder.AddAttribute( 143, "class", "m-modal-form-2__item" );
        builder.AddAttribute( 144, ScopeId );
        builder.AddMarkupContent( 145, "<div class=\"m-modal-form-2__label\" b-ahbaqbd2xs>消费密码</div> " );
        builder.OpenElement( 146, "div" );
        builder.AddAttribute( 147, "class", "m-modal-form-2__control" );
        builder.AddAttribute( 148, ScopeId );
        builder.OpenComponent<DallalinInput>( 149 );
        // Six-digit masked entry bound to NewPwd; OnSubmit enforces the length again before the
        // password is hashed.
        builder.AddComponentParameter( 150, "MaxLength", 6 );
        builder.AddComponentParameter( 151, "Class", "m-modal-form2__dallalin-stepper m-modal-form__dallalin-stepper--input" );
        builder.AddComponentParameter( 152, "InputType", DallalinInput.DallalinInputType.Number );
        builder.AddComponentParameter( 153, "IsPassword", true );
        builder.AddComponentParameter( 154, "PlaceHolder", "6位数字组成" );
        builder.AddComponentParameter( 155, "ShowKeyBoard", true );
        builder.AddComponentParameter( 156, "KeyBoardType", KeyBoardType.数字 );
        builder.AddComponentParameter( 157, "Value", NewPwd );
        builder.AddComponentParameter( 158, "ValueChanged", EventCallback.Factory.Create<string>( this, value => NewPwd = value ) );
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent( 159, " " );

        //生日
        builder.OpenElement( 160, "div" );
        builder.AddAttribute( 161, "class", "m-modal-form-2__item" );
        builder.AddAttribute( 162, ScopeId );
        builder.AddMarkupContent( 163, "<div class=\"m-modal-form-2__label\" b-ahbaqbd2xs>生日</div> " );
        builder.OpenElement( 164, "div" );
        builder.AddAttribute( 165, "class", "m-modal-form-2__control" );
        builder.AddAttribute( 166, ScopeId );
        // The nullable picker lets the birthday stay unset, leaving CreateRequest.Birthday null.
        builder.OpenComponent<DateTimePicker<DateTime?>>( 167 );
        builder.AddComponentParameter( 168, "Class", "m-modal-form-2__bs-datetime-picker" );
        builder.AddComponentParameter( 169, "Value", CreateRequest.Birthday );
        builder.AddComponentParameter( 170, "ValueChanged", EventCallback.Factory.Create<DateTime?>( this, value => CreateRequest.Birthday = value ) );
        builder.AddComponentParameter( 171, "ValueExpression", (Expression<Func<DateTime?>>)(() => CreateRequest.Birthday) );
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent( 172, " " );

        //确定消费密码
        builder.OpenElement( 173, "div" );
        builder.AddAttribute( 174, "class", "m-modal-form-2__item" );
        builder.AddAttribute( 175, ScopeId );
        builder.AddMarkupContent( 176, "<div class=\"m-modal-form-2__label\" b-ahbaqbd2xs>确定消费密码</div> " );
        builder.OpenElement( 177, "div" );
        builder.AddAttribute( 178, "class", "m-modal-form-2__control" );
        builder.AddAttribute( 179, ScopeId );
        // Confirmation entry bound to SurePwd, compared with NewPwd only on submit.
        builder.OpenComponent<DallalinInput>( 180 );
        builder.AddComponentParameter( 181, "MaxLength", 6 );
        builder.AddComponentParameter( 182, "Class", "m-modal-form2__dallalin-stepper m-modal-form__dallalin-stepper--input" );
        builder.AddComponentParameter( 183, "InputType", DallalinInput.DallalinInputType.Number );
        builder.AddComponentParameter( 184, "PlaceHolder", "6位数字组成" );
        builder.AddComponentParameter( 185, "ShowKeyBoard", true );
        builder.AddComponentParameter( 186, "IsPassword", true );
        builder.AddComponentParameter( 187, "KeyBoardType", KeyBoardType.数字 );
        builder.AddComponentParameter( 188, "Value", SurePwd );
        builder.AddComponentParameter( 189, "ValueChanged", EventCallback.Factory.Create<string>( this, value => SurePwd = value ) );
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent( 190, " " );

        //会员标签
        builder.OpenElement( 191, "div" );
        builder.AddAttribute( 192, "class", "m-modal-form-2__item" );
        builder.AddAttribute( 193, ScopeId );
        builder.AddMarkupContent( 194, "<div class=\"m-modal-form-2__label\" b-ahbaqbd2xs>会员标签</div> " );
        builder.OpenElement( 195, "div" );
        builder.AddAttribute( 196, "class", "m-modal-form-2__control" );
        builder.AddAttribute( 197, ScopeId );
        // Selected tag ids are bound as a List<long> to CreateRequest.TagIds.
        builder.OpenComponent<MultiSelect<List<long>>>( 198 );
        builder.AddComponentParameter( 199, "Class", "m-modal-form-2__bs-multi-select" );
        builder.AddComponentParameter( 200, "Color", Color.Primary );
        builder.AddComponentParameter( 201, "Items", (IEnumerable<SelectedItem>)MemberTags );
        builder.AddComponentParameter( 202, "Value", CreateRequest.TagIds );
        builder.AddComponentParameter( 203, "ValueChanged", EventCallback.Factory.Create<List<long>>( this, value => CreateRequest.TagIds = value ) );
        builder.AddComponentParameter( 204, "ValueExpression", (Expression<Func<List<long>>>)(() => CreateRequest.TagIds) );
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent( 205, " " );

        //姓名
        builder.OpenElement( 206, "div" );
        builder.AddAttribute( 207, "class", "m-modal-form-2__item" );
        builder.AddAttribute( 208, ScopeId );
        builder.AddMarkupContent( 209, "<div class=\"m-modal-form-2__label\" b-ahbaqbd2xs>姓名</div> " );
        builder.OpenElement( 210, "div" );
        builder.AddAttribute( 211, "class", "m-modal-form-2__control" );
        builder.AddAttribute( 212, ScopeId );
        // Name input limited to 20 characters and using the handwriting keyboard; remark and
        // address below follow the same pattern with a limit of 50.
        builder.OpenComponent<DallalinInput>( 213 );
        builder.AddComponentParameter( 214, "MaxLength", 20 );
        builder.AddComponentParameter( 215, "Class", "m-modal-form2__dallalin-input" );
        builder.AddComponentParameter( 216, "InputType", DallalinInput.DallalinInputType.Text );
        builder.AddComponentParameter( 217, "PlaceHolder", "请输入" );
        builder.AddComponentParameter( 218, "ShowKeyBoard", true );
        builder.AddComponentParameter( 219, "KeyBoardType", KeyBoardType.手写 );
        builder.AddComponentParameter( 220, "Value", CreateRequest.MemberName );
        builder.AddComponentParameter( 221, "ValueChanged", EventCallback.Factory.Create<string>( this, value => CreateRequest.MemberName = value ) );
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent( 222, " " );

        //会员备注
        builder.OpenElement( 223, "div" );
        builder.AddAttribute( 224, "class", "m-modal-form-2__item" );
        builder.AddAttribute( 225, ScopeId );
        builder.AddMarkupContent( 226, "<div class=\"m-modal-form-2__label\" b-ahbaqbd2xs>会员备注</div> " );
        builder.OpenElement( 227, "div" );
        builder.AddAttribute( 228, "class", "m-modal-form-2__control" );
        builder.AddAttribute( 229, ScopeId );
        builder.OpenComponent<DallalinInput>( 230 );
        builder.AddComponentParameter( 231, "MaxLength", 50 );
        builder.AddComponentParameter( 232, "Class", "m-modal-form2__dallalin-input" );
        builder.AddComponentParameter( 233, "InputType", DallalinInput.DallalinInputType.Text );
        builder.AddComponentParameter( 234, "PlaceHolder", "请输入" );
        builder.AddComponentParameter( 235, "ShowKeyBoard", true );
        builder.AddComponentParameter( 236, "KeyBoardType", KeyBoardType.手写 );
        builder.AddComponentParameter( 237, "Value", CreateRequest.Remark );
        builder.AddComponentParameter( 238, "ValueChanged", EventCallback.Factory.Create<string>( this, value => CreateRequest.Remark = value ) );
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent( 239, " " );

        //联系地址
        builder.OpenElement( 240, "div" );
        builder.AddAttribute( 241, "class", "m-modal-form-2__item" );
        builder.AddAttribute( 242, ScopeId );
        builder.AddMarkupContent( 243, "<div class=\"m-modal-form-2__label\" b-ahbaqbd2xs>联系地址</div> " );
        builder.OpenElement( 244, "div" );
        builder.AddAttribute( 245, "class", "m-modal-form-2__control" );
        builder.AddAttribute( 246, ScopeId );
        builder.OpenComponent<DallalinInput>( 247 );
        builder.AddComponentParameter( 248, "MaxLength", 50 );
        builder.AddComponentParameter( 249, "Class", "m-modal-form2__dallalin-input" );
        builder.AddComponentParameter( 250, "InputType", DallalinInput.DallalinInputType.Text );
        builder.AddComponentParameter( 251, "PlaceHolder", "请输入" );
        builder.AddComponentParameter( 252, "ShowKeyBoard", true );
        builder.AddComponentParameter( 253, "KeyBoardType", KeyBoardType.手写 );
        builder.AddComponentParameter( 254, "Value", CreateRequest.Address );
        builder.AddComponentParameter( 255, "ValueChanged", EventCallback.Factory.Create<string>( this, value => CreateRequest.Address = value ) );
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent( 256, " " );

        //底部按钮
        builder.OpenElement( 257, "div" );
        builder.AddAttribute( 258, "class", "m-modal__footer card-modal__footer" );
        builder.AddAttribute( 259, ScopeId );
        builder.OpenElement( 260, "div" );
        builder.AddAttribute( 261, "class", "footer-left" );
        builder.AddAttribute( 262, ScopeId );
        builder.OpenElement( 263, "div" );
        builder.AddAttribute( 264, "class", "choose-staff" );
        builder.AddAttribute( 265, ScopeId );
        builder.AddMarkupContent( 266, "<span class=\"choose-staff__text\" b-ahbaqbd2xs>开卡业务员：</span> " );
        builder.OpenElement( 267, "div" );
        builder.AddAttribute( 268, "class", "choose-staff__choose" );
        // Clicking opens the staff chooser; the label shows the chosen staff's name in
        // parentheses, or 无 when none is chosen.
        builder.AddAttribute( 269, "onclick", EventCallback.Factory.Create<MouseEventArgs>( this, ChoiceStaff ) );
        builder.AddAttribute( 270, ScopeId );
        builder.OpenElement( 271, "span" );
        builder.AddAttribute( 272, ScopeId );
        builder.AddContent( 273, "(" + (CurStaff?.StaffName ?? "无") + ")" );
        builder.CloseElement();
        builder.AddMarkupContent( 274, " <i class=\"iconfont icon-detail-link\" b-ahbaqbd2xs></i>" );
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent( 275, " " );
        builder.OpenElement( 276, "div" );
        builder.AddAttribute( 277, "class", "footer-right" );
        builder.AddAttribute( 278, ScopeId );
        builder.OpenElement( 279, "div" );
        builder.AddAttribute( 280, "class", "m-modal__btns m-modal__btns--avg" );
        builder.AddAttribute( 281, ScopeId );
        builder.OpenElement( 282, "button" );
        builder.AddAttribute( 283, "class", "m-btn m-btn--default m-btn--xl card-modal__footer-btn" );
        // Cancel closes with no result, the same as the header close control.
        builder.AddAttribute( 284, "onclick", EventCallback.Factory.Create<MouseEventArgs>( this, new Func<Task>( Close ) ) );
        builder.AddAttribute( 285, ScopeId );
        builder.AddMarkupContent( 286, "取消" );
        builder.CloseElement();
        builder.AddMarkupContent( 287, " " );
        builder.OpenElement( 288, "button" );
        builder.AddAttribute( 289, "class", "m-btn m-btn--default m-btn--xl card-modal__footer-btn" );
        // Submits and asks the caller to go on to recharge after the card is issued.
        builder.AddAttribute( 290, "onclick", EventCallback.Factory.Create<MouseEventArgs>( this, () => OnSubmit( true ) ) );
        builder.AddAttribute( 291, ScopeId );
        builder.AddMarkupContent( 292, "发卡后充值" );
        builder.CloseElement();
        builder.AddMarkupContent( 293, " " );
        builder.OpenElement( 294, "button" );
        builder.AddAttribute( 295, "class", "m-btn m-btn--primary m-btn--xl card-modal__footer-btn" );
        // Submits without the recharge step.
        builder.AddAttribute( 296, "onclick", EventCallback.Factory.Create<MouseEventArgs>( this, () => OnSubmit( false ) ) );
        builder.AddAttribute( 297, ScopeId );
        builder.AddMarkupContent( 298, "确定发卡" );
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    #endregion
}
