/*
 * Saves and soft-deletes reason entries, which are grouped by ReasonType. A name must be unique
 * among the live entries of its type, new entries go to the end of the sort order, and the reason
 * cache is dropped after each change.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// 原因/备注服务：新增、修改、删除
    /// </summary>
    public class ReasonService : CommonBusiness
    {
        /// <summary>
        /// 数据状态：正常
        /// </summary>
        private const int StatusNormal = 1;

        /// <summary>
        /// 数据状态：删除
        /// </summary>
        private const int StatusDeleted = 0;

        /// <summary>
        /// 保存原因
        /// </summary>
        /// <param name="model">原因</param>
        /// <param name="isAdd">true 新增（分配Id，排在同类原因最后），false 按Id修改</param>
        /// <returns>保存后的原因</returns>
        public async Task<BiReasonInfo> SaveReasonAsync(BiReasonInfo model, bool isAdd)
        {
            if (model == null || model.ReasonName.IsNullOrWhiteSpace())
            {
                throw new MessageException("内容不能为空");
            }

            var db = GetDb();
            var now = DateTime.Now;
            var reasonType = model.ReasonType;
            // The name is trimmed before the duplicate check, so " Cold " clashes with an existing
            // "Cold", and the trimmed name is what gets stored.
            var name = model.ReasonName.Trim();
            var id = model.Id;
            // Id != id excludes the row being edited. Deleted entries do not count as duplicates.
            if (await db.Queryable<BiReasonInfo>().AnyAsync(t => t.ReasonType == reasonType && t.ReasonName == name && t.StatusCode == StatusNormal && t.Id != id))
            {
                throw new MessageException($"[{name}]已存在");
            }
            model.ReasonName = name;
            model.ModifiedOn = now;

            if (isAdd)
            {
                model.Id = SnowFlakeUtil.GetId();
                // ReasonId falls back to the new Id when the caller gives none.
                if (model.ReasonId <= 0)
                {
                    model.ReasonId = model.Id;
                }
                var sorts = await db.Queryable<BiReasonInfo>().Where(t => t.ReasonType == reasonType && t.StatusCode == StatusNormal).Select(t => t.SortIndex).ToListAsync();
                // Only live entries of the same type are counted. For example, sort indexes 1, 2
                // and 5 give 6, and no entries give 1.
                model.SortIndex = sorts.Count == 0 ? 1 : sorts.Max() + 1;
                model.CreatedOn = now;
                model.StatusCode = StatusNormal;
                await db.Insertable(model).ExecuteCommandAsync();
            }
            else
            {
                // A non-positive Id throws without touching the database. Otherwise every column
                // is written from the model, and zero affected rows throws.
                if (model.Id <= 0 || await db.Updateable(model).ExecuteCommandAsync() <= 0)
                {
                    throw new MessageException("原因不存在或已删除");
                }
            }
            DataCache.Instance.RemoveCache<BiReasonInfo>(false);
            return model;
        }

        /// <summary>
        /// 删除原因（逻辑删除）
        /// </summary>
        public async Task DeleteReasonAsync(BiReasonInfo model)
        {
            // A null model or a non-positive Id is ignored silently.
            if (model == null || model.Id <= 0)
            {
                return;
            }
            var now = DateTime.Now;
            var id = model.Id;
            // No status or row-count check is made, so deleting again only rewrites the same
            // values.
            await GetDb().Updateable<BiReasonInfo>()
                .SetColumns(t => new BiReasonInfo { StatusCode = StatusDeleted, ModifiedOn = now })
                .Where(t => t.Id == id)
                .ExecuteCommandAsync();
            // The database change is copied onto the caller's object, so its state matches the
            // row.
            model.StatusCode = StatusDeleted;
            model.ModifiedOn = now;
            DataCache.Instance.RemoveCache<BiReasonInfo>(false);
        }
    }
}
