using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Models;

namespace DALLALIN.RMS.Models.ParamModel.TicketOut
{
    /// <summary>
    /// 保存出品单参数入参类
    /// </summary>
    public class TicketOutSaveParamModel
    {
        /// <summary>
        /// 自增Id
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 区域Id
        /// </summary>
        public long OrgId { get; set; }
        /// <summary>
        /// 出品单Id
        /// </summary>
        public long TicketOutId { get; set; }
        /// <summary>
        /// 出品单名称
        /// </summary>
        public string TicketOutName { get; set; }
        /// <summary>
        /// 出品单类型
        /// </summary>
        public RomTicketOutType TicketOutType { get; set; }
        /// <summary>
        /// 出单单排序方式 1-按下单时间 2-按商品分类
        /// </summary>
        public int DishSortType { get; set; }
        /// <summary>
        /// 是否合并打印
        /// </summary>
        public int DishMerge { get; set; }
        /// <summary>
        /// 关联终端 0-PC台账,1-POS,2-Kiosk自助点餐机,3-ERP终端工具打印机
        /// </summary>
        public int RelatedTerminal { get; set; }
        /// <summary>
        /// 业务类型集合 1-堂食 2-外卖 3-自提
        /// </summary>
        public List<int> OrderTypeList { get; set; }
        /// <summary>
        /// 订单来源 1-店铺 2-微信小程序 3-支付宝小程序 4-外卖平台 5-企业微信
        /// </summary>
        public List<OrderSourceType> OrderSourceList { get; set; }
        /// <summary>
        /// 关联餐台 0-全部餐台，1-指定餐台
        /// </summary>
        public int RelatedDiningTable { get; set; }
        /// <summary>
        /// 商品匹配类型 0-不按套餐和规格区分 1-按套餐区分 2-按规格区分
        /// </summary>
        public int DishMappingType { get; set; }
        /// <summary>
        /// 打印商品别名 0-不启用 1-启用
        /// </summary>
        public int IsPrintDishAlias { get; set; }
        /// <summary>
        /// 是否打印菜品净含量信息 0-不启用 1-启用
        /// </summary>
        public int IsPrintNetDish { get; set; }
        /// <summary>
        /// 打印份数
        /// </summary>
        public List<TicketOutPrintConfig> RelatedTicketList { get; set; }
        /// <summary>
        /// 指定关联的餐台Ids
        /// </summary>
        public List<long> TableIds { get; set; }
        /// <summary>
        /// 指定关联的餐厅Ids
        /// </summary>
        public List<long> FloorIds { get; set; }
        /// <summary>
        /// 需要删除的台桌Id
        /// </summary>
        public List<long> RemoveTableIds { get; set; }
        /// <summary>
        /// 指定关联的商品Ids
        /// </summary>
        public List<long> DishIds { get; set; }
        /// <summary>
        /// 指定关联的饿了么商品Ids
        /// </summary>
        public List<long> EleDishIds { get; set; }
        /// <summary>
        /// 指定关联的美团商品Ids
        /// </summary>
        public List<long> MeituanDishIds { get; set; }
        /// <summary>
        /// 指定关联的菜品分类Ids
        /// </summary>
        public List<long> DishTypeIds { get; set; }
        /// <summary>
        /// 关联的请求单Ids
        /// </summary>
        public List<long> RequestIds { get; set; }
        /// <summary>
        /// 关联的终端Ids
        /// </summary>
        public List<long> TerminalIds { get; set; }
        /// <summary>
        /// 关联的打印机Ids
        /// </summary>
        public List<long> PrinterIds { get; set; }
    }
}
