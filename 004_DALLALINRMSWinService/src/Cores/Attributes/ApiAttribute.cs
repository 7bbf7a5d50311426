/*
 * Marks a method as an API under Name; repeatable for several names.
 */
namespace DALLALIN.RMS.WinService.Cores.Attributes;

[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public class ApiAttribute : Attribute
{
    public string Name { get; set; }

    public ApiAttribute(string name)
    {
        Name = name;
    }
}
