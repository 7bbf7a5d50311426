using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Win.Services;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 原始输入（Raw Input）：接收窗口上所有键盘设备（含扫码枪）的按键，并带上按键来自哪个设备（VID/PID）
    /// </summary>
    public class MyRawInput : NativeWindow
    {
        private readonly IntPtr _handle;
        private readonly bool _captureOnlyIfTopMostWindow;
        private readonly ConcurrentDictionary<IntPtr, KeyPressEvent> _devices = new ConcurrentDictionary<IntPtr, KeyPressEvent>();
        private readonly HashSet<string> _ignoredDevices = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private KeyDownMessageFilter _filter;
        private IntPtr _deviceNotifyHandle = IntPtr.Zero;
        private bool _registered;

        /// <summary>
        /// 按键按下事件（每个设备的每次按下一次）
        /// </summary>
        public event EventHandler<RawInputEventArg> KeyPressed;

        /// <param name="handle">接收 WM_INPUT 的窗口句柄</param>
        /// <param name="captureOnlyIfTopMostWindow">true：只在窗口处于前台时接收；false：后台也接收</param>
        public MyRawInput(IntPtr handle, bool captureOnlyIfTopMostWindow)
        {
            _handle = handle;
            _captureOnlyIfTopMostWindow = captureOnlyIfTopMostWindow;
            AssignHandle(handle);
            RegisterKeyboard();
            RegisterDeviceChangeNotify();
            RefreshDevices();
        }

        /// <summary>
        /// 已知的键盘设备数
        /// </summary>
        public int NumberOfKeyboards => _devices.Values.Count(a => a.DeviceType == "KEYBOARD");

        /// <summary>
        /// 加入消息过滤器：窗体消息循环里的 WM_KEYDOWN 由原始输入处理，不再交给获得焦点的 WinForms 控件
        /// </summary>
        public void AddMessageFilter()
        {
            if (_filter != null)
            {
                return;
            }
            _filter = new KeyDownMessageFilter();
            Application.AddMessageFilter(_filter);
        }

        /// <summary>
        /// 移除消息过滤器
        /// </summary>
        public void RemoveMessageFilter()
        {
            if (_filter == null)
            {
                return;
            }
            Application.RemoveMessageFilter(_filter);
            _filter = null;
        }

        /// <summary>
        /// 取消注册。deviceName 为空：取消窗口的键盘原始输入（不再收到任何按键）并移除消息过滤器；
        /// 否则只忽略该设备（设备路径）的按键
        /// </summary>
        public void UnRegisterDevice(string deviceName)
        {
            if (!string.IsNullOrEmpty(deviceName))
            {
                lock (_ignoredDevices)
                {
                    _ignoredDevices.Add(deviceName);
                }
                return;
            }

            RemoveMessageFilter();
            if (_registered)
            {
                var devices = new[]
                {
                    new RawInputDevice
                    {
                        UsagePage = HidUsagePage.GENERIC,
                        Usage = HidUsage.Keyboard,
                        Flags = RawInputDeviceFlags.REMOVE,
                        Target = IntPtr.Zero
                    }
                };
                if (!Win32.RegisterRawInputDevices(devices, (uint)devices.Length, (uint)Marshal.SizeOf<RawInputDevice>()))
                {
                    LogUtil.Error($"取消注册原始输入失败，错误码:{Marshal.GetLastWin32Error()}");
                }
                _registered = false;
            }
            if (_deviceNotifyHandle != IntPtr.Zero)
            {
                Win32.UnregisterDeviceNotification(_deviceNotifyHandle);
                _deviceNotifyHandle = IntPtr.Zero;
            }
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case Win32.WM_INPUT:
                    ProcessRawInput(m.LParam);
                    break;
                case Win32.WM_INPUT_DEVICE_CHANGE:
                    RefreshDevices();
                    break;
                case Win32.WM_DEVICECHANGE:
                    int eventType = (int)m.WParam;
                    if (eventType == Win32.DBT_DEVICEARRIVAL || eventType == Win32.DBT_DEVICEREMOVECOMPLETE)
                    {
                        RefreshDevices();
                    }
                    break;
            }
            base.WndProc(ref m);
        }

        private void RegisterKeyboard()
        {
            var flags = RawInputDeviceFlags.DEVNOTIFY;
            if (!_captureOnlyIfTopMostWindow)
            {
                flags |= RawInputDeviceFlags.INPUTSINK;
            }
            var devices = new[]
            {
                new RawInputDevice
                {
                    UsagePage = HidUsagePage.GENERIC,
                    Usage = HidUsage.Keyboard,
                    Flags = flags,
                    Target = _handle
                }
            };
            if (!Win32.RegisterRawInputDevices(devices, (uint)devices.Length, (uint)Marshal.SizeOf<RawInputDevice>()))
            {
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error(), "注册原始输入设备失败");
            }
            _registered = true;
        }

        /// <summary>
        /// 注册 HID 设备插拔通知（WM_DEVICECHANGE），插拔后刷新设备表
        /// </summary>
        private void RegisterDeviceChangeNotify()
        {
            var filter = new DevBroadcastDeviceInterface
            {
                DbccSize = Marshal.SizeOf<DevBroadcastDeviceInterface>(),
                BroadcastDeviceType = (DeviceNotifyFlags)Win32.DBT_DEVTYP_DEVICEINTERFACE,
                DbccClassguid = Win32.HidDeviceInterfaceGuid
            };
            IntPtr buffer = Marshal.AllocHGlobal(filter.DbccSize);
            try
            {
                Marshal.StructureToPtr(filter, buffer, false);
                _deviceNotifyHandle = Win32.RegisterDeviceNotification(_handle, buffer, DeviceNotifyFlags.DEVICE_NOTIFY_WINDOW_HANDLE);
                if (_deviceNotifyHandle == IntPtr.Zero)
                {
                    LogUtil.Warn($"注册设备插拔通知失败，错误码:{Marshal.GetLastWin32Error()}");
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        private void RefreshDevices()
        {
            try
            {
                var devices = Win32.EnumerateDevices();
                _devices.Clear();
                foreach (var device in devices)
                {
                    _devices[device.DeviceHandle] = device;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Error("刷新原始输入设备错误", ex);
            }
        }

        private void ProcessRawInput(IntPtr hRawInput)
        {
            uint size = (uint)Marshal.SizeOf<InputData>();
            int read = Win32.GetRawInputData(hRawInput, DataCommand.RID_INPUT, out InputData raw, ref size, (uint)Marshal.SizeOf<Rawinputheader>());
            if (read < 0 || raw.header.dwType != DeviceType.RimTypekeyboard)
            {
                return;
            }

            var keyboard = raw.data.keyboard;
            // 只报按下；抬起（RI_KEY_BREAK）不报，否则一个键会算两次
            bool isBreak = (keyboard.Flags & Win32.RI_KEY_BREAK) != 0;
            if (isBreak || (keyboard.Message != Win32.WM_KEYDOWN && keyboard.Message != Win32.WM_SYSKEYDOWN))
            {
                return;
            }

            var device = GetDevice(raw.header.hDevice);
            lock (_ignoredDevices)
            {
                if (device.DeviceName != null && _ignoredDevices.Contains(device.DeviceName))
                {
                    return;
                }
            }

            var keyEvent = new KeyPressEvent
            {
                DeviceHandle = raw.header.hDevice,
                DeviceName = device.DeviceName,
                DeviceType = device.DeviceType,
                Name = device.Name,
                Source = device.Source,
                VId = device.VId,
                PId = device.PId,
                VKey = keyboard.VKey,
                VKeyName = ((Keys)keyboard.VKey).ToString(),
                ScanCode = keyboard.Makecode,
                Message = keyboard.Message,
                KeyPressState = "MAKE"
            };

            KeyPressed?.Invoke(this, new RawInputEventArg(keyEvent)
            {
                IsCtrl = Win32.IsKeyDown(Win32.VK_CONTROL),
                IsAlt = Win32.IsKeyDown(Win32.VK_MENU),
                IsShift = Win32.IsKeyDown(Win32.VK_SHIFT),
                CapsLock = Win32.IsCapsLockOn()
            });
        }

        private KeyPressEvent GetDevice(IntPtr hDevice)
        {
            if (_devices.TryGetValue(hDevice, out var device))
            {
                return device;
            }
            // 句柄为 0 是系统注入的按键（如 SendInput），不属于任何设备
            if (hDevice == IntPtr.Zero)
            {
                return new KeyPressEvent { DeviceType = "KEYBOARD", Name = "Global Keyboard", Source = "Global" };
            }
            var deviceName = Win32.GetDeviceName(hDevice);
            device = Win32.CreateDeviceInfo(hDevice, DeviceType.RimTypekeyboard, deviceName);
            _devices[hDevice] = device;
            return device;
        }

        /// <summary>
        /// 吞掉消息循环里的 WM_KEYDOWN（按键已由原始输入处理）
        /// </summary>
        private sealed class KeyDownMessageFilter : IMessageFilter
        {
            public bool PreFilterMessage(ref Message m)
            {
                return m.Msg == Win32.WM_KEYDOWN;
            }
        }
    }
}
