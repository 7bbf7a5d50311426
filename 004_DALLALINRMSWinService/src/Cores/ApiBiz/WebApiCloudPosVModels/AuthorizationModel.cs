using DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using System;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz.WebApiCloudPosVModels
{
    /// <summary>
    /// 授权账户模型
    /// </summary>
    [Serializable]
    public class AuthorizationModel
    {
        /// <summary>
        /// 授权用户操作权限类型级别
        /// </summary>
        public PosOperateType OperationType { get; set; }

        /// <summary>
        /// 操作用户账户Id[限制为登录点菜用户]
        /// </summary>
        public int LoginUserId { get; set; }
    }
}
