/*
 * Shows three JS Swiper carousels for year, month and day and returns the chosen date. Parameters
 * are copied into the currentSelected fields, and after the first render each carousel is started
 * at a zero-based index worked out from those fields. The JS side calls UpdateSelectedValue when
 * the user scrolls. A change of year or month rebuilds the day carousel, clamping the day to the
 * new month length. Submit turns the three fields into a date string, parses it with ToDateTime
 * and closes with that DateTime.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Common.Extends;
namespace DALLALIN.RMS.POS.Pages.Booking;

[ModuleAutoLoader(JSObjectReference = true)]
public partial class BookingDatePickerDialog : BaseDialog<DateTime>
{
    [Parameter]
    public int SelectedYear { get; set; } = DateTime.Now.Year;

    [Parameter]
    public int SelectedMonth { get; set; } = DateTime.Now.Month;

    [Parameter]
    public int SelectedDay { get; set; } = DateTime.Now.Day;

    /// <summary>
    /// When true, the day carousel is skipped at first init, but RebuildDaySwiper still starts it
    /// after any year or month change.
    /// </summary>
    [Parameter]
    public bool CanDayDisabled { get; set; }

    /// <summary>
    /// 当前选中的年、月、日
    /// </summary>
    public int currentSelectedYear { get; set; } = DateTime.Now.Year;
    public int currentSelectedMonth { get; set; } = DateTime.Now.Month;
    public int currentSelectedDay { get; set; } = DateTime.Now.Day;

    /// <summary>
    /// 组件参数设置
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // This runs again whenever the parent supplies parameters, and any differing parameter
        // overwrites the value the user scrolled to.
        await base.OnParametersSetAsync();
        // 设置当前选中的年、月、日
        if (currentSelectedYear != SelectedYear)
        {
            currentSelectedYear = SelectedYear;
        }
        if (currentSelectedMonth != SelectedMonth)
        {
            currentSelectedMonth = SelectedMonth;
        }
        if (currentSelectedDay != SelectedDay)
        {
            currentSelectedDay = SelectedDay;
        }
    }

    /// <summary>
    /// 组件渲染后处理
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Init runs only on the first render, because the carousel elements must already be in the
        // DOM.
        if (firstRender)
        {
            await JsInitAsync();
        }
    }

    /// <summary>
    /// 初始化 Swiper 组件
    /// </summary>
    public async Task JsInitAsync()
    {
        await InvokeInitAsync();
    }

    /// <summary>
    /// 调用 JS 初始化方法
    /// </summary>
    protected override async Task InvokeInitAsync()
    {
        // 年份 Swiper
        await InvokeVoidAsync("init", new object[]
        {
            "date-picker__year-swiper-" + Id,
            "year",
            currentSelectedYear - 2000, // 起始年份 2000
            Interop,
            "UpdateSelectedValue"
        });


        // 月份 Swiper
        await InvokeVoidAsync("init", new object[]
        {
            "date-picker__month-swiper-" + Id,
            "month",
            currentSelectedMonth - 1,
            Interop,
            "UpdateSelectedValue"
        });

        // 日期 Swiper
        if (!CanDayDisabled)
        {
            // Indexes are zero-based: year 2025 becomes index 25 (offset from 2000), month 3
            // becomes index 2, and day 15 becomes index 14. Id makes the element ids unique per
            // dialog instance.
            await InvokeVoidAsync("init", new object[]
            {
                "date-picker__day-swiper-" + Id,
                "day",
                currentSelectedDay - 1,
                Interop,
                "UpdateSelectedValue"
            });
        }
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    public void Dispose()
    {
        // The call is not awaited, so Dispose returns before the JS cleanup finishes.
        InvokeVoidAsync("disposeAllSwiper");
    }

    
    /// <summary>
    /// 更新选中值 (由 JS 调用)
    /// </summary>
    [JSInvokable]
    public async Task UpdateSelectedValue(string type, int value)
    {
        try
        {
            switch (type)
            {
                case "year":
                    currentSelectedYear = value;
                    // The number of days depends on both year and month, so either change rebuilds
                    // the day carousel.
                    await RebuildDaySwiper();
                    break;

                case "month":
                    currentSelectedMonth = value;
                    await RebuildDaySwiper();
                    break;

                case "day":
                    currentSelectedDay = value;
                    break;
            }

            // This re-renders even for an unknown type string, which leaves all values unchanged.
            StateHasChanged();
        }
        catch (Exception)
        {
            // 忽略异常
        }
    }

    /// <summary>
    /// 重建日期 Swiper
    /// </summary>
    private async Task RebuildDaySwiper()
    {
        // 重新计算 当前月份的实际天数
        var daysInMonth = DateTime.DaysInMonth(currentSelectedYear, currentSelectedMonth);

        // 如果当前选中的天数超出新月份的范围，则重置
        if (currentSelectedDay > daysInMonth)
        {
            // Example: day 31 with the month moved to February 2024 gives DaysInMonth 29, so the
            // day becomes 29 before the carousel is restarted at index 28.
            currentSelectedDay = daysInMonth;
        }

        // 强制刷新 UI
        StateHasChanged();

        // 等待 DOM 更新
        await Task.Delay(10);

        // 重新初始化 Swiper
        await InvokeVoidAsync("init", new object[]
        {
            "date-picker__day-swiper-" + Id,
            "day",
            currentSelectedDay - 1,
            Interop,
            "UpdateSelectedValue"
        });
    }

    /// <summary>
    /// 关闭弹窗
    /// </summary>
    public override async Task Close()
    {
        await base.Close();
    }

    /// <summary>
    /// 确认提交
    /// </summary>
    public override async Task Submit()
    {
        // 返回选中的日期
        var selectedDate = $"{currentSelectedYear}-{currentSelectedMonth}-{currentSelectedDay}".ToDateTime();
        // The string is built without zero padding, so 2024, 2, 9 becomes "2024-2-9" before
        // ToDateTime, and the parsed value becomes the dialog result.
        await base.Close(selectedDate);
    }
}
