/*
 * Raw-input device kinds, numbered as the Win32 RIM_TYPEMOUSE, RIM_TYPEKEYBOARD and RIM_TYPEHID
 * values.
 */
namespace DALLALIN.RMS.POS.Cores
{
	public static class DeviceType
	{
		public const int RimTypemouse = 0;
		public const int RimTypekeyboard = 1;
		public const int RimTypeHid = 2;
	}
}
