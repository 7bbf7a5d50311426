/*
 * Splits a list of controls into pages that fit along one axis of a container and shows one page
 * at a time. Init disposes controls dropped from the previous list, stores the new list and
 * rebuilds the pages through RefreshIndex. Nothing is drawn until GoToPageContaining, OnNextClick
 * or OnPrevClick runs ChangedIndex and then RefreshItemList. Pages are 1-based, and
 * _currentPageIndex is the shared position that ChangedIndex moves. The optional
 * OnCalculateItemSize delegate resizes each control before it is measured and again before it is
 * placed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DALLALIN.RMS.POS.WinForms.Controls
{
    /// <summary>
    /// 绑定父容器的分页数据
    /// </summary>
    public class ChildControlPageInfo
    {
        /// <summary>
        /// Rebuilt from scratch by every RefreshIndex, with pages added in index order starting at
        /// 1.
        /// </summary>
        List<Page> _pageData = new List<Page>();

        /// <summary>
        /// The caller-supplied list; every element must be a Control, because Items casts each one.
        /// </summary>
        IList _items;
        const int _defaultPageIndex = 1;
        /// <summary>
        /// The current 1-based page; ChangedIndex sets it to 0 when there are no pages.
        /// </summary>
        int _currentPageIndex = 1;

        /// <summary>
        /// 父容器
        /// </summary>
        public Control Container { get; set; }

        /// <summary>
        /// 容器方向:1为纵向容器，2为为横向容器
        /// </summary>
        public int Direction { get; set; } = 1;

        /// <summary>
        /// 是否还有上一页
        /// </summary>
        public bool HasPrevPage { get; set; }

        /// <summary>
        /// 是否还有下一页
        /// </summary>
        public bool HasNextPage { get; set; }
        /// <summary>
        /// 计算控件大小的委托函数
        /// </summary>
        public Func<Control, Size> OnCalculateItemSize { get; set; }


        /// <summary>
        /// With Direction 1, children are stacked top to bottom by height; any other value lays
        /// them out left to right by width.
        /// </summary>
        public ChildControlPageInfo(Control container, int direction )
        {
            Container = container;
            Direction = direction;
        }

        /// <summary>
        /// 内部函数：设置对应到定位的页
        /// </summary>
        /// <param name="tag"></param>
        internal void GoToPageContaining(object tag)
        {
            // The value -1 means no match; a null tag, or a tag that matches no control, falls
            // back to page 1. Controls are matched by comparing the hash codes of their Tag
            // values, not by reference or Equals.
            int pindex = -1;
            if(tag != null)                 //要定位到的标签
            {
                foreach(Page item in _pageData)        //遍历每一页
                {
                    foreach (Control sItem in item.GetControls())
                    {
                        //如果两个控件一致，符合对应的控件时，退出循环
                        if (sItem.Tag?.GetHashCode() == tag?.GetHashCode())
                        {
                            pindex = item.GetPageIndex();
                            break;
                        }
                    }
                    // Stops at the first page that holds a match, so the lowest matching page
                    // index wins.
                    if (pindex > 0) { break; }
                }
            }

            if(pindex < 0 )             //没有对应的值
            {
                pindex = 1;
            }

            // Always true at this point. ChangedIndex(0) only clamps the index and recomputes the
            // flags; for example, a tag found on page 3 of 3 gives HasNextPage false and
            // HasPrevPage true, and then the page is drawn.
            if(pindex > 0)
            {
                _currentPageIndex = pindex;

                //刷新
                this.ChangedIndex(0);
                this.RefreshItemList();
            }
        }

        /// <summary>
        /// 初始化子容器
        /// </summary>
        /// <param name="items"></param>
        public void Init(IList items)
        {
            // Disposes every current control that is not in the new list by reference, so a
            // dropped control must not be reused; a null new list disposes them all.
            foreach (var item in this.Items)
            {
                bool findFlag = false;
                if (items != null)
                {
                    foreach (var newItem in items)
                    {
                        if(item == newItem)           //找到匹配的对象
                        {
                            findFlag = true;
                            break;
                        }
                    }
                }

                if(findFlag == false)       //未找到的控件
                {
                    item.Dispose();
                }
            }

            // The flags are cleared here and set again only by the next ChangedIndex; RefreshIndex
            // resets the position to page 1 but draws nothing.
            _items = items;
            this.HasPrevPage = false;
            this.HasNextPage = false;

            this.RefreshIndex();
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        void RefreshItemList()
        {
            // The container is emptied first, so with no items it is left blank; Controls.Clear
            // removes the controls without disposing them.
            this.Container.Controls.Clear();
            if (_items == null || _items.Count == 0)
            {
                return;
            }

            // If there are items but no pages, the container also stays empty.
            if (_pageData.Count > 0)
            {
                // Layout is suspended while sizes and locations change and resumed once, after all
                // controls have been added.
                this.Container.SuspendLayout();
                var offset = 0;

                var offsetWidth = 0;          //处理宽度的偏移
                var offsetHeight = 0;         //处理高度的偏移

                //当前页里面的控件进行偏移操作
                var curpage = _pageData.Find(o => o.GetPageIndex() == _currentPageIndex);
                // A page index with no page, such as 0, gives a null page, so no controls and no
                // footer are added.
                var curpageItems = curpage?.GetControls();
                //一页没有数据时，返回空数据

                if (curpageItems == null)           //当前的页没有数据时，使用空列表
                {
                    curpageItems = new List<Control>();
                }

                var viewItems = new List<Control>();

                foreach (Control item in curpageItems)
                {
                    viewItems.Add(item);

                    // Sizes are recomputed before placement because each location step depends on
                    // the final Height or Width.
                    if (OnCalculateItemSize != null)
                    {
                        item.Size = OnCalculateItemSize(item);
                    }

                    //处理控制的偏移量
                    if (Direction == 1)            //纵向偏移
                    {
                        // Each control starts where the previous one ended; for example, heights
                        // of 30 and 30 give y = 0 and then y = 30.
                        item.Location = new System.Drawing.Point(0, offsetHeight);
                        offsetHeight = offsetHeight + item.Height;
                    }
                    else                                                    //横向偏移
                    {
                        // A 2-pixel gap follows each control; for example, widths of 50 and 50
                        // give x = 0 and then x = 52.
                        item.Location = new System.Drawing.Point(offsetWidth, 0);
                        offsetWidth = offsetWidth + item.Width;
                        offsetWidth += 2;
                    }

                    offset++;
                }

                //装载页按钮
                if (curpage?.GetFooter() != null)
                {
                    // The footer is placed after the page's controls, using the same running
                    // offsets and gap.
                    var btn = curpage.GetFooter();
                    viewItems.Add(btn);

                    if (OnCalculateItemSize != null)
                    {
                        btn.Size = OnCalculateItemSize(btn);
                    }

                    //按钮在侧边时，处理偏移量
                    if (Direction == 1)            //纵向偏移
                    {
                        btn.Location = new System.Drawing.Point(0, offsetHeight);
                        offsetHeight = offsetHeight + btn.Height;
                    }
                    else                                                    //横向偏移
                    {
                        btn.Location = new System.Drawing.Point(offsetWidth, 0);
                        offsetWidth = offsetWidth + btn.Width;
                        offsetWidth += 2;
                    }

                    offset++;
                }

                //容器增加控件
                if (viewItems.Count > 0)
                {
                    this.Container.Controls.AddRange(viewItems.ToArray());
                }

                this.Container.ResumeLayout();
                this.Container.Invalidate();
            }
        }
        /// <summary>
        /// 更新页
        /// </summary>
        void RefreshIndex()
        {
            // Capacity is the container's Height for Direction 1 and its Width otherwise. It is
            // read only here, so resizing the container does not repage anything until Init runs
            // again.
            _currentPageIndex = _defaultPageIndex;              //重置页码
            _pageData = new List<Page>();                  //重置页码

            int screenItemTotal = 0;
            int maxScreenItem = this.Direction == 1 ? this.Container.Height : this.Container.Width;
            int pageIndex = _defaultPageIndex;
            foreach (var item in this.Items)
            {
                if (OnCalculateItemSize != null)
                {
                    item.Size = OnCalculateItemSize(item);
                }

                // Each item's size is added before the overflow test, so the running total
                // includes the item being placed.
                screenItemTotal += this.Direction == 1 ? item.Height : item.Width;
                // Looks up the page for pageIndex and creates it the first time an item lands on
                // it.
                var curPage = _pageData.Find(o => o.GetPageIndex() == pageIndex);
                if (curPage == null)            //构造数据
                {
                    curPage = new Page();
                    curPage.SetPageIndex(pageIndex);
                    _pageData.Add(curPage);
                }

                // The test allows 4 pixels of slack. With capacity 100 and items 30 high, the
                // totals 30, 60 and 90 stay on page 1. The fourth item brings the total to 120,
                // and 116 ≥ 100, so it becomes page 1's footer, is also added as the first control
                // of page 2, and the total restarts at 30.
                if ((screenItemTotal - 4) >=  maxScreenItem )
                {
                    curPage.SetFooter(item);
                    screenItemTotal = this.Direction == 1 ? item.Height : item.Width;
                    pageIndex++;
                    curPage = new Page();
                    curPage.SetPageIndex(pageIndex);
                    _pageData.Add(curPage);
                }

                //控间控件
                curPage.GetControls().Add(item);
            }
        }

        /// <summary>
        /// 项目集合数据
        /// </summary>
        public List<Control> Items
        {
            // Builds a new list on every read and casts each element, so a non-Control element
            // throws InvalidCastException; edits to the returned list do not change _items.
            get
            {
                List<Control> rt = new List<Control>();
                if(_items != null )
                {
                    foreach (var item in _items)
                    {
                        rt.Add((Control)item);
                    }
                }

                return rt;
            }
        }

        /// <summary>
        /// One page: its 1-based index, the controls shown on it and an optional footer control
        /// placed after them.
        /// </summary>
        class Page
        {
            private int _PageIndex;
            private List<Control> _Items = new List<Control>();
            //页按钮
            private Control _PageButton;

            public void SetPageIndex(int pageIndex)
            {
                _PageIndex = pageIndex;
            }

            public int GetPageIndex()
            {
                return _PageIndex;
            }

            public void SetControls(List<Control> items)
            {
                _Items = items;
            }

            public List<Control> GetControls()
            {
                return _Items;
            }

            public void SetFooter(Control btn)
            {
                _PageButton = btn;
            }

            public Control GetFooter()
            {
                return _PageButton;
            }
        }

        /// <summary>
        /// A value of 1 moves forward, 2 moves back, and any other value only re-clamps. The index
        /// is then capped at the page count; with 3 pages, going forward from page 3 stays on 3
        /// with HasNextPage false and HasPrevPage true.
        /// </summary>
        void ChangedIndex(int optionValue)
        {
            if(optionValue == 1)           //下一页按钮
            {
                _currentPageIndex++;

                if (_currentPageIndex >= _pageData.Count)
                {
                    _currentPageIndex = _pageData.Count;
                }
            }
            else if(optionValue == 2)      //上一页按钮
            {
                _currentPageIndex--;

                if (_currentPageIndex <= 1)
                {
                    _currentPageIndex = 1;
                }
            }

            if (_currentPageIndex >= _pageData.Count)
            {
                _currentPageIndex = _pageData.Count;
                HasNextPage = false;
            }
            else
            {
                HasNextPage = true;
            }

            if (_currentPageIndex > 1)
            {
                HasPrevPage = true;
            }
            else
            {
                HasPrevPage = false;
            }
        }

        //点击下一页
        public void OnNextClick()
        {
            // Moves forward one page, capped at the last page, and then redraws the container.
            this.ChangedIndex(1);
            this.RefreshItemList();
        }

        /// <summary>
        /// Moves back one page, never below 1, and then redraws the container.
        /// </summary>
        public void OnPrevClick()
        {
            this.ChangedIndex(2);
            this.RefreshItemList();
        }
    }
}
