/*
 * Signs POS staff in and turns a staff row into the LoginInfo used elsewhere, with operation
 * rights and dish-ordering limits parsed from the staff record. AccountLogin checks the account
 * and password, then hands off to GenerateLoginInfo, which calls the two parsers. CheckUserRight
 * reuses the same operation parser for a single check. Every failed login logs the reason and
 * returns null rather than throwing.
 */
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.Models.Entitys;
using Newtonsoft.Json;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 账号服务：员工登录、登录信息生成、操作权限校验
    /// </summary>
    public partial class AccountService : CommonBusiness
    {
        #region 登录

        /// <summary>
        /// 账号登录：按员工编号查找启用的员工并校验密码
        /// </summary>
        /// <param name="userName">员工编号（登录账号）</param>
        /// <param name="password">密码（明文或MD5）</param>
        /// <param name="isMd5Password">password 是否已是MD5，true 则不再加密</param>
        /// <returns>登录信息；账号不存在、已停用或密码错误时返回 null</returns>
        public LoginInfo AccountLogin(string userName, string password, bool isMd5Password)
        {
            // A whitespace-only user name or a null password ends the attempt before any query. An
            // empty password still goes on.
            if (userName.IsNullOrWhiteSpace() || password == null)
            {
                return null;
            }

            // The serial is trimmed so that spaces typed around the login name still match
            // StaffSerial.
            var serial = userName.Trim();
            // Only rows with StatusCode 1 are considered, and First returns null when no row
            // matches.
            var staff = GetDb().Queryable<BiStaffInfo>()
                .Where(t => t.StaffSerial == serial && t.StatusCode == 1)
                .First();
            if (staff == null)
            {
                LogUtil.Info("登录失败，账号不存在：" + serial);
                return null;
            }
            // This is checked apart from the lookup so the log can tell a disabled account from a
            // missing one.
            if (staff.IsEnable != 1)
            {
                LogUtil.Info("登录失败，账号已停用：" + serial);
                return null;
            }

            var md5Password = isMd5Password ? password : SecurityUtil.ConvertToMD5(password);
            // The stored hash and the supplied value are compared ignoring case, so upper- and
            // lower-case hex digests match. A staff row with no stored password can never log in.
            if (staff.LoginPassword.IsNullOrWhiteSpace() || !staff.LoginPassword.Equals(md5Password, StringComparison.OrdinalIgnoreCase))
            {
                LogUtil.Info("登录失败，密码错误：" + serial);
                return null;
            }

            return GenerateLoginInfo(staff);
        }

        /// <summary>
        /// 由员工信息生成登录信息（含操作权限与可点菜范围）
        /// </summary>
        /// <param name="staff">员工</param>
        /// <returns>登录信息；staff 为 null 时返回 null</returns>
        public LoginInfo GenerateLoginInfo(BiStaffInfo staff)
        {
            if (staff == null)
            {
                return null;
            }

            // Several fields carry the same value under different names. StaffId fills StaffId,
            // UID and OprID; StaffSerial fills LoginName and WorkCode; Mobile fills three phone
            // fields.
            var loginInfo = new LoginInfo
            {
                StaffId = staff.StaffId,
                UID = staff.StaffId,
                OprID = staff.StaffId,
                LoginName = staff.StaffSerial,
                WorkCode = staff.StaffSerial,
                UserName = staff.StaffName,
                FullName = staff.StaffName,
                DisplayName = staff.StaffDisplayName,
                Mobile = staff.Mobile,
                Phone = staff.Mobile,
                MobilePhoneNum = staff.Mobile,
                ShopId = staff.OrgId,
                LoginTime = DateTime.Now,
                IsSupperAdmin = staff.IsSystem == 1,
                Operations = GetStaffOperations(staff),
                OrderDishConfigs = GetStaffOrderDishConfigs(staff)
            };
            return loginInfo;
        }

        #endregion

        #region 权限

        /// <summary>
        /// 校验员工是否拥有某项操作权限（系统级账号拥有全部权限）
        /// </summary>
        /// <param name="staff">员工</param>
        /// <param name="operationType">操作类型（PosOperateType 的值）</param>
        public static bool CheckUserRight(BiStaffInfo staff, int operationType)
        {
            if (staff == null)
            {
                return false;
            }
            // System accounts pass every check without PosOperations being read.
            if (staff.IsSystem == 1)
            {
                return true;
            }
            return GetStaffOperations(staff).Contains(operationType);
        }

        /// <summary>
        /// 解析员工的操作权限（逗号分隔的操作类型值）
        /// </summary>
        private static List<int> GetStaffOperations(BiStaffInfo staff)
        {
            if (staff.PosOperations.IsNullOrWhiteSpace())
            {
                return new List<int>();
            }
            // Entries may be separated by commas, semicolons or spaces. Entries that are not
            // integers are dropped and duplicates removed, so "3,5;x 5" gives [3, 5].
            return staff.PosOperations
                .Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(t => int.TryParse(t, out var v) ? (int?)v : null)
                .Where(t => t.HasValue)
                .Select(t => t.Value)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// 解析员工的可点菜范围，空为不限
        /// </summary>
        private static List<LoginOrderDishConfig> GetStaffOrderDishConfigs(BiStaffInfo staff)
        {
            if (staff.OrderDishConfig.IsNullOrWhiteSpace())
            {
                return new List<LoginOrderDishConfig>();
            }
            // A value that is not valid JSON is logged with the staff serial and gives an empty
            // list instead of an exception. A JSON null also gives an empty list.
            try
            {
                return JsonConvert.DeserializeObject<List<LoginOrderDishConfig>>(staff.OrderDishConfig) ?? new List<LoginOrderDishConfig>();
            }
            catch (Exception ex)
            {
                LogUtil.Error("员工可点菜范围格式错误：" + staff.StaffSerial, ex);
                return new List<LoginOrderDishConfig>();
            }
        }

        #endregion
    }
}
