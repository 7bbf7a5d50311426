/*
 * Lets the user pick a wine location from a supplied list, or type a new name that is saved
 * through the wine service and added to that list. The pick is held in a working copy until Submit
 * copies it back. Both Submit and Close return a tuple of whether a location was added and the
 * committed location.
 */
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Business.Services.Wine;
using DALLALIN.RMS.Models.ViewModels.Wine;
using DALLALIN.RMS.POS.Components.Cores;
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALLALIN.RMS.POS.Components;

namespace DALLALIN.RMS.POS.Pages.Wine;

public partial class WineLocationDialog : BaseDialog<(bool IsAddValue, WineLocationParamModel SelectData)>
{
    [Parameter]
    public List<WineLocationParamModel> DisplayLocations { get; set; } = new List<WineLocationParamModel>();

    [Parameter]
    public WineLocationParamModel SelectedLocation { get; set; } = new WineLocationParamModel();

    [Parameter]
    public bool CanShowAddButton { get; set; }

    /// <summary>
    /// Working pick: it starts as the passed-in location and replaces SelectedLocation only on
    /// Submit.
    /// </summary>
    protected WineLocationParamModel SelectedData { get; set; } = null!;

    protected bool ShowAddInput { get; set; }

    protected string NewLocation { get; set; } = null!;

    protected bool IsAdding { get; set; }

    protected override Task OnInitializedAsync()
    {
        SelectedData = SelectedLocation;
        return base.OnInitializedAsync();
    }

    protected void SelectLocation(WineLocationParamModel item)
    {
        SelectedData = item;
    }

    protected async Task AddCustomLocation()
    {
        if (NewLocation.IsNullOrEmpty())
        {
            return;
        }
        // Exact, case-sensitive name match. An existing name is just selected, with no save and no
        // change to IsAdding.
        var exists = DisplayLocations.FirstOrDefault(x => x.Name == NewLocation);
        if (exists != null)
        {
            SelectLocation(exists);
            ShowAddInput = false;
            return;
        }

        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            WineLocationParamModel location = await new WineService().SaveLocationAsync(new WineLocationParamModel
            {
                Name = NewLocation
            });

            // Adds to the same list object the parent passed in, so the new entry stays visible
            // there.
            DisplayLocations.Add(location);

            SelectLocation(location);
            ShowAddInput = false;
            // Never reset afterwards, so even a cancel reports that a location was added.
            IsAdding = true;
        }, "加载中，请稍候...");
    }

    public override async Task Submit()
    {
        SelectedLocation = SelectedData;
        (bool, WineLocationParamModel) tuple = default;
        tuple.Item1 = IsAdding;
        tuple.Item2 = SelectedLocation;
        await Close(tuple);
    }

    public override async Task Close()
    {
        (bool, WineLocationParamModel) tuple = default;
        tuple.Item1 = IsAdding;
        // Returns the passed-in location, dropping any unsubmitted pick.
        tuple.Item2 = SelectedLocation;
        await Close(tuple);
    }
}
