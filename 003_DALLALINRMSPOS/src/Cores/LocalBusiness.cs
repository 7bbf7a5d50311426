/*
 * Static helpers for the POS screens: they render Code 128 barcode images with ZXing and
 * System.Drawing, decide which table actions are allowed from a table's emptiness and current
 * order, filter tables, map payment types to icon paths and open the cash box.
 * GenerateBarcodeWithText builds on GenerateBarcodeStream, so both share the same encoding
 * options. Table search and the cache monitor both use the shared DataCache.Instance singleton.
 */
using DALLALIN.RMS.BusinessLogicCommon.POSBiz;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums;
using DALLALIN.RMS.BusinessLogicCommon.POSBiz.Models;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig;
using DALLALIN.RMS.BusinessLogicCommon.Enums;
using DALLALIN.RMS.Business;
using DALLALIN.RMS.Common.Extends;
using DALLALIN.RMS.Common.Exceptions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using ZXing;
using ZXing.Windows.Compatibility;
using DiningTableStatusType = DALLALIN.RMS.BusinessLogicCommon.POSBiz.Enums.DiningTableStatusType;

namespace DALLALIN.RMS.POS.Cores;


#pragma warning disable
public static partial class LocalBusiness
{
    static internal void PrivateStartCacheMonitor()
    {
        // This starts the monitor on the same DataCache singleton that CanTableSearch_Local later
        // reads tables from.
        DataCache.Instance.StartCacheMonitor();
    }

    public static System.IO.MemoryStream GenerateBarcodeStream(string content, int width = 300, int height = 100, int margin = 10, ImageFormat? format = null)
    {
        // Empty or whitespace content is rejected before any encoder is built.
        if (string.IsNullOrWhiteSpace(content))
            throw new ArgumentException("条码内容不能为空");

        // A null format means PNG output.
        format ??= ImageFormat.Png;

        // 创建 ZXing.Net 的条码编码器
        ZXing.BarcodeWriterGeneric writer = new ZXing.BarcodeWriterGeneric
        {
            Options = new ZXing.Common.EncodingOptions
            {
                Width = width,
                Height = height,
                Margin = margin,
                PureBarcode = true
            },
            // .NET 原生推荐使用 Code128，也可根据需求换成 EAN_13、QR_CODE 等
            Format = ZXing.BarcodeFormat.CODE_128
        };

        // 生成条码 Bitmap
        Bitmap barcodeBitmap = writer.WriteAsBitmap(content);

        // 保存到 MemoryStream 并重置指针
        MemoryStream ms = new MemoryStream();
        // The finally block disposes the bitmap whether or not Save throws. The caller owns the
        // returned stream, and the Seek to 0 lets readers start at its first byte.
        try
        {
            barcodeBitmap.Save(ms, format);
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }
        finally
        {
            barcodeBitmap.Dispose();
        }
    }

    /// <summary>
    /// The barcode is drawn 20 px shorter than the final image. For example, height 120 gives a 100
    /// px barcode and leaves a 20 px strip at the bottom for the text.
    /// </summary>
    public static System.IO.MemoryStream GenerateBarcodeWithText(string content, string? displayText = null, int width = 300, int height = 120, int margin = 10, ImageFormat? format = null)
    {
        // 单位: px
        displayText ??= content; // 默认显示内容本身

        // 新建一个足够高的 Bitmap（条码高度 + 文字高度 + 边距）
        using var barcodeStream = GenerateBarcodeStream(content, width, height - 20, margin, format); // 预留 20px 给文字
        // Both the inner stream and this image are disposed when the method returns, after the
        // drawing that needs them is done.
        using var barcodeImage = System.Drawing.Image.FromStream(barcodeStream);

        // 创建最终图片（带白底）
        Bitmap finalBitmap = new Bitmap(width, height);
        using (Graphics g = Graphics.FromImage(finalBitmap))
        {
            g.Clear(System.Drawing.Color.White);
            // The barcode is drawn at the top-left corner, so the space left at the bottom stays
            // white for the caption.
            g.DrawImage(barcodeImage, 0, 0);

            // 绘制文字（居中显示）
            using Font font = new Font("Arial", 12);
            using SolidBrush brush = new SolidBrush(System.Drawing.Color.Black);

            // The text is centred horizontally and its bottom sits on the image's bottom edge. For
            // example, width 300 and text width 60 give x = 120. Text wider than the image gives a
            // negative x, so the text is cut off on both sides.
            SizeF textSize = g.MeasureString(displayText, font);
            float x = (width - textSize.Width) / 2;
            float y = height - textSize.Height;

            g.DrawString(displayText, font, brush, x, y);
        }

        // 输出到 MemoryStream
        MemoryStream ms = new MemoryStream();
        // Like the inner call, this falls back to PNG when the format is null.
        finalBitmap.Save(ms, format ?? ImageFormat.Png);
        ms.Seek(0, SeekOrigin.Begin);
        return ms;
    }

    /// <summary>
    /// Throws MessageException when the reason is null or whitespace, and otherwise returns without
    /// doing anything.
    /// </summary>
    public static void CheckIsEmptyReason(String reasonText, ReasonTypeEnum type) 
    {
        if (reasonText.IsNullOrWhiteSpace())
        {
            throw new MessageException("请选择操作原因！");
        }
    }

    public static BillTableStatusType GetTableStatus(TableOrderVModel table)
    {
        return BusinessHelper.GetTableStatus(table);
    }

