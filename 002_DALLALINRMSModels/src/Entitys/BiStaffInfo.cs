using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 对应表: bi_staff（员工）
    /// </summary>
    [SugarTable("bi_staff")]
    public class BiStaffInfo : Model
    {
        /// <summary>
        /// 员工ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "staff_id")]
        public long StaffId { get; set; }

        /// <summary>
        /// 部门ID
        /// </summary>
        [SugarColumn(ColumnName = "org_id")]
        public long OrgId { get; set; }

        /// <summary>
        /// 员工编号（登录账号）
        /// </summary>
        [SugarColumn(ColumnName = "staff_serial")]
        public string StaffSerial { get; set; }

        /// <summary>
        /// 员工姓名
        /// </summary>
        [SugarColumn(ColumnName = "staff_name")]
        public string StaffName { get; set; }

        /// <summary>
        /// 登录密码（MD5）
        /// </summary>
        [SugarColumn(ColumnName = "login_password")]
        public string LoginPassword { get; set; }

        /// <summary>
        /// 员工工牌号（刷卡登录）
        /// </summary>
        [SugarColumn(ColumnName = "staff_card")]
        public string StaffCard { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        [SugarColumn(ColumnName = "mobile")]
        public string Mobile { get; set; }

        /// <summary>
        /// 是否启用 1启用 0停用
        /// </summary>
        [SugarColumn(ColumnName = "is_enable")]
        public int IsEnable { get; set; }

        /// <summary>
        /// 是否系统级账号（拥有全部权限） 1是 0否
        /// </summary>
        [SugarColumn(ColumnName = "is_system")]
        public int IsSystem { get; set; }

        /// <summary>
        /// 前台操作权限：PosOperateType 值，逗号分隔
        /// </summary>
        [SugarColumn(ColumnName = "pos_operations")]
        public string PosOperations { get; set; }

        /// <summary>
        /// 可点菜范围 json：[{ItemType,ItemId}]，空为不限
        /// </summary>
        [SugarColumn(ColumnName = "order_dish_config")]
        public string OrderDishConfig { get; set; }

        /// <summary>
        /// 状态码：1正常 0删除
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 显示名称，如 007[小刚]
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string StaffDisplayName => $"{StaffSerial}[{StaffName}]";
    }
}
