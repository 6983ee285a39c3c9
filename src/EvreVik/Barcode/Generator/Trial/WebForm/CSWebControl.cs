/*
 * Renders an HTML img element whose src points at CSWebHandler.ashx with every barcode setting
 * encoded in the query string, so the image is produced by a separate request rather than during
 * page rendering. The properties only store values. At render time, AddAttributesToRender calls
 * buildQueryString, which writes each property under the key the HTTP handler reads. Values go out
 * as enum names, numbers, True/False and converted colour strings, all forms the handler's parsers
 * accept. The control cannot hold child controls.
 */
using System;

using System.Web.UI;
using System.Text;
using System.Drawing.Design;
using System.ComponentModel;

namespace EvreVik.Barcode.Generator.Trial.WebForm
{
    /// <summary>
    /// Names the icon resource that the designer toolbox shows for this control.
    /// </summary>
    [System.Drawing.ToolboxBitmap(typeof(CSWebControl),"EvreVik.ico")]
    /// <summary>
    /// CSWebControl to draw Barcode
    /// </summary>
    public class CSWebControl : System.Web.UI.WebControls.WebControl
    {
		/// <summary>
		/// CSWebControl
		/// </summary>
        public CSWebControl():base(System.Web.UI.HtmlTextWriterTag.Img)	
        {
            // These defaults match CSBarcode's constructor, so an unconfigured control requests a
            // 200 by 100 Code 128. The base(Img) call makes the rendered tag an img.
            this.barcodeWidth = 200;
            this.barcodeHeight = 100;
            this.displayText = true;
            this.useUTF8 = false;
            this.barcodeType = CSBarcodeType.Code128;
            this.pdf417Truncated = false;
            this.eclMode = ECLMode.L;
            this.dataMatrixShape = ShapeMode.Auto;
            this.barcodeData = "www.barvendor.example";
            this.barColor = System.Drawing.Color.Black;
            this.backgroundColor = System.Drawing.Color.White;
            this.aztecErrorCorrection = 33;
            this.aztecLayer = LayerMode.Default;
			barcode=new CSBarcode();
		}

        /// <summary>
        /// Add Atttributes to Render method
        /// </summary>
        /// <param name="writer">Html Writer</param>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The base call writes the standard WebControl attributes, such as id, style and CSS
            // class, before src is added.
            base.AddAttributesToRender(writer);
			// The path is relative, so the browser resolves it against the current page's URL. The
			// false argument below turns off attribute encoding for src, which is why
			// buildQueryString URL-encodes the free-text and colour values itself.
			string l_handlerPath="CSWebHandler.ashx";
			
            //just use the handler set the src attribute
            writer.AddAttribute(HtmlTextWriterAttribute.Src, l_handlerPath + "?" + this.buildQueryString(), false);
        }

        private string buildQueryString()
        {
            System.Text.StringBuilder l_strBuilder = new StringBuilder();
            // Enum and bool values are written with ToString, for example BarType=QRCode and
            // ShowText=True, which the handler lowercases before matching.
            l_strBuilder.Append("BarType=" + this.BarcodeType.ToString());
            // The data is URL-encoded so that characters such as & and spaces survive; ABC&1
            // becomes ABC%261, and the handler's QueryString decodes it back.
            l_strBuilder.Append("&Data="+ System.Web.HttpUtility.UrlEncode(this.BarcodeData));
            l_strBuilder.Append("&Width=" + this.BarcodeWidth.ToString());
            l_strBuilder.Append("&Height=" + this.BarcodeHeight.ToString());
            l_strBuilder.Append("&ShowText=" + this.DisplayText.ToString());
            l_strBuilder.Append("&UseUTF8=" + this.UseUTF8.ToString());
            l_strBuilder.Append("&QRCodeECL=" + this.QRCodeErrorCorrectionLevel.ToString());
            l_strBuilder.Append("&PDF417Compact=" + this.PDF417Truncated.ToString());
            l_strBuilder.Append("&DataMatrixShape=" + this.DataMatrixSymbolShape.ToString());
            l_strBuilder.Append("&AztecErrorCorrection=" + this.AztecCodeErrorCorrection.ToString());
            l_strBuilder.Append("&AztecLayer=" + this.AztecCodeLayer.ToString());
            // Colour strings are encoded because a converted custom colour starts with #, which
            // would otherwise begin a URL fragment. The handler accepts either a colour name or
            // hex.
            l_strBuilder.Append("&BarcodeColor=" + System.Web.HttpUtility.UrlEncode(toColorString(this.BarColor)));
            l_strBuilder.Append("&BackgroundColor=" + System.Web.HttpUtility.UrlEncode(this.toColorString(this.BackgroundColor)));
            return l_strBuilder.ToString();
        }

        /// <summary>
        /// WebColorConverter gives a name such as Black for named colours and a #RRGGBB form for
        /// the others. On failure this returns FFFFFF without the #, which the handler's parseColor
        /// reads as white after adding one.
        /// </summary>
        private string toColorString(System.Drawing.Color color)
        {
            try{
                System.Web.UI.WebControls.WebColorConverter l_colorConverter = new System.Web.UI.WebControls.WebColorConverter();
                return l_colorConverter.ConvertToString(color);
            }
            catch
            {
                return "FFFFFF";
            }
        }

