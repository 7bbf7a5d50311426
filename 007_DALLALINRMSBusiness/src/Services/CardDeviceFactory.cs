/*
 * Maps a card-reader model name to a driver type found by reflection and creates an instance of
 * that driver for a given port and baud rate. The first request for a model scans the loaded
 * assemblies, plus the driver assembly in the program directory if it exists. A type matches when
 * it is a concrete AbstractCardDeviceApi subclass, has a (string, string, int) constructor and
 * lists the model in its static SupportedReaderTypes. The result, including "not found", is cached
 * per trimmed model name, ignoring case, for the life of the process. Every failure path logs the
 * problem and returns null instead of throwing.
 */
using System.Collections.Concurrent;
using System.Reflection;
using DALLALIN.RMS.Common.CardOperateApi;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.Business
{
    /// <summary>
    /// IC卡读卡器工厂：按读卡器型号取驱动。
    /// 驱动是 <see cref="AbstractCardDeviceApi"/> 的子类，放在程序目录的驱动程序集（CardDevice.dll）或已加载的程序集中，
    /// 以公共静态成员 SupportedReaderTypes（string[]）声明支持的型号，并有构造函数 (string readerType, string port, int baudRate)。
    /// </summary>
    public static class CardDeviceFactory
    {
        /// <summary>
        /// 驱动程序集文件名
        /// </summary>
        public const string DriverAssemblyFileName = "CardDevice.dll";

        /// <summary>
        /// Looked up first as a public static field and then as a public static property, so
        /// drivers may declare either.
        /// </summary>
        private const string SupportedReaderTypesMember = "SupportedReaderTypes";

        /// <summary>
        /// 型号 → 驱动类型（找不到时为 null）
        /// </summary>
        private static readonly ConcurrentDictionary<string, Type> _driverTypes = new ConcurrentDictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 取读卡器操作；没有该型号的驱动时返回 null
        /// </summary>
        /// <param name="readerType">读卡器型号</param>
        /// <param name="port">端口（USB 或串口名）</param>
        /// <param name="baudRate">波特率</param>
        public static AbstractCardDeviceApi GetCardDeviceApi(string readerType, string port, int baudRate)
        {
            if (readerType.IsNullOrWhiteSpace())
            {
                return null;
            }
            // A null result is cached too, so a model with no driver is not rescanned on later
            // calls. A driver dropped in afterwards is only found once the process restarts.
            var driverType = _driverTypes.GetOrAdd(readerType.Trim(), FindDriverType);
            if (driverType == null)
            {
                LogUtil.Info($"未找到读卡器驱动：{readerType}");
                return null;
            }
            try
            {
                // The trimmed model is passed to the driver, matching the key it was found under.
                // The constructor check in FindDriverType guarantees this signature exists, so
                // failures here come from inside the driver constructor.
                return (AbstractCardDeviceApi)Activator.CreateInstance(driverType, readerType.Trim(), port, baudRate);
            }
            catch (Exception ex)
            {
                LogUtil.Error($"创建读卡器驱动失败：{readerType}", ex);
                return null;
            }
        }

        /// <summary>
        /// 在驱动程序集与已加载的程序集中找支持该型号的驱动类型
        /// </summary>
        private static Type FindDriverType(string readerType)
        {
            var assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            var driverPath = Path.Combine(AppContext.BaseDirectory, DriverAssemblyFileName);
            // Skips loading when an assembly from that exact path is already in the domain.
            // Dynamic assemblies are excluded because they have no Location to compare.
            if (File.Exists(driverPath) && !assemblies.Any(a => !a.IsDynamic && string.Equals(a.Location, driverPath, StringComparison.OrdinalIgnoreCase)))
            {
                try
                {
                    assemblies.Add(Assembly.LoadFrom(driverPath));
                }
                catch (Exception ex)
                {
                    LogUtil.Error("加载读卡器驱动程序集失败：" + driverPath, ex);
                }
            }

            foreach (var assembly in assemblies.Where(a => !a.IsDynamic).Distinct())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // A partially loadable assembly still contributes the types that did load,
                    // instead of being skipped entirely.
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    if (type.IsAbstract || !typeof(AbstractCardDeviceApi).IsAssignableFrom(type))
                    {
                        continue;
                    }
                    if (type.GetConstructor(new[] { typeof(string), typeof(string), typeof(int) }) == null)
                    {
                        continue;
                    }
                    var supported = GetSupportedReaderTypes(type);
                    if (supported.Any(t => string.Equals(t, readerType, StringComparison.OrdinalIgnoreCase)))
                    {
                        // The first matching type in assembly enumeration order wins if several
                        // drivers claim the same model.
                        return type;
                    }
                }
            }
            return null;
        }

        private static IEnumerable<string> GetSupportedReaderTypes(Type type)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
            object value = type.GetField(SupportedReaderTypesMember, flags)?.GetValue(null)
                ?? type.GetProperty(SupportedReaderTypesMember, flags)?.GetValue(null);
            // A member that is missing, null or not a sequence of strings yields an empty list, so
            // that type simply never matches.
            return value as IEnumerable<string> ?? Enumerable.Empty<string>();
        }
    }
}
