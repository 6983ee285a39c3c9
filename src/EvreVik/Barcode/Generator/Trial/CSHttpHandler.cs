/*
 * Serves barcode images over HTTP as PNG, driven entirely by query-string parameters. For each
 * request, ProcessRequest reads the parameters into instance fields, overwriting the constructor
 * defaults only for keys that are present and non-empty. prepareBarcode then copies those fields
 * onto a new CSBarcode, which is rendered and written to the response. The parse helpers turn
 * loose text into enum, number, colour and flag values, falling back to a fixed value when nothing
 * matches. The parameter names and value spellings match what CSWebControl writes into its image
 * URL, so settings made on the control round-trip through here.
 */
using System;
using System.Web;
using EvreVik;
using System.Drawing;
using System.Drawing.Imaging;

namespace EvreVik.Barcode.Generator.Trial
{
    /// <summary>
    /// HttpHandler
    /// </summary>
    public class CSHttpHandler : IHttpHandler
    {
        /// <summary>
        /// Create handler with default barcode options
        /// </summary>
        public CSHttpHandler()
        {
            // Only these settings get explicit defaults. The UTF-8 flag, PDF-417 compact flag, QR
            // level, DataMatrix shape and Aztec layer keep their type's default value until a
            // query parameter sets them.
            this.displayText = true;
            this.barcodeType = CSBarcodeType.Code128;
            this.barcodeData = "123456789";
            this.barColor = System.Drawing.Color.Black;
            this.backgroundColor = System.Drawing.Color.White;
            this.aztecErrorCorrection = 33;
            this.barcodeWidth = 200;
            this.barcodeHeight = 100;
        }

