/*
 * Edits one ticket-out print plan held in ViewModel. On init it fills defaults when Id is 0,
 * builds the option lists, and keeps one TicketOutPrintConfig per ticket type allowed by the
 * plan's TicketOutType, grouped by type-code range into ticketOutDic. Selecting a ticket type or
 * toggling a config option calls GetTicketImage. That method renders the matching enabled cached
 * ticket style with simulated data into base64 data URIs in base64Images, and sends a set of
 * kitchen types to GetKitchenTicketImage, which renders a sample order instead. The Related*
 * handlers open choice dialogs filled from DataCache and write the chosen ids and a 、-joined name
 * string back onto ViewModel. SaveClick and DeleteClick call TicketOutApi first, repeat a
 * successful result through TicketOutBusiness, and then close the dialog with Yes.
 */
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using DALLALIN.RMS.Models.ViewModels.Print;
using BootstrapBlazor.Components;
using System.IO;
using Newtonsoft.Json;
using DALLALIN.RMS.Business.Apis;
using DALLALIN.RMS.Business.Services.Print;
using System.Drawing;
using DALLALIN.RMS.BusinessLogicCommon.Models;
using System.ComponentModel;
using DALLALIN.RMS.BusinessLogicCommon.OrderAmountLogic;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.BusinessLogicCommon.Enums.Print;
using DALLALIN.RMS.Business.Dals;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Models.Entitys;
using DALLALIN.RMS.Print.Tool;
using DALLALIN.RMS.Print.PrintModel;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Log;
using System.Linq;
using DALLALIN.RMS.POS.Components;
using DALLALIN.RMS.POS.Components.Cores;
using DALLALIN.RMS.POS.Pages.CommonDialog;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Models.ResponseModel.TicketOut;
using DALLALIN.RMS.BusinessLogicCommon.PrintModel;
using PrintService = DALLALIN.RMS.Business.Services.Print.PrintService;

namespace DALLALIN.RMS.POS.Pages.Print.TicketOut;

public partial class EditTicketOutDialog : BaseDialog<BootstrapBlazor.Components.DialogResult>
{
    /// <summary>
    /// The plan being edited. SaveClick sends this object as it stands, so every handler below
    /// works by changing it in place.
    /// </summary>
    [Parameter] public TicketOutViewModel ViewModel { get; set; } = new TicketOutViewModel();
    /// <summary>
    /// One config per ticket type shown in the dialog. During init ViewModel.TicketConfigs is set
    /// to this same list object, so changes made through these entries are what gets saved.
    /// </summary>
    private List<TicketOutPrintConfig> ticketConfigs = new List<TicketOutPrintConfig>();
    /// <summary>
    /// Option lists for the dropdowns. Each Value is the string form of the int code that the
    /// matching ViewModel or config field holds; for example "2" here pairs with DishMappingType 2.
    /// </summary>
    private List<SelectedItem> dishMappingTypeItems = new List<SelectedItem>();
    private List<SelectedItem> dishMerge = new List<SelectedItem>();
    private List<SelectedItem> dishSortType = new List<SelectedItem>();
    private List<SelectedItem> printCount = new List<SelectedItem>();
    private List<SelectedItem> printTypeSelectItems = new List<SelectedItem>();
    private List<SelectedItem> feedPrintTypeSelectItems = new List<SelectedItem>();
    private List<SelectedItem> packageSubDishPrintType = new List<SelectedItem>();
    /// <summary>
    /// Preview images as data URI strings. GetTicketImage and GetKitchenTicketImage each replace
    /// the whole list rather than append to it, so it only ever shows the most recently rendered
    /// ticket type.
    /// </summary>
    private List<string> base64Images = new List<string>();

    /// <summary>
    /// TicketType code of the selected config. GetKitchenTicketImage reads this field instead of
    /// its argument, so it has to be set before that method runs; init and OnTicketTypeClick both
    /// assign it before rendering.
    /// </summary>
    private int checkedTicketType = 0;
    /// <summary>
    /// Count that MultSetPrintCount copies onto every config.
    /// </summary>
    private int batchPrintCount = 0;
    // 1基础设置 2打印单据 3打印参数
    private int settingType = 1;

    /// <summary>
    /// Group heading mapped to the configs in that code range. Which groups exist depends on
    /// TicketOutType: three for POS, one each for kitchen and label.
    /// </summary>
    private Dictionary<string, List<TicketOutPrintConfig>> ticketOutDic = new Dictionary<string, List<TicketOutPrintConfig>>();
    /// <summary>
    /// Ticket type codes whose preview is built from a sample order by GetKitchenTicketImage
    /// instead of from simulated style data.
    /// </summary>
    private List<int> multOrderTicketType = new List<int>() { 400, 401, 410, 411, 404, 407 };

