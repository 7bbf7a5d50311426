/*
 * Shows a credit payment dialog for one chosen customer. It caps the amount at the smaller of the
 * customer's remaining credit and the settlement's outstanding total, prefills the amount with
 * that cap, and lets the cashier edit it with an on-screen number keyboard and add a remark. On
 * submit it checks that the amount is positive and hands a CreditPayDialogEventArgs to the
 * OnSubmit callback supplied by the caller; the dialog itself records nothing. Settle and Customer
 * must both be set before initialisation, because the cap is computed from them there and only
 * there.
 */
using System;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;

public class CreditPayDialog : BaseDialog<DialogResult>
{
    /// <summary>
	/// 结算
	/// </summary>
    [Parameter]
    public ConsumptionLogic Settle { get; set; }

	/// <summary>
	/// 支付方式
	/// </summary>
	[Parameter]
	public DALLALIN.RMS.Models.Entitys.BiPaymentPatternInfo CurrentPay { get; set; }

	/// <summary>
	/// Called by Submit with the checked amount, the current staff member, the customer and the
	/// remark; Submit invokes it without a null check, so the caller must set it.
	/// </summary>
	[Parameter]
	public Func<CreditPayDialogEventArgs, Task> OnSubmit { get; set; }

	/// <summary>
	/// 挂账人
	/// </summary>
	[Parameter]
	public DALLALIN.RMS.Models.ViewModels.Credit.CreditCustomerListViewModel Customer { get; set; }

	/// <summary>
	/// 最大支付金额
	/// </summary>
	private decimal maxPayAmount;

	/// <summary>
	/// Reference to the amount input, captured during rendering; used to select its text after the
	/// first render and to refocus it before keypad keys are sent.
	/// </summary>
	private DallalinInput inputComp;

	/// <summary>
	/// Bound to the remark input; it stays null if nothing is typed, and Submit sends an empty
	/// string in that case.
	/// </summary>
	private string remark;
	

	/// <summary>
	/// Text of the amount input, bound both ways; it is parsed with ToDecimal both when submitting
	/// and when deciding whether the confirm button is disabled.
	/// </summary>
	private string payAmount = "";

	protected override async Task OnInitializedAsync()
	{
		await base.OnInitializedAsync();

		// Example: remaining credit 300 and an outstanding total of 120.5 give a cap of 120.5;
		// remaining credit 80 against the same total gives 80. The cap is also passed to the input
		// as Max.
		this.maxPayAmount = Math.Min(Customer.RemainAmount, Settle.TotalObligationAmount);
		// Prefills the input with the full cap, so the common case needs only a confirm.
		this.payAmount = this.maxPayAmount.ToString();
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		await base.OnAfterRenderAsync(firstRender);
		// Only on the first render: waits 100 ms, then selects all text in the amount input so
		// that typing replaces the prefilled cap instead of appending to it.
		if (firstRender)
		{
			await Task.Delay(100);
			if (this.inputComp is not null)
			{
				await this.inputComp.SelectAllTextAsync();
			}
		}
	}

	/// <summary>
	/// Passed to the number keyboard as its BeforSendKey hook; moves focus back to the amount input
	/// so on-screen keys go into it even if focus has moved.
	/// </summary>
	private async Task OnBeforSendKey()
	{
		await this.Invoke(async () =>
		{
			if (this.inputComp is not null)
			{
				await this.inputComp.FocusAsync();
			}
		});
	}
	
