/*
 * Shows an image by handing its bytes to a JS module instead of setting a src URL. When the source
 * key changes, OnParametersSetAsync resets state. It then resolves a local file, downloads an
 * online image to disk, or fetches online bytes into memory, and marks pendingImageRender.
 * OnAfterRenderAsync then calls the module's setImage or clearImage once. The module can call
 * GetImageBytes back with the version it was given. A stale version gets null, so fields set by
 * one step are read by the next. With no image, a themed placeholder is drawn if IsShowDefault is
 * set.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores;
using DALLALIN.RMS.POS.Cores.Models;

using System;
using System.Runtime.InteropServices;

namespace DALLALIN.RMS.POS.Components;

/// <summary>
/// 本地图片
/// </summary>
[ModuleAutoLoader(null, AutoInvokeInit = false, AutoInvokeDispose = true)]
public class LocalImgComp : BaseModuleComp, IAsyncDisposable
{
    /// <summary>
    /// Payload returned to JS: the raw bytes plus the MIME type worked out by GetImageMimeType.
    /// </summary>
    public record LocalImageBytesItem(byte[] Bytes, string MimeType);

    private bool hasImage;

    /// <summary>
    /// Set once new image state is resolved and cleared after the JS call, so setImage or
    /// clearImage runs once per change, not on every render.
    /// </summary>
    private bool pendingImageRender;

    /// <summary>
    /// Incremented on each source change; GetImageBytes rejects any other version, so a late
    /// request for an earlier image gets null.
    /// </summary>
    private int imageVersion;

    /// <summary>
    /// Created in OnInitializedAsync, handed to setImage, and disposed in DisposeAsync.
    /// </summary>
    private DotNetObjectReference<LocalImgComp>? localInterop;

    /// <summary>
    /// 路径
    /// </summary>
    [Parameter]
    public string ImgSrc { get; set; } = string.Empty;

    [Parameter]
    public string ImgStyle { get; set; } = string.Empty;

    [Parameter]
    public string ImgClass { get; set; } = string.Empty;

    /// <summary>
    /// 图片来源
    /// </summary>
    [Parameter]
    public ImageSource ImageSource { get; set; } = ImageSource.Local;

    /// <summary>
    /// 是否显示默认图标
    /// </summary>
    [Parameter]
    public bool IsShowDefault { get; set; }

    /// <summary>
    /// For Online sources: when true, a missing image is downloaded and then served from disk; when
    /// false, bytes are fetched into memory each time the source changes.
    /// </summary>
    [Parameter]
    public bool IsDownloadWhenNotExists { get; set; }

    private string oldImgKey = string.Empty;

    private string currentImgSrc = string.Empty;

    private string currentFullName = string.Empty;

    /// <summary>
    /// Filled only for online images that are not downloaded; when empty, GetImageBytes reads
    /// currentFullName instead.
    /// </summary>
    private byte[] currentImageBytes = Array.Empty<byte>();

    protected override async Task OnInitializedAsync()
    {
        localInterop = DotNetObjectReference.Create(this);
        await base.OnInitializedAsync();
    }

    protected override string LoadModulePath(ModuleAutoLoaderAttribute attr, Type type)
    {
        // Appends a fixed query suffix to the base module path, so the module is loaded from that
        // distinct URL.
        return base.LoadModulePath(attr, type) + "?v=local-img-blob-4";
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // For example "Local|False|a.png"; an equal key on a later parameter set skips all
        // reloading.
        string newKey = $"{ImageSource}|{IsDownloadWhenNotExists}|{ImgSrc}";
        if (newKey == oldImgKey)
        {
            return;
        }

        oldImgKey = newKey;
        imageVersion++;
        // State is reset before resolving. A blank ImgSrc returns with hasImage false and nothing
        // pending, so the next render simply drops the img element.
        pendingImageRender = false;
        currentImgSrc = ImgSrc;
        currentFullName = string.Empty;
        currentImageBytes = Array.Empty<byte>();
        hasImage = false;

        if (ImgSrc.IsNullOrWhiteSpace())
        {
            return;
        }

        await Invoke(async () =>
        {
            switch (ImageSource)
            {
                case ImageSource.Local:
                    hasImage = TryGetLocalImageFullName(ImgSrc, out currentFullName);
                    pendingImageRender = true;
                    StateHasChanged();
                    break;

                case ImageSource.Online:
                    if (IsDownloadWhenNotExists)
                    {
                        // Downloads only when ImageUtil does not find the image. If no non-empty
                        // file exists afterwards, hasImage stays false.
                        if (!ImageUtil.IsImageExists(ImgSrc, out string _))
                        {
                            await FileService.DownloadOnlineImage(ImgSrc, true, false);
                        }
                        hasImage = TryGetLocalImageFullName(ImgSrc, out currentFullName);
                        pendingImageRender = true;
                        StateHasChanged();
                    }
                    else
                    {
                        currentImageBytes = await FileService.GetOnlineImageBytes(ImgSrc);
                        // A null or empty byte array means no image.
                        hasImage = !currentImageBytes.IsNullOrEmpty();
                        pendingImageRender = true;
                        StateHasChanged();
                    }
                    break;

                default:
                    ThrowMsgEx("未知图片来源");
                    break;
            }
        }
        );
        if (hasImage)
        {
            // Queues another render so the img element carrying Id is in the DOM before
            // OnAfterRenderAsync calls setImage.
            await InvokeAsync(StateHasChanged);
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (!pendingImageRender)
        {
            return;
        }

        // pendingImageRender stays true, so the JS call is retried after a later render once
        // Module is set.
        if (Module == null)
        {
            return;
        }

        if (hasImage)
        {
            // Passes the element Id, the .NET reference through which GetImageBytes can be
            // invoked, and the current version.
            await InvokeVoidAsync("setImage", Id, localInterop, imageVersion);
        }
        else
        {
            await InvokeVoidAsync("clearImage", Id);
        }

        pendingImageRender = false;
    }

    /// <summary>
    /// Prefers the in-memory bytes, otherwise reads the file at currentFullName. It returns null
    /// for a stale version, no image, a vanished file or empty data.
    /// </summary>
    [JSInvokable]
    public async Task<LocalImageBytesItem?> GetImageBytes(int version)
    {
        if (version != imageVersion || !hasImage)
        {
            return null;
        }

        var imageData = currentImageBytes;
        if (imageData.IsNullOrEmpty())
        {
            if (currentFullName.IsNullOrWhiteSpace() || !File.Exists(currentFullName))
            {
                return null;
            }

            imageData = await File.ReadAllBytesAsync(currentFullName);
        }

        if (imageData.IsNullOrEmpty())
        {
            return null;
        }

        return new LocalImageBytesItem(imageData, GetImageMimeType(imageData, currentImgSrc));
    }

    /// <summary>
    /// Base disposal runs first; then the reference is released and cleared.
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        await base.DisposeAsync();
        localInterop?.Dispose();
        localInterop = null;
    }

    /// <summary>
    /// The path must be found by ImageUtil, exist on disk, and have nonzero length; an empty file
    /// counts as missing.
    /// </summary>
    private static bool TryGetLocalImageFullName(string img, out string fullName)
    {
        fullName = string.Empty;
        if (!ImageUtil.IsImageExists(img, out var localFullName) || !File.Exists(localFullName))
        {
            return false;
        }

        if (new FileInfo(localFullName).Length == 0)
        {
            return false;
        }

        fullName = localFullName;
        return true;
    }

    /// <summary>
    /// Checks content first by comparing the leading bytes against the GIF, JPEG, PNG, WebP and BMP
    /// signatures in that order. Each check first requires enough bytes, and the first match wins.
    /// Empty data or no match falls back to the file extension.
    /// </summary>
    private static string GetImageMimeType(byte[] imageData, string img)
    {
        if (!imageData.IsNullOrEmpty())
        {
            if (imageData.Length >= 6
                && imageData[0] == 0x47
                && imageData[1] == 0x49
                && imageData[2] == 0x46
                && imageData[3] == 0x38
                && (imageData[4] == 0x37 || imageData[4] == 0x39)
                && imageData[5] == 0x61)
            {
                return "image/gif";
            }

            if (imageData.Length >= 3
                && imageData[0] == 0xFF
                && imageData[1] == 0xD8
                && imageData[2] == 0xFF)
            {
                return "image/jpeg";
            }

            if (imageData.Length >= 8
                && imageData[0] == 0x89
                && imageData[1] == 0x50
                && imageData[2] == 0x4E
                && imageData[3] == 0x47)
            {
                return "image/png";
            }

            if (imageData.Length >= 12
                && imageData[0] == 0x52
                && imageData[1] == 0x49
                && imageData[2] == 0x46
                && imageData[3] == 0x46
                && imageData[8] == 0x57
                && imageData[9] == 0x45
                && imageData[10] == 0x42
                && imageData[11] == 0x50)
            {
                return "image/webp";
            }

            if (imageData.Length >= 2
                && imageData[0] == 0x42
                && imageData[1] == 0x4D)
            {
                return "image/bmp";
            }
        }

        return GetImageMimeTypeByFileName(img);
    }

    private static string GetImageMimeTypeByFileName(string img)
    {
        // The extension is lower-cased, so "photo.PNG" maps to image/png; an unknown or missing
        // extension defaults to image/jpeg.
        return Path.GetExtension(GetImageFileName(img)).ToLowerInvariant() switch
        {
            ".gif" => "image/gif",
            ".png" => "image/png",
            ".webp" => "image/webp",
            ".bmp" => "image/bmp",
            ".svg" => "image/svg+xml",
            ".jpg" or ".jpeg" => "image/jpeg",
            _ => "image/jpeg"
        };
    }

    private static string GetImageFileName(string img)
    {
        if (img.IsNullOrWhiteSpace())
        {
            return string.Empty;
        }

        // For an absolute URI only the path is used, so query and fragment never reach the
        // extension check.
        if (Uri.TryCreate(img, UriKind.Absolute, out var uri))
        {
            return Path.GetFileName(uri.LocalPath);
        }

        var splitIndexes = new[] { '?', '#' };
        // A relative source is cut at the first '?' or '#', so "img/b.png?x=1" gives "b.png".
        return Path.GetFileName(img.Split(splitIndexes)[0]);
    }

    /// <summary>
    /// The image element gets Id but no src, because its content is supplied by the JS module.
    /// Without an image, the themed placeholder is drawn only when IsShowDefault is set; otherwise
    /// nothing renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (hasImage)
        {
            builder.OpenElement(0, "img");
            builder.AddAttribute(1, "id", Id);
            builder.AddAttribute(2, "style", ImgStyle);
            builder.AddAttribute(3, "class", ImgClass);
            builder.CloseElement();
            return;
        }

        if (IsShowDefault)
        {
            builder.OpenElement(4, "img");
            builder.AddAttribute(5, "style", ImgStyle);
            builder.AddAttribute(6, "class", "default-image " + ImgClass);
            builder.AddAttribute(7, "src", "images/theme/" + UIHelper.CurrentThemeName + "/common/image_empty.png");
            builder.CloseElement();
        }
    }
}
