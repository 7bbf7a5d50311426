using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 对应表: pos_notify_message
    /// </summary>
    [SugarTable("pos_notify_message")]
    public class PosNotifyMessageInfo : Model
    {
        /// <summary>
        /// 主键ID - Snowflake ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// 通知消息接收级别： 2四级（门店gos_org id）级别 8 设备级别 32 员工消息（staff表主键id）  用此字段和level_target_id字段组合确认消息目标用户
        /// </summary>
        [SugarColumn(ColumnName = "notify_msg_level")]
        public int NotifyMsgLevel { get; set; }

        /// <summary>
        /// 接收级别目标id，当通知级别为2，存储部门ID，当级别为8，存储终端ID机器码，当为32，存储员工ID
        /// </summary>
        [SugarColumn(ColumnName = "level_target_id")]
        public long LevelTargetId { get; set; }

        /// <summary>
        /// 消息分组 1：交易提醒，2：交易正常
        /// </summary>
        [SugarColumn(ColumnName = "notify_msg_group")]
        public int NotifyMsgGroup { get; set; }

        /// <summary>
        /// 消息类型： 详见，用 key 5位
        /// </summary>
        [SugarColumn(ColumnName = "notify_msg_type")]
        public int NotifyMsgType { get; set; }

        /// <summary>
        /// 消息标题，小于10个字符
        /// </summary>
        [SugarColumn(ColumnName = "title")]
        public string Title { get; set; }

        /// <summary>
        /// 消息内容，小于20个字符
        /// </summary>
        [SugarColumn(ColumnName = "content")]
        public string Content { get; set; }

        /// <summary>
        /// 关联数据，Json 
        /// </summary>
        [SugarColumn(ColumnName = "relation_data")]
        public string RelationData { get; set; }

        /// <summary>
        /// 是否已读，1：已读，0：未读
        /// </summary>
        [SugarColumn(ColumnName = "is_read")]
        public int IsRead { get; set; }

        /// <summary>
        /// 已读员工id，0 代表系统消息，id 代表员工消息
        /// </summary>
        [SugarColumn(ColumnName = "read_staff_id")]
        public long ReadStaffId { get; set; }

        /// <summary>
        /// 已读账户，
        /// </summary>
        [SugarColumn(ColumnName = "read_staff_serial")]
        public string ReadStaffSerial { get; set; }

        /// <summary>
        /// 已读名称，已读员工名称
        /// </summary>
        [SugarColumn(ColumnName = "read_staff_name")]
        public string ReadStaffName { get; set; }

        /// <summary>
        /// 已读时间
        /// </summary>
        [SugarColumn(ColumnName = "read_time")]
        public DateTime ReadTime { get; set; }

        /// <summary>
        /// 创建人id 
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 创建时间 
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改人id 
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }

        /// <summary>
        /// 修改时间 
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 数据状态：默认值：9（ 0：停用 9：启用 10：删除 ）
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
