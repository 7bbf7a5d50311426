namespace DALLALIN.RMS.POS.Cores.Models
{
    //扫码枪传入的视图模型
    public class BarcodeReadVModel
    {
        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// 条码内容
        /// </summary>
        public string BarCode { get; set; }

        /// <summary>
        /// 直接设备输入，扫码收银机中快捷输入的内容，标志为true
        /// </summary>
        public bool IsFromRegisterDevice { get; set; }

        /// <summary>扫码枪/USB HID 设备 VID（十进制），供外部识别。</summary>
        public uint DeviceVId { get; internal set; }

        /// <summary>扫码枪/USB HID 设备 PID（十进制），供外部识别。</summary>
        public uint DevicePId { get; internal set; }

        /// <summary>
        /// 输入信息来源
        /// </summary>
        public string Source { get; internal set; }
    }
}
