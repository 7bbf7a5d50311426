/*
 * Raw-input record layout: a header followed by a union in which the mouse, keyboard and HID views
 * overlap at offset zero, and the header's type decides which view is valid.
 */
using System.Runtime.InteropServices;

namespace DALLALIN.RMS.POS.Cores
{
	[StructLayout(LayoutKind.Explicit)]
	public struct RawData
	{
		[FieldOffset(0)]
		internal Rawmouse mouse;

		[FieldOffset(0)]
		internal Rawkeyboard keyboard;

		[FieldOffset(0)]
		internal Rawhid hid;
	}

	public struct InputData
	{
		public Rawinputheader header;

		public RawData data;
	}
}