        /// <summary>
        /// Create Control Collection
        /// </summary>
        /// <returns>Control Collection</returns>
        protected override ControlCollection CreateControlCollection()
        {
            // EmptyControlCollection rejects child controls, which suits an img tag that has no
            // content.
            return new System.Web.UI.EmptyControlCollection(this);
        }

        /// <summary>
        /// Aztec Layer Mode
        /// </summary>
        [Category("Barcode Property"), Description("Aztec Layer Mode")]
        public LayerMode AztecCodeLayer
        {
            get
            {
                return this.aztecLayer;
            }
            set
            {
                aztecLayer = value;
            }
        }
        /// <summary>
        /// Aztec Code Error Correction
        /// </summary>
        [Category("Barcode Property"), Description("Aztec Error Correction")]
        public int AztecCodeErrorCorrection
        {
            get
            {
                return aztecErrorCorrection;
            }
            set
            {
                // Stored without a range check and sent in the URL as a plain integer, which the
                // handler reads back with parseInt.
                this.aztecErrorCorrection = value;
            }
        }
        /// <summary>
        /// Barcode Backgournd Color
        /// </summary>
        [Category("Barcode Property"), Description("Barcode Backgroud Color")]
        public System.Drawing.Color BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }
            set
            {
                this.backgroundColor = value;
            }
        }
        /// <summary>
        /// Barcode Fore Color
        /// </summary>
        [Category("Barcode Property"), Description("Barcode Fore Color")]
        public System.Drawing.Color BarColor
        {
            get
            {
                return this.barColor;
            }
            set
            {
                this.barColor = value;
            }
        }
        /// <summary>
        /// Barcode Content
        /// </summary>
        [Category("Barcode Property"), Description("Barcode Content")]
        public string BarcodeData
        {
            get
            {
                return this.barcodeData;
            }
            set
            {
                this.barcodeData = value;
            }
        }
        /// <summary>
        /// DataMatrix Shape
        /// </summary>
        [Category("Barcode Property"), Description("DataMatrix Shape")]
        public ShapeMode DataMatrixSymbolShape
        {
            get
            {
                return this.dataMatrixShape;
            }
            set
            {
                this.dataMatrixShape = value;
            }
        }
        /// <summary>
        /// QR Code ECL
        /// </summary>
        [Category("Barcode Property"), Description("QR Code Error Correction Level")]
        public ECLMode QRCodeErrorCorrectionLevel
        {
            get
            {
                return this.eclMode;
            }
            set
            {
                this.eclMode = value;
            }
        }
        /// <summary>
        /// PDF-417 Compact
        /// </summary>
        [Category("Barcode Property"), Description("PDF-417 Compact")]
        public bool PDF417Truncated
        {
            get
            {
                return this.pdf417Truncated;
            }
            set
            {
                this.pdf417Truncated = value;
            }
        }
        /// <summary>
        /// Barcode Type
        /// </summary>
        [Category("Barcode Property"), Description("Barcode Type")]
        public CSBarcodeType BarcodeType
        {
            get
            {
                return this.barcodeType;
            }
            set
            {
                this.barcodeType = value;
            }
        }
        /// <summary>
        /// User UTF-8
        /// </summary>
        [Category("Barcode Property"), Description("Use UTF-8 format")]
        public bool UseUTF8
        {
            get
            {
                return this.useUTF8;
            }
            set
            {
                this.useUTF8 = value;
            }
        }
        /// <summary>
        /// Show Text for 1D barcode
        /// </summary>
        [Category("Barcode Property"), Description("Show 1D Barcode Text")]
        public bool DisplayText
        {
            get
            {
                return this.displayText;
            }
            set
            {
                this.displayText = value;
            }
        }
        /// <summary>
        /// Height of Barcode
        /// </summary>
        [Category("Barcode Size"), Description("Height of the barcode"), EditorAttribute(typeof(System.Drawing.Design.UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public int BarcodeHeight
        {
            get
            {
                return this.barcodeHeight;
            }
            set
            {
                // Not validated here. Any Int32, negative values included, survives the trip
                // through ToString and the handler's parseInt.
                this.barcodeHeight = value;
            }
        }
        /// <summary>
        /// Width of Barcode
        /// </summary>
        [Category("Barcode Size"), Description("Width of the barcode"), EditorAttribute(typeof(System.Drawing.Design.UITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public int BarcodeWidth
        {
            get
            {
                return this.barcodeWidth;
            }
            set
            {
                this.barcodeWidth = value;
            }
        }

        private bool displayText;
        private bool useUTF8;
        private CSBarcodeType barcodeType;
        private bool pdf417Truncated;
        private ECLMode eclMode;
        private ShapeMode dataMatrixShape;
        private string barcodeData;
        private System.Drawing.Color barColor;
        private System.Drawing.Color backgroundColor;
        private int aztecErrorCorrection;
        private LayerMode aztecLayer;
        private int barcodeWidth;
        private int barcodeHeight;
        private EvreVik.Barcode.Generator.Trial.CSBarcode barcode;
    }
}
