/*
 * Marks a component class with the path of a JavaScript module, together with flags for how that
 * module is called and whether it is initialized and released automatically with the component;
 * Path is null when no path is given.
 */
using System;

namespace DALLALIN.RMS.POS.Components.Cores
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleAutoLoaderAttribute : Attribute
    {
        /// <summary>
        /// 模块地址
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// 模块调用方式
        /// </summary>
        public bool JSObjectReference { get; set; } = false;

        /// <summary>
        /// 是否自动初始化，组件初始化时，自动调用InitModule方法
        /// </summary>
        public bool AutoInvokeInit { get; set; } = true;

        /// <summary>
        /// 是否自动卸载，组件卸载时，自动释放模块
        /// </summary>
        public bool AutoInvokeDispose { get; set; } = true;

        public ModuleAutoLoaderAttribute(string path = null)
        {
            Path = path;
        }
    }
}
