/*
 * Runs the ASP.NET site as a separate process and checks its page and image handler over HTTP.
 * SiteFixture starts the site once for the whole class and waits until Default.aspx answers; its
 * Page holds that first response. The tests read the page's single img tag, fetch handler URLs as
 * PNGs, and decode them with the retry and pixel helpers shared from CSBarcodeTests. Query values
 * check case-insensitive names, fallbacks for unknown values, ShowText and colours given as hex or
 * names.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;
using ZXing;
using ZXing.Aztec;

/// <summary>
/// Starts the site with the README's command and stops it after the tests.
/// </summary>
public class SiteFixture : IDisposable
{
    /// <summary>
    /// The port must match the PORT variable passed to the start script.
    /// </summary>
    public const string Root = "http://127.0.0.1:18080/";

    public SiteFixture()
    {
        // The start script is found four directories above the test binaries, under site.
        string l_start = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "site", "start"));
        ProcessStartInfo l_info = new ProcessStartInfo("bash", "\"" + l_start + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        l_info.EnvironmentVariables["PORT"] = "18080";
        l_info.EnvironmentVariables["FASTCGI_PORT"] = "19000";
        this.site = Process.Start(l_info);
        // Both redirected streams are read and discarded so the site cannot block on a full pipe.
        this.site.OutputDataReceived += (sender, e) => { };
        this.site.ErrorDataReceived += (sender, e) => { };
        this.site.BeginOutputReadLine();
        this.site.BeginErrorReadLine();
        // Polls once a second for up to 180 tries and stops early if the process exits; if the
        // page never loads, Page stays null.
        for (int i = 0; i < 180 && this.Page == null && !this.site.HasExited; i++)
        {
            try
            {
                this.Page = new WebClient().DownloadString(Root + "Default.aspx");
            }
            catch (WebException)
            {
                Thread.Sleep(1000);
            }
        }
    }

    public string Page { get; private set; }

    public void Dispose()
    {
        // SIGTERM is sent through kill, then the site gets up to 30 seconds to exit.
        Process.Start("kill", "-TERM " + this.site.Id).WaitForExit();
        this.site.WaitForExit(30000);
    }

    private readonly Process site;
}

public class SiteTests : IClassFixture<SiteFixture>
{
    public SiteTests(SiteFixture site)
    {
        this.site = site;
    }

    private static Bitmap GetPng(string path)
    {
        HttpWebRequest l_request = (HttpWebRequest)WebRequest.Create(SiteFixture.Root + path);
        using (HttpWebResponse l_response = (HttpWebResponse)l_request.GetResponse())
        {
            Assert.Equal(HttpStatusCode.OK, l_response.StatusCode);
            Assert.Equal("image/png", l_response.ContentType);
            // The PNG is copied into a MemoryStream that is never disposed, because a GDI+ Bitmap
            // needs its source stream for its whole lifetime.
            MemoryStream l_png = new MemoryStream();
            l_response.GetResponseStream().CopyTo(l_png);
            return new Bitmap(l_png);
        }
    }

    private static Result Decode(string path, BarcodeFormat format)
    {
        // Each retry sends a new request and decodes a newly served image.
        return CSBarcodeTests.Decode(() => GetPng(path), format);
    }

    private string ImageSource()
    {
        // The page must contain exactly one img tag; its src attribute is returned.
        MatchCollection l_images = Regex.Matches(this.site.Page, "<img [^>]*src=\"([^\"]*)\"");
        Assert.Single(l_images);
        return l_images[0].Groups[1].Value;
    }

    [Fact]
    public void Page_RendersImageWithEveryPropertyInQueryString()
    {
        string l_src = this.ImageSource();

        Assert.StartsWith("CSWebHandler.ashx?", l_src);
        NameValueCollection l_query = HttpUtility.ParseQueryString(l_src.Substring(l_src.IndexOf('?')));
        // The key set must match exactly, in ordinal order, so adding or dropping a query property
        // fails the test.
        Assert.Equal(new[] { "AztecErrorCorrection", "AztecLayer", "BackgroundColor", "BarType", "BarcodeColor", "Data", "DataMatrixShape", "Height", "PDF417Compact", "QRCodeECL", "ShowText", "UseUTF8", "Width" }, l_query.AllKeys.OrderBy(key => key, StringComparer.Ordinal));
        Assert.Equal("QRCode", l_query["BarType"]);
        Assert.Equal("https://www.example.com/", l_query["Data"]);
        Assert.Equal("H", l_query["QRCodeECL"]);
        Assert.Equal("Navy", l_query["BarcodeColor"]);
    }

    [Fact]
    public void Handler_AnswersPageImageWithControlsBarcode()
    {
        Result l_result = Decode(this.ImageSource(), BarcodeFormat.QR_CODE);

        Assert.Equal("https://www.example.com/", l_result.Text);
        Assert.Equal("H", l_result.ResultMetadata[ResultMetadataType.ERROR_CORRECTION_LEVEL]);
    }

    [Fact]
    public void Handler_ReadsNamesWithoutRegardToCase()
    {
        // Names and values use mixed case, such as "qrCODE", "h" and "COMPACT3", and must still
        // take effect.
        Result l_qrCode = Decode("CSWebHandler.ashx?BarType=qrCODE&Data=case&QRCodeECL=h", BarcodeFormat.QR_CODE);
        Result l_dataMatrix = Decode("CSWebHandler.ashx?BarType=DATAMATRIX&Data=RECT&DataMatrixShape=RECTANGLE&Width=300&Height=300", BarcodeFormat.DATA_MATRIX);
        Result l_aztec = Decode("CSWebHandler.ashx?BarType=aztec&Data=AZTEC&AztecLayer=COMPACT3&Width=300&Height=300", BarcodeFormat.AZTEC);

        Assert.Equal("case", l_qrCode.Text);
        Assert.Equal("H", l_qrCode.ResultMetadata[ResultMetadataType.ERROR_CORRECTION_LEVEL]);
        Assert.True(CSBarcodeTests.IsWide(l_dataMatrix));
        AztecResultMetadata l_layers = CSBarcodeTests.AztecMetadata(l_aztec);
        Assert.True(l_layers.Compact);
        Assert.Equal(3, l_layers.Layers);
    }

    [Fact]
    public void Handler_FallsBackOnUnknownValues()
    {
        // An unknown BarType must fall back to Code 128.
        Assert.Equal("ABC", Decode("CSWebHandler.ashx?BarType=nonsense&Data=ABC", BarcodeFormat.CODE_128).Text);
        // An unparsable Width must still yield an image 100 pixels wide.
        using (Bitmap l_bitmap = GetPng("CSWebHandler.ashx?BarType=QRCode&Data=1&Width=abc&Height=100"))
        {
            Assert.Equal(100, l_bitmap.Width);
        }
    }

    [Theory]
    [InlineData("y", true)]
    [InlineData("n", false)]
    public void Handler_ReadsShowText(string showText, bool text)
    {
        using (Bitmap l_bitmap = GetPng("CSWebHandler.ashx?BarType=Code128&Data=42&Width=200&Height=100&ShowText=" + showText))
        {
            Assert.Equal(text, CSBarcodeTests.HasTextUnderBars(l_bitmap));
        }
    }

    [Theory]
    [InlineData("FF0000", "%2300FF00", "#FF0000", "#00FF00")]
    [InlineData("Navy", "Yellow", "#000080", "#FFFF00")]
    public void Handler_ReadsColoursAsHexOrName(string bar, string background, string barRgb, string backgroundRgb)
    {
        using (Bitmap l_bitmap = GetPng("CSWebHandler.ashx?BarType=Code128&Data=42&Width=200&Height=100&ShowText=n&BarcodeColor=" + bar + "&BackgroundColor=" + background))
        {
            Assert.Equal(ColorTranslator.FromHtml(backgroundRgb).ToArgb(), l_bitmap.GetPixel(0, 99).ToArgb());
            // With ShowText=n the bars reach the bottom row, so that row must hold the bar colour
            // and its left corner must hold the background colour; "%23" is a URL-encoded '#'.
            Assert.Contains(Enumerable.Range(0, 200), x => l_bitmap.GetPixel(x, 99).ToArgb() == ColorTranslator.FromHtml(barRgb).ToArgb());
        }
    }

    private readonly SiteFixture site;
}
