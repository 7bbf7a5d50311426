namespace DALLALIN.RMS.Common.Attributes
{
    /// <summary>
    /// 忽略登录验证：标记的接口方法无需登录即可调用
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class SkipAuthorizeAttribute : Attribute
    {
    }
}
