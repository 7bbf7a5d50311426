namespace DALLALIN.RMS.Models.ResponseModel;

/// <summary>
/// 报表数据模型
/// </summary>
public class DataTableResponseModel
{
    /// <summary>
    /// 总数量
    /// </summary>
    public int TotalCount { get; set; } = 0;
    /// <summary>
    /// 表格列头
    /// </summary>
    public List<DataTableColumnResponseModel> Columns { get; set; } = new List<DataTableColumnResponseModel>();

    /// <summary>
    /// 表格数据
    /// </summary>
    public List<Dictionary<string, string>> RowDatas { get; set; } = new List<Dictionary<string, string>>();
    /// <summary>
    /// 表格合计
    /// </summary>
    public Dictionary<string, string> SumDatas { get; set; } = new Dictionary<string, string>();
}

/// <summary>
/// 报表展示数据模型
/// </summary>
public class DataTableColumnResponseModel
{
    /// <summary>
    /// Header text shown for the column.
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// When true, the column stays pinned while the table scrolls. Defaults to false.
    /// </summary>
    public bool Fixed { get; set; } = false;

    /// <summary>
    /// Hint text shown for the column header.
    /// </summary>
    public string Tips { get; set; }

    /// <summary>
    /// Key used to look up this column's value in each RowDatas and SumDatas dictionary. It must
    /// match those dictionary keys exactly.
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 子表头
    /// </summary>
    public List<DataTableColumnResponseModel> Children { get; set; } = new List<DataTableColumnResponseModel>();
}
