/*
 * Maps rows of the em_project table onto an entity through SqlSugar attributes, binding each
 * property to the column in its ColumnName. The class only carries data: it has no methods, no
 * derived values and no checks between fields, so nothing here keeps Width and Height consistent
 * with the Size or Direction strings.
 */
#pragma warning disable

using DALLALIN.RMS.Models;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///项目
/// </summary>
[SugarTable("em_project")]
public class EmProjectInfo: Model
{
    /// <summary>
    /// Id is the only primary key column, so SqlSugar finds a row for update or delete by this
    /// value.
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }

    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }

    [SugarColumn(ColumnName = "name")]
    public string Name { get; set; }

    [SugarColumn(ColumnName = "description")]
    public string Description { get; set; }

    [SugarColumn(ColumnName = "snapshot")]
    public string Snapshot { get; set; }

    /// <summary>
    /// Size and Direction are free strings, not enums, so any text the database holds passes
    /// through unchecked.
    /// </summary>
    [SugarColumn(ColumnName = "size")]
    public string Size { get; set; }

    [SugarColumn(ColumnName = "direction")]
    public string Direction { get; set; }

    /// <summary>
    /// Width and Height are ints, and this code states no unit for them.
    /// </summary>
    [SugarColumn(ColumnName = "width")]
    public int Width { get; set; }

    [SugarColumn(ColumnName = "height")]
    public int Height { get; set; }

    /// <summary>
    ///内容
    /// </summary>
    [SugarColumn(ColumnName = "content")]
    public string Content { get; set; }

    /// <summary>
    ///设计内容
    /// </summary>
    [SugarColumn(ColumnName = "design_content")]
    public string DesignContent { get; set; }

    /// <summary>
    ///创建机构ID
    /// </summary>
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }

    /// <summary>
    ///创建人
    /// </summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }

    /// <summary>
    ///创建时间
    /// </summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }

    /// <summary>
    ///最后更新人
    /// </summary>
    [SugarColumn(ColumnName = "modified_by")]
    public long ModifiedBy { get; set; }

    /// <summary>
    ///停用
    /// </summary>
    [SugarColumn(ColumnName = "is_stop")]
    public int IsStop { get; set; }

    /// <summary>
    ///最后更新时间
    /// </summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }

    /// <summary>
    ///是否系统
    /// </summary>
    [SugarColumn(ColumnName = "is_system")]
    public int IsSystem { get; set; }

    /// <summary>
    ///数据状态码
    /// </summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }

}
