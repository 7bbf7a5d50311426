/*
 * Scanner device identified by name plus PID and VID strings.
 */
namespace DALLALIN.RMS.Models.ViewModels.Configs;

public class ScanDeviceVModel
{
    public string Name { get; set; }
    public string PID { get; set; }
    public string VID { get; set; }
}
