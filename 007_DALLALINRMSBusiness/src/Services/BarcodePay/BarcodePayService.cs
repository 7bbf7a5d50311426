/*
 * Finds the online payment account to use for a payment type and wraps it with that type. Each
 * public factory picks an account id by falling back from terminal, to floor where that applies,
 * to shop settings, and passes it to Create, which loads the account. A step that finds nothing
 * gives 0, and a 0 id or a missing account makes the factory return null. Instances are only made
 * through Create, so Account is never null.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business.Services.BarcodePay
{
    /// <summary>
    /// 付款码支付账户：按支付类型、终端、楼层找到门店配置的收款账户
    /// （终端设置优先，其次楼层设置，最后门店设置）
    /// </summary>
    public class BarcodePayService
    {
        /// <summary>
        /// 数据状态：正常
        /// </summary>
        private const int StatusNormal = 1;

        /// <summary>
        /// 映射类型：总店分楼层模式
        /// </summary>
        private const int SettingTypeByFloor = 2;

        /// <summary>
        /// 收款账户
        /// </summary>
        public BiPaymentAccountInfo Account { get; }

        /// <summary>
        /// 平台商户号
        /// </summary>
        public string JHFMerchantCode => Account.JhfMerchantCode;

        /// <summary>
        /// 支付类型
        /// </summary>
        public OnlinePaymentAccountType PaymentAccountType { get; }

        private BarcodePayService(BiPaymentAccountInfo account, OnlinePaymentAccountType type)
        {
            Account = account;
            PaymentAccountType = type;
        }

        /// <summary>
        /// 充值（会员储值、售卡、券包等）收款账户，未配置时返回 null
        /// </summary>
        public static BarcodePayService GetForRecharge(OnlinePaymentAccountType type)
        {
            var db = new CommonBusiness().GetDb();
            var patternType = (long)type;
            // The terminal comes from the current request context. Without a context or terminal
            // the id is 0 and the terminal lookup is skipped.
            var terminalId = ServiceContext.Current?.RequestTerminal?.DeviceId ?? 0;

            long accountId = 0;
            if (terminalId > 0)
            {
                accountId = db.Queryable<BiPaymentAccountOrgSettingTerminalInfo>()
                    .Where(t => t.TerminalId == terminalId && t.PaymentPatternType == patternType && t.StatusCode == StatusNormal)
                    .First()?.PosRechargeAccountId ?? 0;
            }
            // Recharge has no floor level, so a terminal without a recharge account goes straight
            // to the shop setting.
            if (accountId <= 0)
            {
                accountId = GetShopSetting(patternType)?.PosRechargeAccountId ?? 0;
            }
            return Create(accountId, type);
        }

        /// <summary>
        /// 点餐收款账户，未配置时返回 null
        /// </summary>
        /// <param name="type">支付类型</param>
        /// <param name="terminalId">终端Id</param>
        /// <param name="floorId">楼层Id</param>
        public static BarcodePayService GetForRestaurant(OnlinePaymentAccountType type, long terminalId, long floorId)
        {
            var db = new CommonBusiness().GetDb();
            var patternType = (long)type;

            long accountId = 0;
            if (terminalId > 0)
            {
                accountId = db.Queryable<BiPaymentAccountOrgSettingTerminalInfo>()
                    .Where(t => t.TerminalId == terminalId && t.PaymentPatternType == patternType && t.StatusCode == StatusNormal)
                    .First()?.PosRestaurantAccountId ?? 0;
            }

            // The shop setting is read even when the terminal already gave an account, because it
            // decides both the floor step and the last fallback.
            var setting = GetShopSetting(patternType);
            // Floor rows are used only when the shop setting is in floor mode and a floor is
            // given. Example: terminal 0, floor 12 and setting type 2 means the floor row for this
            // setting and floor 12 decides; with no such row, the shop's PosRestaurantAccountId is
            // used.
            if (accountId <= 0 && setting != null && setting.SettingType == SettingTypeByFloor && floorId > 0)
            {
                var settingId = setting.SettingId;
                accountId = db.Queryable<BiPaymentAccountOrgSettingFloorInfo>()
                    .Where(t => t.SettingId == settingId && t.FloorId == floorId && t.StatusCode == StatusNormal)
                    .First()?.PosRestaurantAccountId ?? 0;
            }
            if (accountId <= 0)
            {
                accountId = setting?.PosRestaurantAccountId ?? 0;
            }
            return Create(accountId, type);
        }

        /// <summary>
        /// 门店的支付方式账户设置
        /// </summary>
        private static BiPaymentAccountOrgSettingInfo GetShopSetting(long patternType)
        {
            var orgId = ShopConfig.Instance.OrgId;
            // The current org's row is sorted first, so it wins. When the org has none, a row from
            // another org with the same payment type is returned.
            return new CommonBusiness().GetDb().Queryable<BiPaymentAccountOrgSettingInfo>()
                .Where(t => t.PaymentPatternType == patternType && t.StatusCode == StatusNormal)
                .OrderBy(t => t.OrgId == orgId ? 0 : 1)
                .First();
        }

        private static BarcodePayService Create(long accountId, OnlinePaymentAccountType type)
        {
            // When no account is configured anywhere, this returns null without a database query.
            if (accountId <= 0)
            {
                return null;
            }
            // Accounts not in normal status are treated as missing.
            var account = new CommonBusiness().GetDb().Queryable<BiPaymentAccountInfo>()
                .Where(t => t.PaymentAccountId == accountId && t.StatusCode == StatusNormal)
                .First();
            return account == null ? null : new BarcodePayService(account, type);
        }
    }
}
