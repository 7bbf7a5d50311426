using System.Collections.Generic;

namespace DALLALIN.RMS.BusinessLogicCommon.Models
{
    /// <summary>
    /// 菜品展示分类
    /// </summary>
    public class DishShowTypeVModel
    {
        /// <summary>分类ID</summary>
        public long ShowTypeId { get; set; }
        /// <summary>分类名称</summary>
        public string ShowTypeName { get; set; }
        /// <summary>上级分类ID</summary>
        public long ParentId { get; set; }
        /// <summary>排序</summary>
        public long Sort { get; set; }
        /// <summary>分类下的菜品</summary>
        public HashSet<long> DishIds { get; set; } = new HashSet<long>();
    }
}