    protected override async Task OnInitializedAsync()
    {
        await Invoke(async () =>
        {
            // Only a plan whose Id is 0 gets these defaults. Every order source and every order
            // type is related, and each display name is built the same way the picker handlers
            // build it.
            if (ViewModel.Id == 0)
            {
                ViewModel.RelatedOrderSourceTypes = EnumUtil.GetEnumList<OrderSourceType>();
                ViewModel.RelatedOrderSourceTypeName = string.Join("、", ViewModel.RelatedOrderSourceTypes.Select(x => x.GetDescription()));
                ViewModel.RelatedOrderTypes = EnumUtil.GetEnumList<OrderType>();
                ViewModel.RelatedOrderTypeName = string.Join("、", ViewModel.RelatedOrderTypes.Select(x => x.GetDescription()));

                // These values match the option lists below: 0 is no mapping, DishMerge 1 is
                // merged display, DishSortType 2 is order time ascending. Related table and
                // terminal are set to 1.
                ViewModel.DishMappingType = 0;
                ViewModel.DishMerge = 1;
                ViewModel.DishSortType = 2;
                ViewModel.RelatedDiningTable = 1;
                ViewModel.RelatedTerminal = 1;
            }

            dishMappingTypeItems.Add(new SelectedItem() { Text = "不分档", Value = "0" });
            dishMappingTypeItems.Add(new SelectedItem() { Text = "按菜品", Value = "1" });
            dishMappingTypeItems.Add(new SelectedItem() { Text = "按分类", Value = "2" });
            dishMappingTypeItems.Add(new SelectedItem() { Text = "按做法", Value = "3" });

            dishMerge.Add(new SelectedItem() { Text = "合并展示", Value = "1" });
            dishMerge.Add(new SelectedItem() { Text = "拆分展示", Value = "2" });
            dishMerge.Add(new SelectedItem() { Text = "与购物车一致", Value = "3" });

            dishSortType.Add(new SelectedItem() { Text = "菜品分类", Value = "1" });
            dishSortType.Add(new SelectedItem() { Text = "按下单时间(顺序)", Value = "2" });
            dishSortType.Add(new SelectedItem() { Text = "按下单时间(倒序)", Value = "3" });

            printCount.Add(new SelectedItem() { Text = "不打印", Value = "0" });
            printCount.Add(new SelectedItem() { Text = "打印一份", Value = "1" });
            printCount.Add(new SelectedItem() { Text = "打印两份", Value = "2" });

            printTypeSelectItems.Add(new SelectedItem() { Text = "多菜一纸", Value = "0" });
            printTypeSelectItems.Add(new SelectedItem() { Text = "一菜一纸", Value = "1" });
            printTypeSelectItems.Add(new SelectedItem() { Text = "一类一纸", Value = "2" });

            feedPrintTypeSelectItems.Add(new SelectedItem() { Text = "随菜品按属性打印", Value = "0" });
            feedPrintTypeSelectItems.Add(new SelectedItem() { Text = "加料独立打印", Value = "1" });
            feedPrintTypeSelectItems.Add(new SelectedItem() { Text = "加料不打印", Value = "2" });

            packageSubDishPrintType.Add(new SelectedItem() { Text = "子菜在同一票据中", Value = "0" });
            packageSubDishPrintType.Add(new SelectedItem() { Text = "子菜在不同票据中", Value = "1" });

            // Starts from every PrintTicketType, then keeps only the code range that belongs to
            // this plan. For example, a kitchen plan keeps 400–499. A TicketOutType with no case
            // here keeps all codes.
            var ticketTypes = EnumUtil.GetEnumList<PrintTicketType>();

            // 根据类型筛选可选择的票据类型
            switch (ViewModel.TicketOutType)
            {
                case RomTicketOutType.POS:
                    ticketTypes = ticketTypes.Where(x => (int)x >= 100 && (int)x < 400).ToList();
                    break;
                case RomTicketOutType.KitChen:
                    ticketTypes = ticketTypes.Where(x => (int)x >= 400 && (int)x < 500).ToList();
                    break;
                case RomTicketOutType.Label:
                    ticketTypes = ticketTypes.Where(x => (int)x >= 500 && (int)x < 600).ToList();
                    break;
            }

            ticketConfigs = new List<TicketOutPrintConfig>();

            // Print count for a type that has no stored config. Id ≤ 0 gives 1, so every type
            // starts switched on; an existing plan gets 0 for such types, leaving its stored
            // choices as the only ones that print.
            var defaultPrintCount = ViewModel.Id <= 0 ? 1 : 0;

            foreach (var item in ticketTypes)
            {
                // Reuses the stored config for this type when there is one; if there are
                // duplicates, the first wins. Stored configs whose type falls outside the filtered
                // list never reach ticketConfigs and are dropped when TicketConfigs is replaced
                // below.
                var ticketConfig = ViewModel.TicketConfigs.FirstOrDefault(x => x.TicketType == (int)item);
                var ticketSetting = EnumTicketParamAttribute.GetTicketSetting(item);

                // A type is skipped only when its setting exists and says it takes no ticket
                // style. A type with no setting attribute is still kept.
                if (ticketSetting != null && !ticketSetting.IsSetTicektStyle)
                {
                    continue;
                }

                if (ticketConfig == null)
                {
                    ticketConfig = new TicketOutPrintConfig()
                    {
                        TicketType = (int)item,
                        PrintCount = defaultPrintCount
                    };
                }

                this.ticketConfigs.Add(ticketConfig);
            }

            ViewModel.TicketConfigs = this.ticketConfigs;

            // The first kept config starts as the selected type, and its preview is rendered at
            // the end of init.
            checkedTicketType = this.ticketConfigs[0].TicketType;

            // Splits by hundreds: 100–199, 200–299 and 300–399 belong to POS plans, 400–499 to
            // kitchen plans and 500–599 to label plans. The lists hold the same config objects as
            // ticketConfigs, not copies.
            var pos = this.ticketConfigs.Where(x => (int)x.TicketType >= 100 && (int)x.TicketType < 200).ToList();

            var report = this.ticketConfigs.Where(x => (int)x.TicketType >= 200 && (int)x.TicketType < 300).ToList();

            var memberCard = this.ticketConfigs.Where(x => (int)x.TicketType >= 300 && (int)x.TicketType < 400).ToList();

            var kitchen = this.ticketConfigs.Where(x => (int)x.TicketType >= 400 && (int)x.TicketType < 500).ToList();

            var label = this.ticketConfigs.Where(x => (int)x.TicketType >= 500 && (int)x.TicketType < 600).ToList();

            switch (ViewModel.TicketOutType)
            {
                case RomTicketOutType.POS:
                    ticketOutDic.Add("收银单据", pos);
                    ticketOutDic.Add("报表单据", report);
                    ticketOutDic.Add("会员单据", memberCard);
                    break;
                case RomTicketOutType.KitChen:
                    ticketOutDic.Add("后厨单据", kitchen);
                    break;
                case RomTicketOutType.Label:
                    ticketOutDic.Add("标签单据", label);
                    break;
            }

            await GetTicketImage(ticketConfigs[0]);

        });

        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Toggles the flag: 1 becomes 0, and any other value, such as 0 or 2, becomes 1. The preview
    /// is then rebuilt for the config. The next two methods follow the same pattern for their own
    /// flags.
    /// </summary>
    private async void MergeSameDish(TicketOutPrintConfig config)
    {
        config.MergeSameDish = config.MergeSameDish == 1 ? 0 : 1;

        await GetTicketImage(config);
    }

    private async void MergePackageSameSubDish(TicketOutPrintConfig config)
    {
        config.MergePackageSameSubDish = config.MergePackageSameSubDish == 1 ? 0 : 1;

        await GetTicketImage(config);
    }

    private async void PracticePrintType(TicketOutPrintConfig config)
    {
        config.PracticePrintType = config.PracticePrintType == 1 ? 0 : 1;

        await GetTicketImage(config);
    }
    #region 多份打印设置
    /// <summary>
    /// Copies batchPrintCount unchanged onto every config in every group, replacing any per-type
    /// counts.
    /// </summary>
    private async Task MultSetPrintCount()
    {
        foreach (var item in ticketConfigs)
        {
            item.PrintCount = batchPrintCount;
        }

        await Task.CompletedTask;
    }
    #endregion

    /// <summary>
    /// Used as a display formatter for a config's print count, and it also writes the bounded value
    /// back onto the config. Example: e = 25 stores 20 and returns "20"; e = -3 stores 0 and
    /// returns ""; e = 0 also returns "", so zero shows as a blank field.
    /// </summary>
    private string Formatter(int e, TicketOutPrintConfig ticketConfig)
    {
        ticketConfig.PrintCount = e;

        if (e < 0)
        {
            ticketConfig.PrintCount = 0;
        }

        if (e > 20)
        {
            ticketConfig.PrintCount = 20;
        }

        return e > 0 ? $"{ticketConfig.PrintCount}" : "";
    }
    #region 票据选择
    /// <summary>
    /// 票据类型改变
    /// </summary>
    /// <param name="config"></param>
    /// <returns></returns>
    private async Task OnTicketTypeClick(TicketOutPrintConfig config)
    {
        // The selection is stored first because GetKitchenTicketImage, which GetTicketImage may
        // call, looks up its style by this field.
        checkedTicketType = config.TicketType;

        // For this package ticket type the per-category option with value "2" is taken out of the
        // print-type choices. Every other type puts it back at the end of the list if it is
        // missing, so the option list changes each time the selection changes.
        if (config.TicketType == (int)PrintTicketType.KitchenPrintTicketPackageInOneTicket)
        {
            printTypeSelectItems.RemoveAll(x => x.Value == "2");
        }
        else
        {
            if (!printTypeSelectItems.Exists(x => x.Value == "2"))
            {
                printTypeSelectItems.Add(new SelectedItem() { Text = "一类一纸", Value = "2" });
            }
        }

        await GetTicketImage(config);
    }
    #endregion
    #region 获取票据样式图片
    /// <summary>
    /// Renders a preview for one config. It finds the enabled cached style for the type, fills its
    /// cells with simulated data, draws it to a bitmap and stores the result as a single data URI.
    /// </summary>
    private async Task GetTicketImage(TicketOutPrintConfig config)
    {
        await Invoke(async () =>
        {
            // Types listed in multOrderTicketType are handed off entirely to the sample-order
            // renderer.
            if (multOrderTicketType.Exists(x => x == config.TicketType))
            {
                await GetKitchenTicketImage(config);
                return;
            }

            var ticketType = config.TicketType;

            var setting = EnumTicketParamAttribute.GetTicketSetting((PrintTicketType)ticketType);

            List<DALLALIN.RMS.Models.Entitys.BmTicketStyleInfo> ticketStyles = DataCache.Instance.TicketStyles;

            DALLALIN.RMS.Models.Entitys.BmTicketStyleInfo Style = null;

            // When the type's setting names a ReuseTicketType other than None, the preview uses
            // that other type's style. Otherwise it looks for a style whose TicketStyleType equals
            // this type's own code.
            if (setting != null && setting.ReuseTicketType != PrintTicketType.None)
            {
                Style = ticketStyles.FirstOrDefault(x => x.IsEnable == 1 && x.TicketStyleType == (int)setting.ReuseTicketType);
            }
            else
            {
                Style = ticketStyles.FirstOrDefault(x => x.IsEnable == 1 && x.TicketStyleType == ticketType);
            }

            // With no enabled style the preview is cleared rather than left showing the previously
            // selected ticket.
            if (Style == null)
            {
                base64Images = new List<string>();
                return;
            }

            BaseTicket ticket = null;
            Bitmap bitmap = null;
            BaseTool tool = null;
            // Codes 500–599 are label tickets, which have their own model and print tool. Every
            // other code is parsed as a row-based Ticket.
            if (ticketType >= 500 && ticketType < 600)
            {

                // A null deserialization result falls back to an empty label, so the loop below
                // simply runs zero times.
                LabelTicket labelTicket = JsonConvert.DeserializeObject<LabelTicket>(Style.ContentJson) ?? new LabelTicket();

                var p = new LabelPrintTool();

                // If either side is under 10, both sides are reset to 40 × 30 before the paper
                // size is passed to the tool. Example: 50 × 5 becomes 40 × 30.
                if (Style.PaperWidth < 10 || Style.PaperHeight < 10)
                {
                    Style.PaperWidth = 40;

                    Style.PaperHeight = 30;
                }

                p.SetPaperWidth(Style.PaperWidth, Style.PaperHeight);

                var pps = new List<LabelPrintRowData>();

                foreach (var row in labelTicket.Rows)
                {
                    var text = "";

                    // Each row's Data is replaced by its SimulatedData. These rows belong to
                    // labelTicket, which is what gets rendered below.
                    row.Data = row.SimulatedData;

                    // Title is put in front of the data only when IsVisibleTitle is 0. Any other
                    // value gives the data alone.
                    if (row.IsVisibleTitle == 0)
                    {
                        text = row.Title + row.Data;
                    }
                    else
                    {
                        text = row.Data;
                    }

                    // Each prefix is added to the front of the text built so far. With prefixes A
                    // then B and text T, the result is B + A + T, so the last prefix ends up
                    // first.
                    if (row.Pres?.Count > 0)
                    {
                        foreach (var pre in row.Pres)
                        {
                            pre.Data = pre.SimulatedData;

                            text = pre.Data + text;
                        }
                    }

                    #region 标签二维码特殊处理
                    // QR code and barcode rows get the fixed data "123" in place of their
                    // simulated value.
                    if (row.RowType == LabelTicketRowType.Qrcode || row.RowType == LabelTicketRowType.Barcode)
                    {
                        row.Data = "123";
                    }
                    #endregion

                    var printRowData = new LabelPrintRowData()
                    {
                        Align = row.Style.Align,
                        FontColor = row.Style.FontColor,
                        FontSize = row.Style.FontSize,
                        IsBold = row.Style.IsBold,
                        IsReverseColor = row.Style.IsReverseColor,
                        ImgUrl = row.ImgUrl,
                        Title = row.Title,
                        X = row.X,
                        Y = row.Y,
                        Height = row.Height,
                        Width = row.Width,
                        IsImage = row.RowType == LabelTicketRowType.Img,
                        IsBarcode = row.RowType == LabelTicketRowType.Barcode,
                        IsQrcode = row.RowType == LabelTicketRowType.Qrcode,
                        PrintLocation = row.PrintLocation,
                        ExceedWidth = row.ExceedWidth,
                        Data = row.Data,
                    };

                    printRowData.PrintText = text;

                    pps.Add(printRowData);
                }

                tool = p;
                ticket = labelTicket;

            }
            else
            {
                // A null deserialization result falls back to an empty Ticket. SetData then fills
                // every row, including nested child rows, with simulated values.
                var pos = JsonConvert.DeserializeObject<DALLALIN.RMS.BusinessLogicCommon.Models.Ticket>(Style.ContentJson) ?? new DALLALIN.RMS.BusinessLogicCommon.Models.Ticket();

                tool = new DALLALIN.RMS.Print.Tool.PrintTool();

                foreach (var row in pos.Rows)
                {
                    SetData(row);
                }

                ticket = pos;
            }

            var printData = tool.GetPrintData(ticket, null);

            bitmap = await tool.PrintDataToBitmap(printData, 1);

            // Reset just before encoding, so a successful render always leaves exactly one image.
            base64Images = new List<string>();

            //将bitmap转换为base64字符串
            using (var ms = new MemoryStream())
            {
                // The bitmap is saved in its own RawFormat, and the bytes are wrapped as a data
                // URI string that a browser can use directly as an image source.
                bitmap.Save(ms, bitmap.RawFormat);

                byte[] imageBytes = ms.ToArray();

                string base64String = "data:image/png;base64," + Convert.ToBase64String(imageBytes);

                base64Images.Add(base64String);
            }

            // The bitmap is disposed once its bytes have been copied into the string.
            bitmap.Dispose();
        });


    }

    /// <summary>
    /// Renders kitchen previews from a sample order. GetOrderPrintData can split that order into
    /// several parts, and each part becomes one image, so a one-dish-per-ticket setting yields
    /// several images.
    /// </summary>
    private async Task GetKitchenTicketImage(TicketOutPrintConfig config)
    {
        await Invoke(async () =>
        {
            var ticketType = checkedTicketType;

            List<DALLALIN.RMS.Models.Entitys.BmTicketStyleInfo> ticketStyles = DataCache.Instance.TicketStyles;

            // Looks the style up by checkedTicketType, with no ReuseTicketType redirect, unlike
            // GetTicketImage.
            DALLALIN.RMS.Models.Entitys.BmTicketStyleInfo Style = ticketStyles.FirstOrDefault(x => x.IsEnable == 1 && x.TicketStyleType == checkedTicketType);

            if (Style == null)
            {
                this.base64Images = new List<string>();
                return;
            }

            var TicketType = (PrintTicketType)checkedTicketType;

            // An empty order header paired with the sample items from GetOrderItemDataList. The
            // print options come from the config passed in.
            var data = new OrderData()
            {
            };

            var orderItems = GetOrderItemDataList();

            var printService = new PrintService();

            // The empty TicketOutVModel gives the split step a plan with no details attached; only
            // the config drives how the sample order is divided.
            var orderPrintData = PrintService.GetOrderPrintData(data, orderItems, TicketType, config, new TicketOutVModel()
            {
                TicketOut = new TicketOutModel(),
                TicketOutDetails = new List<TicketOutDetailsModel>(),
            });

            var ticket = JsonConvert.DeserializeObject<DALLALIN.RMS.BusinessLogicCommon.Models.Ticket>(Style.ContentJson);

            ticket ??= new DALLALIN.RMS.BusinessLogicCommon.Models.Ticket();

            var base64Images = new List<string>();

            foreach (var item in orderPrintData)
            {
                BasePrintModel basePrintModel = null;

                var list = new List<OrderItemData>();

                // The part's items are copied into a new list before OrderModel.OrderItems is
                // cleared. If both names refer to the same list, clearing first would otherwise
                // lose the items before AddRange could copy them back.
                list.AddRange(item.OrderItems);

                item.OrderModel.OrderItems.Clear();

                item.OrderModel.OrderItems.AddRange(list);

                // A failure to build one part's model is logged and stops the loop. Images already
                // built are kept and published below, so the preview may show only the earlier
                // parts.
                try
                {
                    basePrintModel = PrintService.GetPrintModel<PrintOrderModel>(new PrintOrderModel()
                    {
                        OrderModel = item.OrderModel,
                        Logic = null
                    }, TicketType, item.TicketOutVModel, ticket, null);
                }
                catch (Exception ex)
                {
                    LogUtil.Error(ex?.ToString());
                    break;
                }
                var p = new PrintTool();

                // Each part is drawn from a fresh deep copy of the template, so every image starts
                // from the same unmodified ticket even if rendering alters the object it is given.
                var copyTicket = ObjectCopyUtil.DeepCloneByEmit(ticket);

                var printData = new PrintTool().GetPrintData<DALLALIN.RMS.BusinessLogicCommon.Models.Ticket>(copyTicket, basePrintModel);

                var bitmap = await p.PrintDataToBitmap(printData, 1);

                // The finally block disposes the bitmap even when saving or encoding throws.
                try
                {

                    using (MemoryStream ms = new MemoryStream())
                    {
                        bitmap.Save(ms, bitmap.RawFormat);

                        byte[] imageBytes = ms.ToArray();

                        string base64String = "data:image/png;base64," + Convert.ToBase64String(imageBytes);

                        base64Images.Add(base64String);
                    }
                }
                finally
                {

                    bitmap?.Dispose();
                }
            }

            // Built in a local list and assigned once after the loop, so the preview switches over
            // in one step.
            this.base64Images = base64Images;
        });
    }

    /// <summary>
    /// Fixed sample order used only for previews. It holds a normal dish with two cooking requests
    /// and two add-ons, and a package dish with two child items, one of which carries its own
    /// requests and add-ons. Quantities and prices are sample values.
    /// </summary>
    private List<OrderItemData> GetOrderItemDataList()
    {
        var orderItems = new List<OrderItemData>()
        {
            new OrderItemData()
            {
                ItemType = OrderDishItemType.Dish,
                ItemName = "小炒肉",
                DishProperty = OrderDishProperty.NormalDish,
                ItemNum = 2,
                ItemTypeId = 1,
                ItemTypeName = "普通分类",
                ItemOriginPrice = 10,
                CookItems = new List<OrderItemData>()
                {
                    new OrderItemData() { ItemType = OrderDishItemType.Request, ItemName = "麻辣", ItemId = 1 },
                    new OrderItemData() { ItemType = OrderDishItemType.Request, ItemName = "少油", ItemId = 2 },
                },
                FeedItems = new List<OrderItemData>()
                {
                    new OrderItemData() { ItemType = OrderDishItemType.Feed, ItemName = "加香菜", ItemNum = 3, ItemId = 3 },
                    new OrderItemData() { ItemType = OrderDishItemType.Feed, ItemName = "加葱花", ItemNum = 5, ItemId = 4 },
                }
            },
            new OrderItemData()
            {
                ItemType = OrderDishItemType.Dish,
                ItemName = "小炒肉套餐",
                DishProperty = OrderDishProperty.PackageDish,
                ItemNum = 2,
                ItemOriginPrice = 10,
                ItemTypeId = 2,
                ItemTypeName = "套餐分类",
                ChildItems = new List<OrderItemData>()
                {
                    new OrderItemData()
                    {
                        ItemType = OrderDishItemType.Dish,
                        ItemName = "米饭",
                        DishProperty = OrderDishProperty.PackageDish,
                        ItemNum = 2,
                        ItemId = 5,
                    },

                    new OrderItemData()
                    {
                        ItemType = OrderDishItemType.Dish,
                        ItemName = "小炒肉",
                        DishProperty = OrderDishProperty.OptionalSubDish,
                        ItemNum = 2,
                        CookItems = new List<OrderItemData>()
                        {
                            new OrderItemData() { ItemType = OrderDishItemType.Request, ItemName = "麻辣", ItemId = 1 },
                            new OrderItemData() { ItemType = OrderDishItemType.Request, ItemName = "少油", ItemId = 2 },
                        },
                        FeedItems = new List<OrderItemData>()
                        {
                            new OrderItemData() { ItemType = OrderDishItemType.Feed, ItemName = "加香菜", ItemNum = 3, ItemId = 3 },
                            new OrderItemData() { ItemType = OrderDishItemType.Feed, ItemName = "加葱花", ItemNum = 5, ItemId = 4 },
                        }
                    }

                }
            }
        };

        return orderItems;
    }

    /// <summary>
    /// Replaces Data with SimulatedData on every cell, prefix and suffix of a row, then does the
    /// same for each child row, descending to any depth.
    /// </summary>
    private void SetData(DALLALIN.RMS.BusinessLogicCommon.Models.TicketRow row)
    {
        foreach (var cell in row.Cells)
        {
            cell.Data = cell.SimulatedData;

            if (cell.Pres?.Count > 0)
            {
                foreach (var pre in cell.Pres)
                {
                    pre.Data = pre.SimulatedData;
                }
            }

            if (cell.Suffixs?.Count > 0)
            {
                foreach (var suffix in cell.Suffixs)
                {
                    suffix.Data = suffix.SimulatedData;
                }
            }

            // Barcode and QR code cells get "123" in place of their simulated value, in the same
            // way as label rows.
            if (cell.CellType == TicketCellType.Qrcode || cell.CellType == TicketCellType.Barcode)
            {
                cell.Data = "123";
            }


        }

        // A null ChildRows is replaced with an empty list, so the recursion below ends at leaf
        // rows without a null check.
        row.ChildRows ??= new List<TicketRow>();

        foreach (var childRow in row.ChildRows)
        {
            SetData(childRow);
        }
    }

    #endregion
    #region 关联打印机
    /// <summary>
    /// 关联打印机
    /// </summary>
    /// <returns></returns>
    private async Task OnRelatedPrinterClick()
    {
        await Invoke(async () =>
        {
            var list = new List<ChoiceListViewModel>();

            var printers = DataCache.Instance.PrinterInfos;

            // Label plans list only printers whose PrinterType is 3. Every other plan lists all
            // printers whose PrinterType is not 3.
            if (ViewModel.TicketOutType == RomTicketOutType.Label)
            {
                printers = printers.Where(x => x.PrinterType == 3).ToList();
            }
            else
            {
                printers = printers.Where(x => x.PrinterType != 3).ToList();
            }

            list = printers
            .Select(x =>
            {
                var data = new ChoiceListViewModel()
                {
                    Id = x.PrinterId
                };

                // A printer starts checked when its id is already in RelatedPrinterIds. A null
                // list leaves every printer unchecked.
                data.IsChecked = ViewModel.RelatedPrinterIds?.Exists(w => w == x.PrinterId) ?? false;

                data.Name = x.PrinterName;

                // Brand, connection type and paper type are stored as ints and cast to their enums
                // to get description text.
                data.Descriptions =
                [
                    ((PrinterBrandType)x.PrinterBrand).GetDescription(),
                    ((PrinterConnectType)x.ConnectType).GetDescription(),
                    ((PrinterPaperType)x.PaperType).GetDescription(),
                ];


                return data;

            })
            .ToList();

            var rep = await AlertDialog.ShowDialog<ChoiceListDialog, List<ChoiceListViewModel>>(new DialogCompOption()
            {
                Title = "",
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["Title"] = "选择关联打印机",
                    ["ListViewModels"] = list
                }
            });

            // A null result leaves the current selection unchanged. Otherwise the returned list
            // replaces both the ids and the joined display name.
            if (rep != null)
            {
                ViewModel.RelatedPrinterIds = rep.Select(x => x.Id).ToList();

                ViewModel.RelatedPrinterName = string.Join("、", rep.Select(x => x.Name));

                StateHasChanged();
            }
        });
    }
    #endregion
    #region 关联菜品
    /// <summary>
    /// Opens the picker that fits the mapping mode: 1 for dishes, 2 for categories, 3 for cooking
    /// requests. Mode 0, or any other value, opens nothing.
    /// </summary>
    private async Task OnDishMappingTypeClick()
    {
        if (ViewModel.DishMappingType == 1)
        {
            await OnRelatedDishClick();
        }
        else if (ViewModel.DishMappingType == 2)
        {
            await OnRelatedDishTypeClick();
        }
        else if (ViewModel.DishMappingType == 3)
        {
            await OnRelatedRequestClick();
        }
    }

