/*
 * Shows the data source as one row of clickable items and pages it when the items do not fit. Each
 * entry becomes a UCDishCategoryHorizontalItem whose Tag holds the entry. The items go to
 * ChildControlPageInfo, which places them inside _container and uses CalculateItemSize for each
 * item's width. The docked < and > buttons move between pages and are visible only while a
 * previous or next page exists. Setting DataSource, and every size change, rebuilds all items, and
 * the current style is pushed to the buttons and to each item.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.WinForms.Controls
{
    /// <summary>
    /// 横向列表：一行显示数据源的项（拼音候选词等），放不下时分页，两侧按钮翻页，点击项触发 SelectedItemEvent
    /// </summary>
    public class UCDishCategoryHorizontalList : UserControl, IBaseControlStyle
    {
        /// <summary>
        /// Host panel the paging helper lays item controls into; docked Fill between the two page
        /// buttons.
        /// </summary>
        private readonly Panel _container = new Panel();
        private readonly UCDishCategoryHorizontalItem _prev = new UCDishCategoryHorizontalItem();
        private readonly UCDishCategoryHorizontalItem _next = new UCDishCategoryHorizontalItem();
        /// <summary>
        /// Assigned in the constructor rather than inline because its size callback is an instance
        /// method, which a field initializer cannot reference.
        /// </summary>
        private readonly ChildControlPageInfo _pageInfo;
        private IStyle _style;
        private IList _dataSource;

        public UCDishCategoryHorizontalList()
        {
            _pageInfo = new ChildControlPageInfo(_container, 2)
            {
                OnCalculateItemSize = CalculateItemSize
            };

            _prev.ItemText = "<";
            _prev.Dock = DockStyle.Left;
            _prev.Width = 30;
            // Both buttons' visibility is recomputed after each page move, since a move can reach
            // the first or last page.
            _prev.Click += (s, e) => { _pageInfo.OnPrevClick(); RefreshPageButtons(); };
            _next.ItemText = ">";
            _next.Dock = DockStyle.Right;
            _next.Width = 30;
            _next.Click += (s, e) => { _pageInfo.OnNextClick(); RefreshPageButtons(); };
            _container.Dock = DockStyle.Fill;

            Controls.Add(_container);
            Controls.Add(_prev);
            Controls.Add(_next);

            SetUISytle(StyleManager.Default.UCDishCategoryHorizontalListStyle);
            RefreshPageButtons();
        }

        /// <summary>
        /// 项的最小宽度
        /// </summary>
        public int MinWidth { get; set; } = 50;

        /// <summary>
        /// 项文字的最大长度，超出截断（0 不限）
        /// </summary>
        public int MaxItemTextLength { get; set; }

        /// <summary>
        /// 项显示的文字，为空时用 ToString()
        /// </summary>
        public Func<object, string> ItemTextFunc { get; set; }

        /// <summary>
        /// 点击项时的回调，参数为数据源中的项
        /// </summary>
        public Action<object> SelectedItemEvent { get; set; }

        /// <summary>
        /// 数据源；设置后重建列表并回到第一页
        /// </summary>
        public IList DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                // Rebuilds every item control; setting null also rebinds, leaving an empty list.
                BindItems();
            }
        }

        /// <inheritdoc/>
        public void SetUISytle(IStyle style)
        {
            _style = style;
            ApplyStyle();
        }

        /// <inheritdoc/>
        public void ApplyStyle()
        {
            // With no style there is nothing to push; the constructor passes the StyleManager
            // default, but a null style set later is accepted and simply ignored here.
            if (_style == null)
            {
                return;
            }
            _prev.SetUISytle(_style);
            _next.SetUISytle(_style);
            // Only children that implement IBaseControlStyle are restyled; other controls are left
            // as they are.
            foreach (Control item in _container.Controls)
            {
                (item as IBaseControlStyle)?.SetUISytle(_style);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // A new width changes how many items fit, so the items are rebuilt and repaged; with
            // no data source there is nothing to lay out.
            if (_dataSource != null)
            {
                BindItems();
            }
        }

        private void BindItems()
        {
            var items = new List<Control>();
            if (_dataSource != null)
            {
                foreach (var data in _dataSource)
                {
                    // A fresh control per entry on every rebuild; Tag keeps the original entry so
                    // a click can report it.
                    var item = new UCDishCategoryHorizontalItem
                    {
                        Tag = data,
                        ItemText = GetItemText(data)
                    };
                    item.SetUISytle(_style);
                    item.Click += OnItemClick;
                    items.Add(item);
                }
            }
            // The paging helper receives the complete list first, then the position is set and the
            // buttons updated, in that order.
            _pageInfo.Init(items);
            _pageInfo.GoToPageContaining(null);
            RefreshPageButtons();
        }

        private string GetItemText(object data)
        {
            // ItemTextFunc, when set, is used instead of ToString and is also called for a null
            // entry; a null entry without it, or a null result, becomes an empty string.
            var text = ItemTextFunc != null ? ItemTextFunc(data) : data?.ToString();
            text ??= string.Empty;
            // Example: MaxItemTextLength 4 and text "abcdef" give "abcd"; 0 or a negative value
            // keeps the full text.
            if (MaxItemTextLength > 0 && text.Length > MaxItemTextLength)
            {
                text = text.Substring(0, MaxItemTextLength);
            }
            return text;
        }

        private Size CalculateItemSize(Control control)
        {
            int width = MinWidth;
            // Assigned as the paging helper's OnCalculateItemSize. Width is the measured text plus
            // 16 pixels, but never below MinWidth: with MinWidth 50, a 20-pixel text gives 50 and
            // a 60-pixel text gives 76. Without a style only MinWidth is used; the height always
            // equals the container's.
            if (control is UCDishCategoryHorizontalItem item && _style != null)
            {
                // A font is obtained from the style for each measurement and disposed once
                // measured.
                using var font = _style.GetFont();
                width = Math.Max(MinWidth, TextRenderer.MeasureText(item.ItemText, font).Width + 16);
            }
            return new Size(width, _container.Height);
        }

        private void OnItemClick(object sender, EventArgs e)
        {
            if (sender is Control control)
            {
                // Reports the entry stored in Tag, which is null when the entry itself was null.
                SelectedItemEvent?.Invoke(control.Tag);
            }
        }

        private void RefreshPageButtons()
        {
            _prev.Visible = _pageInfo.HasPrevPage;
            _next.Visible = _pageInfo.HasNextPage;
        }
    }
}
