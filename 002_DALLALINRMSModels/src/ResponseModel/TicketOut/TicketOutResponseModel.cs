/*
 * Bundles a ticket-out record with its detail rows and its printer mapping rows, returned together
 * as one response.
 */
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Models.ResponseModel.TicketOut;

public class TicketOutResponseModel
{
    public BiTicketOutInfo TicketOutInfo { get; set; }

    public List<BiTicketOutDetailInfo> TicketOutDetailInfos { get; set; }

    public List<BiPrinterTicketOutMapInfo> PrinterTicketOutMapInfos { get; set; }
}
