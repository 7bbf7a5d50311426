using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using MessagePack;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DALLALIN.RMS.Models.ViewModels.DaySettlement
{
    /// <summary>
    /// 日结计算产生的数据 返回前端页面数据
    /// </summary>
    public class DaySettlementResultViewModel
    {
        /// <summary>
        /// 操作员Id
        /// </summary>
        public long OperatorId { get; set; }
        /// <summary>
        /// 操作员工号
        /// </summary>
        public string OperatorSerial { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string OperatorName { get; set; }
        /// <summary>
        /// 日结方式（1 按营业时段，2 按营业日）
        /// </summary>
        public int DaySettlementMode { get; set; }
        /// <summary>
        /// 日结日期
        /// </summary>
        public DateTime BusinessDate { get; set; }
        /// <summary>
        /// 数据开始时间
        /// </summary>
        public DateTime BeginTime { get; set; }
        /// <summary>
        /// 数据结束时间
        /// </summary>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 未结账单
        /// </summary>
        public int NotSettledOrderNum { get; set; }
        /// <summary>
        /// 已结账单
        /// </summary>
        public int SettledOrderNum { get; set; }
        /// <summary>
        /// 是否离线
        /// </summary>
        public bool IsOffline { get; set; }
        /// <summary>
        /// 日结时间
        /// </summary>
        public DateTime DaySettlementTime { get; set; }
        /// <summary>
        /// 收款统计（含流水信息）
        /// </summary>
        [CompareIgnore]
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        [IgnoreMember]
        public DaySettlementPayDataViewModel PayData { get; set; } = new DaySettlementPayDataViewModel();
        /// <summary>
        /// 经营统计
        /// </summary>
        [CompareIgnore]
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        [IgnoreMember]
        public DaySettlementBusinessDataViewModel BusinessData { get; set; } = new DaySettlementBusinessDataViewModel();
        /// <summary>
        /// 出品统计
        /// </summary>
        [CompareIgnore]
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        [IgnoreMember]
        public DaySettlementSaleDataViewModel SaleDishData { get; set; } = new DaySettlementSaleDataViewModel();

        /// <summary>
        /// 线上记录-会员账户
        /// </summary> 
        [CompareIgnore]
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        [IgnoreMember]
        public DaySettlementOnlineRecord.DaySettlementMemberDataRecord MemberData { get; set; } = new DaySettlementOnlineRecord.DaySettlementMemberDataRecord() { };

        /// <summary>
        /// 外卖账单
        /// </summary> 
        [CompareIgnore]
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        [IgnoreMember]
        public List<DaySettlementThirdTakeoutOrderReocrd> ThirdTakeoutOrderDatas { get; set; } = new List<DaySettlementThirdTakeoutOrderReocrd>();

        /// <summary>
        /// 团购券
        /// </summary> 
        [CompareIgnore]
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        [IgnoreMember]
        public List<DaySettlementGroupCouponRecord> GroupCouponDatas { get; set; } = new List<DaySettlementGroupCouponRecord>();

        /// <summary>
        /// 赊销统计
        /// </summary>
        [CompareIgnore]
        [JsonIgnore]
        [System.Text.Json.Serialization.JsonIgnore]
        [IgnoreMember]
        public DaySettlementOnlineRecord.DaySettlementCreditDataRecord CreditData { get; set; } = new DaySettlementOnlineRecord.DaySettlementCreditDataRecord() { };


        /// <summary>
        /// 记录类信息
        /// </summary>
        public DaySettlementDataRecord DataRecord { get; set; } = new DaySettlementDataRecord();

    }

    /// <summary>
    /// 记录类统计部分
    /// </summary>
    public class DaySettlementDataRecord
    {
        /// <summary>
        /// 账单记录
        /// </summary>
        public List<DaySettlementOrderRecord> OrderRecords { get; set; } = new List<DaySettlementOrderRecord>();
        /// <summary>
        /// 优惠流水记录
        /// </summary>
        public List<DaySettlementPromoRecord> PromoRecords { get; set; } = new List<DaySettlementPromoRecord>();
        /// <summary>
        /// 菜品明细记录
        /// </summary> 
        public List<DaySettlementDishRecord> DishRecords { get; set; } = new List<DaySettlementDishRecord>();
        /// <summary>
        /// 异常和冲单记录
        /// </summary> 
        public List<DaySettlementExceptionRecord> ExceptionRecords { get; set; } = new List<DaySettlementExceptionRecord>();
        /// <summary>
        /// 线上记录
        /// </summary> 
        public DaySettlementOnlineRecord OnlineRecord { get; set; } = new DaySettlementOnlineRecord();
        /// <summary>
        /// 本地计算的支付流水
        /// </summary> 
        public List<DaySettlementPayRecord> LocalPayDataRecords { get; set; } = new List<DaySettlementPayRecord>();
        /// <summary>
        /// 本地计算的跨日赊销还款记录
        /// </summary>
        public List<DaySettlementCrossDayRepaymentRecord> CrossDayRepaymentRecords { get; set; } = new List<DaySettlementCrossDayRepaymentRecord>();
        /// <summary>
        /// 本次计算的外卖账单列表
        /// </summary>
        public List<DaySettlementThirdTakeoutOrderReocrd> ThirdTakeoutOrderReocrds { get; set; } = new List<DaySettlementThirdTakeoutOrderReocrd>();
        /// <summary>
        /// 本次计算的团购券列表
        /// </summary>
        public List<DaySettlementGroupCouponRecord> GroupCouponReocrds { get; set; } = new List<DaySettlementGroupCouponRecord>();
    }

}
