/*
 * Shows a list of image addresses as a Swiper slideshow whose slides get their image data from
 * local files. On first initialisation, and whenever the joined address list changes,
 * LoadAllImages resolves each address to a local file, downloading it when it is missing, and then
 * sets imagesReady. The render after that lets OnAfterRenderAsync call the script's init with a
 * .NET reference to this component. GetImageBytes and OnSlideChanged are the JSInvokable entry
 * points for fetching a slide's bytes and reporting the active slide. initVersion is bumped on
 * every reload and on disposal, so an init that has been overtaken never sets jsInited.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using DALLALIN.RMS.Common.Log;
using DALLALIN.RMS.POS.Components.Cores;
using System.IO;
using System.Linq;

namespace DALLALIN.RMS.POS.Components;

/// <summary>
/// 图片轮播组件
/// </summary>
[ModuleAutoLoader(JSObjectReference = true, AutoInvokeInit = false, AutoInvokeDispose = true)]
public class CarouselImageComp : BaseModuleComp, IAsyncDisposable
{
    /// <summary>
    /// 图片地址列表
    /// </summary>
    [Parameter]
    public List<string> Images { get; set; } = [];

    /// <summary>
    /// 当前指定的图片
    /// </summary>
    [Parameter]
    public string AssignImage { get; set; } = "";

    /// <summary>
    /// 当前选中的下标
    /// </summary>
    [Parameter]
    public int SelectedIndex { get; set; }


    /// <summary>
    /// 当前选中下标变化事件
    /// </summary>
    [Parameter]
    public EventCallback<int> SelectedIndexChanged { get; set; }

    /// <summary>
    /// 轮播切换间隔时间（毫秒）
    /// </summary>
    [Parameter]
    public int Interval { get; set; } = 3000;

    /// <summary>
    /// 是否循环轮播
    /// </summary>
    [Parameter]
    public bool Loop { get; set; } = true;

    /// <summary>
    /// 是否显示导航箭头
    /// </summary>
    [Parameter]
    public bool ShowNavigation { get; set; } = true;

    /// <summary>
    /// 是否显示分页指示器
    /// </summary>
    [Parameter]
    public bool ShowPagination { get; set; } = true;

    /// <summary>
    /// 样式类名
    /// </summary>
    [Parameter]
    public string Class { get; set; } = "";

    /// <summary>
    /// 样式
    /// </summary>
    [Parameter]
    public string Style { get; set; } = "";

    /// <summary>
    /// 轮播组件原生 Swiper 配置 JSON
    /// </summary>
    [Parameter]
    public string SwiperOptionsJson { get; set; }

    /// <summary>
    /// Joins the addresses with commas so a list change can be detected by string comparison;
    /// ["a.png","b.png"] gives "a.png,b.png", and a null list gives an empty key.
    /// </summary>
    private string ImagesKey => string.Join(",", Images ?? []);

    /// <summary>
    /// Slide positions in the render, in the slider and in GetImageBytes refer to indices here, not
    /// in Images, because an address whose file could not be resolved is left out.
    /// </summary>
    private List<CarouselImageItem> loadedImages = [];
    private string lastImagesKey = "";
    /// <summary>
    /// Set only when LoadAllImages finishes; together with jsInited it decides whether
    /// OnAfterRenderAsync runs an init.
    /// </summary>
    private bool imagesReady;
    /// <summary>
    /// Cleared on every list change so that a new init runs after the next render; AssignImage is
    /// only synced while it is true.
    /// </summary>
    private bool jsInited;
    private bool isDisposed;
    /// <summary>
    /// Generation counter, incremented on a list change, before each init attempt and on disposal;
    /// an init whose captured value no longer matches is discarded.
    /// </summary>
    private int initVersion;
    /// <summary>
    /// Handed to the script in init so it can call the JSInvokable methods; it is disposed and
    /// cleared in DisposeAsync.
    /// </summary>
    private DotNetObjectReference<CarouselImageComp>? carouselInterop;

    protected override async Task OnInitializedAsync()
    {
        carouselInterop = DotNetObjectReference.Create(this);
        await base.OnInitializedAsync();
        // Records the initial key so that the OnParametersSetAsync pass that follows
        // initialisation does not load the same images a second time.
        lastImagesKey = ImagesKey;
        await LoadAllImages();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Stops all parameter handling once DisposeAsync has set the flag.
        if (isDisposed)
        {
            return;
        }

        // 只有图片列表真正变化时才重新加载（避免其他参数变化导致重新加载图片和重新初始化 Swiper）
        var currentImagesKey = ImagesKey;
        // A new list with the same addresses in the same order has the same key and triggers
        // nothing; reordering the addresses does trigger a reload.
        if (currentImagesKey != lastImagesKey)
        {
            lastImagesKey = currentImagesKey;
            // Bumping the counter makes an init still waiting in InitSwiper for the old list give
            // up, and makes its OnAfterRenderAsync leave jsInited false.
            initVersion++;

            // 1. 先重置状态，隐藏旧内容
            jsInited = false;
            imagesReady = false;
            loadedImages = [];

            // 2. 重新加载图片
            await LoadAllImages();
            // 3. 强制重新渲染，显示新加载的图片
            StateHasChanged();
        }

        // 同步 AssignImage 到 SelectedIndex
        if (jsInited && !string.IsNullOrEmpty(AssignImage))
        {
            // Only runs after the slider is initialised; before that, slideTo would have nothing
            // to move. An address that is not among the loaded images is ignored.
            var index = loadedImages.FindIndex(x => x.Image == AssignImage);
            // An address that is already selected is skipped, so the slider is not moved and
            // SelectedIndexChanged is not raised again.
            if (index >= 0 && index != SelectedIndex)
            {
                SelectedIndex = index;
                // SelectedIndex is set before the move, so if the script reports the move back
                // through OnSlideChanged, the equal index makes that call do nothing.
                await InvokeVoidAsync("slideTo", Id, index);
                if (SelectedIndexChanged.HasDelegate)
                {
                    await SelectedIndexChanged.InvokeAsync(SelectedIndex);
                }
            }
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        if (isDisposed)
        {
            return;
        }

        // 图片加载完成后且尚未初始化 Swiper 时，执行初始化
        if (imagesReady && !jsInited)
        {
            try
            {
                // Pre-increments and captures the counter. A reload or disposal during the awaited
                // init changes it, and jsInited stays false. With no loaded images, InitSwiper
                // returns early but still counts as initialised, so the init is not retried on
                // every render.
                var currentInitVersion = ++initVersion;
                await InitSwiper(currentInitVersion);
                if (!isDisposed && currentInitVersion == initVersion)
                {
                    jsInited = true;
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (Exception ex)
            {
                // Other failures are logged and jsInited stays false, so the init is tried again
                // after the next render.
                LogUtil.Error("初始化轮播组件错误", ex);
            }
        }
    }

    /// <summary>
    /// 加载所有图片
    /// </summary>
    private async Task LoadAllImages()
    {
        // 如果没有图片，直接显示默认的图片
        if (Images.IsNullOrEmpty())
        {
            // With no addresses, the render shows the built-in default slide; imagesReady is still
            // set so that OnAfterRenderAsync proceeds.
            loadedImages = [];
            imagesReady = true;
            return;
        }

        loadedImages = [];
        foreach (var img in Images)
        {
            try
            {
                var isGifImage = IsGifImage(img);
                var isExists = ImageUtil.IsImageExists(img, out var fullName);
                // A .gif address whose existing local file does not begin with a GIF signature is
                // downloaded again, and shouldRedownload is passed on to the download call.
                var shouldRedownload = isGifImage && isExists && !await IsLocalGifFile(fullName);
                if (!isExists || shouldRedownload)
                {
                    await FileService.DownloadOnlineImage(img, false, shouldRedownload);
                }

                // The file is checked again after any download. An address whose file is still
                // missing or empty is left out, which shifts the index of every later image.
                if (TryGetLocalImageFullName(img, out var loadedFullName))
                {
                    loadedImages.Add(new(img, loadedFullName));
                }
            }
            catch
            {
                // When resolving or downloading throws, the address is kept with an empty
                // FullName, so its slide exists but GetImageBytes returns null for it.
                loadedImages.Add(new(img, ""));
            }
        }
        // Set only after the whole loop, so the render and the init see the complete list.
        imagesReady = true;
    }

    /// <summary>
    /// Succeeds only when ImageUtil maps the address to a path that exists on disk and whose file
    /// is longer than zero bytes.
    /// </summary>
    private static bool TryGetLocalImageFullName(string img, out string fullName)
    {
        fullName = "";
        if (!ImageUtil.IsImageExists(img, out var localFullName) || !File.Exists(localFullName))
        {
            return false;
        }

        var fileInfo = new FileInfo(localFullName);
        if (fileInfo.Length == 0)
        {
            return false;
        }

        fullName = localFullName;
        return true;
    }

    private static bool IsGifImage(string img)
    {
        return Path.GetExtension(GetImageFileName(img)).ToLowerInvariant() == ".gif";
    }

    /// <summary>
    /// Reads only the first six bytes; a blank or missing path, or a file that yields fewer than
    /// six bytes, counts as not GIF.
    /// </summary>
    private static async Task<bool> IsLocalGifFile(string fullName)
    {
        if (fullName.IsNullOrWhiteSpace() || !File.Exists(fullName))
        {
            return false;
        }

        // 只读取图片头部，避免大文件影响性能
        var buffer = new byte[6];
        await using var stream = File.OpenRead(fullName);
        if (await stream.ReadAsync(buffer) < buffer.Length)
        {
            return false;
        }

        return IsGifHeader(buffer);
    }

    /// <summary>
    /// Accepts the two GIF signatures, GIF87a and GIF89a, in the first six bytes.
    /// </summary>
    private static bool IsGifHeader(byte[] imageData)
    {
        return imageData.Length >= 6
            && imageData[0] == (byte)'G'
            && imageData[1] == (byte)'I'
            && imageData[2] == (byte)'F'
            && imageData[3] == (byte)'8'
            && (imageData[4] == (byte)'7' || imageData[4] == (byte)'9')
            && imageData[5] == (byte)'a';
    }

    /// <summary>
    /// Returns the last path segment. For an absolute URI the query and fragment are dropped. A
    /// relative string is cut at the first '?' or '#', so "img/b.GIF?v=2" gives "b.GIF". Blank
    /// input gives an empty name, and so an empty extension.
    /// </summary>
    private static string GetImageFileName(string img)
    {
        if (img.IsNullOrWhiteSpace())
        {
            return string.Empty;
        }
        if (Uri.TryCreate(img, UriKind.Absolute, out var uri))
        {
            return Path.GetFileName(uri.LocalPath);
        }
        return Path.GetFileName(img.Split('?', '#')[0]);
    }

    /// <summary>
    /// 初始化Swiper
    /// </summary>
    /// <param name="currentInitVersion">当前初始化版本</param>
    private async Task InitSwiper(int currentInitVersion)
    {
        // 等待DOM完全渲染
        await Task.Delay(100);
        // The checks run after the wait, so a list change or disposal during the wait is caught
        // here; with no loaded images the default slide is left without a slider.
        if (isDisposed || currentInitVersion != initVersion || loadedImages.Count == 0)
        {
            return;
        }

        carouselInterop ??= DotNetObjectReference.Create(this);
        // Passes the element id, the timing, the loop flag, the .NET reference and the callback's
        // method name; SwiperOptionsJson stays null unless the parent sets it.
        await InvokeVoidAsync("init", Id, Interval, Loop, carouselInterop, nameof(OnSlideChanged), SwiperOptionsJson);
    }

    /// <summary>
    /// 获取图片字节数据（供 JS 调用）
    /// </summary>
    [JSInvokable]
    public async Task<CarouselImageBytesItem?> GetImageBytes(int index)
    {
        // ElementAtOrDefault gives null for an index outside loadedImages, so an out-of-range
        // index from the script returns null instead of throwing.
        var item = loadedImages.ElementAtOrDefault(index);
        if (item is null || item.FullName.IsNullOrWhiteSpace() || !File.Exists(item.FullName))
        {
            return null;
        }

        var imageData = await File.ReadAllBytesAsync(item.FullName);
        // The whole file is read on each call, and the MIME type comes from the address's
        // extension, not from the file content.
        var mimeType = GetImageMimeTypeByFileName(item.Image);
        return new(imageData, mimeType);
    }

    /// <summary>
    /// 轮播图变化回调（供 JS 调用）
    /// </summary>
    [JSInvokable]
    public async Task OnSlideChanged(int index)
    {
        // Reports equal to SelectedIndex are ignored, so SelectedIndexChanged fires only on an
        // actual change.
        if (index != SelectedIndex)
        {
            SelectedIndex = index;
            // The index is from the slider, which follows loadedImages, so the address is taken
            // from there.
            AssignImage = loadedImages.ElementAtOrDefault(index)?.Image ?? "";
            // 同步更新 SelectedIndex 到父组件
            if (SelectedIndexChanged.HasDelegate)
            {
                await SelectedIndexChanged.InvokeAsync(SelectedIndex);
            }
        }
    }

    /// <summary>
    /// Maps the lower-cased extension to a MIME type; "photo.PNG?x=1" gives image/png, and a name
    /// with an unknown or no extension falls back to image/jpeg.
    /// </summary>
    private static string GetImageMimeTypeByFileName(string img)
    {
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

    /// <summary>
    /// The flag is set and initVersion bumped before the awaited base disposal, so an init or
    /// parameter pass that resumes meanwhile stops; the .NET reference is released last.
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        isDisposed = true;
        initVersion++;
        await base.DisposeAsync();
        carouselInterop?.Dispose();
        carouselInterop = null;
    }

    /// <summary>
    /// 渲染轮播组件
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "carousel-image-comp " + Class);
        builder.AddAttribute(2, "style", Style);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "swiper carousel-image-comp__swiper");
        // The same Id is passed to init and slideTo, which ties the script calls to this element.
        builder.AddAttribute(5, "id", Id);
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "swiper-wrapper");
        if (loadedImages.Count > 0)
        {
            for (var i = 0; i < loadedImages.Count; i++)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "swiper-slide carousel-image-comp__slide");
                builder.OpenElement(10, "img");
                // Each slide's img carries only its index and no src; the index is the position in
                // loadedImages that GetImageBytes expects.
                builder.AddAttribute(11, "data-carousel-index", i);
                builder.AddAttribute(12, "style", "width: 100%; height: 100%;");
                builder.CloseElement();
                builder.CloseElement();
            }
        }
        else
        {
            // 没有图片时显示默认图片
            builder.AddMarkupContent(13, "<div class=\"swiper-slide carousel-image-comp__slide\"><img src=\"images/second_screen/default_carousel_image.png\" style=\"width: 100%; height: 100%;\"></div>");
        }
        builder.CloseElement();
        // The pagination and navigation containers are plain markup inside the swiper element,
        // placed after the wrapper.
        if (ShowPagination)
        {
            builder.AddMarkupContent(14, "<div class=\"swiper-pagination carousel-image-comp__pagination\"></div>");
        }
        if (ShowNavigation)
        {
            builder.AddMarkupContent(15, "<div class=\"swiper-button-next carousel-image-comp__nav\"></div>\n            <div class=\"swiper-button-prev carousel-image-comp__nav\"></div>");
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// 图片项
    /// </summary>
    private record CarouselImageItem(string Image, string FullName);

    /// <summary>
    /// 图片字节数据
    /// </summary>
    /// <param name="Bytes">图片数据</param>
    /// <param name="MimeType">MIME类型</param>
    public record CarouselImageBytesItem(byte[] Bytes, string MimeType);
}
