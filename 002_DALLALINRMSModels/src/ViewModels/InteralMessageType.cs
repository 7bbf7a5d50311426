namespace DALLALIN.RMS.Models.ViewModels;

/// <summary>
/// Values 0 and 1 are explicit. SystemBroadcast is the default value.
/// </summary>
public enum InteralMessageType
{
    SystemBroadcast = 0,
    ClientBroadcast =1
}
