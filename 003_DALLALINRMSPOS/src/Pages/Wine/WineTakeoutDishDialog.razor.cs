/*
 * Lets the user tick dish items from a wine order and submit them for takeout along with a remark.
 * Submit keeps only items that are ticked and have a positive takeout quantity, then closes with
 * them as the result. Cancelling closes with an empty result object.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.ViewModels.Wine;

namespace DALLALIN.RMS.POS.Pages.Wine
{
    /// <summary>
    /// 取出物品弹窗
    /// </summary>
    public partial class WineTakeoutDishDialog : BaseDialog<WineTakeoutSelected>
    {
        private bool checkAll = false;

        private string remark;

        protected override void OnInitialized()
        {
            base.OnInitialized();
        }

        private void SelectAll()
        {
            // The flag is only flipped here, never by single-item clicks, so the next press sets
            // every item from this flag rather than from the items' current state.
            checkAll = !checkAll;
            Items.ForEach(x => x.IsSelected = checkAll);
        }

        private void OnSelectItem(WineOrderDishItem item)
        {
            item.IsSelected = !item.IsSelected;
        }

        public override async Task Submit()
        {
            // An item that is ticked but has a zero quantity is dropped here.
            var selecteds = Items
                .Where(i => i.IsSelected && i.TakeOutQuantity > 0)
                .ToList();

            if (selecteds.Count == 0)
            {
                await AlertDialog.ShowErrorMessage("请勾选需要取出的物品并设置数量");
                // Returning without closing keeps the dialog open so the user can fix the
                // selection.
                return;
            }

            await this.Close(new WineTakeoutSelected
            {
                DishItems = selecteds,
                Remark = this.remark,
            });
        }

        public override async Task Close()
        {
            // Cancelling still returns an object rather than null, with no items or remark set.
            await this.Close(new WineTakeoutSelected());
        }

        [Parameter] public List<WineOrderDishItem> Items { get; set; } = [];

        private bool IsPrint = true;
    }
}
