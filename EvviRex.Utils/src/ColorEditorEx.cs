using System.ComponentModel;
using System.Drawing.Design;

namespace EvviRex.Utils
{
    /// <summary>
    /// Property grid editor for a Color that opens the full color dialog (any RGB value) and shows
    /// a swatch of the value.
    /// </summary>
    public class ColorEditorEx : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            using (var dialog = new ColorDialog { AnyColor = true, FullOpen = true, Color = value is Color color ? color : Color.White })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.Color : value;
            }
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context) => true;

        public override void PaintValue(PaintValueEventArgs e)
        {
            if (e.Value is Color color)
            {
                using (var brush = new SolidBrush(color))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                }
            }
        }
    }
}
