using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 对应表: pos_hang_order
    /// </summary>
    [SugarTable("pos_hang_order")]
    public class PosHangOrderInfo : Model
    {
        /// <summary>
        /// 主键ID - Snowflake ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 消费信息ID
        /// </summary>
        [SugarColumn(ColumnName = "consumption_id")]
        public long ConsumptionId { get; set; }

        /// <summary>
        /// 购物车ID
        /// </summary>
        [SugarColumn(ColumnName = "cart_id")]
        public long CartId { get; set; }

        /// <summary>
        /// 挂单Json内容
        /// </summary>
        [SugarColumn(ColumnName = "hang_content")]
        public string HangContent { get; set; }

        /// <summary>
        /// 挂单类型： 1 下单前（下单相关操作挂单，比较简单的挂单） 2 下单后（需要调厨当单） 3 暂时不用
        /// </summary>
        [SugarColumn(ColumnName = "hang_type")]
        public int HangType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [SugarColumn(ColumnName = "remark")]
        public string Remark { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 创建人ID
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 创建人名字
        /// </summary>
        [SugarColumn(ColumnName = "created_name")]
        public string CreatedName { get; set; }

        /// <summary>
        /// 状态码：默认0
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }
    }
}