	public override async Task Submit()
	{
		await this.Invoke(async () =>
		{
			// Rejects a null amount or one that parses to zero or less, such as "0" or "-5", by
			// throwing MessageException inside Invoke; "50" passes and is sent as 50.
			if (this.payAmount is null || this.payAmount.ToDecimal() <= 0)
			{
				throw new MessageException("请输入正确的支付金额！");
			}

			// The dialog does not close itself here; Sender gives the handler this instance, and
			// the operator comes from LocalData.
			await this.OnSubmit(new CreditPayDialogEventArgs()
			{
				Sender = this,
				PayAmount = this.payAmount.ToDecimal(),
				OperatorId = LocalData.CurrentStaffId,
				OperatorName = LocalData.CurrentStaffName,
				Customer = this.Customer,
				Remark = remark ?? "",
			});
		});
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
		builder.AddAttribute(2, "data-flag", "CreditPayDialog");

		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "m-modal__header");
		builder.AddMarkupContent(5, "<div class=\"m-modal__title\">挂账</div>");
		builder.OpenElement(6, "div");
		builder.AddAttribute(7, "class", "m-modal__close-btn");
		// The header close button calls Close without a result, the same as the footer cancel
		// button.
		builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(this.Close)));
		builder.AddMarkupContent(9, "<i class=\"iconfont icon-modal-close\"></i>");
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(10, "div");
		builder.AddAttribute(11, "class", "m-modal__body");
		// The customer summary (name, masked phone, credit limit, pending amount and remaining
		// amount) is rendered only when Customer is set.
		if (this.Customer is not null)
		{
			builder.OpenElement(12, "div");
			builder.AddAttribute(13, "class", "customer-info");

			builder.OpenElement(14, "div");
			builder.AddAttribute(15, "class", "customer-info__info");
			builder.OpenElement(16, "div");
			builder.AddAttribute(17, "class", "customer-info__name");
			builder.AddContent(18, this.Customer.Name);
			builder.CloseElement();
			builder.OpenElement(19, "div");
			builder.AddAttribute(20, "class", "customer-info__phone");
			builder.AddContent(21, CommonUtil.HideMoblie(this.Customer.Phone));
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenElement(22, "div");
			builder.AddAttribute(23, "class", "customer-info__control");

			builder.OpenElement(24, "div");
			builder.AddAttribute(25, "class", "customer-info__amount-item");
			builder.OpenElement(26, "div");
			builder.AddAttribute(27, "class", "customer-info__amount-value");
			builder.AddContent(28, this.Customer.CreditLimitAmount);
			builder.CloseElement();
			builder.AddMarkupContent(29, "<div class=\"customer-info__amount-label\">挂账限额(元)</div>");
			builder.CloseElement();

			builder.OpenElement(30, "div");
			builder.AddAttribute(31, "class", "customer-info__amount-item");
			builder.OpenElement(32, "div");
			builder.AddAttribute(33, "class", "customer-info__amount-value");
			builder.AddContent(34, this.Customer.PendingRepaymentAmount);
			builder.CloseElement();
			builder.AddMarkupContent(35, "<div class=\"customer-info__amount-label\">已挂金额(元)</div>");
			builder.CloseElement();

			builder.OpenElement(36, "div");
			builder.AddAttribute(37, "class", "customer-info__amount-item");
			builder.OpenElement(38, "div");
			builder.AddAttribute(39, "class", "customer-info__amount-value");
			builder.AddContent(40, this.Customer.RemainAmount);
			builder.CloseElement();
			builder.AddMarkupContent(41, "<div class=\"customer-info__amount-label\">剩余额度(元)</div>");
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
		}

		builder.OpenElement(42, "div");
		builder.AddAttribute(43, "class", "m-keypad-input m-keyboard-modal__keypad-input content-keypad-input");
		builder.AddMarkupContent(44, "<div class=\"content-keypad-input__prefix\">挂账金额</div>");
		builder.OpenElement(45, "div");
		builder.AddAttribute(46, "class", "m-keypad-input__content");
		builder.OpenComponent<DallalinInput>(47);
		builder.AddComponentParameter(48, "Class", "m-keypad-input__dallalin-stepper content-keypad-input__dallalin-stepper");
		builder.AddComponentParameter(49, "Min", "0");
		// Min and Max are passed as strings. Max is the cap computed once during initialisation,
		// so it does not follow later changes to Customer or Settle.
		builder.AddComponentParameter(50, "Max", this.maxPayAmount.ToString());
		builder.AddComponentParameter(51, "IsAutoFocus", true);
		builder.AddComponentParameter(52, "ShowClear", true);
		builder.AddComponentParameter(53, "InputType", DallalinInput.DallalinInputType.Decimal);
		builder.AddComponentParameter(54, "UseInputEvent", true);
		builder.AddComponentParameter(55, "Value", this.payAmount);
		// Each change writes back to payAmount. Because the callback is created with this dialog
		// as receiver, the dialog re-renders and the confirm button's disabled state follows the
		// new value.
		builder.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<string>(this, value => this.payAmount = value));
		// Stores the input instance for OnAfterRenderAsync and OnBeforSendKey.
		builder.AddComponentReferenceCapture(57, component => this.inputComp = (DallalinInput)component);
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(58, "div");
		builder.AddAttribute(59, "class", "remark");
		builder.AddMarkupContent(60, "<div class=\"remark__label\">备注：</div>");
		builder.OpenComponent<DallalinInput>(61);
		builder.AddComponentParameter(62, "Class", "remark__dallalin-input");
		builder.AddComponentParameter(63, "InputType", DallalinInput.DallalinInputType.Text);
		builder.AddComponentParameter(64, "KeyBoardType", KeyBoardType.手写);
		// The remark is limited to 50 characters through the input's MaxLength.
		builder.AddComponentParameter(65, "MaxLength", 50);
		builder.AddComponentParameter(66, "ShowClear", true);
		builder.AddComponentParameter(67, "Value", this.remark);
		builder.AddComponentParameter(68, "ValueChanged", EventCallback.Factory.Create<string>(this, value => this.remark = value));
		builder.CloseComponent();
		builder.CloseElement();

		builder.OpenComponent<NumberKeyboardCompForSystem>(69);
		builder.AddComponentParameter(70, "Class", "m-keyboard-modal__keyboard");
		builder.AddComponentParameter(71, "BeforSendKey", new Func<Task>(this.OnBeforSendKey));
		builder.CloseComponent();
		builder.CloseElement();

		builder.OpenElement(72, "div");
		builder.AddAttribute(73, "class", "m-modal__footer");
		builder.OpenElement(74, "div");
		builder.AddAttribute(75, "class", "m-modal__btns m-modal__btns--avg");
		builder.OpenElement(76, "button");
		builder.AddAttribute(77, "class", "m-modal__btn m-modal__btn--default");
		builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(this.Close)));
		builder.AddContent(79, "取消");
		builder.CloseElement();
		builder.OpenComponent<BootstrapBlazor.Components.Button>(80);
		builder.AddComponentParameter(81, "class", "m-modal__btn m-modal__btn--primary");
		builder.AddComponentParameter(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(this.Submit)));
		// Disabled while the amount parses to zero or less; Submit repeats the same check.
		builder.AddComponentParameter(83, "IsDisabled", this.payAmount.ToDecimal() <= 0);
		builder.AddAttribute(84, "ChildContent", (RenderFragment)(child => child.AddContent(0, "确定挂账")));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
	}
}
