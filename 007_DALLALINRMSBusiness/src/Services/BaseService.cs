/*
 * Shared helpers for business code. They write a system operation log row from the current
 * ServiceContext, fill that context for work that runs without a logged-in request, and build a
 * deposit fee stamped with the current user. AddSystemOperationLog and CreateDepositFee both read
 * user and terminal from ServiceContext.Current. BuildServieContext fills in a missing user or
 * terminal so those methods have values to record.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Common.SnowFlake;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 基础服务：系统操作日志、后台任务的业务上下文、押金费用
    /// </summary>
    public class BaseService
    {
        #region 系统操作日志

        /// <summary>
        /// 添加系统操作日志（操作人、授权人、终端取当前业务上下文）
        /// </summary>
        /// <param name="operationType">操作类型</param>
        /// <param name="content">操作内容</param>
        public static async Task AddSystemOperationLog(LogOperationType operationType, string content)
        {
            // Every failure, including the staff lookup and the insert, is logged and swallowed,
            // so an operation never fails just because its log row could not be written.
            try
            {
                var context = ServiceContext.Current;
                var user = context?.User;
                var terminal = context?.RequestTerminal;
                var authId = context?.LastOperateAuthId ?? 0;
                var db = new CommonBusiness().GetDb();
                string authName = string.Empty;
                // When a different staff member authorised the last operation, their display name
                // is looked up. Otherwise the operator is recorded as their own authoriser, and
                // authId is replaced with the user's id.
                if (authId > 0 && authId != user?.StaffId)
                {
                    // A missing staff row leaves the authoriser name empty but keeps the id.
                    authName = (await db.Queryable<BiStaffInfo>().InSingleAsync(authId))?.StaffDisplayName ?? string.Empty;
                }
                else
                {
                    authId = user?.StaffId ?? 0;
                    authName = user?.DisplayName ?? string.Empty;
                }

                var now = DateTime.Now;
                // Unused text columns get empty strings rather than nulls. ModuleType is the
                // operation code divided by 1000000 with integer division, minus 1: 3000012 gives
                // 3 - 1 = 2, stored as "2".
                var log = new PosSystemOperationLogInfo
                {
                    Id = SnowFlakeUtil.GetId(),
                    OrgId = ShopConfig.Instance.OrgId,
                    ModuleType = ((int)operationType / 1000000 - 1).ToString(),
                    OperationType = ((int)operationType).ToString(),
                    OperationTypeName = operationType.GetDescription(),
                    OperationTime = now,
                    OperatorId = user?.StaffId ?? 0,
                    OperatorName = user?.DisplayName ?? string.Empty,
                    AuthorizerId = authId,
                    AuthorizerName = authName,
                    BusinessDate = DataCache.Instance.CurrentBusinessDate.Date,
                    Content = content ?? string.Empty,
                    GroupUniFlag = string.Empty,
                    OrderSerialNumber = string.Empty,
                    ConsumptionSerialNumber = string.Empty,
                    TerminalId = terminal?.DeviceId ?? 0,
                    TerminalName = terminal?.Name ?? string.Empty,
                    TerminalType = (int)(terminal?.TerminalType ?? default),
                    TerminalTypeName = terminal == null ? string.Empty : terminal.TerminalType.GetDescription(),
                    TerminalMac = terminal?.Code ?? string.Empty,
                    TerminalIp = terminal?.IP ?? string.Empty,
                    ExtraJson = string.Empty,
                    StatusCode = 1,
                    CreatedOn = now
                };
                await db.Insertable(log).ExecuteCommandAsync();
            }
            catch (Exception ex)
            {
                LogUtil.Error("添加系统操作日志失败：" + operationType, ex);
            }
        }

        #endregion

        #region 业务上下文

        /// <summary>
        /// 为后台任务构建业务上下文：以系统账号为当前用户，本机终端为请求终端
        /// </summary>
        public static void BuildServieContext()
        {
            var context = ServiceContext.Current;
            // Only a missing user is filled in, so a context that already has a real user keeps
            // it.
            if (context.User == null)
            {
                var db = new CommonBusiness().GetDb();
                // The enabled system account with the lowest StaffId is taken, so the same account
                // is chosen every run. When there is none, a synthetic super-admin with StaffId 0
                // is used.
                var systemStaff = db.Queryable<BiStaffInfo>()
                    .Where(t => t.IsSystem == 1 && t.IsEnable == 1 && t.StatusCode == 1)
                    .OrderBy(t => t.StaffId)
                    .First();
                context.User = systemStaff != null
                    ? new AccountService().GenerateLoginInfo(systemStaff)
                    : new BusinessLogicCommon.POSBiz.Models.LoginInfo
                    {
                        StaffId = 0,
                        LoginName = "system",
                        UserName = "系统",
                        DisplayName = "系统",
                        IsSupperAdmin = true,
                        LoginTime = DateTime.Now
                    };
            }
            // The terminal is filled in separately from the user, using the terminal this program
            // runs on. When that terminal is unknown, DeviceId is 0 and the name falls back to the
            // system name.
            if (context.RequestTerminal == null)
            {
                var terminal = ServiceContext.CurrentRunTerminalInfo;
                context.RequestTerminal = new DefaultRequestTerminal
                {
                    Code = terminal?.UniqueCode ?? string.Empty,
                    DeviceId = terminal?.TerminalId ?? 0,
                    IP = string.Empty,
                    Name = terminal?.TerminalName ?? "系统",
                    TerminalType = terminal == null ? default : (TerminalType)terminal.TerminalType
                };
            }
        }

        #endregion

        #region 押金

        /// <summary>
        /// 按门店押金设置生成订单的押金费用（未保存）
        /// </summary>
        /// <param name="peopleNum">人数</param>
        /// <param name="order">订单</param>
        /// <param name="consumption">账单</param>
        /// <param name="depositCollectionMethod">押金收取方式：1 按人数，其它按桌</param>
        /// <param name="depositCollectionAmount">押金金额（按人数时为每人金额）</param>
        public static OrderFeeData CreateDepositFee(int peopleNum, OrderData order, ConsumptionData consumption, int depositCollectionMethod, decimal depositCollectionAmount)
        {
            // 押金规则（收取方式与金额）随费用保存：押金框按它显示按人数或按桌
            var user = ServiceContext.Current?.User;
            // The fee gets a new snowflake id. The creator falls back to id 0 and a null name when
            // the context has no user.
            return ModelHelper.CreateDepositFee(peopleNum, order, consumption, depositCollectionMethod, depositCollectionAmount,
                SnowFlakeUtil.GetId(), user?.StaffId ?? 0, user?.DisplayName, DateTime.Now);
        }

        #endregion
    }
}
