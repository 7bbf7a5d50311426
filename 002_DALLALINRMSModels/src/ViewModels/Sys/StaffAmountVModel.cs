/*
 * Pairs a staff id with a decimal amount and a role permission limit type.
 */
using DALLALIN.RMS.Models.Enums.System;

namespace DALLALIN.RMS.Models.ViewModels.Sys
{
    public class StaffAmountVModel
    {
        public long StaffId { get; set; }
        public decimal Amount { get; set; }

        public RolePermissionLimitType PermissionType { get; set; }
    }
}
