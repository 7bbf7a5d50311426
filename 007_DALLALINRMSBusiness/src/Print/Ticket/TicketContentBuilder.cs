/*
 * Turns a print model into a printer-independent TicketDocument with a common header
 * (organization, title, optional reprint mark), a body chosen by the model's runtime type, and a
 * common footer (operator and print time). Order models get a fixed order layout, FieldsPrintModel
 * prints its label/value pairs in the order they were added, and any other model is printed by
 * reflection from properties that carry a [Description] label. The result is later rendered to
 * text or ESC/POS by TicketDocument.
 */
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.Common.Extends;

namespace DALLALIN.RMS.Print
{
    /// <summary>
    /// 一项“名称：值”打印内容
    /// </summary>
    public class PrintField
    {
        /// <summary>
        /// Printed as "Label：Value"; the whole pair is dropped when Value is blank (see
        /// TicketDocument.AddField).
        /// </summary>
        public string Label { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// 按“名称：值”逐行打印的通用小票模型（会员开卡、充值、购卡等）
    /// </summary>
    public class FieldsPrintModel : BasePrintModel
    {
        public List<PrintField> Fields { get; set; } = new List<PrintField>();

        /// <summary>
        /// Returns the same model so calls can be chained.
        /// </summary>
        public FieldsPrintModel Add(string label, string value)
        {
            Fields.Add(new PrintField { Label = label, Value = value });
            return this;
        }
    }

    /// <summary>
    /// 由打印数据模型组装小票内容
    /// </summary>
    public static class TicketContentBuilder
    {
        /// <summary>
        /// 组装小票
        /// </summary>
        /// <param name="model">打印数据模型</param>
        /// <param name="ticketType">小票类型</param>
        /// <param name="repairTitle">补打标记（如“补打”），为空则不打印</param>
        /// <param name="printTime">打印时间</param>
        public static TicketDocument Build(object model, PrintTicketType ticketType, string repairTitle, DateTime printTime)
        {
            var doc = new TicketDocument();
            var baseModel = model as BasePrintModel;
            // The model's own TicketName wins. A blank or missing name, or a model that is not a
            // BasePrintModel, falls back to the ticket type's description.
            var title = string.IsNullOrWhiteSpace(baseModel?.TicketName) ? ticketType.GetDescription() : baseModel.TicketName;
            doc.Title = title;

            if (!string.IsNullOrWhiteSpace(baseModel?.OrgName))
            {
                // Font size 1 is double height; the organization name is centred and bold.
                doc.AddText(baseModel.OrgName, 1, true, 1);
            }
            doc.AddTitle(title);
            if (!string.IsNullOrWhiteSpace(repairTitle))
            {
                doc.AddText($"【{repairTitle}】", 1, true);
            }
            doc.AddSeparator();

            // The first matching type wins. A null model reaches default, where BuildDescribed
            // prints nothing, so the ticket still gets its header and footer.
            switch (model)
            {
                case PrintOrderModel orderModel:
                    BuildOrder(doc, orderModel);
                    break;
                case FieldsPrintModel fieldsModel:
                    foreach (var field in fieldsModel.Fields)
                    {
                        doc.AddField(field.Label, field.Value);
                    }
                    break;
                default:
                    BuildDescribed(doc, model);
                    break;
            }

            doc.AddSeparator();
            // The operator is printed only here, which is why BuildDescribed skips the
            // OperatorName property.
            if (!string.IsNullOrWhiteSpace(baseModel?.OperatorName))
            {
                doc.AddField("操作员", baseModel.OperatorName);
            }
            doc.AddField("打印时间", printTime.ToString("yyyy-MM-dd HH:mm:ss"));
            return doc;
        }

        #region 订单
        private static void BuildOrder(TicketDocument doc, PrintOrderModel model)
        {
            var order = model.OrderModel?.Order;
            var consumption = model.Logic?.Consumption;
            doc.AddField("单号", consumption?.SerialNumber);
            // Table name preference is DisplayTableName when not blank, else the order's
            // TableName, else the consumption's TableNames. With a null order the comparison
            // yields false and the fallback is used.
            doc.AddField("桌台", order?.DisplayTableName.IsNullOrWhiteSpace() == false ? order.DisplayTableName : (order?.TableName ?? consumption?.TableNames));
            if (order?.PeopleNum > 0) doc.AddField("人数", order.PeopleNum.ToString());
            if (order != null && order.CreatedOn > DateTime.MinValue) doc.AddField("下单时间", order.CreatedOn.ToString("yyyy-MM-dd HH:mm:ss"));
            doc.AddSeparator();
            AddOrderItems(doc, model.OrderModel?.OrderItems);
            if (consumption != null)
            {
                doc.AddSeparator();
                doc.AddColumns(new List<string> { "合计", consumption.TotalOriginAmount.ToFixedStr() }, new List<int> { 3, 1 });
                // The discount row appears only when the amounts differ and shows original minus
                // actual, e.g. 100 and 88 give 12.
                if (consumption.TotalOriginAmount != consumption.TotalActualAmount)
                {
                    doc.AddColumns(new List<string> { "优惠", (consumption.TotalOriginAmount - consumption.TotalActualAmount).ToFixedStr() }, new List<int> { 3, 1 });
                }
                doc.AddColumns(new List<string> { "应收", consumption.TotalActualAmount.ToFixedStr() }, new List<int> { 3, 1 }, true);
                // Logic cannot be null inside this block, because consumption was read from it.
                if (consumption.PaidAmount > 0)
                {
                    doc.AddColumns(new List<string> { "已付", consumption.PaidAmount.ToFixedStr() }, new List<int> { 3, 1 });
                }
                // 只列出有效的支付（撤销的支付不列）
                foreach (var pay in model.Logic.Pays.Where(x => x?.Pay != null && x.Pay.IsSuccessPay))
                {
                    doc.AddColumns(new List<string> { pay.Pay.PaymentName, pay.Pay.PaidAmount.ToFixedStr() }, new List<int> { 3, 1 });
                }
            }
        }

        /// <summary>
        /// 菜品明细：名称 数量 金额
        /// </summary>
        public static void AddOrderItems(TicketDocument doc, IEnumerable<OrderItemData> items)
        {
            // The header row is always added, even when items is null, and uses the same 4:1:1
            // weights as the rows so the columns line up.
            doc.AddColumns(new List<string> { "菜品", "数量", "金额" }, new List<int> { 4, 1, 1 }, true);
            if (items == null) return;
            foreach (var item in items.Where(x => x != null))
            {
                // The spec is appended in brackets only when present, e.g. item "Noodles" with
                // spec "Large" prints "Noodles(Large)".
                var name = string.IsNullOrWhiteSpace(item.SpecName) ? item.ItemName : $"{item.ItemName}({item.SpecName})";
                // Quantity and unit are joined without a space.
                var quantity = item.Quantity.DecimalToStr() + (item.UnitName ?? string.Empty);
                doc.AddColumns(new List<string> { name, quantity, item.ItemAmount.ToFixedStr() }, new List<int> { 4, 1, 1 });
            }
        }
        #endregion

        #region 按 [Description] 打印
        private static void BuildDescribed(TicketDocument doc, object model)
        {
            // Each non-null property is handled by the first rule that matches: labelled string,
            // order item list, payment record list, other list, or nested object.
            if (model == null) return;
            foreach (var property in GetProperties(model.GetType()))
            {
                var value = property.GetValue(model);
                if (value == null) continue;
                var label = property.GetCustomAttribute<DescriptionAttribute>()?.Description;

                // Strings without [Description] are skipped. Value-type properties such as numbers
                // and dates are never printed here; only strings, collections and class-typed
                // properties are.
                if (value is string text)
                {
                    if (label != null && property.Name != nameof(BasePrintModel.OperatorName))
                    {
                        doc.AddField(label, text);
                    }
                    continue;
                }

                if (value is IEnumerable<OrderItemData> orderItems)
                {
                    if (orderItems.Any())
                    {
                        doc.AddSeparator();
                        AddOrderItems(doc, orderItems);
                    }
                    continue;
                }

                if (value is IEnumerable<BasePrintModel.PaymentRecord> payRecords)
                {
                    // Each record may add a bold total row and a payment row. The payment row is
                    // added when either the name or the amount is present, with the missing one
                    // left empty.
                    var records = payRecords.Where(x => x != null).ToList();
                    if (records.Count == 0) continue;
                    doc.AddSeparator();
                    foreach (var record in records)
                    {
                        if (!string.IsNullOrWhiteSpace(record.PayTotalAmount))
                        {
                            doc.AddColumns(new List<string> { "合计", record.PayTotalAmount }, new List<int> { 3, 1 }, true);
                        }
                        if (!string.IsNullOrWhiteSpace(record.PaymentPatternName) || !string.IsNullOrWhiteSpace(record.PayAmount))
                        {
                            doc.AddColumns(new List<string> { record.PaymentPatternName ?? string.Empty, record.PayAmount ?? string.Empty }, new List<int> { 3, 1 });
                        }
                    }
                    continue;
                }

                if (value is IEnumerable list && value is not string)
                {
                    var rows = list.Cast<object>().Where(x => x != null).ToList();
                    if (rows.Count == 0) continue;
                    doc.AddSeparator();
                    // Columns come from the first row's type: its string properties that have
                    // [Description].
                    var columns = GetProperties(rows[0].GetType())
                        .Where(x => x.PropertyType == typeof(string) && x.GetCustomAttribute<DescriptionAttribute>() != null)
                        .ToList();
                    // One to three such columns print as a table with bold description headers.
                    // The first column has weight 3 and the rest weight 2, e.g. three columns
                    // share the width 3:2:2.
                    if (columns.Count > 0 && columns.Count <= 3)
                    {
                        var weights = columns.Select((_, i) => i == 0 ? 3 : 2).ToList();
                        doc.AddColumns(columns.Select(x => x.GetCustomAttribute<DescriptionAttribute>().Description).ToList(), weights, true);
                        foreach (var row in rows)
                        {
                            doc.AddColumns(columns.Select(x => (string)x.GetValue(row) ?? string.Empty).ToList(), weights);
                        }
                    }
                    else
                    {
                        // 列数多时每项按“名称：值”逐行打印
                        foreach (var row in rows)
                        {
                            // Recursion prints each row's labelled properties, with a blank line
                            // after each row.
                            BuildDescribed(doc, row);
                            doc.AddBlank();
                        }
                    }
                    continue;
                }

                // Decided by the declared property type; the nested object's labelled strings are
                // printed inline with no separator.
                if (property.PropertyType.IsClass && property.PropertyType != typeof(string))
                {
                    // 明细对象（如还款明细）：打印其带说明的字段
                    BuildDescribed(doc, value);
                }
            }
        }

        /// <summary>
        /// Walks up to, but not including, object and inserts each type at the front. DeclaredOnly
        /// then yields each property at the level that declares it. Indexers and write-only
        /// properties are excluded because GetValue is called without arguments.
        /// </summary>
        private static IEnumerable<PropertyInfo> GetProperties(Type type)
        {
            // 基类字段在前，子类字段在后
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                .Where(x => x.CanRead && x.GetIndexParameters().Length == 0);
        }
        #endregion
    }
}
