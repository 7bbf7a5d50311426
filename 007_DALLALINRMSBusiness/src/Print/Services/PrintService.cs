/*
 * Queues tickets for printing, saves them as print records, hands them to printers, and keeps the
 * local printer tables in step after cloud changes. Callers add one or more tickets with
 * AddTicketPrintTask. It finds target printers through GetTargetPrinters and GetTicketConfigs and
 * collects records in the per-instance printTasks list. BatchSaveRecord then writes the whole
 * batch in one transaction, starts printing for printers that IsHandledPrinter accepts and passes
 * the rest to NoticePrintAction. The business ticket methods all follow this add-then-save order.
 * The printer methods write to the local database and drop the matching DataCache entries after a
 * write succeeds.
 */
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ResponseModel.Coupon;
using DALLALIN.RMS.Models.ResponseModel.Member;
using DALLALIN.RMS.Models.ViewModels.Print;
using DALLALIN.RMS.Print;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services.Print
{
    /// <summary>
    /// 打印服务：组装小票、加入打印任务（批量保存为打印记录后由打印任务服务打印），打印机的本地维护
    /// </summary>
    public partial class PrintService : PrintBaseService
    {
        #region 属性
        /// <summary>
        /// 打印异常通知（参数为出错的打印机），返回是否通知成功
        /// </summary>
        public static Func<List<BiPrinterInfo>, bool> NoticePrintAction { get; set; }

        /// <summary>
        /// 操作时间（同一批打印记录的操作时间相同，打印记录页按它分组）
        /// </summary>
        public DateTime OpertionOn { get; set; } = DateTime.Now;

        /// <summary>
        /// 待保存的打印任务
        /// </summary>
        private readonly List<PrintTaskItem> printTasks = new List<PrintTaskItem>();

        /// <summary>
        /// One entry per target printer: a header record, one PosPrintRecordInfo per copy to print,
        /// and one dish record per distinct dish on the ticket. BatchSaveRecord inserts each of the
        /// three kinds from all entries together.
        /// </summary>
        private class PrintTaskItem
        {
            public PosPrintOrderRecordInfo OrderRecord { get; set; }
            /// <summary>
            /// Records stays empty when no printer was found, so only the header is saved for that
            /// entry.
            /// </summary>
            public List<PosPrintRecordInfo> Records { get; set; } = new List<PosPrintRecordInfo>();
            public List<PosPrintOrderDishRecordInfo> DishRecords { get; set; } = new List<PosPrintOrderDishRecordInfo>();
        }
        #endregion

        #region 打印任务
        /// <summary>
        /// 添加小票打印任务（只加入本次的待保存列表，调用 BatchSaveRecord 后才保存并打印）
        /// </summary>
        /// <param name="model">打印数据模型</param>
        /// <param name="ticketType">小票类型</param>
        /// <param name="isRepair">是否补打</param>
        /// <param name="repairTitle">补打标记，打印在标题下</param>
        /// <param name="ticketOutVModel">指定出品方案（为空时按小票类型匹配出品方案）</param>
        /// <param name="printerId">指定打印机（大于0时只打印到该打印机）</param>
        /// <param name="printCount">打印份数</param>
        public async Task AddTicketPrintTask<T>(T model, PrintTicketType ticketType, bool isRepair = false, string repairTitle = "", TicketOutVModel ticketOutVModel = null, long printerId = 0, int printCount = 1) where T : class
        {
            // A null model throws. Models that are not a BasePrintModel are still accepted but are
            // built without filling shop and operator.
            if (model == null) throw new ArgumentNullException(nameof(model));
            // Shop and operator are filled before building and serialising, so both the document
            // and PrintModelData carry them.
            if (model is BasePrintModel printModel) FillShopAndOperator(printModel);
            // The repair title reaches the document only when isRepair is true. OpertionOn gives
            // every ticket from this service instance the same operation time.
            var document = TicketContentBuilder.Build(model, ticketType, isRepair ? repairTitle : string.Empty, OpertionOn);
            var targets = await GetTargetPrinters(ticketType, ticketOutVModel, printerId, printCount);
            var orderModel = model as PrintOrderModel;
            var user = ServiceContext.Current?.User;
            // The model and the document are serialised once, and the same strings go into every
            // target's header record.
            var content = JsonConvert.SerializeObject(model);
            var documentJson = JsonConvert.SerializeObject(document);
            // now stamps the created, modified and print times of all records from this call; the
            // operation time stays OpertionOn.
            var now = DateTime.Now;

            // With no target the ticket is still recorded. The placeholder (null, 1, null) gives a
            // header with Anomaly status and an error message, but no per-copy records.
            if (targets.Count == 0)
            {
                // 没有可用的打印机：仍记下打印记录，状态为异常，打印记录页可以看到并补打
                LogUtil.Warn(printerId > 0 ? $"小票[{ticketType.GetDescription()}]指定的打印机不可用：{printerId}" : $"小票[{ticketType.GetDescription()}]没有配置可用的打印机");
                targets.Add((null, 1, null));
            }

            foreach (var (printer, count, ticketOut) in targets)
            {
                // Order fields are read from a PrintOrderModel and fall back to 0 or empty for
                // other models. DishJson keeps only Id, ItemName, SpecName and Quantity of each
                // item. Each header gets a new SnowFlake ID, which its per-copy and dish records
                // point to.
                var orderRecord = new PosPrintOrderRecordInfo
                {
                    PrintOrderRecordId = SnowFlakeUtil.GetId(),
                    OrderId = orderModel?.OrderModel?.Order?.Id ?? 0,
                    SerialNumber = orderModel?.Logic?.Consumption?.SerialNumber ?? string.Empty,
                    Title = document.Title,
                    OrderType = (int)(orderModel?.Logic?.Consumption?.OrderType ?? 0),
                    PrinterId = printer?.PrinterId ?? 0,
                    PrinterName = printer?.PrinterName ?? string.Empty,
                    TicketOutId = ticketOut?.TicketOutId ?? 0,
                    TicketOutName = ticketOut?.TicketOutName ?? string.Empty,
                    PrintContent = documentJson,
                    PrintTicketStyle = string.Empty,
                    PrintModelData = content,
                    DishJson = orderModel?.OrderModel?.OrderItems == null ? string.Empty : JsonConvert.SerializeObject(orderModel.OrderModel.OrderItems.Select(x => new { x.Id, x.ItemName, x.SpecName, x.Quantity })),
                    PrintStatus = (int)(printer == null ? PrintStatusEnum.Anomaly : PrintStatusEnum.WaitPrint),
                    PrintErrorMsg = printer == null ? (printerId > 0 ? "指定的打印机不存在或已停用" : "未配置打印机") : string.Empty,
                    IsManualRepair = isRepair ? 1 : 0,
                    PrintTicketType = (int)ticketType,
                    OperationBy = user?.StaffId ?? 0,
                    OperationOn = OpertionOn,
                    OperationSource = 2,
                    CreatedOrg = ShopConfig.Instance.OrgId,
                    CreatedBy = user?.StaffId ?? 0,
                    CreatedOn = now,
                    ModifiedBy = user?.StaffId ?? 0,
                    ModifiedOn = now,
                    StatusCode = 1,
                };
                var item = new PrintTaskItem { OrderRecord = orderRecord };
                if (printer != null)
                {
                    // A count of 0 or less still gives one copy.
                    for (int i = 0; i < Math.Max(1, count); i++)
                    {
                        item.Records.Add(NewPrintRecord(orderRecord, printer, now));
                    }
                }
                if (orderModel?.OrderModel?.OrderItems != null)
                {
                    // Example: order lines with Ids 11 and 12 for ItemId 5 give one dish record
                    // with DishId 5, OrderDishIds "11,12" and the first line's name. Null lines
                    // are skipped.
                    foreach (var group in orderModel.OrderModel.OrderItems.Where(x => x != null).GroupBy(x => x.ItemId))
                    {
                        item.DishRecords.Add(new PosPrintOrderDishRecordInfo
                        {
                            PrintDishRecordId = SnowFlakeUtil.GetId(),
                            PrintOrderRecordId = orderRecord.PrintOrderRecordId,
                            OrderId = orderRecord.OrderId,
                            DishId = group.Key,
                            OrderDishIds = string.Join(",", group.Select(x => x.Id)),
                            DishName = group.First().ItemName,
                            CreatedOrg = orderRecord.CreatedOrg,
                            CreatedBy = orderRecord.CreatedBy,
                            CreatedOn = now,
                            ModifiedBy = orderRecord.ModifiedBy,
                            ModifiedOn = now,
                            StatusCode = 1,
                        });
                    }
                }
                // Nothing is written yet; the entry waits in printTasks until BatchSaveRecord
                // runs.
                printTasks.Add(item);
            }
        }

        /// <summary>
        /// 新的待打印记录
        /// </summary>
        internal static PosPrintRecordInfo NewPrintRecord(PosPrintOrderRecordInfo orderRecord, BiPrinterInfo printer, DateTime now)
        {
            // Status starts at WaitPrint and IsManualRepair is copied from the header.
            // IsErrorRepair is 0, and the begin and end times are both the creation time.
            return new PosPrintRecordInfo
            {
                PrintRecordId = SnowFlakeUtil.GetId(),
                PrintOrderRecordId = orderRecord.PrintOrderRecordId,
                PrintStatus = (int)PrintStatusEnum.WaitPrint,
                PrintErrorMsg = string.Empty,
                IsManualRepair = orderRecord.IsManualRepair,
                IsErrorRepair = 0,
                UsePrinterId = printer.PrinterId,
                UsePrinterName = printer.PrinterName,
                UsePrinterSource = 1,
                PrintBeginTime = now,
                PrintEndTime = now,
                CreatedOrg = orderRecord.CreatedOrg,
                CreatedBy = orderRecord.CreatedBy,
                CreatedOn = now,
                ModifiedBy = orderRecord.ModifiedBy,
                ModifiedOn = now,
                StatusCode = 1,
            };
        }

        /// <summary>
        /// 保存本次加入的打印任务，并通知打印
        /// </summary>
        public async Task BatchSaveRecord()
        {
            // An empty queue returns without touching the database.
            if (printTasks.Count == 0) return;
            // The queue is copied and cleared before the transaction. Tickets added after this
            // point belong to the next call, and a save that throws does not put these back in the
            // queue.
            var tasks = printTasks.ToList();
            printTasks.Clear();

            var db = Db;
            var result = await db.Ado.UseTranAsync(async () =>
            {
                // Headers are always inserted, and the per-copy and dish inserts are skipped when
                // empty. All three succeed or fail together.
                await db.Insertable(tasks.Select(x => x.OrderRecord).ToList()).ExecuteCommandAsync();
                var records = tasks.SelectMany(x => x.Records).ToList();
                if (records.Count > 0) await db.Insertable(records).ExecuteCommandAsync();
                var dishRecords = tasks.SelectMany(x => x.DishRecords).ToList();
                if (dishRecords.Count > 0) await db.Insertable(dishRecords).ExecuteCommandAsync();
            });
            if (!result.IsSuccess)
            {
                // A failed transaction rethrows its exception, or a new one carrying its message,
                // and no printing is started.
                throw result.ErrorException ?? new Exception(result.ErrorMessage);
            }

            // 本进程负责的打印机立即打印，其他打印机通知其所在终端
            var printerIds = tasks.SelectMany(x => x.Records).Select(x => x.UsePrinterId).Distinct().ToList();
            // A batch made only of placeholder headers has no per-copy records and stops here.
            if (printerIds.Count == 0) return;
            // Printers are read again by the IDs used, so a printer removed since queuing is left
            // out of both branches.
            var printers = await Db.Queryable<BiPrinterInfo>().Where(x => printerIds.Contains(x.PrinterId)).ToListAsync();
            if (printers.Any(IsHandledPrinter))
            {
                // One ManualRunPrint call covers all printers this process handles, however many
                // records were saved.
                PrintTaskService.Instance.ManualRunPrint();
            }
            var others = printers.Where(x => !IsHandledPrinter(x)).ToList();
            if (others.Count > 0)
            {
                try
                {
                    // NoticePrintAction may be unset. Its exceptions are logged and not rethrown,
                    // because the records are already saved, and its return value is not read
                    // here.
                    NoticePrintAction?.Invoke(others);
                }
                catch (Exception ex)
                {
                    LogUtil.Error("通知打印失败", ex);
                }
            }
        }

        /// <summary>
        /// 取消指定小票类型的所有待打印任务
        /// </summary>
        public static async Task CancelPrintByTicketType(PrintTicketType ticketType)
        {
            // Only headers with this ticket type, still WaitPrint and with StatusCode 1 are
            // selected. If none are found the method returns without updating.
            var db = Db;
            var wait = (int)PrintStatusEnum.WaitPrint;
            var cancel = (int)PrintStatusEnum.PrintCancel;
            var type = (int)ticketType;
            var orderRecordIds = await db.Queryable<PosPrintOrderRecordInfo>()
                .Where(x => x.PrintTicketType == type && x.PrintStatus == wait && x.StatusCode == 1)
                .Select(x => x.PrintOrderRecordId)
                .ToListAsync();
            if (orderRecordIds.Count == 0) return;
            var now = DateTime.Now;
            // Per-copy records are cancelled only while still WaitPrint, so copies that already
            // printed or failed keep their status. All selected headers are then set to
            // PrintCancel, in a separate command.
            await db.Updateable<PosPrintRecordInfo>()
                .SetColumns(x => new PosPrintRecordInfo { PrintStatus = cancel, ModifiedOn = now })
                .Where(x => orderRecordIds.Contains(x.PrintOrderRecordId) && x.PrintStatus == wait)
                .ExecuteCommandAsync();
            await db.Updateable<PosPrintOrderRecordInfo>()
                .SetColumns(x => new PosPrintOrderRecordInfo { PrintStatus = cancel, ModifiedOn = now })
                .Where(x => orderRecordIds.Contains(x.PrintOrderRecordId))
                .ExecuteCommandAsync();
        }

        /// <summary>
        /// 小票要打印到的打印机（打印机、份数、出品方案）
        /// </summary>
        private static async Task<List<(BiPrinterInfo printer, int count, BiTicketOutInfo ticketOut)>> GetTargetPrinters(PrintTicketType ticketType, TicketOutVModel ticketOutVModel, long printerId, int printCount)
        {
            // Returns (printer, copies, plan) entries. An empty list makes AddTicketPrintTask save
            // an Anomaly header.
            var result = new List<(BiPrinterInfo, int, BiTicketOutInfo)>();
            var db = Db;
            // A given printerId skips the plans entirely. The printer must exist and have IsEnable
            // 1, otherwise the result is empty with no fallback. Copies are printCount with a
            // floor of 1, and no plan is attached.
            if (printerId > 0)
            {
                var printer = await db.Queryable<BiPrinterInfo>().FirstAsync(x => x.PrinterId == printerId);
                if (printer != null && printer.IsEnable == 1) result.Add((printer, Math.Max(1, printCount), null));
                return result;
            }

            List<BiTicketOutInfo> ticketOuts;
            // A supplied plan is the only candidate; otherwise every plan with StatusCode 1 is
            // checked.
            if (ticketOutVModel?.TicketOut != null)
            {
                ticketOuts = new List<BiTicketOutInfo> { ticketOutVModel.TicketOut };
            }
            else
            {
                ticketOuts = await db.Queryable<BiTicketOutInfo>().Where(x => x.StatusCode == 1).ToListAsync();
            }

            var configs = new List<(BiTicketOutInfo ticketOut, TicketOutPrintConfig config)>();
            foreach (var ticketOut in ticketOuts)
            {
                // Only the first setting for this ticket type in a plan is used; plans without one
                // are skipped.
                var config = GetTicketConfigs(ticketOut).FirstOrDefault(x => x.TicketType == (int)ticketType);
                if (config != null) configs.Add((ticketOut, config));
            }
            // When no plan has a setting for this ticket type, the method returns an empty list
            // without loading maps or printers.
            if (configs.Count == 0) return result;

            var ticketOutIds = configs.Select(x => x.ticketOut.TicketOutId).ToList();
            // Maps and printers are loaded with one query each. Printers must have IsEnable 1 and
            // StatusCode 1.
            var maps = await db.Queryable<BiPrinterTicketOutMapInfo>().Where(x => ticketOutIds.Contains(x.TicketOutId)).ToListAsync();
            var mapPrinterIds = maps.Select(x => x.PrinterId).Distinct().ToList();
            var printers = await db.Queryable<BiPrinterInfo>().Where(x => mapPrinterIds.Contains(x.PrinterId) && x.IsEnable == 1 && x.StatusCode == 1).ToListAsync();
            foreach (var (ticketOut, config) in configs)
            {
                foreach (var map in maps.Where(x => x.TicketOutId == ticketOut.TicketOutId))
                {
                    var printer = printers.FirstOrDefault(x => x.PrinterId == map.PrinterId);
                    // 同一打印机只打印一次
                    if (printer == null || result.Any(x => x.Item1.PrinterId == printer.PrinterId)) continue;
                    // Example: a setting PrintCount of 2 and a printCount of 3 give 6 copies, and
                    // a PrintCount of 0 counts as 1. When two plans map to the same printer, the
                    // first plan in the list supplies both the count and the plan.
                    result.Add((printer, Math.Max(1, config.PrintCount) * Math.Max(1, printCount), ticketOut));
                }
            }
            return result;
        }

        /// <summary>
        /// 出品方案中的小票打印设置
        /// </summary>
        private static List<TicketOutPrintConfig> GetTicketConfigs(BiTicketOutInfo ticketOut)
        {
            // A null plan or blank JSON gives an empty list without logging.
            if (ticketOut == null || ticketOut.RelatedTicketListJson.IsNullOrWhiteSpace()) return new List<TicketOutPrintConfig>();
            try
            {
                return JsonConvert.DeserializeObject<List<TicketOutPrintConfig>>(ticketOut.RelatedTicketListJson) ?? new List<TicketOutPrintConfig>();
            }
            catch (Exception ex)
            {
                // Malformed JSON is logged with the plan name and treated as no settings, so the
                // plan matches no ticket type instead of throwing. A JSON null also gives an empty
                // list.
                LogUtil.Error($"出品方案[{ticketOut.TicketOutName}]小票设置格式错误", ex);
                return new List<TicketOutPrintConfig>();
            }
        }
        #endregion

        #region 业务小票
        /// <summary>
        /// 打印会员开卡小票
        /// </summary>
        public async Task PrintMemberOpenCard(MemberOpenCardResponse response)
        {
            if (response == null) return;
            // No OrgName or OperatorName is set here, so AddTicketPrintTask fills them with the
            // shop name and the current user.
            var model = new FieldsPrintModel()
            .Add("会员姓名", response.MemberName)
            .Add("手机号", response.Mobile)
            .Add("卡号", response.CardFaceNo)
            .Add("卡类型", response.CardTypeName)
            .Add("卡等级", response.CardLevelName)
            .Add("开卡门店", response.OpenCardOrgName);
            // As in every ticket method here, the add is followed at once by the save, so the
            // ticket is written and sent in its own batch.
            await AddTicketPrintTask(model, PrintTicketType.VipOpenCardPaTick);
            await BatchSaveRecord();
        }

        /// <summary>
        /// 打印会员充值小票
        /// </summary>
        public async Task PrintMemberRecharge(MemberRechargeDetailResponse detail)
        {
            if (detail == null) return;
            // Same layout as the MemberCardRechargeResponse overload, but with this response's
            // fields. Gift score and coupon count are passed as empty strings when they are not
            // above 0.
            var model = new FieldsPrintModel
            {
                OrgName = detail.OrgName.IsNullOrWhiteSpace() ? ShopConfig.Instance.ShopName : detail.OrgName,
                OperatorName = detail.CreatedName,
            }
            .Add("单号", detail.OrderNo)
            .Add("会员姓名", detail.MemberName)
            .Add("手机号", detail.Mobile)
            .Add("卡号", detail.CardFaceNumber)
            .Add("卡类型", detail.CardTypeName)
            .Add("充值金额", detail.TotalRechargeAmount.ToFixedStr())
            .Add("本金", detail.SelftAmount.ToFixedStr())
            .Add("赠送金额", detail.GiveAmount.ToFixedStr())
            .Add("赠送积分", detail.GiveScore > 0 ? detail.GiveScore.DecimalToStr() : string.Empty)
            .Add("赠送券", detail.GiveCouponCount > 0 ? detail.GiveCouponCount.ToString() : string.Empty)
            .Add("支付方式", detail.PaymentPatternName)
            .Add("充值时间", detail.OperateTime.ToString("yyyy-MM-dd HH:mm:ss"));
            await AddTicketPrintTask(model, PrintTicketType.PrintMemberRechargeTick);
            await BatchSaveRecord();
        }

        /// <summary>
        /// 打印购买权益卡小票
        /// </summary>
        public async Task PrintEquityCardBuy(MemberBuyEquitiesCardResponse response)
        {
            if (response == null) return;
            // TicketName is set explicitly on this model. The member name falls back to Name when
            // MemberName is blank, and days and gift score are blank when not above 0.
            var model = new FieldsPrintModel
            {
                TicketName = "权益卡购买凭证",
                OrgName = response.OrgName.IsNullOrWhiteSpace() ? ShopConfig.Instance.ShopName : response.OrgName,
                OperatorName = response.CreatedName,
            }
            .Add("单号", response.TradeNo)
            .Add("会员姓名", response.MemberName.IsNullOrWhiteSpace() ? response.Name : response.MemberName)
            .Add("手机号", response.Mobile)
            .Add("卡号", response.CardFaceNo)
            .Add("权益卡", response.EquitiesCardName)
            .Add("档位", response.GearPositionName)
            .Add("有效天数", response.Days > 0 ? response.Days.ToString() : string.Empty)
            .Add("赠送积分", response.GiftScore > 0 ? response.GiftScore.ToString() : string.Empty)
            .Add("赠送券", response.GiftCoupon)
            .Add("支付金额", response.PayAmount.ToFixedStr())
            .Add("支付方式", response.PaymentPatternName)
            .Add("购买时间", response.BuyDate.ToString("yyyy-MM-dd HH:mm:ss"));
            await AddTicketPrintTask(model, PrintTicketType.VoucherTick);
            await BatchSaveRecord();
        }

        /// <summary>
        /// 打印购买券包小票
        /// </summary>
        public async Task PrintCouponPackageBuy(MemberBuyCouponPackageResponse response)
        {
            if (response == null) return;
            // The coupon line is the list from GiftCouponNames, and the count is filled only when
            // above 0.
            var model = new FieldsPrintModel
            {
                TicketName = "券包购买凭证",
                OrgName = response.OrgName.IsNullOrWhiteSpace() ? ShopConfig.Instance.ShopName : response.OrgName,
                OperatorName = response.CreatedName,
            }
            .Add("单号", response.TradeNo)
            .Add("会员姓名", response.MemberName.IsNullOrWhiteSpace() ? response.Name : response.MemberName)
            .Add("手机号", response.Mobile)
            .Add("卡号", response.CardFaceNo)
            .Add("券包", response.CouponPackageName)
            .Add("券", GiftCouponNames(response.GiftCoupon))
            .Add("券数量", response.TotalCouponCount > 0 ? response.TotalCouponCount.ToString() : string.Empty)
            .Add("支付金额", response.PayAmount.ToFixedStr())
            .Add("支付方式", response.PaymentPatternName)
            .Add("购买时间", response.BuyDate.ToString("yyyy-MM-dd HH:mm:ss"));
            await AddTicketPrintTask(model, PrintTicketType.VoucherBill);
            await BatchSaveRecord();
        }

        /// <summary>
        /// 赠送的券（{"券模板Id":张数}）按券名与张数列出，如“满100减20代金券×1、全场9折券×1”；没有的券模板以其Id列出
        /// </summary>
        private static string GiftCouponNames(string giftCoupon)
        {
            // Blank input gives an empty string; otherwise the JSON is read as a map from template
            // Id to count.
            if (giftCoupon.IsNullOrWhiteSpace()) return string.Empty;
            var templates = DataCache.Instance.CouponTemplateRecord;
            // Example: {"101":2,"102":1}, where only template 101 is cached under the name A,
            // gives "A×2、102×1". Template names are looked up in DataCache.
            return string.Join("、", JsonConvert.DeserializeObject<Dictionary<long, int>>(giftCoupon)
                .Select(t => $"{templates.FirstOrDefault(x => x.CouponTemplateId == t.Key)?.CouponTemplateName ?? t.Key.ToString()}×{t.Value}"));
        }

        /// <summary>
        /// 打印消费单中会员卡（储值）支付的消费记录；没有会员卡支付时不打印
        /// </summary>
        /// <param name="logic">消费单</param>
        /// <param name="isRepair">是否补打</param>
        public async Task PrintRechargeConsumption(ConsumptionLogic logic, bool isRepair)
        {
            // Only pays with a non-null Pay and a CardId above 0 count. A null logic, null Pays or
            // no card pay prints nothing.
            var cardPays = logic?.Pays?.Where(x => x?.Pay != null && x.Pay.CardId > 0).Select(x => x.Pay).ToList();
            if (cardPays == null || cardPays.Count == 0) return;
            foreach (var pay in cardPays)
            {
                var model = new FieldsPrintModel
                {
                    TicketName = "储值消费凭证",
                }
                .Add("消费单号", logic.Consumption?.SerialNumber)
                .Add("桌台", logic.Consumption?.TableNames)
                .Add("会员姓名", pay.MemberName)
                .Add("手机号", pay.MemberMobile)
                .Add("卡号", pay.CardNo)
                .Add("卡类型", pay.CardTypeName)
                .Add("消费金额", pay.PaidAmount.ToFixedStr())
                .Add("本金支付", pay.PrincipalPaidAmount.ToFixedStr())
                .Add("赠送支付", pay.GiftPaidAmount.ToFixedStr())
                .Add("支付单号", pay.PayNo);
                // One ticket is queued per card pay. On a repair each one carries the title "补打".
                await AddTicketPrintTask(model, PrintTicketType.打印一卡平台消费记录, isRepair, isRepair ? "补打" : string.Empty);
            }
            // All tickets are saved in one batch after the loop, so they share one operation time
            // and one transaction.
            await BatchSaveRecord();
        }
        #endregion

        #region 钱箱
        /// <summary>
        /// 打开本机关联的钱箱：向本机设置中关联钱箱的打印机发送开钱箱指令（后台发送，失败只记日志）
        /// </summary>
        /// <param name="deviceSn">本机设备序列号</param>
        public static void OpenCashBox(string deviceSn)
        {
            // The printer comes from this device's local config. A missing config or an ID of 0
            // logs and returns.
            var printerId = DataCache.Instance.GetLocalConfig(deviceSn)?.CashBoxRelatePrinterId ?? 0;
            if (printerId <= 0)
            {
                LogUtil.Info("本机未关联钱箱打印机");
                return;
            }
            // The send runs in the background, so the method returns before the drawer opens and
            // callers never see a failure; errors are only logged.
            _ = Task.Run(async () =>
            {
                try
                {
                    var printer = await Db.Queryable<BiPrinterInfo>().FirstAsync(x => x.PrinterId == printerId);
                    if (printer == null)
                    {
                        LogUtil.Info($"钱箱关联的打印机不存在：{printerId}");
                        return;
                    }
                    var commands = GetPosCommands(printer);
                    // The Init command is sent before the open-drawer command, in a single send.
                    await PrinterSender.SendAsync(printer, new[] { commands.Init, commands.OpenCashBox });
                }
                catch (Exception ex)
                {
                    LogUtil.Error("打开钱箱失败", ex);
                }
            });
        }
        #endregion

        #region 打印机
        /// <summary>
        /// 所有打印机（含出品方案、备用打印机、终端名称）
        /// </summary>
        public static async Task<List<PrinterViewModel>> GetAllPrinterList()
        {
            var db = Db;
            // GetValidPrintersAsync decides which printers are listed. Maps, active plans,
            // terminals and plan details are each loaded once and matched in memory.
            var printers = await GetValidPrintersAsync();
            var maps = await db.Queryable<BiPrinterTicketOutMapInfo>().ToListAsync();
            var ticketOuts = await db.Queryable<BiTicketOutInfo>().Where(x => x.StatusCode == 1).ToListAsync();
            var terminals = await db.Queryable<BiTerminalInfo>().ToListAsync();
            // Fills Tip, ticket type names and related table names on the plan rows before they
            // are attached to the view models.
            FillTicketOutDisplayNames(ticketOuts, await db.Queryable<BiTicketOutDetailInfo>().ToListAsync());

            var result = new List<PrinterViewModel>();
            foreach (var printer in printers.OrderBy(x => x.CreatedOn))
            {
                var ticketOutIds = maps.Where(x => x.PrinterId == printer.PrinterId).Select(x => x.TicketOutId).Distinct().ToList();
                var printerTicketOuts = ticketOuts.Where(x => ticketOutIds.Contains(x.TicketOutId)).ToList();
                // The ticket types are the distinct types configured in any plan the printer is
                // mapped to.
                var ticketTypes = printerTicketOuts.SelectMany(GetTicketConfigs).Select(x => x.TicketType).Distinct()
                    .Select(x => ((PrintTicketType)x).GetDescription()).ToList();
                // The standby is looked up only among the listed printers. An ID of 0 or a standby
                // that is not listed shows as "无".
                var standby = printers.FirstOrDefault(x => x.PrinterId == printer.StandbyPrinterId && printer.StandbyPrinterId > 0);
                result.Add(new PrinterViewModel
                {
                    PrinterId = printer.PrinterId,
                    OrgId = printer.OrgId,
                    PrinterName = printer.PrinterName,
                    OffsetX = printer.OffsetX,
                    OffsetY = printer.OffsetY,
                    NetMsgPort = printer.NetMsgPort,
                    NetTestPort = printer.NetTestPort,
                    IsReversePrint = printer.IsReversePrint,
                    ConnectType = (PrinterConnectType)printer.ConnectType,
                    TerminalId = printer.TerminalId,
                    PrinterType = (PrinterType)printer.PrinterType,
                    PrintMode = (PrintMode)printer.PrintMode,
                    PrinterBrand = (PrinterBrandType)printer.PrinterBrand,
                    PaperType = (PrinterPaperType)printer.PaperType,
                    StandbyPrinterId = printer.StandbyPrinterId,
                    StandbyPrinterName = standby?.PrinterName ?? "无",
                    RetryCount = printer.RetryCount,
                    BeepCount = printer.BeepCount,
                    IsOpenCashBox = printer.IsOpenCashBox,
                    IsDetection = printer.IsDetection,
                    PrinterStatus = (PrinterStatus)printer.PrinterStatus,
                    DeviceId = printer.DeviceId,
                    NetPrinterIp = printer.NetPrinterIp,
                    BottomBlankCount = printer.BottomBlankCount,
                    IsEnable = printer.IsEnable,
                    CreatedOrg = printer.CreatedOrg,
                    CreatedBy = printer.CreatedBy,
                    CreatedOn = printer.CreatedOn,
                    ModifiedBy = printer.ModifiedBy,
                    ModifiedOn = printer.ModifiedOn,
                    TicketOutIdList = ticketOutIds,
                    TicketOutNameStr = string.Join("、", printerTicketOuts.Select(x => x.TicketOutName)),
                    TicketTypeStr = string.Join("、", ticketTypes),
                    TicketOutVModels = printerTicketOuts.Select(x => new TicketOutVModel { TicketOut = x }).ToList(),
                    TerminalName = terminals.FirstOrDefault(x => x.TerminalId == printer.TerminalId)?.TerminalName ?? string.Empty,
                });
            }
            return result;
        }

        /// <summary>
        /// 保存打印机到本地（云端保存成功后调用）
        /// </summary>
        public static async Task SavePrinter(BiPrinterInfo printer)
        {
            if (printer == null) throw new ArgumentNullException(nameof(printer));
            // A StatusCode of 0 becomes 1 before the insert-or-update, and the printer cache is
            // dropped afterwards.
            if (printer.StatusCode == 0) printer.StatusCode = 1;
            await Db.Storageable(printer).ExecuteCommandAsync();
            DataCache.Instance.RemoveCache<BiPrinterInfo>(false);
        }

        /// <summary>
        /// 删除本地打印机及其出品方案关联（云端删除成功后调用）
        /// </summary>
        public static async Task DeletePrinter(long printerId)
        {
            var db = Db;
            // The maps, the printer row and the standby references change in one transaction. The
            // caches are dropped only when it succeeds, otherwise its exception is rethrown.
            var result = await db.Ado.UseTranAsync(async () =>
            {
                await db.Deleteable<BiPrinterTicketOutMapInfo>().Where(x => x.PrinterId == printerId).ExecuteCommandAsync();
                await db.Deleteable<BiPrinterInfo>().Where(x => x.PrinterId == printerId).ExecuteCommandAsync();
                // 以它为备用打印机的不再有备用打印机
                await db.Updateable<BiPrinterInfo>().SetColumns(x => x.StandbyPrinterId == 0).Where(x => x.StandbyPrinterId == printerId).ExecuteCommandAsync();
            });
            if (!result.IsSuccess) throw result.ErrorException ?? new Exception(result.ErrorMessage);
            DataCache.Instance.RemoveCache<BiPrinterInfo>(false);
            DataCache.Instance.RemoveCache<BiPrinterTicketOutMapInfo>(false);
        }

        /// <summary>
        /// 启用/停用本地打印机（云端修改成功后调用）
        /// </summary>
        public static async Task EnbalePrinter(long printerId, int enable)
        {
            var now = DateTime.Now;
            // Only IsEnable and ModifiedOn change; an unknown printerId updates nothing.
            await Db.Updateable<BiPrinterInfo>()
                .SetColumns(x => new BiPrinterInfo { IsEnable = enable, ModifiedOn = now })
                .Where(x => x.PrinterId == printerId)
                .ExecuteCommandAsync();
            DataCache.Instance.RemoveCache<BiPrinterInfo>(false);
        }

        /// <summary>
        /// 用云端返回的关联替换打印机的出品方案关联
        /// </summary>
        public static async Task RelatedTicketOut(long printerId, List<BiPrinterTicketOutMapInfo> maps)
        {
            var db = Db;
            // Only maps for this printerId are kept, so links for other printers in the input are
            // ignored. A null or empty list removes all of this printer's plan links.
            var list = (maps ?? new List<BiPrinterTicketOutMapInfo>()).Where(x => x.PrinterId == printerId).ToList();
            var result = await db.Ado.UseTranAsync(async () =>
            {
                // Deleting and then inserting in one transaction replaces the links completely. On
                // failure the old links remain and the exception is rethrown.
                await db.Deleteable<BiPrinterTicketOutMapInfo>().Where(x => x.PrinterId == printerId).ExecuteCommandAsync();
                if (list.Count > 0) await db.Insertable(list).ExecuteCommandAsync();
            });
            if (!result.IsSuccess) throw result.ErrorException ?? new Exception(result.ErrorMessage);
            DataCache.Instance.RemoveCache<BiPrinterTicketOutMapInfo>(false);
        }
        #endregion
    }
}
