/*
 * Backs the electronic menu designer's property panels, image uploads, dish picker, page
 * background, saving and inline styles. Dish-list edits either pass a lambda to
 * UpdateElementProperty or write to SelectedElement directly and then call StateHasChanged
 * themselves. Image uploads run through OpenImageFileDialog, which shows a WinForms file dialog on
 * the main window's thread and then hands the chosen path back to a callback that uploads it
 * through ShopApi and stores the returned URL. Saving first folds the design into config with
 * ApplyDesignToConfig, then sends config to the server, mirrors the result into the local database
 * and drops the cached setting plans. The style methods build the inline CSS strings used to
 * render the canvas and its elements.
 */
using System.Threading.Tasks;
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.POS.Components.Cores;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Platforms;
using Microsoft.Extensions.DependencyInjection;

namespace DALLALIN.RMS.POS.Pages.ShopSetting;

/// <summary>
/// 电子菜单设计器
/// </summary>
public partial class EMenuDesignPage : BaseDialog<string>
{
    private void OnDishSpicyColorChanged(ChangeEventArgs e)
    {
        // Only a null value falls back to the default colour. Nothing happens when the element has
        // no DishListProps.
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.SpicyColor = e.Value?.ToString() ?? "#e67e22"; });
    }
    private void OnDishScoreFontSizeChanged(ChangeEventArgs e)
    {
        // ParseDouble gives 12 for null or unparseable input, and the int cast truncates toward
        // zero, so "13.7" is stored as 13.
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.ScoreFontSize = (int)ParseDouble(e.Value, 12); });
    }
    private void OnDishScoreColorChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.ScoreColor = e.Value?.ToString() ?? "#f39c12"; });
    }

    #region 菜品列表属性变更
    private void OnDishRowHeightChanged(ChangeEventArgs e)
    {
        // The same parse-and-truncate path applies, with a default row height of 60. The column
        // percentages below are each stored on their own as typed.
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.RowHeight = (int)ParseDouble(e.Value, 60); });
    }
    private void OnDishNameColPercentChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.NameColumnPercent = (int)ParseDouble(e.Value, 30); });
    }
    private void OnDishPriceSpecColPercentChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.PriceSpecColumnPercent = (int)ParseDouble(e.Value, 25); });
    }
    private void OnDishSpicyColPercentChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.SpicyColumnPercent = (int)ParseDouble(e.Value, 10); });
    }
    private void OnDishScoreColPercentChanged(ChangeEventArgs e)
    {
        UpdateElementProperty(el => { if (el.DishListProps != null) el.DishListProps.ScoreColumnPercent = (int)ParseDouble(e.Value, 10); });
    }
    private void OnDishSpicyChanged(int index, ChangeEventArgs e)
    {
        // These handlers write to the selected element directly instead of going through
        // UpdateElementProperty, so they call StateHasChanged themselves.
        if (SelectedElement?.DishListProps?.SelectedDishes == null) return;
        // An index outside the selected dishes is ignored silently.
        if (index >= 0 && index < SelectedElement.DishListProps.SelectedDishes.Count)
        {
            SelectedElement.DishListProps.SelectedDishes[index].SpicyLevel = (int)ParseDouble(e.Value, 0);
            StateHasChanged();
        }
    }
    private void MoveColumnUp(int index)
    {
        if (SelectedElement?.DishListProps?.ColumnOrder == null) return;
        var order = SelectedElement.DishListProps.ColumnOrder;
        // Duplicates are removed and the list instance is replaced before swapping, so index
        // refers to the deduplicated list. For example, [A,B,A,C] becomes [A,B,C], and an index of
        // 3 is then out of range and nothing moves.
        SelectedElement.DishListProps.ColumnOrder = order.Distinct().ToList();
        order = SelectedElement.DishListProps.ColumnOrder;
        // The first column cannot move up, so index 0 is a no-op.
        if (index > 0 && index < order.Count)
        {
            (order[index], order[index - 1]) = (order[index - 1], order[index]);
            StateHasChanged();
        }
    }
    private void MoveColumnDown(int index)
    {
        if (SelectedElement?.DishListProps?.ColumnOrder == null) return;
        var order = SelectedElement.DishListProps.ColumnOrder;
        SelectedElement.DishListProps.ColumnOrder = order.Distinct().ToList();
        order = SelectedElement.DishListProps.ColumnOrder;
        // The last column cannot move down. With four columns, index 3 is ignored.
        if (index >= 0 && index < order.Count - 1)
        {
            (order[index], order[index + 1]) = (order[index + 1], order[index]);
            StateHasChanged();
        }
    }
    private void OnDishScoreChanged(int index, ChangeEventArgs e)
    {
        if (SelectedElement?.DishListProps?.SelectedDishes == null) return;
        if (index >= 0 && index < SelectedElement.DishListProps.SelectedDishes.Count)
        {
            // The score is parsed like the spicy level: 0 when the input is empty or invalid, and
            // fractions are truncated.
            SelectedElement.DishListProps.SelectedDishes[index].RecommendScore = (int)ParseDouble(e.Value, 0);
            StateHasChanged();
        }
    }

    /// <summary>
    /// double.TryParse without a culture argument follows the current culture, so the decimal
    /// separator depends on the machine settings.
    /// </summary>
    private static double ParseDouble(object value, double defaultValue)
    {
        if (value == null) return defaultValue;
        return double.TryParse(value.ToString(), out var result) ? result : defaultValue;
    }
    #endregion

    #region 左侧面板事件处理
    /// <summary>
    /// 轮播图上传
    /// </summary>
    private async Task UploadCarouselImage()
    {
        if (SelectedElement?.CarouselProps?.ImageUrls == null) return;
        // The limit is checked before the dialog opens, so a full carousel never reaches the file
        // picker.
        if (SelectedElement.CarouselProps.ImageUrls.Count >= MaxImageCount)
        {
            await AlertDialog.ShowInfoMessage($"最多上传{MaxImageCount}张图片！");
            return;
        }
        // The callback runs later, once a file has been chosen. Only a non-empty URL returned by
        // the upload is added.
        await OpenImageFileDialog(async (filePath, base64) =>
        {
            var url = await UploadImageFile(filePath);
            if (!string.IsNullOrEmpty(url))
            {
                UpdateElementProperty(el => { el.CarouselProps?.ImageUrls?.Add(url); });
            }
        });
    }

    /// <summary>
    /// 轮播图删除
    /// </summary>
    private async Task RemoveCarouselImage(int index)
    {
        if (SelectedElement?.CarouselProps?.ImageUrls == null) return;
        // An index outside the image list is ignored.
        if (index >= 0 && index < SelectedElement.CarouselProps.ImageUrls.Count)
        {
            UpdateElementProperty(el => { el.CarouselProps?.ImageUrls?.RemoveAt(index); });
        }
    }

    /// <summary>
    /// 单图上传
    /// </summary>
    private async Task UploadSingleImage()
    {
        if (SelectedElement?.ImageProps == null) return;
        await OpenImageFileDialog(async (filePath, base64) =>
        {
            var url = await UploadImageFile(filePath);
            if (!string.IsNullOrEmpty(url))
            {
                UpdateElementProperty(el => { el.ImageProps.ImageUrl = url; });
            }
        });
    }

    /// <summary>
    /// BeginInvoke queues the dialog work, so the awaited lambda completes straight away. The
    /// dialog, the upload and onSuccess all happen after this method has returned, and callers
    /// cannot await them.
    /// </summary>
    private async Task OpenImageFileDialog(Func<string, string, Task> onSuccess)
    {
        await Invoke(async () =>
        {
            // Page script can't reach local files: the file dialog is shown on the WinForms main window's thread.
            WindowsHelper.ServiceProvider.GetRequiredService<MainApp>().BeginInvoke(async () =>
            {
                using var selectImgDialog = new System.Windows.Forms.OpenFileDialog { Title = "请选择图片", Filter = "图片(*.jpg,*.bmp,*.png)|*.jpg;*.bmp;*.png" };
                // If the user cancels or no file name is returned, the method ends silently and
                // onSuccess is not called.
                if (selectImgDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || string.IsNullOrEmpty(selectImgDialog.FileName)) return;

                var filePath = selectImgDialog.FileName;
                // The whole file is read into memory to build the base64 string. The callers here
                // use only the path.
                var base64 = Convert.ToBase64String(await File.ReadAllBytesAsync(filePath));
                if (!string.IsNullOrEmpty(base64))
                {
                    // InvokeAsync moves the callback back onto the component's dispatcher, which
                    // it needs because it updates state and re-renders.
                    await InvokeAsync(() => onSuccess(filePath, base64));
                }
            });
            await Task.CompletedTask;
        });
    }

    private async Task<string> UploadImageFile(string filePath)
    {
        // A loading indicator shows "上传文件中..." while ShopApi uploads the file, and the URL it
        // returns is passed through to the caller.
        return await InvokeInLoading(async () =>
        {
            var shopApi = new ShopApi();
            return await shopApi.UploadFile(filePath);
        }, "上传文件中...");
    }
    #endregion

    #region 菜品选择弹窗
    private async Task OpenDishSelectDialog()
    {
        // The target element id is captured when the dialog opens, so the confirm applies the
        // dishes to that element even if the selection changes in the meantime.
        dishSelectTargetElementId = selectedElementId;
        dishSelectDialogVisible = true;
    }

    private async Task OnDishSelectConfirm(List<EMenuDishItemInfo> dishes)
    {
        var el = design.Elements.FirstOrDefault(e => e.Id == dishSelectTargetElementId);
        if (el?.DishListProps != null)
        {
            // Take runs before deduplication: the first MAX_SHOW_DISH_COUNT dishes are kept, and
            // then repeats of the same DishId_SpecId pair are dropped. If the limit were 10 and
            // one pair appeared twice among the first ten, nine dishes would remain. A null dishes
            // argument stores null.
            el.DishListProps.SelectedDishes = dishes?.Take(MAX_SHOW_DISH_COUNT).GroupBy(d => $"{d.DishId}_{d.SpecId}").Select(g => g.First()).ToList();
            StateHasChanged();
        }
        // The dialog closes even when the target element no longer exists or has no DishListProps.
        dishSelectDialogVisible = false;
    }

    private async Task OnDishSelectCancel()
    {
        dishSelectDialogVisible = false;
    }
    #endregion

    #region 页面背景设置
    private void OnPageBgColorChanged(ChangeEventArgs e)
    {
        // A null value resets the background to white.
        design.BackgroundColor = e.Value?.ToString() ?? "#ffffff";
        StateHasChanged();
    }

    private void OnPageBgSizeChanged(ChangeEventArgs e)
    {
        design.BackgroundSize = e.Value?.ToString() ?? "cover";
        StateHasChanged();
    }

    private async Task UploadPageBackgroundImage()
    {
        await OpenImageFileDialog(async (filePath, base64) =>
        {
            var url = await UploadImageFile(filePath);
            if (!string.IsNullOrEmpty(url))
            {
                design.BackgroundImage = url;
                StateHasChanged();
            }
        });
    }

    private void RemovePageBackgroundImage()
    {
        // No explicit StateHasChanged is called here; the re-render relies on Blazor refreshing
        // after a UI event handler.
        design.BackgroundImage = null;
    }
    #endregion

    #region 保存 / 关闭
    private async Task Cancel()
    {
        // Anything other than Yes keeps the designer open.
        var confirm = await AlertDialog.ShowConfirm("确定要关闭吗？");
        if (confirm != DialogResult.Yes)
        {
            return;
        }
        // Closing folds the design into config but does not call the API or touch the database.
        // Only the EMenuDesignJson from config's object form is returned to the caller.
        ApplyDesignToConfig();
        await Close(config.WhitoutOrderConfigObj.EMenuDesignJson);
    }

    private async Task Save()
    {
        await InvokeInLoadingWithLoadingTimer(async () =>
        {
            // A null config stops the save with a message, before anything is sent or written.
            if (config == null)
            {
                await AlertDialog.ShowInfoMessage("配置数据为空，请先保存副屏设置！");
                return;
            }

            // Saving from this page always sets the no-order show type to Carousel.
            config.WhitoutOrderShowType = SecondScreenWithoutOrderShowType.Carousel;
            ApplyDesignToConfig();

            var api = new DALLALIN.RMS.Business.Apis.ShopConfigApi();
            var result = await api.SaveSecondScreenSettingAsync(config);

            var db = new CommonBusiness().GetDb();
            // An Id of 0 means the plan is new. The server-assigned Id is copied back into config,
            // and the server's result entity is inserted locally.
            if (config.Id == 0)
            {
                config.Id = result.Id;
                await db.Insertable(result).ExecuteCommandAsync();
            }
            else
            {
                // Only a row that is still Available is updated. If there is none, the local copy
                // is left untouched while the server copy has already been saved.
                var dbEntity = await db.Queryable<BiSecondScreenSettingPlanInfo>().FirstAsync(t => t.Id == config.Id && t.StatusCode == (int)StatusCodeEnum.Available);
                if (dbEntity != null)
                {
                    dbEntity.WhitoutOrderShowType = (int)config.WhitoutOrderShowType;
                    dbEntity.WhitoutOrderConfig = config.WhitoutOrderConfig;
                    dbEntity.OrderingShowType = (int)config.OrderingShowType;
                    dbEntity.OrderingConfig = config.OrderingConfig;
                    dbEntity.IsEnable = config.IsEnable;
                    // The modification time uses the local clock.
                    dbEntity.ModifiedOn = DateTime.Now;
                    await db.Updateable(dbEntity).ExecuteCommandAsync();
                }
            }

            // The cached plans are removed so that later reads load the updated setting.
            DataCache.Instance.RemoveCache<BiSecondScreenSettingPlanInfo>(false);

            await AlertDialog.ShowInfoMessage("电子菜单保存成功！");
        }, "保存中...");
    }

    /// <summary>
    /// 将设计器数据回填到config中
    /// </summary>
    private void ApplyDesignToConfig()
    {
        // Canvas size is copied into the design first so that it becomes part of the serialized
        // JSON.
        design.CanvasWidth = canvasWidth;
        design.CanvasHeight = canvasHeight;

        var json = Newtonsoft.Json.JsonConvert.SerializeObject(design);

        // Serializing and then deserializing makes a separate copy, so WhitoutOrderConfigObj
        // itself is not changed. The compressed design ends up only in the copy and, from there,
        // in the WhitoutOrderConfig string.
        var fullConfig = JsonConvert.DeserializeObject<SecondScreenCarouselImageConfig>(
            JsonConvert.SerializeObject(config.WhitoutOrderConfigObj));

        // The design JSON is stored Zstd-compressed rather than as plain JSON.
        fullConfig.EMenuDesignJson = CompressUtil.CompressByZstdEncoding(json);

        config.WhitoutOrderConfig = JsonConvert.SerializeObject(fullConfig);
    }
    #endregion

    #region 样式方法
    /// <summary>
    /// 获取元素样式
    /// </summary>
    private string GetElementStyle(EMenuElementData el)
    {
        // Position and size are in pixels, while z-index and opacity are written unitless.
        var parts = new List<string>
        {
            $"left:{el.Left}px",
            $"top:{el.Top}px",
            $"width:{el.Width}px",
            $"height:{el.Height}px",
            $"z-index:{el.ZIndex}",
            $"opacity:{el.Opacity}"
        };
        // Rotation is added only when it is non-zero, and border-radius only when it is positive.
        if (el.Rotate != 0) parts.Add($"transform:rotate({el.Rotate}deg)");
        if (!string.IsNullOrEmpty(el.BackgroundColor)) parts.Add($"background-color:{el.BackgroundColor}");
        if (!string.IsNullOrEmpty(el.Border)) parts.Add($"border:{el.Border}");
        if (el.BorderRadius > 0) parts.Add($"border-radius:{el.BorderRadius}px");
        // The parts are joined with no trailing semicolon, for example
        // "left:10px;top:20px;width:100px;height:50px;z-index:1;opacity:1".
        return string.Join(";", parts);
    }
    /// <summary>
    /// 获取画布样式
    /// </summary>
    private string GetCanvasFullStyle()
    {
        // The background string begins with its own ";", so it can be appended to canvasStyle
        // directly. It adds nothing when no background is set.
        return canvasStyle + GetCanvasBackgroundStyle();
    }
    /// <summary>
    /// 获取画布背景样式
    /// </summary>
    private string GetCanvasBackgroundStyle()
    {
        var parts = new List<string>();
        if (!string.IsNullOrEmpty(design.BackgroundColor)) parts.Add($"background-color:{design.BackgroundColor}");
        if (!string.IsNullOrEmpty(design.BackgroundImage))
        {
            parts.Add($"background-image:url({design.BackgroundImage})");
            // The size, position and repeat rules are added only when there is a background image,
            // and the size defaults to cover.
            parts.Add($"background-size:{(design.BackgroundSize ?? "cover")}");
            parts.Add("background-position:center center");
            parts.Add("background-repeat:no-repeat");
        }
        // With only a colour of "#fff" set, the result is ";background-color:#fff".
        return parts.Count > 0 ? ";" + string.Join(";", parts) : "";
    }
    /// <summary>
    /// 获取轮播图样式
    /// </summary>
    private string GetCarouselImageStyle(EMenuElementData el)
    {
        // Carousel images default to cover, while single images below default to contain.
        var fit = el.CarouselProps?.FitMode ?? "cover";
        return $"width:100%;height:100%;object-fit:{fit}";
    }
    /// <summary>
    /// 获取单图样式
    /// </summary>
    private string GetSingleImageStyle(EMenuElementData el)
    {
        var fit = el.ImageProps?.FitMode ?? "contain";
        return $"width:100%;height:100%;object-fit:{fit}";
    }
    /// <summary>
    /// 获取文本样式
    /// </summary>
    private string GetTextStyle(EMenuElementData el)
    {
        // An element without TextProps gets no text style at all.
        if (el.TextProps == null) return "";
        var parts = new List<string>();
        if (el.TextProps.FontSize > 0) parts.Add($"font-size:{el.TextProps.FontSize}px");
        if (!string.IsNullOrEmpty(el.TextProps.Color)) parts.Add($"color:{el.TextProps.Color}");
        if (!string.IsNullOrEmpty(el.TextProps.FontWeight)) parts.Add($"font-weight:{el.TextProps.FontWeight}");
        if (!string.IsNullOrEmpty(el.TextProps.TextAlign)) parts.Add($"text-align:{el.TextProps.TextAlign}");
        if (el.TextProps.LineHeight > 0) parts.Add($"line-height:{el.TextProps.LineHeight}");
        if (el.TextProps.LetterSpacing > 0) parts.Add($"letter-spacing:{el.TextProps.LetterSpacing}px");
        if (!string.IsNullOrEmpty(el.TextProps.FontFamily)) parts.Add($"font-family:{el.TextProps.FontFamily}");
        // A filter is added only when it differs from its neutral value, which is 1 for
        // brightness, contrast and saturate and 0 for the rest. All added filters are combined
        // into one filter rule, so Blur 2 with Brightness 1.2 gives "filter:blur(2px)
        // brightness(1.2)".
        var filters = new List<string>();
        if (el.TextProps.Blur > 0) filters.Add($"blur({el.TextProps.Blur}px)");
        if (el.TextProps.Brightness != 1) filters.Add($"brightness({el.TextProps.Brightness})");
        if (el.TextProps.Contrast != 1) filters.Add($"contrast({el.TextProps.Contrast})");
        if (el.TextProps.Grayscale > 0) filters.Add($"grayscale({el.TextProps.Grayscale})");
        if (el.TextProps.HueRotate != 0) filters.Add($"hue-rotate({el.TextProps.HueRotate}deg)");
        if (el.TextProps.Invert > 0) filters.Add($"invert({el.TextProps.Invert})");
        if (el.TextProps.Saturate != 1) filters.Add($"saturate({el.TextProps.Saturate})");
        if (el.TextProps.Sepia > 0) filters.Add($"sepia({el.TextProps.Sepia})");
        if (filters.Count > 0) parts.Add($"filter:{string.Join(" ", filters)}");
        return string.Join(";", parts);
    }

    /// <summary>
    /// 获取已选菜品数量文本
    /// </summary>
    private string GetSelectedDishTypeNames()
    {
        // With no selected element or no DishListProps, the text is the same as for an empty
        // selection.
        if (SelectedElement?.DishListProps == null) return "未选择菜品";
        // DishListProps is checked for null; a null SelectedDishes, which OnDishSelectConfirm can
        // set, counts as none.
        var count = SelectedElement.DishListProps.SelectedDishes?.Count ?? 0;
        return count > 0 ? $"已选 {count} 个菜品" : "未选择菜品";
    }
    #endregion
}
