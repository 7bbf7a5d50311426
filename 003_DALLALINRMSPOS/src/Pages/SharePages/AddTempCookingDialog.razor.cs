/*
 * Collects one ad-hoc cooking option for a POS order in a dialog: a name, an optional markup
 * amount with a pricing rule, and an optional kitchen printer chosen from cached ticket-outs of
 * the 出品打印 type. The markup amount and pricing rule are edited in separate fields (price,
 * priceType). CheckSave copies them onto tmpModel only after IsEditOk passes, and it also resets
 * fields hidden by switched-off options. Submit hands the finished model to Close, and
 * SubmitAndSave also puts it at the front of the saved TempCookingList in the POS config, capped
 * at ten entries. Each render recomputes IsEditOk to enable or disable both save buttons.
 */
using System.Linq.Expressions;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.POS;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    public class AddTempCookingDialog : BaseDialog<TempCookingVModel>
    {
        /// <summary>
        /// This is the model being edited and finally handed to Close. It starts with the
        /// fixed-markup price type so that it matches priceType's starting value until the user
        /// picks another rule.
        /// </summary>
        private TempCookingVModel tmpModel = new TempCookingVModel() { PriceType = RomRequestPriceType.固定加价 };
        /// <summary>
        /// 所有后厨传菜
        /// </summary>
        private List<BiTicketOutInfo> biTicketOutInfos = [];
        /// <summary>
        /// This is the int form of the pricing rule, bound to the RadioList&lt;int&gt;. CheckSave
        /// casts it back to RomRequestPriceType only when markup is on.
        /// </summary>
        int priceType = (int)RomRequestPriceType.固定加价;
        /// <summary>
        /// The markup amount is kept as the raw input text, so partial entries survive between
        /// keystrokes. IsEditOk and CheckSave parse it with ToDecimal.
        /// </summary>
        string price = "0";

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await Invoke(() =>
            {
                // Only ticket-outs whose type is 出品打印 are offered as kitchen print targets, and
                // both sides are compared as ints.
                biTicketOutInfos = DataCache.Instance.TicketOuts.Where(t => (int)t.TicketOutType == (int)TicketOutType.出品打印).ToList();
                // Seeds the amount input text from the model's starting price.
                price = tmpModel.Price.ToStr();

                return Task.CompletedTask;
            });
        }
        /// <summary>
        /// 修改时,可提交条件
        /// </summary>
        /// <returns></returns>
        private bool IsEditOk()
        {

            // All three gates must pass: a non-blank name, a parsed price above zero when markup
            // is on, and a TicketOutId above zero when ticket printing is on. For example, markup
            // on with price "0" returns false. The price text is read here rather than
            // tmpModel.Price, because the model's Price is set only later, in CheckSave.
            if (
                !tmpModel.Name.IsNullOrWhiteSpace())
            {
                if (
                    (!tmpModel.IsAddPrice) ||
                    (tmpModel.IsAddPrice &&
                     price.ToDecimal() > 0))
                {
                    if (
                        (!tmpModel.IsTicketOutPrint) ||
                        (tmpModel.IsTicketOutPrint && tmpModel.TicketOutId > 0)
                        )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region 底部按钮
        /// <summary>
        /// 提交按钮
        /// </summary>
        /// <returns></returns>

        public override async Task Submit()
        {
            // CheckSave both validates and writes the final values into tmpModel, so it must run
            // before Close receives the model.
            if (!CheckSave())
            {
                return;
            }

            await Close(tmpModel);
        }
        /// <summary>
        /// 提交并保存到电脑默认
        /// </summary>
        /// <returns></returns>
        async Task SubmitAndSave()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                if (!CheckSave())
                {
                    // A failed check returns without closing, so the dialog stays open with its
                    // edits.
                    return;
                }
                //添加临时做法到Posgolable里并且保存
                var tmpConfig = DataCache.Instance.OfflineConfigClone;
                tmpConfig.TempCookingList ??= new List<TempCookingVModel>();
                // The new entry goes first, then the list is trimmed to its first ten items. With
                // ten saved entries, the new one becomes index 0 and the previous tenth is
                // dropped. Entries are not checked for duplicate names.
                tmpConfig.TempCookingList.Insert(0, tmpModel);
                tmpConfig.TempCookingList = tmpConfig.TempCookingList.Take(10).ToList();
                // Only the TempCookingList property name is passed as the field to save.
                await new PosConfigService().SavePosConfigAsync(tmpConfig, [nameof(PosGlobalConfigVModel.TempCookingList)]);
                await Close(tmpModel);

            }, "保存中...");
        }

        bool CheckSave()
        {
            if (!IsEditOk())
            {
                return false;
            }
            // The printer switch can be turned off after a printer was picked, so the hidden
            // selection is cleared here to keep it out of the returned model.
            if (!tmpModel.IsTicketOutPrint)
            {
                //没有打印出品打印出口
                tmpModel.TicketOutId = 0;
            }

            // When markup is off, Price and PriceType are reset whatever the hidden inputs still
            // hold. When it is on, the parsed text and the radio value are copied in.
            if (!tmpModel.IsAddPrice)
            {
                tmpModel.Price = 0;
                tmpModel.PriceType = default;
            }
            else
            {
                tmpModel.Price = price.ToDecimal();
                tmpModel.PriceType = (RomRequestPriceType)priceType;
            }
            // A new id is generated on every successful check, so each submitted entry gets its
            // own Id.
            tmpModel.Id = CommonUtil.GuidToLongID();
            return true;
        }
        #endregion

        #region 界面
        /// <summary>
        /// Builds the dialog markup by hand with fixed sequence numbers. Each form row goes through
        /// AddFormItem, whose region gives its control a separate sequence space.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal temp-cooking-modal");
            builder.AddAttribute(2, "data-flag", "AddTempCookingDialog");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-modal__header");
            builder.AddMarkupContent(5, "<div class=\"m-modal__title\">添加临时做法</div>");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-modal__close-btn");
            // Closes with no value, which is the cancel path, like the 取消 button.
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddMarkupContent(9, "<i class=\"iconfont icon-modal-close\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-modal__body temp-cooking-modal__body");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "m-modal-form temp-cooking-modal-form");

            AddFormItem(builder, 14, "做法名称：", control =>
            {
                control.OpenComponent<DallalinInput>(0);
                control.AddComponentParameter(1, "Class", "m-modal-form__dallalin-input m-modal-form__dallalin-input--text-right");
                control.AddComponentParameter(2, "PlaceHolder", "请输入");
                control.AddComponentParameter(3, "ShowKeyBoard", true);
                control.AddComponentParameter(4, "IsAutoFocus", true);
                control.AddComponentParameter(5, "MaxLength", 50);
                control.AddComponentParameter(6, "KeyBoardType", KeyBoardType.手写);
                control.AddComponentParameter(7, "UseInputEvent", true);
                control.AddComponentParameter(8, "ShowClear", true);
                control.AddComponentParameter(9, "Value", tmpModel.Name);
                control.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => tmpModel.Name = value));
                control.CloseComponent();
            });

            AddFormItem(builder, 15, "是否加价：", control =>
            {
                control.OpenComponent<Switch>(0);
                control.AddComponentParameter(1, "Value", tmpModel.IsAddPrice);
                control.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => tmpModel.IsAddPrice = value));
                control.AddComponentParameter(3, "ValueExpression", (Expression<Func<bool>>)(() => tmpModel.IsAddPrice));
                control.CloseComponent();
            });

            // The amount and rule rows exist only while the markup switch is on. Toggling the
            // switch changes tmpModel.IsAddPrice, and the next render adds or removes these rows.
            if (tmpModel.IsAddPrice)
            {
                AddFormItem(builder, 16, "加价金额：", control =>
                {
                    control.OpenComponent<DallalinInput>(0);
                    control.AddComponentParameter(1, "Class", "m-modal-form__dallalin-input m-modal-form__dallalin-input--text-right");
                    control.AddComponentParameter(2, "PlaceHolder", "请输入加价金额");
                    control.AddComponentParameter(3, "KeyBoardType", KeyBoardType.数字);
                    control.AddComponentParameter(4, "ShowClear", true);
                    control.AddComponentParameter(5, "Min", "0");
                    control.AddComponentParameter(6, "Max", "999999.99");
                    control.AddComponentParameter(7, "UseInputEvent", true);
                    control.AddComponentParameter(8, "Value", price);
                    control.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => price = value));
                    control.CloseComponent();
                });

                AddFormItem(builder, 17, "计价规则：", control =>
                {
                    control.OpenComponent<RadioList<int>>(0);
                    control.AddAttribute(1, "class", "m-modal-form__bs-radio-list");
                    control.AddComponentParameter(2, "IsButton", true);
                    control.AddComponentParameter(3, "Items", new List<SelectedItem>
                    {
                        new SelectedItem { Text = "固定加价", Value = "1" },
                        new SelectedItem { Text = "按数量加价", Value = "2" }
                    });
                    control.AddComponentParameter(4, "Value", priceType);
                    control.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<int>(this, value => priceType = value));
                    control.AddComponentParameter(6, "ValueExpression", (Expression<Func<int>>)(() => priceType));
                    control.CloseComponent();
                });
            }

            AddFormItem(builder, 18, "启用后厨打印方案：", control =>
            {
                control.OpenComponent<Switch>(0);
                control.AddComponentParameter(1, "Value", tmpModel.IsTicketOutPrint);
                control.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => tmpModel.IsTicketOutPrint = value));
                control.AddComponentParameter(3, "ValueExpression", (Expression<Func<bool>>)(() => tmpModel.IsTicketOutPrint));
                control.CloseComponent();
            });

            if (tmpModel.IsTicketOutPrint)
            {
                // With printing on but no matching ticket-outs, a message replaces the grid. No
                // tile can then be clicked to set TicketOutId.
                if (biTicketOutInfos.IsNullOrEmpty())
                {
                    builder.AddMarkupContent(19, "<div class=\"temp-cooking-modal-form__empty\">没有可用的后厨打印方案</div>");
                }
                else
                {
                    builder.OpenElement(20, "div");
                    builder.AddAttribute(21, "class", "temp-cooking-modal-form__grid");
                    foreach (var ticketOut in biTicketOutInfos)
                    {
                        // Each tile reuses sequence numbers 22 to 25 across iterations. The tile
                        // matching tmpModel.TicketOutId gets the selected class.
                        var isSelected = ticketOut.TicketOutId == tmpModel.TicketOutId;
                        builder.OpenElement(22, "div");
                        builder.AddAttribute(23, "class", "temp-cooking-modal-form__item " + (isSelected ? "selected" : ""));
                        // Clicking a tile stores its id in the model. The foreach variable is
                        // captured per iteration, so each handler keeps its own ticket-out.
                        builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => tmpModel.TicketOutId = ticketOut.TicketOutId));
                        builder.AddContent(25, ticketOut.TicketOutName);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "m-modal__footer");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "m-modal__btns m-modal__btns--avg");

            builder.OpenElement(30, "button");
            builder.AddAttribute(31, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddContent(33, "取消");
            builder.CloseElement();

            builder.OpenElement(34, "button");
            builder.AddAttribute(35, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit()));
            // This is re-evaluated on every render, so the button becomes enabled as soon as the
            // inputs satisfy IsEditOk.
            builder.AddAttribute(37, "disabled", !IsEditOk());
            builder.AddContent(38, "保存");
            builder.CloseElement();

            builder.OpenElement(39, "button");
            builder.AddAttribute(40, "class", "m-modal__btn m-modal__btn--primary");
            // Runs the config save before closing, unlike the plain save button.
            builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SubmitAndSave()));
            builder.AddAttribute(42, "disabled", !IsEditOk());
            builder.AddContent(43, "保存为常用");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// 表单行:标签加控件
        /// </summary>
        private static void AddFormItem(RenderTreeBuilder builder, int sequence, string label, RenderFragment control)
        {
            // OpenRegion gives the row its own sequence numbering, so the numbers 0 to 7 here and
            // those inside the control fragments don't clash with the caller's numbers.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal-form__item");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "m-modal-form__label");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-modal-form__control");
            builder.AddContent(7, control);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
        #endregion

    }
}
