namespace DALLALIN.RMS.Models.Enums
{
    /// <summary>
    /// 返回对应的快捷键
    /// </summary>
    public class ShortcutKeyProperyAttribute : Attribute
    {
        /// <summary>
        ///  快捷键
        /// </summary>
        public string ShortcutKey { get; set; }
    }
}
