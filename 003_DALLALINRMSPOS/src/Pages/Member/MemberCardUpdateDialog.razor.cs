/*
 * Shows an edit form for one member card, found by CardId, and saves it. OnInitializedAsync loads
 * the card and copies its fields into the CardInfo view model. It also fills the sex, card level
 * and tag option lists. BuildRenderTree binds each form control to a CardInfo property, so edits
 * change the model in place. The level selector goes through OnMemberLevelChange, which checks
 * permission for any level other than the loaded one, held in oldMemberLevelId. OnSubmit sends the
 * whole model to the update API and closes the dialog with true.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ParamModel.Member;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using System.Collections.Concurrent;
using DALLALIN.RMS.POS.WinForms.Controls;

namespace DALLALIN.RMS.POS.Pages.Member
{
    /// <summary>
    /// 会员卡更新对话框组件
    /// </summary>
    public class MemberCardUpdateDialog : BaseDialog<bool>
    {
        #region Parameter参数
        /// <summary>
        /// 会员卡ID
        /// </summary>
        [Parameter]
        public long CardId { get; set; }
        #endregion

        #region Fields变量
        /// <summary>
        /// Option lists start empty so the first render has something to bind before loading
        /// finishes. OnInitializedAsync replaces each list whole and never appends to it.
        /// </summary>
        private List<SelectedItem> MemberTags { get; set; } = [];
        private List<SelectedItem> MemberSexs { get; set; } = [];

        /// <summary>
        /// The levels depend on the card type of the loaded card, so this list can only be filled
        /// after the card itself is fetched.
        /// </summary>
        private List<SelectedItem> MemberCardLevels { get; set; } = [];

        /// <summary>
        /// The level the card had when loaded. OnMemberLevelChange compares each chosen level with
        /// it and restores it when permission is denied. It is never updated after a permitted
        /// change.
        /// </summary>
        private long oldMemberLevelId;
        #endregion

        #region Properties属性

        /// <summary>
        /// The editable model that every control reads and writes. UpdateMember receives all of it,
        /// including fields the user did not touch.
        /// </summary>
        private PosMemberUpdateViewModel CardInfo { get; set; }

        #endregion

        #region 事件
        /// <summary>
        /// 初始化组件
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Created before the first await so that a render that runs while loading is pending
            // reads an empty model rather than null.
            CardInfo = new PosMemberUpdateViewModel();
            await InvokeInLoading(async () =>
            {
                //会员卡信息
                var model = await new MemberApi().GetMemberCardById(CardId);

                // Fields are copied one by one into the view model. CardId comes from the
                // parameter, not from the loaded card.
                CardInfo.Address = model.Address;
                CardInfo.Birthday = model.Birthday;
                CardInfo.CardId = CardId;
                CardInfo.MemberId = model.MemberId;
                CardInfo.MemberName = model.MemberName;
                CardInfo.Sex = model.Sex;
                CardInfo.TagIds = model.TagIds;
                CardInfo.CardLevelId = model.LevelId;
                // Kept apart from CardInfo.CardLevelId, because that property changes as the user
                // picks levels.
                oldMemberLevelId = model.LevelId;

                CardInfo.Mobile = model.Mobile;
                // The values are strings, and Select<int> matches them against CardInfo.Sex. For
                // example, a Sex of 2 selects the "女" item, and 0 selects "保密".
                MemberSexs = [
                     new SelectedItem() { Text = "保密", Value = "0" },
                     new SelectedItem() { Text = "男", Value = "1" },
                     new SelectedItem() { Text = "女", Value = "2" }
                 ];

                // Needs model.CardTypeId, so it must run after the card load above.
                var memberLevels = await new MemberApi().GetCardLevels(model.CardTypeId);
                // For a null result, ?.Count gives null, and null > 0 is false. So a null or empty
                // result leaves the list empty.
                if (memberLevels?.Count > 0)
                {
                    // SelectedItem values are strings, so each level value is turned to text. For
                    // example, level 3 becomes "3", and Select<long> matches it against
                    // CardLevelId.
                    MemberCardLevels = memberLevels.ConvertAll(m => new SelectedItem { Text = m.Text, Value = m.Value.ToString() });
                }

                // Tags are loaded without any card data. The same null or empty rule as for levels
                // applies.
                var memberTags = await new MemberApi().GetMemberTags();
                if (memberTags?.Count > 0)
                {
                    MemberTags = memberTags.ConvertAll(m => new SelectedItem { Text = m.Text, Value = m.Value.ToString() });
                }
                return true;
            });
            // The base initialization runs only after every load above has finished.
            await base.OnInitializedAsync();
        }


        /// <summary>
        /// 会员等级变化
        /// </summary>
        /// <param name="levelItem"></param>
        private async Task<bool> OnMemberLevelChange(SelectedItem levelItem)
        {
            // Only a level different from the one loaded needs a check. If the card loaded at
            // level 5, picking 7 triggers the check, and picking 5 again later does not.
            if (levelItem.Value.ToLong() != oldMemberLevelId)
            {
                // Permission is tied to the level-change operation type. When it is denied, the
                // model is reset and false is returned to the select.
                if (!await RightVerifyPower(PosOperateType.修改会员卡等级))
                {
                    // Puts the model back on the loaded level, so a denied choice is not saved
                    // even if the select has shown it.
                    CardInfo.CardLevelId = oldMemberLevelId;
                    return false;
                }
            }
            // Returned both for the loaded level and for a permitted change, so the select accepts
            // the new item.
            return true;
        }
        #endregion

        #region 方法
        /// <summary>
        /// 更新确定
        /// </summary>
        public async Task OnSubmit()
        {
            await InvokeInLoading(async () =>
            {
                // Sends the complete model, including the mobile number, which the form shows but
                // does not let the user edit.
                var result = await new MemberApi().UpdateMember(CardInfo);
                // Called once the update call has returned, whatever result it gave. The result is
                // then handed back to InvokeInLoading.
                await Close(true);
                return result;
            });
        }
        #endregion

        #region 布局
        /// <summary>
        /// 渲染对话框
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The sequence numbers are fixed constants that Blazor uses to diff renders. They must
            // stay unique and in source order, so renumber the following ones when inserting a
            // call.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-modal card-modal");
            builder.AddAttribute(2, "data-flag", "MemberCardUpdateDialog");

            //标题
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "m-modal__header");
            builder.AddMarkupContent(5, "<div class=\"m-modal__title\">编辑会员</div>");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "m-modal__close-btn");
            // The header close button uses the parameterless Close, unlike the Close(true) used
            // after a successful submit.
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(Close)));
            builder.AddMarkupContent(9, "<i class=\"iconfont icon-modal-close\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            //内容
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "m-modal__body card-modal__body");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "m-modal-form-2");

            //手机号码
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "m-modal-form-2__item");
            builder.AddMarkupContent(16, "<div class=\"m-modal-form-2__label m-modal-form-2__label--required\">手机号码</div>");
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "m-modal-form-2__control");
            builder.OpenComponent<DallalinInput>(19);
            builder.AddComponentParameter(20, "Class", "m-modal-form2__dallalin-input");
            builder.AddComponentParameter(21, "PlaceHolder", "请输入手机号码");
            builder.AddComponentParameter(22, "ShowKeyBoard", true);
            builder.AddComponentParameter(23, "ShowClear", true);
            builder.AddComponentParameter(24, "MaxLength", 20);
            builder.AddComponentParameter(25, "KeyBoardType", KeyBoardType.数字);
            // The mobile input is disabled, so the user can see it but not change it. The
            // ValueChanged binding below is still wired to CardInfo.Mobile.
            builder.AddComponentParameter(26, "IsDisabled", true);
            builder.AddComponentParameter(27, "Value", CardInfo.Mobile);
            // Each change from the input writes straight into CardInfo. Nothing is copied back on
            // submit, because the model is already current.
            builder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CardInfo.Mobile = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            //姓名
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "m-modal-form-2__item");
            builder.AddMarkupContent(31, "<div class=\"m-modal-form-2__label\">姓名</div>");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "m-modal-form-2__control");
            builder.OpenComponent<DallalinInput>(34);
            builder.AddComponentParameter(35, "Class", "m-modal-form2__dallalin-input");
            builder.AddComponentParameter(36, "PlaceHolder", "请输入姓名");
            builder.AddComponentParameter(37, "ShowKeyBoard", true);
            builder.AddComponentParameter(38, "ShowClear", true);
            builder.AddComponentParameter(39, "MaxLength", 50);
            builder.AddComponentParameter(40, "Value", CardInfo.MemberName);
            builder.AddComponentParameter(41, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CardInfo.MemberName = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            //性别
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "m-modal-form-2__item");
            builder.AddMarkupContent(44, "<div class=\"m-modal-form-2__label\">性别</div>");
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "m-modal-form-2__control");
            builder.OpenComponent<Select<int>>(47);
            builder.AddComponentParameter(48, "Class", "m-modal-form-2__bs-select");
            builder.AddComponentParameter(49, "PlaceHolder", "请选择性别");
            // The cast picks the IEnumerable<SelectedItem> type the Items parameter expects for
            // the list.
            builder.AddComponentParameter(50, "Items", (IEnumerable<SelectedItem>)MemberSexs);
            builder.AddComponentParameter(51, "Value", CardInfo.Sex);
            builder.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<int>(this, value => CardInfo.Sex = value));
            // ValueExpression names the bound property for the component. Its type must match the
            // generic argument, which is int for Sex.
            builder.AddComponentParameter(53, "ValueExpression", (System.Linq.Expressions.Expression<Func<int>>)(() => CardInfo.Sex));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            //会员标签
            builder.OpenElement(54, "div");
            builder.AddAttribute(55, "class", "m-modal-form-2__item");
            builder.AddMarkupContent(56, "<div class=\"m-modal-form-2__label\">会员标签</div>");
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "m-modal-form-2__control");
            // The multi-select is typed as List<long>, so the string values of the tag items map
            // onto CardInfo.TagIds.
            builder.OpenComponent<MultiSelect<List<long>>>(59);
            builder.AddComponentParameter(60, "Class", "m-modal-form-2__bs-multi-select");
            builder.AddComponentParameter(61, "PlaceHolder", "请选择会员标签");
            builder.AddComponentParameter(62, "Items", (IEnumerable<SelectedItem>)MemberTags);
            builder.AddComponentParameter(63, "Value", CardInfo.TagIds);
            builder.AddComponentParameter(64, "ValueChanged", EventCallback.Factory.Create<List<long>>(this, value => CardInfo.TagIds = value));
            builder.AddComponentParameter(65, "ValueExpression", (System.Linq.Expressions.Expression<Func<List<long>>>)(() => CardInfo.TagIds));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            //生日
            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "m-modal-form-2__item");
            builder.AddMarkupContent(68, "<div class=\"m-modal-form-2__label\">生日</div>");
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "m-modal-form-2__control");
            // Typed as nullable so that a member with no birthday keeps null instead of getting a
            // default date.
            builder.OpenComponent<DateTimePicker<DateTime?>>(71);
            builder.AddComponentParameter(72, "Class", "m-modal-form-2__bs-datetime-picker");
            builder.AddComponentParameter(73, "Value", CardInfo.Birthday);
            builder.AddComponentParameter(74, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => CardInfo.Birthday = value));
            builder.AddComponentParameter(75, "ValueExpression", (System.Linq.Expressions.Expression<Func<DateTime?>>)(() => CardInfo.Birthday));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            //会员等级
            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "m-modal-form-2__item");
            builder.AddMarkupContent(78, "<div class=\"m-modal-form-2__label\">会员等级</div>");
            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "m-modal-form-2__control");
            builder.OpenComponent<Select<long>>(81);
            builder.AddComponentParameter(82, "Class", "m-modal-form-2__bs-select");
            builder.AddComponentParameter(83, "PlaceHolder", "请选择会员等级");
            builder.AddComponentParameter(84, "Items", (IEnumerable<SelectedItem>)MemberCardLevels);
            // This hook runs before ValueChanged. A denied level change therefore never reaches
            // CardInfo.CardLevelId, and the hook itself also resets it to the loaded level.
            builder.AddComponentParameter(85, "OnBeforeSelectedItemChange", new Func<SelectedItem, Task<bool>>(OnMemberLevelChange));
            builder.AddComponentParameter(86, "Value", CardInfo.CardLevelId);
            // Runs only for changes the hook accepted, storing the newly chosen level id.
            builder.AddComponentParameter(87, "ValueChanged", EventCallback.Factory.Create<long>(this, value => CardInfo.CardLevelId = value));
            builder.AddComponentParameter(88, "ValueExpression", (System.Linq.Expressions.Expression<Func<long>>)(() => CardInfo.CardLevelId));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            //联系地址
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "m-modal-form-2__item");
            // The address item spans two grid columns, so it takes a full row in the two-column
            // form.
            builder.AddAttribute(91, "style", "grid-column: span 2;");
            builder.AddMarkupContent(92, "<div class=\"m-modal-form-2__label\">联系地址</div>");
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "m-modal-form-2__control");
            builder.OpenComponent<DallalinInput>(95);
            builder.AddComponentParameter(96, "Class", "m-modal-form2__dallalin-input");
            builder.AddComponentParameter(97, "PlaceHolder", "请输入联系地址");
            builder.AddComponentParameter(98, "ShowKeyBoard", true);
            builder.AddComponentParameter(99, "ShowClear", true);
            builder.AddComponentParameter(100, "MaxLength", 50);
            builder.AddComponentParameter(101, "Value", CardInfo.Address);
            builder.AddComponentParameter(102, "ValueChanged", EventCallback.Factory.Create<string>(this, value => CardInfo.Address = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // These two closes end the form grid and the body that were opened at sequence 12 and
            // 10.
            builder.CloseElement();
            builder.CloseElement();

            //底部按钮
            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "m-modal__footer");
            builder.OpenElement(105, "div");
            builder.AddAttribute(106, "class", "m-modal__btns m-modal__btns--end");
            builder.OpenElement(107, "button");
            builder.AddAttribute(108, "class", "m-modal__btn m-modal__btn--primary");
            // The confirm button runs OnSubmit, which saves the current CardInfo and closes the
            // dialog.
            builder.AddAttribute(109, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(OnSubmit)));
            builder.AddContent(110, "确定");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Closes the outer modal div that was opened first, at sequence 0.
            builder.CloseElement();
        }
        #endregion
    }
}