    //获取符合搜索条件的台桌
    public static IEnumerable<TableOrderVModel> FilterTables(List<TableOrderVModel> allTables, long selectedAreaId, string searchKeyword, Dictionary<DiningTableStatusType, int> tableStatusCountMaps, DiningTableStatusType currentSelectedStatus, ShopSystemConfigVModel onlineConfig, int selectedTableSearchType = 1)
    {
        // The local predicate CanTableSearch_Local is passed to the shared BusinessHelper filter,
        // together with returnNoDataIfNoSelectArea set to true.
        return BusinessHelper.FilterTables(allTables, selectedAreaId, searchKeyword, tableStatusCountMaps, currentSelectedStatus,onlineConfig, CanTableSearch_Local,selectedTableSearchType, returnNoDataIfNoSelectArea: true);
    }
        
    /// <summary>
    /// Looks up a table by the given id in DataCache and returns false if none is found. Otherwise
    /// it does a case-insensitive substring match on name, serial or memory code, so key "a1"
    /// matches serial "A12".
    /// </summary>
    static  bool CanTableSearch_Local(long areaId, string key) {
        var table = DataCache.Instance.GetTableById(areaId);
        if (table == null) { return false; }
        return table.TableName.Contains(key, StringComparison.OrdinalIgnoreCase) || table.TableSerial.Contains(key, StringComparison.OrdinalIgnoreCase) || table.MemoryCode.Contains(key, StringComparison.OrdinalIgnoreCase);

    }


    /// <summary>
    /// A table can be opened only when it is empty.
    /// </summary>
    public static bool CanOpenTable(TableOrderVModel table)
    {

        if (table.IsEmpty)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Merging needs an occupied table whose order status is not None. A table already in a group
    /// (GroupSerial &gt; 0) is refused.
    /// </summary>
    public static bool CanMergeOrder(TableOrderVModel table)
    {
        if (table.IsEmpty == false && table.CurrentOrder.OrderStatus != DiningOrderStatus.None)
        {
            if (table.CurrentOrder.GroupSerial > 0) { return false; }
            return true;
        }
        return false;
    }



    /// <summary>
    /// These rules are the same as in CanMergeOrder: occupied, status not None, and not grouped.
    /// </summary>
    public static bool CanSwitTable(TableOrderVModel table)
    {
        if (table.IsEmpty == false && table.CurrentOrder.OrderStatus != DiningOrderStatus.None)
        {
            if (table.CurrentOrder.GroupSerial > 0) { return false; }

            return true;
        }
        return false;
    }



    /// <summary>
    /// Unlike merge and switch, sharing is blocked by a positive VirtualTableSerial rather than by
    /// a group.
    /// </summary>
    public static bool CanTableShare(TableOrderVModel table)
    {
        if (table.IsEmpty == false && table.CurrentOrder.OrderStatus != DiningOrderStatus.None)
        {
            if (table.CurrentOrder.VirtualTableSerial > 0) { return false; }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Any occupied table with an order status other than None can print its bill.
    /// </summary>
    public static bool CanPrintTableBill(TableOrderVModel table)
    {
        if (table.IsEmpty == false && table.CurrentOrder.OrderStatus != DiningOrderStatus.None)
        {

            return true;
        }
        return false;
    }

    /// <summary>
    /// A pre-settlement bill is allowed only while the order is in the Settling status.
    /// </summary>
    public static bool CanPrintPreSettleBill(TableOrderVModel table)
    {
        if (table.IsEmpty == false)
        {
            if (table.CurrentOrder.OrderStatus == DiningOrderStatus.Settling)
            {
                return true;
            }
            return false;
        }
        return false;
    }


    public class Settle
    {
        /// <summary>
        /// Several payment types share custom-icon.png, and any unlisted value falls back to
        /// more-icon.png. For example, TICKET maps to tickets-icon.png.
        /// </summary>
        public static string GetPaymentIconPath(int paymentType, int thirdPaymentType)
        {
            switch (paymentType)
            {
                case (int)PaymentType.CASH:
                    return "images/pay_method/cash-icon.png";
                case (int)PaymentType.BANKCARD:
                    return "images/pay_method/backcard-icon.png";
                case (int)PaymentType.CREDIT:
                    return "images/pay_method/credit-icon.png";
                case (int)PaymentType.MEMBER:
                    return "images/pay_method/member-icon.png";
                case (int)PaymentType.DEPOSIT:
                    return "images/pay_method/deposit-icon.png";
                case (int)PaymentType.CUSTOM:
                    return "images/pay_method/custom-icon.png";
                case (int)PaymentType.VOUCHER:
                    return "images/pay_method/custom-icon.png";
                case (int)PaymentType.THIRDPARTY:
                    return "images/pay_method/custom-icon.png";
                case (int)PaymentType.BALANCE:
                    return "images/pay_method/custom-icon.png";
                case (int)PaymentType.SALARY:
                    return "images/pay_method/custom-icon.png";
                case (int)PaymentType.TICKET:
                    return "images/pay_method/tickets-icon.png";
                default:
                    return "images/pay_method/more-icon.png";
            }
        }
    }

    public static class OrderDishBiz
    {
    }

    public static class Print {

        /// <summary>
        /// The cash box is opened by a synchronous call that uses this machine's device serial.
        /// Exceptions are logged and swallowed, so callers never see a failure.
        /// </summary>
        public static async Task OpenCashBox()
        {
            try
            {
                DALLALIN.RMS.Business.Services.Print.PrintService.OpenCashBox(DALLALIN.RMS.Common.Platforms.WindowsHelper.GetDeviceSn());
                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                DALLALIN.RMS.Common.Log.LogUtil.Error("打开钱箱异常：" + ex.Message);
            }
        }
    }


}


#pragma warning restore
