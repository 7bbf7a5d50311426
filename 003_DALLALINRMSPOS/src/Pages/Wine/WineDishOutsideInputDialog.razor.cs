/*
 * Builds a wine-storage item entered by hand, starting it as an outside, opened bottle. The user
 * types a name and unit, then either enters a whole count or, in opened-bottle mode, picks a
 * percentage of a bottle from presets or from a custom dialog. Submit checks the fields, turns the
 * chosen mode into SaveQuantity and closes the dialog with the model as its result.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Wine;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Wine;

public partial class WineDishOutsideInputDialog : BaseDialog<WineSaveDishItemViewModel>
{
	private WineSaveDishItemViewModel ResDish { get; set; }

	private string addQuantity = null;

	private readonly int[] presetPercents = new[] { 20, 30, 50, 70, 80, 90 };

	private bool isCustom = false;
	private string customPercent = null;

	private int? SelectedPercent { get; set; }
	private string SelectedPercentDesc { get; set; } = null;

	private DallalinInput inputComp;
	
	protected override Task OnInitializedAsync()
	{
		// Both flags start at 1, and Submit never changes them.
		ResDish = new() { IsOpeningBottle = 1, IsOutSide = 1 };

		return base.OnInitializedAsync();
	}

	protected override async Task OnAfterRenderAsync(bool firstRender)
	{
		await base.OnAfterRenderAsync(firstRender);

		if (firstRender)
		{
			// Waits briefly before selecting all the input's text, and does nothing if the input
			// reference is still unset.
			await Task.Delay(100);
			if (inputComp != null)
				await inputComp.SelectAllTextAsync();
		}
	}

	/// <summary>
	/// 切换tab
	/// </summary>
	/// <param name="open"></param>
	private Task SwitchTab(int open)
	{
		// Submit treats 0 as whole-count mode and any other value as percentage mode.
		ResDish.IsSaleAsOpeningBottle = open;

		return Task.CompletedTask;
	}

	private void SelectPercent(int p)
	{
		isCustom = false;

		SelectedPercent = p;
		SelectedPercentDesc = $"{SelectedPercent}%瓶";
	}

	private async Task OnBeforSendKey()
	{
		await Invoke(async () =>
		   {
			   if (inputComp != null)
				   await inputComp.FocusAsync();
		   }, null);
	}

	private string GetBottleSizeText(int p)
	{
		return p switch
		{
			50 => "半瓶",
			30 => "小半瓶",
			80 => "大半瓶",
			_ => ""
		};
	}

	private async Task SelectCustomAsync()
	{
		var option = new DialogCompOption()
		{
			Title = "自定义余量",
			Size = Size.Large,
			ShowHeader = false,
			ModalClass = "m-bs-fullscreen-modal"
		};

		var withDefault = await AlertDialog.ShowDialog<WineDishCustomDialog, int>(option);

		// Only a positive result replaces the selection; zero leaves the earlier choice unchanged.
		if (withDefault > 0)
		{
			isCustom = true;

			customPercent = withDefault.ToString("0.##");
			SelectedPercent = withDefault;
			SelectedPercentDesc = $"{SelectedPercent}%瓶";
		}

	}

	public override async Task Submit()
	{

		if (ResDish.DishName.IsNullOrEmpty())
		{
			await AlertDialog.ShowErrorMessage("商品名称不能为空");
			return;
		}

		if (ResDish.UnitName.IsNullOrEmpty())
		{
			await AlertDialog.ShowErrorMessage("商品单位不能为空");
			return;
		}

		ResDish.Id = RMS.Common.SnowFlake.SnowFlakeUtil.GetId();

		if (ResDish.IsSaleAsOpeningBottle == 0)
			ResDish.SaveQuantity = addQuantity.ToInt();
		else
		{
			// The percentage becomes a fraction: 70 gives SaveQuantity 0.70 and QuantityRateDesc
			// "70%". With nothing selected this is 0, which the zero check rejects.
			ResDish.SaveQuantity = (SelectedPercent.GetValueOrDefault() / 100m).ToDecimal();
			ResDish.QuantityRateDesc = $"{ResDish.SaveQuantity * 100:F0}%";
		}

		// This check applies to both modes.
		if (ResDish.SaveQuantity == 0)
		{
			await AlertDialog.ShowErrorMessage("数量不可为0");
			return;
		}

		await Close(ResDish);
	}
}
