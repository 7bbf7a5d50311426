/*
 * Print record query filters. Numeric filters start at -1, and the time range covers the three
 * days before each instance was created.
 */
namespace DALLALIN.RMS.Models.ViewModels.Print;

public class PrintRecordViewModelListParam : BaseListParamModel
{
    public long PrinterId { get; set; } = -1;
    public int PrintTicketType { get; set; } = -1;
    public int PrintStatus { get; set; } = -1;

    public long OperatorId { get; set; } = -1;
    public string DishName { get; set; } = "";

    public DateTime BeginTime { get; set; } = DateTime.Now.AddDays(-3);

    public DateTime EndTime { get; set; } = DateTime.Now;
}
