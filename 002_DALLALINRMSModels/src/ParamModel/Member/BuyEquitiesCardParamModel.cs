using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Models.ParamModel.Member
{
    /// <summary>
    /// 购买权益卡入参
    /// </summary>
    public class BuyEquitiesCardParamModel : BasePaymentParamModel
    {
        /// <summary>
        /// 会员卡Id
        /// </summary>
        public long CardId { get; set; }
        /// <summary>
        /// 权益卡ID
        /// </summary>
        public long EquitiesCardId { get; set; }
        /// <summary>
        /// 权益卡名称
        /// </summary>
        public string EquitiesCardName { get; set; }
        /// <summary>
        /// 档位ID
        /// </summary>
        public long GearPositionId { get; set; }
        /// <summary>
        /// 档位名称
        /// </summary>
        public string GearPositionName { get; set; }
        /// <summary>
        /// 开卡标价
        /// </summary>
        public decimal InvoiceAmount { get; set; }
        /// <summary>
        /// 实收金额
        /// </summary>
        public decimal PaidIncomeAmount { get; set; }
        /// <summary>
        /// 销售人ID
        /// </summary>
        public long SalerId { get; set; }
        /// <summary>
        /// 操作人ID
        /// </summary>
        public long StaffId { get; set; }
    }
}
