/*
 * Finds operation-log rows for a paged list by running one filter over two log tables combined
 * with UNION ALL. Both halves use the same WHERE text and share one parameter list, so each named
 * parameter serves both tables. An operation filter takes precedence over a function filter. The
 * total is counted over the whole union before one page is read, ordered by time. Each returned
 * row then gets its function name, worked out from its stored operation type.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ViewModels;
using SqlSugar;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 操作日志查询：订单操作日志（pos_order_operation_log）与系统操作日志（pos_system_operation_log）合并；
    /// 操作类型在订单日志中存 LogOperationType 的名称，在系统日志中存编码，两种都按操作类型识别
    /// </summary>
    public class OperationLogBusiness : CommonBusiness
    {
        /// <summary>
        /// 两张日志表共有的查询列
        /// </summary>
        private const string LogColumns = "operation_type AS OperationType, operation_time AS OperationTime, operator_id AS OperatorId, operator_name AS OperatorName, "
            + "authorizer_name AS AuthorizerName, content AS Content, consumption_serial_number AS ConsumptionSerialNumber, "
            + "terminal_type AS TerminalType, terminal_name AS TerminalName, terminal_ip AS TerminalIp";

        /// <summary>
        /// 分页查询操作日志（两张表合并，按操作时间倒序）
        /// </summary>
        /// <param name="beginDate">开始营业日期（含）</param>
        /// <param name="endDate">结束营业日期（含当天）</param>
        /// <param name="functionSerial">功能（LogFunctionType 名称），空为全部</param>
        /// <param name="operationSerial">操作（LogOperationType 名称），空为全部</param>
        /// <param name="operatorId">操作人，0为全部</param>
        /// <param name="deviceType">设备类型，0为全部</param>
        /// <param name="serialNumber">订单号（包含）</param>
        /// <param name="content">操作内容（包含）</param>
        /// <param name="pageIndex">页码，从1开始</param>
        /// <param name="pageSize">每页条数</param>
        /// <returns>当前页的日志与总条数</returns>
        public async Task<(List<OrderOperationLogVModel>, int)> FindUnionOperation(DateTime beginDate, DateTime endDate, string functionSerial, string operationSerial,
            long operatorId, int deviceType, string serialNumber, string content, int pageIndex, int pageSize)
        {
            // The date range is half-open, and its upper bound is the day after endDate. If begin
            // and end fall on the same day, the range runs from that midnight to the next
            // midnight, so the whole end day is included whatever time endDate carries.
            var where = new List<string> { "business_date >= @BeginDate", "business_date < @EndDate" };
            var pars = new List<SugarParameter>
            {
                new SugarParameter("@BeginDate", beginDate.Date),
                new SugarParameter("@EndDate", endDate.Date.AddDays(1))
            };

            // When an operation is given, functionSerial is ignored. The function filter applies
            // only when no operation is selected.
            if (!operationSerial.IsNullOrWhiteSpace())
            {
                where.Add("operation_type IN (@OperationType, @OperationName)");
                // Order logs store the operation name and system logs store the numeric code.
                // Binding both forms lets one IN clause match rows from either table.
                pars.Add(new SugarParameter("@OperationType", GetOperationCode(operationSerial)));
                pars.Add(new SugarParameter("@OperationName", operationSerial));
            }
            else if (!functionSerial.IsNullOrWhiteSpace())
            {
                var function = OperationLogHelper.ListPosFunctions.FirstOrDefault(t => t.Serial == functionSerial);
                // Each operation of the chosen function adds both its numeric ID and its name, and
                // Distinct drops repeats. An unknown function, or one with no operations, leaves
                // the list empty.
                var codes = function?.Operations?.SelectMany(t => new[] { t.ID.ToString(), t.Serial }).Distinct().ToList() ?? new List<string>();
                if (codes.Count == 0)
                {
                    // With no codes to match, the method returns an empty page and a total of 0
                    // without querying the database.
                    return (new List<OrderOperationLogVModel>(), 0);
                }
                var names = new List<string>();
                // Each code gets its own numbered parameter because a single parameter cannot hold
                // a list. For example, two operations give @Op0 to @Op3 and the clause
                // "operation_type IN (@Op0,@Op1,@Op2,@Op3)".
                for (var i = 0; i < codes.Count; i++)
                {
                    names.Add("@Op" + i);
                    pars.Add(new SugarParameter("@Op" + i, codes[i]));
                }
                where.Add($"operation_type IN ({string.Join(",", names)})");
            }
            if (operatorId > 0)
            {
                where.Add("operator_id = @OperatorId");
                pars.Add(new SugarParameter("@OperatorId", operatorId));
            }
            if (deviceType > 0)
            {
                where.Add("terminal_type = @TerminalType");
                pars.Add(new SugarParameter("@TerminalType", deviceType));
            }
            if (!serialNumber.IsNullOrWhiteSpace())
            {
                where.Add("consumption_serial_number LIKE @SerialNumber");
                // The input is trimmed and wrapped in % wildcards, so it matches anywhere in the
                // order number.
                pars.Add(new SugarParameter("@SerialNumber", "%" + serialNumber.Trim() + "%"));
            }
            if (!content.IsNullOrWhiteSpace())
            {
                where.Add("content LIKE @Content");
                pars.Add(new SugarParameter("@Content", "%" + content.Trim() + "%"));
            }

            var whereSql = string.Join(" AND ", where);
            // The column aliases match the view model's property names, so query results map onto
            // OrderOperationLogVModel. They also let the outer query sort by OperationTime.
            var unionSql = $"SELECT {LogColumns} FROM pos_order_operation_log WHERE {whereSql} UNION ALL SELECT {LogColumns} FROM pos_system_operation_log WHERE {whereSql}";

            var db = GetDb();
            // The count runs over the full union with the filter parameters only, so the total
            // ignores paging.
            var total = await db.Ado.GetIntAsync($"SELECT COUNT(1) FROM ({unionSql}) t", pars.ToArray());
            // A page index below 1 is treated as page 1. pageSize is used as given.
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            // The paging parameters go into a copy, so the count query's list stays unchanged. For
            // example, page 3 of 20 gives Skip 40 and Take 20.
            var pagePars = new List<SugarParameter>(pars)
            {
                new SugarParameter("@Skip", (pageIndex - 1) * pageSize),
                new SugarParameter("@Take", pageSize)
            };
            // Sorting happens after the union, so rows from both tables are interleaved by time
            // before the LIMIT offset, count window is applied.
            var list = await db.Ado.SqlQueryAsync<OrderOperationLogVModel>($"SELECT * FROM ({unionSql}) t ORDER BY OperationTime DESC LIMIT @Skip, @Take", pagePars.ToArray());
            foreach (var item in list)
            {
                // OperationType may hold a name or a numeric code, depending on which table the
                // row came from. GetFunctionSerial accepts both forms.
                item.FunctionType = GetFunctionSerial(item.OperationType);
                item.Content ??= string.Empty;
            }
            return (list, total);
        }

        /// <summary>
        /// 操作名称（LogOperationType 名称）→ 日志表中保存的操作编码
        /// </summary>
        private static string GetOperationCode(string operationSerial)
        {
            // The operation is looked up by name first, and its ID becomes the stored code.
            var operation = OperationLogHelper.ListPosOperations.FirstOrDefault(t => t.Serial == operationSerial);
            if (operation != null)
            {
                return operation.ID.ToString();
            }
            // Enum.TryParse accepts an enum name or a numeric string. If neither parses, the input
            // comes back unchanged, and the IN clause then compares the same text twice.
            return Enum.TryParse<LogOperationType>(operationSerial, out var type) ? ((int)type).ToString() : operationSerial;
        }

        /// <summary>
        /// 操作编码或名称 → 所属功能（LogFunctionType 名称），不属于任何功能时为 Other
        /// </summary>
        private static string GetFunctionSerial(string operationType)
        {
            // Either stored form becomes the integer code here. Text that does not parse becomes
            // 0, which usually falls through to Other.
            var code = Enum.TryParse<LogOperationType>(operationType, out var type) ? (int)type : 0;
            var operation = OperationLogHelper.ListPosOperations.FirstOrDefault(t => t.ID == code);
            // The operation's ParentFunctionId is cast to LogFunctionType, and that name is
            // returned as the row's function.
            return operation != null ? ((LogFunctionType)operation.ParentFunctionId).ToString() : LogFunctionType.Other.ToString();
        }
    }
}
