/*
 * Configures and draws barcodes through ZXing.Net. The caller picks a symbology with
 * set_barcodeType and a BarcodeOption (or a subclass carrying extra hints) with set_option, and
 * can tint the shared renderer through getImageSettings. Write then copies the option's hints,
 * size and QR error correction into fresh EncodingOptions, draws with the renderer, and converts
 * the pixel format if the option asks for it. set_option must be called before Write, which reads
 * the option unguarded.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using ZXing;
using ZXing.Common;

namespace EvreVik.Barcode
{
    /// <summary>
    /// Barcode engine: encodes and draws through ZXing.Net
    /// </summary>
    public class BarcodeLib
    {
        /// <summary>
        /// Symbology to write
        /// </summary>
        public void set_barcodeType(enum_barcodeType barcodeType)
        {
            this.barcodeType = barcodeType;
        }

        /// <summary>
        /// Size and encoding settings
        /// </summary>
        public void set_option(BarcodeOption option)
        {
            this.option = option;
        }

        /// <summary>
        /// Colour settings
        /// </summary>
        public ImageSettings getImageSettings()
        {
            return this.imageSettings;
        }

        /// <summary>
        /// Encode data and draw it; throws where the symbology refuses the data
        /// </summary>
        /// <param name="data">Barcode content</param>
        /// <returns>Barcode image</returns>
        public Bitmap Write(string data)
        {
            EncodingOptions l_options = new EncodingOptions();
            // Hints are copied into a new EncodingOptions on each call, so later option changes
            // only affect later writes.
            foreach (KeyValuePair<EncodeHintType, object> l_hint in this.option.hints)
            {
                l_options.Hints[l_hint.Key] = l_hint.Value;
            }
            // For QR Code the level's name (e.g. "H") replaces any ERROR_CORRECTION hint copied
            // above, because it is set after the loop.
            if (this.barcodeType == enum_barcodeType.QRCODE && this.option.errorCorrection.HasValue)
            {
                l_options.Hints[EncodeHintType.ERROR_CORRECTION] = this.option.errorCorrection.Value.ToString();
            }
            l_options.Width = this.option.Width;
            l_options.Height = this.option.Height;

            BarcodeWriter l_writer = new BarcodeWriter();
            // The cast works because each enum_barcodeType member is valued as its ZXing format.
            l_writer.Format = (BarcodeFormat)this.barcodeType;
            l_writer.Options = l_options;
            l_writer.Renderer = this.imageSettings.renderer;
            Bitmap l_bitmap = l_writer.Write(data);

            // imageType 0 keeps the renderer's own bitmap; 1 gives 24-bit RGB, and any other value
            // gives 32-bit ARGB.
            if (this.option.imageType == 0)
            {
                return l_bitmap;
            }
            PixelFormat l_format = this.option.imageType == 1 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            Bitmap l_converted = l_bitmap.Clone(new Rectangle(0, 0, l_bitmap.Width, l_bitmap.Height), l_format);
            // The clone is a separate bitmap, so the original can be released; the caller owns the
            // returned one.
            l_bitmap.Dispose();
            return l_converted;
        }

        private enum_barcodeType barcodeType;
        private BarcodeOption option;
        private readonly ImageSettings imageSettings = new ImageSettings();
    }
}
