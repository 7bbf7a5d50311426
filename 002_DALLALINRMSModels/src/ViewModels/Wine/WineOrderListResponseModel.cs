/*
 * Reuses every WineOrderBaseInfo member unchanged as one row of the order list.
 */
namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    public class WineOrderListResponseModel: WineOrderBaseInfo
    {
    }
}
