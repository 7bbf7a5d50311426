/*
 * Plain data holders with no logic: a width and height pair, and a dish-table settings set made of
 * column visibility flags, row height, cell padding and style strings.
 */
namespace DALLALIN.RMS.POS.Pages.SecondScreen
{
    public class ScreenSize
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }
    public class DishTableStyles
    {
        public bool ShowName;
        public bool ShowPrice;
        public bool ShowSpec;
        public bool ShowSpicy;
        public bool ShowScore;
        public double RowHeight;
        public double CellPad;
        public string TableStyle;
        public string RowStyle;
        public string NameCellStyle;
        public string PriceSpecCellStyle;
        public string SpicyCellStyle;
        public string ScoreCellStyle;
    }
}
