/*
 * Renders a modal dialog where the user picks one of two sold-out modes for a named request, then
 * returns that choice. The Type field holds the selected mode and starts at 1. Clicking an option
 * card calls OnSwitchType. Because the click callback is bound to this component, the re-render
 * moves the "selected" class to that card. The confirm button passes IsConfirm true and the
 * current Type to Close, while the header close icon and the footer close button call the
 * parameterless Close inherited from BaseDialog.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using DALLALIN.RMS.Models.ViewModels.Saleout;
using DALLALIN.RMS.POS.Components.Cores;


namespace DALLALIN.RMS.POS.Pages.Saleout
{
	public class SaleoutRequestSettingDialog : BaseDialog<RequestSaleoutResultViewModel>
	{
		/// <summary>
		/// Added as a bare attribute to every element and inline markup fragment below, so each
		/// node the dialog renders carries the same marker attribute.
		/// </summary>
		private const string ScopeAttribute = "b-9d3w7t7zdg";

		[Parameter]
		public string RequestName { get; set; }

		/// <summary>
		/// Value 1 is the long-term sold-out card, which is cleared only by hand, and 2 is the
		/// sold-out-today card, cleared after the business day ends; each new dialog opens with 1
		/// selected.
		/// </summary>
		private int Type = 1;

		private void OnSwitchType(int type)
		{
			Type = type;
		}

		private async Task OnConfirm()
		{
			// This object is what the caller receives; for example, clicking the second card and
			// then confirming yields IsConfirm true and SaleoutType 2.
			await Close(new RequestSaleoutResultViewModel() { IsConfirm = true, SaleoutType = Type});
		}

		/// <summary>
		/// Each sequence number is tied to its call site so the renderer can match nodes between
		/// renders; when editing, keep every number unique and unchanged for the same call.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "m-modal srs-modal");
			builder.AddAttribute(2, "data-flag", "SaleoutRequestSettingDialog");
			builder.AddAttribute(3, ScopeAttribute);

			// Header with title and close button
			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "m-modal__header");
			builder.AddAttribute(6, ScopeAttribute);
			builder.OpenElement(7, "div");
			builder.AddAttribute(8, "class", "m-modal__title");
			builder.AddAttribute(9, ScopeAttribute);
			builder.OpenElement(10, "span");
			builder.AddAttribute(11, ScopeAttribute);
			builder.AddMarkupContent(12, "设置沽清-");
			// A null RequestName renders as an empty string, leaving only the fixed title prefix.
			builder.AddContent(13, RequestName ?? "");
			builder.CloseElement();
			builder.CloseElement();
			builder.OpenElement(15, "div");
			builder.AddAttribute(16, "class", "m-modal__close-btn");
			builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
			builder.AddAttribute(18, ScopeAttribute);
			builder.AddMarkupContent(19, "<i class=\"iconfont icon-modal-close\" " + ScopeAttribute + "></i>");
			builder.CloseElement();
			builder.CloseElement();

			// Body with the two sold-out options
			builder.OpenElement(21, "div");
			builder.AddAttribute(22, "class", "m-modal__body");
			builder.AddAttribute(23, ScopeAttribute);
			builder.OpenElement(24, "div");
			builder.AddAttribute(25, "class", "srs-op");
			builder.AddAttribute(26, ScopeAttribute);

			builder.OpenElement(27, "div");
			// Selection is recomputed from Type on every render; with Type 1 this card gets
			// "srs-op__option selected" and the second card gets "srs-op__option " with only a
			// trailing space.
			builder.AddAttribute(28, "class", "srs-op__option " + (Type == 1 ? "selected" : ""));
			builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSwitchType(1)));
			builder.AddAttribute(30, ScopeAttribute);
			builder.AddMarkupContent(31, "<span class=\"src-op__title\" " + ScopeAttribute + ">长期售罄</span>\r\n                ");
			builder.AddMarkupContent(32, "<span class=\"srs-op__desc\" " + ScopeAttribute + ">需要手动取消沽清</span>");
			builder.CloseElement();

			builder.OpenElement(34, "div");
			builder.AddAttribute(35, "class", "srs-op__option " + (Type == 2 ? "selected" : ""));
			builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSwitchType(2)));
			builder.AddAttribute(37, ScopeAttribute);
			builder.AddMarkupContent(38, "<span class=\"src-op__title\" " + ScopeAttribute + ">今日售罄</span>\r\n                ");
			builder.AddMarkupContent(39, "<span class=\"srs-op__desc\" " + ScopeAttribute + ">将在营业日结束后自动取消沽清</span>");
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();

			// Footer with close and confirm buttons
			builder.OpenElement(41, "div");
			builder.AddAttribute(42, "class", "m-modal__footer srs-modal__footer");
			builder.AddAttribute(43, ScopeAttribute);
			builder.OpenElement(44, "div");
			builder.AddAttribute(45, "class", "m-modal__btns m-modal__btns--avg");
			builder.AddAttribute(46, ScopeAttribute);

			builder.OpenElement(47, "button");
			builder.AddAttribute(48, "class", "m-modal__btn m-modal__btn--default");
			// This uses the same handler as the header icon, so both buttons take the
			// parameterless Close path instead of passing a result object as OnConfirm does.
			builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
			builder.AddAttribute(50, ScopeAttribute);
			builder.AddMarkupContent(51, "关闭");
			builder.CloseElement();

			builder.OpenElement(53, "button");
			builder.AddAttribute(54, "class", "m-modal__btn m-modal__btn--primary");
			builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnConfirm)));
			builder.AddAttribute(56, ScopeAttribute);
			builder.AddMarkupContent(57, "确认沽清设置");
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();
		}
	}
}
