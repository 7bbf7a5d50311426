using System;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.Expiry
{
    /// <summary>
    /// Expiry-managed material with its shelf-life rules. Times are stored in UTC, so convert them
    /// before showing store-local dates. StatusCode 1 means soft-deleted.
    /// </summary>
    public class ExpiryMaterialView
    {
        /// <summary>
        /// id
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 组织id（品牌租户id）
        /// </summary>
        public long OrgId { get; set; }
        /// <summary>
        /// 物料id
        /// </summary>
        public long MaterialId { get; set; }
        /// <summary>
        /// 物料名称 / 菜品名称
        /// </summary>
        public string MaterialName { get; set; }
        /// <summary>
        /// 助记码
        /// </summary>
        public string MnemonicCode { get; set; }
        /// <summary>
        /// 物料类型id
        /// </summary>
        public long MaterialTypeId { get; set; }
        /// <summary>
        /// 创建来源
        /// </summary>
        public int CreatedSource { get; set; }
        /// <summary>
        /// 创建人机构id
        /// </summary>
        public long CreatedOrg { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public long CreatedBy { get; set; }
        /// <summary>
        /// 创建时间（UTC时间）
        /// </summary>
        public DateTime CreatedOn { get; set; }
        /// <summary>
        /// 最后修改人
        /// </summary>
        public long ModifiedBy { get; set; }
        /// <summary>
        /// 最后修改时间（UTC时间）
        /// </summary>
        public DateTime ModifiedOn { get; set; }
        /// <summary>
        /// 状态码：0 正常, 1 已删除
        /// </summary>
        public int StatusCode { get; set; }
        /// <summary>
        /// 时间戳
        /// </summary>
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// 创建人名称
        /// </summary>
        public string CreatedName { get; set; }
        /// <summary>
        /// 修改人名称
        /// </summary>
        public string ModifiedName { get; set; }
        /// <summary>
        /// 菜品类型名称
        /// </summary>
        public string MaterialTypeName { get; set; }
        /// <summary>
        /// 原料保质期规则 data
        /// </summary>
        public List<MaterialRule> MaterialRules { get; set; }
    }
    /// <summary>
    /// Binds one shelf-life rule to a material. A material may carry several rules, each with its
    /// own expiry and warning durations and their unit types.
    /// </summary>
    public class MaterialRule
    {
        /// <summary>
        /// 物料规则id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 组织id（品牌租户id）
        /// </summary>
        public long OrgId { get; set; }
        /// <summary>
        /// 物料id
        /// </summary>
        public long MaterialId { get; set; }

        /// <summary>
        /// 保质期规则 id
        /// </summary>
        public long RuleId { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string RuleName { get; set; }
        /// <summary>
        /// 保质期时长
        /// </summary>
        public int ExpiryTime { get; set; }

        /// <summary>
        /// 保质期时长类型
        /// </summary>
        public int ExpiryTimeType { get; set; }

        /// <summary>
        /// 临期提醒时长
        /// </summary>
        public int WarningTime { get; set; }

        /// <summary>
        /// 临期提醒时长类型
        /// </summary>
        public int WarningTimeType { get; set; }
        /// <summary>
        /// 是否自定义名称
        /// </summary>
        public int IsCustomName { get; set; }
        /// <summary>
        /// 自定义-保质期
        /// </summary>
        public string CustomShelfLife { get; set; }
        /// <summary>
        /// 自定义-过期时间
        /// </summary>
        public string CustomExpiryTime { get; set; }
       
    }
}
