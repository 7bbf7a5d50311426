/*
 * Declares the native layouts and constants for device-interface change broadcasts and for listing
 * and querying raw input devices; sequential layout keeps each field in the same order as its
 * Win32 structure so it can be marshalled directly.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.Win.Services
{
    // 定义DEV_BROADCAST_DEVICEINTERFACE结构
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    struct DevBroadcastDeviceInterface
    {
        public int DbccSize;
        public DeviceNotifyFlags BroadcastDeviceType;
        public int DbccReserved;
        public Guid DbccClassguid;
        /// <summary>
        /// Holds only the first character of the variable-length device name, and the rest of the
        /// name follows the struct in memory.
        /// </summary>
        public char DbccName;
    }
    internal enum RawInputDeviceInfoCommand : uint
    {
        RIDI_DEVICENAME = 0x20000007,
        RIDI_DEVICEINFO = 0x2000000B,
        PREPARSEDDATA = 0x20000005,
    }

    internal enum DeviceNotifyFlags : int
    {
        DEVICE_NOTIFY_WINDOW_HANDLE = 0,
        DEVICE_NOTIFY_SERVICE_HANDLE = 1,
        DEVICE_NOTIFY_ALL_INTERFACE_CLASSES = 0x00000004
    }

    // 定义RAWINPUTDEVICELIST结构
    [StructLayout(LayoutKind.Sequential)]
    struct RawInputDeviceListItem
    {
        public IntPtr hDevice; // 设备句柄
        public uint dwType;    // 设备类型
    }
}
