// Stand-in for the WindowsForms BlazorWebView package's initializing event args (package not served).
using Microsoft.Web.WebView2.Core;

namespace Microsoft.AspNetCore.Components.WebView
{
    /// <summary>Settings for creating the WebView2 environment, set by handlers of BlazorWebViewInitializing.</summary>
    public class BlazorWebViewInitializingEventArgs : EventArgs
    {
        /// <summary>Folder of the browser executable; null takes the installed runtime.</summary>
        public string? BrowserExecutableFolder { get; set; }

        /// <summary>Folder of the browser's user data; null takes the default.</summary>
        public string? UserDataFolder { get; set; }

        /// <summary>Options for the browser environment (e.g. extra command-line arguments).</summary>
        public CoreWebView2EnvironmentOptions? EnvironmentOptions { get; set; }
    }
}
