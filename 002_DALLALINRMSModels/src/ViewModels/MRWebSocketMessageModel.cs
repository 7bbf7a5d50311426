/*
 * An internal message is a type tag wrapped around a payload. The payload carries string data, a
 * business type and the identifier of the device it concerns.
 */
namespace DALLALIN.RMS.Models.ViewModels
{
    public class InteralMessageVModel
    {
        public InteralMessageType MsgType { get; set; }
        public InteralMessageDataVModel Data { get; set; }

    }

    public class InteralMessageDataVModel
    {

        /// <summary>
        /// 息数据
        /// </summary>
        public string Data { get; set; }
        /// <summary>
        /// 消息类型，MT字段来区分业务类型。
        /// </summary>
        public MessageBusinessType BizType { get; set; }
        /// <summary>
        /// 设备识别码
        /// </summary>
        public string DeviceId { get; set; }
    }

    
}
