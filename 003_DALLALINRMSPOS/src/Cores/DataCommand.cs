/*
 * Raw-input command ids, equal to the Win32 RID_HEADER and RID_INPUT values.
 */
namespace DALLALIN.RMS.POS.Cores
{
	public enum DataCommand : uint
	{
		RID_HEADER = 0x10000005,
		RID_INPUT = 0x10000003
	}
}
