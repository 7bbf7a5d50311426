/*
 * Backs a dialog for laying out an electronic-menu canvas whose carousel, image, text and
 * dish-list elements can be placed, moved, resized and styled. After the first render, LoadData
 * takes the cached second-screen config and decompresses and deserializes its stored design, then
 * the JavaScript module is initialised; later renders only refresh its listeners. The JS side
 * reports drops, selection, dragging and resizing through the JSInvokable methods, and the
 * property panels edit the element whose id is in selectedElementId, mostly through
 * UpdateElementProperty or the border helpers. Close applies the design to the config and returns
 * its EMenuDesignJson value, the same field LoadData decompresses.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.POS.Components.Cores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALLALIN.RMS.POS.Pages.ShopSetting;

[ModuleAutoLoader("Pages/ShopSetting/CashRegister/EMenuDesignPage.razor.js", JSObjectReference = true)]
public partial class EMenuDesignPage:BaseDialog<string>
{
    private const int MAX_SHOW_DISH_COUNT = 50;
    private SecondScreenConfig config;
    /// <summary>
    /// Looked up again by a linear search on every access, so it is null when nothing is selected
    /// or when the selected id no longer exists in design.Elements.
    /// </summary>
    private EMenuElementData SelectedElement => design.Elements.FirstOrDefault(e => e.Id == selectedElementId);
    private string selectedElementId;
    private const int MaxFileSizeKB = 1024;
    private const int MaxImageCount = 20;
     private bool dishSelectDialogVisible = false;
    private string dishSelectTargetElementId;
    /// <summary>
    /// Border panel state for the selected element: InitBorderState fills it from the element's
    /// Border string, and ApplyBorder writes it back.
    /// </summary>
    private bool borderEnabled = false;

    /// <summary>
    /// The scale is applied from the top-left corner, so a 1920×1080 canvas at canvasScale 0.5
    /// shows as 960×540 while keeping its layout size.
    /// </summary>
    private string canvasStyle => $"width:{canvasWidth}px;height:{canvasHeight}px;transform:scale({canvasScale});transform-origin:left top;";
    protected override bool EnabledEscToClose => false;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // The design is loaded after the first render rather than during initialisation, so
        // StateHasChanged is needed to render the loaded elements.
        if (firstRender)
        {
            await LoadData();
            StateHasChanged();
        }
        // Later renders can add or replace element nodes, so each render after the first asks the
        // module to rebind its listeners instead of calling init again.
        if (Module != null)
        {
            if (firstRender)
            {
                await this.InvokeVoidAsync("init", Id, null, Interop);
            }
            else
            {
                await this.InvokeVoidAsync("refreshEventListeners");
            }
        }
    }

    private async Task LoadData()
    {
        await InvokeInLoading(async () =>
        {
            // A missing cached config falls back to a new empty one, so config is never null
            // below.
            config = DataCache.Instance.CurrentSecondScreenConfig ?? new SecondScreenConfig();
            // An empty no-order config parses to null: it starts as an empty one, which the design is read from and written to.
            if (config.WhitoutOrderConfigObj == null)
            {
                config.WhitoutOrderConfig = "{}";
            }

            // Without a stored design, design and the canvas size keep the values they already
            // hold.
            if (config != null && !string.IsNullOrEmpty(config.WhitoutOrderConfigObj.EMenuDesignJson))
            {
                try
                {
                    // The stored design is Zstd-compressed and must be decompressed before it can
                    // be deserialized.
                    var designJson = CompressUtil.UnCompressByZstdEncoding(config.WhitoutOrderConfigObj.EMenuDesignJson);
                    if (!string.IsNullOrEmpty(designJson))
                    {
                        // A JSON literal null deserializes to null and is replaced with an empty
                        // design; the canvas size is then taken from the loaded design.
                        design = JsonConvert.DeserializeObject<EMenuDesignData>(designJson) ?? new EMenuDesignData();
                        canvasWidth = design.CanvasWidth;
                        canvasHeight = design.CanvasHeight;
                    }
                }
                catch
                {
                    // Any failure in decompression or parsing leaves an empty design, while
                    // canvasWidth and canvasHeight keep their previous values.
                    design = new EMenuDesignData();
                }
            }
            await Task.CompletedTask;
        }, "加载中，请稍候...");
    }

    public override async Task Close()
    {
        //保存设计
        ApplyDesignToConfig();
        // ApplyDesignToConfig must run first; otherwise the dialog would return the design string
        // that was loaded, not the edited one.
        await base.Close(config.WhitoutOrderConfigObj.EMenuDesignJson);
    }

    #region 画布操作
    private void OnCanvasWidthChanged(ChangeEventArgs e)
    {
        var val = ParseDouble(e.Value, canvasWidth);
        // Truncated, then clamped to 320–4096: an input of 100 gives 320, 5000 gives 4096, and
        // 800.9 gives 800.
        canvasWidth = Math.Clamp((int)val, 320, 4096);
        design.CanvasWidth = canvasWidth;
    }

    private void OnCanvasHeightChanged(ChangeEventArgs e)
    {
        var val = ParseDouble(e.Value, canvasHeight);
        // Same rule as the width, but with a lower bound of 240.
        canvasHeight = Math.Clamp((int)val, 240, 4096);
        design.CanvasHeight = canvasHeight;
    }

    private async Task OnZoomChanged(ChangeEventArgs e)
    {
        // The input is a percentage: 75 gives a scale of 0.75, and unparseable input falls back to
        // 100, which is 1.0.
        var percent = ParseDouble(e.Value, 100);
        canvasScale = percent / 100.0;
        StateHasChanged();
        if (Module != null)
        {
            await this.InvokeVoidAsync("applyManualScale", canvasScale);
        }
    }

    [JSInvokable]
    public void OnAutoScaleCalculated(int scalePercent)
    {
        // The module reports its fitted scale as a percentage; 50 becomes 0.5.
        canvasScale = scalePercent / 100.0;
        StateHasChanged();
    }
    #endregion

    [JSInvokable]
    public void OnCanvasDropJS(int typeCode, double x, double y)
    {
        // The code is cast without validation, so a value outside the four handled types gets no
        // size or type-specific props from CreateDefaultElement.
        EMenuElementType type = (EMenuElementType)typeCode;
        // x,y 是放置点的相对画布坐标
        var newEl = CreateDefaultElement(type, x, y);
        design.Elements.Add(newEl);
        // The new element becomes the selection, so the property panel opens on it at once.
        selectedElementId = newEl.Id;
        StateHasChanged();
    }

    private EMenuElementData CreateDefaultElement(EMenuElementType type, double left, double top)
    {
        var id = $"el_{DateTime.Now.Ticks}";
        // The drop point is moved 50 left and 25 up, with 0 as the floor: a drop at (30, 100)
        // gives Left 0 and Top 75.
        var el = new EMenuElementData
        {
            Id = id,
            Type = type,
            Left = Math.Max(0, left - 50),
            Top = Math.Max(0, top - 25),
            //Z-index= 最大值顺延
            ZIndex = design.Elements.Count + 1,
            Opacity = 1,
        };
        // Each type gets its own default size and only its own props object; the other props stay
        // unset, which is what the null checks in the edit handlers rely on.
        switch (type)
        {
            case EMenuElementType.Carousel:
                el.Width = 400; el.Height = 225;
                el.CarouselProps = new EMenuCarouselProps();
                break;
            case EMenuElementType.Image:
                el.Width = 300; el.Height = 200;
                el.ImageProps = new EMenuImageProps();
                break;
            case EMenuElementType.Text:
                el.Width = 300; el.Height = 50;
                el.TextProps = new EMenuTextProps { Text = "请输入文字" };
                break;
            case EMenuElementType.DishList:
                el.Width = 400; el.Height = 600;
                // Default column order for a new dish list.
                el.DishListProps = new EMenuDishListProps { ColumnOrder = new List<string> { "name", "priceSpec", "spicy", "score" } };
                break;
        }
        return el;
    }

    private void SelectElement(string elementId)
    {
        selectedElementId = elementId;
    }

    private void DeselectAll()
    {
        selectedElementId = null;
    }

    private async Task DeleteSelectedElement()
    {
        // Returns without change when nothing is selected.
        if (SelectedElement == null) return;
        design.Elements.Remove(SelectedElement);
        selectedElementId = null;
    }

    #region 元素交互（拖拽/调整大小/旋转）
    [JSInvokable]
    public void OnElementSelected(string elementId)
    {
        selectedElementId = elementId;
        // The selection id must be set first, because InitBorderState reads SelectedElement to
        // fill the border panel.
        InitBorderState();
        StateHasChanged();
    }
    [JSInvokable]
    public void OnElementDeselected()
    {
        selectedElementId = null;
        StateHasChanged();
    }
    [JSInvokable]
    public void OnElementMoving(string elementId, double left, double top)
    {
        // Only the stored position is updated, with no re-render; OnElementChanged, which also
        // carries size and rotation, does re-render. An unknown id is ignored.
        var el = design.Elements.FirstOrDefault(e => e.Id == elementId);
        if (el != null)
        {
            el.Left = left;
            el.Top = top;
        }
    }
    [JSInvokable]
    public void OnElementChanged(string elementId, double left, double top, double width, double height, double rotate)
    {
        var el = design.Elements.FirstOrDefault(e => e.Id == elementId);
        if (el != null)
        {
            el.Left = left;
            el.Top = top;
            el.Width = width;
            el.Height = height;
            el.Rotate = rotate;
            StateHasChanged();
        }
    }
    #endregion

    /// <summary>
    /// Shared path for most property edits: it does nothing without a selection, re-renders after
    /// the edit, and shows any exception, such as a failed bool cast, as an error message instead
    /// of letting it escape.
    /// </summary>
    private void UpdateElementProperty(Action<EMenuElementData> update)
    {
        try
        {
            if (SelectedElement == null) return;
            update(SelectedElement);
            StateHasChanged();
        }
        catch (Exception ex)
        {
            AlertDialog.ShowErrorMessage(ex.Message);
        }
    }

    private void OnWidthChanged(ChangeEventArgs e)
    {
        // The current width is passed as ParseDouble's fallback argument; the next few handlers
        // follow the same pattern for their own fields.
        UpdateElementProperty(el => el.Width = ParseDouble(e.Value, el.Width));
    }

    private void OnHeightChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => el.Height = ParseDouble(e.Value, el.Height));
    }

    private void OnLeftChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => el.Left = ParseDouble(e.Value, el.Left));
    }

    private void OnTopChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => el.Top = ParseDouble(e.Value, el.Top));
    }

    private void OnRotateChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => el.Rotate = ParseDouble(e.Value, el.Rotate));
    }

    private void OnOpacityChanged(ChangeEventArgs e)
    {
        // Clamped to 0–1, so 1.5 becomes 1; unlike the handlers above, the fallback is 1 rather
        // than the current value.
        UpdateElementProperty(el => el.Opacity = Math.Clamp(ParseDouble(e.Value, 1), 0, 1));
    }

    private void OnZIndexChanged(ChangeEventArgs e)
    {
        // Truncated to an integer: 2.7 becomes 2.
        UpdateElementProperty(el => el.ZIndex = (int)ParseDouble(e.Value, el.ZIndex));
    }

    private void OnBgColorChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => el.BackgroundColor = e.Value?.ToString());
    }

    private void OnBorderRadiusChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => el.BorderRadius = ParseDouble(e.Value, el.BorderRadius));
    }

    /// <summary>
    /// 从元素 Border 字符串（如 "2px solid red"）解析出各子属性
    /// </summary> 
    private void InitBorderState()
    {
        var el = SelectedElement;
        if (el == null) return;
        var border = el.Border;
        // An empty Border or the value "none" resets the panel to 1px solid #cccccc with the
        // border switched off.
        if (!string.IsNullOrEmpty(border) && border != "none")
        {
            borderEnabled = true;
            // 假设格式 "Xpx solid #color"
            var parts = border.Split(' ');
            // For "2px solid red", the width becomes 2, the style solid and the color red. A
            // string with fewer than three parts turns the border on but leaves width, style and
            // color at their previous values.
            if (parts.Length >= 3)
            {
                borderWidth = (int)ParseDouble(parts[0].Replace("px", ""), 1);
                borderStyle = parts.Length >= 2 ? parts[1] : "solid";
                borderColor = parts.Length >= 3 ? parts[2] : "#cccccc";
            }
        }
        else
        {
            borderEnabled = false;
            borderWidth = 1;
            borderStyle = "solid";
            borderColor = "#cccccc";
        }
    }

    /// <summary>
    /// 将 borderWidth, borderStyle, borderColor, borderEnabled 合并为 Border 字符串
    /// </summary>
    private void ApplyBorder()
    {
        if (SelectedElement == null) return;
        // A disabled border is stored as null, not as "none".
        SelectedElement.Border = borderEnabled ? $"{borderWidth}px {borderStyle} {borderColor}" : null;
        StateHasChanged();
    }

    private void OnBorderEnabledChanged(ChangeEventArgs e)
    {
        // The checkbox value arrives boxed; null counts as false.
        borderEnabled = (bool)(e.Value ?? false);
        ApplyBorder();
    }

    private void OnBorderWidthChanged(ChangeEventArgs e)
    {
        // An input of "3" becomes 3 and produces "3px style color"; unparseable input becomes 1.
        borderWidth = (int)ParseDouble(e.Value, 1);
        ApplyBorder();
    }

    private void OnBorderStyleChanged(ChangeEventArgs e)
    {
        borderStyle = e.Value?.ToString() ?? "solid";
        ApplyBorder();
    }

    private void OnBorderColorChanged(ChangeEventArgs e)
    {
        borderColor = e.Value?.ToString() ?? "#cccccc";
        ApplyBorder();
    }

    #region 文本属性
    private void OnTextContentChanged(ChangeEventArgs e)
    {
        // The text and filter handlers only act on an element with TextProps, so edits made while
        // another element type is selected are dropped.
        UpdateElementProperty(el => { if (el.TextProps != null) el.TextProps.Text = e.Value?.ToString() ?? ""; });
    }

    private void OnFontSizeChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.TextProps != null) el.TextProps.FontSize = ParseDouble(e.Value, 24); });
    }

    private void OnColorChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.TextProps != null) el.TextProps.Color = e.Value?.ToString() ?? "#333"; });
    }

    private void OnFontWeightChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.TextProps != null) el.TextProps.FontWeight = e.Value?.ToString() ?? "normal"; });
    }

    private void OnTextAlignChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.TextProps != null) el.TextProps.TextAlign = e.Value?.ToString() ?? "left"; });
    }
    #endregion
    #region       滤镜列表
    private void OnBlurChanged(ChangeEventArgs e)
    {
        // The filter values are stored on TextProps. Unparseable input falls back to 0, except for
        // brightness, contrast and saturate, which fall back to 1.
        UpdateElementProperty(el => { if (el.TextProps != null) el.TextProps.Blur = ParseDouble(e.Value, 0); });
    }

    private void OnBrightnessChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.TextProps != null) el.TextProps.Brightness = ParseDouble(e.Value, 1); });
    }

    private void OnContrastChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.TextProps != null) el.TextProps.Contrast = ParseDouble(e.Value, 1); });
    }

    private void OnGrayscaleChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.TextProps != null) el.TextProps.Grayscale = ParseDouble(e.Value, 0); });
    }

    private void OnHueRotateChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.TextProps != null) el.TextProps.HueRotate = ParseDouble(e.Value, 0); });
    }

    private void OnInvertChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.TextProps != null) el.TextProps.Invert = ParseDouble(e.Value, 0); });
    }

    private void OnSaturateChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.TextProps != null) el.TextProps.Saturate = ParseDouble(e.Value, 1); });
    }

    private void OnSepiaChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.TextProps != null) el.TextProps.Sepia = ParseDouble(e.Value, 0); });
    }
    #endregion

    #region 轮播属性
    private void OnCarouselIntervalChanged(ChangeEventArgs e)
    {
        // The interval is in milliseconds; unparseable input gives 3000.
        UpdateElementProperty(el => { if (el.CarouselProps != null) el.CarouselProps.IntervalMs = (int)ParseDouble(e.Value, 3000); });
    }

    private void OnCarouselLoopChanged(ChangeEventArgs e)
    {
        // A null value makes the cast throw, and UpdateElementProperty shows that as an error
        // message.
        UpdateElementProperty(el => { if (el.CarouselProps != null) el.CarouselProps.Loop = (bool)e.Value; });
    }

    private async Task OnCarouselFitModeChanged(ChangeEventArgs e)
    {
        // This handler and OnImageFitChanged bypass UpdateElementProperty: they check the props
        // object directly and re-render through InvokeAsync.
        if (SelectedElement?.CarouselProps != null)
        {
            SelectedElement.CarouselProps.FitMode = e.Value?.ToString() ?? "cover";
            await InvokeAsync(StateHasChanged);
        }
    }
    #endregion


    private async Task OnImageFitChanged(ChangeEventArgs e)
    {
        if (SelectedElement?.ImageProps != null)
        {
            // A null value stores "contain" as the fit mode.
            SelectedElement.ImageProps.FitMode = e.Value?.ToString() ?? "contain";
            await InvokeAsync(StateHasChanged);
        }
    }

    #region 菜单列属性
    private void OnDishColumnsChanged(ChangeEventArgs e)
    {
        // Truncated to an integer; unparseable input gives a single column.
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.Columns = (int)ParseDouble(e.Value, 1); });
    }

    private void OnDishShowNameChanged(ChangeEventArgs e)
    {
        // The show/hide toggles below rely on the same bool cast as the carousel loop, with its
        // error handling.
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.ShowName = (bool)e.Value; });
    }

    private void OnDishShowSpecChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.ShowSpec = (bool)e.Value; });
    }

    private void OnDishShowPriceChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.ShowPrice = (bool)e.Value; });
    }

    private void OnDishShowSpicyLevelChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.ShowSpicyLevel = (bool)e.Value; });
    }

    private void OnDishShowRecommendScoreChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.ShowRecommendScore = (bool)e.Value; });
    }

    private void OnDishSortChanged(ChangeEventArgs e)
    {
        // A null value falls back to sorting by "dishSerial".
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.SortBy = e.Value?.ToString() ?? "dishSerial"; });
    }

    private void OnDishNameFontSizeChanged(ChangeEventArgs e)
    {
        // Dish-list font sizes are truncated to integers and fall back to 14 for names and 12 for
        // prices and spicy level; the colors fall back to fixed hex values.
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.NameFontSize = (int)ParseDouble(e.Value, 14); });
    }

    private void OnDishNameColorChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.NameColor = e.Value?.ToString() ?? "#000000"; });
    }

    private void OnDishPriceFontSizeChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.PriceFontSize = (int)ParseDouble(e.Value, 12); });
    }

    private void OnDishPriceColorChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.PriceColor = e.Value?.ToString() ?? "#ff4444"; });
    }

    private void OnDishSpicyFontSizeChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.SpicyFontSize = (int)ParseDouble(e.Value, 12); });
    }
    #endregion
}
