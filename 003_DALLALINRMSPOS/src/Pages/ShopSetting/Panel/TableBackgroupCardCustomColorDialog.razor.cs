/*
 * A Blazor dialog that edits the table wallpaper and the table-card status colors held in
 * shopConfig.TableBackgroupCardCustomColor, building its markup by hand in BuildRenderTree.
 * WallPaperTabItemId decides whether the wallpaper form or the card color form is rendered, and
 * every click writes straight into shopConfig. Picking a wallpaper opens a WinForms OpenFileDialog
 * on the MainApp form's thread. The bytes then come back through OnReceiveData, which checks them
 * and keeps the path and a base64 preview in imgPath and imgBase64. Save uploads that file when
 * imgPath is set, sends the whole serialized config naming only TableBackgroupCardCustomColor as
 * updated, then calls RefreshConfig to reload the saved wallpaper preview.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.Config;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Exceptions;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Image;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Enums;
using DALLALIN.RMS.Models.ViewModels.ShopConfig;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Cores.Models;
using System.Linq.Expressions;
using System.Timers;
using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;
using BizJosnConfig = DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;

namespace DALLALIN.RMS.POS.Pages.ShopSetting.Panel;

/// <summary>
/// Renders as a modal through BaseDialog, and Close hands a BootstrapBlazor DialogResult back to
/// whoever opened it.
/// </summary>
public class TableBackgroupCardCustomColorDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
{
    /// <summary>
    /// Edits in the dialog are written onto this object's TableBackgroupCardCustomColor as they
    /// happen. Save serializes the whole object, so every other setting it carries is sent too.
    /// </summary>
    [Parameter]
    public BizJosnConfig.ShopSystemConfigVModel shopConfig { get; set; } = new BizJosnConfig.ShopSystemConfigVModel();
    /// <summary>
    /// Selected tab: 0 renders the wallpaper form, any other value the card color form. Only 0 and
    /// 1 get an info text in the preview.
    /// </summary>
    public int WallPaperTabItemId = 0;
    /// <summary>
    /// RefreshConfig runs first. Its null check on TableBackgroupCardCustomColor completes before
    /// its first await, so the nested object exists before any render can dereference it.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await RefreshConfig();
        await base.OnInitializedAsync();
    }
    //定义一个最大尺寸 
    const int MaxWidth = 1920;
    /// <summary>
    /// Together with MaxWidth, the largest pixel size OnReceiveData accepts for a wallpaper.
    /// Exactly 1920 by 1080 still passes.
    /// </summary>
    const int MaxHeight = 1080;
    /// <summary>
    /// 文件大小限制 单位kb
    /// </summary>
    const int MaxFileSize = 1024;
    /// <summary>
    /// Local path of a newly picked file that is not uploaded yet. When non-empty, Save uploads it
    /// and the wallpaper form previews imgBase64 instead of the saved wallpaper.
    /// </summary>
    private string imgPath = string.Empty;
    /// <summary>
    /// Preview of the wallpaper already stored in the config, loaded by RefreshConfig. It keeps its
    /// previous value when Wallpaper is empty.
    /// </summary>
    private string wallpaperImageBase64 = string.Empty;
    /// <summary>
    /// Base64 of the picked file's bytes, shown as the preview while imgPath is set.
    /// </summary>
    private string imgBase64;
    /// <summary>
    /// Makes sure the nested color object exists, then turns the saved Wallpaper path into base64
    /// through ImageUtil.GetLocalImgForBase64AndAutoDown. It runs on init and again after every
    /// Save.
    /// </summary>
    private async Task RefreshConfig()
    {
        if (shopConfig.TableBackgroupCardCustomColor is null)
        {
            shopConfig.TableBackgroupCardCustomColor = new BizJosnConfig.TableBackgroupCardCustomColorVModel();
        }

        if (!shopConfig.TableBackgroupCardCustomColor.Wallpaper.IsNullOrWhiteSpace())
        {
            wallpaperImageBase64 = await ImageUtil.GetLocalImgForBase64AndAutoDown(shopConfig.TableBackgroupCardCustomColor.Wallpaper);
        }
        await Task.CompletedTask;
    }
    /// <summary>
    /// Closes with No and saves nothing. Changes already made to shopConfig by clicks stay on that
    /// object.
    /// </summary>
    private async Task OnCancel()
    {
        await Close(BootstrapBlazor.Components.DialogResult.No);
    }

    /// <summary>
    /// Asks for confirmation, then puts back the same five colors the per-card reset buttons use.
    /// It also selects the default wallpaper and default card colors, drops any pending image,
    /// saves and closes.
    /// </summary>
    private async Task OnReset()
    {
        string msg = "确定要重置为默认设置吗？";
        var result = await AlertDialog.ShowConfirm(msg, "操作提示", true);
        // Any answer other than Yes leaves the configuration untouched.
        if (result != BootstrapBlazor.Components.DialogResult.Yes) return;

        // 恢复默认配色和默认壁纸
        shopConfig.TableBackgroupCardCustomColor.Free = "#f0f4f6";
        shopConfig.TableBackgroupCardCustomColor.NotOrder = "#EC6E1B";
        shopConfig.TableBackgroupCardCustomColor.OrderPlace = "#00A3AD";
        shopConfig.TableBackgroupCardCustomColor.PrePaid = "#0665E6";
        shopConfig.TableBackgroupCardCustomColor.ClearTable = "#8AA2C2";
        shopConfig.TableBackgroupCardCustomColor.IsUseDefaultWallpaper = true;
        shopConfig.TableBackgroupCardCustomColor.CardColorType = 0;
        // Clearing the pending path matters: Save would otherwise still upload the picked image.
        // The stored Wallpaper path itself is left in place.
        imgPath = string.Empty;
        imgBase64 = string.Empty;

        await Save();
        await Close();
    }
    /// <summary>
    /// The file dialog is shown through MainApp.BeginInvoke so the WinForms dialog runs on that
    /// form's thread. BeginInvoke does not wait, so this method finishes before the user picks
    /// anything, and the result arrives later through OnReceiveData.
    /// </summary>
    private async Task OnSelectImage()
    {
        await Invoke(async () =>
        {
            var win = WindowsHelper.ServiceProvider.GetRequiredService<MainApp>();
            win.BeginInvoke(async () =>
            {
                using var dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Multiselect = false;
                dialog.Title = "请选择图片";
                dialog.Filter = "图片(*.jpg,*.bmp,*.png)|*.jpg;*.bmp;*.png";
                // Cancelling the dialog or an empty file name ends here without any change.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && !dialog.FileName.IsNullOrEmpty())
                {
                    // The whole file is read into memory. The stream is handed to OnReceiveData,
                    // which disposes it once it has been read successfully.
                    var fs = new MemoryStream(await File.ReadAllBytesAsync(dialog.FileName));
                    await OnReceiveData(null, new MsgEventArgs("SELECT_IMAGE_EVENT")
                    {
                        Data = new SelectImageResult()
                        {
                            IsSuccess = true,
                            Uri = dialog.FileName,
                            Stream = fs
                        }
                    });
                }
            });
            await Task.CompletedTask;
        });
    }

    /// <summary>
    /// Called from the WinForms thread, so InvokeAsync moves the work back onto the component's
    /// dispatcher. InvokeInLoading shows the processing message around it. The order is: read all
    /// bytes, reject by byte size, reject by pixel size, then store the path and the base64
    /// preview.
    /// </summary>
    private async Task OnReceiveData(object sender, MsgEventArgs e)
    {
        await InvokeAsync(() =>
        {
            return base.InvokeInLoading(async () =>
            {
                // The event data must be a SelectImageResult; the handler reads IsSuccess from it
                // right away.
                var result = e.Data as SelectImageResult;
                if (result.IsSuccess)
                {
                    byte[] fileBytes = new byte[result.Stream.Length];
                    await result.Stream.ReadExactlyAsync(fileBytes, 0, (int)result.Stream.Length);
                    // The limit is 1024 * 1024 = 1,048,576 bytes, and files at or above it are
                    // rejected. A 1,048,575-byte file passes, an exactly 1 MiB file fails,
                    // matching the "不超过1M" hint in the upload area.
                    if (fileBytes.Length >= 1024 * 1024)
                    {
                        throw MessageException.GetException("图片太大，请重新选择！");
                    }
                    var size = await  ImageUtil.GetImageSize(fileBytes);
                    // Width and height are checked separately. A 1920x1200 image passes this width
                    // check but fails the height check because 1200 > 1080.
                    ThrowMsgExIF(size.Width > MaxWidth,"图片太大，请重新选择！");
                    ThrowMsgExIF(size.Height > MaxHeight, "图片太大，请重新选择！");

                    imgPath = result.Uri;
                    using (MemoryStream ms = new())
                    {
                        // ReadExactlyAsync left the position at the end of the stream. Without
                        // rewinding, CopyTo would copy nothing and imgBase64 would be empty.
                        result.Stream.Position = 0;
                        result.Stream.CopyTo(ms);
                        imgBase64 = Convert.ToBase64String(ms.ToArray());
                    }
                    await result.Stream.DisposeAsync();
                }
                else
                {
                    ThrowMsgEx(result.ErrMsg);
                }
                // Re-renders so the wallpaper form switches its preview to the new imgBase64.
                StateHasChanged();
            }, "图片处理中...", null, null);
        });
    }
    /// <summary>
    /// Uploads a pending image first and replaces Wallpaper with the value UploadFile returns. It
    /// then saves the config and reloads the preview. The dialog stays open afterwards; only
    /// OnReset closes after saving.
    /// </summary>
    private async Task Save()
    {
        // Only a newly picked file is uploaded. A saved wallpaper without a new pick keeps its
        // stored path.
        if (!imgPath.IsNullOrWhiteSpace())
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                shopConfig.TableBackgroupCardCustomColor.Wallpaper = await new ShopApi().UploadFile(imgPath, 60);
            }, "文件上传中...", null, null, 200);
        }
        // With no wallpaper path at all, the default wallpaper flag is forced on. The saved config
        // therefore never asks for a custom wallpaper that has no image.
        if (shopConfig.TableBackgroupCardCustomColor.Wallpaper.IsNullOrWhiteSpace())
        {
            shopConfig.TableBackgroupCardCustomColor.IsUseDefaultWallpaper = true;
        }
        await InvokeInLoading(async () =>
        {
            ShopConfigService shopConfigService = new();
            ShopConfigViewModel shopConfigViewModel = new();
            // The config is turned into JSON with Newtonsoft and encoded as UTF-8 bytes. Those
            // bytes are compressed with CompressUtil.CompressByZstd and sent as a Base64 string.
            shopConfigViewModel.ShopConfig = Convert.ToBase64String(CompressUtil.CompressByZstd(System.Text.Encoding.UTF8.GetBytes(Newtonsoft.Json.JsonConvert.SerializeObject(shopConfig))));
            // Names the single property the server should take from the payload, via nameof, so it
            // follows a rename of the property.
            shopConfigViewModel.UpdateProperties = new string[] { nameof(shopConfig.TableBackgroupCardCustomColor) };
            await shopConfigService.SaveShopConfigAsync(shopConfigViewModel);
            // imgPath is not cleared here. The preview keeps showing imgBase64, and each further
            // Save uploads the same file again.
            await RefreshConfig();
            await AlertDialog.ShowInfoMessage("保存成功！");
        }, "加载中，请稍候...");
    }

    /// <summary>
    /// 样式隔离标记
    /// </summary>
    private const string CssScope = "b-p8dv4n856t";
    /// <summary>
    /// The dark example image is used for the empty-table card and the light one for the other four
    /// status cards.
    /// </summary>
    private const string DarkExampleImage = "/images/setting/dining_table_card_example_dark.png";
    private const string LightExampleImage = "/images/setting/dining_table_card_example_light.png";

    /// <summary>
    /// Sequence numbers are fixed per method, and every helper starts again at 0. Each helper call
    /// is therefore wrapped in OpenRegion, which gives it its own numbering space so Blazor's
    /// diffing does not mix frames from different helpers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal tbccc-modal");
        builder.AddAttribute(2, "data-flag", "TableBackgroupCardCustomColorDialog");
        // The name-only attribute is the scoped CSS marker. Every element and every raw markup
        // string carries it so the scoped stylesheet rules match.
        builder.AddAttribute(3, CssScope);

        builder.OpenRegion(4);
        BuildHeader(builder);
        builder.CloseRegion();
        builder.AddMarkupContent(5, " ");

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "m-modal__body tbccc-modal__body");
        builder.AddAttribute(8, CssScope);
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "b-setting-modes-layout");
        builder.AddAttribute(11, CssScope);

        builder.OpenRegion(12);
        BuildPreview(builder);
        builder.CloseRegion();

        // The two forms sit in different regions (13 and 14), so switching tabs makes the diff
        // treat them as separate content.
        if (WallPaperTabItemId == 0)
        {
            builder.OpenRegion(13);
            BuildWallpaperForm(builder);
            builder.CloseRegion();
        }
        else
        {
            builder.OpenRegion(14);
            BuildCardColorForm(builder);
            builder.CloseRegion();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(15, " ");

        builder.OpenRegion(16);
        BuildFooter(builder);
        builder.CloseRegion();

        builder.CloseElement();
    }

    /// <summary>
    /// The close icon calls OnCancel, so it behaves exactly like the footer's cancel button.
    /// </summary>
    private void BuildHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal__header");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, $"<div class=\"m-modal__title\" {CssScope}>桌台背景及卡片配色自定义</div> ");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "m-modal__close-btn");
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
        builder.AddAttribute(7, CssScope);
        builder.AddMarkupContent(8, $"<i class=\"iconfont icon-modal-close\" {CssScope}></i>");
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Shows the two tabs, a fixed preview background image, and an info line for tab 0 or 1. Any
    /// other tab id leaves the info panel empty.
    /// </summary>
    private void BuildPreview(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-setting-modes-layout__preview");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "b-setting-modes-layout__preview__header");
        builder.AddAttribute(5, CssScope);
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "b-setting-mode-tabs");
        builder.AddAttribute(8, CssScope);

        builder.OpenRegion(9);
        BuildWallpaperTab(builder, 0, "桌台壁纸");
        builder.CloseRegion();
        builder.AddMarkupContent(10, " ");
        builder.OpenRegion(11);
        BuildWallpaperTab(builder, 1, "桌台卡颜色");
        builder.CloseRegion();

        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(12, " ");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "b-setting-modes-layout__preview__body");
        builder.AddAttribute(15, CssScope);
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "h-100 d-flex flex-column");
        builder.AddAttribute(18, CssScope);
        builder.AddMarkupContent(19, $"<div class=\"preview-panel\" {CssScope}><img class=\"preview-panel__img\" src=\"/images/setting/dining_table_card_color_preview_bg.png\" {CssScope}></div> ");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "info-panel");
        builder.AddAttribute(22, CssScope);
        if (WallPaperTabItemId == 0)
        {
            builder.AddMarkupContent(23, $"<p {CssScope}>桌台壁纸：可选择默认壁纸或自定义壁纸进行设置，便于您灵活配置</p>");
        }
        else if (WallPaperTabItemId == 1)
        {
            builder.AddMarkupContent(24, $"<p {CssScope}>桌台颜色：根据各人喜好进行设置桌台卡片颜色配置，便于您灵活配置</p>");
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The lambda captures tabItemId. An EventCallback created with this component re-renders it
    /// after the click, which moves the "selected" class and swaps the form.
    /// </summary>
    private void BuildWallpaperTab(RenderTreeBuilder builder, int tabItemId, string title)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-setting-mode-tabs__item " + (WallPaperTabItemId == tabItemId ? "selected" : ""));
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => WallPaperTabItemId = tabItemId));
        builder.AddAttribute(3, CssScope);
        builder.AddContent(4, title);
        builder.CloseElement();
    }

    /// <summary>
    /// The title goes into raw markup, so callers pass fixed text only.
    /// </summary>
    private static string FormHeaderMarkup(string title)
    {
        return $"<div class=\"b-setting-modes-layout__form__header\" {CssScope}><div class=\"b-setting-modes-layout__form__title\" {CssScope}>{title}</div></div> ";
    }

    /// <summary>
    /// Two options toggle IsUseDefaultWallpaper. The upload area appears only when the custom
    /// option is chosen. In it, a pending pick wins over the saved wallpaper, and with neither
    /// there is only the upload button.
    /// </summary>
    private void BuildWallpaperForm(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-setting-modes-layout__form");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, FormHeaderMarkup("壁纸来源"));
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "b-setting-modes-layout__form__body");
        builder.AddAttribute(6, CssScope);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "wallpaper");
        builder.AddAttribute(9, CssScope);
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "wallpaper-options");
        builder.AddAttribute(12, CssScope);

        builder.OpenRegion(13);
        BuildWallpaperOption(builder, true, "使用默认壁纸");
        builder.CloseRegion();
        builder.AddMarkupContent(14, " ");
        builder.OpenRegion(15);
        BuildWallpaperOption(builder, false, "自定义上传壁纸");
        builder.CloseRegion();

        builder.CloseElement();

        // Hidden when the default wallpaper is chosen, but imgPath is kept. A pending pick is
        // still uploaded by Save even though the default flag stays set.
        if (!shopConfig.TableBackgroupCardCustomColor.IsUseDefaultWallpaper)
        {
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "wallpaper-upload");
            builder.AddAttribute(18, CssScope);
            if (imgPath.IsNullOrWhiteSpace())
            {
                if (!string.IsNullOrWhiteSpace(shopConfig.TableBackgroupCardCustomColor.Wallpaper))
                {
                    builder.OpenRegion(19);
                    BuildWallpaperImage(builder, wallpaperImageBase64);
                    builder.CloseRegion();
                }
            }
            else
            {
                builder.OpenRegion(20);
                BuildWallpaperImage(builder, imgBase64);
                builder.CloseRegion();
            }
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "wallpaper-upload__btn");
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSelectImage));
            builder.AddAttribute(24, CssScope);
            builder.AddMarkupContent(25, $"<div class=\"wallpaper-upload__icon\" {CssScope}><i class=\"iconfont icon-plus\" {CssScope}></i></div> "
                + $"<div class=\"wallpaper-upload__text\" {CssScope}>上传自定义壁纸</div> "
                + $"<div class=\"wallpaper-upload__hint\" {CssScope}>图片规格JPG、PNG、不超过1M</div>");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// An option is selected when the config flag equals useDefaultWallpaper. Clicking it writes
    /// that value into the config without touching the pending image.
    /// </summary>
    private void BuildWallpaperOption(RenderTreeBuilder builder, bool useDefaultWallpaper, string text)
    {
        var selected = shopConfig.TableBackgroupCardCustomColor.IsUseDefaultWallpaper == useDefaultWallpaper;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "wallpaper-options__item " + (selected ? "selected" : ""));
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => shopConfig.TableBackgroupCardCustomColor.IsUseDefaultWallpaper = useDefaultWallpaper));
        builder.AddAttribute(3, CssScope);
        builder.AddMarkupContent(4, $"<span {CssScope}>{text}</span> <i class=\"iconfont icon-setting-checked\" {CssScope}></i>");
        builder.CloseElement();
    }

    /// <summary>
    /// Shows the given base64 as an inline data URI, for either the saved wallpaper or the pending
    /// pick.
    /// </summary>
    private void BuildWallpaperImage(RenderTreeBuilder builder, string base64)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "wallpaper-upload__img");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "img");
        builder.AddAttribute(4, "src", "data:image/jpeg;base64," + base64);
        builder.AddAttribute(5, CssScope);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// CardColorType 0 shows five read-only cards coloured by CSS status classes. Any other value
    /// shows five editable cards, each bound to one color property. Their reset colors match the
    /// ones OnReset writes.
    /// </summary>
    private void BuildCardColorForm(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "b-setting-modes-layout__form");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, FormHeaderMarkup("卡片配色"));
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "b-setting-modes-layout__form__body");
        builder.AddAttribute(6, CssScope);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "card-color-tabs");
        builder.AddAttribute(9, CssScope);
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "card-color-tabs__nav");
        builder.AddAttribute(12, CssScope);

        builder.OpenRegion(13);
        BuildCardColorTypeTab(builder, 0, "默认配色");
        builder.CloseRegion();
        builder.AddMarkupContent(14, " ");
        builder.OpenRegion(15);
        BuildCardColorTypeTab(builder, 1, "自定义配色");
        builder.CloseRegion();

        builder.CloseElement();
        builder.AddMarkupContent(16, " ");

        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "card-color-tabs__content");
        builder.AddAttribute(19, CssScope);
        // Only 0 means default colors, and every other value falls through to the editable cards.
        if (shopConfig.TableBackgroupCardCustomColor.CardColorType == 0)
        {
            builder.AddMarkupContent(20, $"<div class=\"status-cards\" {CssScope}>"
                + DefaultStatusCardMarkup("空桌台", "Empty", DarkExampleImage) + " "
                + DefaultStatusCardMarkup("未下单", "HasShopCartItem", LightExampleImage) + " "
                + DefaultStatusCardMarkup("已下单", "HasOrdered", LightExampleImage) + " "
                + DefaultStatusCardMarkup("已预结", "Bill", LightExampleImage) + " "
                + DefaultStatusCardMarkup("待清台", "CheckedOut", LightExampleImage)
                + "</div>");
        }
        else
        {
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "status-cards");
            builder.AddAttribute(23, CssScope);

            builder.OpenRegion(24);
            // The setter and the expression both point at the same property, so the reset button,
            // the color picker and the model stay on one value.
            BuildCustomStatusCard(builder, "空桌台", DarkExampleImage, shopConfig.TableBackgroupCardCustomColor.Free, "#f0f4f6",
                value => shopConfig.TableBackgroupCardCustomColor.Free = value,
                () => shopConfig.TableBackgroupCardCustomColor.Free);
            builder.CloseRegion();
            builder.AddMarkupContent(25, " ");

            builder.OpenRegion(26);
            BuildCustomStatusCard(builder, "未下单", LightExampleImage, shopConfig.TableBackgroupCardCustomColor.NotOrder, "#EC6E1B",
                value => shopConfig.TableBackgroupCardCustomColor.NotOrder = value,
                () => shopConfig.TableBackgroupCardCustomColor.NotOrder);
            builder.CloseRegion();
            builder.AddMarkupContent(27, " ");

            builder.OpenRegion(28);
            BuildCustomStatusCard(builder, "已下单", LightExampleImage, shopConfig.TableBackgroupCardCustomColor.OrderPlace, "#00A3AD",
                value => shopConfig.TableBackgroupCardCustomColor.OrderPlace = value,
                () => shopConfig.TableBackgroupCardCustomColor.OrderPlace);
            builder.CloseRegion();
            builder.AddMarkupContent(29, " ");

            builder.OpenRegion(30);
            BuildCustomStatusCard(builder, "已预结", LightExampleImage, shopConfig.TableBackgroupCardCustomColor.PrePaid, "#0665E6",
                value => shopConfig.TableBackgroupCardCustomColor.PrePaid = value,
                () => shopConfig.TableBackgroupCardCustomColor.PrePaid);
            builder.CloseRegion();
            builder.AddMarkupContent(31, " ");

            builder.OpenRegion(32);
            BuildCustomStatusCard(builder, "待清台", LightExampleImage, shopConfig.TableBackgroupCardCustomColor.ClearTable, "#8AA2C2",
                value => shopConfig.TableBackgroupCardCustomColor.ClearTable = value,
                () => shopConfig.TableBackgroupCardCustomColor.ClearTable);
            builder.CloseRegion();

            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Clicking writes cardColorType into the config, and the automatic re-render swaps between the
    /// static and the editable cards.
    /// </summary>
    private void BuildCardColorTypeTab(RenderTreeBuilder builder, int cardColorType, string title)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card-color-tabs__item " + (shopConfig.TableBackgroupCardCustomColor.CardColorType == cardColorType ? "selected" : ""));
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => shopConfig.TableBackgroupCardCustomColor.CardColorType = cardColorType));
        builder.AddAttribute(3, CssScope);
        builder.AddMarkupContent(4, $"<span {CssScope}>{title}</span>");
        builder.CloseElement();
    }

    /// <summary>
    /// The default card gets its color from the statusClass CSS class rather than an inline style.
    /// Only the title and the image vary between the cards.
    /// </summary>
    private static string DefaultStatusCardMarkup(string title, string statusClass, string exampleImage)
    {
        return $"<div class=\"status-cards__item\" {CssScope}><div class=\"status-cards__title\" {CssScope}>{title}</div> "
            + $"<div class=\"status-cards__content\" {CssScope}><div class=\"status-cards__example {statusClass}\" {CssScope}>"
            + $"<img class=\"status-cards__example-img\" src=\"{exampleImage}\" {CssScope}></div></div></div>";
    }

    /// <summary>
    /// The card preview takes color as an inline background. The reset button calls setColor with
    /// defaultColor. The ColorPicker receives Value, ValueChanged and ValueExpression together,
    /// which is the set a two-way bind produces, with opacity allowed.
    /// </summary>
    private void BuildCustomStatusCard(RenderTreeBuilder builder, string title, string exampleImage, string color, string defaultColor,
        Action<string> setColor, Expression<Func<string>> colorExpression)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "status-cards__item");
        builder.AddAttribute(2, CssScope);
        builder.AddMarkupContent(3, $"<div class=\"status-cards__title\" {CssScope}>{title}</div> ");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "status-cards__content");
        builder.AddAttribute(6, CssScope);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "status-cards__example");
        builder.AddAttribute(9, "style", "background-color:" + color + " ;");
        builder.AddAttribute(10, CssScope);
        builder.AddMarkupContent(11, $"<img class=\"status-cards__example-img\" src=\"{exampleImage}\" {CssScope}>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(12, " ");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "status-cards__btns");
        builder.AddAttribute(15, CssScope);
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "status-cards__btn");
        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => setColor(defaultColor)));
        builder.AddAttribute(19, CssScope);
        builder.AddContent(20, "重置");
        builder.CloseElement();
        builder.AddMarkupContent(21, " ");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "status-cards__btn");
        builder.AddAttribute(24, CssScope);
        builder.AddMarkupContent(25, $"<span {CssScope}>设置</span> ");
        builder.OpenComponent<BootstrapBlazor.Components.ColorPicker>(26);
        builder.AddComponentParameter(27, "IsSupportOpacity", true);
        builder.AddComponentParameter(28, "Value", color);
        // The picker reports a change through setColor. Because the callback is created with this
        // component, the card re-renders with the new background right away.
        builder.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, setColor));
        builder.AddComponentParameter(30, "ValueExpression", colorExpression);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Buttons in order are cancel, restore defaults and save. Only restore defaults both saves and
    /// closes.
    /// </summary>
    private void BuildFooter(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "m-modal__footer");
        builder.AddAttribute(2, CssScope);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "m-modal__btns m-modal__btns--end");
        builder.AddAttribute(5, CssScope);

        builder.OpenRegion(6);
        BuildFooterButton(builder, "m-modal__btn m-modal__btn--default", OnCancel, "取消");
        builder.CloseRegion();
        builder.AddMarkupContent(7, " ");
        builder.OpenRegion(8);
        BuildFooterButton(builder, "m-modal__btn m-modal__btn--default", OnReset, "恢复默认");
        builder.CloseRegion();
        builder.AddMarkupContent(9, " ");
        builder.OpenRegion(10);
        BuildFooterButton(builder, "m-modal__btn m-modal__btn--primary", Save, "保存");
        builder.CloseRegion();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// onClick is a Func&lt;Task&gt;, so the EventCallback awaits it and re-renders when it
    /// finishes, for example after Save's upload and confirmation.
    /// </summary>
    private void BuildFooterButton(RenderTreeBuilder builder, string cssClass, Func<Task> onClick, string text)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", cssClass);
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddAttribute(3, CssScope);
        builder.AddContent(4, text);
        builder.CloseElement();
    }
}
