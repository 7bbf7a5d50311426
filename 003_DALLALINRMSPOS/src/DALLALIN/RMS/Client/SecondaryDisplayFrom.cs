using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Pages;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DALLALIN.RMS.Client
{
    public partial class SecondaryDisplayFrom : Form
    {                        
        public SecondaryDisplayFrom()
        {
            InitializeComponent();

            //隐藏窗口，最小最大化按钮
            MinimizeBox = false;
            MaximizeBox = false;
            Text = "餐饮SaaS";
            FormBorderStyle = FormBorderStyle.None;
            Padding = new Padding(0);
            blazorWebView1.Margin = new Padding(0);
            blazorWebView1.Visible = false;
            blazorWebView1.Dock = DockStyle.Fill;

            webview2DirectorySetting();
            blazorWebView1.BlazorWebViewInitializing += BlazorWebView1_BlazorWebViewInitializing;
            blazorWebView1.WebView.CoreWebView2InitializationCompleted += WebView_CoreWebView2InitializationCompleted;
        }

        void webview2DirectorySetting()
        {
            blazorWebView1.WebView.CreationProperties = new Microsoft.Web.WebView2.WinForms.CoreWebView2CreationProperties()
            {
                BrowserExecutableFolder = GetBrowserExecutableFolder(),
                UserDataFolder = GetUserDataFolder()
            };
        }

        string GetUserDataFolder()
        {
            string path = Path.Combine(Path.GetDirectoryName(Environment.ProcessPath ?? "")!, "webview2_sdk", "webview_userdata_secondary");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }


        /// <summary>
        /// 程序运行目录不能被WebView2执行文件所在的目录覆盖，不然会导致程序环境无法使用
        /// </summary>
        /// <returns></returns>
        private static string GetBrowserExecutableFolder()
        {
            string path = Path.Combine(Path.GetDirectoryName(Environment.ProcessPath ?? "")!, "webview2_sdk", "webview_135");
            if (Environment.OSVersion.Version.Major == 6)
            {
                path = Path.Combine(Path.GetDirectoryName(Environment.ProcessPath ?? "")!, "webview2_sdk", "webview_109");
            }
            return path;
        }

        private void WebView_CoreWebView2InitializationCompleted(object? sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
        {
            if (e.IsSuccess)
            {
                //禁用快捷键,放大缩小（ctrl+),禁用放大缩小（ctrl-),禁用放大缩小(ctrl+滚轮滚动),禁用滑动返回（左右键滑动）禁用旧UI
#if !DEBUG
                blazorWebView1.WebView.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
#endif
                blazorWebView1.WebView.CoreWebView2.Settings.IsZoomControlEnabled = false;
                blazorWebView1.WebView.CoreWebView2.Settings.IsPinchZoomEnabled = false;
                blazorWebView1.WebView.CoreWebView2.Settings.IsSwipeNavigationEnabled = false;

                blazorWebView1.WebView.CoreWebView2.ServerCertificateErrorDetected += CoreWebView2_ServerCertificateErrorDetected;
            }
            else
            {
                Common.Log.LogUtil.Error("加载webview失败", e.InitializationException);
            }
        }
        private void CoreWebView2_ServerCertificateErrorDetected(object? sender, Microsoft.Web.WebView2.Core.CoreWebView2ServerCertificateErrorDetectedEventArgs e)
        {
            //SSL证书验证错误交由WebView2默认处理
            e.Action = Microsoft.Web.WebView2.Core.CoreWebView2ServerCertificateErrorAction.Default;
        }

        /// <summary>
        /// 显示窗口
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Task.Run(WaitLoadAsync);
        }


        async Task WaitLoadAsync()
        {
            var services = new ServiceCollection();
            services.AddWindowsFormsBlazorWebView();
            services.AddBootstrapBlazor();
            services.AddSingleton(WindowsHelper.ServiceProvider.GetRequiredService<KeyService>());
            services.AddSingleton(new AlertDialog());
            services.AddSingleton(WindowsHelper.ServiceProvider.GetRequiredService<SecondaryDisplayManager>());
            services.AddSingleton(WindowsHelper.ServiceProvider.GetRequiredService<IErrorBoundaryLogger>());
            var serviceProvider = services.BuildServiceProvider();
            this.Invoke(() =>
            {
                blazorWebView1.Services = serviceProvider;
                blazorWebView1.HostPage = "wwwroot\\secondary_windows.html";
            });
            CultureInfo.CurrentCulture = new CultureInfo("zh-CN");
            CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
            this.Invoke(this.LoadRootComponentsCore);
            await Task.Delay(1000);
            this.Invoke(this.Show);
        }


        void LoadRootComponentsCore()
        {
            blazorWebView1.RootComponents.Add<Secondary>(
                selector: "#app",
                parameters: new Dictionary<string, object?>
                {
                    {nameof(Secondary.IsSecondary),true }
                });
        }
        new void Show()
        {
            blazorWebView1.Visible = true;
            blazorWebView1.Dock = DockStyle.Fill;
        }

        private void BlazorWebView1_BlazorWebViewInitializing(object? sender, Microsoft.AspNetCore.Components.WebView.BlazorWebViewInitializingEventArgs e)
        {
            if (e.EnvironmentOptions == null)
            {
                e.EnvironmentOptions = new Microsoft.Web.WebView2.Core.CoreWebView2EnvironmentOptions();
            }

            if (!string.IsNullOrWhiteSpace(e.EnvironmentOptions.AdditionalBrowserArguments))
            {
                e.EnvironmentOptions.AdditionalBrowserArguments += " --disable-features=ElasticOverscroll";
            }
            else
            {
                e.EnvironmentOptions.AdditionalBrowserArguments = "--disable-features=ElasticOverscroll";
            }
              

            Architecture cpuArchitecture = System.Runtime.InteropServices.RuntimeInformation.OSArchitecture;
            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
               && (cpuArchitecture == Architecture.Arm || cpuArchitecture == Architecture.Arm64))
            {
                //Windows on ARM处理器
            }
            else
            {
                e.BrowserExecutableFolder = GetBrowserExecutableFolder();
                e.UserDataFolder = GetUserDataFolder();
            }
        }
    }
}
