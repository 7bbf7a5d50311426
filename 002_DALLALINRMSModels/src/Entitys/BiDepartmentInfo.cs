using SqlSugar;

namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// Maps to table bi_department. Departments form a tree through ParentId and LevelId.
/// </summary>
[SugarTable("bi_department")]
public class BiDepartmentInfo : Model
{
	/// <summary>
	///Desc:自增ID
	///</summary>
	[SugarColumn(IsPrimaryKey =true , ColumnName = "id")]
	public long Id { get; set; }

	/// <summary>
	///Desc:所属组织ID
	///</summary>
	[SugarColumn(ColumnName = "org_id")]
	public long OrgId { get; set; }

	/// <summary>
	/// Business identifier of the department, separate from the row key Id.
	/// </summary>
	[SugarColumn(ColumnName = "department_id")]
	public long DepartmentId { get; set; }

	/// <summary>
	///Desc:部门编码
	///</summary>
	[SugarColumn(ColumnName = "department_serial")]
	public string DepartmentSerial { get; set; }

	/// <summary>
	///Desc:部门名称
	///</summary>
	[SugarColumn(ColumnName = "department_name")]
	public string DepartmentName { get; set; }

	/// <summary>
	///Desc:助记码
	///</summary>
	[SugarColumn(ColumnName = "mnemonic_code")]
	public string MnemonicCode { get; set; }

	/// <summary>
	///Desc:父节点
	///</summary>
	[SugarColumn(ColumnName = "parent_id")]
	public long ParentId { get; set; }

	/// <summary>
	///Desc:级次
	///</summary>
	[SugarColumn(ColumnName = "level_id")]
	public int LevelId { get; set; }

	/// <summary>
	///Desc:级次编码
	///</summary>
	[SugarColumn(ColumnName = "level_code")]
	public string LevelCode { get; set; }

	/// <summary>
	///Desc:创建来源
	///</summary>
	[SugarColumn(ColumnName = "created_source")]
	public int CreatedSource { get; set; }

	/// <summary>
	///Desc:创建组织
	///</summary>
	[SugarColumn(ColumnName = "created_org")]
	public long CreatedOrg { get; set; }

	/// <summary>
	///Desc:创建者
	///</summary>
	[SugarColumn(ColumnName = "created_by")]
	public long CreatedBy { get; set; }

	/// <summary>
	///Desc:创建时间
	///</summary>
	[SugarColumn(ColumnName = "created_on")]
	public DateTime CreatedOn { get; set; }

	/// <summary>
	///Desc:最后修改者
	///</summary>
	[SugarColumn(ColumnName = "modified_by")]
	public long ModifiedBy { get; set; }

	/// <summary>
	///Desc:最后修改时间
	///</summary>
	[SugarColumn(ColumnName = "modified_on")]
	public DateTime ModifiedOn { get; set; }

	/// <summary>
	///Desc:数据状态码
	///</summary>
	[SugarColumn(ColumnName = "status_code")]
	public int StatusCode { get; set; }


}
