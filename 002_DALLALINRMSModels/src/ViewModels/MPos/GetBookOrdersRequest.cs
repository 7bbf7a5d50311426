/*
 * Wraps a list of booking order ids for a single request.
 */
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.MPos;

public class GetBookOrdersRequest
{
    public List<long> BookingOrderIds { get; set; }
}
