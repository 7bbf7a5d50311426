/*
 * Defines a plain result object whose only state is a boolean success flag, with no behavior.
 */
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Models;
using BootstrapBlazor.Components;

namespace DALLALIN.RMS.POS.Pages.Member.Recharge;


public class MemberRechargeDialogResult
{
    /// <summary>
    /// Defaults to false until a caller sets it.
    /// </summary>
    public bool IsSuccess { get; set; }
}
