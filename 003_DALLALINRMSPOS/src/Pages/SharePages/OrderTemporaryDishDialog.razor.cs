/*
 * A modal dialog component for editing an order line as a temporary dish, with name, spec, unit,
 * price, quantity and a print plan. On initialization it copies CurrentDish into string fields and
 * builds option lists from DataCache. The hand-built render tree binds each input to one of those
 * fields through a ValueChanged callback, so the fields are the state that rendering and Submit
 * share. Submit checks the fields against DataCache, writes them back onto the same CurrentDish
 * instance, flags it as temporary and hands it to Close as the result. Cancel and the header close
 * button call Close with no result.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using KeyBoardType = DALLALIN.RMS.POS.WinForms.Controls.KeyBoardType;
using DallalinInput = DALLALIN.RMS.POS.Components.DallalinInput;
using BootstrapBlazor.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.POS.Pages.SharePages
{
    /// <summary>
    /// 临时菜输入窗口
    /// </summary>
    public partial class OrderTemporaryDishDialog : BaseDialog<OrderItemData>
    {
        #region 参数
        /// <summary>
        /// 当前菜品
        /// </summary>
        [Parameter]
        public OrderItemData CurrentDish { get; set; } = null!;

        /// <summary>
        /// 菜品名称
        /// </summary>
        private string dishName = string.Empty;

        /// <summary>
        /// 菜品价格
        /// </summary>
        private string dishPrice = string.Empty;

        /// <summary>
        /// 菜品数量
        /// </summary>
        private string dishNum = "1";

        /// <summary>
        /// 菜品单位
        /// </summary>
        private string dishUnit = string.Empty;

        /// <summary>
        /// 菜品规格
        /// </summary>
        private string dishSpec = string.Empty;

        /// <summary>
        /// 后厨打印方案列表
        /// </summary>
        private List<BiTicketOutInfo> biTicketOutInfos = [];

        /// <summary>
        /// 所有单位
        /// </summary>
        private List<SelectedItem> allUnits = null!;

        /// <summary>
        /// 所有规格
        /// </summary>
        private List<SelectedItem> allSpecs = null!;

        /// <summary>
        /// 选中的打印方案ID
        /// </summary>
        private long selectedTicketoutId = 0;

        /// <summary>
        /// 样式隔离标识
        /// </summary>
        private const string CssScope = "b-p717hcx2s6";

        #endregion

        #region 初始化
        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            await Invoke(() =>
            {
                // Only ticket-out entries whose type converts to 2 become selectable plans. If
                // none match, RenderTicketOuts shows the empty message instead of the grid.
                biTicketOutInfos = DataCache.Instance.TicketOuts.Where(t => (int)t.TicketOutType == 2).ToList();

                // The form starts from the dish's current values, so reopening an existing
                // temporary dish shows what was saved. Numbers and ids are held as strings because
                // the inputs and selects bind to strings.
                dishName = CurrentDish.ItemName;
                dishPrice = CurrentDish.ItemOriginPrice.ToStr();
                dishNum = CurrentDish.ItemNum.ToStr();
                // The unit id is stringified the same way as each allUnits item's Value, so the
                // Select finds the matching option and shows it as chosen. The spec id on the
                // following lines works the same way against allSpecs.
                dishUnit = CurrentDish.UnitId.ToStr();

                allUnits = DataCache.Instance.Units.Select(t => new SelectedItem { Text = t.UnitName, Value = t.UnitId.ToStr() }).ToList();
                allSpecs = DataCache.Instance.Specs.Select(t => new SelectedItem { Text = t.SpecName, Value = t.SpecId.ToStr() }).ToList();
                dishSpec = CurrentDish.SpecId.ToStr();
                // This is converted to long so it can be compared with the long ids that
                // RenderTicketOutItem passes for each option. A value of 0 matches the default
                // plan option.
                selectedTicketoutId = Convert.ToInt64(CurrentDish.TicketOutId);
                return Task.CompletedTask;
            });

            // The base initialization runs only after the fields are filled, so anything it
            // triggers sees the dish's values.
            await base.OnInitializedAsync();
        }
        #endregion

        #region 界面事件

        /// <summary>
        /// 提交临时菜数据
        /// </summary>
        /// <returns></returns>
        public override Task Submit()
        {
            // The checks run in order, and each passes a condition and its message to
            // ThrowMsgExIF. CurrentDish is only written after every check below, so the dish is
            // changed only once all values have passed.
            return Invoke(() =>
            {
                ThrowMsgExIF(dishUnit.IsNullOrWhiteSpace(), "请选择单位");
                // The quantity text is parsed before the comparison. For example, "0" gives 0 and
                // is rejected, while "2" gives 2 and passes.
                ThrowMsgExIF(dishNum.ToDecimal() <= 0, "商品数量必需大小0");

                ThrowMsgExIF(string.IsNullOrWhiteSpace(dishName), "请输入商品名称");

                // Dishes whose id equals CurrentDish.ItemId are skipped, so keeping the dish's own
                // name is allowed. For example, renaming item 5 to a name used by dish 7 is
                // rejected, but leaving item 5's name unchanged is accepted.
                ThrowMsgExIF(DataCache.Instance.DishViewList.Exists(t => t.Dish.DishId != CurrentDish.ItemId && t.Dish.DishName == dishName), "商品名称已存在");

                // The unit is looked up by id in the cache, so the saved UnitName comes from the
                // cache entry rather than from any text the user typed.
                var dishunit = DataCache.Instance.Units.Find(t => t.UnitId == dishUnit.ToLong());
                ThrowMsgExIF(dishunit is null, "请选择单位");

                // The spec is looked up the same way, so SpecName is taken from the cached spec
                // matching the chosen id.
                var dishSpecItem = DataCache.Instance.Specs.Find(t => t.SpecId == dishSpec.ToLong());
                ThrowMsgExIF(dishSpecItem is null, "请选择规格");


                // Price and quantity text is converted to decimal only here, at the point of
                // saving; while editing, the fields stay as the raw strings from the inputs.
                CurrentDish.ItemName = dishName;
                CurrentDish.ItemOriginPrice = dishPrice.ToDecimal();
                CurrentDish.ItemNum = dishNum.ToDecimal();
                // The null-forgiving operators depend on the null checks above having stopped
                // Submit when a lookup found nothing.
                CurrentDish.UnitId = dishunit!.UnitId;
                CurrentDish.UnitName = dishunit!.UnitName;

                CurrentDish.SpecId = dishSpecItem!.SpecId;
                CurrentDish.SpecName = dishSpecItem!.SpecName;

                // Marks the order line as a temporary dish rather than a regular menu item.
                CurrentDish.IsTemp = 1;

                // 设置打印方案
                CurrentDish.TicketOutId = selectedTicketoutId;
                // When the default plan (id 0) is chosen, TicketOutName is not assigned and keeps
                // whatever value it had. A positive id whose entry is missing from the cache gives
                // an empty name.
                if (CurrentDish.TicketOutId > 0)
                {
                    CurrentDish.TicketOutName = DataCache.Instance.TicketOuts.FirstOrDefault(t => t.TicketOutId == CurrentDish.TicketOutId)?.TicketOutName ?? "";
                }

                // The same CurrentDish object that came in as a parameter is returned, so the
                // caller receives the instance it passed, now edited in place.
                return Close(CurrentDish);
            });
        }
        #endregion

        #region 界面布局

        /// <summary>
        /// 构建界面
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers here are fixed per call site, which lets Blazor match elements
            // between renders. Each section helper opens its own region, so its numbers start
            // again at 0 without clashing with these.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal temporary-dish-modal");
            builder.AddAttribute(2, "data-modal", nameof(OrderTemporaryDishDialog));
            // Adds the scope name as a bare attribute, the marker that the component's scoped CSS
            // selectors match. Every element opened through OpenScopedElement gets it too.
            builder.AddAttribute(3, CssScope);
            RenderHeader(builder, 4);
            RenderBody(builder, 5);
            RenderFooter(builder, 6);
            builder.CloseElement();
        }

        /// <summary>
        /// 打开带样式的元素（占用三个序号）
        /// </summary>
        private static void OpenScopedElement(RenderTreeBuilder builder, int sequence, string elementName, string cssClass)
        {
            // Uses sequence, sequence + 1 and sequence + 2, which is why each caller steps the
            // next number by 3, for example 0, 3, 6.
            builder.OpenElement(sequence, elementName);
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, CssScope);
        }

        /// <summary>
        /// 标题栏
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            OpenScopedElement(builder, 0, "div", "m-modal__header");
            OpenScopedElement(builder, 3, "div", "m-modal__title");
            builder.AddContent(6, "临时菜");
            builder.CloseElement();
            OpenScopedElement(builder, 7, "div", "m-modal__close-btn");
            // The close icon calls Close with no argument, which dismisses the dialog without a
            // dish result and leaves CurrentDish unchanged.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create(this, () => Close()));
            OpenScopedElement(builder, 11, "i", "iconfont icon-modal-close");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 表单内容
        /// </summary>
        private void RenderBody(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            OpenScopedElement(builder, 0, "div", "m-modal__body temporary-dish-modal__body");
            OpenScopedElement(builder, 3, "div", "m-modal-form temporary-dish-modal-form");
            RenderFormItem(builder, 6, "名称:", RenderNameInput);
            // Each lambda captures the field it writes, so a selection changes dishSpec or
            // dishUnit directly. The expression tells the Select which field it is bound to.
            RenderFormItem(builder, 7, "规格:", b => RenderSelect(b, allSpecs, dishSpec, value => dishSpec = value, () => dishSpec));
            RenderFormItem(builder, 8, "单位:", b => RenderSelect(b, allUnits, dishUnit, value => dishUnit = value, () => dishUnit));
            RenderFormItem(builder, 9, "价格:", RenderPriceInput);
            RenderFormItem(builder, 10, "数量:", RenderNumInput);
            RenderTicketOuts(builder, 11);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 表单项
        /// </summary>
        private static void RenderFormItem(RenderTreeBuilder builder, int sequence, string label, RenderFragment control)
        {
            // Every form row is wrapped in its own region, so all rows can reuse the same inner
            // numbers 0 to 10 while the outer sequence tells them apart.
            builder.OpenRegion(sequence);
            OpenScopedElement(builder, 0, "div", "m-modal-form__item");
            OpenScopedElement(builder, 3, "div", "m-modal-form__label");
            builder.AddContent(6, label);
            builder.CloseElement();
            OpenScopedElement(builder, 7, "div", "m-modal-form__control");
            // The control fragment is rendered inside the control cell. Name, price and number
            // inputs are passed as method groups, while the selects are passed as lambdas that
            // bind a list and a field.
            builder.AddContent(10, control);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 名称输入框
        /// </summary>
        private void RenderNameInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DallalinInput>(0);
            builder.AddComponentParameter(1, "Class", "m-modal-form__dallalin-input m-modal-form__dallalin-input--text-right");
            builder.AddComponentParameter(2, "IsAutoFocus", true);
            builder.AddComponentParameter(3, "PlaceHolder", "请输入名称");
            builder.AddComponentParameter(4, "ShowClear", true);
            builder.AddComponentParameter(5, "KeyBoardType", KeyBoardType.手写);
            builder.AddComponentParameter(6, "ShowKeyBoard", true);
            // Value and ValueChanged together form a two-way binding: each edit writes dishName,
            // and the next render passes it back in.
            builder.AddComponentParameter(7, "Value", dishName);
            builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dishName = value));
            builder.CloseComponent();
        }

        /// <summary>
        /// 下拉选择框
        /// </summary>
        private void RenderSelect(RenderTreeBuilder builder, List<SelectedItem> items, string value, Action<string> valueChanged, Expression<Func<string>> valueExpression)
        {
            // Value, ValueChanged and ValueExpression are the three parameters a two-way binding
            // supplies, built by hand here instead of through markup.
            builder.OpenComponent<BootstrapBlazor.Components.Select<string>>(0);
            builder.AddAttribute(1, "class", "m-modal-form__bs-select");
            builder.AddComponentParameter(2, "Items", items);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create(this, valueChanged));
            builder.AddComponentParameter(5, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }

        /// <summary>
        /// 价格输入框
        /// </summary>
        private void RenderPriceInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DallalinInput>(0);
            builder.AddComponentParameter(1, "Class", "m-modal-form__dallalin-stepper m-modal-form__dallalin-stepper--input m-modal-form__dallalin-stepper--text-right");
            builder.AddComponentParameter(2, "InputType", DallalinInput.DallalinInputType.Decimal);
            // Min and Max are passed to the input as strings. Submit does not recheck the price
            // range and only parses the text.
            builder.AddComponentParameter(3, "Max", "99999.99");
            builder.AddComponentParameter(4, "Min", "0");
            builder.AddComponentParameter(5, "ShowKeyBoard", true);
            builder.AddComponentParameter(6, "PlaceHolder", "请输入价格");
            builder.AddComponentParameter(7, "KeyBoardType", KeyBoardType.数字);
            builder.AddComponentParameter(8, "Value", dishPrice);
            builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dishPrice = value));
            builder.CloseComponent();
        }

        /// <summary>
        /// 数量输入框
        /// </summary>
        private void RenderNumInput(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DallalinInput>(0);
            builder.AddComponentParameter(1, "Class", "m-modal-form__dallalin-stepper");
            builder.AddComponentParameter(2, "Step", "1");
            builder.AddComponentParameter(3, "ShowButton", true);
            builder.AddComponentParameter(4, "Max", "99999.999");
            builder.AddComponentParameter(5, "Min", "0");
            builder.AddComponentParameter(6, "PlaceHolder", "请输入数量");
            // Entry is set to the Int input type and changed in steps of 1, while the bound value
            // remains the string dishNum.
            builder.AddComponentParameter(7, "InputType", DallalinInput.DallalinInputType.Int);
            builder.AddComponentParameter(8, "ShowKeyBoard", true);
            builder.AddComponentParameter(9, "KeyBoardType", KeyBoardType.数字);
            builder.AddComponentParameter(10, "Value", dishNum);
            builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => dishNum = value));
            builder.CloseComponent();
        }

        /// <summary>
        /// 后厨打印方案选择
        /// </summary>
        private void RenderTicketOuts(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            OpenScopedElement(builder, 0, "div", "cus-title");
            builder.AddContent(3, "选择后厨打印方案：");
            builder.CloseElement();
            // The empty branch uses sequences 4 to 7 and the grid branch uses 8 to 11, so a switch
            // between the two is seen as different content.
            if (biTicketOutInfos.IsNullOrEmpty())
            {
                OpenScopedElement(builder, 4, "div", "temporary-dish-modal-form__empty");
                builder.AddContent(7, "没有可用的后厨打印方案");
                builder.CloseElement();
            }
            else
            {
                OpenScopedElement(builder, 8, "div", "temporary-dish-modal-form__grid");
                // An option with id 0 is always offered first; choosing it leaves the dish on the
                // default plan.
                RenderTicketOutItem(builder, 11, "默认打印方案", 0);
                foreach (var ticketOut in biTicketOutInfos)
                {
                    // Every plan reuses sequence 12 inside its own region opened by
                    // RenderTicketOutItem, which is how repeated items in a loop keep valid
                    // sequence numbers.
                    RenderTicketOutItem(builder, 12, ticketOut.TicketOutName, ticketOut.TicketOutId);
                }
                builder.CloseElement();
            }
            builder.CloseRegion();
        }

        /// <summary>
        /// 打印方案选项
        /// </summary>
        private void RenderTicketOutItem(RenderTreeBuilder builder, int sequence, string ticketOutName, long ticketOutId)
        {
            builder.OpenRegion(sequence);
            // selectedTicketoutId is read from CurrentDish, so the dish's current plan is the one
            // highlighted when the dialog opens.
            OpenScopedElement(builder, 0, "div", "temporary-dish-modal-form__item " + (ticketOutId == selectedTicketoutId ? "selected" : ""));
            // Clicking only sets selectedTicketoutId. The event callback causes a re-render that
            // moves the "selected" class, and CurrentDish changes only when Submit runs.
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create(this, () => selectedTicketoutId = ticketOutId));
            builder.AddContent(4, ticketOutName);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// 底部按钮
        /// </summary>
        private void RenderFooter(RenderTreeBuilder builder, int sequence)
        {
            // The button label is a fragment because the Button component takes its content
            // through ChildContent.
            RenderFragment confirmContent = content => content.AddContent(0, "确定");

            builder.OpenRegion(sequence);
            OpenScopedElement(builder, 0, "div", "m-modal__footer");
            OpenScopedElement(builder, 3, "div", "m-modal__btns m-modal__btns--avg");
            OpenScopedElement(builder, 6, "button", "m-modal__btn m-modal__btn--default");
            // Cancel calls Close with no result, just like the header close button.
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create(this, () => Close()));
            builder.AddContent(10, "取消");
            builder.CloseElement();
            builder.OpenComponent<BootstrapBlazor.Components.Button>(11);
            builder.AddComponentParameter(12, "class", "m-modal__btn m-modal__btn--primary");
            builder.AddComponentParameter(13, "Size", BootstrapBlazor.Components.Size.Large);
            // Submit is passed as the click handler that does not re-render the button afterwards.
            // Validation and closing both happen inside Submit.
            builder.AddComponentParameter(14, "OnClickWithoutRender", new Func<Task>(Submit));
            builder.AddComponentParameter(15, "ChildContent", confirmContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
        #endregion
    }
}
