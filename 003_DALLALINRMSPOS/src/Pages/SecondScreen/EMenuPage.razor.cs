/*
 * Shows a second-screen electronic menu built from a compressed JSON design. Each element is
 * scaled from the design canvas to the real screen. Initialization creates the JS interop
 * reference, loads dish prices keyed by dish id, and then decodes the design. The first render
 * asks JavaScript for the screen size, downloads and caches every referenced image locally, then
 * tells JavaScript to set up images and carousels. JavaScript pulls image bytes back through
 * GetImageBytes, and imageVersion, bumped on each setup and on disposal, makes stale requests
 * return null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Services;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using DALLALIN.RMS.Common.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    public partial class EMenuPage : BaseSecondScreenPage, IAsyncDisposable
    {
        /// <summary>
        /// Starts as an empty design so the style helpers have something to read before LoadDesign
        /// runs or when it bails out.
        /// </summary>
        private EMenuDesignData design = new EMenuDesignData();
        /// <summary>
        /// Multipliers from design-canvas units to screen pixels, e.g. a 1920-wide canvas on a
        /// 1280-wide screen gives scaleX 0.667.
        /// </summary>
        private double scaleX = 1;
        private double scaleY = 1;

        [Inject] private IJSRuntime JS { get; set; }
        /// <summary>
        /// Unique per page instance, so the JavaScript side can tell this page's images apart and
        /// release them in DisposeAsync.
        /// </summary>
        private readonly string RuntimeRootId = $"emenu_runtime_{Guid.NewGuid():N}";

        private DotNetObjectReference<EMenuPage> emenuInterop;
        /// <summary>
        /// Maps a source URL to its local file; only URLs present here are served to JavaScript or
        /// handed to carousels.
        /// </summary>
        private Dictionary<string, EMenuImageItem> imageCache = new();
        /// <summary>
        /// Keyed by DishId; ToDictionary throws if the price list holds the same dish id twice.
        /// </summary>
        private Dictionary<long, DishPriceModel> _dishPrices = new();
        /// <summary>
        /// Set on first render to request one JavaScript image setup; cleared once InitImages has
        /// run.
        /// </summary>
        private bool pendingImageRender;
        private bool isDisposed;
        /// <summary>
        /// Generation counter passed to JavaScript with every setup call; GetImageBytes refuses
        /// requests carrying any other value.
        /// </summary>
        private int imageVersion;
        private bool imagesReady;

        /// <summary>
        /// The interop reference is created first because both InitImages and InitSwiper pass it to
        /// JavaScript. LoadDesign runs after base initialization, so it reads the configuration as
        /// the base leaves it.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            emenuInterop = DotNetObjectReference.Create(this);
            // Dish lookups in BuildDishPriceModelsFromSnapshots depend on this table, which
            // LoadAllImages uses later via GetDishesForList.
            _dishPrices = BusinessLogicBiz.FindDishPriceViewList().ToDictionary(k => k.Dish.DishId);
            await base.OnInitializedAsync();
            LoadDesign();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // JavaScript calls are only possible once the page has rendered, so all JS setup is
            // deferred to this method.
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                await TrySetRuntimeScreenSize();
                await LoadAllImages();
                imagesReady = true;
                pendingImageRender = true;
                // Re-renders so element styles pick up the scale factors that
                // TrySetRuntimeScreenSize may have changed.
                StateHasChanged();
            }

            // Because the flags are set just above, this block also runs within the same first
            // pass. Later passes skip it because pendingImageRender has been cleared. Images are
            // registered before carousels are started.
            if (pendingImageRender && imagesReady && !isDisposed)
            {
                await InitImages();
                pendingImageRender = false;
                await InitSwiper();
            }
        }

        /// <summary>
        /// Takes the size reported by JavaScript when both sides are positive. Otherwise it falls
        /// back to the canvas size, which gives a 1:1 scale, e.g. a 1920x1080 canvas yields scaleX
        /// = scaleY = 1. A JavaScript failure is logged and treated like a missing size.
        /// </summary>
        private async Task TrySetRuntimeScreenSize()
        {
            ScreenSize screenSize = null;
            try
            {
                screenSize = await JS.InvokeAsync<ScreenSize>("getEmenuScreenSize");
            }
            catch (JSException ex)
            {
                LogUtil.Error("获取电子菜单屏幕尺寸失败", ex);
            }

            // The null-conditional comparison is false when the call failed, so a null result
            // drops to the fallback.
            if (screenSize?.Width > 0 && screenSize.Height > 0)
            {
                SetScreenSize(screenSize.Width, screenSize.Height);
            }
            else if (design != null && design.CanvasWidth > 0 && design.CanvasHeight > 0)
            {
                SetScreenSize(design.CanvasWidth, design.CanvasHeight);
            }
        }

        #region 设计数据加载

        /// <summary>
        /// Resets to an empty design first. Any early return (no config, a show type other than
        /// EMenu, or no design data) leaves that empty design in place. The stored design is
        /// Zstd-compressed JSON. Any decompression or deserialization error is swallowed and also
        /// leaves an empty design.
        /// </summary>
        private void LoadDesign()
        {
            design = new EMenuDesignData();
            if (CurrentSecondScreenConfig == null) return;
            if (CurrentSecondScreenConfig.WhitoutOrderShowType != SecondScreenWithoutOrderShowType.EMenu) return;

            var lzData = CurrentSecondScreenConfig.WhitoutOrderConfigObj.EMenuDesignJson;
            if (string.IsNullOrEmpty(lzData)) return;

            try
            {
                var json = CompressUtil.UnCompressByZstdEncoding(lzData);
                if (!string.IsNullOrEmpty(json))
                {
                    design = Newtonsoft.Json.JsonConvert.DeserializeObject<EMenuDesignData>(json)
                             ?? new EMenuDesignData();
                }
            }
            catch { design = new EMenuDesignData(); }
            CalcScale();
        }

        private void CalcScale()
        {
            if (design == null || design.CanvasWidth <= 0 || design.CanvasHeight <= 0) return;
            scaleX = 0;
            scaleY = 0;
        }

        /// <summary>
        /// Also invokable from JavaScript, e.g. on a resize. Width and height scale independently:
        /// a 1280x720 screen on a 1920x1080 canvas gives 0.667 on both axes. With no positive
        /// canvas size the call changes nothing.
        /// </summary>
        [JSInvokable]
        public void SetScreenSize(double screenWidth, double screenHeight)
        {
            if (design != null && design.CanvasWidth > 0 && design.CanvasHeight > 0)
            {
                scaleX = screenWidth / design.CanvasWidth;
                scaleY = screenHeight / design.CanvasHeight;
                StateHasChanged();
            }
        }

        #endregion

        #region 图片加载

        /// <summary>
        /// Collects distinct URLs from the background, every element's carousel images (whatever
        /// the element type), image elements and dish-list dishes. Each URL is downloaded when no
        /// local copy exists. A URL is also downloaded again when it names a .gif file but the
        /// local file lacks a GIF header. A URL is cached only when it resolves to an existing
        /// non-empty local file.
        /// </summary>
        private async Task LoadAllImages()
        {
            if (design?.Elements == null) return;
            var urls = new HashSet<string>();
            if (!string.IsNullOrEmpty(design.BackgroundImage)) urls.Add(design.BackgroundImage);
            foreach (var el in design.Elements)
            {
                if (el.CarouselProps?.ImageUrls != null)
                    foreach (var url in el.CarouselProps.ImageUrls) if (!string.IsNullOrEmpty(url)) urls.Add(url);
                if (el.Type == EMenuElementType.Image)
                    if (!string.IsNullOrEmpty(el.ImageProps?.ImageUrl)) urls.Add(el.ImageProps.ImageUrl);
                if (el.Type == EMenuElementType.DishList)
                    foreach (var dish in GetDishesForList(el))
                        if (!string.IsNullOrEmpty(dish.Dish.ImageUrl)) urls.Add(dish.Dish.ImageUrl);
            }
            foreach (var url in urls)
            {
                try
                {
                    var isGif = IsGifImage(url);
                    var isExists = ImageUtil.IsImageExists(url, out var imgFullPath);
                    // True only for a .gif URL whose existing local file does not start with a GIF
                    // signature; this flag is passed on to the download call.
                    var localGif = isGif && isExists && !await IsLocalGifFile(imgFullPath);
                    if (!isExists || localGif)
                        await FileService.DownloadOnlineImage(url, false, localGif);
                    if (TryGetLocalImageFullName(url, out var fullName))
                        imageCache[url] = new EMenuImageItem(url, fullName);
                }
                catch { imageCache.Remove(url); }
            }
        }

        /// <summary>
        /// Does nothing after disposal or when no image was cached. Bumping the version first means
        /// replies to byte requests from an earlier setup are refused. The interop reference is
        /// recreated if it was cleared.
        /// </summary>
        private async Task InitImages()
        {
            if (isDisposed || imageCache.Count == 0) return;
            imageVersion++;
            emenuInterop ??= DotNetObjectReference.Create(this);
            await JS.InvokeVoidAsync("initEmenuImages", RuntimeRootId, emenuInterop, imageVersion);
        }

        /// <summary>
        /// Called from JavaScript for each image. It returns null after disposal, for a stale
        /// version, a blank or uncached URL, a missing file, or an empty file. Otherwise it reads
        /// the whole file and labels it with a MIME type sniffed from its bytes.
        /// </summary>
        [JSInvokable]
        public async Task<EMenuImageBytesItem> GetImageBytes(string url, int version)
        {
            if (isDisposed || version != imageVersion || url.IsNullOrWhiteSpace()) return null;
            if (!imageCache.TryGetValue(url, out var item)
                || item.FullName.IsNullOrWhiteSpace()
                || !File.Exists(item.FullName)) return null;

            var data = await File.ReadAllBytesAsync(item.FullName);
            if (data.IsNullOrEmpty()) return null;
            return new EMenuImageBytesItem(data, GetImageMimeType(data, item.Image));
        }

        /// <summary>
        /// Succeeds only for an existing, non-zero-length local file; on failure fullName stays
        /// empty.
        /// </summary>
        private static bool TryGetLocalImageFullName(string img, out string fullName)
        {
            fullName = "";
            if (!ImageUtil.IsImageExists(img, out var imgFullPath) || !File.Exists(imgFullPath)) return false;
            if (new FileInfo(imgFullPath).Length == 0) return false;

            fullName = imgFullPath;
            return true;
        }

        /// <summary>
        /// Judged from the URL's file name only, with query and fragment ignored, e.g.
        /// "x/anim.GIF?v=1" counts as GIF.
        /// </summary>
        private static bool IsGifImage(string img)
        {
            return Path.GetExtension(GetImageFileName(img)).ToLowerInvariant() == ".gif";
        }

        /// <summary>
        /// Reads the first six bytes; a file shorter than that counts as not a GIF.
        /// </summary>
        private static async Task<bool> IsLocalGifFile(string fullName)
        {
            if (fullName.IsNullOrWhiteSpace() || !File.Exists(fullName)) return false;

            var buffer = new byte[6];
            using var stream = File.OpenRead(fullName);
            if (await stream.ReadAsync(buffer) < buffer.Length) return false;

            return IsGifHeader(buffer);
        }

        /// <summary>
        /// Matches the standard GIF87a or GIF89a signature.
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
        /// An absolute URI yields the last segment of its path. Anything else is cut at the first
        /// '?' or '#', e.g. "img/b.png?v=2" gives "b.png". Blank input gives an empty name.
        /// </summary>
        private static string GetImageFileName(string img)
        {
            if (img.IsNullOrWhiteSpace()) return string.Empty;
            if (Uri.TryCreate(img, UriKind.Absolute, out var uri))
                return Path.GetFileName(uri.LocalPath);
            return Path.GetFileName(img.Split('?', '#')[0]);
        }

        /// <summary>
        /// File content wins over the extension, e.g. a URL ending in .jpg whose bytes start with
        /// the PNG signature is labelled image/png. The extension is used only when no signature
        /// matches.
        /// </summary>
        private static string GetImageMimeType(byte[] imageData, string img)
        {
            if (!imageData.IsNullOrEmpty())
            {
                if (IsGifHeader(imageData)) return "image/gif";
                if (imageData.Length >= 3 && imageData[0] == 0xFF && imageData[1] == 0xD8 && imageData[2] == 0xFF) return "image/jpeg";
                if (imageData.Length >= 8 && imageData[0] == 0x89 && imageData[1] == 0x50 && imageData[2] == 0x4E && imageData[3] == 0x47) return "image/png";
                if (imageData.Length >= 12 && imageData[0] == (byte)'R' && imageData[1] == (byte)'I' && imageData[2] == (byte)'F' && imageData[3] == (byte)'F' && imageData[8] == (byte)'W' && imageData[9] == (byte)'E' && imageData[10] == (byte)'B' && imageData[11] == (byte)'P') return "image/webp";
                if (imageData.Length >= 2 && imageData[0] == (byte)'B' && imageData[1] == (byte)'M') return "image/bmp";
            }

            return GetImageMimeTypeByFileName(img);
        }

        /// <summary>
        /// An unknown or missing extension defaults to image/jpeg.
        /// </summary>
        private static string GetImageMimeTypeByFileName(string img)
        {
            var ext = Path.GetExtension(GetImageFileName(img)).ToLowerInvariant();
            return ext switch
            {
                ".gif" => "image/gif",
                ".png" => "image/png",
                ".webp" => "image/webp",
                ".bmp" => "image/bmp",
                ".svg" => "image/svg+xml",
                ".jpg" or ".jpeg" => "image/jpeg",
                _ => "image/jpeg",
            };
        }

        #endregion

        #region 运行时样式

        /// <summary>
        /// The color defaults to black. Size, position and repeat are added only when a background
        /// image is set, with size defaulting to cover. The image URL itself is not part of this
        /// string.
        /// </summary>
        private string GetRuntimeBgStyle()
        {
            var parts = new List<string>();
            var bg = design?.BackgroundColor ?? "#000000";
            parts.Add($"background-color:{bg}");
            if (design != null && !string.IsNullOrEmpty(design.BackgroundImage))
            {
                parts.Add($"background-size:{design.BackgroundSize ?? "cover"}");
                parts.Add($"background-position:center center");
                parts.Add($"background-repeat:no-repeat");
            }
            return string.Join(";", parts);
        }

        /// <summary>
        /// Position and size use the per-axis scales, e.g. Left 100 at scaleX 0.5 becomes
        /// left:50px. Rotation, background color and radius appear only when set; the radius is not
        /// scaled.
        /// </summary>
        private string GetElementStyle(EMenuElementData el)
        {
            var left = el.Left * scaleX;
            var top = el.Top * scaleY;
            var width = el.Width * scaleX;
            var height = el.Height * scaleY;

            var parts = new List<string>
            {
                "position:absolute",
                $"left:{left}px",
                $"top:{top}px",
                $"width:{width}px",
                $"height:{height}px",
                $"z-index:{el.ZIndex}",
                $"opacity:{el.Opacity}",
                $"overflow:hidden"
            };
            if (el.Rotate != 0) parts.Add($"transform:rotate({el.Rotate}deg)");
            if (!string.IsNullOrEmpty(el.BackgroundColor)) parts.Add($"background-color:{el.BackgroundColor}");
            if (el.BorderRadius > 0) parts.Add($"border-radius:{el.BorderRadius}px");

            return string.Join(";", parts);
        }

        /// <summary>
        /// Empty when the element has no text properties. The font size follows scaleX only, e.g.
        /// 24 at 0.5 gives 12px. TextAlign is also written as justify-content because the box is a
        /// flex container.
        /// </summary>
        private string GetTextStyle(EMenuElementData el)
        {
            if (el.TextProps == null) return "";
            var parts = new List<string>();
            parts.Add("width:100%");
            parts.Add("height:100%");
            parts.Add("word-break:break-word");
            parts.Add("overflow:hidden");
            parts.Add("display:flex");
            parts.Add("align-items:center");
            if (el.TextProps.FontSize > 0)
                parts.Add($"font-size:{el.TextProps.FontSize * scaleX}px");
            if (!string.IsNullOrEmpty(el.TextProps.Color))
                parts.Add($"color:{el.TextProps.Color}");
            if (!string.IsNullOrEmpty(el.TextProps.FontWeight))
                parts.Add($"font-weight:{el.TextProps.FontWeight}");
            if (!string.IsNullOrEmpty(el.TextProps.TextAlign))
                parts.Add($"text-align:{el.TextProps.TextAlign};justify-content:{el.TextProps.TextAlign}");
            if (el.TextProps.LineHeight > 0)
                parts.Add($"line-height:{el.TextProps.LineHeight}");
            if (el.TextProps.LetterSpacing > 0)
                parts.Add($"letter-spacing:{el.TextProps.LetterSpacing}px");
            if (!string.IsNullOrEmpty(el.TextProps.FontFamily))
                parts.Add($"font-family:{el.TextProps.FontFamily}");
            // Only filters that differ from their neutral value are emitted. Brightness, contrast
            // and saturate are neutral at 1, checked with a 0.001 tolerance; the others are
            // neutral at 0.
            var filters = new List<string>();
            if (el.TextProps.Blur > 0) filters.Add($"blur({el.TextProps.Blur}px)");
            if (Math.Abs(el.TextProps.Brightness - 1) > 0.001) filters.Add($"brightness({el.TextProps.Brightness})");
            if (Math.Abs(el.TextProps.Contrast - 1) > 0.001) filters.Add($"contrast({el.TextProps.Contrast})");
            if (el.TextProps.Grayscale > 0) filters.Add($"grayscale({el.TextProps.Grayscale})");
            if (el.TextProps.HueRotate != 0) filters.Add($"hue-rotate({el.TextProps.HueRotate}deg)");
            if (el.TextProps.Invert > 0) filters.Add($"invert({el.TextProps.Invert})");
            if (Math.Abs(el.TextProps.Saturate - 1) > 0.001) filters.Add($"saturate({el.TextProps.Saturate})");
            if (el.TextProps.Sepia > 0) filters.Add($"sepia({el.TextProps.Sepia})");
            if (filters.Count > 0)
                parts.Add($"filter:{string.Join(" ", filters)}");
            return string.Join(";", parts);
        }

        private string GetImageStyle(EMenuElementData el)
        {
            // Defaults to contain when no fit mode is set.
            var fit = el.ImageProps?.FitMode ?? "contain";
            return $"width:100%;height:100%;object-fit:{fit}";
        }

        #endregion

        #region 菜品辅助

        /// <summary>
        /// Levels outside 1 to 5 produce no label.
        /// </summary>
        private static string GetSpicyText(int level)
        {
            return level switch
            {
                1 => "微辣",
                2 => "中辣",
                3 => "辣",
                4 => "很辣",
                5 => "特辣",
                _ => ""
            };
        }

        /// <summary>
        /// Uses the first spec only, e.g. price 12.5 with spec "L" gives "¥12.50/L". The slash part
        /// is dropped when the spec name is empty. With no specs the price shows as ¥0.00.
        /// </summary>
        private static string GetDishPriceSpecText(EMenuDishItemInfo snap, DishPriceModel dish,
            bool showPrice, bool showSpec)
        {
            var price = dish.Specs?.FirstOrDefault()?.OriginPrice ?? 0;
            var specName = dish.Specs?.FirstOrDefault()?.SpecName ?? "";
            if (showPrice && showSpec && !string.IsNullOrEmpty(specName))
                return $"¥{price:F2}/{specName}";
            if (showPrice) return $"¥{price:F2}";
            if (showSpec) return specName;
            return "";
        }

        private static string GetDishSpicyText(EMenuDishItemInfo snap)
        {
            if (snap == null || snap.SpicyLevel <= 0) return "";
            return GetSpicyText(snap.SpicyLevel);
        }

        /// <summary>
        /// One thumbs-up per score point, e.g. a score of 3 gives three.
        /// </summary>
        private static string GetDishScoreText(EMenuDishItemInfo snap)
        {
            if (snap == null || snap.RecommendScore <= 0) return "";
            return string.Concat(Enumerable.Repeat("👍", snap.RecommendScore));
        }

        /// <summary>
        /// Missing list properties fall back to defaults. Names, spec and price are shown; spicy
        /// and score are hidden. The row height is 60 scaled by scaleY, and the cell padding is 4
        /// scaled by scaleX. Pixel sizes are rounded to whole numbers with F0, e.g. a 14px name
        /// font at scaleX 0.667 becomes "9px".
        /// </summary>
        private DishTableStyles GetDishTableStyles(EMenuElementData el)
        {
            var p = el.DishListProps;
            var s = new DishTableStyles
            {
                ShowName = p?.ShowName ?? true,
                ShowSpec = p?.ShowSpec ?? true,
                ShowPrice = p?.ShowPrice ?? true,
                ShowSpicy = p?.ShowSpicyLevel ?? false,
                ShowScore = p?.ShowRecommendScore ?? false,
                RowHeight = (p?.RowHeight ?? 60) * scaleY,
                CellPad = 4 * scaleX
            };
            var pad = s.CellPad.ToString("F0") + "px";
            var rh = s.RowHeight.ToString("F0") + "px";
            s.TableStyle = "width:100%";
            s.RowStyle = $"display:flex;align-items:center;height:{rh};border-bottom:1px solid rgba(255,255,255,0.1)";

            // Duplicate keys keep their first position, and each key gets its index plus one as
            // its CSS flex order. Columns missing from the list get 99, so they sit after all
            // listed ones.
            var rawOrder = p?.ColumnOrder ?? new List<string> { "name", "priceSpec", "spicy", "score" };
            var order = rawOrder.Distinct().ToList();
            var orderMap = new Dictionary<string, int>();
            for (var i = 0; i < order.Count; i++) orderMap[order[i]] = i + 1;
            int GetOrder(string key) => orderMap.TryGetValue(key, out var idx) ? idx : 99;

            var nfs = p?.NameFontSize ?? 0;
            var nfF = ((nfs > 0 ? nfs : 14) * scaleX).ToString("F0") + "px";
            var nfC = !string.IsNullOrEmpty(p?.NameColor) ? p.NameColor : "#000000";
            s.NameCellStyle = $"flex:0 0 {p?.NameColumnPercent ?? 40}%;padding:{pad};font-size:{nfF};color:{nfC};overflow:hidden;text-overflow:ellipsis;white-space:nowrap;order:{GetOrder("name")}";

            var pfs = p?.PriceFontSize ?? 0;
            var pfF = ((pfs > 0 ? pfs : 12) * scaleX).ToString("F0") + "px";
            var pfC = !string.IsNullOrEmpty(p?.PriceColor) ? p.PriceColor : "#ff4444";
            s.PriceSpecCellStyle = $"flex:0 0 {p?.PriceSpecColumnPercent ?? 30}%;padding:{pad};font-size:{pfF};color:{pfC};text-align:right;order:{GetOrder("priceSpec")}";

            var esF = ((p?.SpicyFontSize ?? 0) > 0 ? p.SpicyFontSize : 12) * scaleX;
            var esC = !string.IsNullOrEmpty(p?.SpicyColor) ? p.SpicyColor : "#e67e22";
            s.SpicyCellStyle = $"flex:0 0 {p?.SpicyColumnPercent ?? 15}%;padding:{pad};font-size:{esF.ToString("F0")}px;color:{esC};text-align:center;order:{GetOrder("spicy")}";

            var sfF = ((p?.ScoreFontSize ?? 0) > 0 ? p.ScoreFontSize : 12) * scaleX;
            var sfC = !string.IsNullOrEmpty(p?.ScoreColor) ? p.ScoreColor : "#f39c12";
            s.ScoreCellStyle = $"flex:0 0 {p?.ScoreColumnPercent ?? 15}%;padding:{pad};font-size:{sfF.ToString("F0")}px;color:{sfC};text-align:center;order:{GetOrder("score")}";

            return s;
        }

        /// <summary>
        /// Only explicitly selected dishes are listed; with no selection the list is empty.
        /// </summary>
        private List<DishPriceModel> GetDishesForList(EMenuElementData el)
        {
            if (el.DishListProps == null) return new List<DishPriceModel>();
            var selected = el.DishListProps.SelectedDishes ?? new List<EMenuDishItemInfo>();
            if (selected.Count > 0)
                return BuildDishPriceModelsFromSnapshots(selected);

            return new List<DishPriceModel>();
        }

        /// <summary>
        /// Each snapshot is matched to the price table by DishId and then SpecId. A snapshot whose
        /// dish or spec is missing is dropped, and the input order is kept. Each result carries
        /// only the matched spec, and its ImageUrl is the dish thumbnail, which is what
        /// LoadAllImages downloads.
        /// </summary>
        private List<DishPriceModel> BuildDishPriceModelsFromSnapshots(List<EMenuDishItemInfo> snapshots)
        {
            var result = snapshots.Select(s =>
            {
                if (_dishPrices.TryGetValue(s.DishId, out var dish))
                {
                    var spec = dish.Specs.FirstOrDefault(t => t.SpecId == s.SpecId);
                    if (spec == null) return null;

                    DishPriceModel m = new DishPriceModel
                    {
                        Dish = new DishModel
                        {
                            DishId = s.DishId,
                            DishName = dish.Dish.DishName,
                            DishSerial = dish.Dish.DishSerial,
                            ImageUrl = dish.Dish.ThumbnailImageUrl
                        },
                        DishType = new DishTypeModel
                        {
                            DishTypeName = dish.DishType.DishTypeName
                        },
                        Specs = new List<DishSpecModel>
                        {
                            new DishSpecModel
                            {
                                SpecName = spec.SpecName,
                                OriginPrice = spec.OriginPrice
                            }
                        }
                    };

                    return m;
                } return null;
            })
            .ToList();
            result.RemoveAll(t => t == null);
            return result;
        }

        #endregion

        #region 轮播/Swiper

        /// <summary>
        /// Derived from the element id, so it stays the same across renders.
        /// </summary>
        private string GetCarouselId(EMenuElementData el) => $"carousel_{el.Id}";

        /// <summary>
        /// Only carousel elements with at least one cached URL are started. Passing just cached
        /// URLs means JavaScript only asks for images GetImageBytes can serve. The current
        /// imageVersion is sent along so those requests are accepted.
        /// </summary>
        private async Task InitSwiper()
        {
            if (design?.Elements == null) return;
            foreach (var el in design.Elements.Where(e => e.Type == EMenuElementType.Carousel))
            {
                if (el.CarouselProps?.ImageUrls?.Count > 0)
                {
                    var cachedUrls = el.CarouselProps.ImageUrls
                        .Where(url => !url.IsNullOrWhiteSpace() && imageCache.ContainsKey(url))
                        .ToList();
                    if (cachedUrls.Count == 0) continue;
                    var fitMode = el.CarouselProps?.FitMode ?? "cover";
                    emenuInterop ??= DotNetObjectReference.Create(this);
                    await JS.InvokeAsync<object>("initEmenuCarousel",
                        GetCarouselId(el),
                        cachedUrls,
                        el.CarouselProps.IntervalMs,
                        el.CarouselProps.Loop,
                        fitMode,
                        emenuInterop,
                        imageVersion);
                }
            }
        }

        #endregion

        #region 释放

        /// <summary>
        /// The flag and the version bump come first, so byte requests still in flight return null.
        /// Errors from the JavaScript release call are swallowed before the interop reference is
        /// disposed and cleared.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            isDisposed = true;
            imageVersion++;
            try
            {
                await JS.InvokeVoidAsync("disposeEmenuImages", RuntimeRootId);
            }
            catch { }
            emenuInterop?.Dispose();
            emenuInterop = null;
        }

        #endregion
    }
}
