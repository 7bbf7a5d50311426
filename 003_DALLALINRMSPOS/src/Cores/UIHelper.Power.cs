/*
 * Decides whether a POS operation may go ahead, first from a login's own rights and then, if
 * needed, through an authorization dialog. RightVerifyPower chooses which login to test and runs
 * the private rights check and an optional extra condition. On a direct pass it records that
 * login's staff id in LocalData.AuthStaffId. Any failure, whether of rights or of the extra
 * condition, leads to ConfirmAuthDialog, and only the login that dialog returns decides the
 * result.
 */
using BootstrapBlazor.Components;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.Common;

namespace DALLALIN.RMS.POS.Cores
{
    /// <summary>
    /// 界面公共方法：操作权限校验
    /// </summary>
    public static partial class UIHelper
    {
        #region 权限

        /// <summary>
        /// 判断登录信息是否拥有某项操作权限（超级管理员拥有全部权限；NoneRights 不需要权限）
        /// </summary>
        private static VerifyPowerStatus VerifyPower(PosOperateType operation, LoginInfo loginUser)
        {
            if (loginUser == null)
            {
                return VerifyPowerStatus.NoPower;
            }
            if (operation == PosOperateType.NoneRights || loginUser.IsSupperAdmin)
            {
                return VerifyPowerStatus.Ok;
            }
            // A null Operations list counts as no rights rather than throwing. The operation is
            // compared by its integer value, so the list must hold those values.
            return loginUser.Operations != null && loginUser.Operations.Contains((int)operation)
                ? VerifyPowerStatus.Ok
                : VerifyPowerStatus.NoPower;
        }

        /// <summary>
        /// 判断当前操作员是否有权限
        /// </summary>
        /// <param name="operation">操作</param>
        public static VerifyPowerStatus VerifyPower(PosOperateType operation)
        {
            return VerifyPower(operation, LocalData.CurrentUser);
        }

        /// <summary>
        /// 权限验证：操作员（staffId 为 0 时为当前操作员）有权限且其它条件通过时直接通过；
        /// 否则弹出授权框，由有权限的员工输入账号密码授权
        /// </summary>
        /// <param name="operation">操作</param>
        /// <param name="alertDialog">弹框服务</param>
        /// <param name="staffId">校验的员工，0 为当前操作员</param>
        /// <param name="msg">授权框提示</param>
        /// <param name="andOtherPower">其它条件校验，返回不为空时为不通过的原因，需要授权</param>
        /// <param name="checkOtherPower">授权人的其它条件校验，返回不为空时为不通过的原因</param>
        /// <returns>是否通过</returns>
        public static async Task<bool> RightVerifyPower(PosOperateType operation, AlertDialog alertDialog, long staffId = 0, string msg = "", Func<Task<string>> andOtherPower = null, Func<LoginInfo, Task<string>> checkOtherPower = null)
        {
            var loginUser = LocalData.CurrentUser;
            // Another staff member is loaded only when the id is positive and differs from the
            // current user's. When CurrentUser is null, any positive id is loaded.
            if (staffId > 0 && staffId != loginUser?.StaffId)
            {
                loginUser = new AccountService().GenerateLoginInfo(DataCache.Instance.GetStaffById(staffId));
            }

            var otherMsg = string.Empty;
            // The extra condition runs only after the rights check passes. A reason it returns
            // sends the flow on to the dialog, and it becomes the dialog text when msg is empty.
            if (VerifyPower(operation, loginUser) == VerifyPowerStatus.Ok)
            {
                otherMsg = andOtherPower == null ? string.Empty : await andOtherPower();
                if (otherMsg.IsNullOrWhiteSpace())
                {
                    // 本人有权限，授权人即操作员本人
                    LocalData.AuthStaffId = loginUser.StaffId;
                    return true;
                }
            }

            // The dialog text is the caller's msg if given, else the extra condition's reason,
            // else a generic message with the operation's description. checkOtherPower is handed
            // on so the dialog can test the authorizer.
            var option = new DialogCompOption()
            {
                Title = "权限验证",
                Size = Size.Medium,
                ComponentParamters = new Dictionary<string, object>()
                {
                    { nameof(ConfirmAuthDialog.CurrentOperation), operation },
                    { nameof(ConfirmAuthDialog.Msg), msg.IsNullOrWhiteSpace() ? (otherMsg.IsNullOrWhiteSpace() ? $"当前操作员没有[{operation.GetDescription()}]权限，请授权" : otherMsg) : msg },
                    { nameof(ConfirmAuthDialog.CheckOtherPermission), checkOtherPower }
                }
            };
            // 授权成功时 ConfirmAuthDialog 已记录授权人（LocalData.AuthStaffId）
            var authUser = await alertDialog.ShowDialog<ConfirmAuthDialog, LoginInfo>(option);
            // Only a non-null login returned by the dialog counts as a pass.
            return authUser != null;
        }

        #endregion
    }
}
