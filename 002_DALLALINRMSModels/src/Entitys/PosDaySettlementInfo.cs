using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 对应表: pos_day_settlement
    /// </summary>
    [SugarTable("pos_day_settlement")]
    public class PosDaySettlementInfo : Model
    {
        /// <summary>
        /// 主键ID - Snowflake ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 快餐品牌ID
        /// </summary>
        [SugarColumn(ColumnName = "brand_id")]
        public long BrandId { get; set; }

        /// <summary>
        /// 部门ID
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
        /// 业务日期
        /// </summary>
        [SugarColumn(ColumnName = "business_date")]
        public DateTime BusinessDate { get; set; }

        /// <summary>
        /// 日结单号
        /// </summary>
        [SugarColumn(ColumnName = "day_settlement_no")]
        public long DaySettlementNo { get; set; }

        /// <summary>
        /// 1 自动结算 2 临时结算
        /// </summary>
        [SugarColumn(ColumnName = "day_settlement_mode")]
        public int DaySettlementMode { get; set; }

        /// <summary>
        /// 日结操作员ID
        /// </summary>
        [SugarColumn(ColumnName = "day_settlement_operator_id")]
        public long DaySettlementOperatorId { get; set; }

        /// <summary>
        /// 日结操作账号
        /// </summary>
        [SugarColumn(ColumnName = "day_settlement_operator_serial")]
        public string DaySettlementOperatorSerial { get; set; }

        /// <summary>
        /// 日结操作名称
        /// </summary>
        [SugarColumn(ColumnName = "day_settlement_operator_name")]
        public string DaySettlementOperatorName { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [SugarColumn(ColumnName = "begin_time")]
        public DateTime BeginTime { get; set; }

        /// <summary>
        /// 截止时间
        /// </summary>
        [SugarColumn(ColumnName = "end_time")]
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 日结支出
        /// </summary>
        [SugarColumn(ColumnName = "business_pay")]
        public decimal BusinessPay { get; set; }

        /// <summary>
        /// 日结金额
        /// </summary>
        [SugarColumn(ColumnName = "business_income")]
        public decimal BusinessIncome { get; set; }

        /// <summary>
        /// 日结结果： json列表
        /// </summary>
        [SugarColumn(ColumnName = "day_settlement_result")]
        public string DaySettlementResult { get; set; }

        /// <summary>
        /// 日结备注： 如提示 处理订单2笔 / 部分订单通知3次
        /// </summary>
        [SugarColumn(ColumnName = "remark")]
        public string Remark { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 创建人id
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 状态码：默认0
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }

        /// <summary>
        /// 同步状态（0-待上传/1-上传成功/2-上传中）
        /// </summary>
        [SugarColumn(ColumnName = "sync_status")]
        public int SyncStatus { get; set; }
    }
}
