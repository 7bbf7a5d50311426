/*
 * Renders a blind-scan settings form for this device and saves it. The form's switches, image
 * choices and radio list are built by hand with RenderTreeBuilder and bound to fields of
 * localConfig. After the first render, LoadData fills localConfig from DataCache by device serial
 * and forces a re-render. Until then, every control shows the defaults of a new
 * PosLocalConfigVModel. Edits change only localConfig in memory, and the footer button's Save
 * passes it, with the names of the ten properties the page edits, to PosConfigService for the same
 * device serial.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;
using System.Linq.Expressions;

namespace DALLALIN.RMS.POS.Pages.ShopSetting;

/// <summary>
/// 盲扫设置
/// </summary>
public class LocalBlindSearchPage : BaseComponent
{
    /// <summary>
    /// Added as a valueless attribute on every element this class opens, and written inline into
    /// each markup string, so that the page's scoped CSS rules match both kinds of node.
    /// </summary>
    private const string CssScope = "b-qdi3ak67va";

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Loading runs here rather than in OnInitializedAsync, so the first paint shows the panel with
    /// default values before the cache is read.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            await LoadData();
            // LoadData replaces the localConfig reference after the first render has already used
            // the old one, so without this call the form would keep showing the defaults until
            // some other event re-rendered it.
            StateHasChanged();
        }
    }

    /// <summary>
    /// Every control's Value is read from this object and every ValueChanged writes back into it.
    /// RefreshGlobalConfig swaps in a new instance, so handlers reach it through the field instead
    /// of holding a copy.
    /// </summary>
    public PosLocalConfigVModel localConfig = new();
    /// <summary>
    /// Each Value string matches an int value of ScanMemberSerialLoginType: "0" is login only, and
    /// "1" is login plus stored-value quick pay. The RadioList&lt;int&gt; bound to that property
    /// shows these two items.
    /// </summary>
    List<SelectedItem> ScanMemberSerialLoginTypeItems =
    [
    new SelectedItem(){Text="仅登录",Value="0" },
    new SelectedItem(){Text="登录并应用储值闪付",Value="1" },
    ];

    public bool ShowIntelligentMenuType = false;

    /// <summary>
    /// 加载数据
    /// </summary>
    async Task LoadData()
    {
        // Wraps the refresh in the base component's loading helper, with the given text as the
        // loading message.
        await InvokeInLoading(async () =>
        {
            await RefreshGlobalConfig();
        }, "加载中，请稍候...");
    }


    async Task RefreshGlobalConfig()
    {
        await Task.Delay(0);
        // Both the read here and the save in Save use the same device serial as the key, so
        // settings are held per device. The page edits the returned object, and its values only
        // reach PosConfigService when Save passes localConfig.
        localConfig = DataCache.Instance.GetLocalConfigClone(WindowsHelper.GetDeviceSn());
    }

    /// <summary>
    /// Passes whatever localConfig holds at click time, including values the user never touched.
    /// The call is not guarded against running before LoadData has finished.
    /// </summary>
    async Task Save()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            PosConfigService api = new();
            // The ten names listed here are exactly the properties bound by controls on this page:
            // seven switches, two image choices and one radio list. A control added to the page
            // without its property named here would be left out of this call.
            await api.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), localConfig, nameof(PosLocalConfigVModel.IsShowBlindSearch), nameof(PosLocalConfigVModel.IsShowSacnCodeAddCard), nameof(PosLocalConfigVModel.ScanPaymentMethod), nameof(PosLocalConfigVModel.IsShowScanSettleVerification),
                nameof(PosLocalConfigVModel.IsShowScanMemberLogin), nameof(PosLocalConfigVModel.ScanMemberSerialLoginType),
                nameof(PosLocalConfigVModel.IsShowScanMealCodeAfterCallNumber), nameof(PosLocalConfigVModel.IsShowScanPickupCodeAfterPickup), nameof(PosLocalConfigVModel.ScanInStoreCodeMakeType), nameof(PosLocalConfigVModel.IsShowDepositCodeAfterRefundDeposit));

            // This line runs only after SavePosConfigAsync completes without throwing, so an
            // exception skips the success message.
            await AlertDialog.ShowInfoMessage("保存成功！");
        }, "保存中...");




    }

    /// <summary>
    /// 页面布局
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position so the renderer can diff across renders.
        // Any new node needs a number not used anywhere else in this method, including inside the
        // ranges that AddSwitch and AddImageOption take.
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "b-setting-panel");
        builder.AddAttribute(2, "data-flag", "LocalBlindSearchPage");
        // An attribute with no value, which matches the scoped-style attribute written inside the
        // markup strings.
        builder.AddAttribute(3, CssScope);
        // This header is static markup: one node with no binding, re-emitted unchanged on each
        // render.
        builder.AddMarkupContent(4, "<section class=\"b-setting-panel__header\" b-qdi3ak67va><div class=\"b-setting-panel__title\" b-qdi3ak67va>盲扫设置</div></section>\r\n    ");
        builder.OpenElement(5, "section");
        builder.AddAttribute(6, "class", "b-setting-panel__body");
        builder.AddAttribute(7, CssScope);

        // 功能总开关
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "b-setting-category");
        builder.AddAttribute(10, CssScope);
        builder.AddMarkupContent(11, "<div class=\"b-setting-category__title\" b-qdi3ak67va>\r\n                功能总开关\r\n            </div>\r\n            ");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "b-setting-category__content");
        builder.AddAttribute(14, CssScope);
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "b-setting-form b-setting-form--combine");
        builder.AddAttribute(17, CssScope);
        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "b-setting-form__item");
        builder.AddAttribute(20, CssScope);
        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "b-setting-control");
        builder.AddAttribute(23, CssScope);
        builder.AddMarkupContent(24, "<div class=\"b-setting-control__label\" b-qdi3ak67va><div class=\"b-setting-control__title\" b-qdi3ak67va>盲扫设置</div>\r\n                                <div class=\"b-setting-control__desc\" b-qdi3ak67va>开启后，系统将智能识别码类型，并触发对应的操作；关闭则需在各个界面点击按钮后触发扫码操作</div></div>\r\n                            ");
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "b-setting-control__content");
        builder.AddAttribute(27, CssScope);
        // Emits a Switch with two-way binding on IsShowBlindSearch. It takes numbers 28 through
        // 31, which is why the next markup starts at 32.
        AddSwitch(builder, 28, localConfig.IsShowBlindSearch, value => localConfig.IsShowBlindSearch = value, () => localConfig.IsShowBlindSearch);
        // These six closes end, innermost first, the content div, control, form item, form,
        // category content and category. This leaves only the body section and the outer section
        // open.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(32, "\r\n        ");

        // 设备配置
        builder.AddMarkupContent(33, "<div class=\"b-setting-category\" b-qdi3ak67va><div class=\"b-setting-category__title\" b-qdi3ak67va>\r\n                设备配置\r\n            </div>\r\n            <div class=\"b-setting-category__content\" b-qdi3ak67va><div class=\"b-setting-form b-setting-form--combine\" b-qdi3ak67va><div class=\"b-setting-form__item\" b-qdi3ak67va><div class=\"b-setting-control\" b-qdi3ak67va><div class=\"b-setting-control__label b-setting-control__label--inline\" b-qdi3ak67va><div class=\"b-setting-control__title\" b-qdi3ak67va>扫码设备</div>\r\n                                <div class=\"b-setting-control__desc\" b-qdi3ak67va>暂无配对设置</div></div>\r\n                            <i class=\"b-setting-control__arrow iconfont icon-arrow-right\" b-qdi3ak67va></i></div></div></div></div></div>\r\n        ");

        // 点单收银操作偏好
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "b-setting-category");
        builder.AddAttribute(36, CssScope);
        builder.AddMarkupContent(37, "<div class=\"b-setting-category__title\" b-qdi3ak67va>\r\n                点单收银操作偏好\r\n            </div>\r\n            ");
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "b-setting-category__content");
        builder.AddAttribute(40, CssScope);
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "b-setting-form b-setting-form--combine");
        builder.AddAttribute(43, CssScope);
        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "b-setting-form__item");
        builder.AddAttribute(46, CssScope);
        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "b-setting-control");
        builder.AddAttribute(49, CssScope);
        builder.AddMarkupContent(50, "<div class=\"b-setting-control__label\" b-qdi3ak67va><div class=\"b-setting-control__title\" b-qdi3ak67va>点单页扫到【商品条形码】后，直接加购</div></div>\r\n                            ");
        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "b-setting-control__content");
        builder.AddAttribute(53, CssScope);
        AddSwitch(builder, 54, localConfig.IsShowSacnCodeAddCard, value => localConfig.IsShowSacnCodeAddCard = value, () => localConfig.IsShowSacnCodeAddCard);
        // Only content, control and form item are closed here, so the next form item stays inside
        // the same combined form.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(58, "\r\n                    ");
        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "b-setting-form__item");
        builder.AddAttribute(61, CssScope);
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "b-setting-control b-setting-control--vertical");
        builder.AddAttribute(64, CssScope);
        builder.AddMarkupContent(65, "<div class=\"b-setting-control__label\" b-qdi3ak67va><div class=\"b-setting-control__title\" b-qdi3ak67va>在有结账按钮的页面中，扫码【微信/支付宝/】</div></div>\r\n                            ");
        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "b-setting-control__content");
        builder.AddAttribute(68, CssScope);
        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "b-setting-image-select");
        builder.AddAttribute(71, CssScope);
        // The option is marked selected only when ScanPaymentMethod equals exactly 0. The click
        // handler sets it to 0, and the receiver component re-renders to move the highlight. This
        // call takes numbers 72 through 81, so the next markup uses 82.
        AddImageOption(builder, 72, localConfig.ScanPaymentMethod == 0, () => localConfig.ScanPaymentMethod = 0,
            "<img src=\"/images/setting/scan_pay_method_option_0.png\" b-qdi3ak67va>", "<div class=\"b-setting-image-select__title\" b-qdi3ak67va>直接收款</div>");
        // Same pattern for value 1. If ScanPaymentMethod held any other value, for example 2,
        // neither option would carry the selected class.
        builder.AddMarkupContent(82, "\r\n                                    ");
        AddImageOption(builder, 83, localConfig.ScanPaymentMethod == 1, () => localConfig.ScanPaymentMethod = 1,
            "<img src=\"/images/setting/scan_pay_method_option_1.png\" b-qdi3ak67va>", "<div class=\"b-setting-image-select__title\" b-qdi3ak67va>弹窗确认后收款</div>");
        // Four closes end the image-select wrapper, content, control and form item, leaving the
        // combined form open for the next item.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(93, "\r\n                    ");
        builder.OpenElement(94, "div");
        builder.AddAttribute(95, "class", "b-setting-form__item");
        builder.AddAttribute(96, CssScope);
        builder.OpenElement(97, "div");
        builder.AddAttribute(98, "class", "b-setting-control");
        builder.AddAttribute(99, CssScope);
        builder.AddMarkupContent(100, "<div class=\"b-setting-control__label\" b-qdi3ak67va><div class=\"b-setting-control__title\" b-qdi3ak67va>点单/结账页扫到【美团/抖音/小红书/快手/京东团购券码】后，发起核销流程</div></div>\r\n                            ");
        builder.OpenElement(101, "div");
        builder.AddAttribute(102, "class", "b-setting-control__content");
        builder.AddAttribute(103, CssScope);
        AddSwitch(builder, 104, localConfig.IsShowScanSettleVerification, value => localConfig.IsShowScanSettleVerification = value, () => localConfig.IsShowScanSettleVerification);
        // Six closes end the order/checkout category. The body section stays open for the
        // following categories.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(108, "\r\n        ");

        // 会员操作偏好
        builder.OpenElement(109, "div");
        builder.AddAttribute(110, "class", "b-setting-category");
        builder.AddAttribute(111, CssScope);
        builder.AddMarkupContent(112, "<div class=\"b-setting-category__title\" b-qdi3ak67va>\r\n                会员操作偏好\r\n            </div>\r\n            ");
        builder.OpenElement(113, "div");
        builder.AddAttribute(114, "class", "b-setting-category__content");
        builder.AddAttribute(115, CssScope);
        builder.OpenElement(116, "div");
        builder.AddAttribute(117, "class", "b-setting-form b-setting-form--combine");
        builder.AddAttribute(118, CssScope);
        builder.OpenElement(119, "div");
        builder.AddAttribute(120, "class", "b-setting-form__item");
        builder.AddAttribute(121, CssScope);
        builder.OpenElement(122, "div");
        builder.AddAttribute(123, "class", "b-setting-control");
        builder.AddAttribute(124, CssScope);
        builder.AddMarkupContent(125, "<div class=\"b-setting-control__label\" b-qdi3ak67va><div class=\"b-setting-control__title\" b-qdi3ak67va>扫到会员码后，登录会员/查询会员信息</div>\r\n                                <div class=\"b-setting-control__desc\" b-qdi3ak67va>在点单页、结账页中，扫到\"会员码\"，将直接登录会员</div>\r\n                                <div class=\"b-setting-control__desc\" b-qdi3ak67va>在非点单页、非结账页的任一页面中，扫到\"会员码\"，将查询并展示会员信息</div></div>\r\n                            ");
        builder.OpenElement(126, "div");
        builder.AddAttribute(127, "class", "b-setting-control__content");
        builder.AddAttribute(128, CssScope);
        AddSwitch(builder, 129, localConfig.IsShowScanMemberLogin, value => localConfig.IsShowScanMemberLogin = value, () => localConfig.IsShowScanMemberLogin);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(133, "\r\n                    ");
        builder.OpenElement(134, "div");
        builder.AddAttribute(135, "class", "b-setting-form__item");
        builder.AddAttribute(136, CssScope);
        builder.OpenElement(137, "div");
        builder.AddAttribute(138, "class", "b-setting-control");
        builder.AddAttribute(139, CssScope);
        builder.AddMarkupContent(140, "<div class=\"b-setting-control__label\" b-qdi3ak67va><div class=\"b-setting-control__title\" b-qdi3ak67va>快速点单页扫到【会员码】后息</div></div>\r\n                            ");
        builder.OpenElement(141, "div");
        builder.AddAttribute(142, "class", "b-setting-control__content");
        builder.AddAttribute(143, CssScope);
        // A RadioList<int> is built inline with the same three-part Value, ValueChanged and
        // ValueExpression binding that AddSwitch uses. The item Values "0" and "1" map to the int
        // property.
        builder.OpenComponent<RadioList<int>>(144);
        builder.AddComponentParameter(145, "Class", "b-setting-bs-radio-list");
        builder.AddComponentParameter(146, "Items", (IEnumerable<SelectedItem>)ScanMemberSerialLoginTypeItems);
        builder.AddComponentParameter(147, "Value", localConfig.ScanMemberSerialLoginType);
        // The callback is created with this component as receiver, so after the field is set the
        // page re-renders and the radio list receives the new Value.
        builder.AddComponentParameter(148, "ValueChanged", EventCallback.Factory.Create<int>(this, value => localConfig.ScanMemberSerialLoginType = value));
        builder.AddComponentParameter(149, "ValueExpression", (Expression<Func<int>>)(() => localConfig.ScanMemberSerialLoginType));
        builder.CloseComponent();
        // Six closes end the content, control, form item, form, category content and category of
        // the member section.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(150, "\r\n        ");

        // 其他场景操作偏好
        builder.OpenElement(151, "div");
        builder.AddAttribute(152, "class", "b-setting-category");
        builder.AddAttribute(153, CssScope);
        builder.AddMarkupContent(154, "<div class=\"b-setting-category__title\" b-qdi3ak67va>\r\n                其他场景操作偏好\r\n            </div>\r\n            ");
        builder.OpenElement(155, "div");
        builder.AddAttribute(156, "class", "b-setting-category__content");
        builder.AddAttribute(157, CssScope);
        builder.OpenElement(158, "div");
        builder.AddAttribute(159, "class", "b-setting-form b-setting-form--combine");
        builder.AddAttribute(160, CssScope);
        builder.OpenElement(161, "div");
        builder.AddAttribute(162, "class", "b-setting-form__item");
        builder.AddAttribute(163, CssScope);
        builder.OpenElement(164, "div");
        builder.AddAttribute(165, "class", "b-setting-control");
        builder.AddAttribute(166, CssScope);
        builder.AddMarkupContent(167, "<div class=\"b-setting-control__label\" b-qdi3ak67va><div class=\"b-setting-control__title\" b-qdi3ak67va>任一界面扫到【小票-出餐码】后，发起叫号</div></div>\r\n                            ");
        builder.OpenElement(168, "div");
        builder.AddAttribute(169, "class", "b-setting-control__content");
        builder.AddAttribute(170, CssScope);
        AddSwitch(builder, 171, localConfig.IsShowScanMealCodeAfterCallNumber, value => localConfig.IsShowScanMealCodeAfterCallNumber = value, () => localConfig.IsShowScanMealCodeAfterCallNumber);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(175, "\r\n                    ");
        builder.OpenElement(176, "div");
        builder.AddAttribute(177, "class", "b-setting-form__item");
        builder.AddAttribute(178, CssScope);
        builder.OpenElement(179, "div");
        builder.AddAttribute(180, "class", "b-setting-control");
        builder.AddAttribute(181, CssScope);
        builder.AddMarkupContent(182, "<div class=\"b-setting-control__label\" b-qdi3ak67va><div class=\"b-setting-control__title\" b-qdi3ak67va>任一界面扫到【小程序-取餐码】后，发起取餐</div></div>\r\n                            ");
        builder.OpenElement(183, "div");
        builder.AddAttribute(184, "class", "b-setting-control__content");
        builder.AddAttribute(185, CssScope);
        AddSwitch(builder, 186, localConfig.IsShowScanPickupCodeAfterPickup, value => localConfig.IsShowScanPickupCodeAfterPickup = value, () => localConfig.IsShowScanPickupCodeAfterPickup);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(190, "\r\n                    ");
        builder.OpenElement(191, "div");
        builder.AddAttribute(192, "class", "b-setting-form__item");
        builder.AddAttribute(193, CssScope);
        builder.OpenElement(194, "div");
        builder.AddAttribute(195, "class", "b-setting-control b-setting-control--vertical");
        builder.AddAttribute(196, CssScope);
        builder.AddMarkupContent(197, "<div class=\"b-setting-control__label\" b-qdi3ak67va><div class=\"b-setting-control__title\" b-qdi3ak67va>任一界面扫到【到店制作码】后</div></div>\r\n                            ");
        builder.OpenElement(198, "div");
        builder.AddAttribute(199, "class", "b-setting-control__content");
        builder.AddAttribute(200, CssScope);
        builder.OpenElement(201, "div");
        builder.AddAttribute(202, "class", "b-setting-image-select");
        builder.AddAttribute(203, CssScope);
        // Same two-option pattern as ScanPaymentMethod: the option is selected only when
        // ScanInStoreCodeMakeType equals 0 or 1. This call takes numbers 204 through 213, so the
        // next markup uses 214.
        AddImageOption(builder, 204, localConfig.ScanInStoreCodeMakeType == 0, () => localConfig.ScanInStoreCodeMakeType = 0,
            "<img src=\"/images/setting/scan_in_store_code_make_type_option_0.png\" b-qdi3ak67va>", "<div class=\"b-setting-image-select__title\" b-qdi3ak67va>直接制作</div>");
        builder.AddMarkupContent(214, "\r\n                                    ");
        AddImageOption(builder, 215, localConfig.ScanInStoreCodeMakeType == 1, () => localConfig.ScanInStoreCodeMakeType = 1,
            "<img src=\"/images/setting/scan_in_store_code_make_type_option_1.png\" b-qdi3ak67va>", "<div class=\"b-setting-image-select__title\" b-qdi3ak67va>弹窗确认后制作</div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(225, "\r\n                    ");
        builder.OpenElement(226, "div");
        builder.AddAttribute(227, "class", "b-setting-form__item");
        builder.AddAttribute(228, CssScope);
        builder.OpenElement(229, "div");
        builder.AddAttribute(230, "class", "b-setting-control");
        builder.AddAttribute(231, CssScope);
        builder.AddMarkupContent(232, "<div class=\"b-setting-control__label\" b-qdi3ak67va><div class=\"b-setting-control__title\" b-qdi3ak67va>扫到【押金小票-押金码】后，发起退押金</div></div>\r\n                            ");
        builder.OpenElement(233, "div");
        builder.AddAttribute(234, "class", "b-setting-control__content");
        builder.AddAttribute(235, CssScope);
        AddSwitch(builder, 236, localConfig.IsShowDepositCodeAfterRefundDeposit, value => localConfig.IsShowDepositCodeAfterRefundDeposit = value, () => localConfig.IsShowDepositCodeAfterRefundDeposit);
        // Seven closes: the last item's content, control and form item, then the form, category
        // content, category, and finally the body section opened at sequence 5. After these, the
        // footer becomes a sibling of the body inside the outer section.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(240, "\r\n    ");

        // 底部保存按钮
        builder.OpenElement(241, "section");
        builder.AddAttribute(242, "class", "b-setting-panel__footer");
        builder.AddAttribute(243, CssScope);
        builder.OpenElement(244, "button");
        builder.AddAttribute(245, "class", "w-100 m-btn m-btn--primary-gradient m-btn--lg");
        // Save is the only path from this page's edits to PosConfigService. Each click runs it
        // again with the current localConfig.
        builder.AddAttribute(246, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
        builder.AddAttribute(247, CssScope);
        builder.AddMarkupContent(248, "保存");
        builder.CloseElement();
        builder.CloseElement();
        // Closes the outer section opened at sequence 0, leaving the builder balanced.
        builder.CloseElement();
    }

    /// <summary>
    /// 添加开关组件，占用 sequence 至 sequence + 3
    /// </summary>
    void AddSwitch(RenderTreeBuilder builder, int sequence, bool value, Action<bool> valueChanged, Expression<Func<bool>> valueExpression)
    {
        // Uses four consecutive sequence numbers, so a caller passing n must not use n+1 to n+3
        // itself. The existing calls leave exactly that gap.
        builder.OpenComponent<Switch>(sequence);
        builder.AddComponentParameter(sequence + 1, "Value", value);
        // The callback is created with this component as receiver, so after valueChanged writes
        // the field the page re-renders and the Switch receives the updated Value.
        builder.AddComponentParameter(sequence + 2, "ValueChanged", EventCallback.Factory.Create<bool>(this, valueChanged));
        // Value, ValueChanged and ValueExpression together form the same parameter set that a
        // bind-Value on the component would produce. The expression must point at the same
        // property the setter writes.
        builder.AddComponentParameter(sequence + 3, "ValueExpression", valueExpression);
        builder.CloseComponent();
    }

    /// <summary>
    /// 添加图片选项，占用 sequence 至 sequence + 8
    /// </summary>
    void AddImageOption(RenderTreeBuilder builder, int sequence, bool selected, Action onClick, string imageMarkup, string titleMarkup)
    {
        // Uses sequence through sequence + 9: the option div, its three attributes, the image div
        // and its two attributes, the image markup, a whitespace node and the title markup.
        // Callers leave ten numbers free, for example 72 to 81.
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "b-setting-image-select__option");
        // The click handler is bound to the whole option, covering both the image and the title.
        // Since the receiver is this component, the page re-renders after onClick and recomputes
        // the selected flag.
        builder.AddAttribute(sequence + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(sequence + 3, CssScope);
        builder.OpenElement(sequence + 4, "div");
        // With selected true, the class becomes "b-setting-image-select__image selected". With
        // selected false, the class is the base name plus a trailing space, which the browser
        // ignores.
        builder.AddAttribute(sequence + 5, "class", "b-setting-image-select__image " + (selected ? "selected" : ""));
        builder.AddAttribute(sequence + 6, CssScope);
        builder.AddMarkupContent(sequence + 7, imageMarkup);
        builder.CloseElement();
        builder.AddMarkupContent(sequence + 8, "\r\n                                        ");
        // The title markup sits after the image div but inside the option div, so clicking the
        // title also fires onClick.
        builder.AddMarkupContent(sequence + 9, titleMarkup);
        builder.CloseElement();
    }
}
