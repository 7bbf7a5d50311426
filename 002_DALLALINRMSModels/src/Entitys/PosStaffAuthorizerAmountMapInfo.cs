using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    ///
    /// 表名：pos_staff_authorizer_amount_map
    /// 当前表注释：员工授权额度日备份表
    /// </summary>
    [SugarTable("pos_staff_authorizer_amount_map")]
    public class PosStaffAuthorizerAmountMapInfo : Model
    {
        /// <summary>
        /// 数据id
        /// 唯一约束
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 品牌编码
        /// </summary>
        [SugarColumn(ColumnName = "brand_id")]
        public long BrandId { get; set; }
        /// <summary>
        /// 门店数据行id
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }
        /// <summary>
        /// 门店号
        /// </summary>
        [SugarColumn(ColumnName = "shop_code")]
        public string ShopCode { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        [SugarColumn(ColumnName = "shop_name")]
        public string ShopName { get; set; }
        /// <summary>
        /// 员工id
        /// </summary>
        [SugarColumn(ColumnName = "staff_id")]
        public long StaffId { get; set; }
        /// <summary>
        /// 快照日状态 传日期yyyymmdd
        /// </summary>
        [SugarColumn(ColumnName = "date")]
        public int Date { get; set; }
        /// <summary>
        /// 授权的额度
        /// </summary>
        [SugarColumn(ColumnName = "amount")]
        public decimal Amount { get; set; }
        /// <summary>
        /// 权限类型
        /// </summary>
        [SugarColumn(ColumnName = "premission_type")]
        public int PremissionType { get; set; }
        /// <summary>
        /// 逻辑删除状态 0正常 1删除
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
        /// <summary>
        /// 创建人id
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }
        /// <summary>
        /// 创建人名称
        /// </summary>
        [SugarColumn(ColumnName = "created_name")]
        public string CreatedName { get; set; }
        /// <summary>
        /// 首次同步时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// 最后同步时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }
    }
}
