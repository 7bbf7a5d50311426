namespace DALLALIN.RMS.Models.ViewModels.Wine
{
    /// <summary>
    /// 可存取酒品分页结果
    /// </summary>
    public class GetPagedWineSaveDishListResponse
    {
        /// <summary>
        /// 本页酒品
        /// </summary>
        public List<WineSaveDishItemViewModel> Data { get; set; } = new List<WineSaveDishItemViewModel>();

        /// <summary>
        /// 总条数
        /// </summary>
        public int TotalCount { get; set; }
    }
}
