using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Components.Cores
{
    /// <summary>
    /// Wraps a JS module reference so calls swallow interop failures; callers get no error and, for
    /// InvokeAsync, default(TValue) on failure.
    /// </summary>
    public class JSModule : IAsyncDisposable
    {

        /// <summary>
        /// 
        /// </summary>
        /// <param name="jSObjectReference">JS模块引用<see cref="JSObjectReference"/>.</param>
        public JSModule(IJSObjectReference jSObjectReference)
        {
            Module = jSObjectReference ?? throw new ArgumentNullException(nameof(jSObjectReference));
        }

        /// <summary>
        /// 获得 JS模块引用
        /// </summary>
        [NotNull]
        public IJSObjectReference? Module { get; }

        #region InvokeVoidAsync

        /// <summary>
        /// 异步调用JavaScript函数
        /// </summary>
        /// <param name="identifier">函数名 Such as: Blazor.foo</param>
        /// <param name="args">可变参数 Such as: abc,123</param>
        /// <returns><see cref="ValueTask"/></returns>
        public virtual ValueTask InvokeVoidAsync(string identifier, params object[] args) => InvokeVoidAsync(identifier, CancellationToken.None, args);

        /// <summary>
        /// 异步调用JavaScript函数
        /// </summary>
        /// <param name="identifier">函数名 Such as: Blazor.foo</param>
        /// <param name="timeout">超时时间</param>
        /// <param name="args">可变参数 Such as: abc,123</param>
        /// <returns><see cref="ValueTask"/></returns>
        public virtual async ValueTask InvokeVoidAsync(string identifier, TimeSpan timeout, params object[] args)
        {
            // Infinite timeout means no token source. The source is disposed once the call
            // completes.
            using var cts = timeout == Timeout.InfiniteTimeSpan ? null : new CancellationTokenSource(timeout);
            var token = cts?.Token ?? CancellationToken.None;
            await InvokeVoidAsync(identifier, token, args);
        }

        /// <summary>
        /// 异步调用JavaScript函数
        /// </summary>
        /// <param name="identifier">函数名 Such as: Blazor.foo</param>
        /// <param name="cancellationToken">取消请求 <see cref="CancellationToken"/></param>
        /// <param name="args">可变参数 Such as: abc,123</param>
        /// <returns><see cref="ValueTask"/></returns>
        public virtual async ValueTask InvokeVoidAsync(string identifier, CancellationToken cancellationToken = default, params object[] args)
        {
            try
            {
                // Copies args so a null params array is passed as an empty argument list instead
                // of null.
                List<object> paras = new List<object>();
                if (args != null)
                {
                    paras.AddRange(args);
                }
                // Disconnection, JS errors, cancellation and every other exception are ignored, so
                // a failed call looks the same as a successful one.
                await Module.InvokeVoidAsync(identifier, cancellationToken, paras.ToArray());
            }
            catch (JSDisconnectedException) { }
            catch (JSException) { }
            catch (AggregateException) { }
            catch (InvalidOperationException) { }
            catch (TaskCanceledException) { }
            catch { }
        }
        #endregion InvokeVoidAsync

        #region InvokeAsync

        /// <summary>
        /// 异步调用JavaScript函数
        /// </summary>
        /// <typeparam name="TValue">返回值类型</typeparam>
        /// <param name="identifier">函数名 Such as: Blazor.foo</param>
        /// <param name="args">可变参数 Such as: abc,123</param>
        /// <returns><see cref="ValueTask"/></returns>
        public virtual ValueTask<TValue> InvokeAsync<TValue>(string identifier, params object[] args) => InvokeAsync<TValue>(identifier, CancellationToken.None, args);

        /// <summary>
        /// 异步调用JavaScript函数
        /// </summary>
        /// <typeparam name="TValue">返回值类型</typeparam>
        /// <param name="identifier">函数名 Such as: Blazor.foo</param>
        /// <param name="timeout">超时时间</param>
        /// <param name="args">可变参数 Such as: abc,123</param>
        /// <returns><see cref="ValueTask"/></returns>
        public virtual async ValueTask<TValue> InvokeAsync<TValue>(string identifier, TimeSpan timeout, params object[] args)
        {
            // Same timeout handling as the void overload; the source is disposed once the call
            // completes.
            using var cts = timeout == Timeout.InfiniteTimeSpan ? null : new CancellationTokenSource(timeout);
            var token = cts?.Token ?? CancellationToken.None;
            return await InvokeAsync<TValue>(identifier, token, args);
        }

        /// <summary>
        /// 异步调用JavaScript函数
        /// </summary>
        /// <typeparam name="TValue">返回值类型</typeparam>
        /// <param name="identifier">函数名 Such as: Blazor.foo</param>
        /// <param name="cancellationToken">取消请求 <see cref="CancellationToken"/></param>
        /// <param name="args">可变参数 Such as: abc,123</param>
        /// <returns><see cref="ValueTask"/></returns>
        public virtual async ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken = default, params object[] args)
        {
            // Stays default(TValue) when any listed exception is caught, so callers cannot tell
            // failure from a real default result. Exceptions of other types still propagate.
            TValue value = default;
            try
            {
                List<object> paras = new List<object>();
                if (args != null)
                {
                    paras.AddRange(args);
                }
                value = await Module.InvokeAsync<TValue>(identifier, cancellationToken, paras.ToArray());
            }
            catch (JSDisconnectedException) { }
            catch (JSException) { }
            catch (AggregateException) { }
            catch (InvalidOperationException) { }
            catch (TaskCanceledException) { }
            return value;
        }

        #endregion InvokeAsync

        #region Dispose

        /// <summary>
        /// 异步释放方法 <see cref="DisposeAsync"/>.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual async ValueTask DisposeAsyncCore(bool disposing)
        {
            // Dispose errors (for example a closed WebView) are ignored.
            if (disposing)
            {
                try
                {
                    await Module.DisposeAsync();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 异步释放方法 <see cref="DisposeAsync"/>.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            await DisposeAsyncCore(true);
            GC.SuppressFinalize(this);
        }
        #endregion Dispose
    }
}
