/*
 * A Blazor dialog that shows a two-pane list: the left pane lists each entry of ViewModels by
 * TypeName, and the right pane shows the DataNameList of the selected entry along with a count.
 * The selection lives in the private viewModel field. OnInitializedAsync seeds it with the first
 * entry, and clicking a left-pane item replaces it, after which the dialog redraws. The header
 * close icon and the footer button both call Close from BaseDialog.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Print.TicketOut
{
    public class TicketOutDetialItemMoreDialog : BaseDialog<DialogResult>
    {
        [Parameter]
        public string Title { get; set; }

        /// <summary>
        /// Starts as an empty instance rather than null, so BuildRenderTree can always read
        /// DataNameList. With no entries, the right pane shows a count of 0 and an empty list.
        /// </summary>
        private TicketOutDetialItemMoreViewModel viewModel = new TicketOutDetialItemMoreViewModel();

        private List<TicketOutDetialItemMoreViewModel> viewModels = new List<TicketOutDetialItemMoreViewModel>();

        /// <summary>
        /// Setting this only swaps the list reference. The selection in viewModel is not reset
        /// here; only OnInitializedAsync picks an initial entry.
        /// </summary>
        [Parameter]
        public List<TicketOutDetialItemMoreViewModel> ViewModels { 

            get { return viewModels; }
            set { 

                viewModels = value;
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // For example, with three entries the first becomes selected and gets the "selected"
            // class. With none, the blank default from the field initializer stays.
            if (viewModels.Count > 0)
                viewModel = viewModels[0];

            await base.OnInitializedAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed literals tied to each call site. Inside the loops the
            // same numbers repeat on every iteration, which is how the render tree diff identifies
            // each position.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal ticketout-detial-item-more-modal");
            builder.AddAttribute(2, "data-flag", "TicketOutDetialItemMoreDialog");

            // header
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-modal__header");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "m-modal__title");
            builder.AddContent(7, Title);
            builder.CloseElement();
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddMarkupContent(11, "<i class=\"iconfont icon-modal-close\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            // body
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "m-modal__body ticketout-detial-item-more-modal__body");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "content-layout");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "content-layout__left");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "category");
            foreach (var item in viewModels)
            {
                // The click lambda captures this per-item local, so each handler selects its own
                // entry.
                var current = item;
                builder.OpenElement(20, "div");
                // The callback is created with this component as receiver, so after the handler
                // sets viewModel the component is re-rendered and the new selection is drawn.
                builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { viewModel = current; }));
                // Matching is by reference: only the object held in viewModel gets "selected". The
                // list itself is never changed here.
                builder.AddAttribute(22, "class", "category__item " + (current == viewModel ? "selected" : ""));
                builder.OpenElement(23, "span");
                builder.AddContent(24, current.TypeName);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "content-layout__right");
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "panel-layout");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "panel-layout__title");
            // The count of names in the selected entry is shown between the two surrounding text
            // pieces, reading as "N items in total".
            builder.AddMarkupContent(31, "共");
            builder.AddContent(32, viewModel.DataNameList.Count);
            builder.AddMarkupContent(33, "项");
            builder.CloseElement();
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "panel-layout__body");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "list");
            foreach (var name in viewModel.DataNameList)
            {
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "list__item");
                builder.AddContent(40, name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // footer
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "m-modal__footer");
            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "m-modal__btns m-modal__btns--avg");
            builder.OpenElement(45, "button");
            builder.AddAttribute(46, "class", "m-modal__btn m-modal__btn--default");
            builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            // The button label reads "Close". It calls the same Close handler as the header icon.
            builder.AddMarkupContent(48, "关 闭");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Holds one category for the left pane. TypeName is its label, and DataNameList holds the
        /// names listed on the right. TypeId is not read anywhere in this dialog.
        /// </summary>
        public class TicketOutDetialItemMoreViewModel
        {
            public long TypeId { get; set; }
            public string TypeName { get; set; }
            public List<string> DataNameList { get; set; } = new List<string>();
        }
    }
}
