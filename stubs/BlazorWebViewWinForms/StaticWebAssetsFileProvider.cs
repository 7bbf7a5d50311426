// Stand-in for the WindowsForms BlazorWebView package's file lookup (package not served): the host page's folder plus the build's static web assets manifest.
using System.Reflection;
using System.Text.Json;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.FileProviders.Physical;
using Microsoft.Extensions.Primitives;

namespace Microsoft.AspNetCore.Components.WebView.WindowsForms
{
    /// <summary>
    /// Finds files in the host page's folder first; files from packages and the project's wwwroot
    /// (_framework/, _content/...) come from the {app}.staticwebassets.runtime.json that a build writes
    /// beside the program. A published program has them in its wwwroot folder instead.
    /// </summary>
    internal sealed class StaticWebAssetsFileProvider : IFileProvider
    {
        private readonly string[] _contentRoots;
        private readonly JsonElement _root;

        private StaticWebAssetsFileProvider(string[] contentRoots, JsonElement root)
        {
            _contentRoots = contentRoots;
            _root = root;
        }

        public static IFileProvider Create(string contentRootDir)
        {
            var providers = new List<IFileProvider>();
            if (Directory.Exists(contentRootDir))
            {
                providers.Add(new PhysicalFileProvider(contentRootDir));
            }

            var appName = Assembly.GetEntryAssembly()?.GetName().Name ?? AppDomain.CurrentDomain.FriendlyName;
            var manifestPath = Path.Combine(AppContext.BaseDirectory, $"{appName}.staticwebassets.runtime.json");
            if (File.Exists(manifestPath))
            {
                using var document = JsonDocument.Parse(File.ReadAllText(manifestPath));
                var contentRoots = document.RootElement.GetProperty("ContentRoots").EnumerateArray().Select(e => e.GetString()!).ToArray();
                var root = document.RootElement.GetProperty("Root").Clone();
                providers.Add(new StaticWebAssetsFileProvider(contentRoots, root));
            }
            return new CompositeFileProvider(providers);
        }

        public IFileInfo GetFileInfo(string subpath)
        {
            var segments = subpath.Split('/', StringSplitOptions.RemoveEmptyEntries);
            var node = _root;
            for (var i = 0; i < segments.Length; i++)
            {
                // A pattern at this node maps the rest of the path into one content root.
                var fromPattern = FromPatterns(node, segments, i);
                if (fromPattern != null)
                {
                    return fromPattern;
                }

                if (!node.TryGetProperty("Children", out var children) || children.ValueKind != JsonValueKind.Object
                    || !children.TryGetProperty(segments[i], out node))
                {
                    return new NotFoundFileInfo(subpath);
                }
            }

            if (node.TryGetProperty("Asset", out var asset) && asset.ValueKind == JsonValueKind.Object)
            {
                var file = Path.Combine(_contentRoots[asset.GetProperty("ContentRootIndex").GetInt32()], asset.GetProperty("SubPath").GetString()!);
                if (File.Exists(file))
                {
                    return new PhysicalFileInfo(new FileInfo(file));
                }
            }
            return new NotFoundFileInfo(subpath);
        }

        private IFileInfo? FromPatterns(JsonElement node, string[] segments, int start)
        {
            if (!node.TryGetProperty("Patterns", out var patterns) || patterns.ValueKind != JsonValueKind.Array)
            {
                return null;
            }
            foreach (var pattern in patterns.EnumerateArray())
            {
                var file = Path.Combine(_contentRoots[pattern.GetProperty("ContentRootIndex").GetInt32()], Path.Combine(segments[start..]));
                if (File.Exists(file))
                {
                    return new PhysicalFileInfo(new FileInfo(file));
                }
            }
            return null;
        }

        public IDirectoryContents GetDirectoryContents(string subpath) => NotFoundDirectoryContents.Singleton;

        public IChangeToken Watch(string filter) => NullChangeToken.Singleton;
    }
}
