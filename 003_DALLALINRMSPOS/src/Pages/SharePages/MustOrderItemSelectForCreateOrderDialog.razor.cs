/*
 * Lets the cashier set quantities for the required dishes of one or more plans and returns the
 * chosen dishes with their counts. OnInitializedAsync flattens the plans into one list, sets every
 * quantity to zero, and stores each quantity as text in a map keyed by dish id. The render tree
 * draws each plan's dishes as steppers bound to that map. Submit parses the map back into ItemNum
 * and closes with the dishes whose count is above zero. The flattened list and the id-to-text map
 * are the state that rendering and Submit share.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    /// <summary>
    /// 必点菜选择弹窗
    /// </summary>
    [SuppressMessage("Usage", "BL0007:Component parameters should be auto properties")]
    public class MustOrderItemSelectForCreateOrderDialog : BaseDialog<MustOrderItemSelectDialogResult>
    {
        #region Component Content

        /// <summary>
        /// Keys are plans and values are the dishes each plan requires. When this is null or empty
        /// the body renders nothing and the list stays empty, so Submit always shows the error.
        /// </summary>
        [Parameter] public Dictionary<MustOrderPlanVModel, List<OrderItemData>>? MustOrderPlans { get; set; }

        /// <summary>
        /// Deduplicated dishes whose ItemNum Submit overwrites and whose positive entries it
        /// returns.
        /// </summary>
        private List<OrderItemData> orderItems = new();
        private string planName = string.Empty;


        #region Dom Options

        /// <summary>
        /// Holds each dish's quantity as the stepper's raw text, so entered values survive
        /// rerenders until Submit converts them.
        /// </summary>
        private Dictionary<long, string> idNumMaps = new Dictionary<long, string>();

        #endregion

        #endregion

        #region Component Method

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Flattens every plan's dishes into one list, keeping one entry per dish id, so a dish
            // required by several plans has one map entry and is selected once on Submit.
            orderItems = MustOrderPlans?.Values.SelectMany(t => t).DistinctBy(t => t.Id).ToList() ?? new List<OrderItemData>();
            foreach (var orderItemData in orderItems)
            {
                // Resets the incoming count so every stepper starts at 0; with "g0" the map entry
                // is the plain digit text "0".
                orderItemData.ItemNum = 0;
                idNumMaps[orderItemData.Id] = orderItemData.ItemNum.ToString("g0");
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal must-order-modal");
            builder.AddAttribute(2, "data-flag", "MustOrderItemSelectForCreateOrderDialog");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-modal__header");
            builder.AddMarkupContent(5, "<div class=\"m-modal__title\">请选择必点菜</div>");
            builder.OpenElement(6, "div");
            builder.AddContent(7, planName);
            builder.CloseElement();
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddMarkupContent(11, "<i class=\"iconfont icon-modal-close\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "m-modal__body must-order-modal__body");
            if (!MustOrderPlans.IsNullOrEmpty())
            {
                foreach (var (plan, planItems) in MustOrderPlans!)
                {
                    // Cards are drawn from the deduplicated list rather than from planItems, so a
                    // dish shared by two plans is the same object with the same map key in both.
                    // For example, if dish 5 is in plans A and B, both cards read and write
                    // idNumMaps[5], and changing either one changes both.
                    var ids = planItems.Select(t => t.Id).ToHashSet();
                    var items = orderItems.Where(t => ids.Contains(t.Id));

                    builder.OpenElement(14, "div");
                    builder.AddAttribute(15, "class", "plan");
                    builder.OpenElement(16, "div");
                    builder.AddAttribute(17, "class", "plan__title");
                    builder.AddContent(18, plan.MustOrderPlan.PlanName);
                    builder.CloseElement();
                    builder.OpenElement(19, "div");
                    builder.AddAttribute(20, "class", "plan__list");
                    foreach (var item in items)
                    {
                        builder.OpenElement(21, "div");
                        builder.AddAttribute(22, "class", "dish-card");
                        builder.OpenElement(23, "div");
                        builder.AddAttribute(24, "class", "dish-card__name");
                        builder.AddContent(25, item.ItemName);
                        builder.AddContent(26, "[");
                        builder.AddContent(27, item.SpecName);
                        builder.AddContent(28, "]");
                        builder.CloseElement();
                        builder.OpenElement(29, "div");
                        builder.AddAttribute(30, "class", "dish-card__control");
                        // Bounds and step are passed as strings, matching the string Value that
                        // comes from the map.
                        builder.OpenComponent<DallalinInput>(31);
                        builder.AddComponentParameter(32, "Class", "dish-card__dallalin-stepper");
                        builder.AddComponentParameter(33, "ShowButton", true);
                        builder.AddComponentParameter(34, "InputType", DallalinInput.DallalinInputType.Int);
                        builder.AddComponentParameter(35, "Max", "9999");
                        builder.AddComponentParameter(36, "Min", "0");
                        builder.AddComponentParameter(37, "Step", "1");
                        builder.AddComponentParameter(38, "UseInputEvent", true);
                        builder.AddComponentParameter(39, "Value", idNumMaps[item.Id]);
                        // The lambda captures this iteration's item, so each stepper writes only
                        // its own dish's entry. The map holds text until Submit parses it.
                        builder.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) =>
                        {
                            idNumMaps[item.Id] = value;
                        }));
                        builder.CloseComponent();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "m-modal__footer");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "m-modal__btns m-modal__btns--avg");
            builder.OpenElement(45, "button");
            builder.AddAttribute(46, "class", "m-modal__btn m-modal__btn--default");
            // Cancel closes with Status 0 and no items, while the header close button calls
            // Close() with no result at all.
            builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(new MustOrderItemSelectDialogResult() { Status = 0 })));
            builder.AddContent(48, "取消");
            builder.CloseElement();
            builder.OpenElement(49, "button");
            builder.AddAttribute(50, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit()));
            builder.AddContent(52, "确定加购");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        #endregion

        #region Public Method

        public override async Task Submit()
        {
            await Invoke(async () =>
            {
                foreach (var orderItemData in orderItems)
                {
                    // Every dish gets ItemNum written here, including zero counts, before the
                    // check below runs.
                    orderItemData.ItemNum = TryConvertUtil.ToInt(idNumMaps[orderItemData.Id]);
                }

                // All is also true on an empty list, so a dialog without dishes reports the error
                // instead of closing. For example, counts 0, 0, 3 pass this check, while 0, 0, 0
                // stop here and keep the dialog open.
                if (orderItems.All(t => t.ItemNum <= 0))
                {
                    await AlertDialog.ShowErrorMessage("请选择加购商品");
                    return;
                }

                // Status 1 marks confirmation, and SelectItems keeps only positive counts. With
                // counts 0, 0, 3, only the third dish is returned.
                await Close(new MustOrderItemSelectDialogResult()
                {
                    Status = 1,
                    SelectItems = orderItems.Where(t => t.ItemNum > 0).Select(t => t).ToList()
                });
            });
        }

        #endregion
    }
}
