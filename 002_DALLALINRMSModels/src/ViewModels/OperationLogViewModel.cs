/*
 * Builds, once at type load, a fixed catalog of operation-log categories: one POS module holding
 * fourteen functions, each listing the LogOperationType values filed under it. An operation
 * belongs to a function when its numeric value, written in decimal, begins with the function's
 * numeric value, so the enum numbering alone decides the grouping. The same function and operation
 * objects are then appended to two flat static lists. They are also given their enum names as
 * serials and their parent function ids. LogModule, LogFunction and LogOperation are the three
 * levels of that tree.
 */
using DALLALIN.RMS.Common;

using System;
using System.Collections.Generic;
using System.Linq;

namespace DALLALIN.RMS.Models.ViewModels
{
    public class OperationLogHelper
    {
        /// <summary>
        /// The tree root. It holds exactly one module after the static constructor runs, and it is
        /// only exposed read-only through LogModules, although the list itself can still be changed
        /// by callers.
        /// </summary>
        private static List<LogModule> _listLogModule = new List<LogModule>();

        /// <summary>
        /// Flat lists built from the tree. They hold the same object references as the tree, so a
        /// change made through one is visible through the other.
        /// </summary>
        public static List<LogFunction> ListPosFunctions = new List<LogFunction>();
        public static List<LogOperation> ListPosOperations = new List<LogOperation>();

        /// <summary>
        /// Field initializers run first and create the empty lists. This constructor then runs
        /// once, before any static member is first used, so all three lists are filled before any
        /// caller reads them.
        /// </summary>
        static OperationLogHelper()
        {
            InitialLogModule();
        }

        /// <summary>
        /// 所有操作日志分类
        /// </summary>
        public static List<LogModule> LogModules
        {
            get { return _listLogModule; }
        }

