using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;

namespace DALLALIN.RMS.POS.Pages.Components
{
    /// <summary>
    /// 虚拟列表分页信息类
    /// </summary>
    public class VirtualListPageInfo
    {
        /// <summary>
        /// 页码
        /// </summary>
        public int Page { get; set; }
        
        /// <summary>
        /// 数据起始索引
        /// </summary>
        public int Start { get; set; }
        
        /// <summary>
        /// 数据结束索引
        /// </summary>
        public int End { get; set; }
    }
}
