/*
 * Backs a booking-time picker dialog with two modes: a free arrival time, or a business timespan
 * plus an optional time inside it. LoadInitDates restores the incoming selection and cached shop
 * data. The toggle methods then rebuild the date and hour lists and trim past hours and minutes
 * through FilterPastHours and FilterPastMinutes. ConfirmSelection turns the hour, minute, date and
 * span into a BookingTimeSelectedModel. It rejects times already past, clears the selection and
 * closes with that result. The mode decides which pair of hour and minute fields receives the
 * user's picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Booking;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels.Booking;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Booking;

public partial class BookingTimePickerDialog : BaseDialog<BookingTimeSelectedModel>
{
    [Parameter] public DateTime SelectedDate { get; set; }
    [Parameter] public BookingTimeSelectedModel BookingTimeSelected { get; set; }

    private BookingTimeType TimeType = BookingTimeType.BusinessTimespan;
    private DateTime PickerDate = DateTime.Today;

    private List<DateTime> AvailableDates = new List<DateTime>();
    /// <summary>
    /// Holds 1 to 23 until a timespan narrows it, because Range(1, 23) starts at 1 and has 23
    /// items.
    /// </summary>
    private List<int> AvailableHours = Enumerable.Range(1, 23).ToList();
    private List<int> AvailableMinutes = new List<int>() { 0, 15, 30, 45 };

    /// <summary>
    /// Confirm stays off in Arrive mode while the time is still 00:00, and in BusinessTimespan mode
    /// until a span is chosen.
    /// </summary>
    private bool IsConfirmDisabled => (SelectedHour == 0 && SelectedMinute == 0 && TimeType == BookingTimeType.Arrive) || (SelectedBusinessTimespan == null && TimeType == BookingTimeType.BusinessTimespan);

    private ShopSystemConfigVModel onlineConfig = new ShopSystemConfigVModel();

    private List<BiBusinessTimespanInfo> BusinessTimespans { get; set; }
    private BiBusinessTimespanInfo SelectedBusinessTimespan { get; set; }

    private int SelectedHour;
    private int SelectedMinute;
    private bool IsSelectedTime;

    /// <summary>
    /// Keep the Arrive-mode hour and minute. ToggleBookingTimeType copies them back into
    /// SelectedHour and SelectedMinute when the user switches to that mode.
    /// </summary>
    private int BookingTimeHour;
    private int BookingTimeMinute;

    /// <summary>
    /// Keep the BusinessTimespan-mode hour and minute, so each mode keeps its own pick when the
    /// user switches back and forth.
    /// </summary>
    private int ExpectedArriveTimeHour;
    private int ExpectedArriveTimeMinute;

    private int MealTimeTabtype = 1;

    protected override async Task OnInitializedAsync()
    {
        await LoadInitDates();

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Clears the hour, minute and picked flag before the base close, so state from this session is
    /// not kept in the fields.
    /// </summary>
    public override async Task Close()
    {
        ResetTime();

        await base.Close();
    }

    /// <summary>
    /// Reads the shop config and timespans from DataCache, then restores mode, date, hour, minute
    /// and span from BookingTimeSelected.
    /// </summary>
    private async Task LoadInitDates()
    {
        await this.Invoke(async () =>
        {
            onlineConfig = DataCache.Instance.OnlineConfig;
            BusinessTimespans = DataCache.Instance.BusinessTimespans;

            AvailableDates = new List<DateTime>() { SelectedDate };
            PickerDate = SelectedDate;

            BookingTimeHour = BookingTimeSelected.BookingTime.Hour;
            BookingTimeMinute = BookingTimeSelected.BookingTime.Minute;

            ExpectedArriveTimeHour = BookingTimeSelected.ExpectedArriveTime.Hour;
            ExpectedArriveTimeMinute = BookingTimeSelected.ExpectedArriveTime.Minute;
            // IsSelectTime is stored as 1 or 0 on the model, and only 1 counts as a picked time.
            IsSelectedTime = BookingTimeSelected.IsSelectTime == 1;

            if(BookingTimeSelected.TimeType != BookingTimeType.Unset)
            {
                TimeType = BookingTimeSelected.TimeType;

                if(TimeType == BookingTimeType.Arrive)
                {
                    SelectedHour = BookingTimeSelected.BookingTime.Hour;
                    SelectedMinute = BookingTimeSelected.BookingTime.Minute;
                }

                if(TimeType == BookingTimeType.BusinessTimespan)
                {
                    if(IsSelectedTime)
                    {
                        SelectedHour = BookingTimeSelected.BookingTime.Hour;
                        SelectedMinute = BookingTimeSelected.BookingTime.Minute;
                    }

                    if(BookingTimeSelected.BusinessTimespan != null)
                    {
                        // A default ExpectedArriveTime date falls back to SelectedDate. The date
                        // must be set before ToggleBusinessTimespan, because a wrapping span
                        // builds its hour list from PickerDate.
                        PickerDate = BookingTimeSelected.ExpectedArriveTime.Date.IsDefaultDateTime() ? SelectedDate : BookingTimeSelected.ExpectedArriveTime.Date;

                        await ToggleBusinessTimespan(BookingTimeSelected.BusinessTimespan);
                    }
                }
            }
            else 
            {
                // With no mode saved, the shop's DefaultReservationTimeMode picks the starting
                // mode.
                TimeType = onlineConfig.DefaultReservationTimeMode;
            }

            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// Switching mode resets dates to SelectedDate and hours to 1–23. It then loads that mode's
    /// saved hour and minute. For BusinessTimespan it narrows the lists to the chosen span, built
    /// the same way as in ToggleBusinessTimespan.
    /// </summary>
    private void ToggleBookingTimeType(BookingTimeType type)
    {
        TimeType = type;

        AvailableDates = new List<DateTime>() { SelectedDate };
        AvailableHours = Enumerable.Range(1, 23).ToList();

        if (TimeType == BookingTimeType.BusinessTimespan)
        {
            SelectedHour = ExpectedArriveTimeHour;
            SelectedMinute = ExpectedArriveTimeMinute;
            
            if(SelectedBusinessTimespan == null) { return; }

            if (SelectedBusinessTimespan.EndTime > SelectedBusinessTimespan.StartTime)
            {
                AvailableDates = new List<DateTime>() { SelectedDate };
                AvailableHours = Enumerable.Range(SelectedBusinessTimespan.StartTime.Hours, SelectedBusinessTimespan.EndTime.Hours - SelectedBusinessTimespan.StartTime.Hours).ToList();
            }
            else
            {
                AvailableDates = new List<DateTime>() { SelectedDate, SelectedDate.AddDays(1) };
                AvailableHours = PickerDate == SelectedDate ? Enumerable.Range(SelectedBusinessTimespan.StartTime.Hours, 24 - SelectedBusinessTimespan.StartTime.Hours).ToList() : Enumerable.Range(0, SelectedBusinessTimespan.EndTime.Hours).ToList();
            }
        }
        else
        {
            SelectedHour = BookingTimeHour;
            SelectedMinute = BookingTimeMinute;
        }

        FilterPastHours();
    }

    /// <summary>
    /// A non-wrapping span that has already ended today is ignored when the picker date is today or
    /// earlier, and the current span is kept. Otherwise the span is stored and the date and hour
    /// lists are rebuilt.
    /// </summary>
    private async Task ToggleBusinessTimespan(BiBusinessTimespanInfo businessTimespan)
    {
        if(businessTimespan.EndTime < DateTime.Now.TimeOfDay && businessTimespan.EndTime > businessTimespan.StartTime )
        {
            if(PickerDate <= DateTime.Now.Date)
            {
                return;
            }
        }

        SelectedBusinessTimespan = businessTimespan;

        // When the span ends after it starts, only SelectedDate is offered. For 11:00–14:00,
        // Range(11, 3) gives hours 11, 12 and 13, so the end hour is left out.
        if (SelectedBusinessTimespan.EndTime > SelectedBusinessTimespan.StartTime)
        {
            AvailableDates = new List<DateTime>() { SelectedDate };
            AvailableHours = Enumerable.Range(SelectedBusinessTimespan.StartTime.Hours, SelectedBusinessTimespan.EndTime.Hours - SelectedBusinessTimespan.StartTime.Hours).ToList();
        }
        else
        {
            // A span that crosses midnight also offers the next day. For 22:00–02:00, SelectedDate
            // gives Range(22, 2) = 22, 23, and the next day gives Range(0, 2) = 0, 1.
            AvailableDates = new List<DateTime>() { SelectedDate, SelectedDate.AddDays(1) };
            AvailableHours = PickerDate == SelectedDate ? Enumerable.Range(SelectedBusinessTimespan.StartTime.Hours, 24 - SelectedBusinessTimespan.StartTime.Hours).ToList() : Enumerable.Range(0, SelectedBusinessTimespan.EndTime.Hours).ToList();
        }

        FilterPastHours();
    }

    private void ToggleBookingSelectedDate(DateTime date)
    {
        PickerDate = date;

        // With no span chosen, SelectedDate offers hours 0–23 and any other date offers 0–22. With
        // a span, the hours run from its start to 23, or from 0 up to before its end.
        AvailableHours = PickerDate == SelectedDate ? Enumerable.Range(SelectedBusinessTimespan?.StartTime.Hours ?? 0, 24 - (SelectedBusinessTimespan?.StartTime.Hours ?? 0)).ToList() : Enumerable.Range(0, SelectedBusinessTimespan?.EndTime.Hours ?? 23).ToList();

        FilterPastHours();
    }

    /// <summary>
    /// Each hour pick sets the picked flag and goes into the current mode's hour field. The minutes
    /// are filtered again, since the current hour may hide past quarters.
    /// </summary>
    private void ToggleBookingSelectedHour(int hour)
    {
        SelectedHour = hour;

        IsSelectedTime = true;

        if(TimeType == BookingTimeType.Arrive)
        {
            BookingTimeHour = hour;
        }
        else
        {
            ExpectedArriveTimeHour = hour;
        }

        FilterPastMinutes();
    }

    private void ToggleBookingSelectedMinute(int minute)
    {
        SelectedMinute = minute;

        if (TimeType == BookingTimeType.Arrive)
        {
            BookingTimeMinute = minute;
        }
        else
        {
            ExpectedArriveTimeMinute = minute;
        }
    }

    /// <summary>
    /// On today's date, hours before the current hour are dropped. The current hour is kept because
    /// later quarters in it may still be valid.
    /// </summary>
    private void FilterPastHours()
    {
        var now = DateTime.Now;

        if (PickerDate.Date == now.Date)
        {
            AvailableHours = AvailableHours.Where(h => h >= now.Hour).ToList();
        }

        AvailableMinutes = new List<int>() { 0, 15, 30, 45 };

        FilterPastMinutes();
    }

    private void FilterPastMinutes()
    {
        var now = DateTime.Now;

        // Only the current hour on today's date is trimmed, and it keeps only quarters after the
        // current minute. At 14:20 with hour 14 chosen, 30 and 45 remain; at exactly 14:30, only
        // 45 remains.
        if (PickerDate.Date == now.Date && SelectedHour == now.Hour)
        {
            AvailableMinutes = new List<int>() { 0, 15, 30, 45 }.Where(m => m > now.Minute).ToList();
        }
        else
        {
            AvailableMinutes = new List<int>() { 0, 15, 30, 45 };
        }
    }

    private string ShowBusinessTimespanText(BiBusinessTimespanInfo businessTimespan)
    {
        // A span whose end is not after its start gets a fixed prefix before the end time, to show
        // that it ends the next day.
        var endTime = businessTimespan.EndTime > businessTimespan.StartTime ? businessTimespan.EndTime.ToHourMinuteString() : "次日" + businessTimespan.EndTime.ToHourMinuteString();

        return $"{businessTimespan.StartTime.ToHourMinuteString()}-{endTime}";
    }

    private async Task ConfirmSelection()
    {
        // Builds the chosen clock time on PickerDate. With nothing picked, this is midnight of
        // that date.
        DateTime selectedBookingTime = new DateTime(PickerDate.Year, PickerDate.Month, PickerDate.Day, SelectedHour, SelectedMinute, 0);

        DateTime bookingTime = TimeType == BookingTimeType.BusinessTimespan ? PickerDate : selectedBookingTime;

        // Both modes below overwrite this value, so it only stays for a mode that is neither of
        // them.
        DateTime expectedArriveTime = (SelectedHour > 0 && SelectedMinute >= 0) ? selectedBookingTime : DateTime.MinValue;

        var nowTime = DateTime.Now;

        if(TimeType == BookingTimeType.Arrive)
        {
            bookingTime = selectedBookingTime;
            expectedArriveTime = selectedBookingTime;
        }

        if(TimeType == BookingTimeType.BusinessTimespan)
        {
            // In span mode the booking time is the latest of: the span start on SelectedDate, the
            // picked time, and now. For span 17:00–21:00, a pick of 18:30 and now at 16:00, it
            // becomes 18:30.
            bookingTime = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, SelectedBusinessTimespan.StartTime.Hours, SelectedBusinessTimespan.StartTime.Minutes, 0);
            bookingTime = bookingTime > selectedBookingTime ? bookingTime : selectedBookingTime;
            bookingTime = bookingTime > nowTime ? bookingTime : nowTime;

            // The expected arrival is the span end on SelectedDate, moved to the next day when the
            // start hour is later than the end hour. So 22:00–02:00 ends at 02:00 the next day.
            expectedArriveTime = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, SelectedBusinessTimespan.EndTime.Hours, SelectedBusinessTimespan.EndTime.Minutes, 0);
            if(SelectedBusinessTimespan.StartTime.Hours > SelectedBusinessTimespan.EndTime.Hours)
            {
                expectedArriveTime = expectedArriveTime.AddDays(1);
            }
        }

        // A past time shows an error and returns, leaving the dialog open with the selection still
        // in place.
        if (bookingTime < nowTime)
        {
            await AlertDialog.ShowErrorMessage("所选时间已过，请重新选择");
            return;
        }

        var result = new BookingTimeSelectedModel()
        {
            TimeType = TimeType,

            IsSelectTime = IsSelectedTime ? 1 : 0,

            BookingTime = bookingTime,

            ExpectedArriveTime = expectedArriveTime,
        };

        // Span details are copied only for a span with a positive id, so a result without a span
        // keeps the model's default span fields.
        if (SelectedBusinessTimespan?.BusinessTimespanId > 0)
        {
            result.BusinessTimespanId = SelectedBusinessTimespan.BusinessTimespanId;

            result.BusinessTimespanName = SelectedBusinessTimespan.DisplayName;

            result.BusinessTimespan = SelectedBusinessTimespan;
        }

        // The selection is cleared before closing with the result, the same clearing that Close
        // does.
        ResetTime();

        await Close(result);
    }

    private void ResetTime()
    {
        SelectedHour = 0;
        SelectedMinute = 0;
        IsSelectedTime = false;
    }
}
