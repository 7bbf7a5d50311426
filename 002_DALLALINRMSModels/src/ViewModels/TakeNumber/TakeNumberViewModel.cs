/*
 * Holds view data for take-number orders. TakeNumberViewModel stores one order's number, call
 * status and TakeMeel state, its operators and its dish lists. Each Desc property calls
 * GetDescription on its enum at every read, so it follows later changes to that enum value. The
 * two count item types pair an enum value with a count and build a display label from the two.
 */
using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.TakeNumber;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.Models.ViewModels.TakeNumber
{
    public class TakeNumberViewModel
    {
        public long Id { get; set; }
        public long ConsumptionId { get; set; }
        public string ConsumptionSerialNumber { get; set; }
        public OrderType OrderType { get; set; }
        public string OrderTypeDesc => OrderType.GetDescription();
        public string? SnackTakeNumber { get; set; }
        public CallNumberStatus CallNumberStatus { get; set; }
        public string CallNumberStatusDesc => CallNumberStatus.GetDescription();
        public TakeMeelStatus TakeMeelStatus { get; set; }
        public string TakeMeelStatusDesc => TakeMeelStatus.GetDescription();
        public DateTime OrderCreateTime { get; set; }
        /// <summary>
        /// Counts only the entries in MainDishItems, not DishItems, and is 0 when that list is
        /// null. It is a number of list entries, not a sum of item quantities.
        /// </summary>
        public int DishQuantity => MainDishItems?.Count ?? 0;
        public List<OrderItemData>? MainDishItems { get; set; }
        public List<OrderItemData>? DishItems { get; set; }
        public TakeNumberSource Source { get; set; }
        public string SourceDesc => Source.GetDescription();
        public int CallNumberTimes { get; set; }
        public TakeMeelType TakeMeelType { get; set; }
        public DateTime TakeMeelTime { get; set; }
        public long CreatedBy { get; set; }
        public string? CreatedByName { get; set; }
        public long TakeMeelOperator { get; set; }
        public string? TakeMeelOperatorName { get; set; }

        public bool IsSelected { get; set; }
    }


    public class TakeNumberSourceCountItem
    {
        public TakeNumberSource Source { get; set; }
        public int Count { get; set; }
        /// <summary>
        /// With Count 3 the label is the source's description followed by "(3)".
        /// </summary>
        public string DisplayName => $"{Source.GetDescription()}({Count})";
    }

    public class TakeMeelTypeCountItem
    {
        public TakeMeelType TakeMeelType { get; set; }
        public int Count { get; set; }

        public string DisplayName => $"{TakeMeelType.GetDescription()}({Count})";
    }
}
