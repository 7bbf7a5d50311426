/*
 * Holds the paging state for a list query: page size, a one-based page index and the total record
 * count. The page count and the first and last page flags are derived from these values each time
 * they are read. The constructor and the New overloads default to page 1 with 20 rows when no
 * values are given. The navigation methods keep PageIndex between 1 and PageCount. PageCount is 0
 * until RecordCount is set, so RecordCount must be set before LastPage or NextPage are called.
 */
using System;

namespace DALLALIN.RMS.Models.ViewModels
{
    [Serializable]
    public class PagerQueryModel
    {
        /// <summary>
        ///  每页显示的记录数
        /// </summary>
        private const int PAGE_SIZE = 20;

        /// <summary>
        /// 当前页数
        /// </summary>
        private const int PAGE_INDEX = 1;

        public PagerQueryModel()
        {
            PageSize = PAGE_SIZE;
            PageIndex = PAGE_INDEX;
        }

        /// <summary>
        ///  每页显示的记录数
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 当前页数
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount
        {
            get
            {
                // Returns 0 instead of dividing by zero when PageSize is 0, and also when there
                // are no records.
                if (RecordCount == 0 || PageSize == 0) { return 0; }
                // The decimal cast keeps the fraction before rounding up. For example, 45 records
                // at 20 per page give 2.25, so there are 3 pages; integer division would give 2.
                return (int)Math.Ceiling((decimal)RecordCount / PageSize);
            }
        }

        /// <summary>
        ///  记录总数
        /// </summary>
        public int RecordCount { get; set; }

        /// <summary>       
        /// 创建实例
        /// </summary>
        /// <param name="pageIndex">pageIndex</param>
        /// <param name="pageSize">pageSize</param>
        /// <param name="recordCount">recordCount</param>
        /// <returns>PagerQueryModel</returns>       
        public static PagerQueryModel New(int pageIndex, int pageSize, int recordCount)
        {
            return new PagerQueryModel
            {
                PageSize = pageSize,
                PageIndex = pageIndex,
                RecordCount = recordCount
            };
        }

        /// <summary>       
        /// 创建实例
        /// </summary>
        /// <param name="pageSize">pageSize</param>
        /// <returns>PagerQueryModel</returns>       
        public static PagerQueryModel New(int pageSize)
        {
            // Starts at page 1 with no record count, so PageCount stays 0 until RecordCount is
            // assigned.
            return New(1, pageSize, 0);
        }

        /// <summary>       
        /// 创建实例
        /// </summary>
        /// <param name="pageIndex">pageIndex</param>
        /// <param name="pageSize">pageSize</param>
        /// <returns>PagerQueryModel</returns>       
        public static PagerQueryModel New(int pageIndex, int pageSize)
        {
            return New(pageIndex, pageSize, 0);
        }

        /// <summary>
        /// 创建实例,默认每页20行
        /// </summary>
        /// <returns>PagerQueryModel</returns>       
        public static PagerQueryModel New()
        {
            return New(PAGE_INDEX, PAGE_SIZE, 0);
        }

        /// <summary>
        /// 是否是第一页
        /// </summary>
        public bool IsFirstPage
        {
            // An index of 0 or below also counts as the first page.
            get { return PageIndex <= 1; }
        }

        /// <summary>
        ///  是否为尾页
        /// </summary>
        public bool IsEndPage
        {
            // With no records PageCount is 0, so any non-negative index counts as the last page.
            get { return PageIndex >= PageCount; }
        }

        /// <summary>
        /// 向前一页
        /// </summary>
        public void PrePage()
        {
            // Clamps at 1, so an index of 0 or below is reset to 1 and never goes further down.
            if (PageIndex <= 1)
            {
                PageIndex = 1;
            }
            else
            {
                PageIndex--;
            }
        }

        /// <summary>
        /// 首页
        /// </summary>
        public void FirstPage()
        {
            PageIndex = 1;
        }

        /// <summary>
        /// 尾页
        /// </summary>
        public void LastPage()
        {
            // Sets the index to 0 when PageCount is 0, for example before RecordCount is set.
            PageIndex = PageCount;
        }

        /// <summary>
        /// 向后一页
        /// </summary>
        public void NextPage()
        {

            // Clamps to PageCount. At page 3 of 3 the index stays 3, and an index above PageCount
            // is pulled back to it. With PageCount 0 the index drops to 0.
            if (PageIndex >= PageCount)
            {
                PageIndex = PageCount;
            }
            else
            {
                PageIndex++;
            }
        }

    }
}
