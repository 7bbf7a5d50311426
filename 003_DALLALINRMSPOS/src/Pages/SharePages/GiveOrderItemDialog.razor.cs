/*
 * Lets staff gift (赠送) part or all of an ordered dish. It lists the dish's order items with a
 * quantity stepper for each, takes a gift reason, and closes with a ManualPresentParamVModel.
 * OnInitializedAsync builds the item list and seeds two maps keyed by item Id: one holds the
 * ordered quantity as an upper bound, the other the editable quantity as text, which the steppers
 * read and write. Submit runs the permission check for the 赠送 operation, then the reason check,
 * then a positive-quantity check, and only then closes with the quantities above 0. The 关闭 button
 * and the header icon close without a result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.BusinessParams;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic.ExtraVModels;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.WinForms;
using static DALLALIN.RMS.POS.Components.DallalinInput;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Pages.Components;

namespace DALLALIN.RMS.POS.Pages.SharePages;

public class GiveOrderItemDialog : BaseDialog<ManualPresentParamVModel>
{
    /// <summary>
    /// Upper bound per item Id, taken from ItemNum. Render truncates it to int for the stepper's
    /// Max, so 2.5 becomes Max "2".
    /// </summary>
    Dictionary<long, decimal> itemMaxNumMaps = new Dictionary<long, decimal>();
    /// <summary>
    /// Editable quantity per item Id, held as the stepper's text. It starts as ItemNum formatted
    /// with "g0", so 3 gives "3" and 2.5 gives "2.5". Submit keeps only entries that ToDecimal(0)
    /// turns into a value above 0.
    /// </summary>
    Dictionary<long, string> itemNumMaps = new Dictionary<long, string>();
    private long reasonId;
    private string reasonText;
    /// <summary>
    /// Rows shown in the quantity section, set in OnInitializedAsync.
    /// </summary>
    private List<OrderItemData> items;
    [Parameter]
    public ShowOrderItemVModel Dish { get; set; }
    [Parameter]
    public ConsumptionLogic OrderLogic { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await Invoke(() =>
        {
            // A merged dish stands for several order items (OriginItems); otherwise the single
            // Item is wrapped in a list so both cases share one loop. For example, a dish merged
            // from two tables gives two rows.
            this.items = this.Dish.IsMerge ? Dish.OriginItems : new List<OrderItemData>() { Dish.Item };
            this.items = ObjectCopyUtil.DeepCloneByEmit(this.items);
            // ToDictionary throws on a repeated key, so every item in the list needs a distinct
            // Id.
            this.itemMaxNumMaps = this.items.ToDictionary(k => k.Id, v => v.ItemNum);
            this.itemNumMaps = this.items.ToDictionary(k => k.Id, v => v.ItemNum.ToString("g0"));
            return Task.CompletedTask;
        });
    }

    public override async Task Submit()
    {
        await Invoke(async () =>
        {
            // The first check callback uses LocalData.CurrentUser and the second the authStaff it
            // is handed. Both get DeepCloneByEmit of OrderLogic.OrderItems and only the quantities
            // above 0, so they judge exactly what would be gifted.
            bool isValid = await this.RightVerifyPower(PosOperateType.赠送, 0, "", async () =>
            {
                return await UIHelper.CheckPresentItemsSpecialPermission(AlertDialog, OrderLogic.Consumption, OrderLogic.ConsumptionPromos, ObjectCopyUtil.DeepCloneByEmit(OrderLogic.OrderItems), this.itemNumMaps.Where(t => t.Value.ToDecimal(0) > 0).ToDictionary(k => k.Key, v => v.Value.ToDecimal(0)), LocalData.CurrentUser);
            }, async (authStaff) =>
            {
                return await UIHelper.CheckPresentItemsSpecialPermission(AlertDialog, OrderLogic.Consumption, OrderLogic.ConsumptionPromos, ObjectCopyUtil.DeepCloneByEmit(OrderLogic.OrderItems), this.itemNumMaps.Where(t => t.Value.ToDecimal(0) > 0).ToDictionary(k => k.Key, v => v.Value.ToDecimal(0)), authStaff);
            });
            // On false the method returns without closing, so the user can change quantities and
            // try again.
            if (!isValid)
                return;


            // The reason is checked only after permission passes. Quantities come next: if no
            // entry is above 0, for example every stepper is at "0", an error is shown and the
            // dialog stays open.
            LocalBusiness.CheckIsEmptyReason(reasonText, ReasonTypeEnum.赠送菜品原因);
            if (!this.itemNumMaps.Any(t => t.Value.ToDecimal(0) > 0))
            {
                await this.AlertDialog.ShowErrorMessage("赠送数量必需大于0");
                return;
            }
            // UniFlag is the shown dish's Id. ItemIdNumMaps drops zero entries, so {A:"2", B:"0"}
            // becomes {A:2}.
            await this.Close(new ManualPresentParamVModel()
            {
                ReasonId = this.reasonId,
                ReasonName = this.reasonText,
                UniFlag = this.Dish.Id,
                ItemIdNumMaps = this.itemNumMaps.Where(v => v.Value.ToDecimal(0) > 0).ToDictionary(k => k.Key, v => v.Value.ToDecimal(0)),
            });

        });
    }

    /// <summary>
    /// Inside the foreach, every row reuses the same sequence numbers. Rows are therefore matched
    /// between renders only by their position in items.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal b-order-dish-modal");
        builder.AddAttribute(2, "data-flag", "GiveOrderItemDialog");
        builder.AddAttribute(3, "b-8icsdwdhrs");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__header");
        builder.AddAttribute(6, "b-8icsdwdhrs");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "m-modal__title");
        builder.AddAttribute(9, "b-8icsdwdhrs");
        builder.AddMarkupContent(10, "\r\n            赠送-");
        builder.OpenElement(11, "span");
        builder.AddAttribute(12, "b-8icsdwdhrs");
        // Null-conditional access lets the title render even when Dish or its Item is null.
        builder.AddContent(13, Dish?.Item?.ItemName);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n        ");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "m-modal__close-btn");
        builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(18, "b-8icsdwdhrs");
        builder.AddMarkupContent(19, "<i class=\"iconfont icon-modal-close\" b-8icsdwdhrs></i>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(20, "\r\n    ");

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "m-modal__body");
        builder.AddAttribute(23, "b-8icsdwdhrs");
        // The quantity section renders only when Dish is set; the reason section and buttons below
        // render either way.
        if (Dish != null)
        {
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "b-order-dish-modal-category");
            builder.AddAttribute(26, "b-8icsdwdhrs");
            builder.AddMarkupContent(27, "<div class=\"b-order-dish-modal-category__title\" b-8icsdwdhrs>赠送数量</div>\r\n                ");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "b-order-dish-modal-category__content");
            builder.AddAttribute(30, "b-8icsdwdhrs");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "m-modal-form cus-form");
            builder.AddAttribute(33, "b-8icsdwdhrs");
            foreach (var item in items)
            {
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "m-modal-form__item");
                builder.AddAttribute(36, "b-8icsdwdhrs");
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "m-modal-form__label  m-modal-form__label--height-auto");
                builder.AddAttribute(39, "b-8icsdwdhrs");
                // The table-name prefix appears only with several rows, as with a merged dish from
                // different tables, so each row stays distinguishable.
                if (items.Count > 1)
                {
                    builder.AddContent(40, item.TableName + "-" + item.ItemName);
                }
                else
                {
                    builder.AddContent(41, item.ItemName);
                }
                builder.CloseElement();
                builder.AddMarkupContent(42, "\r\n                                ");
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "m-modal-form__control");
                builder.AddAttribute(45, "b-8icsdwdhrs");
                builder.OpenComponent<DallalinInput>(46);
                builder.AddComponentParameter(47, "Class", "m-modal-form__dallalin-stepper");
                builder.AddComponentParameter(48, "InputType", DallalinInputType.Int);
                builder.AddComponentParameter(49, "ShowButton", true);
                // Max caps the stepper at the truncated ordered quantity, and Min "0" lets a row
                // be left out of the gift.
                builder.AddComponentParameter(50, "Max", ((int)itemMaxNumMaps[item.Id]).ToString());
                builder.AddComponentParameter(51, "Min", "0");
                builder.AddComponentParameter(52, "Step", "1");
                builder.AddComponentParameter(53, "KeyBoardType", KeyBoardType.数字);
                builder.AddComponentParameter(54, "UseInputEvent", true);
                // The stepper is disabled when ConfirmWeightStatus as int is above 1 or the item
                // is a Multi or Cohere line. Such rows keep their initial full ItemNum text, which
                // Submit still sends.
                builder.AddComponentParameter(55, "IsDisabled", (int)item.ConfirmWeightStatus > 1 || item.MultiFlag == OrderDishMultiFlag.Multi || item.CohereFlag == OrderDishCohereFlag.Cohere);
                builder.AddComponentParameter(56, "Value", itemNumMaps[item.Id]);
                // Each foreach iteration has its own item variable, so every stepper writes only
                // to its own map entry.
                builder.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { itemNumMaps[item.Id] = value; }));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.OpenElement(58, "div");
        builder.AddAttribute(59, "class", "b-order-dish-modal-category");
        builder.AddAttribute(60, "b-8icsdwdhrs");
        builder.AddMarkupContent(61, "<div class=\"b-order-dish-modal-category__title\" b-8icsdwdhrs>赠送原因</div>\r\n            ");
        builder.OpenElement(62, "div");
        builder.AddAttribute(63, "class", "b-order-dish-modal-category__content");
        builder.AddAttribute(64, "b-8icsdwdhrs");
        builder.OpenComponent<ReasonSelectComp>(65);
        // Same two-way binding as the quantities. The text written back here is what
        // LocalBusiness.CheckIsEmptyReason validates in Submit.
        builder.AddComponentParameter(66, "RType", ReasonTypeEnum.赠送菜品原因);
        builder.AddComponentParameter(67, "SelectedReasonText", reasonText);
        builder.AddComponentParameter(68, "SelectedReasonTextChanged", EventCallback.Factory.Create<string>(this, value => { reasonText = value; }));
        builder.AddComponentParameter(69, "SelectedReasonId", reasonId);
        builder.AddComponentParameter(70, "SelectedReasonIdChanged", EventCallback.Factory.Create<long>(this, value => { reasonId = value; }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(71, "\r\n    ");

        builder.OpenElement(72, "div");
        builder.AddAttribute(73, "class", "m-modal__footer");
        builder.AddAttribute(74, "b-8icsdwdhrs");
        builder.OpenElement(75, "div");
        builder.AddAttribute(76, "class", "m-modal__btns m-modal__btns--avg");
        builder.AddAttribute(77, "b-8icsdwdhrs");
        builder.OpenElement(78, "button");
        builder.AddAttribute(79, "class", "m-modal__btn m-modal__btn--default");
        builder.AddAttribute(80, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
        builder.AddAttribute(81, "b-8icsdwdhrs");
        builder.AddMarkupContent(82, "关闭");
        builder.CloseElement();
        builder.AddMarkupContent(83, "\r\n            ");
        builder.OpenElement(84, "button");
        builder.AddAttribute(85, "class", "m-modal__btn m-modal__btn--primary");
        // Only this button runs Submit; 关闭 and the header icon call Close with no
        // ManualPresentParamVModel.
        builder.AddAttribute(86, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Submit)));
        builder.AddAttribute(87, "b-8icsdwdhrs");
        builder.AddMarkupContent(88, "确定");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }
}