        //初始化功能菜单
        private static void InitialLogModule()
        {
            // Functions starts as an empty list, and each function is appended in the order shown
            // below. That order is the order callers see.
            var logPOS = new LogModule
            {
                ID = 0,
                Name = LogType.POS.DisplayEnumText(),
                Serial = LogType.POS.ToString(),
                Functions =new List<LogFunction>()
            };
            // Enum.GetValues returns one entry per enum name, so two names sharing a value would
            // give duplicate entries. Distinct keeps each value once, which prevents the same
            // operation appearing twice under one function.
            LogOperationType[] listEnums = Enum.GetValues<LogOperationType>().Distinct().ToArray();

            // Operations are matched by text prefix, not by range. For example, a function valued
            // 2 would take operations valued 2, 21 and 201. An operation whose number begins with
            // more than one function's number is listed under each of those functions, as a
            // separate LogOperation object each time.
            var functionTable = new LogFunction()
            {
                ID = (int)LogFunctionType.Table,
                Name = LogFunctionType.Table.DisplayEnumText(),
                Operations = listEnums.Where(C => ((int)C).ToString().StartsWith(((int)LogFunctionType.Table).ToString()))
                .Select(t => new LogOperation
                {
                    ID = (int)t,
                    Name = t.DisplayEnumText(),
                })
                .ToList()
            };
            logPOS.Functions.Add(functionTable);

            var functionOrderDish = new LogFunction()
            {
                ID = (int)LogFunctionType.OrderDish,
                Name = LogFunctionType.OrderDish.DisplayEnumText(),
                Operations = listEnums.Where(C => ((int)C).ToString().StartsWith(((int)LogFunctionType.OrderDish).ToString()))
                .Select(t => new LogOperation
                {
                    ID = (int)t,
                    Name = t.DisplayEnumText(),
                })
                .ToList()
            };
            logPOS.Functions.Add(functionOrderDish);

            // Settle is the only function that sets ParentModuleId explicitly. It is 0 for all of
            // them anyway, by default for the rest, which matches the single module's id 0.
            var functionSettle = new LogFunction()
            {
                ID = (int)LogFunctionType.Settle,
                Name = LogFunctionType.Settle.DisplayEnumText(),
                ParentModuleId = 0,
                Operations = listEnums.Where(C => ((int)C).ToString().StartsWith(((int)LogFunctionType.Settle).ToString()))
                .Select(t => new LogOperation
                {
                    ID = (int)t,
                    Name = t.DisplayEnumText(),
                })
                .ToList()
            };
            logPOS.Functions.Add(functionSettle);

            var functionOrder = new LogFunction()
            {
                ID = (int)LogFunctionType.Order,
                Name = LogFunctionType.Order.DisplayEnumText(),
                Operations = listEnums.Where(C => ((int)C).ToString().StartsWith(((int)LogFunctionType.Order).ToString()))
                .Select(t => new LogOperation
                {
                    ID = (int)t,
                    Name = t.DisplayEnumText(),
                })
                .ToList()
            };
            logPOS.Functions.Add(functionOrder);

            var functionPrint = new LogFunction()
            {
                ID = (int)LogFunctionType.Print,
                Name = LogFunctionType.Print.DisplayEnumText(),
                Operations = listEnums.Where(C => ((int)C).ToString().StartsWith(((int)LogFunctionType.Print).ToString()))
                .Select(t => new LogOperation
                {
                    ID = (int)t,
                    Name = t.DisplayEnumText(),
                })
                .ToList()
            };
            logPOS.Functions.Add(functionPrint);

            var functionSaleOut = new LogFunction()
            {
                ID = (int)LogFunctionType.SaleOut,
                Name = LogFunctionType.SaleOut.DisplayEnumText(),
                Operations = listEnums.Where(C => ((int)C).ToString().StartsWith(((int)LogFunctionType.SaleOut).ToString()))
                .Select(t => new LogOperation
                {
                    ID = (int)t,
                    Name = t.DisplayEnumText(),
                })
                .ToList()
            };
            logPOS.Functions.Add(functionSaleOut);

            var functionBook = new LogFunction()
            {
                ID = (int)LogFunctionType.Book,
                Name = LogFunctionType.Book.DisplayEnumText(),
                Operations = listEnums.Where(C => ((int)C).ToString().StartsWith(((int)LogFunctionType.Book).ToString()))
                .Select(t => new LogOperation
                {
                    ID = (int)t,
                    Name = t.DisplayEnumText(),
                })
                .ToList()
            };
            logPOS.Functions.Add(functionBook);

            var functionDeposit = new LogFunction()
            {
                ID = (int)LogFunctionType.Deposit,
                Name = LogFunctionType.Deposit.DisplayEnumText(),
                Operations = listEnums.Where(C => ((int)C).ToString().StartsWith(((int)LogFunctionType.Deposit).ToString()))
                .Select(t => new LogOperation
                {
                    ID = (int)t,
                    Name = t.DisplayEnumText(),
                })
                .ToList()
            };
            logPOS.Functions.Add(functionDeposit);

            var functionDayResult = new LogFunction()
            {
                ID = (int)LogFunctionType.DaySettlement,
                Name = LogFunctionType.DaySettlement.DisplayEnumText(),
                Operations = listEnums.Where(C => ((int)C).ToString().StartsWith(((int)LogFunctionType.DaySettlement).ToString()))
                .Select(t => new LogOperation
                {
                    ID = (int)t,
                    Name = t.DisplayEnumText(),
                })
                .ToList()
            };
            logPOS.Functions.Add(functionDayResult);

            var functionCreditRepayment = new LogFunction()
            {
                ID = (int)LogFunctionType.CreditRepayment,
                Name = LogFunctionType.CreditRepayment.DisplayEnumText(),
                Operations = listEnums.Where(C => ((int)C).ToString().StartsWith(((int)LogFunctionType.CreditRepayment).ToString()))
                .Select(t => new LogOperation
                {
                    ID = (int)t,
                    Name = t.DisplayEnumText(),
                })
                .ToList()
            };
            logPOS.Functions.Add(functionCreditRepayment);

            var functionTakeout = new LogFunction()
            {
                ID = (int)LogFunctionType.Takeout,
                Name = LogFunctionType.Takeout.DisplayEnumText(),
                Operations = listEnums.Where(C => ((int)C).ToString().StartsWith(((int)LogFunctionType.Takeout).ToString()))
               .Select(t => new LogOperation
               {
                   ID = (int)t,
                   Name = t.DisplayEnumText(),
               })
                .ToList()
            };
            logPOS.Functions.Add(functionTakeout);

            var functionSetting = new LogFunction()
            {
                ID = (int)LogFunctionType.Setting,
                Name = LogFunctionType.Setting.DisplayEnumText(),
                Operations = listEnums.Where(C => ((int)C).ToString().StartsWith(((int)LogFunctionType.Setting).ToString()))
                .Select(t => new LogOperation
                {
                    ID = (int)t,
                    Name = t.DisplayEnumText(),
                })
                .ToList()
            };
            logPOS.Functions.Add(functionSetting);

            var functionWineSave = new LogFunction()
            {
                ID = (int)LogFunctionType.WineSave,
                Name = LogFunctionType.WineSave.DisplayEnumText(),
                Operations = listEnums.Where(C => ((int)C).ToString().StartsWith(((int)LogFunctionType.WineSave).ToString()))
                .Select(t => new LogOperation
                {
                    ID = (int)t,
                    Name = t.DisplayEnumText(),
                })
                .ToList()
            };
            logPOS.Functions.Add(functionWineSave);

            // The Other function uses the same prefix rule, so it only collects operations whose
            // numbers begin with its own value. It does not collect operations left over from the
            // functions above.
            var functionOthers = new LogFunction()
            {
                ID = (int)LogFunctionType.Other,
                Name = LogFunctionType.Other.DisplayEnumText(),
                Operations = listEnums.Where(C => ((int)C).ToString().StartsWith(((int)LogFunctionType.Other).ToString()))
                .Select(t => new LogOperation
                {
                    ID = (int)t,
                    Name = t.DisplayEnumText(),
               })
                .ToList()
            };
            logPOS.Functions.Add(functionOthers);

            // The module goes into the list before the lookup below. That is why the lookup finds
            // it by id 0.
            _listLogModule.Add(logPOS);

            var logModule = _listLogModule.FirstOrDefault(item => item.ID == 0);
            // The null and count guards mean an empty Functions list would leave both flat lists
            // empty instead of throwing.
            if (logModule != null && logModule.Functions != null && logModule.Functions.Count > 0)
            {
                // References are added before Serial is set. Because they are the same objects,
                // the serials written in the loop still show up in ListPosFunctions.
                OperationLogHelper.ListPosFunctions.AddRange(logModule.Functions);
                logModule.Functions.ForEach(item =>
                {
                    // Serial is the enum member name of the function id, for example the Table
                    // entry gets "Table". It is not the display text used for Name.
                    item.Serial = ((LogFunctionType)item.ID).ToString();
                    if (item.Operations != null && item.Operations.Count > 0)
                    {
                        // Operations from every function are appended in function order. An
                        // operation matched by several functions appears once per function, each
                        // copy with its own ParentFunctionId.
                        OperationLogHelper.ListPosOperations.AddRange(item.Operations);
                        foreach (var operation in item.Operations)
                        {
                            operation.Serial = ((LogOperationType)operation.ID).ToString();
                            // This links each operation back to the function whose prefix matched
                            // it. The operation's own id carries no separate parent field.
                            operation.ParentFunctionId = item.ID;
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// The top level of the catalog. Serial is the LogType name, and ID 0 is the one module built
    /// here.
    /// </summary>
    public class LogModule
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Serial { get; set; }

        /// <summary>
        /// Filled in creation order by InitialLogModule. Left null if a LogModule is built
        /// elsewhere without it.
        /// </summary>
        public List<LogFunction> Functions { get; set; }
    }

    /// <summary>
    /// 功能
    /// </summary>
    public class LogFunction
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Serial { get; set; }

        /// <summary>
        /// The id of the owning LogModule. All functions built here get 0.
        /// </summary>
        public int ParentModuleId { get; set; }
        /// <summary>
        /// 功能操作
        /// </summary>
        public List<LogOperation> Operations { get; set; }

    }

    /// <summary>
    /// 功能操作
    /// </summary>
    public class LogOperation
    {
        public int ID { get; set; }

        public string Name { get; set; }

        public string Serial { get; set; }

        /// <summary>
        /// The LogFunction id whose numeric prefix matched this operation's id.
        /// </summary>
        public int ParentFunctionId { get; set; }
    }
}
