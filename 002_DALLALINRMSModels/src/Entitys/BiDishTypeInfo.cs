using DALLALIN.RMS.BusinessLogicCommon.Models;

using SqlSugar;
namespace DALLALIN.RMS.Models.Entitys;

/// <summary>
/// 菜品类型
///</summary>
[SugarTable("bi_dish_type")]
public class BiDishTypeInfo : Model
{
    /// <summary>
    /// ID 主键
    ///</summary>
    [SugarColumn(IsPrimaryKey = true, ColumnName = "id")]
    public long Id { get; set; }
    /// <summary>
    /// 网络节点ID
    ///</summary>
    [SugarColumn(ColumnName = "org_id")]
    public long OrgId { get; set; }
    /// <summary>
    /// 菜品类型Id
    ///</summary>
    [SugarColumn(ColumnName = "dish_type_id")]
    public long DishTypeId { get; set; }
    /// <summary>
    /// 菜品类型序号
    ///</summary>
    [SugarColumn(ColumnName = "dish_type_serial")]
    public string DishTypeSerial { get; set; }
    /// <summary>
    /// 菜品类型名称
    ///</summary>
    [SugarColumn(ColumnName = "dish_type_name")]
    public string DishTypeName { get; set; }
    /// <summary>
    /// 助记码
    ///</summary>
    [SugarColumn(ColumnName = "mnemonic_code")]
    public string MnemonicCode { get; set; }
    /// <summary>
    /// 排序码
    ///</summary>
    [SugarColumn(ColumnName = "sort_index")]
    public int SortIndex { get; set; }
    /// <summary>
    /// 说明
    ///</summary>
    [SugarColumn(ColumnName = "dish_type_description")]
    public string DishTypeDescription { get; set; }
    /// <summary>
    /// 父类Id
    ///</summary>
    [SugarColumn(ColumnName = "parent_id")]
    public long ParentId { get; set; }
    /// <summary>
    /// 级别Id
    ///</summary>
    [SugarColumn(ColumnName = "level_id")]
    public int LevelId { get; set; }
    /// <summary>
    /// 级次码
    ///</summary>
    [SugarColumn(ColumnName = "level_code")]
    public string LevelCode { get; set; }
    /// <summary>
    /// 部门ID
    ///</summary>
    [SugarColumn(ColumnName = "department_id")]
    public long DepartmentId { get; set; }
    /// <summary>
    /// 收入科目ID
    ///</summary>
    [SugarColumn(ColumnName = "income_subject_id")]
    public long IncomeSubjectId { get; set; }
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

    /// <summary>
    /// 上级类别Id（由近到远沿 ParentId 向上，不含本类别；缓存加载时填写）
    /// </summary>
    [SugarColumn(IsIgnore = true)]
    public List<long> DishTypeParentPath { get; set; }

    /// <summary>
    /// Builds a display model from this category row. Only DishTypeId, DishTypeName,
    /// DishTypeSerial, MnemonicCode and ParentId are carried over; sort order, level, department,
    /// income subject, audit columns and StatusCode are left at the model's defaults. A caller that
    /// sorts, filters by status or builds a tree by level from the result must read those values
    /// from this entity instead.
    /// </summary>
    public DishTypeModel CopyToDishTypeModel()
    {
        // Each call creates a new model. Changes made to the returned object are not written back
        // to this entity, and later changes to this entity do not show up in a model already
        // returned.
        return new DishTypeModel()
        {
            DishTypeId = this.DishTypeId,
            DishTypeName = this.DishTypeName,
            DishTypeSerial = this.DishTypeSerial,
            MnemonicCode = this.MnemonicCode,
            ParentId = this.ParentId,
        };
    }
}
