using System.Collections.Generic;
using ZXing;

namespace EvreVik.Barcode
{
    /// <summary>
    /// Size and encoding settings of a barcode, handed on to ZXing as encode hints
    /// </summary>
    public class BarcodeOption
    {
        /// <summary>
        /// Image width in pixels
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Image height in pixels
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Draw the human-readable text under a 1D barcode
        /// </summary>
        public void setIncludeLabel(bool includeLabel)
        {
            this.hints[EncodeHintType.PURE_BARCODE] = !includeLabel;
        }

        /// <summary>
        /// Pixel format of the image: 1 for 24-bit RGB, 2 for 32-bit ARGB
        /// </summary>
        public void setImageType(int imageType)
        {
            this.imageType = imageType;
        }

        /// <summary>
        /// Error correction level, used by QR Code only
        /// </summary>
        public void setErrorCorrection(ErrorCorrection errorCorrection)
        {
            this.errorCorrection = errorCorrection;
        }

        internal readonly IDictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
        internal int imageType;
        internal ErrorCorrection? errorCorrection;
    }
}
