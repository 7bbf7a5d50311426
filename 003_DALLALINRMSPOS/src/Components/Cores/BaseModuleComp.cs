/*
 * Base component that routes barcode scans to one page or dialog at a time and loads a
 * per-component JavaScript module. Pages and dialogs append their Id to a static list on init and
 * remove it on dispose. A scan event is handled only by the component whose Id is last in that
 * list, which is the most recently initialised one. On init it reads ModuleAutoLoaderAttribute and
 * imports the module. After first render it waits for that module and calls its init with the Id.
 * Disposal calls dispose with the Id, releases the module and interop reference, then ends scan
 * listening.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Infrastructure;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using System.Reflection;

namespace DALLALIN.RMS.POS.Components.Cores;
public abstract class BaseModuleComp : BaseComponent, IAsyncDisposable
{
    /// <summary>
    /// Shared by all instances, in init order. Entries are added even when HandleScanReceive is
    /// false, so such a component on top still blocks scans for those below it.
    /// </summary>
    private static List<(string, bool)> scanReceiveQueues = new List<(string, bool)>();
    private static readonly object scanReceiveLock = new object();
    public virtual string Id { get; set; }
    public BaseModuleComp()
    {
        // The Id is a "comp_" prefix plus a base-62 string of a long id. It is the argument to the
        // module's init and dispose and the key for the scan listener.
        Id = $"comp_{CommonUtil.ConvertTo62(CommonUtil.GuidToLongID())}";
    }

    /// <summary>
    /// 处理扫码事件
    /// </summary>
    protected virtual bool HandleScanReceive => false;
    /// <summary>
    /// True keeps the component out of the shared list, so it neither receives scans nor hides
    /// components beneath it.
    /// </summary>
    protected virtual bool ExcludeScanReceive => false;

    protected virtual Task OnScanReceive(string scanValue, bool isFromRegisterDevice)
    {
        return Task.CompletedTask;
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        try
        {
            //扫码监听
            if (this is BasePage || this is BaseDialog)
            {
                if (!ExcludeScanReceive)
                {
                    lock (scanReceiveLock)
                    {
                        scanReceiveQueues.Add((Id, HandleScanReceive));
                    }
                }
                // Subscribing with Id lets DisposeAsync remove exactly this listener.
                if (HandleScanReceive)
                    MsgEvent.Receive("SCAN_INPUT_RECEIVE", OnScanReceive, Id);

            }
        }
        catch { }
        // Import errors are swallowed. Module then stays null and every Invoke helper below does
        // nothing or returns default.
        try
        {
            await OnLoadJSModule();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Per instance and capacity 1. WaitAsync(0) fails at once while a scan is still running, so
    /// scans arriving meanwhile are dropped, not queued.
    /// </summary>
    private readonly SemaphoreSlim scanBusinessLocker = new SemaphoreSlim(1, 1);
    private async Task OnScanReceive(object sender, MsgEventArgs e)
    {
        // Example: with entries [(A,true),(B,false)], only A subscribed, but B is last, so A
        // ignores the scan and no component handles it.
        if (scanReceiveQueues.Count > 0
            && scanReceiveQueues.LastOrDefault().Item1.Equals(Id) && HandleScanReceive)
        {
            if (!await scanBusinessLocker.WaitAsync(0)) return;
            try
            {
                var data = e.Data as BarcodeReadVModel;
                if (data == null || data.BarCode.IsNullOrWhiteSpace())
                {
                    return;
                }
                if (ServiceContext.Current.User == null)
                    LocalData.SetUserDefData();
                // Dispatches onto the component's renderer context so the overridden OnScanReceive
                // can change component state.
                await InvokeAsync(async () =>
                {
                    await OnScanReceive(data.BarCode, data.IsFromRegisterDevice);
                });

            }
            finally
            {
                scanBusinessLocker.Release();
            }
        }
    }

    /// <summary>
    /// Both defaults are replaced by the attribute's values in OnLoadJSModule.
    /// </summary>
    protected virtual bool AutoInvokeInit { get; set; } = true;
    protected bool AutoInvokeDispose { get; set; } = true;

    protected JSModule? Module { get; set; }

    protected string? ModulePath { get; set; }

    protected DotNetObjectReference<BaseModuleComp>? Interop { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (firstRender)
        {
            // ModulePath is non-empty only when the attribute exists and its path resolved, so
            // components without a module skip init.
            if (!ModulePath.IsNullOrEmpty() && AutoInvokeInit)
            {
                // OnInitializedAsync may still be awaiting the import when first render happens,
                // so this polls every 10 ms until Module is set. If the import never sets it,
                // polling lasts until disposal.
                while (Module == null)
                {
                    if (isDisposed)
                        return;
                    await Task.Delay(10);
                }
                try
                {
                    await InvokeInitAsync();
                }
                catch
                {
                }
            }
        }
    }

    protected virtual async Task OnLoadJSModule()
    {
        var type = GetType();
        var attr = type.GetCustomAttribute<ModuleAutoLoaderAttribute>();
        if (attr != null)
        {
            AutoInvokeDispose = attr.AutoInvokeDispose;
            AutoInvokeInit = attr.AutoInvokeInit;
            if (attr.JSObjectReference)
            {
                // Created only when the attribute asks for it, and disposed in DisposeAsync(bool).
                Interop = DotNetObjectReference.Create(this);
            }
            ModulePath = LoadModulePath(attr, type);
            if (!ModulePath.IsNullOrEmpty())
            {
                // Dynamic import through JS interop, and the returned module reference is wrapped
                // in JSModule.
                var js = await JSRuntime.InvokeAsync<IJSObjectReference>("import", ModulePath);
                Module = new JSModule(js);
            }
        }
    }

    protected virtual string LoadModulePath(ModuleAutoLoaderAttribute attr, Type type)
    {
        return LoadJsPath(attr, type);
    }
    protected virtual string LoadJsPath(ModuleAutoLoaderAttribute attr, Type type)
    {

        // Example: type DALLALIN.RMS.POS.Components.Pages.Order with no Path gives
        // "./Components/Pages/Order.razor.js". A Path of "js/x.js" gives "./js/x.js".
        return attr.Path.IsNullOrEmpty() ? $"./{GetTypeModuleName(type)}.razor.js" : $"./{attr.Path}";
    }
    public string GetTypeModuleName(Type type)
    {
        var name = type.Name;
        if (type.IsGenericType)
        {
            // Generic type names carry a backtick and arity, so "BaseDialog`1" becomes
            // "BaseDialog".
            var end = type.Name.IndexOf('`');
            name = type.Name.Substring(0, end);
        }
        // Strips the "DALLALIN.RMS.POS" prefix and turns dots into slashes, so
        // "DALLALIN.RMS.POS.Components.Cores" becomes "Components/Cores".
        return type.Namespace.Replace("DALLALIN.RMS.POS", string.Empty).Replace('.', '/').TrimStart('/') + $"/{name}";
    }

    protected virtual Task InvokeInitAsync()
    {
        return InvokeVoidAsync($"init", Id);
    }
    protected Task InvokeVoidAsync(string identifier, params object?[]? args)
        => InvokeVoidAsync(identifier, CancellationToken.None, args);
    protected async Task InvokeVoidAsync(string identifier, TimeSpan timeout, params object?[]? args)
    {
        if (Module != null)
            await Module.InvokeVoidAsync(identifier, timeout, args);
    }
    protected async Task InvokeVoidAsync(string identifier, CancellationToken cancellationToken = default(CancellationToken), params object?[]? args)
    {
        if (Module != null)
            await Module.InvokeVoidAsync(identifier, cancellationToken, args);
    }
    protected Task<TValue> InvokeAsync<TValue>(string identifier, params object?[]? args)
        => InvokeAsync<TValue>(identifier, CancellationToken.None, args);
    /// <summary>
    /// Without a loaded module this returns default(TValue) and makes no JS call.
    /// </summary>
    protected async Task<TValue> InvokeAsync<TValue>(string identifier, TimeSpan timeout, params object?[]? args)
    {
        var result = default(TValue);
        if (Module != null)
            result = await Module.InvokeAsync<TValue>(identifier, timeout, args);
        return result;
    }
    protected async Task<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken = default(CancellationToken), params object?[]? args)
    {
        var result = default(TValue);
        if (Module != null)
            result = await Module.InvokeAsync<TValue>(identifier, cancellationToken, args);
        return result;
    }
    private bool isDisposed = false;
    protected async ValueTask DisposeAsync(bool disposing)
    {
        // Set first so the polling loop in OnAfterRenderAsync stops.
        isDisposed = true;
        if (disposing)
        {
            try
            {
                if (Module != null)
                {
                    // The module's dispose(Id) must run before the module reference itself is
                    // released.
                    if (AutoInvokeDispose)
                    {
                        await JsModuleDispose();
                    }
                    await Module.DisposeAsync();
                    Module = null;
                }
                Interop?.Dispose();
                Interop = null;
            }
            catch (Exception ex)
            {
                // Teardown errors are logged and not rethrown, so scan unregistration in
                // DisposeAsync still runs.
                LogUtil.Error("js释放错误", ex);
            }
        }
        GC.SuppressFinalize(this);
    }
    protected virtual async Task JsModuleDispose()
    {
        await InvokeVoidAsync($"dispose", Id);
    }
    public virtual async ValueTask DisposeAsync()
    {
        await DisposeAsync(true);
        try
        {
            if (this is BasePage || this is BaseDialog)
            {
                if (!ExcludeScanReceive)
                {
                    lock (scanReceiveLock)
                    {
                        // RemoveAll clears every entry with this Id, so the next-newest component
                        // becomes the scan target.
                        scanReceiveQueues.RemoveAll(t => t.Item1 == Id);
                    }
                }
                if (HandleScanReceive)
                    MsgEvent.RemoveListener("SCAN_INPUT_RECEIVE", OnScanReceive, Id);
            }
        }
        catch { }
    }

    /// <summary>
    /// 获取打印机连接类型的图标名称
    /// </summary>
    /// <param name="connectType">打印机连接类型</param>
    /// <returns>对应的图标文件名</returns>
    protected string GetPrintConnectTypeIconName(PrinterConnectType connectType)
    {
        // Connect types not listed map to an empty icon name.
        return connectType switch
        {
            PrinterConnectType.网口 => "print_wangkou.png",
            PrinterConnectType.USB => "print_usb.png",
            PrinterConnectType.驱动 => "print_qudong.png",
            _ => string.Empty
        };
    }
}
