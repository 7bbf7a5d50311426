/*
 * Carries an integer type, a table name, a dish name, and dish and order-dish ids.
 */
namespace DALLALIN.RMS.Models.ViewModels.KDS;

public class KdsMsgDataForReminderDishVModel
{
    public int reminderDishType { get; set; }
    public string tableName { set; get; }
    public string dishName { get; set; }
    public long dishId { get; set; }
    public long orderDishId { get; set; }
}
