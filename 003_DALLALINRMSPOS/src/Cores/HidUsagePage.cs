/*
 * HID usage page codes; GENERIC (1) is the page that holds mouse and keyboard usages.
 */
namespace DALLALIN.RMS.POS.Cores;

public enum HidUsagePage : ushort
{
    UNDEFINED = 0,
    GENERIC = 1,
    SIMULATION = 2,
    VR = 3,
    SPORT = 4,
    GAME = 5,
    KEYBOARD = 7
}
