/*
 * Loads the second-screen configuration from the data cache and splits its two parts, the carousel
 * shown when there is no order and the display shown while ordering, into editable fields and
 * image lists. Images are picked with a Windows file dialog, checked for size and uploaded, and
 * only their returned URLs are kept. On save, both parts are serialized back to JSON on the
 * config, sent to the shop config API, and written to the local database. Loading only happens
 * after the first render, and Save and the enable toggle depend on `config` being set by that
 * load.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Models.ViewModels.ShopConfig;
using DALLALIN.RMS.POS.Components;
using System.IO;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public partial class LocalSecondScreenSettingPage
    {
        /// <summary>
        /// Stays null until LoadData runs, and both the IsEnableBool setter and Save dereference
        /// it.
        /// </summary>
        private SecondScreenConfig? config;
        private SecondScreenCarouselImageConfig withoutOrderConfig = new();
        /// <summary>
        /// ImageConfig is created up front so the ordering interval binding has an object to read
        /// before any data is loaded.
        /// </summary>
        private SecondScreenOrderingConfig orderingConfig = new() { ImageConfig = new SecondScreenCarouselImageConfig() };
        private string? eMenuDesignJson;
        /// <summary>
        /// These are working copies of the carousel images, turned back into the comma-separated
        /// CarouselImageUrl string only in Save.
        /// </summary>
        private List<SecondScreenImageItem> withoutOrderImages = new();
        private List<SecondScreenImageItem> orderingImages = new();
        private const int MaxImageCount = 10;
        /// <summary>
        /// The limit is in KB, and OpenImageFileDialog compares it against byte counts as
        /// MaxFileSizeKB * 1024, which is 1,048,576 bytes.
        /// </summary>
        private const int MaxFileSizeKB = 1024;
        public int tabtype = 1;
        private List<SelectedItem> WithoutOrderShowTypeItems = new()
     {
            new SelectedItem
            {
                Text = SecondScreenWithoutOrderShowType.CarouselImage.GetDescription(),
                Value = SecondScreenWithoutOrderShowType.CarouselImage.ToStr()
            },
            new SelectedItem
            {
                Text = SecondScreenWithoutOrderShowType.EMenu.GetDescription(),
                Value = SecondScreenWithoutOrderShowType.EMenu.ToStr()
            }
        };
        private List<SelectedItem> OrderingShowTypeItems = new()
    {
            new SelectedItem
            {
                Text = SecondScreenOrderingShowType.Classic.GetDescription(),
                Value = SecondScreenOrderingShowType.Classic.ToStr()
            },
            new SelectedItem
            {
                Text = SecondScreenOrderingShowType.Modern.GetDescription(),
                Value = SecondScreenOrderingShowType.Modern.ToStr()
            },
            new SelectedItem
            {
                Text = SecondScreenOrderingShowType.ScreenSaver.GetDescription(),
                Value = SecondScreenOrderingShowType.ScreenSaver.ToStr()
            },
            new SelectedItem
            {
                Text = SecondScreenOrderingShowType.Transparent.GetDescription(),
                Value = SecondScreenOrderingShowType.Transparent.ToStr()
            }
        };

        /// <summary>
        /// The values are option codes kept as strings, and this page does not convert them into
        /// seconds.
        /// </summary>
        private List<SelectedItem> IntervalTypeItems = new()
    {
            new SelectedItem { Text = "3秒", Value = "1" },
            new SelectedItem { Text = "5秒", Value = "2" },
            new SelectedItem { Text = "10秒", Value = "3" },
            new SelectedItem { Text = "自定义", Value = "4" },
        };
        /// <summary>
        /// This string bridge serves the input binding, and text that does not parse as an int is
        /// ignored, so typing "abc" keeps the previous interval.
        /// </summary>
        private string IntervalSecondsStr
        {
            get => withoutOrderConfig.IntervalSeconds.ToString();
            set
            {
                if (int.TryParse(value, out var v))
                    withoutOrderConfig.IntervalSeconds = v;
            }
        }

        private string OrderingIntervalSecondsStr
        {
            // The getter shows "3" when ImageConfig is null, and the setter drops the value in
            // that case.
            get => orderingConfig.ImageConfig?.IntervalSeconds.ToString() ?? "3";
            set
            {
                if (int.TryParse(value, out var v))
                {
                    if (orderingConfig.ImageConfig != null)
                        orderingConfig.ImageConfig.IntervalSeconds = v;
                }
            }
        }
        /// <summary>副屏启用布尔映射</summary>
        private bool IsEnableBool
        {
            // A null config reads as disabled, but the setter needs config to be loaded.
            get => config?.IsEnable == 1;
            set => config!.IsEnable = value ? 1 : 0;
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Data is loaded after the first render instead of in OnInitializedAsync, so
        /// StateHasChanged is needed to redraw the page, which has already rendered with empty
        /// defaults.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                await LoadData();
                StateHasChanged();
            }
        }
        #region 函数
        private async Task LoadData()
        {
            await InvokeInLoading(async () =>
            {
                // When the cache has nothing, a new config named "默认模板" is used, and its default
                // Id of 0 makes Save take the insert path.
                config = DataCache.Instance.CurrentSecondScreenConfig ?? new SecondScreenConfig() { SettingPlanName = "默认模板" };
                if (config == null) return;

                // 解析 WithoutOrder 配置
                withoutOrderConfig = config.WhitoutOrderConfigObj ?? new SecondScreenCarouselImageConfig();
                // The cached OrderingConfigObj may still have a null ImageConfig, so later reads
                // use ?. and Save recreates it.
                orderingConfig = config.OrderingConfigObj ?? new SecondScreenOrderingConfig();

                withoutOrderImages = ParseImageUrls(withoutOrderConfig.CarouselImageUrl);
                orderingImages = ParseImageUrls(orderingConfig.ImageConfig?.CarouselImageUrl);
                eMenuDesignJson = withoutOrderConfig.EMenuDesignJson;
            });
        }
        private static List<SecondScreenImageItem> ParseImageUrls(string? urlString)
        {
            // For example, "a.png, ,b.png" splits into "a.png", " " and "b.png". The blank entry
            // is filtered out and trimming then gives two items.
            return (urlString ?? "").Split(",", StringSplitOptions.RemoveEmptyEntries)
                .Where(u => !string.IsNullOrWhiteSpace(u))
                .Select(u => new SecondScreenImageItem { Url = u.Trim() })
                .ToList();
        }
        private async Task OnSelectWithoutOrderImage()
        {
            // Once 10 images are present the click does nothing and shows no message.
            if (withoutOrderImages.Count >= MaxImageCount) return;
            var fileName = await OpenImageFileDialog();
            if (string.IsNullOrWhiteSpace(fileName)) return;

            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // The URL returned by the upload is kept only in memory until Save writes it into
                // the config.
                var url = await new ShopApi().UploadFile(fileName);
                withoutOrderImages.Add(new SecondScreenImageItem { Url = url });
                StateHasChanged();
            }, "上传中...");
        }

        private async Task OnSelectOrderingImage()
        {
            if (orderingImages.Count >= MaxImageCount) return;
            var fileName = await OpenImageFileDialog();
            if (string.IsNullOrWhiteSpace(fileName)) return;
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                var url = await new ShopApi().UploadFile(fileName);
                orderingImages.Add(new SecondScreenImageItem { Url = url });
                StateHasChanged();
            }, "上传中...");
        }

        private async Task<string> OpenImageFileDialog()
        {
            string filename = string.Empty;
            // The dialog runs through the main form's Invoke so it opens on that form's UI thread.
            // Invoke waits for the dialog to close, so filename is already set when the size check
            // runs.
            var mainForm = WindowsHelper.ServiceProvider.GetRequiredService<MainApp>();
            mainForm.Invoke(new Action(() =>
            {
                using System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
                openFileDialog.Multiselect = false;
                openFileDialog.Title = "请选择图片";
                openFileDialog.Filter = "图片(*.jpg,*.jpeg,*.png,*.gif,*.bmp)|*.jpg;*.jpeg;*.png;*.gif;*.bmp";
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    filename = openFileDialog.FileName;
                }
            }));
            if (!string.IsNullOrEmpty(filename))
            {
                // The whole file is read only to get its length.
                var buffer = await System.IO.File.ReadAllBytesAsync(filename);
                // A file of exactly 1,048,576 bytes is rejected, the message shows 1024 / 1024 = 1
                // MB, and the empty return makes the caller stop.
                if (buffer.Length >= MaxFileSizeKB * 1024)
                {
                    await AlertDialog.ShowInfoMessage($"图片大小不能超过{MaxFileSizeKB / 1024}MB！");
                    return "";
                }
            }
            return filename;
        }
        /// <summary>
        /// An index outside the list is ignored.
        /// </summary>
        private async Task RemoveWithoutOrderImage(int idx)
        {
            if (idx >= 0 && idx < withoutOrderImages.Count)
                withoutOrderImages.RemoveAt(idx);
        }

        private void RemoveOrderingImage(int idx)
        {
            if (idx >= 0 && idx < orderingImages.Count)
                orderingImages.RemoveAt(idx);
        }
        private async Task Save()
        {
            await InvokeInLoadingWithLoadingTimer(async () =>
            {
                // Only items whose HasImage is true are joined, so URLs a and b become "a,b" and
                // an empty list becomes "".
                withoutOrderConfig.CarouselImageUrl = string.Join(",", withoutOrderImages.Where(i => i.HasImage).Select(i => i.Url));
                orderingConfig.ImageConfig ??= new SecondScreenCarouselImageConfig();
                orderingConfig.ImageConfig.CarouselImageUrl = string.Join(",", orderingImages.Where(i => i.HasImage).Select(i => i.Url));
                // SetIntervalSeconds runs before serialization so whatever it sets is included in
                // the JSON.
                orderingConfig.ImageConfig.SetIntervalSeconds();
                withoutOrderConfig.EMenuDesignJson = eMenuDesignJson;
                withoutOrderConfig.SetIntervalSeconds();
                // The two sub-configs are stored as JSON strings on config, and that object is
                // what the API receives.
                config!.WhitoutOrderConfig = JsonConvert.SerializeObject(withoutOrderConfig);
                config!.OrderingConfig = JsonConvert.SerializeObject(orderingConfig);
                var result = await new ShopConfigApi().SaveSecondScreenSettingAsync(config);
                var db = new CommonBusiness().GetDb();
                // An Id of 0 means the plan was never saved, so the entity returned by the API is
                // inserted locally.
                if (config.Id == 0)
                {
                    await db.Insertable(result).ExecuteCommandAsync();
                }
                else
                {
                    // The update path edits the first local row with StatusCode 1 instead of
                    // matching by Id. It copies only the two show types, the two JSON configs, the
                    // enable flag and the modified time.
                    var existingPlan = await db.Queryable<BiSecondScreenSettingPlanInfo>()
                        .FirstAsync(t => t.StatusCode == 1);
                    existingPlan.WhitoutOrderShowType = (int)config.WhitoutOrderShowType;
                    existingPlan.WhitoutOrderConfig = config.WhitoutOrderConfig;
                    existingPlan.OrderingShowType = (int)config.OrderingShowType;
                    existingPlan.OrderingConfig = config.OrderingConfig;
                    existingPlan.IsEnable = config.IsEnable;               
                    existingPlan.ModifiedOn = DateTime.Now;
                    await db.Updateable(existingPlan).ExecuteCommandAsync();
                }
                // Clearing the cache makes CurrentSecondScreenConfig reload, and if that reload
                // yields null the in-memory config is kept.
                DataCache.Instance.RemoveCache<BiSecondScreenSettingPlanInfo>();
                config = DataCache.Instance.CurrentSecondScreenConfig ?? config;
                await AlertDialog.ShowInfoMessage("保存成功！");
            }, "保存中...");
        }
        private async Task OpenEMenuDesigner()
        {
            var option = new DialogCompOption
            {
                FullScreen = true,
                Size = Size.ExtraExtraLarge,
                ModalClass = "m-bs-fullscreen-modal",
                ShowHeader = false,
                IsKeyboard = false,
                IsBackdrop = false,
            };

            // The designer returns its layout as a string. An empty result, such as from closing
            // it without a design, keeps the earlier design, and the new value is persisted only
            // by Save.
            var result = await AlertDialog.ShowDialog<EMenuDesignPage, string>(option);
            if (!string.IsNullOrEmpty(result))
            {
                eMenuDesignJson = result;
            }
        }
        #endregion
    }
}
