/*
 * Printer settings for display and editing, mixing stored integer flags with bool wrappers and a
 * computed connection label.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;

namespace DALLALIN.RMS.Models.ViewModels.Print;

public class PrinterViewModel
{
    public long PrinterId { get; set; }
    public long OrgId { get; set; }
    public string PrinterName { get; set; }

    /// <summary>
    /// Maps Net, Usb and Driver to their display labels; any other ConnectType value yields an
    /// empty string.
    /// </summary>
    public string PrinterConnectName => ConnectType switch
    {
        PrinterConnectType.Net => "网口",
        PrinterConnectType.Usb => "USB",
        PrinterConnectType.Driver => "驱动",
        _ => "",
    };

    /// <summary>
    /// 打印偏移X-预留字段
    /// </summary>
    public int OffsetX { get; set; }

    public int NetMsgPort { get; set; } = 9100;
    public int NetTestPort { get; set; } = 4000;

    public int OffsetY { get; set; }
    public int IsReversePrint { get; set; }

    /// <summary>
    /// Bool view over the integer flag. It reads true only for exactly 1, so a stored 2 reads
    /// false, and writing false would turn that 2 into 0.
    /// </summary>
    public bool IsReversePrintValue
    {
        get { return IsReversePrint == 1; }
        set { IsReversePrint = value ? 1 : 0; }
    }

    public PrinterConnectType ConnectType { get; set; }
    public long TerminalId { get; set; }
    public PrinterType PrinterType { get; set; }
    public PrintMode PrintMode { get; set; }
    public PrinterBrandType PrinterBrand { get; set; }
    public PrinterPaperType PaperType { get; set; }
    public long StandbyPrinterId { get; set; }
    /// <summary>
    /// Defaults to the text "无" rather than empty, so a printer with no standby shows that text
    /// until a name is assigned.
    /// </summary>
    public string StandbyPrinterName { get; set; } = "无";

    public int RetryCount { get; set; }
    public int BeepCount { get; set; } = 3;

    public int IsOpenCashBox { get; set; }
    public int IsDetection { get; set; }

    public PrinterStatus PrinterStatus { get; set; }
    public string DeviceId { get; set; }
    public string NetPrinterIp { get; set; }
    public int BottomBlankCount { get; set; }
    public int IsEnable { get; set; }
    public long CreatedOrg { get; set; }
    public long CreatedBy { get; set; }
    public DateTime CreatedOn { get; set; }
    public long ModifiedBy { get; set; }
    public DateTime ModifiedOn { get; set; }
    public string TicketOutNameStr { get; set; }
    /// <summary>
    /// TicketOutIdList and TicketOutVModels start empty, so neither is null on a new instance.
    /// </summary>
    public List<long> TicketOutIdList { get; set; } = new List<long>();
    public string TicketTypeStr { get; set; }
    public List<BusinessLogicCommon.Models.TicketOutVModel> TicketOutVModels { get; set; } = new List<BusinessLogicCommon.Models.TicketOutVModel>();
    public string TerminalName { get; set; }
}
