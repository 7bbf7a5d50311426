using System.Runtime.InteropServices;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// RAWINPUTHEADER：原始输入的头（设备类型、数据大小、设备句柄）
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Rawinputheader
    {
        /// <summary>设备类型，见 <see cref="DeviceType"/></summary>
        public uint dwType;
        public uint dwSize;
        /// <summary>产生输入的设备句柄</summary>
        public IntPtr hDevice;
        public IntPtr wParam;
    }

    /// <summary>
    /// RAWMOUSE：鼠标的原始输入
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct Rawmouse
    {
        [FieldOffset(0)]
        public ushort usFlags;
        [FieldOffset(4)]
        public uint ulButtons;
        [FieldOffset(4)]
        public ushort usButtonFlags;
        [FieldOffset(6)]
        public ushort usButtonData;
        [FieldOffset(8)]
        public uint ulRawButtons;
        [FieldOffset(12)]
        public int lLastX;
        [FieldOffset(16)]
        public int lLastY;
        [FieldOffset(20)]
        public uint ulExtraInformation;
    }

    /// <summary>
    /// RAWKEYBOARD：键盘（扫码枪）的原始输入
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct Rawkeyboard
    {
        /// <summary>扫描码</summary>
        public ushort Makecode;
        /// <summary>RI_KEY_BREAK(1) 表示抬起，RI_KEY_E0/E1 表示扩展键</summary>
        public ushort Flags;
        public ushort Reserved;
        /// <summary>虚拟键码</summary>
        public ushort VKey;
        /// <summary>对应的窗口消息（WM_KEYDOWN、WM_KEYUP ...）</summary>
        public uint Message;
        public uint ExtraInformation;
    }

    /// <summary>
    /// RAWHID：HID 设备的原始输入（数据紧随其后）
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct Rawhid
    {
        public uint dwSizHid;
        public uint dwCount;
    }

    /// <summary>
    /// RAWINPUTDEVICE：注册原始输入时的设备描述
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct RawInputDevice
    {
        public HidUsagePage UsagePage;
        public HidUsage Usage;
        public RawInputDeviceFlags Flags;
        public IntPtr Target;
    }

    /// <summary>
    /// RIDEV_* 注册标志
    /// </summary>
    [Flags]
    internal enum RawInputDeviceFlags : uint
    {
        NONE = 0,
        /// <summary>移除注册</summary>
        REMOVE = 0x00000001,
        /// <summary>窗口不在前台时也接收输入</summary>
        INPUTSINK = 0x00000100,
        /// <summary>设备插拔时收到 WM_INPUT_DEVICE_CHANGE</summary>
        DEVNOTIFY = 0x00002000
    }
}
