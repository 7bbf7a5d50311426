// Cloud stand-in: the Store's booking list (booking/GetBookingOrderList) as the POS's 预订 page asks it: the bookings of the
// asked day (CreatedDate, by BookingTime), IsOrderDish -1 for all, with the status counts of that day.
using System.Text.Json.Nodes;

partial class Store
{
    public object BookingOrderList(JsonObject body)
    {
        var eq = Long(Get(body, "IsOrderDish")) < 0 ? new[] { "BusinessTimespanId" } : new[] { "IsOrderDish", "BusinessTimespanId" };
        var rows = Query("bookings", body, eq, keyword: ("SearchKeyWord", new[] { "CustomerName", "CustomerPhone", "SerialNumber" }), range: "BookingTime");
        if (IsSet(Get(body, "CreatedDate")) && Date(Get(body, "CreatedDate")) is { } day) rows = rows.Where(o => Date(Get(o, "BookingTime"))?.Date == day.Date);
        return Summary(rows, body, "Status", "StatusCountList");
    }
}
