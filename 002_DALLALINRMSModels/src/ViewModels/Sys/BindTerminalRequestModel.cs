/*
 * Request body for binding a terminal device: DeviceId, TerminalType, TerminaOsType and
 * DiskRemainingCapacity are non-nullable, while version, name, IP, MAC, OS name and install path
 * may be null.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels.Sys
{
    public class BindTerminalRequestModel
    {
        /// <summary>
        /// The null! initialiser only silences the nullable warning, so DeviceId is still null
        /// until it is assigned.
        /// </summary>
        public string DeviceId { get; set; } = null!;
        public TerminalType TerminalType { get; set; }
        public string? TerminalVersion { get; set; }
        public string? TerminalName { get; set; }
        public string? TerminalIp { get; set; }
        public string? TerminalMac { get; set; }
        public int TerminaOsType { get; set; }
        public string? TerminalOsName { get; set; }
        public decimal DiskRemainingCapacity { get; set; }
        public string? InstallPath { get; set; }
    }
}
