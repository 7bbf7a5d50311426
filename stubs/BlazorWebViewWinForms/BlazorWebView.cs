// Stand-in for the WindowsForms BlazorWebView control (package not served): hosts Blazor root components in a WebView2 control.
using System.ComponentModel;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.FileProviders;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace Microsoft.AspNetCore.Components.WebView.WindowsForms
{
    /// <summary>
    /// A Windows Forms control that shows Blazor root components inside a WebView2 browser.
    /// The browser starts once the control has a window handle, <see cref="HostPage"/> and <see cref="Services"/>.
    /// </summary>
    public class BlazorWebView : ContainerControl
    {
        private readonly WebView2 _webview;
        private WindowsFormsWebViewManager? _webviewManager;
        private string? _hostPage;
        private string _startPath = "/";
        private IServiceProvider? _services;
        private bool _starting;

        public BlazorWebView()
        {
            Dispatcher = new WindowsFormsDispatcher(this);
            RootComponents = new RootComponentsCollection();
            RootComponents.CollectionChanged += (_, _) => OnRootComponentsChanged();
            _webview = new WebView2 { Dock = DockStyle.Fill };
            ((ISupportInitialize)_webview).BeginInit();
            Controls.Add(_webview);
            ((ISupportInitialize)_webview).EndInit();
        }

        /// <summary>The WebView2 control that shows the page.</summary>
        [Browsable(false)]
        public WebView2 WebView => _webview;

        /// <summary>Runs before the WebView2 environment is created, so its folders and options can be set.</summary>
        public event EventHandler<BlazorWebViewInitializingEventArgs>? BlazorWebViewInitializing;

        internal WindowsFormsDispatcher Dispatcher { get; }

        /// <summary>Path of the host page, relative to the application folder (e.g. wwwroot\index.html).</summary>
        [DefaultValue(null)]
        public string? HostPage
        {
            get => _hostPage;
            set { _hostPage = value; StartWebViewCoreIfPossible(); }
        }

        /// <summary>Path the browser opens first.</summary>
        [DefaultValue("/")]
        public string StartPath
        {
            get => _startPath;
            set
            {
                _startPath = value ?? "/";
                _webviewManager?.Navigate(_startPath);
            }
        }

        /// <summary>Root components to show, each bound to a CSS selector of the host page.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RootComponentsCollection RootComponents { get; }

        /// <summary>Services the components are built from.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IServiceProvider? Services
        {
            get => _services;
            set { _services = value; StartWebViewCoreIfPossible(); }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            StartWebViewCoreIfPossible();
        }

        private bool RequiredStartupPropertiesSet => IsHandleCreated && _hostPage != null && _services != null;

        private void StartWebViewCoreIfPossible()
        {
            if (!RequiredStartupPropertiesSet || _webviewManager != null || _starting)
            {
                return;
            }
            _starting = true;
            _ = StartWebViewCoreAsync();
        }

        private async Task StartWebViewCoreAsync()
        {
            var hostPageFullPath = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, _hostPage!));
            var contentRootDir = Path.GetDirectoryName(hostPageFullPath)!;
            var hostPageRelativePath = Path.GetRelativePath(contentRootDir, hostPageFullPath).Replace('\\', '/');

            var args = new BlazorWebViewInitializingEventArgs();
            BlazorWebViewInitializing?.Invoke(this, args);
            var environment = await CoreWebView2Environment.CreateAsync(args.BrowserExecutableFolder, args.UserDataFolder, args.EnvironmentOptions);
            await _webview.EnsureCoreWebView2Async(environment);

            var fileProvider = StaticWebAssetsFileProvider.Create(contentRootDir);
            _webviewManager = new WindowsFormsWebViewManager(_webview, _services!, Dispatcher, fileProvider, RootComponents.JSComponents, contentRootDir, hostPageRelativePath);
            await _webviewManager.AttachAsync();

            foreach (var rootComponent in RootComponents)
            {
                await rootComponent.AddToWebViewManagerAsync(_webviewManager);
            }
            _webviewManager.Navigate(_startPath);
            _starting = false;
        }

        private void OnRootComponentsChanged()
        {
            // Components added after the browser started are added to the running page as well.
            if (_webviewManager == null)
            {
                StartWebViewCoreIfPossible();
                return;
            }
            var manager = _webviewManager;
            _ = Dispatcher.InvokeAsync(async () =>
            {
                foreach (var rootComponent in RootComponents.Where(c => !c.Added))
                {
                    await rootComponent.AddToWebViewManagerAsync(manager);
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                var manager = _webviewManager;
                _webviewManager = null;
                manager?.DisposeAsync().AsTask().GetAwaiter().GetResult();
                _webview.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
