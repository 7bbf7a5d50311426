/*
 * Finds every non-abstract type in this assembly that derives from BaseApi. Each public
 * non-virtual method on such a type that returns IActionResult or Task<IActionResult> is
 * registered under every name its ApiAttribute entries give. The static constructor builds this
 * registry once, before first use. GetApi then looks a name up, creates a fresh instance of the
 * declaring type through InstanceFactory, and returns it with the method and a compiled invoker.
 * Methods with parameters get an invoker taking the instance and an object array; parameterless
 * ones store null in its place.
 */
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.WinService.Cores.Attributes;

namespace DALLALIN.RMS.WinService.Cores.ApiHandles;

public static class ApiManager
{
    /// <summary>
    /// Maps each API name to its declaring type, method and invoker; it is filled only by Init and
    /// read by GetApi.
    /// </summary>
    private static Dictionary<string, Tuple<Type, MethodInfo, Delegate>> _cacheApis = new();

    private static readonly object _locker = new();

    static ApiManager()
    {
        Init();
    }

    private static void Init()
    {
        lock (_locker)
        {
            // IsApiInterface is given the base type, so BaseApi itself is skipped and only its
            // subclasses, direct or indirect, are scanned.
            Assembly.GetAssembly(typeof(ApiManager))!.GetTypes()
                .Where(b => IsApiInterface(b.BaseType) && !b.IsAbstract)
                .ToList()
                .ForEach(t =>
                {
                    // GetMethods returns public methods, inherited ones included; the return type
                    // must match exactly, so a method declared as returning ActionResult or
                    // Task<ActionResult> is not registered.
                    t.GetMethods().Where(b => !b.IsVirtual && (b.ReturnType == typeof(IActionResult) ||
                                              b.ReturnType == typeof(Task<IActionResult>)))
                        .ToList()
                        .ForEach(b =>
                        {
                            var apis = b.GetCustomAttributes(typeof(ApiAttribute)).ToList();
                            if (apis is { Count: > 0 })
                            {
                                foreach (var item in apis)
                                {
                                    var ac = (ApiAttribute)item;
                                    // A name already taken, by another method or by another
                                    // attribute on the same method, is logged and thrown; because
                                    // this runs inside the static constructor, ApiManager then
                                    // fails to initialize for every later use.
                                    if (_cacheApis.ContainsKey(ac.Name))
                                    {
                                        Common.Log.LogUtil.Warn($"api:{t.FullName},name:{ac.Name}重复");
                                        throw new MessageException($"api:{t.FullName},name:{ac.Name}重复");
                                    }

                                    if (b.GetParameters().Length == 0)
                                    {
                                        _cacheApis.Add(ac.Name, Tuple.Create(t, b, (Delegate)null));
                                    }
                                    else
                                    {
                                        var handle = CreateMethodInvoker(b);
                                        _cacheApis.Add(ac.Name, Tuple.Create(t, b, handle));
                                    }
                                }
                            }
                        });
                });
        }
    }

    private static bool IsApiInterface(Type type)
    {
        if (type == null)
        {
            return false;
        }

        Type baseType = type;
        while (baseType != null)
        {
            if (baseType == typeof(BaseApi))
            {
                return true;
            }

            baseType = baseType.BaseType;
        }

        return false;
    }

    public static Tuple<BaseApi, MethodInfo, Delegate> GetApi(string name)
    {
        if (!_cacheApis.ContainsKey(name))
        {
            throw new Exception("未能找到Api:" + name);
        }

        Tuple<Type, MethodInfo, Delegate> api = _cacheApis[name];
        // A new instance is created on every call, so state set on it, such as Request, belongs to
        // that one call.
        var instance = (BaseApi)InstanceFactory.CreateInstance(api.Item1);
        return Tuple.Create(instance, api.Item2, api.Item3);
    }

    private static Delegate CreateMethodInvoker(MethodInfo methodInfo)
    {
        var parameters = methodInfo.GetParameters();
        var parameterTypes = parameters.Select(p => p.ParameterType).ToArray();

        // For static methods the instance parameter is still declared but left unused, so every
        // delegate has the same signature.
        var instanceParam = Expression.Parameter(typeof(object));
        var parametersParam = Expression.Parameter(typeof(object[]));

        var callParameters = new Expression[parameterTypes.Length];
        for (int i = 0; i < parameterTypes.Length; i++)
        {
            // Each argument is read from the array by position and cast to the declared type,
            // unboxing value types; e.g. for M(string a, int b) the call becomes
            // M((string)args[0], (int)args[1]), and a wrong type or too short an array fails when
            // the delegate is invoked.
            callParameters[i] = Expression.Convert(
                Expression.ArrayIndex(parametersParam, Expression.Constant(i)),
                parameterTypes[i]);
        }

        Expression instanceExpr = methodInfo.IsStatic
            ? null
            : Expression.Convert(instanceParam, methodInfo.DeclaringType);

        var call = methodInfo.IsStatic
            ? Expression.Call(methodInfo, callParameters)
            : Expression.Call(instanceExpr, methodInfo, callParameters);

        // Task<IActionResult> has Task as its base type, which selects the async signature;
        // IActionResult is an interface and has no base type, so it falls to the else branch.
        if (methodInfo.ReturnType.BaseType == typeof(Task))
        {
            var castExpression = Expression.Convert(call, typeof(Task<IActionResult>));
            var lambda = Expression.Lambda<Func<object, object[], Task<IActionResult>>>(castExpression, instanceParam, parametersParam);
            return lambda.Compile();
        }
        else
        {
            var methodExpr = Expression.Convert(call, typeof(IActionResult));
            var lambda = Expression.Lambda<Func<object, object[], IActionResult>>(methodExpr, instanceParam, parametersParam);
            return lambda.Compile();
        }
    }
    
    public static class InstanceFactory
    {
        private static readonly ConcurrentDictionary<Type, Func<object>> _constructorCache = new();

        public static object CreateInstance(Type type)
        {
            // Expression.New needs a public parameterless constructor, so an API class without one
            // fails here; the compiled factory is cached per type and reused on later calls.
            var constructor = _constructorCache.GetOrAdd(type, t =>
            {
                var newExpression = Expression.New(t);
                var lambda = Expression.Lambda<Func<object>>(newExpression);
                return lambda.Compile();
            });

            return constructor();
        }
    }
}
