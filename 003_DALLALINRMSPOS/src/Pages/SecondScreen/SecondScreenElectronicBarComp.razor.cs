/*
 * Shows the scale's live weight and status on the second screen. On init it loads this device's
 * local config, starts the held-order count without awaiting it, and starts a timer that polls
 * WeightUtils.Instance every 200 ms. When the weight or status differs from the cached copies, the
 * timer stores the new values and re-renders through InvokeAsync. BuildRenderTree maps the status
 * to CSS modifier strings, one for the status badge and one for the weight text, and leaves out
 * each block when its mapping yields null. Dispose stops and releases the timer.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.ViewModels.Configs;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using static DALLALIN.RMS.POS.Cores.LocalData;
using Timer = System.Threading.Timer;

namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    public class SecondScreenElectronicBarComp : BaseComponent, IDisposable
    {
        /// <summary>
        /// Added as a bare attribute on every element, including inside the raw markup strings, so
        /// styles keyed on this attribute reach them.
        /// </summary>
        private const string ScopeAttribute = "b-e335s1elpl";

        [Parameter] public string Class { get; set; }
        [Parameter] public string Style { get; set; }

        private PosLocalConfigVModel localConfig;
        private Timer refreshTimer;
        /// <summary>
        /// Milliseconds, used both as the timer's period and as the due time when it is re-armed.
        /// </summary>
        private readonly int refreshInterval = 200;
        private decimal currentWeight;
        /// <summary>
        /// The status badge shows the error look until a poll reads a different status from the
        /// scale.
        /// </summary>
        private WeightStatusEnum weightStatus = WeightStatusEnum.异常;
        #region 实现IDisposable

        public void Dispose()
        {
            try
            {
                // The empty catch absorbs any exception, including the one raised when the timer
                // is already null, so a repeated Dispose does nothing.
                refreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
                refreshTimer?.Dispose();
                // With the field null, a callback already running returns early and its finally
                // block does not re-arm the timer.
                refreshTimer = null;
            }
            catch
            {
            }
        }

        #endregion

        #region 生命周期事件

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            await Invoke(() =>
            {
                localConfig = DataCache.Instance.GetLocalConfig(WindowsHelper.GetDeviceSn());

                // Not awaited, so initialization goes on without waiting for it.
                Tasks.GetHeldOrderCountAsync();

                StartTimer();

                return Task.CompletedTask;
            });
        }

        private void StartTimer()
        {
            // Releases any earlier timer so only one polling loop runs.
            refreshTimer?.Dispose();

            refreshTimer = new Timer(async stateInfo =>
            {
                try
                {
                    if (refreshTimer == null)
                    {
                        return;
                    }

                    // Pauses the timer while this tick runs so a slow re-render cannot overlap the
                    // next tick; the finally block re-arms it.
                    refreshTimer.Change(Timeout.Infinite, Timeout.Infinite);

                    // Re-renders only on change: a weight going from 1.25 to 1.30 triggers a
                    // render, while repeated identical readings do not.
                    if (currentWeight != WeightUtils.Instance.Weight || weightStatus != WeightUtils.Instance.Status)
                    {
                        currentWeight = WeightUtils.Instance.Weight;
                        weightStatus = WeightUtils.Instance.Status;
                        // The callback runs on a thread-pool thread, so StateHasChanged is sent
                        // through InvokeAsync to the component's dispatcher.
                        await InvokeAsync(StateHasChanged);
                    }
                }
                catch
                {
                }
                finally
                {
                    if (refreshTimer != null)
                    {
                        try
                        {
                            refreshTimer.Change(refreshInterval, refreshInterval);
                        }
                        catch { }
                    }
                }
            }, new AutoResetEvent(false), 0, refreshInterval);
        }

        #endregion

        #region 渲染

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "electronic-bar " + Class);
            builder.AddAttribute(2, "style", Style);
            builder.AddAttribute(3, "data-flag", "SecondScreenElectronicBarComp");
            builder.AddAttribute(4, ScopeAttribute);

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "electronic-bar__status-area");
            builder.AddAttribute(7, ScopeAttribute);
            // A null modifier leaves the status area as an empty div.
            var statusModifier = GetStatusModifier(weightStatus);
            if (statusModifier != null)
            {
                // weightStatus is turned into text, so the enum member's name is the label shown.
                builder.AddMarkupContent(8,
                    $"<div class=\"electronic-bar__status b-electronic-bar-status b-electronic-bar-status--{statusModifier}\" {ScopeAttribute}>" +
                    $"<i class=\"iconfont icon-weigh\" {ScopeAttribute}></i>\r\n                        " +
                    $"<span {ScopeAttribute}>{weightStatus}</span></div>");
            }
            builder.CloseElement();

            var weightModifier = GetWeightModifier(weightStatus);
            if (weightModifier != null)
            {
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "electronic-bar__weight b-electronic-bar-text-status b-electronic-bar-text-status--" + weightModifier);
                builder.AddAttribute(11, ScopeAttribute);
                // The decimal weight is written as text, followed by the unit markup.
                builder.AddContent(12, currentWeight);
                builder.AddMarkupContent(13, "公斤");
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        private static string GetStatusModifier(WeightStatusEnum status)
        {
            return status switch
            {
                WeightStatusEnum.异常 => "error",
                WeightStatusEnum.待称重 => "wait-weigh",
                WeightStatusEnum.未启用 => "not-enabled",
                WeightStatusEnum.称重中 => "weighing",
                WeightStatusEnum.稳定 => "stable",
                WeightStatusEnum.负载 => "load",
                WeightStatusEnum.超载 => "overload",
                _ => null
            };
        }

        /// <summary>
        /// Returns null for 异常, 未启用 and any unlisted value, so no weight block is rendered for
        /// those statuses.
        /// </summary>
        private static string GetWeightModifier(WeightStatusEnum status)
        {
            return status switch
            {
                WeightStatusEnum.称重中 => "weighing",
                WeightStatusEnum.稳定 => "stable",
                WeightStatusEnum.待称重 => "overload",
                WeightStatusEnum.负载 => "overload",
                WeightStatusEnum.超载 => "overload",
                _ => null
            };
        }

        #endregion
    }
}
