/*
 * Marks a method with the POS operation it requires and an optional operation name. At most one is
 * allowed per method, and overrides do not inherit it.
 */
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using Role = DALLALIN.RMS.BusinessLogicCommon.Enums.Role;
using System;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class VerifyOperationAttribute : Attribute
    {
        public Role.PosOperateType OperatorType { get; set; }

        public string OperationName { get; set; }

        public VerifyOperationAttribute(Role.PosOperateType operationType)
        {
            OperatorType = operationType;
            // The one-argument form stores an empty string rather than null.
            OperationName = string.Empty;
        }

        public VerifyOperationAttribute(Role.PosOperateType operationType,string operationName)
        {
            OperatorType = operationType;
            OperationName = operationName;
        }
    }
}
