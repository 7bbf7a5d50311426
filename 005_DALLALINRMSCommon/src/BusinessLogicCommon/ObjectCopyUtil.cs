/*
 * Provides reflection-based object helpers. The deep clone walks fields and array elements and
 * keeps a map from each source reference to its copy. The property copy moves same-named public
 * properties into a new instance of another type. Equality compares the JSON serializations of two
 * objects.
 */
using System.Reflection;
using Newtonsoft.Json;

namespace DALLALIN.RMS.BusinessLogicCommon
{
    /// <summary>
    /// 对象复制：深拷贝、同名属性复制、按内容比较
    /// </summary>
    public static class ObjectCopyUtil
    {
        #region 深拷贝

        /// <summary>
        /// MemberwiseClone is protected on object, so it is fetched once by reflection and used to
        /// shallow-copy any instance before its fields are replaced.
        /// </summary>
        private static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// 深拷贝：复制整个对象图（含私有字段、数组、集合），共享引用与循环引用在副本中保持同样结构；
        /// 字符串、委托与指针类型沿用原引用
        /// </summary>
        public static T DeepCloneByEmit<T>(this T source)
        {
            if (source == null) return default;
            // The visited map uses reference equality, so objects that override Equals are not
            // merged. A reference seen twice maps to one copy, which keeps shared and cyclic
            // references in the same shape.
            return (T)CloneObject(source, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
        }

        /// <summary>
        /// Values of these types are returned as they are. This includes Type and MemberInfo
        /// objects, so reflection metadata is never copied.
        /// </summary>
        private static bool IsImmutable(Type type) =>
            type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) ||
            type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || type.IsPointer ||
            typeof(Delegate).IsAssignableFrom(type) || typeof(Type).IsAssignableFrom(type) || typeof(MemberInfo).IsAssignableFrom(type);

        private static object CloneObject(object source, Dictionary<object, object> visited)
        {
            if (source == null) return null;
            var type = source.GetType();
            if (IsImmutable(type)) return source;
            // Value types skip the lookup, because boxed copies have no identity worth sharing.
            if (!type.IsValueType && visited.TryGetValue(source, out var existing)) return existing;

            if (source is Array array)
            {
                var elementType = type.GetElementType();
                var copy = (Array)array.Clone();
                // The copy is registered before its elements are cloned, so an element that points
                // back to this array resolves to the copy instead of recursing forever.
                visited[source] = copy;
                // Arrays of immutable elements are already complete after the shallow Clone above.
                if (!IsImmutable(elementType))
                {
                    if (array.Rank == 1)
                    {
                        for (var i = 0; i < array.Length; i++) copy.SetValue(CloneObject(array.GetValue(i), visited), i);
                    }
                    else
                    {
                        // EnumerateIndices fills the shared indices array in place, and each
                        // yielded item means it holds the next position. For a 2x3 array the order
                        // is (0,0), (0,1), (0,2), (1,0) and so on.
                        var indices = new int[array.Rank];
                        foreach (var _ in EnumerateIndices(array, indices, 0))
                        {
                            copy.SetValue(CloneObject(array.GetValue(indices), visited), indices);
                        }
                    }
                }
                return copy;
            }

            var clone = MemberwiseCloneMethod.Invoke(source, null);
            // Registering the clone before walking its fields lets self-references inside the
            // object resolve to the clone.
            if (!type.IsValueType) visited[source] = clone;
            // The walk climbs the base types with DeclaredOnly, so private fields declared in base
            // classes are reached, and each field is visited once.
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Fields of immutable type and null fields keep the values MemberwiseClone
                    // already copied. A field typed as object that holds a string still ends up
                    // shared, because CloneObject checks the runtime type.
                    if (IsImmutable(field.FieldType)) continue;
                    var value = field.GetValue(source);
                    if (value == null) continue;
                    field.SetValue(clone, CloneObject(value, visited));
                }
            }
            return clone;
        }

        private static IEnumerable<bool> EnumerateIndices(Array array, int[] indices, int dimension)
        {
            // The loop runs between each dimension's lower and upper bounds, so arrays that are
            // not zero-based are also covered.
            for (var i = array.GetLowerBound(dimension); i <= array.GetUpperBound(dimension); i++)
            {
                indices[dimension] = i;
                if (dimension == array.Rank - 1)
                {
                    yield return true;
                }
                else
                {
                    foreach (var x in EnumerateIndices(array, indices, dimension + 1)) yield return x;
                }
            }
        }

        #endregion

        #region 属性复制

        /// <summary>
        /// 新建 TTo，把 source 中同名、可读写且类型可赋值的公共属性复制过去（浅复制），整数属性复制到同名的枚举属性；source 为 null 得 null
        /// </summary>
        public static TTo CopyFrom<TFrom, TTo>(TFrom source) where TTo : new()
        {
            if (source == null) return default;
            var target = new TTo();
            var targetProps = typeof(TTo).GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name);
            foreach (var sp in typeof(TFrom).GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!sp.CanRead || sp.GetIndexParameters().Length > 0) continue;
                if (!targetProps.TryGetValue(sp.Name, out var tp)) continue;
                // A nullable enum target is unwrapped, and a primitive source is converted with
                // Enum.ToObject without checking that the value is defined. For example, 7 becomes
                // an enum value of 7 even with no member of that value.
                var enumType = Nullable.GetUnderlyingType(tp.PropertyType) ?? tp.PropertyType;
                if (enumType.IsEnum && sp.PropertyType.IsPrimitive)
                {
                    tp.SetValue(target, Enum.ToObject(enumType, sp.GetValue(source)));
                    continue;
                }
                // Properties whose types are not assignable are skipped silently. For example, an
                // int? source is not copied into an int target.
                if (!tp.PropertyType.IsAssignableFrom(sp.PropertyType)) continue;
                tp.SetValue(target, sp.GetValue(source));
            }
            return target;
        }

        #endregion

        #region 比较

        /// <summary>
        /// Looping references are dropped instead of throwing. Dates are written with seven
        /// fractional digits, so values that differ only in ticks compare unequal.
        /// </summary>
        private static readonly JsonSerializerSettings CompareSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            DateFormatString = "yyyy-MM-dd HH:mm:ss.fffffff",
        };

        /// <summary>
        /// 按内容比较两个对象（序列化后的 JSON 相同即相等）；两者都为 null 相等
        /// </summary>
        public static bool AreEqual<T>(T left, T right)
        {
            if (left == null && right == null) return true;
            if (left == null || right == null) return false;
            // Equality rests on the serialized text, so the property order and the runtime type's
            // members both affect the outcome.
            return JsonConvert.SerializeObject(left, CompareSettings) == JsonConvert.SerializeObject(right, CompareSettings);
        }

        #endregion
    }
}
