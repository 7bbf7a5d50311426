using SqlSugar;
namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 收入科目
///</summary>
[SugarTable("bi_income_subject")]
public class BiIncomeSubjectInfo : Model
{
    /// <summary>
    /// ID
    ///</summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }
    /// <summary>
    /// 网络节点ID
    ///</summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }
    /// <summary>
    /// 收入科目ID
    ///</summary>
    [SugarColumn(ColumnName = "income_subject_id")]
    public long IncomeSubjectId { get; set; }
    /// <summary>
    /// 收入科目序号
    ///</summary>
    [SugarColumn(ColumnName = "income_subject_serial")]
    public string IncomeSubjectSerial { get; set; }
    /// <summary>
    /// 收入科目名称
    ///</summary>
    [SugarColumn(ColumnName = "income_subject_name")]
    public string IncomeSubjectName { get; set; }
    /// <summary>
    /// 助记码
    ///</summary>
    [SugarColumn(ColumnName = "mnemonic_code")]
    public string MnemonicCode { get; set; }
    /// <summary>
    /// 创建来源
    ///</summary>
    [SugarColumn(ColumnName = "created_source")]
    public int CreatedSource { get; set; }
    /// <summary>
    /// 创建机构
    ///</summary>
    [SugarColumn(ColumnName = "created_org")]
    public long CreatedOrg { get; set; }
    /// <summary>
    /// 创建人员
    ///</summary>
    [SugarColumn(ColumnName = "created_by")]
    public long CreatedBy { get; set; }
    /// <summary>
    /// 创建时间
    ///</summary>
    [SugarColumn(ColumnName = "created_on")]
    public DateTime CreatedOn { get; set; }
    /// <summary>
    /// 修改人员
    ///</summary>
    [SugarColumn(ColumnName = "modified_by")]
    public long ModifiedBy { get; set; }
    /// <summary>
    /// 修改时间
    ///</summary>
    [SugarColumn(ColumnName = "modified_on")]
    public DateTime ModifiedOn { get; set; }
    /// <summary>
    /// 状态码
    ///</summary>
    [SugarColumn(ColumnName = "status_code")]
    public int StatusCode { get; set; }
}
