/*
 * Maps one row of the pos_order_serial_number table through SqlSugar, with Id as the primary key.
 * The row keeps, per serial type and prefix, the last integer serial, the last character serial
 * and the date it was last advanced. The class only carries these values and neither computes nor
 * checks them.
 */
using SqlSugar;
using System;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// 订单类型流水表
    /// </summary>
    [SugarTable("pos_order_serial_number")]
    public class PosOrderSerialNumberInfo : Model
    {
        /// <summary>
        /// 自增ID
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
        public long Id { get; set; }
        /// <summary>
        /// 流水类型: 0: 消费单, 1: 组织单
        /// </summary>
        [SugarColumn(ColumnName = "serial_number_type")]
        public int SerialNumberType { get; set; }
        /// <summary>
        /// 流水号前缀
        /// </summary>
        [SugarColumn(ColumnName = "serial_number_prefix")]
        public string SerialNumberPrefix { get; set; }
        /// <summary>
        /// 最后流水号(整数）
        /// </summary>
        [SugarColumn(ColumnName = "last_serial")]
        public long LastSerial { get; set; }
        /// <summary>
        /// 最后流水字符,占3位字符（大写英文字母）+ 3位数字，如ABC001
        /// 		 
        /// </summary>
        [SugarColumn(ColumnName = "last_serial_char")]
        public string LastSerialChar { get; set; }
        /// <summary>
        /// 流水号的日期，用于标识流水号最后递增时间
        /// </summary>
        [SugarColumn(ColumnName = "serial_date")]
        public DateTime SerialDate { get; set; }

        /// <summary>
        /// Sets nothing. Strings start null, LastSerial and the other numbers at 0, and SerialDate
        /// at DateTime.MinValue.
        /// </summary>
        public PosOrderSerialNumberInfo()
        {

        }
    }
}
