/*
 * A dialog for entering how much of a wine dish to store, either as a whole-bottle count typed
 * into an input or as a percentage of an opened bottle chosen from presets or a custom sub-dialog.
 * Initialization copies the mode and quantity of the incoming Dish into local fields and
 * deep-clones it into ResDish. The tab and percent handlers update only those fields. Submit
 * writes them onto the clone, assigns an id if needed, rejects a zero quantity and closes the
 * dialog with the clone.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.ViewModels.Wine;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using Microsoft.JSInterop;

namespace DALLALIN.RMS.POS.Pages.Wine
{
    /// <summary>
    /// 存酒数量录入
    /// </summary>
    public partial class WineDishQuantityInputDialog : BaseDialog<WineSaveDishItemViewModel>
    {
        [Parameter]
        public WineSaveDishItemViewModel Dish { get; set; }

        /// <summary>
        /// 返回的菜品
        /// </summary>
        private WineSaveDishItemViewModel ResDish { get; set; }

        /// <summary>
        /// The whole-bottle tab is always present; the opened-bottle tab is added during
        /// initialization only when Dish.IsOpeningBottle is 1.
        /// </summary>
        private List<SelectedItem> SelectedItems = new()
		{
			new SelectedItem() { Text = "整瓶",  Value = "0" },
		};

        private readonly int[] presetPercents = [20, 30, 50, 70, 80, 90];

		/// <summary>
		/// 0 means the quantity comes from addQuantity; 1 means it comes from SelectedPercent as a
		/// fraction of a bottle.
		/// </summary>
		private int isOpenBottle = 0;


		private string? addQuantity;

		private int? SelectedPercent { get;set; }

		private string? SelectedPercentDesc { get;set; }


        private DallalinInput? inputComp;

        /// <summary>
        /// 是否自定义
        /// </summary>
        private bool isCustom = false;
        /// <summary>
        /// 自定义百分比
        /// </summary>
        private int customPercent = 0;

        protected override Task OnInitializedAsync()
        {
			isOpenBottle = Dish.IsSaleAsOpeningBottle;
            if (isOpenBottle == 1)
            {
				// SaveQuantity holds a bottle fraction, so 0.5 becomes 50, and the int cast
				// truncates, so 0.555 becomes 55.
				SelectedPercent = (int)(Dish.SaveQuantity * 100);
                SelectedPercentDesc = $"{SelectedPercent}%瓶";
            }
            else
            {
                addQuantity = Dish.SaveQuantity.ToString("0.##");
            }

            // Submit edits this clone rather than the Dish passed in by the caller.
            ResDish = Dish.DeepCloneByEmit();


            if (Dish.IsOpeningBottle == 1)
            {
                SelectedItems.Add(new SelectedItem() { Text = "开瓶",  Value = "true" });
            }
            return base.OnInitializedAsync();
        }

        private async Task SwitchTab(IEnumerable<SelectedItem> values, int val)
		{
			isOpenBottle = val;
            StateHasChanged();
            await Task.CompletedTask;
        }

		private Task SwitchTab(int open)
		{ 
			isOpenBottle= open;
			return Task.CompletedTask;
		}

		/// <summary>
		/// 选择百分比
		/// </summary>
		/// <param name="p"></param>
		private void SelectPercent(int p)
		{
			isCustom = false;
            SelectedPercent = (int)p;
			SelectedPercentDesc = $"{SelectedPercent}%瓶";
        }

		/// <summary>
		/// 自定义百分比
		/// </summary>
		/// <returns></returns>
		private async Task SelectCustomAsync()
		{
			var op = new DialogCompOption { Title = "自定义余量", Size = Size.Large };
            var res = await AlertDialog.ShowDialog<WineDishCustomDialog, int>(op);
            // A result of zero or less leaves the current selection unchanged.
            if (res > 0)
			{
				isCustom = true;
				customPercent = res;
                SelectedPercent = (int)res;
                SelectedPercentDesc = $"{SelectedPercent}%瓶";
            }
        }

        private async Task OnBeforSendKey()
        {
            await Invoke(async () =>
            {
                // Focus is moved to the input only when the script function reports that no text
                // field is focused.
                if (!await JSRuntime.InvokeAsync<bool>("isTextFoucs"))
                {
                    await inputComp.FocusAsync();
                }
            }, default, default);
        }

        private string GetBottleSizeText(int p)
        {
            return p switch
            {
                30 => $"小半瓶",
                50 => $"半瓶",
                80 => $"大半瓶",
                _ => "",
            };
        }

        public override async Task Submit()
		{
            // A dish whose Id is 0 gets a new snowflake id; otherwise the existing id is kept.
            ResDish.Id = (Dish.Id == 0) ? SnowFlakeUtil.GetId() : Dish.Id;

			ResDish.IsSaleAsOpeningBottle = isOpenBottle;
            if (isOpenBottle == 0)
            {
                // The typed text is converted to an integer with 0 as the fallback argument, and a
                // zero result is rejected below.
                ResDish.SaveQuantity = addQuantity.ToInt(0);
            }
			else
			{
				// For example, 70 becomes 0.7 with the description "70%"; if no percent is
				// selected the result is 0.
				ResDish.SaveQuantity = ((decimal)(SelectedPercent ?? 0) /100).ToDecimal(0);
                ResDish.QuantityRateDesc = (ResDish.SaveQuantity * 100).ToString("F0") + "%";
            }
			// On zero, an error is shown and the dialog stays open without returning a result.
			if(ResDish.SaveQuantity == 0)
			{
				await AlertDialog.ShowErrorMessage("数量不可为0");
				return;
            }
			await Close(ResDish);
        }
    }
}
