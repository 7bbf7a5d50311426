// Stand-in for the WindowsForms BlazorWebView package's root components (package not served).
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Components.Web;

namespace Microsoft.AspNetCore.Components.WebView.WindowsForms
{
    /// <summary>A component shown at the element of the host page that <see cref="Selector"/> finds.</summary>
    public class RootComponent
    {
        public RootComponent(string selector, Type componentType, IDictionary<string, object?>? parameters)
        {
            ArgumentException.ThrowIfNullOrEmpty(selector);
            ArgumentNullException.ThrowIfNull(componentType);
            Selector = selector;
            ComponentType = componentType;
            Parameters = parameters;
        }

        public string Selector { get; }

        public Type ComponentType { get; }

        public IDictionary<string, object?>? Parameters { get; }

        internal bool Added { get; private set; }

        internal Task AddToWebViewManagerAsync(WebViewManager webViewManager)
        {
            Added = true;
            var parameterView = Parameters == null ? ParameterView.Empty : ParameterView.FromDictionary(Parameters);
            return webViewManager.AddRootComponentAsync(ComponentType, Selector, parameterView);
        }
    }

    /// <summary>The root components of a <see cref="BlazorWebView"/>.</summary>
    public class RootComponentsCollection : ObservableCollection<RootComponent>
    {
        internal JSComponentConfigurationStore JSComponents { get; } = new();

        /// <summary>Adds a root component of type <typeparamref name="TComponent"/> at <paramref name="selector"/>.</summary>
        public void Add<TComponent>(string selector, IDictionary<string, object?>? parameters = null) where TComponent : IComponent
            => Add(typeof(TComponent), selector, parameters);

        /// <summary>Adds a root component of <paramref name="componentType"/> at <paramref name="selector"/>.</summary>
        public void Add(Type componentType, string selector, IDictionary<string, object?>? parameters = null)
            => Add(new RootComponent(selector, componentType, parameters));
    }
}
