namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 一次按键（来自某个键盘/扫码枪设备）
    /// </summary>
    public class KeyPressEvent
    {
        /// <summary>设备路径，如 \\?\HID#VID_0483&amp;PID_5750#...</summary>
        public string DeviceName { get; set; }

        /// <summary>设备类型（KEYBOARD、HID、MOUSE）</summary>
        public string DeviceType { get; set; }

        /// <summary>设备句柄</summary>
        public IntPtr DeviceHandle { get; set; }

        /// <summary>设备描述（注册表里的设备名称），取不到时为设备路径</summary>
        public string Name { get; set; }

        /// <summary>来源（键盘序号，如 Keyboard_1）</summary>
        public string Source { get; set; }

        /// <summary>厂商ID</summary>
        public uint VId { get; set; }

        /// <summary>产品ID</summary>
        public uint PId { get; set; }

        /// <summary>虚拟键码</summary>
        public int VKey { get; set; }

        /// <summary>虚拟键名称（Keys 枚举名）</summary>
        public string VKeyName { get; set; }

        /// <summary>扫描码</summary>
        public int ScanCode { get; set; }

        /// <summary>窗口消息（WM_KEYDOWN ...）</summary>
        public uint Message { get; set; }

        /// <summary>MAKE（按下）或 BREAK（抬起）</summary>
        public string KeyPressState { get; set; }

        public override string ToString()
        {
            return $"Device:{DeviceName} Name:{Name} VID:{VId:X4} PID:{PId:X4} VKey:{VKey}({VKeyName}) Scan:{ScanCode} {KeyPressState}";
        }
    }

    /// <summary>
    /// 原始输入按键事件参数
    /// </summary>
    public class RawInputEventArg : EventArgs
    {
        public RawInputEventArg(KeyPressEvent keyPressEvent)
        {
            KeyPressEvent = keyPressEvent;
        }

        public KeyPressEvent KeyPressEvent { get; }

        /// <summary>按键时 Ctrl 是否按下</summary>
        public bool IsCtrl { get; set; }

        /// <summary>按键时 Alt 是否按下</summary>
        public bool IsAlt { get; set; }

        /// <summary>按键时 Shift 是否按下</summary>
        public bool IsShift { get; set; }

        /// <summary>大写锁定是否打开</summary>
        public bool CapsLock { get; set; }
    }
}