        /// <summary>
        /// Context
        /// </summary>
        protected HttpContext Context
        {
            get
            {
                return HttpContext.Current;
            }
        }
        /// <summary>
        /// IsReusuable to enhance performance
        /// </summary>
        public bool IsReusable
        {
            // Returning false tells ASP.NET not to reuse an instance across requests. This matters
            // because readQueryString keeps each request's values in instance fields, and a reused
            // instance would carry them into the next request for any key that request leaves out.
            get { return false; }
        }
        /// <summary>
        /// Process Request
        /// </summary>
        /// <param name="context">HttpContext Object</param>
        public void ProcessRequest(HttpContext context)
        {
            //read parameter from query string
            this.readQueryString(context.Request);

            //prepare Barcode create option
            this.prepareBarcode();

            //create Barcode
            using (Bitmap l_barcodeImage = this.barcode.CreateBarcode())
            {
                //output barcode image
                context.Response.Clear();
                // The response is always PNG, whatever format a CSBarcode would otherwise use,
                // because the image is saved explicitly as PNG below.
                context.Response.ContentType = "image/png";
                using (System.IO.MemoryStream l_ms = new System.IO.MemoryStream())
                {
                    l_barcodeImage.Save(l_ms, ImageFormat.Png);
                    // GetBuffer returns the stream's whole internal array, which can be longer
                    // than the data, so only Length bytes are written.
                    context.Response.OutputStream.Write(l_ms.GetBuffer(), 0, (int)l_ms.Length);
                }
            }
            context.Response.Flush();
        }
        /// <summary>
        /// Each key is read on its own, and an absent or empty value leaves its field unchanged.
        /// For example, a URL carrying only Data=ABC renders a 200 by 100 Code 128 in the
        /// constructor's colours.
        /// </summary>
        private void readQueryString(HttpRequest request)
        {
            #region Read From Query String

            //Barcode Type: QRCode, DataMatrix, PDF417, Aztec, Code39, Code128, UPCA, EAN8, EAN13
            string l_barcodeTypeString = request.QueryString["BarType"];
            if (!string.IsNullOrEmpty(l_barcodeTypeString))
            {
                this.barcodeType = this.parseBarcodeType(l_barcodeTypeString);
            }

            //Read Content from Query String
            string l_barcodeContent = request.QueryString["Data"];
            if (!string.IsNullOrEmpty(l_barcodeContent))
            {
                this.barcodeData = l_barcodeContent;
            }

            //Read Query String Parameter to get Barcode Width
            string l_barcodeWidth = request.QueryString["Width"];
            if (!string.IsNullOrEmpty(l_barcodeWidth))
            {
                // parseInt maps unparseable text to 100, so Width=wide yields a width of 100
                // rather than the default 200.
                this.barcodeWidth = this.parseInt(l_barcodeWidth);
            }

            //Read Query String Parameter to get Barcode Height
            string l_barcodeHeight = request.QueryString["Height"];
            if (!string.IsNullOrEmpty(l_barcodeHeight))
            {
                this.barcodeHeight = this.parseInt(l_barcodeHeight);
            }

            //Read Query String Parameter to indicate whether to use UTF-8
            string l_barcodeUseUTF8 = request.QueryString["UseUTF8"];
            if (!string.IsNullOrEmpty(l_barcodeUseUTF8))
            {
                this.useUTF8 = this.parseBool(l_barcodeUseUTF8);
            }

            //Read Query String Parameter to indicate whether to show 1D barcode text
            string l_barcodeShowText = request.QueryString["ShowText"];
            if (!string.IsNullOrEmpty(l_barcodeShowText))
            {
                this.displayText = this.parseBool(l_barcodeShowText);
            }

            //Read Query String Parameter to indicate whether to use compact PDF-417
            string l_barcodePDF417Compact = request.QueryString["PDF417Compact"];
            if (!string.IsNullOrEmpty(l_barcodePDF417Compact))
            {
                // The PDF417Compact key fills pdf417Compact, which prepareBarcode passes on as
                // CSBarcode.PDF417Truncated.
                this.pdf417Compact = this.parseBool(l_barcodePDF417Compact);
            }

            //Read Query String Parameter to get QR Code Error Corretion Level
            string l_barQRCodeEC = request.QueryString["QRCodeECL"];
            if (!string.IsNullOrEmpty(l_barQRCodeEC))
            {
                this.qrCodeEcl = this.parseECLMode(l_barQRCodeEC);
            }

            //Read Query String Parameter to get DataMatrix Symbol Shape
            string l_barDataMatrixShape = request.QueryString["DataMatrixShape"];
            if (!string.IsNullOrEmpty(l_barDataMatrixShape))
            {
                this.dataMatrixShape = this.parseShapeMode(l_barDataMatrixShape);
            }

            //Read Query String Parameter to get Barcode Color
            string l_barColor = request.QueryString["BarcodeColor"];
            if (!string.IsNullOrEmpty(l_barColor))
            {
                // The current field value is passed as the fallback, so an unrecognised colour
                // keeps the previous colour.
                this.barColor = this.parseColor(l_barColor, this.barColor);
            }

            //Read Query String Parameter to get Barcode Background
            string l_barBackground = request.QueryString["BackgroundColor"];
            if (!string.IsNullOrEmpty(l_barBackground))
            {
                this.backgroundColor = this.parseColor(l_barBackground, this.backgroundColor);
            }

            //Read Query String Parameter to get Error Correction Percent
            string l_istrErrorPercent = request.QueryString["AztecErrorCorrection"];
            if (!string.IsNullOrEmpty(l_istrErrorPercent))
            {
                // This also goes through parseInt, so a bad value becomes 100 rather than the
                // default 33.
                this.aztecErrorCorrection = this.parseInt(l_istrErrorPercent);
            }
            //Read Query String Parameter to get LayerMode
            string l_istrLayerMode = request.QueryString["AztecLayer"];
            if (!string.IsNullOrEmpty(l_istrLayerMode))
            {
                this.aztecLayer = this.parseLayerMode(l_istrLayerMode);
            }
            #endregion
        }

        /// <summary>
        /// Creates a new CSBarcode on every request, so nothing from an earlier render carries
        /// over, then copies every field read from the query onto it. No picture format is set,
        /// because ProcessRequest saves PNG itself.
        /// </summary>
        private void prepareBarcode()
        {
            //Create Barcode creating Option
            this.barcode = new CSBarcode();

            this.barcode.BackgroundColor = this.backgroundColor;
            this.barcode.BarColor = this.barColor;
            this.barcode.BarcodeType = this.barcodeType;
            this.barcode.BarcodeData = this.barcodeData;
            this.barcode.DataMatrixSymbolShape = this.dataMatrixShape;
            this.barcode.BarcodeHeight = this.barcodeHeight;
            this.barcode.PDF417Truncated = this.pdf417Compact;
            this.barcode.QRCodeErrorCorrectionLevel = this.qrCodeEcl;
            this.barcode.DisplayText = this.displayText;
            this.barcode.UseUTF8 = this.useUTF8;
            this.barcode.BarcodeWidth = this.barcodeWidth;
            this.barcode.AztecCodeErrorCorrection = this.aztecErrorCorrection;
            this.barcode.AztecCodeLayer = this.aztecLayer;
        }
        
