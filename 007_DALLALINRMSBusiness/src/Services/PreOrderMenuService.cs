/*
 * Reads, saves and soft-deletes preorder menus in one table, where StatusCode 1 marks a live row
 * and 0 a deleted one. Every save stamps the current user as modifier, sets SyncStatus to 0 and
 * sets the row back to normal. Delete changes only rows that are still live.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 预点菜单服务
    /// </summary>
    public class PreOrderMenuService : CommonBusiness
    {
        /// <summary>
        /// 数据状态：正常（POS 保存时写 1，查到 0 按不存在处理）
        /// </summary>
        private const int StatusNormal = 1;

        /// <summary>
        /// 数据状态：删除
        /// </summary>
        private const int StatusDeleted = 0;

        /// <summary>
        /// 按Id查询预点菜单，不存在或已删除时返回 null
        /// </summary>
        public async Task<PosPreorderMenuInfo> GetById(long id)
        {
            // A non-positive id returns null without querying.
            if (id <= 0)
            {
                return null;
            }
            var model = await GetDb().Queryable<PosPreorderMenuInfo>().InSingleAsync(id);
            // Deleted rows are hidden. Any StatusCode other than 0 is returned as found.
            return model == null || model.StatusCode == StatusDeleted ? null : model;
        }

        /// <summary>
        /// 保存预点菜单（Id 为 0 时新增，否则修改）
        /// </summary>
        public async Task SaveAsync(PosPreorderMenuInfo model)
        {
            if (model == null)
            {
                throw new MessageException("预点菜单数据为空");
            }
            if (model.MenuName.IsNullOrWhiteSpace())
            {
                throw new MessageException("请输入菜单名称");
            }

            var db = GetDb();
            var now = DateTime.Now;
            // With no current user, the modifier and creator are recorded as 0 with an empty name.
            var user = ServiceContext.Current?.User;
            model.ModifiedBy = user?.StaffId ?? 0;
            model.ModifiedName = user?.DisplayName ?? string.Empty;
            model.ModifiedOn = now;
            model.SyncStatus = 0;
            // Saving a menu that was deleted makes it live again, because the update path also
            // writes StatusCode.
            model.StatusCode = StatusNormal;

            // A row is inserted when Id is not positive or no row has that Id. A positive Id
            // supplied by the caller but not yet stored is kept as the new row's key.
            if (model.Id <= 0 || !await db.Queryable<PosPreorderMenuInfo>().AnyAsync(t => t.Id == model.Id))
            {
                var shop = ShopConfig.Instance;
                if (model.Id <= 0)
                {
                    model.Id = SnowFlakeUtil.GetId();
                }
                // BrandId and OrgId are filled from the shop only when not positive. ShopCode and
                // ShopName are filled only when null, so an empty string is kept.
                model.BrandId = model.BrandId > 0 ? model.BrandId : shop.BrandId;
                model.OrgId = model.OrgId > 0 ? model.OrgId : shop.OrgId;
                model.ShopCode ??= shop.ShopCode;
                model.ShopName ??= shop.ShopName;
                model.CreatedOn = now;
                model.CreatedBy = user?.StaffId ?? 0;
                model.CreatedName = user?.DisplayName ?? string.Empty;
                await db.Insertable(model).ExecuteCommandAsync();
            }
            else
            {
                // The update writes every column except the three creation fields. The model must
                // therefore carry current values for everything else, or they are overwritten.
                await db.Updateable(model)
                    .IgnoreColumns(nameof(PosPreorderMenuInfo.CreatedOn), nameof(PosPreorderMenuInfo.CreatedBy), nameof(PosPreorderMenuInfo.CreatedName))
                    .ExecuteCommandAsync();
            }
        }

        /// <summary>
        /// 删除预点菜单（逻辑删除）
        /// </summary>
        public async Task DeleteAsync(long id)
        {
            var now = DateTime.Now;
            var userId = ServiceContext.Current?.User?.StaffId ?? 0;
            var userName = ServiceContext.Current?.User?.DisplayName ?? string.Empty;
            // The update matches only live rows, so deleting twice, or deleting an id that does
            // not exist, affects 0 rows and throws.
            var count = await GetDb().Updateable<PosPreorderMenuInfo>()
                .SetColumns(t => new PosPreorderMenuInfo { StatusCode = StatusDeleted, ModifiedBy = userId, ModifiedName = userName, ModifiedOn = now, SyncStatus = 0 })
                .Where(t => t.Id == id && t.StatusCode == StatusNormal)
                .ExecuteCommandAsync();
            if (count <= 0)
            {
                throw new MessageException("预点菜单不存在或已删除");
            }
        }
    }
}
