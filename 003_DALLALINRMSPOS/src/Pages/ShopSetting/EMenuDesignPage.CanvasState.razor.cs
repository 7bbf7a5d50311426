/*
 * Holds the e-menu designer's canvas state: the design data, a 1920×1080 canvas at scale 1.0, and
 * default element border settings. It also has helpers that rank component types for display and
 * decide which dish-list fields the selected element shows. A plain rectangle type with
 * double-valued position and size sits alongside.
 */
using BootstrapBlazor.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using DALLALIN.RMS.BusinessLogicCommon;
using DALLALIN.RMS.Common;
using DALLALIN.RMS.Common.Platforms;
using DALLALIN.RMS.Models;
using DALLALIN.RMS.POS.Components.Cores;
using System.Collections.Concurrent;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Net.NetworkInformation;
using DALLALIN.RMS.BusinessLogicCommon.BizJosnConfig.SecondScreen;
using System.Text.Json;

namespace DALLALIN.RMS.POS.Pages.ShopSetting
{
    public partial class EMenuDesignPage : BaseDialog<string>
    {
        /// <summary>
        /// 设计数据
        /// </summary>
        private EMenuDesignData design = new EMenuDesignData();

        /// <summary>
        /// 画布宽度
        /// </summary>
        private int canvasWidth = 1920;

        /// <summary>
        /// 画布高度
        /// </summary>
        private int canvasHeight = 1080;

        /// <summary>
        /// 画布缩放比例
        /// </summary>
        private double canvasScale = 1.0;

        /// <summary>
        /// 元素边框宽度
        /// </summary>
        private int borderWidth = 1;

        /// <summary>
        /// 元素边框样式
        /// </summary>
        private string borderStyle = "solid";

        /// <summary>
        /// 元素边框颜色
        /// </summary>
        private string borderColor = "#cccccc";

        /// <summary>
        /// 获取组件类型显示顺序
        /// </summary>
        private static int GetComponentTypeOrder(string componentType, Dictionary<string, int> orderMap)
        {
            // Types missing from orderMap get 99, so they sort after any type mapped to a lower
            // order; for example, with {"text":1}, "text" gives 1 and "image" gives 99. A null
            // componentType makes TryGetValue throw.
            return orderMap.TryGetValue(componentType, out var order) ? order : 99;
        }

        /// <summary>
        /// 获取组件类型显示顺序
        /// </summary>
        private static int GetComponentTypeOrder1(string componentType, Dictionary<string, int> orderMap)
        {
            // Same lookup and 99 fallback as GetComponentTypeOrder.
            return orderMap.TryGetValue(componentType, out var order) ? order : 99;
        }

        /// <summary>
        /// 判断字段是否应该显示
        /// </summary>
        private bool ShouldShowDishField(string fieldName)
        {
            // If DishListProps is null, name and price/spec count as shown, while spicy and score
            // count as hidden.
            if (fieldName == "name" && (SelectedElement.DishListProps?.ShowName ?? true)) return true;
            // The combined field shows when either flag is on: ShowPrice false with ShowSpec true
            // still returns true.
            if (fieldName == "priceSpec" && ((SelectedElement.DishListProps?.ShowPrice ?? true) ||
                (SelectedElement.DishListProps?.ShowSpec ?? true))) return true;
            if (fieldName == "spicy" && (SelectedElement.DishListProps?.ShowSpicyLevel ?? false)) return true;
            if (fieldName == "score") return SelectedElement.DishListProps?.ShowRecommendScore ?? false;
            // Any other field name, such as an unknown one, is hidden.
            return false;
        }
    }

    /// <summary>
    /// 画布矩形区域
    /// </summary>
    public class CanvasRect
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
