/*
 * A dialog that shows a titled list of options where checking one clears all the others. Saving
 * returns every item still checked. The Title and ListViewModels parameters write straight into
 * the fields the dialog reads and mutates, so IsChecked changes land on the caller's own objects.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using static DALLALIN.RMS.POS.Pages.Login;
using DALLALIN.RMS.Print;
using SqlSugar;
using System.Text.Json;

namespace DALLALIN.RMS.POS.Pages.CommonDialog
{
    public partial class SingleChoiceDialog : BaseDialog<List<SingleChoiceViewModel>>
    {



        private string title = "";
        private List<SingleChoiceViewModel> viewModels = new List<SingleChoiceViewModel>();

        [Parameter] public string? Title { get => title; set => title = value; }
        [Parameter] public List<SingleChoiceViewModel> ListViewModels { get => viewModels; set => viewModels = value; }

        protected override Task OnInitializedAsync()
        {
            return base.OnInitializedAsync();
        }

        private async void SaveClick()
        {
            // Gives an empty list if nothing was checked.
            var selectList = viewModels.Where(x => x.IsChecked).ToList();
            await Close(selectList);
        }



        /// <summary>
        /// Unchecks every item, then checks the chosen one. With A checked and B chosen, only B
        /// ends up checked. Choosing the already checked item keeps it checked, so a choice can't
        /// be cleared this way.
        /// </summary>
        private void CheckChanged(SingleChoiceViewModel choiceListView)
        {
            foreach (var item in viewModels)
            {
                item.IsChecked = false;
            }

            choiceListView.IsChecked = true;
        }
    }

    /// <summary>
    /// A row of the list, identified by Id and shown by Name, with IsChecked set by the dialog.
    /// </summary>
    public class SingleChoiceViewModel
    {
        public long Id { get; set; }

        public string? Name { get; set; }


        public bool IsChecked { get; set; }
    }
}
