using System.Collections.Generic;
using System.Drawing;
using BarcodeFormat = ZXing.BarcodeFormat;
using BarcodeResult = ZXing.Result;
using BarcodeSource = ZXing.BinaryBitmap;
using BitMatrix = ZXing.Common.BitMatrix;
using BuildHint = ZXing.DecodeHintType;
using ConfigurationSettings = System.Configuration.ConfigurationSettings;
using EncodeHint = ZXing.EncodeHintType;
using RenderOptions = ZXing.Common.EncodingOptions;

internal interface IBarcodeBuilder
{
    BarcodeResult Build(BarcodeSource source);
    BarcodeResult Build(BarcodeSource source, IDictionary<BuildHint, object> hints);
    void Reset();
}

internal interface IMatrixEncoder
{
    BitMatrix Encode(string content, BarcodeFormat format, int width, int height);
    BitMatrix Encode(string content, BarcodeFormat format, int width, int height, IDictionary<EncodeHint, object> hints);
}

/// <summary>
/// TOutput is covariant, so it may appear only as a return type; an IRenderer&lt;Bitmap&gt; can
/// then be used where an IRenderer&lt;object&gt; is expected.
/// </summary>
internal interface IRenderer<out TOutput>
{
    TOutput Render(BitMatrix matrix, BarcodeFormat format, string content);
    TOutput Render(BitMatrix matrix, BarcodeFormat format, string content, RenderOptions options);
}

/// <summary>
/// Covariant like IRenderer, so adding a member that takes TOutput as a parameter would not
/// compile.
/// </summary>
internal interface IWriter<out TOutput>
{
    BitMatrix Encode(string content);
    TOutput Write(string content);
    TOutput Write(BitMatrix matrix);
}

internal interface IBitmapWriter
{
    BitMatrix Encode(string content);
    Bitmap Write(string content);
    Bitmap Write(BitMatrix matrix);
}

internal interface IConfigurable
{
    int Margin { get; }
    void Configure(ConfigurationSettings settings);
}

internal interface IBarcodeSetBuilder
{
    BarcodeResult[] BuildAll(BarcodeSource source);
    BarcodeResult[] BuildAll(BarcodeSource source, IDictionary<BuildHint, object> hints);
}
