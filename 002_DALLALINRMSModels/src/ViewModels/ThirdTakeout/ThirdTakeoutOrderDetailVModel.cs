/*
 * Holds one third-party takeout order's ids and recipient details as plain auto-properties.
 * ThirdPlatform is a raw int and ThirdDaySeq is a string, so no mapping or parsing happens here.
 */
namespace DALLALIN.RMS.Models.ViewModels.ThirdTakeout
{
    public class ThirdTakeoutOrderDetailVModel
    {
        public long Id { get; set; } // 订单id  
        public int ThirdPlatform { get; set; } // 外卖平台类型  
        public string ThirdOrderId { get; set; } // 第三方订单id  
        public string ThirdOrderSerial { get; set; } // 第三方订单号  
        public String ThirdDaySeq { get; set; } // 第三方日订单号  
        public String ReceiverPhone { get; set; } // 收件人电话  
        public String ReceiverName { get; set; } // 收件人姓名  
        public String DeliveryAddress { get; set; } // 收件地址  
    }
}