        /// <summary>
        /// Matching ignores case, so AztecLayer=Compact2 and compact2 both give Compact2. The
        /// accepted words are default, compact1 to compact4 and normal5 to normal32, the lowercased
        /// names of the members returned here. Anything else, such as normal4, gives Default.
        /// </summary>
        private LayerMode parseLayerMode(string value)
        {
            value = value.ToLower();

            if (value.Equals("default"))
            {
                return LayerMode.Default;
            }
            if (value.Equals("compact1"))
            {
                return LayerMode.Compact1;
            }
            if (value.Equals("compact2"))
            {
                return LayerMode.Compact2;
            }
            if (value.Equals("compact3"))
            {
                return LayerMode.Compact3;
            }
            if (value.Equals("compact4"))
            {
                return LayerMode.Compact4;
            }
            if (value.Equals("normal5"))
            {
                return LayerMode.Normal5;
            }
            if (value.Equals("normal6"))
            {
                return LayerMode.Normal6;
            }
            if (value.Equals("normal7"))
            {
                return LayerMode.Normal7;
            }
            if (value.Equals("normal8"))
            {
                return LayerMode.Normal8;
            }
            if (value.Equals("normal9"))
            {
                return LayerMode.Normal9;
            }
            if (value.Equals("normal10"))
            {
                return LayerMode.Normal10;
            }
            if (value.Equals("normal11"))
            {
                return LayerMode.Normal11;
            }
            if (value.Equals("normal12"))
            {
                return LayerMode.Normal12;
            }
            if (value.Equals("normal13"))
            {
                return LayerMode.Normal13;
            }
            if (value.Equals("normal14"))
            {
                return LayerMode.Normal14;
            }
            if (value.Equals("normal15"))
            {
                return LayerMode.Normal15;
            }
            if (value.Equals("normal16"))
            {
                return LayerMode.Normal16;
            }
            if (value.Equals("normal17"))
            {
                return LayerMode.Normal17;
            }
            if (value.Equals("normal18"))
            {
                return LayerMode.Normal18;
            }
            if (value.Equals("normal19"))
            {
                return LayerMode.Normal19;
            }
            if (value.Equals("normal20"))
            {
                return LayerMode.Normal20;
            }
            if (value.Equals("normal21"))
            {
                return LayerMode.Normal21;
            }
            if (value.Equals("normal22"))
            {
                return LayerMode.Normal22;
            }
            if (value.Equals("normal23"))
            {
                return LayerMode.Normal23;
            }
            if (value.Equals("normal24"))
            {
                return LayerMode.Normal24;
            }
            if (value.Equals("normal25"))
            {
                return LayerMode.Normal25;
            }
            if (value.Equals("normal26"))
            {
                return LayerMode.Normal26;
            }
            if (value.Equals("normal27"))
            {
                return LayerMode.Normal27;
            }
            if (value.Equals("normal28"))
            {
                return LayerMode.Normal28;
            }
            if (value.Equals("normal29"))
            {
                return LayerMode.Normal29;
            }
            if (value.Equals("normal30"))
            {
                return LayerMode.Normal30;
            }
            if (value.Equals("normal31"))
            {
                return LayerMode.Normal31;
            }
            if (value.Equals("normal32"))
            {
                return LayerMode.Normal32;
            }
            
            return LayerMode.Default;


        }


        /// <summary>
        /// Tries hex first: leading '#' characters are stripped and one is put back, so both FF0000
        /// and #FF0000 (sent as %23FF0000) reach FromHtml as #FF0000. If FromHtml throws, the raw
        /// value is tried as a colour name and kept only when IsKnownColor is true. Otherwise, or
        /// if that also throws, defaultColor is returned.
        /// </summary>
        private System.Drawing.Color parseColor(string value, System.Drawing.Color defaultColor)
        {
            try
            {
                return System.Drawing.ColorTranslator.FromHtml("#" + value.TrimStart('#'));
            }
            catch
            {
                try
                {
                    System.Drawing.Color l_color = System.Drawing.Color.FromName(value);
                    return l_color.IsKnownColor ? l_color : defaultColor;
                }
                catch
                {
                    return defaultColor;
                }
            }
        }

