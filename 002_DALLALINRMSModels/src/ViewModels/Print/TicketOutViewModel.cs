using System.Collections.Generic;
using DALLALIN.RMS.BusinessLogicCommon.Enums;

namespace DALLALIN.RMS.Models.ViewModels.Print;

public class TicketOutViewModel
{
    public long Id { get; set; }

    public long OrgId { get; set; }

    public long TicketOutId { get; set; }

    public string TicketOutName { get; set; }

    public RomTicketOutType TicketOutType { get; set; }

    /// <summary>
    /// 关联订单类型列表（#-#-#）
    /// </summary>
    public string OrderTypeList { get; set; }

    /// <summary>
    /// 关联订单来源列表
    /// </summary>
    public string OrderSourceList { get; set; }

    /// <summary>
    /// 菜品排序方式  1 按点菜顺序升序、2 按出品顺序升序
    /// </summary>
    public int DishSortType { get; set; }

    /// <summary>
    /// 是否菜品合并 1 合并相同菜品
    /// </summary>
    public int DishMerge { get; set; }

    /// <summary>
    /// 关联终端
    /// </summary>
    public int RelatedTerminal { get; set; }

    /// <summary>
    /// 关联餐桌
    /// </summary>
    public int RelatedDiningTable { get; set; }

    /// <summary>
    /// 菜品对应方式 1 总单按大类匹配 2 总单按小类匹配 3 总单菜品匹配、4 分单按大类匹配、5 分单按小类匹配、6 分单菜品匹配
    /// </summary>
    public int DishMappingType { get; set; }

    /// <summary>
    /// 是否打印菜品别名
    /// </summary>
    public int IsPrintDishAlias { get; set; }

    /// <summary>
    /// Only 1 reads as true; the setter stores 1 or 0.
    /// </summary>
    public bool IsPrintDishAliasValue
    {
        get { return IsPrintDishAlias == 1; }
        set { IsPrintDishAlias = value ? 1 : 0; }
    }

    public int IsPrintNetDish { get; set; }
    /// <summary>
    /// Same 1/0 mapping as the alias flag.
    /// </summary>
    public bool IsPrintNetDishValue
    {
        get { return IsPrintNetDish == 1; }
        set { IsPrintNetDish = value ? 1 : 0; }
    }

    /// <summary>
    /// 关联菜品字符串
    /// </summary>
    public string RelatedDishName { get; set; }

    /// <summary>
    /// 关联菜品分类字符串
    /// </summary>
    public string RelatedDishTypeName { get; set; }

    /// <summary>
    /// 关联点菜做法字符串
    /// </summary>
    public string RelatedRequestName { get; set; }


    /// <summary>
    /// 关联记录桌台
    /// </summary>
    public string RelatedTableName { get; set; }

    /// <summary>
    /// 排除记录桌台
    /// </summary>
    public string RemoveTableName { get; set; }

    /// <summary>
    /// 关联记录区域
    /// </summary>
    public string RelatedFloorName { get; set; }

    public string RelatedTicketTypeName { get; set; }
    public string RelatedTerminalName { get; set; }
    /// <summary>
    /// 关联打印机
    /// </summary>
    public string RelatedPrinterName { get; set; }

    /// <summary>
    /// 关联订单来源
    /// </summary>
    public string RelatedOrderSourceTypeName { get; set; }
    /// <summary>
    /// 关联订单类型
    /// </summary>
    public string RelatedOrderTypeName { get; set; }

    public bool IsChecked { get; set; }

    /// <summary>
    /// 是否可修改
    /// </summary>
    public bool CanChecked { get; set; }

    /// <summary>
    /// 关联菜品ID
    /// </summary>
    public List<long> RelatedDishIds { get; set; } = new List<long>();

    /// <summary>
    /// 关联桌台Id
    /// </summary>
    public List<long> RelatedTableIds { get; set; } = new List<long>();


    /// <summary>
    /// Tables listed here are excluded, the counterpart of RelatedTableIds.
    /// </summary>
    public List<long> RemoveTableIds { get; set; } = new List<long>();

    /// <summary>
    /// 关联区域Id
    /// </summary>
    public List<long> RelatedFloorIds { get; set; } = new List<long>();
    /// <summary>
    /// 关联菜品分类ID
    /// </summary>
    public List<long> RelatedDishTypeIds { get; set; } = new List<long>();
    /// <summary>
    /// 关联点菜做法ID
    /// </summary>
    public List<long> RelatedRequestIds { get; set; } = new List<long>();

    /// <summary>
    /// 关联终端
    /// </summary>
    public List<long> RelatedTerminalIds { get; set; } = new List<long>();
    /// <summary>
    /// 关联打印机ID
    /// </summary>
    public List<long> RelatedPrinterIds { get; set; } = new List<long>();

    /// <summary>
    /// 关联订单来源
    /// </summary>
    public List<OrderSourceType> RelatedOrderSourceTypes { get; set; } = new List<OrderSourceType>();
    /// <summary>
    /// 关联订单类型
    /// </summary>
    public List<OrderType> RelatedOrderTypes { get; set; } = new List<OrderType>();


    /// <summary>
    /// Label by ticket output type; any other type gives an empty string.
    /// </summary>
    public string Tip
    {
        get
        {
            switch (TicketOutType)
            {
                case RomTicketOutType.FrontTicket:
                    return "楼面打印";
                case RomTicketOutType.KitchenTicket:
                    return "后厨打印";
                case RomTicketOutType.SingleTicket:
                    return "标签打印";
            }
            return "";
        }
    }

    /// <summary>
    /// 小票标题列表
    /// </summary>
    public List<string> TipTitleList { get; set; } = new List<string>();

    public List<DALLALIN.RMS.BusinessLogicCommon.Models.TicketOutPrintConfig> TicketConfigs { get; set; } = new List<DALLALIN.RMS.BusinessLogicCommon.Models.TicketOutPrintConfig>();
}