    private async Task OnRelatedDishClick()
    {
        await Invoke(async () =>
        {
            var list = new List<ChoiceTableViewModel>();

            // Only normal dishes are offered, grouped under categories that have a parent. A dish
            // whose DishTypeId is a top-level category therefore appears in no group. Null caches
            // give empty lists.
            var dishes = DataCache.Instance.Dishes?.Where(x => x.DishProperty == (int)OrderDishProperty.NormalDish) ?? [];

            foreach (var type in (DataCache.Instance.DishTypes ?? []).Where(x => x.ParentId != 0).ToList())
            {
                list.Add(new ChoiceTableViewModel()
                {
                    Id = type.DishTypeId,
                    Name = type.DishTypeName,
                    ChoiceDatas = dishes.Where(x => x.DishTypeId == type.DishTypeId).Select(x => new ChoiceTableViewModel.ChoiceData()
                    {
                        Id = x.DishId,
                        IsChecked = ViewModel.RelatedDishIds?.Exists(w => w == x.DishId) ?? false,
                        Description = "已被一个打印方案选择",
                        Name = x.DishName,
                    }).ToList()
                });
            }

            var rep = await AlertDialog.ShowDialog<ChoiceTableDialog, List<ChoiceTableViewModel>>(new DialogCompOption()
            {
                Title = "",
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["Title"] = "选择关联的出票菜品（" + ViewModel.TicketOutName + "）",
                    ["ViewModels"] = list,
                    ["IsShowSerach"] = true,
                }
            });

            if (rep != null)
            {
                // The returned groups are flattened into one id list and one 、-joined name list,
                // so the category grouping is not stored.
                ViewModel.RelatedDishIds = rep.SelectMany(x => x.ChoiceDatas).Select(x => x.Id).ToList();

                ViewModel.RelatedDishName = string.Join("、", rep.SelectMany(x => x.ChoiceDatas).Select(x => x.Name));

                StateHasChanged();
            }
        });
    }
    #endregion
    #region 关联做法
    private async Task OnRelatedRequestClick()
    {
        await Invoke(async () =>
        {
            var list = new List<ChoiceTableViewModel>();

            // Only request types and requests of the DishRequest kind are offered, and requests
            // are grouped by RequestTypeId.
            var types = DataCache.Instance.RequestTypes.Where(x => x.RequestType == (int)RequestType.DishRequest).ToList();

            var requests = DataCache.Instance.Cookings.Where(x => x.RequestType == (int)RequestType.DishRequest).ToList();

            foreach (var type in types)
            {
                list.Add(new ChoiceTableViewModel()
                {
                    Id = type.RequestTypeId,
                    IsChecked = false,
                    Name = type.RequestTypeName,
                    ChoiceDatas = requests.Where(x => x.RequestTypeId == type.RequestTypeId).Select(x => new ChoiceTableViewModel.ChoiceData()
                    {
                        Id = x.RequestId,
                        IsChecked = ViewModel.RelatedRequestIds?.Exists(w => w == x.RequestId) ?? false,
                        Name = x.RequestName,
                    }).ToList()
                });
            }

            var rep = await AlertDialog.ShowDialog<ChoiceTableDialog, List<ChoiceTableViewModel>>(new DialogCompOption()
            {
                Title = "",
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["Title"] = "选择关联的出票做法（" + ViewModel.TicketOutName + "）",
                    ["ViewModels"] = list,
                }
            });

            if (rep != null)
            {
                ViewModel.RelatedRequestIds = rep.SelectMany(x => x.ChoiceDatas).Select(x => x.Id).ToList();

                ViewModel.RelatedRequestName = string.Join("、", rep.SelectMany(x => x.ChoiceDatas).Select(x => x.Name));

                StateHasChanged();
            }
        });
    }
    #endregion
    #region 关联分类
    private async Task OnRelatedDishTypeClick()
    {
        await Invoke(async () =>
        {
            var list = new List<ChoiceTableViewModel>();

            var types = DataCache.Instance.DishTypes.ToList();

            // Top-level categories (ParentId 0) become groups and their direct children become the
            // choices. Only those child ids are stored, and deeper levels are not offered.
            foreach (var type in types.Where(x => x.ParentId == 0).ToList())
            {
                list.Add(new ChoiceTableViewModel()
                {
                    Id = type.DishTypeId,
                    IsChecked = false,
                    Name = type.DishTypeName,
                    ChoiceDatas = types.Where(x => x.ParentId == type.DishTypeId).Select(x => new ChoiceTableViewModel.ChoiceData()
                    {
                        Id = x.DishTypeId,
                        IsChecked = ViewModel.RelatedDishTypeIds?.Exists(w => w == x.DishTypeId) ?? false,
                        Name = x.DishTypeName,
                    }).ToList()
                });
            }

            var rep = await AlertDialog.ShowDialog<ChoiceTableDialog, List<ChoiceTableViewModel>>(new DialogCompOption()
            {
                Title = "",
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["Title"] = "选择关联的出票分类（" + ViewModel.TicketOutName + "）",
                    ["ViewModels"] = list,
                }
            });

            if (rep != null)
            {
                ViewModel.RelatedDishTypeIds = rep.SelectMany(x => x.ChoiceDatas).Select(x => x.Id).ToList();

                ViewModel.RelatedDishTypeName = string.Join("、", rep.SelectMany(x => x.ChoiceDatas).Select(x => x.Name));

                StateHasChanged();
            }
        });
    }
    #endregion
    #region 关联桌台   
    private async Task OnRelatedTableClick()
    {
        await Invoke(async () =>
        {
            var list = new List<ChoiceTableViewModel>();

            var floors = DataCache.Instance.Floors;

            // Missing floor or table caches become empty lists. Each floor groups the tables whose
            // FloorId matches it, so a table under an unknown floor is never listed.
            if (floors == null)
            {
                floors = new List<BiFloorInfo>();
            }

            var tables = DataCache.Instance.Tables ?? new List<BiDiningTableInfo>();

            foreach (var floor in floors)
            {
                list.Add(new ChoiceTableViewModel()
                {
                    Id = floor.FloorId,
                    IsChecked = false,
                    Name = floor.FloorName,
                    ChoiceDatas = tables.Where(x => x.FloorId == floor.FloorId).Select(x => new ChoiceTableViewModel.ChoiceData()
                    {
                        Id = x.DiningTableId,
                        IsChecked = ViewModel.RelatedTableIds?.Exists(w => w == x.DiningTableId) ?? false,
                        Name = x.TableName,
                    }).ToList()
                });
            }

            // The first floor group is flagged as checked when the dialog opens. This flag is
            // separate from the table choices.
            if (list.Count > 0)
            {
                list[0].IsChecked = true;
            }

            var rep = await AlertDialog.ShowDialog<ChoiceTableDialog, List<ChoiceTableViewModel>>(new DialogCompOption()
            {
                Title = "",
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["Title"] = "选择关联的桌台（" + ViewModel.TicketOutName + "）",
                    ["ViewModels"] = list,
                }
            });

            if (rep != null)
            {
                ViewModel.RelatedTableIds = rep.SelectMany(x => x.ChoiceDatas).Select(x => x.Id).ToList();

                ViewModel.RelatedTableName = string.Join("、", rep.SelectMany(x => x.ChoiceDatas).Select(x => x.Name));

                StateHasChanged();
            }
        });
    }

    /// <summary>
    /// Flat list of floors with an option to check all of them; the result replaces RelatedFloorIds
    /// and RelatedFloorName.
    /// </summary>
    private async Task OnRelatedFloorClick()
    {
        await Invoke(async () =>
        {

            var list = new List<ChoiceListViewModel>();

            list = (DataCache.Instance.Floors ?? new List<BiFloorInfo>())
                .Select(x =>
                {
                    var data = new ChoiceListViewModel()
                    {
                        Id = x.FloorId
                    };

                    data.IsChecked = ViewModel.RelatedFloorIds?.Exists(w => w == x.FloorId) ?? false;

                    data.Name = x.FloorName;

                    return data;

                })
                .ToList();

            var rep = await AlertDialog.ShowDialog<ChoiceListDialog, List<ChoiceListViewModel>>(new DialogCompOption()
            {
                Title = "",
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["Title"] = "选择消费区域（" + ViewModel.TicketOutName + "）",
                    ["ListViewModels"] = list,
                    ["IsShowAllChecked"] = true
                }
            });

            if (rep != null)
            {
                ViewModel.RelatedFloorIds = rep.Select(x => x.Id).ToList();

                ViewModel.RelatedFloorName = string.Join("、", rep.Select(x => x.Name));

                StateHasChanged();
            }
        });
    }

    /// <summary>
    /// Same floor-and-table picker as OnRelatedTableClick, but it reads and writes RemoveTableIds
    /// and RemoveTableName, keeping excluded tables apart from related ones.
    /// </summary>
    private async Task OnRemoveTableClick()
    {
        await Invoke(async () =>
        {
            var list = new List<ChoiceTableViewModel>();

            var floors = DataCache.Instance.Floors;

            if (floors == null)
            {
                floors = new List<BiFloorInfo>();
            }

            var tables = DataCache.Instance.Tables ?? new List<BiDiningTableInfo>();

            foreach (var floor in floors)
            {
                list.Add(new ChoiceTableViewModel()
                {
                    Id = floor.FloorId,
                    IsChecked = false,
                    Name = floor.FloorName,
                    ChoiceDatas = tables.Where(x => x.FloorId == floor.FloorId).Select(x => new ChoiceTableViewModel.ChoiceData()
                    {
                        Id = x.DiningTableId,
                        IsChecked = ViewModel.RemoveTableIds?.Exists(w => w == x.DiningTableId) ?? false,
                        Name = x.TableName,
                    }).ToList()
                });
            }

            if (list.Count > 0)
            {
                list[0].IsChecked = true;
            }

            var rep = await AlertDialog.ShowDialog<ChoiceTableDialog, List<ChoiceTableViewModel>>(new DialogCompOption()
            {
                Title = "",
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["Title"] = "选择排除的桌台（" + ViewModel.TicketOutName + "）",
                    ["ViewModels"] = list,
                }
            });

            if (rep != null)
            {
                ViewModel.RemoveTableIds = rep.SelectMany(x => x.ChoiceDatas).Select(x => x.Id).ToList();

                ViewModel.RemoveTableName = string.Join("、", rep.SelectMany(x => x.ChoiceDatas).Select(x => x.Name));

                StateHasChanged();
            }
        });
    }
    #endregion
    #region  关联设备
    /// <summary>
    /// Lists every cached terminal, pre-checking those in RelatedTerminalIds, and the result
    /// replaces the terminal ids and name.
    /// </summary>
    private async Task OnRelatedTerminalClick()
    {
        await Invoke(async () =>
        {
            var list = new List<ChoiceListViewModel>();

            list = DataCache.Instance.Terminals
                .Select(x =>
                {
                    var data = new ChoiceListViewModel()
                    {
                        Id = x.TerminalId
                    };

                    data.IsChecked = ViewModel.RelatedTerminalIds?.Exists(w => w == x.TerminalId) ?? false;

                    data.Name = x.TerminalName;

                    return data;

                })
                .ToList();

            var rep = await AlertDialog.ShowDialog<ChoiceListDialog, List<ChoiceListViewModel>>(new DialogCompOption()
            {
                Title = "",
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["Title"] = "选择收银设备",
                    ["ListViewModels"] = list,
                    ["IsShowAllChecked"] = true
                }
            });

            if (rep != null)
            {
                ViewModel.RelatedTerminalIds = rep.Select(x => x.Id).ToList();

                ViewModel.RelatedTerminalName = string.Join("、", rep.Select(x => x.Name));

                StateHasChanged();
            }
        });
    }
    #endregion
    #region 订单来源和类型
    private async Task OnRelatedOrderSourceTypeClick()
    {
        await Invoke(async () =>
        {
            var list = new List<ChoiceListViewModel>();

            // Each enum value's int is used as the choice Id, and the result is cast back to
            // OrderSourceType, so ids and enum values map one to one.
            list = EnumUtil.GetEnumList<OrderSourceType>()
                .Select(x =>
                {
                    var data = new ChoiceListViewModel()
                    {
                        Id = (int)x
                    };

                    data.IsChecked = ViewModel.RelatedOrderSourceTypes?.Contains(x) ?? false;

                    data.Name = x.GetDescription();

                    return data;

                })
                .ToList();

            var rep = await AlertDialog.ShowDialog<ChoiceListDialog, List<ChoiceListViewModel>>(new DialogCompOption()
            {
                Title = "",
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["Title"] = "订单来源",
                    ["ListViewModels"] = list,
                }
            });

            if (rep != null)
            {
                ViewModel.RelatedOrderSourceTypes = rep.Select(x => (OrderSourceType)x.Id).ToList();

                ViewModel.RelatedOrderSourceTypeName = string.Join("、", rep.Select(x => x.Name));

                StateHasChanged();
            }
        });
    }

    /// <summary>
    /// Same pattern as the order-source picker, applied to OrderType values and
    /// ViewModel.RelatedOrderTypes.
    /// </summary>
    private async Task OnRelatedOrderTypeClick()
    {
        await Invoke(async () =>
        {
            var list = new List<ChoiceListViewModel>();

            list = EnumUtil.GetEnumList<OrderType>()
                .Select(x =>
                {
                    var data = new ChoiceListViewModel()
                    {
                        Id = (int)x
                    };

                    data.IsChecked = ViewModel.RelatedOrderTypes?.Contains(x) ?? false;

                    data.Name = x.GetDescription();

                    return data;

                }).ToList();

            var rep = await AlertDialog.ShowDialog<ChoiceListDialog, List<ChoiceListViewModel>>(new DialogCompOption()
            {
                Title = "",
                ComponentParamters = new Dictionary<string, object>()
                {
                    ["Title"] = "订单类型",
                    ["ListViewModels"] = list,
                }
            });

            if (rep != null)
            {
                ViewModel.RelatedOrderTypes = rep.Select(x => (OrderType)x.Id).ToList();

                ViewModel.RelatedOrderTypeName = string.Join("、", rep.Select(x => x.Name));

                StateHasChanged();
            }
        });
    }
    #endregion
    #region 确定和删除
    private async Task DeleteClick()
    {
        // 删除确定框
        var result = await AlertDialog.ShowConfirm("确认删除打印方案");

        // Any answer other than Yes leaves the plan untouched and the dialog open.
        if (result != BootstrapBlazor.Components.DialogResult.Yes)
        {
            return;
        }

        await InvokeInLoading(async () =>
        {
            var api = new TicketOutApi();

            // The local delete runs only when the API reports success. The dialog still closes
            // with Yes whatever the API returned.
            var data = await api.DeleteTicketOut(ViewModel.Id);

            if (data)
            {
                var business = new TicketOutBusiness();

                await business.DeleteTicketOutId(ViewModel.Id);
            }

            await Close(BootstrapBlazor.Components.DialogResult.Yes);
        });


    }

    private async Task SaveClick()
    {
        await InvokeInLoading(async () =>
        {
            var api = new TicketOutApi();

            // A non-null result from the API is what gets stored locally, not ViewModel itself. A
            // null result skips the local save, but the dialog still closes with Yes.
            var vm = await api.SaveTicketOut(ViewModel);

            if (vm != null)
            {
                var business = new TicketOutBusiness();

                await business.SaveTicketOut(vm);
            }

            await Close(BootstrapBlazor.Components.DialogResult.Yes);
        });
    }
    #endregion
    #region 设置类型点击
    /// <summary>
    /// 设置类型点击
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    private async Task SettingTypeClick(int type)
    {
        // Only changes which settings section is shown; no data is reloaded.
        settingType = type;

        await Task.CompletedTask;
    }
    #endregion
}