        /// <summary>
        /// Ignores case; any word other than auto, rectangle or square gives Auto.
        /// </summary>
        private ShapeMode parseShapeMode(string value)
        {
            value = value.ToLower();

            if (value.Equals("auto"))
            {
                return ShapeMode.Auto;
            }
            else if (value.Equals("rectangle"))
            {
                return ShapeMode.Rectangle;
            }
            else if (value.Equals("square"))
            {
                return ShapeMode.Square;
            }

            return ShapeMode.Auto;

        }

        /// <summary>
        /// Accepts single letters only, in either case: QRCodeECL=q gives Q, while a word such as
        /// high falls back to L.
        /// </summary>
        private ECLMode parseECLMode(string value)
        {
            value = value.ToLower();

            if (value.Equals("l"))
            {
                return ECLMode.L;
            }
            else if (value.Equals("m"))
            {
                return ECLMode.M;
            }
            else if (value.Equals("h"))
            {
                return ECLMode.H;
            }
            else if (value.Equals("q"))
            {
                return ECLMode.Q;
            }

            return ECLMode.L;
        }

        /// <summary>
        /// Accepts the lowercased CSBarcodeType names, so the control's BarType=QRCode or a
        /// hand-typed qrcode both match. Spellings with separators, such as code-128 or ean-13,
        /// fall back to Code128.
        /// </summary>
        private CSBarcodeType parseBarcodeType(string value)
        {
            value = value.ToLower();

            if (value.Equals("qrcode"))
            {
                return CSBarcodeType.QRCode;
            }
            else if (value.Equals("datamatrix"))
            {
                return CSBarcodeType.DataMatrix;
            }
            else if (value.Equals("pdf417"))
            {
                return CSBarcodeType.PDF417;
            }
            else if (value.Equals("aztec"))
            {
                return CSBarcodeType.Aztec;
            }
            else if (value.Equals("code128"))
            {
                return CSBarcodeType.Code128;
            }
            else if (value.Equals("code39"))
            {
                return CSBarcodeType.Code39;
            }
            else if (value.Equals("upca"))
            {
                return CSBarcodeType.UPCA;
            }
            else if (value.Equals("ean8"))
            {
                return CSBarcodeType.EAN8;
            }
            else if (value.Equals("ean13"))
            {
                return CSBarcodeType.EAN13;
            }


            return CSBarcodeType.Code128;
        }
        /// <summary>
        /// Every occurrence of px is removed, not only a trailing one, before Convert.ToInt32, so
        /// 250px gives 250. Text that fails to parse or overflows Int32 gives 100.
        /// </summary>
        private int parseInt(string value)
        {
            try
            {
                value = value.Replace("px", "");
                return System.Convert.ToInt32(value);
            }
            catch
            {
                return 100;
            }
        }

        /// <summary>
        /// Only the eight listed words are recognised, in any case. Anything else, including 0 or
        /// off, returns true, as does the catch. The control sends True or False, which lowercase
        /// to a match.
        /// </summary>
        private bool parseBool(string value)
        {
            try
            {
                value = value.ToLower();
                if (value.Equals("y"))
                {
                    return true;
                }

                if (value.Equals("yes"))
                {
                    return true;
                }

                if (value.Equals("t"))
                {
                    return true;
                }

                if (value.Equals("true"))
                {
                    return true;
                }

                if (value.Equals("n"))
                {
                    return false;
                }

                if (value.Equals("no"))
                {
                    return false;
                }

                if (value.Equals("f"))
                {
                    return false;
                }

                if (value.Equals("false"))
                {
                    return false;
                }

                return true;

            }
            catch
            {
                return true;
            }
        }

        private bool displayText;
        private bool useUTF8;
        private CSBarcodeType barcodeType;
        /// <summary>
        /// Named after its query key; it carries the value that CSBarcode stores as
        /// PDF417Truncated.
        /// </summary>
        private bool pdf417Compact;
        private ECLMode qrCodeEcl;
        private ShapeMode dataMatrixShape;
        private string barcodeData;
        private System.Drawing.Color barColor;
        private System.Drawing.Color backgroundColor;
        private int aztecErrorCorrection;
        private LayerMode aztecLayer;
        private int barcodeWidth;
        private int barcodeHeight;
        /// <summary>
        /// prepareBarcode replaces this with a new instance on every request.
        /// </summary>
        private CSBarcode barcode;
    }
}
