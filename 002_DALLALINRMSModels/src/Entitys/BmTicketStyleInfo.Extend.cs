/*
 * Maps each row of the bm_ticket_style table onto a ticket style entity derived from Model, using
 * SqlSugar attributes. Each property is bound to the snake_case column named in its SugarColumn
 * attribute, so renaming a property keeps the mapping, while changing a ColumnName points it at
 * another column.
 */
#pragma warning disable

using DALLALIN.RMS.Models;
using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
///小票样式
/// </summary>
[SugarTable("bm_ticket_style")]
public class BmTicketStyleInfo: Model
{
    /// <summary>
    /// Id is the only primary key, so SqlSugar picks the row for updates and deletes by it;
    /// TicketStyleId is a separate ordinary column.
    /// </summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }

    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }

    [SugarColumn(ColumnName = "ticket_style_id")]
    public long TicketStyleId { get; set; }

    [SugarColumn(ColumnName = "ticket_style_name")]
    public string TicketStyleName { get; set; }

    [SugarColumn(ColumnName = "ticket_style_type")]
    public int TicketStyleType { get; set; }

    [SugarColumn(ColumnName = "is_enable")]
    public int IsEnable { get; set; }

    [SugarColumn(ColumnName = "paper_type")]
    public int PaperType { get; set; }

    [SugarColumn(ColumnName = "paper_width")]
    public int PaperWidth { get; set; }

    [SugarColumn(ColumnName = "paper_height")]
    public int PaperHeight { get; set; }

    /// <summary>
    /// ImgUrls and ContentJson stay plain strings; this class does not parse them into objects.
    /// </summary>
    [SugarColumn(ColumnName = "img_urls")]
    public string ImgUrls { get; set; }

    [SugarColumn(ColumnName = "content_json")]
    public string ContentJson { get; set; }

    [SugarColumn(ColumnName = "created_source")]
    public int CreatedSource { get; set; }

    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }

    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }

    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }

    [SugarColumn(ColumnName = "modified_by")]
    public long ModifiedBy { get; set; }

    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }

    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }

}
