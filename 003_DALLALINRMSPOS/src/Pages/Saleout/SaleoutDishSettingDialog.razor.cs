/*
 * Builds, by hand in BuildRenderTree, a dialog that edits one dish's sell-out limits, or the
 * limits for a batch of dishes when Dishes is non-empty. On init, the model's counts are copied
 * into string fields bound to numeric inputs, and a per-timespan list is merged from the stored
 * config and the cached business timespans. Clicking a sale-out type or a cycle mode writes to
 * SaleOutModel at once. The three counts and the timespan rows are parsed back into numbers only
 * when a footer action submits. Each footer action checks the DishSaleoutV permission, calls
 * SaleoutService, then closes with Yes, while the header close button returns No.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.Saleout;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;

namespace DALLALIN.RMS.POS.Pages.Saleout
{
    /// <summary>
    /// Dialog whose result is a BootstrapBlazor DialogResult: Yes after any successful save or
    /// cancel, No from the header close button.
    /// </summary>
    public class SaleoutDishSettingDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
    {
        #region 属性设置

        /// <summary>
        /// 当前营业日沽清菜品信息
        /// </summary>
        [Parameter]
        public SaleOutVModel SaleOutModel { get; set; }

        /// <summary>
        /// When non-empty, the dialog works in batch mode: the header shows the dish count and
        /// saves go through SaveSaleouts, with SaleOutModel passed alongside the converted dishes.
        /// </summary>
        [Parameter]
        public List<DishPriceModel> Dishes { get; set; }

        /// <summary>
        /// Row model for one timespan; TotalNum and LeftNum are strings so they bind directly to
        /// the text inputs, and ConvertTimespan parses them back.
        /// </summary>
        public class TmpSaleOutCycleModeTimespanVModel : TimeSpanVModel
        {
            public long TimespanId { get; set; }

            public string TimespanName { get; set; }

            public string TotalNum { get; set; }

            public string LeftNum { get; set; } 
        }

        /// <summary>
        /// Item values are the enum's integer values as text, so Init can match them against
        /// SaleOutModel.CycleMode and OnCycleModeChange can parse them back into the enum.
        /// </summary>
        private List<SelectedItem> saleOutCycleModeItems = new()
        {
            new SelectedItem(((int)DishSaleoutCycleMode.BusinessDay).ToStr(), "营业日"),
            new SelectedItem(((int)DishSaleoutCycleMode.Timespan).ToStr(), "餐段"),
        };
        /// <summary>
        /// Radio selection; after Init it is null if the model's CycleMode has no matching item,
        /// for example None.
        /// </summary>
        private SelectedItem saleOutCycleMode = new();
        private List<TmpSaleOutCycleModeTimespanVModel> timespanConfigList = new();

        /// <summary>
        /// Edit buffers for the three counts; SaleOutModel's numeric fields change only on submit,
        /// so closing the dialog leaves them as they were.
        /// </summary>
        private string totalSaleNum = "";
        private string cycleSaleNum = "";
        private string todaySaleNum = "";

        /// <summary>
        /// Last input that raised a focus event; OnBeforSendKey uses it to route keyboard keys. The
        /// total field auto-focuses, which normally sets this before any key is sent.
        /// </summary>
        DallalinInput? focusInput = null;
        #endregion

        #region 页面初始化
        /// <summary>
        /// Without a model nothing can be rendered meaningfully, so the dialog reports the error,
        /// closes itself and skips Init.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (SaleOutModel == null)
            {
                await AlertDialog.ShowErrorMessage("参数错误！");
                await Close(BootstrapBlazor.Components.DialogResult.Close);
                return;
            }
            await Init();

            await base.OnInitializedAsync();
        }
        #endregion

        /// <summary>
        /// Fills the edit buffers and the radio selection, then rebuilds timespanConfigList so it
        /// holds exactly the cached business timespans, keeping stored counts where a stored row
        /// still matches.
        /// </summary>
        private async Task Init()
        {
            await Invoke(async () =>
            {
                totalSaleNum = SaleOutModel.TotalSaleNum.ToString("g0");
                cycleSaleNum = SaleOutModel.CycleSaleNum.ToString("g0");
                todaySaleNum = SaleOutModel.TodaySaleNum.ToString("g0");

                // Matches by the enum's integer text, the same form used for the radio item
                // values.
                saleOutCycleMode = saleOutCycleModeItems.Find(t => t.Value == ((int)SaleOutModel.CycleMode).ToStr());

                // If the cache holds no list, timespanConfigList stays empty, and ConvertTimespan
                // then submits an empty list.
                var businessTimespanList = DataCache.Instance.BusinessTimespans;
                if (businessTimespanList != null)
                {
                    var allBusinessTimespanIds = businessTimespanList.Select(x => x.BusinessTimespanId).ToList();
                    // Stored rows are copied first, so they keep their stored order, and their
                    // counts are turned into text for the inputs.
                    timespanConfigList = SaleOutModel.SaleoutCycleModeTimespanConfig.Select(t => new TmpSaleOutCycleModeTimespanVModel()
                    {
                        TotalNum = t.TotalNum.ToString("g0"),
                        TimespanName = t.TimespanName,
                        TimespanId = t.TimespanId,
                        BeginTime = t.BeginTime,
                        EndTime = t.EndTime,
                        LeftNum = t.LeftNum.ToString("g0"),
                    }).ToList();

                    //加载存储的数据中有没有已经删除的餐段了
                    foreach (var timespan in timespanConfigList.FindAll(x => !allBusinessTimespanIds.Contains(x.TimespanId)))
                    {
                        // Removing here is allowed because FindAll returns a separate list, so the
                        // loop does not enumerate the list it changes.
                        timespanConfigList.Remove(timespan);
                    }

                    //加载最新的数据并初始赋值
                    foreach (var timespan in businessTimespanList)
                    {
                        // Cached timespans with no stored row are appended with zero counts.
                        // Example: stored ids {1,3} and cached ids {1,2} give 3 removed and 2
                        // added, leaving [1,2].
                        if (timespanConfigList.Find(x => x.TimespanId == timespan.BusinessTimespanId) is null)
                        {
                            timespanConfigList.Add(new TmpSaleOutCycleModeTimespanVModel()
                            {
                                TimespanId = timespan.BusinessTimespanId,
                                TimespanName = timespan.BusinessTimespanName,
                                BeginTime = timespan.StartTime,
                                EndTime = timespan.EndTime,
                                TotalNum = "0",
                                LeftNum = "0",
                            });
                        }
                    }
                }

                await Task.CompletedTask;
            });
        }

        /// <summary>
        /// Caps today's remaining count at the smaller of the total and the daily limit; unparsable
        /// text is read with 0 as the fallback. Example: total 50, daily 30, today 40 gives today
        /// 30. It runs only when the daily limit changes.
        /// </summary>
        private Task OncCycleSaleNumChanged()
        {
            int cycleMaxValue = Math.Min(totalSaleNum.ToInt(0), cycleSaleNum.ToInt(0));
            if (todaySaleNum.ToInt(0) > cycleMaxValue)
            {
                todaySaleNum = cycleMaxValue.ToStr();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Called from the type option click; the type is written straight to the model, so the
        /// re-render shows or hides the cycle fields at once.
        /// </summary>
        private void OnSwitchSaleOutType(DishSaleOutType type)
        {
            SaleOutModel.SaleOutType = type;

            //按周期沽清且未设置沽清周期时，默认按营业日
            if (SaleOutModel.SaleOutType == DishSaleOutType.LimitedForDay
                && SaleOutModel.CycleMode == DishSaleoutCycleMode.None
            )
            {
                // A per-cycle limit needs a cycle, so an unset mode falls back to BusinessDay.
                SaleOutModel.CycleMode = DishSaleoutCycleMode.BusinessDay;
            }
        }

        /// <summary>
        /// The radio value is the enum's integer text; 0 is the fallback when parsing fails.
        /// Setting CycleMode here is what makes RenderSettingsForm show the timespan rows.
        /// </summary>
        private async Task OnCycleModeChange(IEnumerable<SelectedItem> values, SelectedItem val)
        {
            SaleOutModel.CycleMode = (DishSaleoutCycleMode)val.Value.ToInt(0);
            await Task.CompletedTask;
        }

        private Task OnfocusInput(DallalinInput input)
        {
            focusInput = input;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs before the on-screen keyboard sends a key. If the JS helper reports that no text
        /// element has focus, the last focused input is focused again so the key reaches it.
        /// </summary>
        private async Task OnBeforSendKey()
        {
            await Invoke(async () =>
            {
                if (!await JSRuntime!.InvokeAsync<bool>("isTextFoucs")) 
                {
                    await focusInput!.FocusAsync();
                }
            });
        }

        /// <summary>
        /// The header close button binds to this overload, so dismissing without saving yields No
        /// rather than Yes.
        /// </summary>
        public override Task Close()
        {
            return base.Close(BootstrapBlazor.Components.DialogResult.No);
        }

        /// <summary>
        /// 整体沽清
        /// </summary>
        /// <returns></returns>
        private async Task OnAllSaleOut()
        {
            if (!await RightVerifyPower(PosOperateType.DishSaleoutV, 0, ""))
            {
                return;
            }

            // Only an explicit Yes continues; dismissing the prompt counts as cancelling.
            if (await AlertDialog.ShowConfirm("确认此菜品不卖了之后，当日的限制数量改为0", "确定此菜品不卖了？") != BootstrapBlazor.Components.DialogResult.Yes)
            {
                return;
            }

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Without a batch, only the single model is saved; otherwise the same buffers and
                // timespan list accompany the whole batch.
                if (Dishes.IsNullOrEmpty())
                {
                    // Buffers are written back just before saving; unlike ConvertTimespan,
                    // ToDecimal is called here without a fallback argument.
                    SaleOutModel.TotalSaleNum = totalSaleNum.ToDecimal();
                    SaleOutModel.TodaySaleNum = todaySaleNum.ToDecimal();
                    SaleOutModel.CycleSaleNum = cycleSaleNum.ToDecimal();

                    await new SaleoutService().SaveSaleout(SaleOutModel, ConvertTimespan(), true);

                    await Close(BootstrapBlazor.Components.DialogResult.Yes);
                }
                else
                {
                    SaleOutModel.TotalSaleNum = totalSaleNum.ToDecimal();
                    SaleOutModel.TodaySaleNum = todaySaleNum.ToDecimal();
                    SaleOutModel.CycleSaleNum = cycleSaleNum.ToDecimal();

                    // The dish list is converted to batch models, and the shared settings in
                    // SaleOutModel and the timespan list go along in the same call.
                    await new SaleoutService().SaveSaleouts(BatchSaleoutDishModel.FromDishPriceModels(Dishes), SaleOutModel, ConvertTimespan(), true);

                    await Close(BootstrapBlazor.Components.DialogResult.Yes);
                }
            }, "提交中...");
        }

        /// <summary>
        /// 确定沽清
        /// </summary>
        /// <returns></returns>
        private async Task OnConfirmSaleout()
        {
            if (!await RightVerifyPower(PosOperateType.DishSaleoutV, 0, ""))
            {
                return;
            }

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                if (Dishes.IsNullOrEmpty())
                {
                    SaleOutModel.TotalSaleNum = totalSaleNum.ToDecimal();
                    SaleOutModel.TodaySaleNum = todaySaleNum.ToDecimal();
                    SaleOutModel.CycleSaleNum = cycleSaleNum.ToDecimal();

                    await new SaleoutService().SaveSaleout(SaleOutModel, ConvertTimespan(), false);

                    await Close(BootstrapBlazor.Components.DialogResult.Yes);
                }
                else
                {
                    SaleOutModel.TotalSaleNum = totalSaleNum.ToDecimal();
                    SaleOutModel.TodaySaleNum = todaySaleNum.ToDecimal();
                    SaleOutModel.CycleSaleNum = cycleSaleNum.ToDecimal();

                    await new SaleoutService().SaveSaleouts(BatchSaleoutDishModel.FromDishPriceModels(Dishes), SaleOutModel, ConvertTimespan(), false);

                    await Close(BootstrapBlazor.Components.DialogResult.Yes);
                }
            }, "提交中...");
        }

        /// <summary>
        /// Turns the string rows back into service models; text that cannot be parsed becomes 0
        /// rather than failing the save.
        /// </summary>
        private List<SaleOutCycleModeTimespanVModel> ConvertTimespan()
        {
            return timespanConfigList.Select(t => new SaleOutCycleModeTimespanVModel()
            {
                BeginTime = t.BeginTime,
                EndTime = t.EndTime,
                LeftNum = t.LeftNum.ToDecimal(0),
                TimespanId = t.TimespanId,
                TimespanName = t.TimespanName,
                TotalNum = t.TotalNum.ToDecimal(0),
            }).ToList();
        }

        /// <summary>
        /// Cancels by the model's Id after a permission check and a confirmation; RenderFooter
        /// shows this button only when Id is greater than 0.
        /// </summary>
        private async Task OnCancelSaleout()
        {
            if (!await RightVerifyPower(PosOperateType.DishSaleoutV, 0, ""))
            {
                return;
            }

            if (await AlertDialog.ShowConfirm("确定取消沽清设置吗？", "操作提示") != BootstrapBlazor.Components.DialogResult.Yes)
            {
                return;
            }

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                await new SaleoutService().CancelSaleout([SaleOutModel.Id]);

                await Close(BootstrapBlazor.Components.DialogResult.Yes);
            }, "提交中...");
        }

        #region 页面布局
        /// <summary>
        /// Layout is a header, then a body with the type options and form on the left and a number
        /// keyboard on the right, then a footer. Helpers take one outer sequence number and open a
        /// region, so their inner sequences restart at 0 without clashing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal sds-modal");
            builder.AddAttribute(2, "data-flag", "SaleOutDishSettingDialog");

            RenderHeader(builder, 3);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__body sds-modal__body");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "sds-panel");

            RenderSaleOutTypeOptions(builder, 8);
            RenderSettingsForm(builder, 9);

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "sds-panel__right");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "sds-panel__keyboard");
            builder.OpenComponent<NumberKeyboardCompForSystem>(14);
            // The keyboard calls OnBeforSendKey before each key so input lands in the last focused
            // field.
            builder.AddComponentParameter(15, "BeforSendKey", new Func<Task>(OnBeforSendKey));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Closes the sds-panel and body divs opened above; each OpenElement must be matched,
            // or the tree nesting breaks.
            builder.CloseElement();
            builder.CloseElement();

            RenderFooter(builder, 16);

            builder.CloseElement();
        }

        /// <summary>
        /// The title names the single dish and its spec name, or shows the batch size when Dishes
        /// is non-empty.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal__header sds-modal__header");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-modal__title");
            if (Dishes.IsNullOrEmpty())
            {
                builder.OpenElement(4, "span");
                builder.AddMarkupContent(5, "设置沽清-");
                builder.AddContent(6, SaleOutModel.DishName ?? "");
                builder.CloseElement();
                builder.OpenElement(7, "span");
                builder.AddAttribute(8, "class", "sds-modal__unit");
                builder.AddContent(9, SaleOutModel.SpecName);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(10, "span");
                builder.AddMarkupContent(11, "设置沽清-批量沽清(");
                builder.AddContent(12, Dishes.Count);
                builder.AddMarkupContent(13, "个菜品)");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__close-btn");
            // Uses the parameterless Close override, which closes with No.
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddMarkupContent(17, "<i class=\"iconfont icon-modal-close\"></i>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderSaleOutTypeOptions(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sds-panel__header");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "sds-op");

            // One selectable card per sale-out type; the cycle fields in the form appear only for
            // LimitedForDay.
            RenderSaleOutTypeOption(builder, 4, DishSaleOutType.LimitedForTotal, "按总数沽清", "可设置菜品可售总数量，控制菜品的限售总数量");
            RenderSaleOutTypeOption(builder, 5, DishSaleOutType.LimitedForDay, "按周期沽清", "可设置菜品每日可售数量，控制每个营业日内菜品的限售数量");

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderSaleOutTypeOption(RenderTreeBuilder builder, int sequence, DishSaleOutType type, string title, string subTitle)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            // The selected class follows SaleOutModel.SaleOutType, which OnSwitchSaleOutType
            // changes on click.
            builder.AddAttribute(1, "class", "sds-op__option " + (SaleOutModel.SaleOutType == type ? "selected" : ""));
            // The lambda captures this call's type, so each card switches to its own type; the
            // callback receiver is this component, so it re-renders after the click.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSwitchSaleOutType(type)));
            // Title text is inserted as raw markup; only literal strings are passed in.
            builder.AddMarkupContent(3, $"<span>{title}</span>");
            builder.AddMarkupContent(4, $"<span class=\"sds-op__sub-label\">{subTitle}</span>");
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The total field always shows. The daily limit, today's remaining count and the cycle
        /// radio show only for LimitedForDay, and the timespan rows show only when the cycle is
        /// Timespan and rows exist.
        /// </summary>
        private void RenderSettingsForm(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sds-panel__left");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-modal-form sds-settings-form");
            builder.AddMarkupContent(4, "<div class=\"sds-settings-form__title\">沽清售卖数量设置</div>");

            // The total gets a fixed maximum and auto-focus, so it is normally the first input to
            // report focus.
            RenderNumberItem(builder, 5, "可售总数量:", totalSaleNum, "999999", true, value =>
            {
                totalSaleNum = value;
                return Task.CompletedTask;
            });

            if (SaleOutModel.SaleOutType == DishSaleOutType.LimitedForDay)
            {
                // Each dependent field's maximum is the current text of the field above it, read
                // again on every render. Only a daily-limit change also runs the clamp on today's
                // count.
                RenderNumberItem(builder, 6, "每日限售数量:", cycleSaleNum, totalSaleNum, false, value =>
                {
                    cycleSaleNum = value;
                    return OncCycleSaleNumChanged();
                });

                RenderNumberItem(builder, 7, "今日可售余量:", todaySaleNum, cycleSaleNum, false, value =>
                {
                    todaySaleNum = value;
                    return Task.CompletedTask;
                });

                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "m-modal-form__item");
                builder.AddMarkupContent(10, "<div class=\"m-modal-form__label\">限售模式:</div>");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "m-modal-form__control");
                builder.OpenComponent<RadioList<SelectedItem>>(13);
                builder.AddAttribute(14, "class", "sds-settings-form__bs-radio-list");
                builder.AddComponentParameter(15, "Items", saleOutCycleModeItems);
                builder.AddComponentParameter(16, "OnSelectedChanged", new Func<IEnumerable<SelectedItem>, SelectedItem, Task>(OnCycleModeChange));
                builder.AddComponentParameter(17, "Value", saleOutCycleMode);
                // The radio writes the selected item back here, while OnSelectedChanged updates
                // the model's CycleMode.
                builder.AddComponentParameter(18, "ValueChanged", EventCallback.Factory.Create<SelectedItem>(this, value =>
                {
                    saleOutCycleMode = value;
                }));
                builder.AddComponentParameter(19, "ValueExpression", (Expression<Func<SelectedItem>>)(() => saleOutCycleMode));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                if (SaleOutModel.CycleMode == DishSaleoutCycleMode.Timespan && timespanConfigList != null && timespanConfigList.Count > 0)
                {
                    // Every row reuses sequences 20 to 24; in a loop Blazor matches these by
                    // position, and each lambda captures its own item so edits go to the right
                    // row.
                    foreach (var item in timespanConfigList)
                    {
                        builder.OpenElement(20, "div");
                        builder.AddAttribute(21, "class", "sds-settings-form__title");
                        builder.AddContent(22, $"{item.TimespanName} ({item.BeginTime.ToHourMinuteString()} - {item.EndTime.ToHourMinuteString()})");
                        builder.CloseElement();

                        // Timespan counts pass null as the maximum, so RenderNumberItem adds no
                        // Max parameter.
                        RenderNumberItem(builder, 23, "此餐段限售数量:", item.TotalNum, null, false, value =>
                        {
                            item.TotalNum = value;
                            return Task.CompletedTask;
                        });

                        RenderNumberItem(builder, 24, "此餐段可售余量:", item.LeftNum, null, false, value =>
                        {
                            item.LeftNum = value;
                            return Task.CompletedTask;
                        });
                    }
                }
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders one labelled integer input with a minimum of 0 and an optional maximum and
        /// auto-focus. Each input reports focus through OnfocusInput, and edited text is passed to
        /// the caller's callback, which stores it.
        /// </summary>
        private void RenderNumberItem(RenderTreeBuilder builder, int sequence, string label, string value, string? max, bool autoFocus, Func<string, Task> onValueChanged)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal-form__item");
            builder.AddMarkupContent(2, $"<div class=\"m-modal-form__label\">{label}</div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-modal-form__control");
            builder.OpenComponent<DallalinInput>(5);
            builder.AddComponentParameter(6, "Class", "m-modal-form__dallalin-stepper");
            builder.AddComponentParameter(7, "Min", "0");
            // Leaving Max out for null keeps the parameter unset instead of passing a null value.
            if (max != null)
            {
                builder.AddComponentParameter(8, "Max", max);
            }
            builder.AddComponentParameter(9, "ShowButton", true);
            builder.AddComponentParameter(10, "UseInputEvent", true);
            if (autoFocus)
            {
                builder.AddComponentParameter(11, "IsAutoFocus", true);
            }
            builder.AddComponentParameter(12, "InputType", DallalinInput.DallalinInputType.Int);
            builder.AddComponentParameter(13, "OnFocusInAsync", EventCallback.Factory.Create<DallalinInput>(this, OnfocusInput));
            builder.AddComponentParameter(14, "Value", value);
            builder.AddComponentParameter(15, "ValueChanged", EventCallback.Factory.Create<string>(this, onValueChanged));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// The cancel button appears only for a saved setting (Id above 0); the two save buttons
        /// are always shown.
        /// </summary>
        private void RenderFooter(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal__footer sds-modal__footer");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-modal__btns m-modal__btns--avg");

            if (SaleOutModel.Id > 0)
            {
                RenderFooterButton(builder, 4, "m-modal__btn m-modal__btn--default", "取消沽清设置", OnCancelSaleout);
            }
            RenderFooterButton(builder, 5, "m-modal__btn m-modal__btn--primary-outlined", "今日菜品不卖了", OnAllSaleOut);
            RenderFooterButton(builder, 6, "m-modal__btn m-modal__btn--primary", "确定沽清设置", OnConfirmSaleout);

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a footer button whose click invokes the given handler on this component, which
        /// re-renders once the handler has run.
        /// </summary>
        private void RenderFooterButton(RenderTreeBuilder builder, int sequence, string cssClass, string text, Func<Task> onClick)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", cssClass);
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddMarkupContent(3, text);
            builder.CloseElement();
            builder.CloseRegion();
        }
        #endregion
    }
}
