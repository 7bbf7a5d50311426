using DALLALIN.RMS.BusinessLogicCommon.Enums.TakeNumber;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.TakeNumber
{
    /// <summary>
    /// BusinessDate is not nullable, so when it is left out it arrives as DateTime.MinValue and
    /// does not mean "all days". Source and TakeMeelType are nullable. TakeMeelStatusItems starts
    /// empty, not null.
    /// </summary>
    public class TakeNumberListParamModel : BaseListParamModel
    {
        /// <summary>
        /// 营业日
        /// </summary>
        public DateTime BusinessDate { get; set; }

        /// <summary>
        /// 是否正序
        /// </summary>
        public bool IsAsc { get; set; } = false;

        /// <summary>
        /// 来源
        /// </summary>
        public int? Source { get; set; }

        /// <summary>
        /// 订单类型 1-堂食 2-外卖 3-自提 4-预约送达 5-美团闪购 6-美团团购
        /// </summary>
        public int? TakeMeelType { get; set; }

        /// <summary>
        /// 取餐号状态列表(可多选) 1未核销 2已核销 3已叫号 4已叫过号
        /// </summary>
        public List<int> TakeMeelStatusItems { get; set; } = new List<int>();

        /// <summary>
        /// 取餐号或单号
        /// </summary>
        public string? SearchNumber { get; set; }

        /// <summary>
        /// 总订单数
        /// </summary>
        public int TotalCount { get; set; } = 0;
    }

    /// <summary>
    /// Id selects the record. Content is used only when CallNumberType is text.
    /// </summary>
    public class CallNumberParamModel
    {
        public long Id { get; set; }

        /// <summary>
        /// 需要叫号的取餐编号
        /// </summary>
        public string SnackTakeNumber { get; set; }

        /// <summary>
        /// 叫号类型 1-语音 2-文本
        /// </summary>
        public CallNumberType CallNumberType { get; set; }

        /// <summary>
        /// 叫号内容，叫号类型是文本时才填充
        /// </summary>
        public string? Content { get; set; }
    }

    /// <summary>
    /// Sets how the meal for the record with this Id is collected.
    /// </summary>
    public class TakeMeelParamModel
    {
        public long Id { get; set; }
        /// <summary>
        /// 取餐方式 1-叫号取餐 2-指定窗口取餐
        /// </summary>
        public TakeMeelType TakeMeelType { get; set; }
    }
}
