/*
 * Asks the cashier for a customer name or phone digits, looks up credit customers with that
 * keyword, and returns one of them as the dialog result. A single match closes the dialog at once.
 * Several matches open SelectCreditCustomerDialog, and the customer picked there becomes the
 * result. No match or a blank keyword shows an error and keeps this dialog open. The keyword field
 * is bound both ways, and the confirm button stays disabled while it is blank.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Credit;
using DALLALIN.RMS.POS.WinForms.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace DALLALIN.RMS.POS.Pages.SharePages.Pays;
public class CreditPaySearchCustomerDialog : BaseDialog<CreditPaySearchCustomerDialogResult>
{
	/// <summary>
	/// Captured during rendering; used to select the text after the first render and to refocus the
	/// input before keypad keys are sent.
	/// </summary>
	private DallalinInput inputComp;
	
	/// <summary>
	/// Search text, updated on every ValueChanged; null until something is typed.
	/// </summary>
	private string keyword;
	
	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		await base.OnAfterRenderAsync(firstRender);
		// On the first render only, waits 100 ms and then selects any existing text in the search
		// box.
		if (firstRender)
		{
			await Task.Delay(100);
			if (this.inputComp is not null)
			{
				await this.inputComp.SelectAllTextAsync();
			}
		}
	}

	private async Task OnBeforSendKey()
	{
		await this.Invoke(async () =>
		{
			// Refocuses the search input only when the JavaScript function isTextFoucs returns
			// false; otherwise focus is left where it is.
			if (await this.JSRuntime.InvokeAsync<bool>("isTextFoucs") is false)
			{
				await this.inputComp.FocusAsync();
			}
		});
	}

	public override async Task Submit()
	{
		await this.Invoke(async () =>
		{
			// A blank keyword is reported with an error alert and the dialog stays open; the
			// confirm button is also disabled in that case.
			if (this.keyword.IsNullOrWhiteSpace())
			{
				await AlertDialog.ShowErrorMessage("请输入挂账人姓名或手机");
				return;
			}

			// The lookup runs through InvokeInLoadingWithLoadingTimer, and the keyword is sent
			// unchanged, so whether a name or phone digits match is decided by the lookup.
			var customers = await this.InvokeInLoadingWithLoadingTimer(async () =>
			{
				return await HttpHelper.GetCreditCustomerListSummary(this.keyword);
			});
			// A null response and an empty Items list both count as no match.
			if (customers is null || customers.Items.IsNullOrEmpty())
			{
				await AlertDialog.ShowErrorMessage("找不到挂账人");
				return;
			}

			// Exactly one match closes the dialog immediately with that customer, without showing
			// a list.
			if (customers.Items.Count == 1)
			{
				await this.Close(new CreditPaySearchCustomerDialogResult()
				{
					Customer = customers.Items.FirstOrDefault()
				});
			}
			else
			{
				// With several matches, every item goes to the selection dialog as its Customers
				// parameter, and the customer picked there is awaited as the result.
				var result = await AlertDialog.ShowDialog<SelectCreditCustomerDialog, CreditCustomerListViewModel>(new DialogCompOption()
				{
					Size = BootstrapBlazor.Components.Size.Large,
					Title = "",
					ComponentParamters = new Dictionary<string, object>()
					{
						["Customers"] = customers.Items
					}
				}).ConfigureAwait(false);

				// A null result, as when the selection dialog is cancelled, leaves this dialog
				// open so the cashier can search again.
				if (result is not null)
				{
					await this.Close(new CreditPaySearchCustomerDialogResult()
					{
						Customer = result
					});
				}
			}
		});
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "m-modal m-keyboard-modal");
		builder.AddAttribute(2, "data-flag", "CreditPaySearchCustomerDialog");

		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "m-modal__header");
		builder.AddMarkupContent(5, "<div class=\"m-modal__title\">挂账</div>");
		builder.OpenElement(6, "div");
		builder.AddAttribute(7, "class", "m-modal__close-btn");
		builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(this.Close)));
		builder.AddMarkupContent(9, "<i class=\"iconfont icon-modal-close\"></i>");
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenElement(10, "div");
		builder.AddAttribute(11, "class", "m-modal__body");
		builder.OpenElement(12, "div");
		builder.AddAttribute(13, "class", "m-keypad-input m-keyboard-modal__keypad-input");
		builder.OpenElement(14, "div");
		builder.AddAttribute(15, "class", "m-keypad-input__content");
		builder.OpenComponent<DallalinInput>(16);
		builder.AddComponentParameter(17, "Class", "m-keypad-input__dallalin-input");
		builder.AddComponentParameter(18, "IsAutoFocus", true);
		builder.AddComponentParameter(19, "PlaceHolder", "请输入挂账人姓名或手机后4位");
		builder.AddComponentParameter(20, "ShowClear", true);
		builder.AddComponentParameter(21, "InputType", DallalinInput.DallalinInputType.Text);
		builder.AddComponentParameter(22, "UseInputEvent", true);
		builder.AddComponentParameter(23, "ShowKeyBoard", true);
		builder.AddComponentParameter(24, "KeyBoardType", KeyBoardType.手写);
		builder.AddComponentParameter(25, "Value", this.keyword);
		builder.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<string>(this, value => this.keyword = value));
		builder.AddComponentReferenceCapture(27, component => this.inputComp = (DallalinInput)component);
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		builder.OpenComponent<NumberKeyboardCompForSystem>(28);
		builder.AddComponentParameter(29, "Class", "m-keyboard-modal__keyboard");
		// The keyboard is given OnBeforSendKey as its BeforSendKey hook.
		builder.AddComponentParameter(30, "BeforSendKey", new Func<Task>(this.OnBeforSendKey));
		builder.CloseComponent();
		builder.CloseElement();

		builder.OpenElement(31, "div");
		builder.AddAttribute(32, "class", "m-modal__footer");
		builder.OpenElement(33, "div");
		builder.AddAttribute(34, "class", "m-modal__btns m-modal__btns--avg");
		builder.OpenElement(35, "button");
		builder.AddAttribute(36, "class", "m-modal__btn m-modal__btn--default");
		builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(this.Close)));
		builder.AddContent(38, "取消");
		builder.CloseElement();
		builder.OpenComponent<BootstrapBlazor.Components.Button>(39);
		builder.AddComponentParameter(40, "class", "m-modal__btn m-modal__btn--primary");
		builder.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(this.Submit)));
		// Disabled while the keyword is null, empty or whitespace, matching the check at the start
		// of Submit.
		builder.AddComponentParameter(42, "IsDisabled", string.IsNullOrWhiteSpace(this.keyword));
		builder.AddAttribute(43, "ChildContent", (RenderFragment)(child => child.AddContent(0, "确定")));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
	}
}
