// Stand-in for the WindowsForms BlazorWebView package's service registration (package not served).

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        /// <summary>Registers the services a Windows Forms BlazorWebView needs.</summary>
        public static IServiceCollection AddWindowsFormsBlazorWebView(this IServiceCollection services)
        {
            services.AddBlazorWebView();
            return services;
        }
    }
}
