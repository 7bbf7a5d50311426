/*
 * Generic dialog base over BaseComponent, typed by a class result; it adds no members of its own.
 */
using System.Text.Json;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.POS.Components.Cores;

namespace DALLALIN.RMS.POS.Components.Cores;

public class BaseDialog<TResult>:BaseComponent
        where TResult:class
{
     
}
