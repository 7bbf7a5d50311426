using DALLALIN.RMS.BusinessLogicCommon.Enums.Wine;

namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    /// <summary>
    /// 可存取酒品分页查询：按使用场景与关键字
    /// </summary>
    public class GetPagedWineSaveDishListRequest
    {
        /// <summary>
        /// 页码（从 1 开始）
        /// </summary>
        public int PageIndex { get; set; } = 1;

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; } = 20;

        /// <summary>
        /// 使用场景（本店/跨店）
        /// </summary>
        public WineDishScene UseScenario { get; set; }

        /// <summary>
        /// 关键字（菜品名称等）
        /// </summary>
        public string KeyWord { get; set; }
    }
}
