/*
 * Pairs one booking order id with the ids of the selected tables.
 */
using System.Collections.Generic;
namespace DALLALIN.RMS.Models.ViewModels.MPos;

public class BookOpenTableRequest
{
    public long BookingOrderId { get; set; }

    public List<long> SelectTableIds { get; set; }
}
