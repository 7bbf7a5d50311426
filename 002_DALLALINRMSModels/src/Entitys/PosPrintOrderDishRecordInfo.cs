/*
 * Maps one row of the pos_print_order_dish_record table for SqlSugar, with each property tied to a
 * column through its SugarColumn name and PrintDishRecordId as the primary key. PrintOrderRecordId
 * holds the same value as the primary key of PosPrintOrderRecordInfo, which ties each dish line to
 * one print order record. OrderId and OrderDishIds point back to the order and its detail rows.
 */
using System;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys
{
    /// <summary>
    /// The table comes from SugarTable and each column from its ColumnName string. A property can
    /// be renamed without touching the schema, but editing a ColumnName changes the column it reads
    /// and writes. The key has no identity flag, so callers assign PrintDishRecordId before
    /// inserting.
    /// </summary>
    [SugarTable("pos_print_order_dish_record")]
    public class PosPrintOrderDishRecordInfo : Model
    {
        /// <summary>
        /// 打印点单菜品记录主键id
        /// </summary>
        [SugarColumn(IsPrimaryKey = true, ColumnName = "print_dish_record_id")]
        public long PrintDishRecordId { get; set; }

        /// <summary>
        /// 打印点单记录id
        /// </summary>
        [SugarColumn(ColumnName = "print_order_record_id")]
        public long PrintOrderRecordId { get; set; }

        /// <summary>
        /// 订单信息表ID
        /// </summary>
        [SugarColumn(ColumnName = "order_id")]
        public long OrderId { get; set; }

        /// <summary>
        /// 菜品id
        /// </summary>
        [SugarColumn(ColumnName = "dish_id")]
        public long DishId { get; set; }

        /// <summary>
        /// 订单明细行主键id（多个，英文逗号分隔）
        /// </summary>
        [SugarColumn(ColumnName = "order_dish_ids")]
        public string OrderDishIds { get; set; }

        /// <summary>
        /// 菜品名称
        /// </summary>
        [SugarColumn(ColumnName = "dish_name")]
        public string DishName { get; set; }

        /// <summary>
        /// 数据所属组织ID
        /// </summary>
        [SugarColumn(ColumnName = "created_org")]
        public long CreatedOrg { get; set; }

        /// <summary>
        /// 创建人的员工记录主键
        /// </summary>
        [SugarColumn(ColumnName = "created_by")]
        public long CreatedBy { get; set; }

        /// <summary>
        /// 记录创建的时间
        /// </summary>
        [SugarColumn(ColumnName = "created_on")]
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// 修改人的员工记录主键
        /// </summary>
        [SugarColumn(ColumnName = "modified_by")]
        public long ModifiedBy { get; set; }

        /// <summary>
        /// 记录最后修改的时间
        /// </summary>
        [SugarColumn(ColumnName = "modified_on")]
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// 逻辑删除的标志，0: 未删除 1: 已删除；相同业务记录的删除状态应该保持一致。
        /// </summary>
        [SugarColumn(ColumnName = "status_code")]
        public int StatusCode { get; set; }

    }
}
