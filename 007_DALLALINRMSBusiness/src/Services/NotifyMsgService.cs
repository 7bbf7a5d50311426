/*
 * Stores shop notification messages in the local database and reads them back. A locally created
 * message gets a snowflake id, a group taken from its type number, the type description as a
 * fallback title, and sync status 0. Messages received from the cloud as JSON are completed in a
 * similar way, set to sync status 1 and saved by id. Listing returns normal-status messages newest
 * first. Marking as read updates the unread rows in one statement, then updates the same objects
 * in memory and sets sync status back to 0.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.Enums;
using Newtonsoft.Json;
using SqlSugar;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 消息中心服务：新增消息、接收云端推送的消息、查询、标记已读
    /// </summary>
    public class NotifyMsgService : CommonBusiness
    {
        /// <summary>
        /// 数据状态：正常
        /// </summary>
        private const int StatusNormal = 1;

        /// <summary>
        /// 消息类型编号按千位分组（1xxx 订单消息，2xxx 业务消息，3xxx 通知消息）
        /// </summary>
        private const int GroupDivisor = 1000;

        /// <summary>
        /// 新增消息
        /// </summary>
        /// <param name="title">标题，为空时取消息类型的描述</param>
        /// <param name="level">消息级别</param>
        /// <param name="levelTargetId">级别对象Id（如门店Id）</param>
        /// <param name="type">消息类型</param>
        /// <param name="content">内容</param>
        /// <param name="relationData">关联数据（json）</param>
        public async Task<PosNotifyMessageInfo> AddNotifyMsg(string title, NotifyMsgLevel level, long levelTargetId, NotifyMsgType type, string content, string relationData)
        {
            // One timestamp serves as both created and modified time.
            var now = DateTime.Now;
            // Becomes 0 when there is no current user or staff id.
            var userId = ServiceContext.Current?.User?.StaffId ?? 0;
            // The group is the type number divided by 1000 with integer division. For example,
            // type 2015 goes in group 2.
            var msg = new PosNotifyMessageInfo
            {
                Id = SnowFlakeUtil.GetId(),
                NotifyMsgLevel = (int)level,
                LevelTargetId = levelTargetId,
                NotifyMsgGroup = (int)type / GroupDivisor,
                NotifyMsgType = (int)type,
                Title = title.IsNullOrWhiteSpace() ? type.GetDescription() : title,
                Content = content ?? string.Empty,
                RelationData = relationData ?? string.Empty,
                IsRead = 0,
                ReadStaffSerial = string.Empty,
                ReadStaffName = string.Empty,
                CreatedBy = userId,
                CreatedOn = now,
                ModifiedBy = userId,
                ModifiedOn = now,
                StatusCode = StatusNormal,
                SyncStatus = 0
            };
            // The returned object is the one inserted, including its generated Id.
            await GetDb().Insertable(msg).ExecuteCommandAsync();
            return msg;
        }

        /// <summary>
        /// 接收云端经 MQTT 推送的消息（单条或多条的 json），按Id保存
        /// </summary>
        public static void ReceiveNewNotifyMsgByMQTT(string msg)
        {
            // Null or blank payloads are ignored without logging.
            if (msg.IsNullOrWhiteSpace())
            {
                return;
            }
            try
            {
                var text = msg.Trim();
                // A leading "[" chooses list parsing. A single object that deserializes to null
                // becomes a one-item list, and the null is removed in the next step.
                var list = text.StartsWith("[")
                    ? JsonConvert.DeserializeObject<List<PosNotifyMessageInfo>>(text)
                    : new List<PosNotifyMessageInfo> { JsonConvert.DeserializeObject<PosNotifyMessageInfo>(text) };
                list = list?.Where(t => t != null).ToList() ?? new List<PosNotifyMessageInfo>();
                if (list.Count == 0)
                {
                    return;
                }

                var now = DateTime.Now;
                foreach (var item in list)
                {
                    // Only missing values are filled. An item that arrives with an Id keeps it, so
                    // the save updates an existing row with that key instead of adding a
                    // duplicate.
                    if (item.Id <= 0) item.Id = SnowFlakeUtil.GetId();
                    if (item.NotifyMsgGroup <= 0) item.NotifyMsgGroup = item.NotifyMsgType / GroupDivisor;
                    // A creation time sent by the cloud is kept. The modified time is always set
                    // to the moment of receipt.
                    if (item.CreatedOn == default) item.CreatedOn = now;
                    item.ModifiedOn = now;
                    if (item.StatusCode == 0) item.StatusCode = StatusNormal;
                    item.SyncStatus = 1;
                }
                // Storageable inserts or updates each row by primary key in one synchronous call.
                new CommonBusiness().GetDb().Storageable(list).ExecuteCommand();
            }
            catch (Exception ex)
            {
                // Any failure, including bad JSON or a database error, is logged with the raw
                // payload and not rethrown.
                LogUtil.Error("接收消息失败：" + msg, ex);
            }
        }

        /// <summary>
        /// 全部消息（最新的在前）
        /// </summary>
        public static async Task<List<PosNotifyMessageInfo>> GetAllNotifyMsg()
        {
            // Only rows with the normal status code are returned.
            return await new CommonBusiness().GetDb().Queryable<PosNotifyMessageInfo>()
                .Where(t => t.StatusCode == StatusNormal)
                .OrderBy(t => t.CreatedOn, OrderByType.Desc)
                .ToListAsync();
        }

        /// <summary>
        /// 标记消息为已读（记录阅读人）
        /// </summary>
        public static async Task ReadMsg(List<PosNotifyMessageInfo> msgs)
        {
            // Null and already-read entries are skipped. The method returns early when nothing
            // unread remains.
            var ids = msgs?.Where(t => t != null && t.IsRead == 0).Select(t => t.Id).ToList() ?? new List<long>();
            if (ids.Count == 0)
            {
                return;
            }
            var user = ServiceContext.Current?.User;
            var now = DateTime.Now;
            var staffId = user?.StaffId ?? 0;
            var staffSerial = user?.LoginName ?? string.Empty;
            var staffName = user?.UserName ?? string.Empty;
            // One update statement covers all the collected ids and records the current user as
            // reader.
            await new CommonBusiness().GetDb().Updateable<PosNotifyMessageInfo>()
                .SetColumns(t => new PosNotifyMessageInfo
                {
                    IsRead = 1,
                    ReadStaffId = staffId,
                    ReadStaffSerial = staffSerial,
                    ReadStaffName = staffName,
                    ReadTime = now,
                    ModifiedBy = staffId,
                    ModifiedOn = now,
                    SyncStatus = 0
                })
                .Where(t => ids.Contains(t.Id))
                .ExecuteCommandAsync();
            // In memory, only IsRead, ReadStaffId and ReadTime are changed. The reader's serial,
            // name and modified fields on these objects keep their earlier values.
            foreach (var msg in msgs.Where(t => t != null && ids.Contains(t.Id)))
            {
                msg.IsRead = 1;
                msg.ReadStaffId = staffId;
                msg.ReadTime = now;
            }
        }
    }
}
