using Newtonsoft.Json;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.GiftCard;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Member;

namespace DALLALIN.RMS.Models.ResponseModel.Member
{
    /// <summary>
    /// Physical card detail. Balance, CardTypeStr, SalesStatusStr, SalesChannelStr and
    /// GiftCardGiveConfigModel are computed on every read and are not stored.
    /// </summary>
    public class PhysicalCardDetailResponse
    {
        /// <summary>
        /// 会员卡Id
        /// </summary>
        public long CardId { get; set; }

        /// <summary>
        /// 会员Id
        /// </summary>
        public long MemberId { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 会员姓名
        /// </summary>
        public string MemberName { get; set; }

        /// <summary>
        /// 卡面号
        /// </summary>
        public string CardFaceNum { get; set; }

        /// <summary>
        /// 外部卡号
        /// </summary>
        public string ExternalCardNumber { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 是否礼品卡
        /// </summary>
        public int IsGiftCard { get; set; }
        /// <summary>
        /// 是否储值卡
        /// </summary>
        public bool IsStored { get; set; }

        /// <summary>
        ///礼品卡模板Id
        /// </summary>
        public long GiftCardTemplateId { get; set; }

        /// <summary>
        /// 类型str
        /// </summary>
        public string CardTypeStr => IsGiftCard == 1 ? "礼品卡" : "会员卡";

        /// <summary>
        /// 会员卡类型
        /// </summary>
        public long CardTypeId { get; set; }
        /// <summary>
        /// 类型 会员卡/礼品卡
        /// </summary>
        public MemberCardType Type { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        public long CardLevelId { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        public string CardLevelName { get; set; }

        /// <summary>
        /// 卡面额
        /// </summary>
        public decimal NominalFee { get; set; }

        /// <summary>
        /// 原账虚拟实体卡的余额
        /// </summary>
        public decimal Balance => SelfBalance + GiveBalance;

        /// <summary>
        /// 自营余额
        /// </summary>
        public decimal SelfBalance { get; set; }

        /// <summary>
        /// 赠送余额
        /// </summary>
        public decimal GiveBalance { get; set; }

        /// <summary>
        /// 售卡状态
        /// </summary>
        public CardSalesStatus SalesStatus { get; set; }

        /// <summary>
        /// 卡片状态
        /// </summary>
        public MemCardStatus CardStatus { get; set; }

        /// <summary>
        /// Same mapping as the list row: unsold, sold and deleted map to their classes, and every
        /// other status maps to an empty string. If a status is added here, the list row must
        /// change as well.
        /// </summary>
        public string SalesStatusClass
        {
            get
            {
                switch (SalesStatus)
                {
                    case CardSalesStatus.UnSold:
                        return "unsold";
                    case CardSalesStatus.Sold:
                        return "sold";
                    case CardSalesStatus.Deleted:
                        return "status-invalidated";
                    default:
                        return "";
                }
            }
        }
        /// <summary>
        /// Display text taken from the enum's description.
        /// </summary>
        public string SalesStatusStr => SalesStatus.GetDescription();

        /// <summary>
        /// 销售时间
        /// </summary>
        public DateTime SalesDate { get; set; }

        /// <summary>
        /// 销售渠道
        /// </summary>
        public TerminalType SalesChannel { get; set; }

        /// <summary>
        /// Display text for the sales channel, taken from the enum's description.
        /// </summary>
        public string SalesChannelStr => SalesChannel.GetDescription();

        /// <summary>
        /// 赠送配置
        /// </summary>
        public string GiveConfig { get; set; }

        /// <summary>
        /// 赠送配置
        /// </summary>
        public GiftCardGiveConfig GiftCardGiveConfigModel =>
            string.IsNullOrEmpty(GiveConfig) ? new GiftCardGiveConfig() : JsonConvert.DeserializeObject<GiftCardGiveConfig>(GiveConfig);

        /// <summary>
        /// 充值订单单号
        /// </summary>
        public string OrderNo { get; set; }
        /// <summary>
        /// 充值时间
        /// </summary>
        public DateTime OperateTime { get; set; }

        /// <summary>
        /// 来源
        /// </summary>
        public TerminalType SourceType { get; set; }
    }
}
