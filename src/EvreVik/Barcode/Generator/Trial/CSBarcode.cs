/*
 * Turns a set of barcode settings into a bitmap through EvreVik.Barcode.BarcodeLib. The public
 * properties only store values in private fields, and nothing happens until CreateBarcode runs.
 * That call first has prepareBarcodeOption build a type-specific option object in the shared
 * barcodeOption field, then maps the enum settings to library values through the get* helpers,
 * writes the data and post-processes the bitmap. The file, stream and byte-array outputs all go
 * through that parameterless CreateBarcode and encode with pictureFormat. Because barcodeOption is
 * rebuilt on each call and kept on the instance, concurrent calls on one instance share that
 * field.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web;

namespace EvreVik.Barcode.Generator.Trial
{
    /// <summary>
    /// Barcode Class
    /// </summary>
    public class CSBarcode
    {
        /// <summary>
        /// Create Barcode generator with default options
        /// </summary>
        public CSBarcode()
        {
            // With these defaults the result is a 200 by 100 Code 128 in black on white, with the
            // text label shown, saved as JPEG by the file, stream and byte outputs. The watermark
            // flag is set here, and no member of this class changes it.
            this.showWatermark = true;
            this.barcodeWidth = 200;
            this.barcodeHeight = 100;
            this.displayText = true;
            this.useUTF8 = false;
            this.barcodeType = CSBarcodeType.Code128;
            this.pdf417Truncated = false;
            this.qrCodeEcl = ECLMode.L;
            this.dataMatrixShape = ShapeMode.Auto;
            this.barcodeData = "www.barvendor.example";
            this.barColor = System.Drawing.Color.Black;
            this.backgroundColor = System.Drawing.Color.White;
            this.pictureFormat = System.Drawing.Imaging.ImageFormat.Jpeg;
            // Used only when the type is Aztec, where it goes straight to setEccPercent.
            this.aztecErrorCorrection = 33;
            this.aztecLayer = LayerMode.Default;
        }

        /// <summary>
        /// Create Barcode
        /// </summary>
        /// <returns>Resulted Image</returns>
        public Bitmap CreateBarcode()
        {
            // Any exception from option building, the library or the GDI+ drawing below is
            // swallowed and becomes a null return, so callers must check for null.
            try
            {
                //prepair barcode option
                this.prepareBarcodeOption();

                //create BarCode
                EvreVik.Barcode.BarcodeLib l_barCode = new EvreVik.Barcode.BarcodeLib();
                // Set Barcode Type
                l_barCode.set_barcodeType(this.getBarcodeType(this.barcodeType));
                // Set Barcode Option
                l_barCode.set_option(this.barcodeOption);
                // Set Barcode Color
                l_barCode.getImageSettings().setBarcodeColor(this.barColor);
                // The colours go through the library's image settings, apart from barcodeOption.
                // The data is supplied only at Write, which returns the rendered bitmap.
                l_barCode.getImageSettings().setBackgroundColor(this.backgroundColor);
                // Set Barcode Data
                Bitmap l_bitmapBarcode = l_barCode.Write(this.barcodeData);

                // DataMatrix output is copied onto a canvas two pixels wider and taller and drawn
                // at (2,2), so a two-pixel band of background colour appears on the top and left
                // edges. prepareBarcodeOption shrinks the requested size by two to match, so a 200
                // by 100 setting asks the library for 198 by 98.
                if (this.barcodeType == CSBarcodeType.DataMatrix)
                {
                    // The canvas is always 32-bit ARGB, whatever pixel format the library bitmap
                    // has.
                    Bitmap l_barcode2 = new Bitmap(l_bitmapBarcode.Width + 2, l_bitmapBarcode.Height + 2, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    Graphics l_g2 = Graphics.FromImage(l_barcode2);
                    // Clearing first fills the margin with the background colour; a new ARGB
                    // bitmap otherwise starts out fully transparent.
                    l_g2.Clear(this.backgroundColor);
                    l_g2.DrawImage(l_bitmapBarcode, new Point(2, 2));
                    l_g2.Dispose();
                    // The library bitmap is released once it has been copied. The reference then
                    // moves to the padded copy, so the later steps and the caller see only that
                    // one.
                    l_bitmapBarcode.Dispose();

                    l_bitmapBarcode = l_barcode2;
                }

                // Next(3) yields 0, 1 or 2 and only 1 draws, so about one call in three stamps the
                // fixed text over the image. This applies to every barcode type and happens after
                // the DataMatrix padding.
                if (showWatermark)
                {
                    Random l_rand = new Random();
                    int bol_rd = l_rand.Next(3);
                    if (bol_rd == 1)
                    {
                        Graphics l_graphics = Graphics.FromImage(l_bitmapBarcode);
                        try
                        {
                            // Integer division sets the font size: a 200-pixel-wide image gives
                            // 200/20 = 10, and so does 219. The x position is half the width minus
                            // four font sizes, so a width of 200 gives 100 - 40 = 60, with y fixed
                            // at 2.
                            float l_fontSize = l_bitmapBarcode.Width / 20;
                            StringFormat l_sf = new StringFormat();
                            l_sf.Alignment = StringAlignment.Center;
                            Font l_font = new Font("arial", l_fontSize);
                            // The colour is red with alpha 180 of 255, so the bars underneath stay
                            // partly visible.
                            SolidBrush l_brush = new SolidBrush(Color.FromArgb(180, 255, 0, 0));
                            l_graphics.DrawString("www.barvendor.example", l_font, l_brush, l_bitmapBarcode.Width / 2 - l_fontSize * 4, 2.0f);
                        }
                        finally
                        {
                            // The Graphics is disposed even when drawing throws, and the outer
                            // catch then turns the failure into null.
                            l_graphics.Dispose();
                        }
                    }
                }


                return l_bitmapBarcode;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Create Barcode and save into file
        /// </summary>
        /// <param name="filename">File name</param>
        public void CreateBarcode(string filename)
        {
            //create Barcode image
            using (Bitmap l_barcodeImage = this.CreateBarcode())
            {
                //save image to a file
                l_barcodeImage.Save(filename, this.pictureFormat);
            }
        }

        /// <summary>
        /// Create barcode and save into a stream
        /// </summary>
        /// <param name="stream">stream pointer</param>
        public void CreateBarcode(System.IO.Stream stream)
        {
            //create barcode image
            using (Bitmap l_barcodeImage = this.CreateBarcode())
            {
                //save image to stream
                l_barcodeImage.Save(stream, this.pictureFormat);
            }
        }

        /// <summary>
        /// Create Barcode and save image to a byte array
        /// </summary>
        /// <returns>byte array</returns>
        public byte[] CreateBarcodeInBytes()
        {
            // The stream overload calls Save on whatever CreateBarcode returns, so a null image
            // makes it throw. This catch turns that, and any other failure, into a null array.
            try
            {
                System.IO.MemoryStream l_ms = new System.IO.MemoryStream();
                this.CreateBarcode(l_ms);
                // ToArray copies only the bytes written, encoded in pictureFormat, which is JPEG
                // unless the property is changed.
                return l_ms.ToArray();
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a fresh option object for the current barcodeType and stores it in barcodeOption,
        /// which CreateBarcode hands to the library right after. It must run before each Write so
        /// that property changes made since the last call take effect. QR Code, DataMatrix, PDF417
        /// and Aztec each get their own subclass with type-specific settings; every other type gets
        /// a plain BarcodeOption.
        /// </summary>
        private void prepareBarcodeOption()
        {
            // Set Barcode Type
            if (this.barcodeType == CSBarcodeType.QRCode)
            {
                barcodeOption = new EvreVik.Barcode.LinearBarcode();
                // Only the QR Code branch reads useUTF8, and it switches the encoding only when
                // the flag is set; otherwise the option keeps the library's own setting.
                if (this.useUTF8)
                {
                    ((EvreVik.Barcode.LinearBarcode)barcodeOption).setEncoding("UTF-8");
                    ((EvreVik.Barcode.LinearBarcode)barcodeOption).setIsUTF8(true);
                }
                // The image type values, 1 here and 2 for PDF417, are passed to the library as
                // they are; the other types never set one.
                barcodeOption.setImageType(1);
                barcodeOption.Width = this.barcodeWidth;
                barcodeOption.Height = this.barcodeHeight;
            }
            else if (this.barcodeType == CSBarcodeType.DataMatrix)
            {
                barcodeOption = new EvreVik.Barcode.DataMatrix();

                ((EvreVik.Barcode.DataMatrix)barcodeOption).setShape(getSymbolShape(this.dataMatrixShape));
                // Two pixels come off each dimension to leave room for the padding CreateBarcode
                // adds to DataMatrix output. A width or height below 2 therefore gives a negative
                // request.
                barcodeOption.Width = this.barcodeWidth - 2;
                barcodeOption.Height = this.barcodeHeight - 2;
            }
            else if (this.barcodeType == CSBarcodeType.PDF417)
            {
                barcodeOption = new EvreVik.Barcode.PDF417();
                ((EvreVik.Barcode.PDF417)barcodeOption).setTruncated(this.pdf417Truncated);
                barcodeOption.setImageType(2);
                barcodeOption.Width = this.barcodeWidth;
                barcodeOption.Height = this.barcodeHeight;
            }
            else if (this.barcodeType == CSBarcodeType.Aztec)
            {
                barcodeOption = new EvreVik.Barcode.AztecCode();
                ((EvreVik.Barcode.AztecCode)barcodeOption).setEccPercent(this.aztecErrorCorrection);
                ((EvreVik.Barcode.AztecCode)barcodeOption).setLayers(this.getAztecLayers(this.aztecLayer));
                barcodeOption.Width = this.barcodeWidth;
                barcodeOption.Height = this.barcodeHeight;
            }
            else //Code 39, Code 128, EAN-8, EAN-13 and UPC-A
            {
                // Any barcodeType not matched above lands here and gets only a width and a height.
                barcodeOption= new EvreVik.Barcode.BarcodeOption();
                barcodeOption.Width = this.barcodeWidth;
                barcodeOption.Height = this.barcodeHeight;
            }

            // The label and error-correction settings apply to every option type, so the QR level
            // from qrCodeEcl is also passed for DataMatrix, PDF417, Aztec and the linear codes.
            barcodeOption.setIncludeLabel(this.displayText);
            barcodeOption.setErrorCorrection(this.getErrorCorrection(this.qrCodeEcl));
        }
        
        /// <summary>
        /// Width of Barcode
        /// </summary>
        public int BarcodeWidth
        {
            get
            {
                return barcodeWidth;
            }
            set
            {
                // No range check is made; the value is used as given when the next option object
                // is built.
                barcodeWidth = value;
            }
        }
        /// <summary>
        /// Height of Barcode
        /// </summary>
        public int BarcodeHeight
        {
            get
            {
                return barcodeHeight;
            }
            set
            {
                barcodeHeight = value;
            }
        }
        /// <summary>
        /// Show Text for 1D barcode
        /// </summary>
        public bool DisplayText
        {
            get
            {
                return displayText;
            }
            set
            {
                displayText = value;
            }
        }
        /// <summary>
        /// Use UTF-8
        /// </summary>
        public bool UseUTF8
        {
            get
            {
                return useUTF8;
            }
            set
            {
                useUTF8 = value;
            }
        }
        /// <summary>
        /// PDF-417 Compact
        /// </summary>
        public bool PDF417Truncated
        {
            get
            {
                return pdf417Truncated;
            }
            set
            {
                pdf417Truncated = value;
            }
        }
        /// <summary>
        /// CSBarcodeType to indicate Barcode
        /// </summary>
        public CSBarcodeType BarcodeType
        {
            get
            {
                return barcodeType;
            }
            set
            {
                barcodeType = value;
            }
        }
        /// <summary>
        /// ECLMode to indicate Quarity Correction
        /// </summary>
        public ECLMode QRCodeErrorCorrectionLevel
        {
            get
            {
                return qrCodeEcl;
            }
            set
            {
                qrCodeEcl = value;
            }
        }
        /// <summary>
        /// ShapeMode to indicate DataMatrix Symbol Shape
        /// </summary>
        public ShapeMode DataMatrixSymbolShape
        {
            get
            {
                return dataMatrixShape;
            }
            set
            {
                dataMatrixShape = value;
            }
        }
        /// <summary>
        /// Barcode Content
        /// </summary>
        public string BarcodeData
        {
            get
            {
                return barcodeData;
            }
            set
            {
                // The value is stored as given, including null or empty; it reaches the library
                // only at Write.
                barcodeData = value;
            }
        }
        /// <summary>
        /// Barcode Color
        /// </summary>
        public System.Drawing.Color BarColor
        {
            get
            {
                return barColor;
            }
            set
            {
                barColor = value;
            }
        }
        /// <summary>
        /// Background Color
        /// </summary>
        public System.Drawing.Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
            }
        }
        /// <summary>
        /// Picture format
        /// </summary>
        public ImageFormat CSPictureFormat
        {
            get
            {
                return pictureFormat;
            }
            set
            {
                // Only the file, stream and byte-array outputs use this; the parameterless
                // CreateBarcode returns a Bitmap with no format applied.
                pictureFormat = value;
            }
        }
        /// <summary>
        /// Aztec Code Layer
        /// </summary>
        public LayerMode AztecCodeLayer
        {
            get
            {
                return aztecLayer;
            } 
            set
            {
                aztecLayer = value;
            }
        }
        /// <summary>
        /// Aztec Error Correction
        /// </summary>
        public int AztecCodeErrorCorrection
        {
            get
            {
                return aztecErrorCorrection;
            }
            set
            {
                aztecErrorCorrection = value;
            }   
        }

        /// <summary>
        /// Compact modes map to negative layer counts (Compact3 gives -3), normal modes to positive
        /// counts from 5 to 32, and Default to 0. Any value not listed also gives 0. The sign and
        /// number go straight to setLayers.
        /// </summary>
        private int getAztecLayers(LayerMode layerMode)
        {
            switch (layerMode)
            {
                case LayerMode.Default:
                    return 0;
                case LayerMode.Compact1:
                    return -1;
                case LayerMode.Compact2:
                    return -2;
                case LayerMode.Compact3:
                    return -3;
                case LayerMode.Compact4:
                    return -4;
                case LayerMode.Normal5:
                    return 5;
                case LayerMode.Normal6:
                    return 6;
                case LayerMode.Normal7:
                    return 7;
                case LayerMode.Normal8:
                    return 8;
                case LayerMode.Normal9:
                    return 9;
                case LayerMode.Normal10:
                    return 10;
                case LayerMode.Normal11:
                    return 11;
                case LayerMode.Normal12:
                    return 12;
                case LayerMode.Normal13:
                    return 13;
                case LayerMode.Normal14:
                    return 14;
                case LayerMode.Normal15:
                    return 15;
                case LayerMode.Normal16:
                    return 16;
                case LayerMode.Normal17:
                    return 17;
                case LayerMode.Normal18:
                    return 18;
                case LayerMode.Normal19:
                    return 19;
                case LayerMode.Normal20:
                    return 20;
                case LayerMode.Normal21:
                    return 21;
                case LayerMode.Normal22:
                    return 22;
                case LayerMode.Normal23:
                    return 23;
                case LayerMode.Normal24:
                    return 24;
                case LayerMode.Normal25:
                    return 25;
                case LayerMode.Normal26:
                    return 26;
                case LayerMode.Normal27:
                    return 27;
                case LayerMode.Normal28:
                    return 28;
                case LayerMode.Normal29:
                    return 29;
                case LayerMode.Normal30:
                    return 30;
                case LayerMode.Normal31:
                    return 31;
                case LayerMode.Normal32:
                    return 32;
            }

            return 0;
        }

        /// <summary>
        /// Maps the public ShapeMode to the library's shape enum; any unlisted value falls back to
        /// automatic shape.
        /// </summary>
        private enum_symbolShape getSymbolShape(ShapeMode shapeMode)
        {
            switch (shapeMode)
            {
                case ShapeMode.Auto:
                    return enum_symbolShape.CS_SHAPE_AUTO;
                case ShapeMode.Rectangle:
                    return enum_symbolShape.CS_SHAPE_RECTANGLE;
                case ShapeMode.Square:
                    return enum_symbolShape.CS_SHAPE_SQUARE;
            }
            return enum_symbolShape.CS_SHAPE_AUTO;
        }

        /// <summary>
        /// Any unlisted value falls back to level L, which is also the constructor default.
        /// </summary>
        private ErrorCorrection getErrorCorrection(ECLMode eclMode)
        {
            switch (eclMode)
            {
                case ECLMode.L:
                    return ErrorCorrection.L;
                case ECLMode.M:
                    return ErrorCorrection.M;
                case ECLMode.Q:
                    return ErrorCorrection.Q;
                case ECLMode.H:
                    return ErrorCorrection.H;
            }

            return ErrorCorrection.L;
        }

        /// <summary>
        /// Any unlisted value falls back to Code 128, the same as the constructor default, while
        /// prepareBarcodeOption sends it to its plain BarcodeOption branch.
        /// </summary>
        private EvreVik.Barcode.enum_barcodeType getBarcodeType(CSBarcodeType type)
        {
            switch (type)
            {
                case CSBarcodeType.QRCode:
                    return enum_barcodeType.QRCODE;
                case CSBarcodeType.DataMatrix:
                    return enum_barcodeType.DataMatrix;
                case CSBarcodeType.PDF417:
                    return enum_barcodeType.PDF417;
                case CSBarcodeType.Aztec:
                    return enum_barcodeType.AztecCode;
                case CSBarcodeType.Code39:
                    return enum_barcodeType.CODE39;
                case CSBarcodeType.Code128:
                    return enum_barcodeType.CODE128;
                case CSBarcodeType.EAN8:
                    return enum_barcodeType.EAN8;
                case CSBarcodeType.EAN13:
                    return enum_barcodeType.EAN13;
                case CSBarcodeType.UPCA:
                    return enum_barcodeType.UPCA;
            }
            return enum_barcodeType.CODE128;
        }

        /// <summary>
        /// Only the constructor sets this, so CreateBarcode tries the random stamp on every call.
        /// </summary>
        private bool showWatermark;
        /// <summary>
        /// Rebuilt by prepareBarcodeOption on each CreateBarcode call; it is null until the first
        /// call.
        /// </summary>
        private EvreVik.Barcode.BarcodeOption barcodeOption;
        private int barcodeWidth;
        private int barcodeHeight;
        private bool displayText;
        private bool useUTF8;
        private CSBarcodeType barcodeType;
        private bool pdf417Truncated;
        private ECLMode qrCodeEcl;
        private ShapeMode dataMatrixShape;
        private string barcodeData;
        private System.Drawing.Color barColor;
        private System.Drawing.Color backgroundColor;
        private System.Drawing.Imaging.ImageFormat pictureFormat;
        private int aztecErrorCorrection;
        private LayerMode aztecLayer;
    }
}
