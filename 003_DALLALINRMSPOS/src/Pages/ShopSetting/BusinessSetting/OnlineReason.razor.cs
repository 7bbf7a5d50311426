/*
 * A Blazor component, with a hand-built render tree, for creating, renaming and deleting one type
 * of reason in a list whose rows the parent passes in. Each row is shown either as read-only text
 * with edit and delete icons or as a text input with cancel and confirm buttons. The Id-keyed
 * caches and editingNoteId decide which rows render as inputs and what those inputs show. Saves
 * and deletes go through ReasonService. After each one, the component updates its reason list from
 * DataCache and the displayed list, and shows a message dialog.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Config;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.Enums;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.BusinessSetting
{
    public class OnlineReasonComp : BaseComponent
    {
        /// <summary>
        /// Attribute name added with no value to every element so the component's scoped styles
        /// match them; the literal markup strings below spell out the same name and must be kept in
        /// step with it.
        /// </summary>
        private const string CssScope = "b-qr07n8qpmg";

        /// <summary>
        /// The component adds and removes rows on this list itself, and after a successful save it
        /// assigns a new list to the property, so later changes no longer reach the list object the
        /// parent passed in.
        /// </summary>
        [Parameter]
        public List<BiReasonInfo> CurrentReasons { get; set; } = new();
        [Parameter]
        public string CurrentTitle { get; set; }

        [Parameter]
        public ReasonTypeEnum ReasonType { get; set; }

        List<BiReasonInfo> reasons = new();

        protected override async Task OnInitializedAsync()
        {

            // Save and delete keep this list up to date, and a successful save rebuilds
            // CurrentReasons from it, filtered by ReasonType.
            this.reasons = DataCache.Instance.Reasons;
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Id of the single row shown as an input among the non-pending rows; -1 means none, and
        /// starting an edit on another row replaces the previous value.
        /// </summary>
        private long editingNoteId = -1;
        /// <summary>
        /// Text currently in each open input, keyed by row Id; the render code reads it with the
        /// indexer, so an entry must exist before a row renders as an input.
        /// </summary>
        private Dictionary<long, string> editCache = new Dictionary<long, string>();
        /// <summary>
        /// Name a row had when EditNote opened it, so CancelEdit can put it back.
        /// </summary>
        private Dictionary<long, string> originalCache = new Dictionary<long, string>();
        /// <summary>
        /// Temporary negative Ids of rows added by AddEmptyNote and not yet saved.
        /// </summary>
        private List<long> newNoteIds = new List<long>();
        private List<long> deletedTempIds = new List<long>();

        #region 界面

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per call site, so every loop iteration reuses the same
            // numbers and the diff matches rows by position.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "reson-opt");
            builder.AddAttribute(2, "data-flag", "OnlineReasonDialog");
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "reson-opt__header");
            builder.AddAttribute(6, CssScope);
            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "class", "m-btn m-btn--primary-outlined m-btn--xs add-btn");
            // After AddEmptyNote returns, the EventCallback re-renders the component, which shows
            // the new empty input.
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddEmptyNote));
            builder.AddAttribute(10, CssScope);
            builder.AddMarkupContent(11, "+ 新建");
            builder.AddContent(12, CurrentTitle);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "reson-opt__body");
            builder.AddAttribute(16, CssScope);
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "note-list");
            builder.AddAttribute(19, CssScope);

            // 新建的内容
            foreach (var edit in CurrentReasons.Where(x => newNoteIds.Contains(x.Id)))
            {
                // Pending rows are drawn first and always as inputs, so a row AddEmptyNote appends
                // to the end of CurrentReasons appears at the top.
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "note-list__edit-item");
                builder.AddAttribute(22, CssScope);

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "note-list__content");
                builder.AddAttribute(25, CssScope);
                builder.OpenElement(26, "input");
                builder.AddAttribute(27, "class", "note-list__input");
                builder.AddAttribute(28, "type", "text");
                builder.AddAttribute(29, "placeholder", "请输入");
                builder.AddAttribute(30, "autofocus");
                // The value is only pushed one way; oninput copies each keystroke back into
                // editCache so the next render does not reset the text.
                builder.AddAttribute(31, "value", editCache[edit.Id]);
                builder.AddAttribute(32, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                {
                    editCache[edit.Id] = e.Value.ToString();
                }));
                builder.AddAttribute(33, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e =>
                {
                    // HandleKeyDown is async void and is not awaited, so this callback finishes
                    // before any save completes.
                    HandleKeyDown(e, edit);
                }));
                builder.AddAttribute(34, CssScope);
                builder.CloseElement();
                builder.AddMarkupContent(36, "<div class=\"note-list__clear\" b-qr07n8qpmg><i class=\"iconfont icon-input-clear\" b-qr07n8qpmg></i></div>");
                builder.CloseElement();

                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "note-list__actions");
                builder.AddAttribute(40, CssScope);
                builder.OpenElement(41, "button");
                builder.AddAttribute(42, "class", "note-list__btn note-list__btn--cancel");
                builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    CancelEdit(edit);
                }));
                builder.AddAttribute(44, CssScope);
                builder.AddMarkupContent(45, "取消");
                builder.CloseElement();
                builder.OpenElement(47, "button");
                builder.AddAttribute(48, "class", "note-list__btn note-list__btn--confirm");
                // The callback awaits the returned Task and re-renders only after the save and its
                // dialog finish.
                builder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmEditAndSave(edit)));
                builder.AddAttribute(50, CssScope);
                builder.AddMarkupContent(51, "确认");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            // 已有的内容
            foreach (var note in CurrentReasons)
            {
                // Pending rows were already drawn in the first loop.
                if (newNoteIds.Contains(note.Id))
                {
                    continue;
                }

                // Because pending rows are skipped first, the -1 reset value of editingNoteId can
                // equal a temporary Id without opening a second input here.
                if (editingNoteId == note.Id)
                {
                    builder.OpenElement(52, "div");
                    builder.AddAttribute(53, "class", "note-list__edit-item");
                    builder.AddAttribute(54, CssScope);

                    builder.OpenElement(55, "div");
                    builder.AddAttribute(56, "class", "note-list__content");
                    builder.AddAttribute(57, CssScope);
                    builder.OpenElement(58, "input");
                    builder.AddAttribute(59, "class", "note-list__input");
                    builder.AddAttribute(60, "type", "text");
                    builder.AddAttribute(61, "placeholder", "请输入");
                    builder.AddAttribute(62, "autofocus");
                    // EditNote fills this entry before editingNoteId points at the row.
                    builder.AddAttribute(63, "value", editCache[note.Id]);
                    builder.AddAttribute(64, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                    {
                        editCache[note.Id] = e.Value.ToString();
                    }));
                    builder.AddAttribute(65, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e =>
                    {
                        HandleKeyDown(e, note);
                    }));
                    builder.AddAttribute(66, CssScope);
                    builder.CloseElement();
                    builder.AddMarkupContent(68, "<div class=\"note-list__clear\" b-qr07n8qpmg><i class=\"iconfont icon-input-clear\" b-qr07n8qpmg></i></div>");
                    builder.CloseElement();

                    builder.OpenElement(70, "div");
                    builder.AddAttribute(71, "class", "note-list__actions");
                    builder.AddAttribute(72, CssScope);
                    builder.OpenElement(73, "button");
                    builder.AddAttribute(74, "class", "note-list__btn note-list__btn--cancel");
                    builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        CancelEdit(note);
                    }));
                    builder.AddAttribute(76, CssScope);
                    builder.AddMarkupContent(77, "取消");
                    builder.CloseElement();
                    builder.OpenElement(79, "button");
                    builder.AddAttribute(80, "class", "note-list__btn note-list__btn--confirm");
                    builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ConfirmEditAndSave(note)));
                    builder.AddAttribute(82, CssScope);
                    builder.AddMarkupContent(83, "确认");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(84, "div");
                    builder.AddAttribute(85, "class", "note-list__view-item");
                    builder.AddAttribute(86, CssScope);

                    builder.OpenElement(87, "div");
                    builder.AddAttribute(88, "class", "note-list__content");
                    builder.AddAttribute(89, CssScope);
                    builder.OpenElement(90, "span");
                    builder.AddAttribute(91, "class", "note-list__text");
                    builder.AddAttribute(92, CssScope);
                    // A blank or whitespace-only name shows placeholder text instead of an empty
                    // span.
                    builder.AddContent(93, string.IsNullOrWhiteSpace(note.ReasonName) ? "点击编辑添加内容" : note.ReasonName);
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(95, "div");
                    builder.AddAttribute(96, "class", "note-list__actions");
                    builder.AddAttribute(97, CssScope);
                    builder.OpenElement(98, "div");
                    builder.AddAttribute(99, "class", "note-list__btn-trigger");
                    builder.AddAttribute(100, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        EditNote(note);
                    }));
                    builder.AddAttribute(101, CssScope);
                    builder.AddMarkupContent(102, "<i class=\"iconfont icon-bianji\" b-qr07n8qpmg></i>");
                    builder.CloseElement();
                    builder.OpenElement(104, "div");
                    builder.AddAttribute(105, "class", "note-list__btn-trigger");
                    builder.AddAttribute(106, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteNote(note)));
                    builder.AddAttribute(107, CssScope);
                    builder.AddMarkupContent(108, "<i class=\"iconfont icon-shanchu\" b-qr07n8qpmg></i>");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        #endregion

        #region 操作

        private async Task ConfirmEditAndSave(BiReasonInfo note)
        {
            // Whitespace-only text counts as empty; the row stays open as an input and nothing is
            // sent.
            if (string.IsNullOrWhiteSpace(editCache[note.Id]))
            {
                await AlertDialog.ShowErrorMessage("内容不能为空");
                return;
            }

            try
            {
                // A pending row carries a negative temporary Id, so either it is missing from
                // reasons or its Id fails the > 0 test, and both cases take the create branch.
                var item = reasons.FirstOrDefault(o => o.Id == note.Id);
                var service = new ReasonService();
                if (item == null || item.Id <= 0)
                {
                    // The entered text is used as the name, serial and mnemonic code; the reason
                    // type comes from this component's parameter, not from the temporary row.
                    var model = new BiReasonInfo
                    {
                        OrgId = ShopConfig.Instance.OrgId,
                        ReasonType = (int)this.ReasonType,
                        ReasonSerial = editCache[note.Id],
                        ReasonName = editCache[note.Id],
                        MnemonicCode = editCache[note.Id],
                        IsSpoilage = (int)YesOrNoEnum.No,
                        IsEnable = (int)YesOrNoEnum.Yes,
                        CreatedSource = 2,
                        StatusCode = 1,
                        CreatedBy = ServiceContext.Current.User.StaffId,
                        ModifiedBy = ServiceContext.Current.User.StaffId
                    };
                    // Passes true on the create path and false on the update path below; a null
                    // result is treated as failure.
                    var result = await service.SaveReasonAsync(model, true);
                    if (result != null)
                    {
                        // The returned object replaces the temporary row, and its temporary Id
                        // leaves newNoteIds so it is no longer drawn as a pending input.
                        reasons.Add(result);
                        CurrentReasons.Remove(note);
                        CurrentReasons.Add(result);
                        newNoteIds.Remove(note.Id);
                    }
                    else
                    {
                        await AlertDialog.ShowErrorMessage("保存失败！");
                        return;
                    }
                }
                else
                {
                    // These assignments change the cached object itself before the save and are
                    // not undone if the save returns null or throws.
                    item.ReasonType = (int)this.ReasonType;
                    item.ReasonName = editCache[note.Id];
                    item.ReasonSerial = editCache[note.Id];
                    item.MnemonicCode = editCache[note.Id];

                    // On success the returned object, which may be a different instance, replaces
                    // the entry with the same Id in both lists.
                    var updatedNote = await service.SaveReasonAsync(item, false);

                    if (updatedNote != null)
                    {
                        // 在内存缓存中也更新对应的记录
                        int index = reasons.FindIndex(r => r.Id == updatedNote.Id);
                        if (index != -1)
                        {
                            reasons[index] = updatedNote;
                        }
                        // 也更新页面显示的列表
                        index = CurrentReasons.FindIndex(r => r.Id == updatedNote.Id);
                        if (index != -1)
                        {
                            CurrentReasons[index] = updatedNote;
                        }
                    }
                    else
                    {
                        // Returning here keeps editingNoteId and the caches, so the row stays open
                        // with the typed text.
                        await AlertDialog.ShowErrorMessage("保存失败！");
                        return;
                    }
                }
          
                // The displayed list is rebuilt from the cache filtered by reason type. The swaps
                // above only matter until this line replaces the whole list. Rows still being
                // added are appended so they stay on screen.
                CurrentReasons = reasons.Where(r => r.ReasonType == (int)this.ReasonType)
                    .Concat(CurrentReasons.Where(r => newNoteIds.Contains(r.Id))).ToList();
                // The dialog is awaited, so the input closes only after the message is dismissed.
                await AlertDialog.ShowInfoMessage("保存成功！");

                editingNoteId = -1;
                // For a newly created row these keys are the temporary Id, which no row uses any
                // more.
                editCache.Remove(note.Id);
                originalCache.Remove(note.Id);
            }
            catch (Exception ex)
            {
                // The edit state is left as it was, so the user can change the text and confirm
                // again.
                await AlertDialog.ShowErrorMessage($"保存失败：{ex.Message}");
            }
        }

        private async Task DeleteNote(BiReasonInfo note)
        {
            try
            {
                // Only rows with a positive Id are sent to the service; the row goes out with
                // StatusCode 0 and the current staff Id as modifier.
                if (note.Id > 0)
                {
                    note.StatusCode = 0;
                    note.ModifiedBy = ServiceContext.Current.User.StaffId;
                    var service = new ReasonService();
                    await service.DeleteReasonAsync(note);
                    // If the service call throws, execution skips to the catch and the row stays
                    // in both lists.
                    reasons.Remove(note);
                }
                else
                {
                    deletedTempIds.Add(note.Id);
                }

                await AlertDialog.ShowInfoMessage("删除成功！");
                // The row leaves the displayed list only after the success dialog is dismissed.
                CurrentReasons.Remove(note);
                CleanupCaches(note.Id);
                // Any open input is closed, even one on a different row.
                editingNoteId = -1;
            }
            catch (Exception ex)
            {
                await AlertDialog.ShowErrorMessage($"删除失败：{ex.Message}");
            }
        }

        /// <summary>
        /// Typing changes only editCache, so the row's ReasonName keeps its old value until a save
        /// succeeds.
        /// </summary>
        private void EditNote(BiReasonInfo note)
        {
            // 添加备忘保存原始内容
            originalCache[note.Id] = note.ReasonName;
            // 同时确保编辑框有数据
            editCache[note.Id] = note.ReasonName;
            editingNoteId = note.Id;
        }
        private void AddEmptyNote()
        {
            // The check runs before adding, so a new row is refused once more than 50 rows are
            // pending.
            if (this.newNoteIds.Count > 50)
            {
                AlertDialog.ShowErrorMessage("最多只能添加50个");
                return;
            }
            long newInitId;
            if (CurrentReasons.Any())
            {
                // The result is always negative and below every Id in the list: with Ids {5, 12},
                // Min(4, -1) gives -1; with Ids {-1, 7}, Min(-2, -1) gives -2; an empty list also
                // gives -1.
                newInitId = Math.Min(CurrentReasons.Min(n => n.Id) - 1, -1);
            }
            else
            {
                newInitId = -1;
            }


            // Only Id and an empty name are set; the type and audit fields are filled when
            // ConfirmEditAndSave builds the model to save.
            var newNote = new BiReasonInfo
            {
                Id = newInitId,
                ReasonName = ""
            };
            CurrentReasons.Add(newNote);
            newNoteIds.Add(newInitId);
            editCache[newInitId] = "";
            // Both render loops read editCache[newInitId] when drawing this row, so the empty
            // entry must exist before the next render.
            editingNoteId = newInitId;
        }

        private void CancelEdit(BiReasonInfo note)
        {
            // 如果是新建的内容，直接从列表移除
            if (newNoteIds.Contains(note.Id))
            {
                // Dropping the Id from newNoteIds as well removes the row from the pending loop.
                CurrentReasons.Remove(note);
                newNoteIds.Remove(note.Id);
            }
            else
            {
                // 恢复原始内容
                note.ReasonName = originalCache[note.Id];
                // The originalCache indexer needs EditNote to have run for this row; pending rows
                // never reach this branch.
                editCache[note.Id] = originalCache[note.Id];
            }
            editingNoteId = -1;
        }
        /// <summary>
        /// Anything before the first await runs before the calling callback returns and re-renders,
        /// which covers Escape; the Enter path finishes later, so it requests its own render.
        /// </summary>
        private async void HandleKeyDown(KeyboardEventArgs e, BiReasonInfo note)
        {
            // Code holds the DOM key code, so this compares against the key's code names rather
            // than the typed character.
            if (e?.Code == "Enter")
            {
                await ConfirmEditAndSave(note);
                await InvokeAsync(StateHasChanged);
            }
            else if (e?.Code == "Escape")
            {
                CancelEdit(note);
            }
        }

        /// <summary>
        /// Clears every per-row collection for the Id so a later row cannot pick up stale text or
        /// state under the same Id.
        /// </summary>
        private void CleanupCaches(long noteId)
        {
            editCache.Remove(noteId);
            originalCache.Remove(noteId);
            newNoteIds.Remove(noteId);
            deletedTempIds.Remove(noteId);
        }
        #endregion
    }
}
