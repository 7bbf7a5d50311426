/*
 * One page of items together with its paging counts.
 */
using DALLALIN.RMS.Models.Consts;

namespace DALLALIN.RMS.Models.ViewModels
{
    public class PageData<T> where T : class, new()
    {
        public List<T> Items { get; set; }
        public int TotalCount { get; set; }
        public int PageSize { get; set; }
        public int PageIndex { get; set; }
        /// <summary>
        /// Rounds up, e.g. 41 items at 20 per page gives 3 pages. A page size of 0 returns 0
        /// instead of dividing by zero.
        /// </summary>
        public int TotalPage => PageSize == 0 ? 0 : (int)Math.Ceiling(TotalCount * 1.0 / PageSize);
    }
}
