/*
 * Checks CSBarcode's public settings by drawing barcodes and reading them back. Most tests decode
 * the image with a ZXing reader limited to one format and compare the text or the decoder's
 * metadata (error correction level, Aztec layers, corner geometry). Others inspect pixels
 * directly, using DarkRow to turn a row into a string of dark and light marks. The static helpers
 * are internal so that SiteTests can reuse them on images served over HTTP.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using EvreVik.Barcode.Generator.Trial;
using Xunit;
using ZXing;
using ZXing.Aztec;

public class CSBarcodeTests
{
    // The trial watermark is drawn on about one image in three and may spoil a decode,
    // so a symbol is required from one of a few images.
    internal static Result Decode(Func<Bitmap> create, BarcodeFormat format)
    {
        BarcodeReader l_reader = new BarcodeReader();
        l_reader.Options.TryHarder = true;
        l_reader.Options.PossibleFormats = new[] { format };
        // Up to ten freshly created images are tried; the first successful decode is returned, and
        // null means every attempt failed.
        for (int i = 0; i < 10; i++)
        {
            using (Bitmap l_bitmap = create())
            {
                Result l_result = l_reader.Decode(l_bitmap);
                if (l_result != null)
                {
                    return l_result;
                }
            }
        }
        return null;
    }

    private static Result Decode(CSBarcode barcode, BarcodeFormat format)
    {
        // Passing the method group makes each retry draw a new image.
        return Decode(barcode.CreateBarcode, format);
    }

    internal static string DarkRow(Bitmap bitmap, int y)
    {
        // Brightness below one half counts as dark, so a row of black, black, white, black, white
        // becomes "11010".
        return new string(Enumerable.Range(0, bitmap.Width).Select(x => bitmap.GetPixel(x, y).GetBrightness() < 0.5f ? '1' : '0').ToArray());
    }

    // Without text the bars reach the bottom, so each of the last rows repeats the middle row.
    internal static bool HasTextUnderBars(Bitmap bitmap)
    {
        string l_bars = DarkRow(bitmap, bitmap.Height / 2);
        // The last 20 rows are scanned, so the image must be at least 20 pixels high. All-light
        // rows are ignored; any row with dark pixels that differs from the middle row counts as
        // text.
        return Enumerable.Range(bitmap.Height - 20, 20).Select(y => DarkRow(bitmap, y)).Any(row => row.Contains('1') && row != l_bars);
    }

    internal static bool IsWide(Result result)
    {
        // Width and height are the spans of the decoder's result points; for example, a width of
        // 200 and a height of 100 is wide because 200 > 150.
        float l_width = result.ResultPoints.Max(p => p.X) - result.ResultPoints.Min(p => p.X);
        float l_height = result.ResultPoints.Max(p => p.Y) - result.ResultPoints.Min(p => p.Y);
        return l_width > 1.5f * l_height;
    }

    internal static AztecResultMetadata AztecMetadata(Result result)
    {
        // The cast throws if the decoder did not attach Aztec metadata.
        return (AztecResultMetadata)result.ResultMetadata[ResultMetadataType.AZTEC_EXTRA_METADATA];
    }

    [Theory]
    [InlineData(CSBarcodeType.QRCode, "www.barvendor.example", BarcodeFormat.QR_CODE)]
    [InlineData(CSBarcodeType.DataMatrix, "DATAMATRIX 42", BarcodeFormat.DATA_MATRIX)]
    [InlineData(CSBarcodeType.PDF417, "PDF417 text", BarcodeFormat.PDF_417)]
    [InlineData(CSBarcodeType.Aztec, "Aztec text", BarcodeFormat.AZTEC)]
    [InlineData(CSBarcodeType.Code39, "CODE39", BarcodeFormat.CODE_39)]
    [InlineData(CSBarcodeType.Code128, "Code128 text", BarcodeFormat.CODE_128)]
    [InlineData(CSBarcodeType.EAN8, "12345670", BarcodeFormat.EAN_8)]
    [InlineData(CSBarcodeType.EAN13, "1234567890128", BarcodeFormat.EAN_13)]
    [InlineData(CSBarcodeType.UPCA, "123456789012", BarcodeFormat.UPC_A)]
    public void CreateBarcode_DecodesToDataInEachType(CSBarcodeType type, string data, BarcodeFormat format)
    {
        // A 300 by 300 size gives each symbology enough room to decode.
        CSBarcode l_barcode = new CSBarcode { BarcodeType = type, BarcodeData = data, BarcodeWidth = 300, BarcodeHeight = 300 };

        Result l_result = Decode(l_barcode, format);

        Assert.NotNull(l_result);
        Assert.Equal(data, l_result.Text);
    }

    [Fact]
    public void CreateBarcode_TakesColoursAndSize()
    {
        CSBarcode l_barcode = new CSBarcode { BarcodeData = "42", BarColor = Color.Blue, BackgroundColor = Color.Yellow, BarcodeWidth = 240, BarcodeHeight = 120 };

        using (Bitmap l_bitmap = l_barcode.CreateBarcode())
        {
            Assert.Equal(240, l_bitmap.Width);
            Assert.Equal(120, l_bitmap.Height);
            // The bottom-left corner is expected to show the background colour.
            Assert.Equal(Color.Yellow.ToArgb(), l_bitmap.GetPixel(0, 119).ToArgb());
            // Some pixel on the middle row must be painted in the bar colour.
            Assert.Contains(Enumerable.Range(0, 240), x => l_bitmap.GetPixel(x, 60).ToArgb() == Color.Blue.ToArgb());
        }
    }

    [Theory]
    [InlineData(ECLMode.L, "L")]
    [InlineData(ECLMode.H, "H")]
    public void QRCodeErrorCorrectionLevel_ReachesSymbol(ECLMode level, string expected)
    {
        CSBarcode l_barcode = new CSBarcode { BarcodeType = CSBarcodeType.QRCode, QRCodeErrorCorrectionLevel = level, BarcodeHeight = 200 };

        Result l_result = Decode(l_barcode, BarcodeFormat.QR_CODE);

        // The decoder reports the level as its letter, matching the expected string.
        Assert.Equal(expected, l_result.ResultMetadata[ResultMetadataType.ERROR_CORRECTION_LEVEL]);
    }

    [Fact]
    public void UseUTF8_KeepsDataOutsideLatin1()
    {
        const string data = "Καλημέρα こんにちは";
        CSBarcode l_barcode = new CSBarcode { BarcodeType = CSBarcodeType.QRCode, BarcodeData = data, BarcodeWidth = 300, BarcodeHeight = 300 };

        // Without UseUTF8 the Greek and Japanese text is expected not to survive the round trip;
        // with it, the text must match exactly.
        Assert.NotEqual(data, Decode(l_barcode, BarcodeFormat.QR_CODE).Text);
        l_barcode.UseUTF8 = true;
        Assert.Equal(data, Decode(l_barcode, BarcodeFormat.QR_CODE).Text);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void DisplayText_DrawsTextUnderBars(bool displayText)
    {
        CSBarcode l_barcode = new CSBarcode { BarcodeType = CSBarcodeType.Code128, DisplayText = displayText, BarcodeWidth = 300, BarcodeHeight = 150 };

        using (Bitmap l_bitmap = l_barcode.CreateBarcode())
        {
            Assert.Equal(displayText, HasTextUnderBars(l_bitmap));
        }
    }

    [Theory]
    [InlineData(ShapeMode.Rectangle, true)]
    [InlineData(ShapeMode.Square, false)]
    public void DataMatrixSymbolShape_ReachesSymbol(ShapeMode shape, bool wide)
    {
        CSBarcode l_barcode = new CSBarcode { BarcodeType = CSBarcodeType.DataMatrix, DataMatrixSymbolShape = shape, BarcodeData = "RECT", BarcodeWidth = 300, BarcodeHeight = 300 };

        // A rectangular DataMatrix must decode as wide, and a square one must not.
        Assert.Equal(wide, IsWide(Decode(l_barcode, BarcodeFormat.DATA_MATRIX)));
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void PDF417Truncated_DropsStopPattern(bool truncated, bool stopBar)
    {
        CSBarcode l_barcode = new CSBarcode { BarcodeType = CSBarcodeType.PDF417, PDF417Truncated = truncated, BarcodeWidth = 400, BarcodeHeight = 200 };

        using (Bitmap l_bitmap = l_barcode.CreateBarcode())
        {
            // the start pattern's bar is 8 modules wide, the full stop pattern's bar 7, no bar of a codeword over 6
            int[] l_rows = Enumerable.Range(0, l_bitmap.Height).Where(y => DarkRow(l_bitmap, y).Contains('1')).ToArray();
            // The middle dark row is split on light pixels into the lengths of its dark runs.
            int[] l_runs = DarkRow(l_bitmap, l_rows[l_rows.Length / 2]).Split(new[] { '0' }, StringSplitOptions.RemoveEmptyEntries).Select(run => run.Length).ToArray();
            // The first run is taken as the start pattern's 8-module bar. A 16-pixel run gives a
            // 2-pixel module, so the threshold is 13 pixels: a 7-module stop bar (14 pixels)
            // exceeds it, while a 6-module codeword bar (12 pixels) does not.
            float l_module = l_runs[0] / 8f;
            // Only the right half of the runs is searched, so the start bar cannot count as a stop
            // bar.
            Assert.Equal(stopBar, l_runs.Skip(l_runs.Length / 2).Any(run => run > 6.5f * l_module));
        }
    }

    [Theory]
    [InlineData(LayerMode.Compact2, true, 2)]
    [InlineData(LayerMode.Normal6, false, 6)]
    public void AztecCodeLayer_ReachesSymbol(LayerMode layer, bool compact, int layers)
    {
        CSBarcode l_barcode = new CSBarcode { BarcodeType = CSBarcodeType.Aztec, AztecCodeLayer = layer, BarcodeData = "AZTEC", BarcodeWidth = 300, BarcodeHeight = 300 };

        AztecResultMetadata l_metadata = AztecMetadata(Decode(l_barcode, BarcodeFormat.AZTEC));

        // Compact2 must yield a compact symbol with 2 layers, and Normal6 a full-range symbol with
        // 6 layers.
        Assert.Equal(compact, l_metadata.Compact);
        Assert.Equal(layers, l_metadata.Layers);
    }

    [Fact]
    public void AztecCodeErrorCorrection_ReachesSymbol()
    {
        CSBarcode l_barcode = new CSBarcode { BarcodeType = CSBarcodeType.Aztec, BarcodeData = "AZTEC ERROR CORRECTION OF A LONGER TEXT THAT NEEDS MORE LAYERS", BarcodeWidth = 300, BarcodeHeight = 300 };

        l_barcode.AztecCodeErrorCorrection = 10;
        int l_low = AztecMetadata(Decode(l_barcode, BarcodeFormat.AZTEC)).Layers;
        l_barcode.AztecCodeErrorCorrection = 80;
        int l_high = AztecMetadata(Decode(l_barcode, BarcodeFormat.AZTEC)).Layers;

        // With the same data, a higher correction percentage needs more room, so the decoded layer
        // count must rise.
        Assert.True(l_high > l_low);
    }

    [Fact]
    public void CreateBarcode_WritesFileStreamAndBytes()
    {
        CSBarcode l_barcode = new CSBarcode();
        string l_file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jpg");

        l_barcode.CreateBarcode(l_file);
        byte[] l_bytes = l_barcode.CreateBarcodeInBytes();
        l_barcode.CSPictureFormat = ImageFormat.Bmp;
        MemoryStream l_stream = new MemoryStream();
        l_barcode.CreateBarcode(l_stream);

        // FF D8 opens a JPEG, so before CSPictureFormat is set, the file and the byte array are
        // both expected to be JPEG; after it is set to Bmp, the stream must start with "BM".
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(l_file).Take(2));
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, l_bytes.Take(2));
        Assert.Equal(new[] { (byte)'B', (byte)'M' }, l_stream.ToArray().Take(2));
        File.Delete(l_file);
    }

    [Fact]
    public void RefusedDataOrPath_IsReportedToCaller()
    {
        CSBarcode l_barcode = new CSBarcode { BarcodeType = CSBarcodeType.EAN13, BarcodeData = "ABCDEFGHIJKL" };
        string l_file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");

        // EAN-13 refuses letters. The bare and byte-array forms must return null, the file and
        // stream forms must throw, and no file may be left behind.
        Assert.Null(l_barcode.CreateBarcode());
        Assert.ThrowsAny<Exception>(() => l_barcode.CreateBarcode(l_file));
        Assert.False(File.Exists(l_file));
        Assert.ThrowsAny<Exception>(() => l_barcode.CreateBarcode(new MemoryStream()));
        Assert.Null(l_barcode.CreateBarcodeInBytes());

        l_barcode.BarcodeData = "1234567890128";
        // With valid data, a path whose parent is a file and not a directory must still make the
        // call throw.
        Assert.ThrowsAny<Exception>(() => l_barcode.CreateBarcode(Path.Combine(l_file, "missing.png")));
    }
}
