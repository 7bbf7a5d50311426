/*
 * Node of a banquet type tree, linking upward by ParentId and downward through a Children list
 * that starts empty.
 */
namespace DALLALIN.RMS.Models.ViewModels.Booking;

public class BanquetTypeViewModel
{
    public long Id { get; set; }
    public string Name { get; set; }

    public long ParentId { get; set; }

    public int Sort { get; set; }

    public List<BanquetTypeViewModel> Children { get; set; } = new List<BanquetTypeViewModel>();
}
