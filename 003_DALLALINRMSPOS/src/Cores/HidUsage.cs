/*
 * HID usage ids; SystemControl and Tablet share the value 128, so they compare equal.
 */
namespace DALLALIN.RMS.POS.Cores;

public enum HidUsage : ushort
{
    Undefined = 0,
    Pointer = 1,
    Mouse = 2,
    Joystick = 4,
    Gamepad = 5,
    Keyboard = 6,
    Keypad = 7,
    SystemControl = 128,
    Tablet = 128,
    Consumer = 12
}
