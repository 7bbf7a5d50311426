/*
 * Lets the user reject a takeout order by choosing a reason from the Meituan cancel-reason enum or
 * by typing their own, then closes the dialog with the chosen code and text. OnInitializedAsync
 * fills reasonList once. Clicks on a list item or on the text input go through SetReason, which
 * records the selection and recomputes whether typed text is required. Each render reads
 * selectedReason and customReason to highlight the chosen item and show the input value. Submit
 * validates that state and hands a DialogResult to Close, while the cancel button and the close
 * icon call Close with no result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.BusinessLogicCommon.Enums.ThirdPlatform;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.Order
{
    public class ThirdTakeoutRejectDialog : BaseDialog<ThirdTakeoutRejectDialog.DialogResult>
    {

        /// <summary>
        /// 平台
        /// </summary>
        [Parameter] public int ThirdPlatformType { get; set; }

        /// <summary>
        /// Built once per dialog instance; later clicks only change the selection, never the list.
        /// </summary>
        private List<Reason> reasonList = new List<Reason>();

        /// <summary>
        /// Null both at start and after the custom input is clicked; GetIsCustomReason treats null
        /// as custom mode.
        /// </summary>
        private Reason? selectedReason;

        private string customReason = "";

        /// <summary>
        /// Starts false so that submitting before any click fails the first check in Submit rather
        /// than the custom-text check.
        /// </summary>
        private bool isCustomReason = false;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            reasonList = GetMeituanRejectReasonList();

        }


        private async Task SetReason(Reason? reason)
        {
            // Recomputed on every selection so the flag cannot go stale; picking the "2007" entry
            // sets it true, and picking any other listed entry sets it false.
            selectedReason = reason;
            isCustomReason = GetIsCustomReason();
            await Task.CompletedTask;
        }

        public override Task Submit()
        {
            return Invoke(async () =>
            {
                // Reachable only before the first click, because SetReason(null) from the input
                // always turns custom mode on.
                if (selectedReason == null && !isCustomReason)
                {
                    await AlertDialog.ShowErrorMessage("请选择拒单原因");
                    return;
                }

                // In custom mode the typed text becomes the reason text, so it must be non-empty.
                if (isCustomReason && customReason.IsNullOrEmpty())
                {
                    await AlertDialog.ShowErrorMessage("请填写其他拒单原因");
                    return;
                }

                // Code and text fall back to empty strings when no list item is selected, which
                // happens after the input was clicked.
                var result = new DialogResult
                {
                    ReasonCode = selectedReason?.ReasonCode ?? "",
                    ReasonText = selectedReason?.ReasonText ?? ""
                };

                // Typed text replaces the list text but keeps the code. With "2007" selected the
                // result is ("2007", typed text); after clicking the input it is ("", typed text).
                if (isCustomReason)
                {
                    result.ReasonText = customReason;
                }

                await Close(result);
            });
        }

        private List<Reason> GetMeituanRejectReasonList()
        {
            // Offers only enum members whose numeric value is 2000 or more; each becomes a Reason
            // whose code is that number as a string and whose text is the member's description.
            return EnumUtil.GetEnumList<MeituanCancelReasonCode>().Where(m => (int)m >= 2000).Select(m => new Reason
            {
                ReasonCode = ((int)m).ToStr(),
                ReasonText = m.GetDescription(),
            }).ToList();
        }



        /// <summary>
        /// True when no list item is selected or the selected code is "2007"; in both cases Submit
        /// demands typed text and uses it as the reason text.
        /// </summary>
        bool GetIsCustomReason()
        {
            if (selectedReason == null)
                return true;

            if (selectedReason.ReasonCode == 2007.ToStr())
            {
                return true;
            }

            return false;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal item-notice-modal");
            builder.AddAttribute(2, "data-flag", "ThirdTakeoutRejectDialog");

            // header
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-modal__header");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-modal__title");
            builder.AddContent(7, "确认拒单");
            builder.CloseElement();
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.OpenElement(11, "i");
            builder.AddAttribute(12, "class", "iconfont icon-modal-close");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // body
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "m-modal__body item-notice-modal__body");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "item-notice-modal__list");
            foreach (var reason in reasonList)
            {
                // Matches by code string, so after SetReason(null) no item is highlighted.
                var isSelected = selectedReason?.ReasonCode == reason.ReasonCode;
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "item-notice-modal__item " + (isSelected ? "selected" : ""));
                // The lambda captures this iteration's reason, so each item selects itself.
                builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetReason(reason)));
                builder.OpenElement(20, "span");
                builder.AddContent(21, reason.ReasonText);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "custom-reason");
            builder.OpenElement(24, "div");
            builder.AddAttribute(25, "class", "custom-reason__label");
            builder.AddContent(26, "自定义原因");
            builder.CloseElement();
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "custom-reason__content");
            builder.OpenComponent<DallalinInput>(29);
            builder.AddComponentParameter(30, "Class", "dallalin-input");
            builder.AddComponentParameter(31, "KeyBoardType", KeyBoardType.拼音);
            // Clicking the input clears any list selection and enters custom mode.
            builder.AddComponentParameter(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetReason(null)));
            builder.AddComponentParameter(33, "PlaceHolder", "请输入");
            builder.AddComponentParameter(34, "Value", customReason);
            // Stores the text only and leaves the mode alone, so text typed while a non-custom
            // reason is selected is not used by Submit.
            builder.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { customReason = value; }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // footer
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "m-modal__footer item-notice-modal__footer");
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "m-modal__btns m-modal__btns--avg");
            builder.OpenElement(40, "button");
            builder.AddAttribute(41, "class", "m-modal__btn m-modal__btn--default");
            // Dismisses without a DialogResult, the same as the header close icon.
            builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close()));
            builder.AddContent(43, "取消");
            builder.CloseElement();
            builder.OpenElement(44, "button");
            builder.AddAttribute(45, "class", "m-modal__btn m-modal__btn--primary");
            // Goes through the validation in Submit; an invalid state shows an error and leaves
            // the dialog open.
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Submit()));
            builder.AddContent(47, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// One selectable list entry; ReasonCode alone decides which entry is highlighted.
        /// </summary>
        public class Reason
        {
            public string ReasonCode { get; set; }

            public string ReasonText { get; set; }
        }


        /// <summary>
        /// Passed to Close on submit; ReasonCode is empty when the user typed a reason without
        /// selecting an entry.
        /// </summary>
        public class DialogResult
        {
            public string ReasonCode { get; set; }

            public string ReasonText { get; set; }
        }

    }

}
