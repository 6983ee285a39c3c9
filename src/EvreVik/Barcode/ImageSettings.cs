using System.Drawing;
using ZXing.Rendering;

namespace EvreVik.Barcode
{
    /// <summary>
    /// Colours of the drawn barcode
    /// </summary>
    public class ImageSettings
    {
        /// <summary>
        /// Colour of the bars
        /// </summary>
        public void setBarcodeColor(Color color)
        {
            this.renderer.Foreground = color;
        }

        /// <summary>
        /// Colour of the ground
        /// </summary>
        public void setBackgroundColor(Color color)
        {
            this.renderer.Background = color;
        }

        internal readonly BitmapRenderer renderer = new BitmapRenderer();
    }
}
