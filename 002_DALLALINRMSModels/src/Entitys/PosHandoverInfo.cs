using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 对应表: pos_handover
    /// </summary>
    [SugarTable("pos_handover")]
    public class PosHandoverInfo : Model
    {
        /// <summary>
        /// 主键ID -雪花ID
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
        /// 交接班编号
        /// </summary>
        [SugarColumn(ColumnName = "handover_no")]
        public long HandoverNo { get; set; }

        /// <summary>
        /// 交接班类型： 1 由现金管理按钮 2 从收银员处触发 3 换班交接班
        /// </summary>
        [SugarColumn(ColumnName = "handover_type")]
        public int HandoverType { get; set; }

        /// <summary>
        /// 1 自动交接班 2 手动交接班
        /// </summary>
        [SugarColumn(ColumnName = "handover_mode")]
        public int HandoverMode { get; set; }

        /// <summary>
        /// 1 按外卖类型进行区分记录 2 按多条全部进去
        /// </summary>
        [SugarColumn(ColumnName = "handover_online_belong_mode")]
        public int HandoverOnlineBelongMode { get; set; }

        /// <summary>
        /// 1 汇总预售单金额 2不汇总预售单金额
        /// </summary>
        [SugarColumn(ColumnName = "is_exclude_prepayment")]
        public int IsExcludePrepayment { get; set; }

        /// <summary>
        /// 是否交班 未交班0 已交班1
        /// </summary>
        [SugarColumn(ColumnName = "is_close")]
        public int IsClose { get; set; }

        /// <summary>
        /// 班次ID
        /// </summary>
        [SugarColumn(ColumnName = "shift_id")]
        public long ShiftId { get; set; }

        /// <summary>
        /// 班次编号
        /// </summary>
        [SugarColumn(ColumnName = "shift_serial")]
        public string ShiftSerial { get; set; }

        /// <summary>
        /// 班次名称
        /// </summary>
        [SugarColumn(ColumnName = "shift_name")]
        public string ShiftName { get; set; }

        /// <summary>
        /// 交接班开始时间
        /// </summary>
        [SugarColumn(ColumnName = "open_handover_time")]
        public DateTime OpenHandoverTime { get; set; }

        /// <summary>
        /// 交接班操作人id
        /// </summary>
        [SugarColumn(ColumnName = "open_handover_operator_id")]
        public long OpenHandoverOperatorId { get; set; }

        /// <summary>
        /// 交接班操作账号
        /// </summary>
        [SugarColumn(ColumnName = "open_handover_operator_serial")]
        public string OpenHandoverOperatorSerial { get; set; }

        /// <summary>
        /// 交接班操作员姓名
        /// </summary>
        [SugarColumn(ColumnName = "open_handover_operator_name")]
        public string OpenHandoverOperatorName { get; set; }

        /// <summary>
        /// 交接班开始时间(交班时间)
        /// </summary>
        [SugarColumn(ColumnName = "close_handover_time")]
        public DateTime CloseHandoverTime { get; set; }

        /// <summary>
        /// 交接班操作人id(交班人)
        /// </summary>
        [SugarColumn(ColumnName = "close_handover_operator_id")]
        public long CloseHandoverOperatorId { get; set; }

        /// <summary>
        /// 交接班操作账号(交班人账号)
        /// </summary>
        [SugarColumn(ColumnName = "close_handover_operator_serial")]
        public string CloseHandoverOperatorSerial { get; set; }

        /// <summary>
        /// 交接班操作员姓名(交班人姓名)
        /// </summary>
        [SugarColumn(ColumnName = "close_handover_operator_name")]
        public string CloseHandoverOperatorName { get; set; }

        /// <summary>
        /// 班次用户列表 json
        /// </summary>
        [SugarColumn(ColumnName = "shift_user_list")]
        public string ShiftUserList { get; set; }

        /// <summary>
        /// 收银员数量
        /// </summary>
        [SugarColumn(ColumnName = "shift_user_num")]
        public int ShiftUserNum { get; set; }

        /// <summary>
        /// 备用金金额
        /// </summary>
        [SugarColumn(ColumnName = "reserve_fee")]
        public decimal ReserveFee { get; set; }

        /// <summary>
        /// 交接班总金额
        /// </summary>
        [SugarColumn(ColumnName = "total_handover_fee")]
        public decimal TotalHandoverFee { get; set; }

        /// <summary>
        /// 运营渠道总金额(包含营收)
        /// </summary>
        [SugarColumn(ColumnName = "total_operator_fee")]
        public decimal TotalOperatorFee { get; set; }

        /// <summary>
        /// 非运营渠道总金额
        /// </summary>
        [SugarColumn(ColumnName = "total_not_operator_fee")]
        public decimal TotalNotOperatorFee { get; set; }

        /// <summary>
        /// 现金收入(包含预售单)
        /// </summary>
        [SugarColumn(ColumnName = "cash_fee")]
        public decimal CashFee { get; set; }

        /// <summary>
        /// 进账总金额
        /// </summary>
        [SugarColumn(ColumnName = "total_turn_in_cash_fee")]
        public decimal TotalTurnInCashFee { get; set; }

        /// <summary>
        /// 实际进账转账
        /// </summary>
        [SugarColumn(ColumnName = "real_turn_in_cash_fee")]
        public decimal RealTurnInCashFee { get; set; }

        /// <summary>
        /// 备用金适配日志
        /// </summary>
        [SugarColumn(ColumnName = "reserve_fee_log")]
        public string ReserveFeeLog { get; set; }

        /// <summary>
        /// 交接班结果： json列表
        /// </summary>
        [SugarColumn(ColumnName = "handover_result")]
        public string HandoverResult { get; set; }

        /// <summary>
        /// 交班备注信息
        /// </summary>
        [SugarColumn(ColumnName = "remark")]
        public string Remark { get; set; }

        /// <summary>
        /// 创建部门
        /// </summary>
        [SugarColumn(ColumnName = "created_org")]
        public long CreatedOrg { get; set; }

        /// <summary>
        /// 1.录入人id
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改人Id
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 状态码：默认1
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
