/*
 * Keeps terminal registration, snowflake worker numbers and shop registration settings for the
 * local store. CheckAndRegisterTerminal adds a missing terminal row under a process-wide lock so
 * that concurrent calls cannot insert duplicates or reuse a sequence name. InitSnowFlake hands
 * each client type and client id pair a stable worker number between 1 and MaxWorkerId. The number
 * is stored as a row in the business-state table, which UnInitSnowFlake deletes to free it again.
 * SaveRegisterShopInfo writes the shop's code, key, name, org and brand into ShopConfig.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.System;
using DALLALIN.RMS.Models.ViewModels.Sys;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 系统服务：终端登记、雪花机器号分配、门店注册信息
    /// </summary>
    public partial class SystemService : CommonBusiness
    {
        /// <summary>
        /// 雪花机器号登记键前缀（pos_system_business_state.state_key = 前缀 + 客户端类型:客户端标识）
        /// </summary>
        private const string SnowFlakeKeyPrefix = "SNOWFLAKE_WORKER:";

        /// <summary>
        /// 雪花机器号最大值
        /// </summary>
        private const long MaxWorkerId = 1023;

        /// <summary>
        /// One static semaphore is shared by every SystemService instance, so registrations across
        /// the whole process run one at a time.
        /// </summary>
        private static readonly SemaphoreSlim _terminalLocker = new SemaphoreSlim(1, 1);

        #region 终端

        /// <summary>
        /// 检查终端是否已登记，未登记时登记到终端表；完成后执行 afterRegister
        /// </summary>
        /// <param name="deviceId">终端唯一标识</param>
        /// <param name="terminalType">终端类型</param>
        /// <param name="afterRegister">登记后执行（如初始化本地配置），可为空</param>
        public async Task CheckAndRegisterTerminal(string deviceId, TerminalType terminalType, Func<Task> afterRegister = null)
        {
            // A blank device id is rejected before the lock is taken.
            if (deviceId.IsNullOrWhiteSpace())
            {
                throw new MessageException("设备号为空，请检查！");
            }

            var db = GetDb();
            var type = (int)terminalType;
            // The lookup, count and insert below must run as one unit; two unlocked calls could
            // both see no row and insert twice, or read the same count and get the same name.
            await _terminalLocker.WaitAsync();
            try
            {
                var terminal = await db.Queryable<BiTerminalInfo>()
                    .Where(t => t.UniqueCode == deviceId && t.TerminalType == type)
                    .FirstAsync();
                // An existing row is left as it is, so repeated calls for the same device and type
                // are harmless.
                if (terminal == null)
                {
                    // The count covers every terminal of this type; with two already registered,
                    // the new one is named with the type description plus 3.
                    var count = await db.Queryable<BiTerminalInfo>().CountAsync(t => t.TerminalType == type);
                    terminal = new BiTerminalInfo
                    {
                        TerminalId = SnowFlakeUtil.GetId(),
                        OrgId = ShopConfig.Instance.OrgId,
                        TerminalName = terminalType.GetDescription() + (count + 1),
                        UniqueCode = deviceId,
                        TerminalType = type
                    };
                    await db.Insertable(terminal).ExecuteCommandAsync();
                    LogUtil.Info($"登记终端：{terminal.TerminalName}（{deviceId}）");
                    // After inserting, the cached terminal list is dropped so that later reads see
                    // the new row.
                    DataCache.Instance.RemoveCache<BiTerminalInfo>(false);
                }
            }
            finally
            {
                // The lock is released in finally, so a failed query or insert does not block
                // later registrations.
                _terminalLocker.Release();
            }

            // This callback runs outside the lock and runs whether or not a row was just inserted.
            if (afterRegister != null)
            {
                await afterRegister();
            }
        }

        #endregion

        #region 雪花ID

        /// <summary>
        /// 为本客户端分配雪花机器号（同一客户端沿用已分配的号），并设置到 SnowFlakeUtil
        /// </summary>
        public int InitSnowFlake(ClientType clientType, string clientId)
        {
            // The key combines the numeric client type and the id; for example, type 2 and id
            // "abc" give "SNOWFLAKE_WORKER:2:abc".
            var key = SnowFlakeKeyPrefix + (int)clientType + ":" + clientId;
            var db = GetDb();
            // The check and the allocation run in one transaction, so a failure inside leaves no
            // partial row.
            var result = db.UseTran(() =>
            {
                // A client that already holds a number gets the same one back, which keeps its ids
                // stable across restarts.
                var exists = db.Queryable<PosSystemBusinessStateInfo>().InSingle(key);
                if (exists != null)
                {
                    return exists.StateValue.ToLong();
                }

                // The prefix is copied to a local so the query expression uses a plain value.
                var prefix = SnowFlakeKeyPrefix;
                var used = db.Queryable<PosSystemBusinessStateInfo>()
                    .Where(t => t.StateKey.StartsWith(prefix))
                    .ToList()
                    .Select(t => t.StateValue.ToLong())
                    .ToHashSet();
                // The search takes the lowest free number starting from 1; if 1, 2 and 4 are
                // taken, it picks 3.
                long workerId = 1;
                while (used.Contains(workerId) && workerId <= MaxWorkerId)
                {
                    workerId++;
                }
                // The loop ends above MaxWorkerId only when every number from 1 to 1023 is already
                // in use.
                if (workerId > MaxWorkerId)
                {
                    throw new MessageException("终端数量已达上限，无法分配机器号");
                }
                // The new key and value are stored so the next call for the same client returns
                // them.
                db.Insertable(new PosSystemBusinessStateInfo { StateKey = key, StateValue = workerId.ToString() }).ExecuteCommand();
                return workerId;
            });
            // Errors thrown inside the transaction come back here through the result instead of
            // being thrown directly.
            if (!result.IsSuccess)
            {
                LogUtil.Error("分配雪花机器号失败", result.ErrorException);
                // A MessageException from inside, such as the limit message, is rethrown as it is;
                // any other error is wrapped with the result's error message.
                throw result.ErrorException as MessageException ?? new MessageException("分配雪花机器号失败：" + result.ErrorMessage);
            }
            // The return value is cast from the stored long to int; worker numbers never go above
            // 1023.
            SnowFlakeUtil.WorkerId = result.Data;
            LogUtil.Info($"雪花机器号：{result.Data}（{clientType} {clientId}）");
            return (int)result.Data;
        }

        /// <summary>
        /// 释放本客户端的雪花机器号
        /// </summary>
        public async Task UnInitSnowFlake(ClientType clientType, string clientId)
        {
            // The key must be built exactly as in InitSnowFlake, or the wrong row would be
            // targeted.
            var key = SnowFlakeKeyPrefix + (int)clientType + ":" + clientId;
            // Once the row is deleted, its number no longer appears in the used set and can go to
            // the next new client.
            await GetDb().Deleteable<PosSystemBusinessStateInfo>().In(key).ExecuteCommandAsync();
        }

        #endregion

        #region 门店注册

        /// <summary>
        /// 保存门店注册信息（门店编码、密钥、名称、部门、品牌）
        /// </summary>
        public void SaveRegisterShopInfo(ShopVModel shop)
        {
            // Only the shop object and its code are checked; the key and name may be blank.
            if (shop == null || shop.Code.IsNullOrWhiteSpace())
            {
                throw new MessageException("门店信息为空");
            }
            // The second dictionary has the same keys as the first and pairs each setting with a
            // readable label.
            ShopConfig.Instance.SetValues(new Dictionary<string, string>
            {
                { ShopConfig.KeyShopCode, shop.Code },
                { ShopConfig.KeyShopKey, shop.Key },
                { ShopConfig.KeyShopName, shop.ShopName },
                { ShopConfig.KeyOrgId, shop.OrgId.ToString() },
                { ShopConfig.KeyBrandId, shop.BrandId.ToString() }
            }, new Dictionary<string, string>
            {
                { ShopConfig.KeyShopCode, "门店编码" },
                { ShopConfig.KeyShopKey, "门店密钥" },
                { ShopConfig.KeyShopName, "门店名称" },
                { ShopConfig.KeyOrgId, "门店部门Id" },
                { ShopConfig.KeyBrandId, "品牌Id" }
            });
        }

        #endregion
    }
}
