/*
 * Shows a modal that lists materials with a whole-number stepper per row, so the user can choose
 * how many portions of each to use. The list comes in through the ViewModels parameter and is
 * rendered by hand in BuildRenderTree. Each stepper writes its value straight back into its own
 * item, so the items passed in hold the edited counts. Confirm closes the dialog with that same
 * list instance. The header close button closes it with a null list, and the cancel button calls
 * the parameterless Close.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Pages.Expiry.ExpiryBoard
{
    /// <summary>
    /// 选择物料份数Dialog
    /// </summary>
    public class SetMaterialNumDialog : BaseDialog<List<MaterialNumViewModel>>
    {
        /// <summary>
        /// Starts as an empty list so the first render has something to loop over before the parent
        /// sets the parameter. A null assigned through ViewModels would make the foreach in
        /// BuildRenderTree throw.
        /// </summary>
        private List<MaterialNumViewModel> viewModels = new List<MaterialNumViewModel>();

        [Parameter]
        public List<MaterialNumViewModel> ViewModels
        {
            get { return viewModels; }
            set
            {
                viewModels = value;
            }
        }

        /// <summary>
        /// Adds nothing beyond the base class initialization.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Hands back the caller's own list rather than a copy, and its items already carry the
        /// stepper edits.
        /// </summary>
        private async void SaveClick()
        {
            await Close(viewModels);
        }

        private async void CancalClick()
        {
            await Close();
        }

        /// <summary>
        /// Sequence numbers are fixed literals, and the loop body reuses 20 through 48 for every
        /// item. The renderer therefore matches rows by position from one render to the next.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal set-material-num-modal");
            builder.AddAttribute(2, "data-flag", "SetMaterialNumDialog");

            // 标题栏
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "m-modal__header");
            builder.AddMarkupContent(7, "<div class=\"m-modal__title\">选择物料份数</div>");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "m-modal__close-btn");
            // Passes a null list explicitly, so the caller receives null here instead of the
            // edited items.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Close(default(List<MaterialNumViewModel>))));
            builder.AddMarkupContent(12, "<i class=\"iconfont icon-modal-close\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            // 物料列表
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal__body set-material-num-modal__body");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "list");
            // Renders one row per item, in list order.
            foreach (var item in viewModels)
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "list-item");

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "list-item__left");
                builder.OpenElement(26, "div");
                builder.AddAttribute(27, "class", "list-item__name");
                builder.AddContent(29, item.Name);
                builder.CloseElement();
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "list-item__desc");
                builder.AddContent(34, item.Description);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "list-item__control");
                builder.OpenComponent<DallalinInput>(39);
                builder.AddComponentParameter(40, "Class", "list-item__dallalin-stepper");
                builder.AddComponentParameter(41, "ShowButton", true);
                builder.AddComponentParameter(42, "InputType", DallalinInput.DallalinInputType.Int);
                // Bounds come from each item and are passed as text, so MinNum 0 and MaxNum 5
                // become "0" and "5". The stepper moves in steps of 1 and takes integers only.
                builder.AddComponentParameter(43, "Max", item.MaxNum.ToString());
                builder.AddComponentParameter(44, "Min", item.MinNum.ToString());
                builder.AddComponentParameter(45, "Step", "1");
                builder.AddComponentParameter(46, "UseInputEvent", true);
                builder.AddComponentParameter(47, "Value", item.NumStr);
                // Each iteration's lambda captures its own item, so a change in row two updates
                // only row two's Num, through the NumStr setter.
                builder.AddComponentParameter(48, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { item.NumStr = value; }));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            // 底部按钮
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "m-modal__footer");
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "m-modal__btns m-modal__btns--avg");
            builder.OpenElement(56, "button");
            builder.AddAttribute(57, "class", "m-modal__btn m-modal__btn--default");
            // Wraps the async void handler in a lambda, so the click callback starts it without
            // awaiting it.
            builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { CancalClick(); }));
            builder.AddMarkupContent(60, "取消");
            builder.CloseElement();
            builder.OpenElement(62, "button");
            builder.AddAttribute(63, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { SaveClick(); }));
            builder.AddMarkupContent(66, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }

    /// <summary>
    /// 选择物料份数列表物料ViewModel
    /// </summary>
    public class MaterialNumViewModel
    {
        /// <summary>
        /// 物料Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 物料描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 份数最小值
        /// </summary>
        public int MinNum { get; set; }

        /// <summary>
        /// 份数最大值
        /// </summary>
        public int MaxNum { get; set; }

        /// <summary>
        /// 份数值
        /// </summary>
        public int Num { get; set; }

        /// <summary>
        /// 份数Str
        /// </summary>
        public string NumStr
        {
            // Num is the only stored value, and NumStr is a string view of it for the text-based
            // input. Reads format Num through ToStr, and writes parse with ToInt, using the
            // argument 0.
            get { return Num.ToStr(); }
            set { Num = value.ToInt(0); }
        }
    }
}
