/*
 * Builds a member card recharge ticket from a MemberCardRechargeResponse and works out the display
 * text that the printer list shows for each ticket-out plan. The recharge method fills a
 * FieldsPrintModel, queues it through AddTicketPrintTask and then calls BatchSaveRecord, so the
 * ticket is saved and sent in one step. FillTicketOutDisplayNames changes the BiTicketOutInfo rows
 * it is given. It reads tables and floors from DataCache and reads each plan's ticket settings
 * through GetTicketConfigs.
 */
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Print;

namespace DALLALIN.RMS.Business.Services.Print
{
    public partial class PrintService
    {
        #region 业务小票

        /// <summary>
        /// 打印会员充值小票（会员卡充值记录详情，补打充值单用）
        /// </summary>
        public async Task PrintMemberRecharge(MemberCardRechargeResponse detail)
        {
            // A null detail queues nothing and saves nothing.
            if (detail == null) return;
            var model = new FieldsPrintModel
            {
                OrgName = detail.OrgName.IsNullOrWhiteSpace() ? ShopConfig.Instance.ShopName : detail.OrgName,
                OperatorName = detail.CreateName,
            }
            .Add("单号", detail.TradeNo)
            .Add("会员姓名", detail.Name)
            .Add("手机号", detail.Mobile)
            .Add("卡号", detail.CardFaceNo)
            .Add("卡类型", detail.CardTypeName)
            .Add("充值金额", detail.RechargeTotalAmount.ToFixedStr())
            .Add("本金", detail.RechargeSelfAmount.ToFixedStr())
            .Add("赠送金额", detail.RechargeGiftAmount.ToFixedStr())
            .Add("赠送积分", detail.GiftScore > 0 ? detail.GiftScore.DecimalToStr() : string.Empty)
            .Add("赠送券", detail.GiveCouponCount > 0 ? detail.GiveCouponCount.ToString() : string.Empty)
            .Add("支付方式", detail.PaymentPatternName)
            .Add("充值时间", detail.RechargeDate.ToString("yyyy-MM-dd HH:mm:ss"));
            // AddTicketPrintTask only adds to this instance's pending list. The BatchSaveRecord
            // call right after it writes the records and starts printing; without it the ticket
            // would stay queued.
            await AddTicketPrintTask(model, PrintTicketType.PrintMemberRechargeTick);
            await BatchSaveRecord();
        }

        #endregion

        #region 打印机

        /// <summary>
        /// 出品方案的显示信息：标签（出品类型）、票据类型（类型名称*份数）、关联桌台/区域名称
        /// </summary>
        private static void FillTicketOutDisplayNames(List<BiTicketOutInfo> ticketOuts, List<BiTicketOutDetailInfo> details)
        {
            var tables = DataCache.Instance.Tables;
            var floors = DataCache.Instance.Floors;
            foreach (var ticketOut in ticketOuts)
            {
                ticketOut.Tip = ticketOut.TicketOutType.GetDescription();
                // Each configured ticket becomes its type description plus "*PrintCount", joined
                // with "、". For example, a ticket type with PrintCount 2 reads as its description
                // followed by "*2".
                ticketOut.RelatedTicketTypeName = string.Join("、", GetTicketConfigs(ticketOut).Select(x => ((PrintTicketType)x.TicketType).GetDescription() + $"*{x.PrintCount}"));
                var dataIds = details.Where(x => x.TicketOutId == ticketOut.TicketOutId);
                // Each mode uses only the details of the matching DataType for this plan. Any
                // other RelatedDiningTable value falls through to the all-tables text.
                if (ticketOut.RelatedDiningTable == (int)RelatedDiningTable.Table)
                {
                    var tableIds = dataIds.Where(x => x.DataType == (int)DataType.Table).Select(x => x.DataId).ToList();
                    ticketOut.RelatedTableName = string.Join("、", tables.Where(x => tableIds.Contains(x.DiningTableId)).Select(x => x.TableName));
                }
                else if (ticketOut.RelatedDiningTable == (int)RelatedDiningTable.DiningHall)
                {
                    var floorIds = dataIds.Where(x => x.DataType == (int)DataType.Floor).Select(x => x.DataId).ToList();
                    ticketOut.RelatedTableName = string.Join("、", floors.Where(x => floorIds.Contains(x.FloorId)).Select(x => x.FloorName));
                }
                else
                {
                    ticketOut.RelatedTableName = "全部桌台";
                }
            }
        }

        #endregion
    }
}
