/*
 * Shows a live status and weight readout for a scale, with optional tare and zero buttons. A
 * System.Threading.Timer polls WeightUtils.Instance every refreshInterval milliseconds. When
 * either Weight or Status differs from the stored currentWeight and weightStatus, it copies both
 * and re-renders. On such a change it also raises OnStable when the status is WeightStatusEnum.稳定
 * and the weight is positive. OnInitializedAsync loads the device's local config, which decides
 * the buttons, and starts the timer; Dispose stops it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.Models.ViewModels;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.Models.ViewModels.Dish;
using System.ServiceProcess;

namespace DALLALIN.RMS.POS.Pages.Components
{
    public class EnableElectronicBarComp : BaseComponent, IDisposable
    {
        [Parameter]
        public string Class { get; set; }

        [Parameter]
        public string Style { get; set; }

        /// <summary>
        /// Poll period in milliseconds, used both for the first schedule and for each restart after
        /// a tick.
        /// </summary>
        private readonly int refreshInterval = 200;

        /// <summary>
        /// Loaded once at initialization from DataCache for this device's serial number, then read
        /// on each render for the button settings.
        /// </summary>
        private PosLocalConfigVModel localConfig;

        private System.Threading.Timer refreshTimer;

        /// <summary>
        /// Last values copied from the scale. Because they start at 0 and WeightStatusEnum.异常, a
        /// scale reporting exactly those values causes no render on the first tick.
        /// </summary>
        private decimal currentWeight;

        private WeightStatusEnum weightStatus = WeightStatusEnum.异常;

        /// <summary>
        /// Raised with the weight only on a tick that sees a change, so a reading that stays stable
        /// fires once rather than on every poll.
        /// </summary>
        [Parameter]
        public EventCallback<decimal> OnStable { get; set; }

        public void Dispose()
        {
            try
            {
                // Stopping the timer and then setting the field to null makes the finally block of
                // a tick still in progress skip its restart. Any exception here is swallowed.
                refreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
                refreshTimer?.Dispose();
                refreshTimer = null;
            }
            catch
            {
            }
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await Invoke(delegate
            {
                localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());
                LocalData.Tasks.GetHeldOrderCountAsync();
                StartTimer();
                return Task.CompletedTask;
            });
        }

        private void StartTimer()
        {
            // Any previous timer is disposed before a new one replaces it.
            refreshTimer?.Dispose();
            refreshTimer = new System.Threading.Timer(async delegate
            {
                try
                {
                    System.Threading.Timer timer = refreshTimer;
                    if (timer != null)
                    {
                        // The timer is paused for the whole tick, so no new tick starts while the
                        // awaits below are pending; the finally block restarts it.
                        timer.Change(Timeout.Infinite, Timeout.Infinite);
                    }
                    // Example: with a stored 0.50 and WeightStatusEnum.称重中, a reading of 1.25 and
                    // WeightStatusEnum.稳定 updates both fields, passes 1.25 to OnStable and
                    // re-renders. If the next tick reads the same values, nothing happens.
                    if (currentWeight != WeightUtils.Instance.Weight || weightStatus != WeightUtils.Instance.Status)
                    {
                        currentWeight = WeightUtils.Instance.Weight;
                        weightStatus = WeightUtils.Instance.Status;
                        if (weightStatus == WeightStatusEnum.稳定 && currentWeight > 0m && OnStable.HasDelegate)
                        {
                            // The timer callback runs outside the renderer's context, so both
                            // OnStable and StateHasChanged go through InvokeAsync.
                            await InvokeAsync(() => OnStable.InvokeAsync(currentWeight));
                        }
                        await InvokeAsync(StateHasChanged);
                    }
                }
                catch
                {
                }
                finally
                {
                    System.Threading.Timer timer = refreshTimer;
                    if (timer != null)
                    {
                        try
                        {
                            // Restarts polling after refreshInterval. The restart is skipped once
                            // Dispose has cleared the field, and errors from a disposed timer are
                            // ignored.
                            timer.Change(refreshInterval, refreshInterval);
                        }
                        catch
                        {
                        }
                    }
                }
            }, new System.Threading.AutoResetEvent(initialState: false), 0, refreshInterval);
        }

        private async Task PeelSkin()
        {
            await WeightUtils.Instance.PeelSkin();
        }

        private async Task ClearZero()
        {
            await WeightUtils.Instance.ClearZero();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            void AddStatus(int sequence, string modifier, string text)
            {
                // Emits the whole status block as one markup frame; text is one of the fixed
                // labels passed in by the switch below.
                builder.AddMarkupContent(sequence, $"<div class=\"electronic-bar__status b-electronic-bar-status b-electronic-bar-status--{modifier}\" b-j1oy9a3qqk><i class=\"iconfont icon-weigh\" b-j1oy9a3qqk></i>\r\n                        <span b-j1oy9a3qqk>{text}</span></div>");
            }

            // Uses five sequence numbers, sequence through sequence+4, so callers space their
            // starting numbers by five. For example, AddWeight(15, ...) takes 15 to 19, and the
            // next call starts at 20.
            void AddWeight(int sequence, string modifier)
            {
                builder.OpenElement(sequence, "div");
                builder.AddAttribute(sequence + 1, "class", $"electronic-bar__weight b-electronic-bar-text-status b-electronic-bar-text-status--{modifier}");
                builder.AddAttribute(sequence + 2, "b-j1oy9a3qqk");
                builder.AddContent(sequence + 3, currentWeight);
                builder.AddMarkupContent(sequence + 4, "公斤");
                builder.CloseElement();
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "electronic-bar " + Class);
            builder.AddAttribute(2, "style", Style);
            builder.AddAttribute(3, "data-flag", "EnableElectronicBarComp");
            builder.AddAttribute(4, "b-j1oy9a3qqk");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "electronic-bar__status-area");
            builder.AddAttribute(7, "b-j1oy9a3qqk");
            // Each status gets its own sequence number, so the renderer treats a status change as
            // a different frame. A status not listed leaves the status area empty.
            switch (weightStatus)
            {
                case WeightStatusEnum.异常:
                    AddStatus(8, "error", "异常");
                    break;
                case WeightStatusEnum.待称重:
                    AddStatus(9, "wait-weigh", "待称重");
                    break;
                case WeightStatusEnum.未启用:
                    AddStatus(10, "not-enabled", "未启用");
                    break;
                case WeightStatusEnum.称重中:
                    AddStatus(11, "weighing", "称重中");
                    break;
                case WeightStatusEnum.稳定:
                    AddStatus(12, "stable", "稳定");
                    break;
                case WeightStatusEnum.负载:
                    AddStatus(13, "load", "负载");
                    break;
                case WeightStatusEnum.超载:
                    AddStatus(14, "overload", "超载");
                    break;
            }
            builder.CloseElement();

            // The weight shows for WeightStatusEnum.称重中, 稳定, 待称重, 负载 and 超载, and the last three
            // share the overload styling. WeightStatusEnum.异常 and 未启用 show no weight.
            switch (weightStatus)
            {
                case WeightStatusEnum.称重中:
                    AddWeight(15, "weighing");
                    break;
                case WeightStatusEnum.稳定:
                    AddWeight(20, "stable");
                    break;
                case WeightStatusEnum.待称重:
                case WeightStatusEnum.负载:
                case WeightStatusEnum.超载:
                    AddWeight(25, "overload");
                    break;
            }

            // Buttons render only when the config flag is on and the list is not empty. Value 1
            // adds the PeelSkin button and value 2 adds the ClearZero button, in that order.
            if (localConfig.IsDisplayScaleOperatingButton && !((IEnumerable<int>)localConfig.ScaleOperatingButtons).IsNullOrEmpty())
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "electronic-bar__btns");
                builder.AddAttribute(32, "b-j1oy9a3qqk");
                if (localConfig.ScaleOperatingButtons.Contains(1))
                {
                    builder.OpenElement(33, "button");
                    builder.AddAttribute(34, "class", "m-btn m-btn--xs m-btn--primary");
                    builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PeelSkin));
                    builder.AddAttribute(36, "b-j1oy9a3qqk");
                    builder.AddMarkupContent(37, "\r\n                    去皮\r\n                ");
                    builder.CloseElement();
                }
                if (localConfig.ScaleOperatingButtons.Contains(2))
                {
                    builder.OpenElement(38, "button");
                    builder.AddAttribute(39, "class", "m-btn m-btn--xs m-btn--primary");
                    builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearZero));
                    builder.AddAttribute(41, "b-j1oy9a3qqk");
                    builder.AddMarkupContent(42, "\r\n                    归零\r\n                ");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
