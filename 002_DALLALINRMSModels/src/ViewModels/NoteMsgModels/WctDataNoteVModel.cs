/*
 * Message payload carrying an order id and an order log id.
 */
namespace DALLALIN.RMS.Models.ViewModels.NoteMsgModels;

public class WctDataNoteVModel
{
    /// <summary>
    /// 外卖订单ID
    /// </summary>
    public long WctOrderId { get; set; }
    
    public long WctOrderLogId { get; set; }
}
