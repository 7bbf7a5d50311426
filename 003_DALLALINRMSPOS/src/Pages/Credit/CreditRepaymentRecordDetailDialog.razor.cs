/*
 * Shows the details of one credit repayment transaction in a modal dialog and lets the user
 * reprint its receipt. On init, GetRepaymentDetail fetches the customer by CustomerId and the
 * repayment by TransactionRecordId, and replaces the Customer and Order properties.
 * BuildRenderTree draws the dialog from those two objects: customer info with a phone mask toggle,
 * credit amounts, transaction and repayment fields, and the linked credit orders. The footer has a
 * reprint button only for repayment transactions. OnPrint builds a receipt model from the same
 * Order and Customer, then queues and saves it through PrintService.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Credit;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel.Credit;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Credit
{
    /// <summary>
    /// 挂账还款详情
    /// </summary>
    public class CreditRepaymentRecordDetailDialog : BaseDialog<DialogResult>
    {
        /// <summary>
        /// 样式隔离属性
        /// </summary>
        private const string Scope = "b-td0sq2mv5l";

        /// <summary>
        /// 交易主键
        /// </summary>
        [Parameter]
        public long TransactionRecordId { get; set; }

        /// <summary>
        /// 客户id
        /// </summary>
        [Parameter]
        public long CustomerId { get; set; }

        /// <summary>
        /// Starts as an empty view model so the first render can read its properties before the API
        /// call finishes; GetRepaymentDetail replaces the whole object rather than filling it in.
        /// </summary>
        private CreditRepaymentDetailViewModel Order { get; set; } = new CreditRepaymentDetailViewModel();
        /// <summary>
        /// Also starts empty for the first render, and is read both by the customer section and by
        /// OnPrint when it builds the receipt's customer name.
        /// </summary>
        private CreditCustomerListViewModel Customer { get; set; } = new CreditCustomerListViewModel();

        /// <summary>
        /// 是否隐藏手机号
        /// </summary>
        private bool IsHidePhone { get; set; } = true;

        /// <summary>
        /// 初始化方法
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            // The fetch is awaited here, so Blazor renders once with the empty Order and Customer
            // defaults while it runs, then renders again with the loaded data.
            await GetRepaymentDetail();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// 获取还款详情
        /// </summary>
        /// <returns></returns>
        private async Task GetRepaymentDetail()
        {
            // Both fetches run inside the base dialog's loading wrapper, so they sit in one call
            // rather than each being wrapped separately.
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // The two requests run one after the other, each with a new CreditApi. CustomerId
                // and TransactionRecordId are independent parameters, and nothing here checks that
                // the transaction belongs to that customer.
                Customer = await new CreditApi().GetCreditCustomerDetailAsync(CustomerId);
                // Order is loaded second, so while the customer call is pending the render still
                // shows the empty Order, including the Details loop as empty.
                Order = await new CreditApi().GetRepaymentDetailAsync(TransactionRecordId);
            });
        }

        /// <summary>
        /// 立即打印
        /// </summary>
        /// <returns></returns>
        private async Task OnPrint()
        {
            // Each reprint makes a fresh PrintService, so the task queued below and the save that
            // follows use the same instance.
            PrintService printService = new PrintService();
            // The amounts are formatted with F2, for example 12.5 becomes "12.50". The name is
            // just Customer.Name when Phone is empty, otherwise "Name(HidePhone)", so the receipt
            // always carries the masked phone whatever IsHidePhone says. OrgName comes from the
            // current shop config, not Order.OrgName. OperatorName is the logged-in user, not the
            // payee shown per order.
            await printService.AddTicketPrintTask(new CreditRepaymentPrintModel()
            {
                OrgName = ShopConfig.Instance.ShopName,
                CreditNumber = Order.SerialNumber,
                PaymentPatternName = Order.PaymentPatternName,
                RepaymentDetail = new CreditRepaymentPrintModel.CreditRepaymentDetailPrintModel()
                {
                    CustomerName = Customer.Phone.IsNullOrEmpty() ? Customer.Name : $"{Customer.Name}({Customer.HidePhone})",
                    RepaymentAmount = Order.CreditRepaymentAmount.ToString("F2"),
                    DiscountAmount = Order.CouponAmount.ToString("F2"),
                    ActualAmount = Order.ActualAmount.ToString("F2"),
                    RemainAmount = Order.RemainAmount.ToString("F2")
                },
                OperatorName = ServiceContext.Current.User.DisplayName,
                RepaymentTime = Order.CreatedOn.ToDateHHmmssString(),
            }, PrintTicketType.CreditRepayment);
            // Runs only after AddTicketPrintTask has completed on the same service instance.
            await printService.BatchSaveRecord();
        }

        /// <summary>
        /// 页面布局
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per source position, and Blazor's diff relies on them.
            // Keep them unique and increasing when adding or moving elements, rather than
            // renumbering at runtime.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal credit-repayment-record-detail-modal");
            builder.AddAttribute(2, "data-flag", "CreditRepaymentRecordDetailDialog");
            // Adding an attribute with a name but no value emits the bare Scope attribute, which
            // the isolated CSS selectors match. The literal markup strings below repeat the same
            // value by hand, so they must change together with Scope.
            builder.AddAttribute(3, Scope);

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddAttribute(6, Scope);
            // The title is static markup with the scope attribute written inline, because
            // AddMarkupContent cannot take the Scope constant as an attribute.
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\" b-td0sq2mv5l>挂账还款详情</div> ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // Close comes from BaseDialog. The footer's Close button wires the same handler, so
            // both paths dismiss the dialog the same way.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(11, Scope);
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\" b-td0sq2mv5l></i>");
            builder.CloseElement();
            builder.CloseElement();
            // The single-space markup frames keep the whitespace between elements, which inline
            // layout can depend on.
            builder.AddMarkupContent(13, " ");

            // 内容
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body credit-repayment-record-detail-modal__body");
            builder.AddAttribute(16, Scope);

            // 客户信息
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "customer-info");
            builder.AddAttribute(19, Scope);
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "customer-info__left");
            builder.AddAttribute(22, Scope);
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "customer-info__name");
            builder.AddAttribute(25, Scope);
            builder.OpenElement(26, "span");
            builder.AddAttribute(27, "class", "customer-info__name-text");
            builder.AddAttribute(28, Scope);
            // Before the customer fetch returns, Name is whatever the empty view model holds.
            builder.AddContent(29, Customer.Name);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(30, " ");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "customer-info__info");
            builder.AddAttribute(33, Scope);
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "customer-info__phone");
            builder.AddAttribute(36, Scope);
            builder.OpenElement(37, "span");
            builder.AddAttribute(38, Scope);
            // IsHidePhone starts true, so the masked HidePhone shows first and the full Phone only
            // after the eye icon is clicked.
            builder.AddContent(39, IsHidePhone ? Customer.HidePhone : Customer.Phone);
            builder.CloseElement();
            builder.AddMarkupContent(40, " ");
            builder.OpenElement(41, "i");
            // The icon class follows the same flag: icon-hide while the phone is masked, icon-show
            // while it is shown.
            builder.AddAttribute(42, "class", "iconfont " + (IsHidePhone ? "icon-hide" : "icon-show"));
            // An EventCallback created with this as receiver re-renders the component after the
            // handler runs, so flipping the flag is enough to update both the phone text and the
            // icon.
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                IsHidePhone = !IsHidePhone;
            }));
            builder.AddAttribute(44, Scope);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(45, " ");
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, Scope);
            builder.OpenElement(48, "span");
            builder.AddAttribute(49, "class", "customer-info__tag");
            builder.AddAttribute(50, Scope);
            // The customer type enum is shown through its GetDescription text rather than its name
            // or number.
            builder.AddContent(51, Customer.Type.GetDescription());
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(52, " ");

            // 挂账额度
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "customer-info__right");
            builder.AddAttribute(55, Scope);
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "money-info");
            builder.AddAttribute(58, Scope);
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "money-info__item");
            builder.AddAttribute(61, Scope);
            builder.OpenElement(62, "div");
            builder.AddAttribute(63, "class", "money-info__value");
            builder.AddAttribute(64, Scope);
            // The three amounts are written with AddContent's default formatting, not the F2
            // strings the receipt uses.
            builder.AddContent(65, Customer.PendingRepaymentAmount);
            builder.CloseElement();
            builder.AddMarkupContent(66, " ");
            builder.AddMarkupContent(67, "<div class=\"money-info__label\" b-td0sq2mv5l>已挂账金额(元)</div>");
            builder.CloseElement();
            builder.AddMarkupContent(68, " ");
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "money-info__item");
            builder.AddAttribute(71, Scope);
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "money-info__value");
            builder.AddAttribute(74, Scope);
            builder.AddContent(75, Customer.CreditLimitAmount);
            builder.CloseElement();
            builder.AddMarkupContent(76, " ");
            builder.AddMarkupContent(77, "<div class=\"money-info__label\" b-td0sq2mv5l>总挂账额度(元)</div>");
            builder.CloseElement();
            builder.AddMarkupContent(78, " ");
            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "money-info__item");
            builder.AddAttribute(81, Scope);
            builder.OpenElement(82, "div");
            builder.AddAttribute(83, "class", "money-info__value");
            builder.AddAttribute(84, Scope);
            builder.AddContent(85, Customer.RemainAmount);
            builder.CloseElement();
            builder.AddMarkupContent(86, " ");
            builder.AddMarkupContent(87, "<div class=\"money-info__label\" b-td0sq2mv5l>剩余可挂账额度(元)</div>");
            builder.CloseElement();
            // These three closes end money-info, customer-info__right and the customer-info block,
            // in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(88, " ");

            // 交易信息
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "category");
            builder.AddAttribute(91, Scope);
            builder.OpenElement(92, "div");
            builder.AddAttribute(93, "class", "info");
            builder.AddAttribute(94, Scope);
            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "info__item");
            builder.AddAttribute(97, Scope);
            builder.AddMarkupContent(98, "<div class=\"info__label\" b-td0sq2mv5l>还款门店</div> ");
            builder.OpenElement(99, "div");
            builder.AddAttribute(100, "class", "info__control");
            builder.AddAttribute(101, Scope);
            builder.OpenElement(102, "div");
            builder.AddAttribute(103, "class", "info__value");
            builder.AddAttribute(104, Scope);
            // Order.OrgName is the store recorded on the repayment, which can differ from the
            // ShopConfig name printed on a reprint.
            builder.AddContent(105, Order.OrgName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(106, " ");
            builder.OpenElement(107, "div");
            builder.AddAttribute(108, "class", "info__item");
            builder.AddAttribute(109, Scope);
            builder.AddMarkupContent(110, "<div class=\"info__label\" b-td0sq2mv5l>交易订单</div> ");
            builder.OpenElement(111, "div");
            builder.AddAttribute(112, "class", "info__control");
            builder.AddAttribute(113, Scope);
            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "class", "info__value");
            builder.AddAttribute(116, Scope);
            builder.AddContent(117, Order.SerialNumber);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(118, " ");
            builder.OpenElement(119, "div");
            builder.AddAttribute(120, "class", "info__item");
            builder.AddAttribute(121, Scope);
            builder.AddMarkupContent(122, "<div class=\"info__label\" b-td0sq2mv5l>交易时间</div> ");
            builder.OpenElement(123, "div");
            builder.AddAttribute(124, "class", "info__control");
            builder.AddAttribute(125, Scope);
            builder.OpenElement(126, "div");
            builder.AddAttribute(127, "class", "info__value");
            builder.AddAttribute(128, Scope);
            // The transaction time comes from the stored CreatedOn value, which the reprinted
            // receipt also uses as RepaymentTime.
            builder.AddContent(129, Order.CreatedOn.ToDateHHmmssString());
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(130, " ");
            builder.OpenElement(131, "div");
            builder.AddAttribute(132, "class", "info__item");
            builder.AddAttribute(133, Scope);
            builder.AddMarkupContent(134, "<div class=\"info__label\" b-td0sq2mv5l>交易类型</div> ");
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "class", "info__control");
            builder.AddAttribute(137, Scope);
            builder.OpenElement(138, "div");
            builder.AddAttribute(139, "class", "info__value");
            builder.AddAttribute(140, Scope);
            // TransactionType is also the value the footer checks before showing the reprint
            // button.
            builder.AddContent(141, Order.TransactionType.GetDescription());
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // These close the info list and the transaction category.
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(142, " ");

            // 还款信息
            builder.OpenElement(143, "div");
            builder.AddAttribute(144, "class", "category");
            builder.AddAttribute(145, Scope);
            builder.OpenElement(146, "div");
            builder.AddAttribute(147, "class", "info");
            builder.AddAttribute(148, Scope);
            builder.OpenElement(149, "div");
            builder.AddAttribute(150, "class", "info__item");
            builder.AddAttribute(151, Scope);
            builder.AddMarkupContent(152, "<div class=\"info__label\" b-td0sq2mv5l>还款方式</div> ");
            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "info__control");
            builder.AddAttribute(155, Scope);
            builder.OpenElement(156, "div");
            builder.AddAttribute(157, "class", "info__value");
            builder.AddAttribute(158, Scope);
            // RepaymentType is shown through its description, while the settlement method further
            // down is a name string already on the Order.
            builder.AddContent(159, Order.RepaymentType.GetDescription());
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(160, " ");
            builder.OpenElement(161, "div");
            builder.AddAttribute(162, "class", "info__item");
            builder.AddAttribute(163, Scope);
            builder.AddMarkupContent(164, "<div class=\"info__label\" b-td0sq2mv5l>还款金额</div> ");
            builder.OpenElement(165, "div");
            builder.AddAttribute(166, "class", "info__control");
            builder.AddAttribute(167, Scope);
            builder.OpenElement(168, "div");
            // The b-cn-money class is added to the value div, next to info__value, for the three
            // repayment amounts.
            builder.AddAttribute(169, "class", "info__value b-cn-money");
            builder.AddAttribute(170, Scope);
            builder.AddContent(171, Order.CreditRepaymentAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(172, " ");
            builder.OpenElement(173, "div");
            builder.AddAttribute(174, "class", "info__item");
            builder.AddAttribute(175, Scope);
            builder.AddMarkupContent(176, "<div class=\"info__label\" b-td0sq2mv5l>减免金额</div> ");
            builder.OpenElement(177, "div");
            builder.AddAttribute(178, "class", "info__control");
            builder.AddAttribute(179, Scope);
            builder.OpenElement(180, "div");
            builder.AddAttribute(181, "class", "info__value b-cn-money");
            builder.AddAttribute(182, Scope);
            // CouponAmount is shown under the reduction label and printed as DiscountAmount, so
            // the screen and the receipt read the same field.
            builder.AddContent(183, Order.CouponAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(184, " ");
            builder.OpenElement(185, "div");
            builder.AddAttribute(186, "class", "info__item");
            builder.AddAttribute(187, Scope);
            builder.AddMarkupContent(188, "<div class=\"info__label\" b-td0sq2mv5l>结算金额</div> ");
            builder.OpenElement(189, "div");
            builder.AddAttribute(190, "class", "info__control");
            builder.AddAttribute(191, Scope);
            builder.OpenElement(192, "div");
            builder.AddAttribute(193, "class", "info__value b-cn-money");
            builder.AddAttribute(194, Scope);
            // ActualAmount is the settled amount, shown here and printed on the receipt.
            builder.AddContent(195, Order.ActualAmount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(196, " ");
            builder.OpenElement(197, "div");
            builder.AddAttribute(198, "class", "info__item");
            builder.AddAttribute(199, Scope);
            builder.AddMarkupContent(200, "<div class=\"info__label\" b-td0sq2mv5l>结算方式</div> ");
            builder.OpenElement(201, "div");
            builder.AddAttribute(202, "class", "info__control");
            builder.AddAttribute(203, Scope);
            builder.OpenElement(204, "div");
            builder.AddAttribute(205, "class", "info__value");
            builder.AddAttribute(206, Scope);
            builder.AddContent(207, Order.PaymentPatternName);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(208, " ");

            // 关联挂账消费订单
            builder.OpenElement(209, "div");
            builder.AddAttribute(210, "class", "category");
            builder.AddAttribute(211, Scope);
            // The section title always renders, even when there are no linked orders below it.
            builder.AddMarkupContent(212, "<div class=\"category__title\" b-td0sq2mv5l>关联挂账消费订单：</div> ");
            builder.OpenElement(213, "div");
            builder.AddAttribute(214, "class", "category__content");
            builder.AddAttribute(215, Scope);
            builder.OpenElement(216, "div");
            builder.AddAttribute(217, "class", "info");
            builder.AddAttribute(218, Scope);
            builder.OpenElement(219, "div");
            builder.AddAttribute(220, "class", "info__item");
            builder.AddAttribute(221, Scope);
            builder.OpenElement(222, "div");
            builder.AddAttribute(223, "class", "order-info");
            builder.AddAttribute(224, Scope);
            // A null Order or null Details falls back to an empty list, so the loop draws nothing
            // instead of throwing.
            foreach (CreditRepaymentDetailItem detail in Order?.Details ?? new List<CreditRepaymentDetailItem>())
            {
                // Every iteration reuses the same sequence numbers, which Blazor allows inside a
                // loop. With no key set, items are matched by position when the list changes
                // between renders.
                builder.OpenElement(225, "div");
                builder.AddAttribute(226, "class", "order-info__item");
                builder.AddAttribute(227, Scope);
                builder.OpenElement(228, "div");
                builder.AddAttribute(229, "class", "order-info__number-row");
                builder.AddAttribute(230, Scope);
                builder.OpenElement(231, "span");
                builder.AddAttribute(232, "class", "order-info__order-no");
                builder.AddAttribute(233, Scope);
                builder.AddContent(234, detail.CreditOrderNumber);
                builder.CloseElement();
                builder.AddMarkupContent(235, " ");
                builder.OpenElement(236, "span");
                // The tag modifier class is fixed at statu-1 for every order; only the text
                // changes with CreditStatus.
                builder.AddAttribute(237, "class", "order-info__tag order-info__tag--statu-1");
                builder.AddAttribute(238, Scope);
                builder.AddContent(239, detail.CreditStatus.GetDescription());
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(240, " ");
                builder.OpenElement(241, "div");
                builder.AddAttribute(242, "class", "order-info__amount-row");
                builder.AddAttribute(243, Scope);
                builder.OpenElement(244, "div");
                builder.AddAttribute(245, "class", "order-info__amount-row-text");
                builder.AddAttribute(246, Scope);
                builder.AddMarkupContent(247, "<span b-td0sq2mv5l>挂账金额：</span> ");
                builder.OpenElement(248, "span");
                builder.AddAttribute(249, "class", "b-cn-money");
                builder.AddAttribute(250, Scope);
                builder.AddContent(251, detail.CreditAmount);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(252, " ");
                builder.OpenElement(253, "div");
                builder.AddAttribute(254, "class", "order-info__amount-row-text");
                builder.AddAttribute(255, Scope);
                builder.AddMarkupContent(256, "<span b-td0sq2mv5l>结账时间：</span> ");
                builder.OpenElement(257, "span");
                builder.AddAttribute(258, Scope);
                // CreditTime uses the same date-time extension as the transaction time above, so
                // both read in one format.
                builder.AddContent(259, detail.CreditTime.ToDateHHmmssString());
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                // This close ends order-info__item. The payee row that follows is a sibling inside
                // order-info, not part of the item, so each detail emits two elements.
                builder.CloseElement();
                builder.AddMarkupContent(260, " ");
                builder.OpenElement(261, "div");
                builder.AddAttribute(262, "class", "info__item");
                builder.AddAttribute(263, Scope);
                builder.AddMarkupContent(264, "<div class=\"info__label\" b-td0sq2mv5l>收款人：</div> ");
                builder.OpenElement(265, "div");
                builder.AddAttribute(266, "class", "info__control info__control--flex-start");
                builder.AddAttribute(267, Scope);
                builder.OpenElement(268, "div");
                builder.AddAttribute(269, "class", "info__value");
                builder.AddAttribute(270, Scope);
                // CreatedByName is the payee per linked order; it is not the operator name that
                // OnPrint puts on the receipt.
                builder.AddContent(271, detail.CreatedByName);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // The six closes after the loop end order-info, the info item, the info list,
            // category__content, the category, and finally the body div opened for the content
            // area.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(272, " ");

            // 底部按钮
            builder.OpenElement(273, "div");
            builder.AddAttribute(274, "class", "m-modal__footer");
            builder.AddAttribute(275, Scope);
            builder.OpenElement(276, "div");
            builder.AddAttribute(277, "class", "m-modal__btns m-modal__btns--avg");
            builder.AddAttribute(278, Scope);
            builder.OpenElement(279, "button");
            builder.AddAttribute(280, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(281, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(282, Scope);
            builder.AddMarkupContent(283, "关闭");
            builder.CloseElement();
            // The reprint button appears only for repayment transactions. For any other type the
            // footer holds just the Close button.
            if (Order.TransactionType == CreditTransactionType.Repayment)
            {
                builder.OpenElement(284, "button");
                builder.AddAttribute(285, "class", "m-modal__btn m-modal__btn--primary");
                // OnPrint reads the Order and Customer already loaded here; it makes no new API
                // call, so it prints what the dialog currently shows.
                builder.AddAttribute(286, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPrint));
                builder.AddAttribute(287, Scope);
                builder.AddMarkupContent(288, "补打还款单");
                builder.CloseElement();
            }
            // These close the button row, the footer and the root modal div opened at the start of
            // the render.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
