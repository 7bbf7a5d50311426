using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;

namespace DALLALIN.RMS.Models.ViewModels.Consumption
{
    /// <summary>
    /// Request to open an order at a table. Unset numeric IDs default to zero, and the order
    /// source, property type and order type fall back to the defaults declared below unless the
    /// caller overrides them.
    /// </summary>
    public class AddOrderVModel
    {
        /// <summary>
        /// 桌台id
        /// </summary>
        public long TableId { get; set; }
        /// <summary>
        /// 用餐人数
        /// </summary>
        public int PeopleNum { get; set; }
        /// <summary>
        /// 桌台备注1
        /// </summary>
        public string TableRemark { get; set; }
        /// <summary>
        /// 桌台备注2
        /// </summary>
        public string TableRemarkExtra { get; set; }
        /// <summary>
        /// 服务员id
        /// </summary>
        public long WaiterId { get; set; }
        /// <summary>
        /// 营业时间段id
        /// </summary>
        public long BusinessTimespanId { get; set; }

        /// <summary>
        /// 授权ID
        /// </summary>
        public long AuthId { get; set; }

        /// <summary>
        /// 桌台卡号
        /// </summary>
        public string TableCardNo { get; set; }
        /// <summary>
        /// 创建订单的员工id
        /// </summary>
        public long CreateBy { get; set; }
        /// <summary>
        /// 会员卡
        /// </summary>
        public CardDetailVModel? MemberCard { get; set; }

        /// <summary>
        /// 宴席桌数
        /// </summary>
        public int BanquetNum { get; set; }

        /// <summary>
        /// 宴席类型
        /// </summary>
        public long BanquetTypeId { get; set; }

        /// <summary>
        /// 宴席类型名称
        /// </summary>
        public string BanquetTypeName { get; set; }
        /// <summary>
        /// 是否宴席
        /// </summary>
        public bool IsBanquet { get; set; }

        /// <summary>
        /// 是否拼单
        /// </summary>
        public bool TableShare { get; set; }


        /// <summary>
        /// 订单来源
        /// </summary>
        public OrderSourceType OrderSource { get; set; } = OrderSourceType.Remote;

        /// <summary>
        /// Zero when the order is not opened from a pre-ordered menu.
        /// </summary>
        public long PreOrderMenuId { get; set; }

        /// <summary>
        /// Defaults to Normal so callers that never set it still create an ordinary order.
        /// </summary>
        public OrderPropertyType PropertyType { get; set; } = OrderPropertyType.Normal;

        /// <summary>
        /// Defaults to Unknow, so a caller that leaves it unset sends the unknown type rather than
        /// a concrete order type.
        /// </summary>
        public OrderType OrderType { get; set; } = OrderType.Unknow;

        public string OrderRemark { get; set; }

        /// <summary>
        /// How the member identified themselves; it is only meaningful when MemberCard is set.
        /// </summary>
        public MemberLoginType LoginType { get; set; }
        /// <summary>
        /// 前端是否已校验会员手机号是否有换卡信息
        /// </summary>
        public bool HasMemberChecked { get; set; }

        
    }

    /// <summary>
    /// Request to move an order to another table. It repeats the table, banquet and staff fields of
    /// AddOrderVModel but has no member, source or order type fields, so those are not changed by a
    /// move.
    /// </summary>
    public class ChangeOrderVModel
    {
        /// <summary>
        /// 桌台id
        /// </summary>
        public long TableId { get; set; }
        /// <summary>
        /// 换台人数
        /// </summary>
        public int PeopleNum { get; set; }
        /// <summary>
        /// 桌台备注1
        /// </summary>
        public string TableRemark { get; set; }
        /// <summary>
        /// 桌台备注2
        /// </summary>
        public string TableRemarkExtra { get; set; }
        /// <summary>
        /// 服务员id
        /// </summary>
        public long WaiterId { get; set; }
        /// <summary>
        /// 营业时间段id
        /// </summary>
        public long BusinessTimespanId { get; set; }

        /// <summary>
        /// 授权ID
        /// </summary>
        public long AuthId { get; set; }

        /// <summary>
        /// 桌台卡号
        /// </summary>
        public string TableCardNo { get; set; }


        /// <summary>
        /// 宴席桌数
        /// </summary>
        public int BanquetNum { get; set; }

        /// <summary>
        /// 宴席类型
        /// </summary>
        public long BanquetTypeId { get; set; }

        /// <summary>
        /// 宴席类型名称
        /// </summary>
        public string BanquetTypeName { get; set; }
        /// <summary>
        /// 是否宴席
        /// </summary>
        public bool IsBanquet { get; set; }
    }


}
