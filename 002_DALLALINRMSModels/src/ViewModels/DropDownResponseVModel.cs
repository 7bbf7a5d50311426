/*
 * Text/value pairs for drop-down lists. The plain class fixes Value to long and has a constructor
 * setting both fields; the generic class leaves the value type open.
 */
namespace DALLALIN.RMS.Models.ViewModels
{
    public class DropDownResponseVModel
    {

        public DropDownResponseVModel()
        {
            
        }

        public DropDownResponseVModel(string text, long val)
        {
            this.Text = text;
            this.Value = val;
        }

        public long Value { get; set; }

        public string Text { get; set; }

    }

    public class DropDownResponseVModelBase<T>
    {
        public T Value { get; set; }

        public string Text { get; set; }

    }
}
