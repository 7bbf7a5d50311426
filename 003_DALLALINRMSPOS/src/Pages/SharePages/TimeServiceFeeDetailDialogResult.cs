/*
 * Tells the caller which fee change was made and its value.
 */
namespace DALLALIN.RMS.POS.Pages.SharePages;

public class TimeServiceFeeDetailDialogResult
{
    //1-修改金额 2-修改时间
    public int Type { get; set; }

    public string Data { get; set; }
}
