// Stand-in for the WindowsForms BlazorWebView package's WebView2 manager (package not served): serves the app's files to WebView2 and carries Blazor's messages.
using System.Diagnostics;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.FileProviders;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace Microsoft.AspNetCore.Components.WebView.WindowsForms
{
    /// <summary>
    /// A <see cref="WebViewManager"/> that answers the WebView2 control's requests for the app origin
    /// from the app's files and passes messages between Blazor and the page.
    /// </summary>
    internal sealed class WindowsFormsWebViewManager : WebViewManager
    {
        internal const string AppOrigin = "https://0.0.0.1/";
        private static readonly Uri AppOriginUri = new(AppOrigin);

        private readonly WebView2 _webview;

        public WindowsFormsWebViewManager(WebView2 webview, IServiceProvider services, Dispatcher dispatcher,
            IFileProvider fileProvider, JSComponentConfigurationStore jsComponents, string contentRootDir, string hostPageRelativePath)
            : base(services, dispatcher, AppOriginUri, fileProvider, jsComponents, hostPageRelativePath)
        {
            _webview = webview;
        }

        /// <summary>Hooks the started WebView2 core: resource requests, navigation and messages.</summary>
        public async Task AttachAsync()
        {
            var core = _webview.CoreWebView2;
            core.AddWebResourceRequestedFilter($"{AppOrigin}*", CoreWebView2WebResourceContext.All);
            core.WebResourceRequested += (_, e) => HandleWebResourceRequest(core.Environment, e);
            core.NavigationStarting += (_, e) => OpenExternalLinks(e);
            core.NewWindowRequested += (_, e) =>
            {
                if (!IsAppUri(e.Uri))
                {
                    e.Handled = true;
                    OpenExternally(e.Uri);
                }
            };
            core.WebMessageReceived += (_, e) => MessageReceived(new Uri(e.Source), e.TryGetWebMessageAsString());

            await core.AddScriptToExecuteOnDocumentCreatedAsync(@"
                window.external = {
                    sendMessage: message => {
                        window.chrome.webview.postMessage(message);
                    },
                    receiveMessage: callback => {
                        window.chrome.webview.addEventListener('message', e => callback(e.data));
                    }
                };");
        }

        protected override void NavigateCore(Uri absoluteUri)
        {
            _ = Dispatcher.InvokeAsync(() => _webview.Source = absoluteUri);
        }

        protected override void SendMessage(string message)
        {
            _ = Dispatcher.InvokeAsync(() => _webview.CoreWebView2.PostWebMessageAsString(message));
        }

        private void HandleWebResourceRequest(CoreWebView2Environment environment, CoreWebView2WebResourceRequestedEventArgs e)
        {
            // Documents fall back to the host page so client-side routes load the app.
            var allowFallbackOnHostPage = e.ResourceContext == CoreWebView2WebResourceContext.Document
                || e.ResourceContext == CoreWebView2WebResourceContext.Other;
            var requestUri = e.Request.Uri;
            var queryIndex = requestUri.IndexOfAny(new[] { '?', '#' });
            if (queryIndex >= 0)
            {
                requestUri = requestUri.Substring(0, queryIndex);
            }

            if (TryGetResponseContent(requestUri, allowFallbackOnHostPage, out var statusCode, out var statusMessage, out var content, out var headers))
            {
                var headerString = string.Join(Environment.NewLine, headers.Select(h => $"{h.Key}: {h.Value}"));
                e.Response = environment.CreateWebResourceResponse(content, statusCode, statusMessage, headerString);
            }
        }

        private static bool IsAppUri(string uri)
            => Uri.TryCreate(uri, UriKind.Absolute, out var parsed) && AppOriginUri.IsBaseOf(parsed);

        private static void OpenExternalLinks(CoreWebView2NavigationStartingEventArgs e)
        {
            // Here only http, https and mailto links outside the app origin are cancelled and
            // opened in the shell, while other schemes still navigate inside the WebView. By
            // default the package cancels every navigation outside the app origin and opens it
            // externally. The package also lets a UrlLoading handler change that choice, and this
            // stub has no such hook.
            if (!IsAppUri(e.Uri) && Uri.TryCreate(e.Uri, UriKind.Absolute, out var parsed)
                && (parsed.Scheme == Uri.UriSchemeHttp || parsed.Scheme == Uri.UriSchemeHttps || parsed.Scheme == Uri.UriSchemeMailto))
            {
                e.Cancel = true;
                OpenExternally(e.Uri);
            }
        }

        private static void OpenExternally(string uri)
        {
            Process.Start(new ProcessStartInfo(uri) { UseShellExecute = true });
        }
    }
}
