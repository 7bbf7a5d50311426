/*
 * Reads and writes string values in the shared state table, one row per BusinessStateKey, with the
 * take-number notification as a JSON-valued key.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums.System;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 系统及运营状态（pos_system_business_state，POS与本地服务共享的键值状态）
    /// </summary>
    public class SystemBusinessStateBusiness : CommonBusiness
    {
        /// <summary>
        /// 读取状态值，没有时返回 null
        /// </summary>
        public string GetValue(BusinessStateKey key)
        {
            var stateKey = key.ToString();
            // The key is stored as the enum member's name, so renaming a member no longer finds
            // its existing row; no row yields null.
            return GetDb().Queryable<PosSystemBusinessStateInfo>().Where(t => t.StateKey == stateKey).First()?.StateValue;
        }

        /// <summary>
        /// 写入状态值（不存在时新增）
        /// </summary>
        public void UpdateValue(BusinessStateKey key, string value)
        {
            var entity = new PosSystemBusinessStateInfo
            {
                StateKey = key.ToString(),
                StateValue = value,
            };
            // Storageable inserts when no row matches the entity's key and updates the existing
            // row otherwise.
            GetDb().Storageable(entity).ExecuteCommand();
        }

        /// <summary>
        /// 写入取号通知状态（JSON）
        /// </summary>
        public void UpdateTakeNumberNotify(string notifyJson)
        {
            UpdateValue(BusinessStateKey.TakeNumberNotify, notifyJson);
        }
    }
}
