using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 对应表: pos_local_config
    /// </summary>
    [SugarTable("pos_local_config")]
    public class PosLocalConfigInfo : Model
    {
        /// <summary>
        /// 主键ID - Snowflake ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 品牌ID
        /// </summary>
        [SugarColumn(ColumnName = "brand_id")]
        public long BrandId { get; set; }

        /// <summary>
        /// 本地配置JSON
        /// </summary>
        [SugarColumn(ColumnName = "config_json")]
        public string ConfigJson { get; set; }

        /// <summary>
        /// 跨系统配置JSON
        /// </summary>
        [SugarColumn(ColumnName = "cross_config_json")]
        public string CrossConfigJson { get; set; }

        /// <summary>
        /// 设备序列号
        /// </summary>
        [SugarColumn(ColumnName = "device_sn")]
        public string DeviceSn { get; set; }

        /// <summary>
        /// 设备类型: 1.手机 2.平板 3.台式机 4.打印机 5.Server 6.前台一体机 7.前台点餐机 8.后厨一体机 9.后厨展示屏
        /// </summary>
        [SugarColumn(ColumnName = "device_type")]
        public int DeviceType { get; set; }

        /// <summary>
        /// 终端ID
        /// </summary>
        [SugarColumn(ColumnName = "terminal_id")]
        public long TerminalId { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        [SugarColumn(ColumnName = "device_name")]
        public string DeviceName { get; set; }

        /// <summary>
        /// 0未同步1已同步
        /// </summary>
        [SugarColumn(ColumnName = "sync_status")]
        public int SyncStatus { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 四级部门ID
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        [SugarColumn(ColumnName = "shop_code")]
        public string ShopCode { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [SugarColumn(ColumnName = "shop_name")]
        public string ShopName { get; set; }

        /// <summary>
        /// 状态: 默认9,9.开启 0.停用
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
    }
}
