using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    ///
    /// 表名：pos_preorder_menu
    /// 当前表注释：前端菜单
    /// </summary>
    [SugarTable("pos_preorder_menu")]
    public class PosPreorderMenuInfo : Model
    {
        /// <summary>
        /// 主键id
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
        /// 菜单名称
        /// </summary>
        [SugarColumn(ColumnName = "menu_name")]
        public string MenuName { get; set; }
        /// <summary>
        /// 可用状态  0停用 1启用
        /// </summary>
        [SugarColumn(ColumnName = "menu_status")]
        public int MenuStatus { get; set; }
        /// <summary>
        /// 是否模板 0不是 1是
        /// </summary>
        [SugarColumn(ColumnName = "is_template")]
        public int IsTemplate { get; set; }
        /// <summary>
        /// 终端类型 7: 自助机 8: 扫码点餐机 9: 小程序 10: 扫码点餐平板 11: 收银机 12: 扫码收银机
        /// </summary>
        [SugarColumn(ColumnName = "terminal_type")]
        public int TerminalType { get; set; }
        /// <summary>
        /// 终端机编号
        /// </summary>
        [SugarColumn(ColumnName = "terminal_id")]
        public long TerminalId { get; set; }
        /// <summary>
        /// 菜单类型 1堂食2外带3外卖
        /// </summary>
        [SugarColumn(ColumnName = "menu_type")]
        public int MenuType { get; set; }
        /// <summary>
        /// 菜单说明
        /// </summary>
        [SugarColumn(ColumnName = "menu_remark")]
        public string MenuRemark { get; set; }
        /// <summary>
        /// 设备唯一号
        /// </summary>
        [SugarColumn(ColumnName = "device_sn")]
        public string DeviceSn { get; set; }
        /// <summary>
        /// 菜单总金额
        /// </summary>
        [SugarColumn(ColumnName = "total_amount")]
        public decimal TotalAmount { get; set; }
        /// <summary>
        /// 菜单总数量
        /// </summary>
        [SugarColumn(ColumnName = "total_item_num")]
        public decimal TotalItemNum { get; set; }
        /// <summary>
        /// 菜单数据---分包
        /// </summary>
        [SugarColumn(ColumnName = "content")]
        public string Content { get; set; }
        /// <summary>
        /// 逻辑删除状态 0正常 1删除
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
        /// <summary>
        /// 首次同步时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }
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
        /// 修改人的员工记录主键
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }
        /// <summary>
        /// 修改人的员工名称
        /// </summary>
        [SugarColumn(ColumnName = "modified_name")]
        public string ModifiedName { get; set; }
        /// <summary>
        /// 最后同步时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// 流水记录状态 0：新建，1 已同步未上报中台，2 已上报中台，3 中台已下发
        /// </summary>
        [SugarColumn(ColumnName = "sync_status")]
        public int SyncStatus { get; set; }
        /// <summary>
        /// 最后版本状态 0:小于最新版本，1:等于最新版本
        /// </summary>
        [SugarColumn(ColumnName = "data_version")]
        public int DataVersion { get; set; }
    }
}
