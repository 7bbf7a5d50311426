/*
 * Nested data types hold a page's selection state: a material type owns a list of material rules,
 * and each rule carries a checked flag, expiry and warning durations, and a list of print tips.
 * The only computed member is whether every rule in a type is checked.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Expiry;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Business.Services.Expiry;
using DALLALIN.RMS.Business.Services.Print;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ParamModel.Expiry;
using DALLALIN.RMS.Models.ResponseModel.Expiry;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.CommonDialog;
using static DALLALIN.RMS.POS.Pages.Login;
using DALLALIN.RMS.POS.Pages.Print;
using DALLALIN.RMS.POS.WinForms;
using DALLALIN.RMS.POS.WinForms.Controls;
using DALLALIN.RMS.Print;
using DALLALIN.RMS.Print.PrintModel;
using DALLALIN.RMS.Print.Tool;
using SqlSugar;
using System.Drawing.Imaging; 

namespace DALLALIN.RMS.POS.Pages.Expiry.ExpiryPrint
{
    public partial class ExpiryPrintPage : BasePage
    {
        private class MaterialType
        {
            public long MaterialTypeId { get; set; }
            public string MaterialTypeName { get; set; }
            /// <summary>
            /// Stored separately from MaterialRules; nothing here recomputes it when a rule's
            /// IsChecked changes.
            /// </summary>
            public int CheckedCount { get; set; }

            public bool IsSelect { get; set; }
            /// <summary>
            /// Starts as an empty list, so IsCheckedAll can run before any rules are added.
            /// </summary>
            public List<MaterialRule> MaterialRules { get; set; } = new();
            /// <summary>
            /// True when no rule is unchecked, so an empty list yields true; with three rules and
            /// one unchecked it is false.
            /// </summary>
            public bool IsCheckedAll => MaterialRules.Exists(x => x.IsChecked == false) == false;
        }

        private class Rule
        {
            public long RuleId { get; set; }
            public string RuleName { get; set; }
            public bool IsChecked { get; set; }
        }

        private class MaterialRule
        {
            /// <summary>
            /// Matches MaterialType.MaterialTypeId, which ties a rule back to its group.
            /// </summary>
            public long MaterialTypeId { get; set; }
            public long MaterialRuleId { get; set; }
            public long MaterialId { get; set; }
            public string MaterialName { get; set; }
            public long RuleId { get; set; }
            public string RuleNameStr { get; set; }
            public string RuleName { get; set; }
            /// <summary>
            /// Read together with ExpiryTimeType, which gives the unit of this number; WarningTime
            /// pairs with WarningTimeType the same way.
            /// </summary>
            public int ExpiryTime { get; set; }
            public ExpiryTimeType ExpiryTimeType { get; set; }
            public int WarningTime { get; set; }
            public WarningTimeType WarningTimeType { get; set; }
            public bool IsChecked { get; set; }
            public List<PrintTip> PrintTips { get; set; } = [];
        }


        /// <summary>
        /// Pairs an expired flag with a count.
        /// </summary>
        private class PrintTip
        {
            public bool IsExpired { get; set; }
            public int Count { get; set; }
        }
    }
}
