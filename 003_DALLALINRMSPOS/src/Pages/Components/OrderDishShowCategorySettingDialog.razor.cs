/*
 * A dialog that edits how dish categories appear on the ordering screen for this device: which
 * category levels show, how many rows each level takes, and which extra category tabs are shown.
 * On init it loads this device's section of the local config into a deep-cloned working copy, or
 * builds defaults when none exists, and every control binds to that copy. Submit clones the full
 * local config, swaps in the edited section, saves it through PosConfigService and then closes
 * with DialogResult.Yes. Cancel just closes, and the edits are lost with the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.POS.Cores.Models;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using System.Threading.Tasks;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Components;

public class OrderDishShowCategorySettingDialog  : BaseDialog<DialogResult>
{
	/// <summary>
	/// Scoped-CSS attribute added to every element; the markup strings repeat the same literal, so
	/// both must change together.
	/// </summary>
	const string ScopeId = "b-px5wvcvqv6";

	public OrderDishShowCategorySettingDialog()
	{
		// The option values are strings, but they feed RadioList<int>, so they bind to the int row
		// counts 1 to 3.
		rowsItems = new List<SelectedItem>
		{
			new SelectedItem { Text = "1行", Value = "1" },
			new SelectedItem { Text = "2行", Value = "2" },
			new SelectedItem { Text = "3行", Value = "3" }
		};

		// ShowType codes used by BuildRenderTree: 1 shows big and small categories, 2 only big
		// ones, 3 only small ones.
		showTypeItems = new List<SelectedItem>
		{
			new SelectedItem { Text = "显示大小类", Value = "1" },
			new SelectedItem { Text = "仅显示大类", Value = "2" },
			new SelectedItem { Text = "仅显示小类", Value = "3" }
		};
    }

	/// <summary>
	/// Decides whether the often-ordered-dishes switch is offered; the default enum value also
	/// shows it.
	/// </summary>
	[Parameter]
	public ParentContainerType ParentType { get; set; }
	OrderDishShowCategorySettingVModel setting = new OrderDishShowCategorySettingVModel();
	List<SelectedItem> rowsItems;
	List<SelectedItem> showTypeItems;

	protected override async Task OnInitializedAsync()
	{
		await base.OnInitializedAsync();
		LoadSetting();
	}

	void LoadSetting()
	{
		// Keyed by the device serial, so each terminal keeps its own setting.
		var setting = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).OrderDishShowCategorySetting;
		if (setting == null)
		{
			// Defaults used when the device has no saved section: both levels with one row each,
			// and the promotion and often-ordered tabs off.
			setting = new OrderDishShowCategorySettingVModel
			{
				BigCategoryRows = 1,
				IsShowAllType = true,
				IsShowOrderLabelType = true,
				IsShowPackageType = true,
				IsShowPromoType = false,
				IsShowOftenOrderDishes = false,
				ShowType = 1,
				SmallCategoryRows = 1
			};
		}
		// Editing a clone leaves the cached config unchanged until Submit saves it.
		this.setting = setting.DeepCloneByEmit();
	}

	public override async Task Submit()
	{
		await InvokeInLoadingWithLoadingTimer(async () =>
		{
			// The whole config is also cloned, so the cache is not mutated before saving; the
			// third argument names the one property being saved.
			var config = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn()).DeepCloneByEmit();
			config.OrderDishShowCategorySetting = setting;
			var service = new PosConfigService();
			await service.SavePosConfigAsync(WindowsHelper.GetDeviceSn(), config, ["OrderDishShowCategorySetting"]);
			// Close is reached only after the awaited save has completed.
			await Close(DialogResult.Yes);
		});
	}

	/// <summary>
	/// Sequence numbers stay fixed per call site; each helper call gets a fixed starting number
	/// with room for its own offsets.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "m-modal setting-modal");
		builder.AddAttribute(2, "data-modal", "OrderDishShowCategorySettingDialog");
		builder.AddAttribute(3, ScopeId);
		builder.AddMarkupContent(4, "<div class=\"m-modal__header\" b-px5wvcvqv6><div class=\"m-modal__title\" b-px5wvcvqv6>分类展示设置</div></div>\r\n    ");

		builder.OpenElement(5, "div");
		builder.AddAttribute(6, "class", "m-modal__body setting-modal__body");
		builder.AddAttribute(7, ScopeId);
		builder.OpenElement(8, "div");
		builder.AddAttribute(9, "class", "setting");
		builder.AddAttribute(10, ScopeId);
		builder.AddMarkupContent(11, "<div class=\"setting__title\" b-px5wvcvqv6>显示类别</div>\r\n            ");

		builder.OpenElement(12, "div");
		builder.AddAttribute(13, "class", "setting__item setting__item--block");
		builder.AddAttribute(14, ScopeId);
		builder.OpenElement(15, "div");
		builder.AddAttribute(16, "class", "setting__control");
		builder.AddAttribute(17, ScopeId);
		builder.OpenComponent<RadioList<int>>(18);
		builder.AddComponentParameter(19, "class", "setting__bs-radio-list");
		builder.AddComponentParameter(20, "Items", (IEnumerable<SelectedItem>)showTypeItems);
		builder.AddComponentParameter(21, "IsButton", false);
		builder.AddComponentParameter(22, "Value", setting.ShowType);
		// The callback is created with this dialog as its receiver, so picking a show type
		// re-renders the dialog and the row pickers below appear or vanish at once.
		builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<int>(this, value => setting.ShowType = value));
		builder.AddComponentParameter(24, "ValueExpression", (Expression<Func<int>>)(() => setting.ShowType));
		builder.AddComponentParameter(25, "ItemTemplate", (RenderFragment<SelectedItem>)(context => itemBuilder =>
		{
			itemBuilder.OpenElement(26, "div");
			itemBuilder.AddAttribute(27, ScopeId);
			itemBuilder.AddContent(28, context.Text);
			itemBuilder.CloseElement();
		}));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();

		// Example: ShowType 2 renders only the big-category row picker, 3 only the small one, and
		// 1 renders both.
		if (setting.ShowType == 1 || setting.ShowType == 2)
		{
			// AddRowsItem uses seq through seq+12, so 29 covers 29–41, the small-category block
			// starts at 42, and the switches start at 55.
			AddRowsItem(builder, 29, "大类显示行数", setting.BigCategoryRows, value => setting.BigCategoryRows = value, () => setting.BigCategoryRows);
		}
		if (setting.ShowType == 1 || setting.ShowType == 3)
		{
			AddRowsItem(builder, 42, "小类显示行数", setting.SmallCategoryRows, value => setting.SmallCategoryRows = value, () => setting.SmallCategoryRows);
		}

		builder.OpenElement(55, "div");
		builder.AddAttribute(56, "class", "setting__content");
		builder.AddAttribute(57, ScopeId);
		// AddSwitchItem uses seq through seq+10, so 58 runs to 68. That leaves 69 for the
		// separator and 70 for the next switch. The last switch at 105 ends at 115, just before
		// 116.
		AddSwitchItem(builder, 58, "全部单独分类显示", setting.IsShowAllType, value => setting.IsShowAllType = value, () => setting.IsShowAllType);
		builder.AddMarkupContent(69, "\r\n                ");
		AddSwitchItem(builder, 70, "促销活动单独分类显示", setting.IsShowPromoType, value => setting.IsShowPromoType = value, () => setting.IsShowPromoType);
		builder.AddMarkupContent(81, "\r\n                ");
		AddSwitchItem(builder, 82, "套餐单独分类显示", setting.IsShowPackageType, value => setting.IsShowPackageType = value, () => setting.IsShowPackageType);
		builder.AddMarkupContent(93, "\r\n                ");
		AddSwitchItem(builder, 94, "点餐标签单独分类显示", setting.IsShowOrderLabelType, value => setting.IsShowOrderLabelType = value, () => setting.IsShowOrderLabelType);
		// When this switch is hidden, IsShowOftenOrderDishes keeps its loaded value and is saved
		// with it.
		if (ParentType == ParentContainerType.SnackOrderDish || ParentType == default)
		{
			AddSwitchItem(builder, 105, "显示常点菜", setting.IsShowOftenOrderDishes, value => setting.IsShowOftenOrderDishes = value, () => setting.IsShowOftenOrderDishes);
		}
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();

		builder.AddMarkupContent(116, "\r\n    ");
		builder.OpenElement(117, "div");
		builder.AddAttribute(118, "class", "m-modal__footer");
		builder.AddAttribute(119, ScopeId);
		builder.OpenElement(120, "div");
		builder.AddAttribute(121, "class", "m-modal__btns m-modal__btns--avg");
		builder.AddAttribute(122, ScopeId);

		builder.OpenComponent<Button>(123);
		builder.AddComponentParameter(124, "class", "m-modal__btn m-modal__btn--default");
		// Cancel calls Close without saving, so the working copy is dropped with the dialog.
		builder.AddComponentParameter(125, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
		builder.AddComponentParameter(126, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(127, "取消")));
		builder.CloseComponent();
		builder.AddMarkupContent(128, "\r\n            ");
		builder.OpenComponent<Button>(129);
		builder.AddComponentParameter(130, "class", "m-modal__btn m-modal__btn--primary");
		builder.AddComponentParameter(131, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
		builder.AddComponentParameter(132, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(133, "确定")));
		builder.CloseComponent();

		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Renders a labelled row with a button-style radio list over rowsItems that writes one int row
	/// count through setValue; valueExpression tells the list which member it binds.
	/// </summary>
	void AddRowsItem(RenderTreeBuilder builder, int seq, string label, int value, Action<int> setValue, Expression<Func<int>> valueExpression)
	{
		builder.OpenElement(seq, "div");
		builder.AddAttribute(seq + 1, "class", "setting__item setting__item--block");
		builder.AddAttribute(seq + 2, ScopeId);
		builder.AddMarkupContent(seq + 3, $"<div class=\"setting__label\" b-px5wvcvqv6>{label}</div>\r\n                    ");
		builder.OpenElement(seq + 4, "div");
		builder.AddAttribute(seq + 5, "class", "setting__control setting__control--right");
		builder.AddAttribute(seq + 6, ScopeId);
		builder.OpenComponent<RadioList<int>>(seq + 7);
		builder.AddComponentParameter(seq + 8, "Items", (IEnumerable<SelectedItem>)rowsItems);
		builder.AddComponentParameter(seq + 9, "IsButton", true);
		builder.AddComponentParameter(seq + 10, "Value", value);
		builder.AddComponentParameter(seq + 11, "ValueChanged", EventCallback.Factory.Create<int>(this, setValue));
		builder.AddComponentParameter(seq + 12, "ValueExpression", valueExpression);
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Uses the same layout as AddRowsItem but with a Switch bound to a bool, and uses eleven
	/// sequence numbers starting at seq.
	/// </summary>
	void AddSwitchItem(RenderTreeBuilder builder, int seq, string label, bool value, Action<bool> setValue, Expression<Func<bool>> valueExpression)
	{
		builder.OpenElement(seq, "div");
		builder.AddAttribute(seq + 1, "class", "setting__item");
		builder.AddAttribute(seq + 2, ScopeId);
		builder.AddMarkupContent(seq + 3, $"<div class=\"setting__label\" b-px5wvcvqv6>{label}</div>\r\n                    ");
		builder.OpenElement(seq + 4, "div");
		builder.AddAttribute(seq + 5, "class", "setting__control setting__control--right");
		builder.AddAttribute(seq + 6, ScopeId);
		builder.OpenComponent<Switch>(seq + 7);
		builder.AddComponentParameter(seq + 8, "Value", value);
		builder.AddComponentParameter(seq + 9, "ValueChanged", EventCallback.Factory.Create<bool>(this, setValue));
		builder.AddComponentParameter(seq + 10, "ValueExpression", valueExpression);
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();
	}
}
