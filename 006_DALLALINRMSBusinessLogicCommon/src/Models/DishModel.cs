using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.BusinessLogicCommon.Models;

/// <summary>
/// 菜品（由 BiDishInfo 同名属性复制）
/// </summary>
public class DishModel
{
    /// <summary>
    /// 菜品Id
    /// </summary>
    public long DishId { get; set; }

    /// <summary>
    /// 类别Id
    /// </summary>
    public long DishTypeId { get; set; }

    /// <summary>
    /// 菜品编号
    /// </summary>
    public string DishSerial { get; set; }

    /// <summary>
    /// 菜品名称
    /// </summary>
    public string DishName { get; set; }

    /// <summary>
    /// 菜品别名
    /// </summary>
    public string DishAlias { get; set; }

    /// <summary>
    /// 助记码
    /// </summary>
    public string MnemonicCode { get; set; }

    /// <summary>
    /// 图片地址
    /// </summary>
    public string ImageUrl { get; set; }

    /// <summary>
    /// 菜品描述
    /// </summary>
    public string DishDescription { get; set; }

    /// <summary>
    /// 是否需确认重量
    /// </summary>
    public int IsConfirmWeight { get; set; }

    /// <summary>
    /// 保质期
    /// </summary>
    public string ShelfLife { get; set; }

    /// <summary>
    /// 菜品属性（1.单品 11.规格单品 21.套餐 22.自选套餐 23.规格套餐）
    /// </summary>
    public DishPropertyType DishProperty { get; set; }

    /// <summary>
    /// 缩略图地址
    /// </summary>
    public string ThumbnailImageUrl { get; set; }

    /// <summary>
    /// 是否当前时价菜（0-不是 1-是）
    /// </summary>
    public int IsCurrentPrice { get; set; }

    /// <summary>
    /// 是否临时菜品（0-不是 1-是）
    /// </summary>
    public int IsTemporary { get; set; }

    /// <summary>
    /// 是否打包盒菜品（0-不是 1-是）
    /// </summary>
    public int IsPackingBoxDish { get; set; }

    /// <summary>
    /// 是否餐位费菜品（0-不是 1-是）
    /// </summary>
    public int IsFeedingDish { get; set; }

    /// <summary>
    /// 是否修改数量（0-不能修改菜品数量 1-可以修改）
    /// </summary>
    public int IsModifyNum { get; set; }

    /// <summary>
    /// 套餐价格分摊方式（菜品资料 package_price_share）
    /// </summary>
    public int PackagePriceShare { get; set; }

    /// <summary>
    /// 是否多规格多主菜（一品多吃：菜品资料 IsEatMore 与 EatMoreType 均为 1）
    /// </summary>
    public bool IsMultiMainDish { get; set; }

    /// <summary>
    /// 是否启用（0-停用 1-启用）
    /// </summary>
    public int IsEnable { get; set; }

    /// <summary>
    /// 排序
    /// </summary>
    public int SortIndex { get; set; }

    /// <summary>
    /// 是否可混吃（0-否 1-是）
    /// </summary>
    public int IsAllowedMixDish { get; set; }

    /// <summary>
    /// 菜品扩展配置（菜品资料 ExtraConfigJson 解析）
    /// </summary>
    public DishConfigVModel Config { get; set; } = new DishConfigVModel();
}
