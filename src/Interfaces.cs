/*
 * Declares internal contracts over ZXing types: decoding a BinaryBitmap into one Result or many,
 * encoding text into a BitMatrix, and rendering a matrix as output. Writers pair Encode with Write
 * overloads that take either text or an already encoded matrix.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using ZXing;
using ZXing.Common;

internal interface IBarcodeBuilder
{
    Result Build(BinaryBitmap source);
    Result Build(BinaryBitmap source, IDictionary<DecodeHintType, object> hints);
    void Reset();
}

internal interface IMatrixEncoder
{
    BitMatrix Encode(string content, BarcodeFormat format, int width, int height);
    BitMatrix Encode(string content, BarcodeFormat format, int width, int height, IDictionary<EncodeHintType, object> hints);
}

/// <summary>
/// The out modifier makes this covariant, so an IRenderer&lt;Bitmap&gt; can be used where an
/// IRenderer&lt;object&gt; is expected.
/// </summary>
internal interface IRenderer<out TOutput>
{
    TOutput Render(BitMatrix matrix, BarcodeFormat format, string content);
    TOutput Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options);
}

internal interface IWriter<out TOutput>
{
    BitMatrix Encode(string content);
    TOutput Write(string content);
    TOutput Write(BitMatrix matrix);
}

/// <summary>
/// Has the same members as IWriter&lt;Bitmap&gt; but does not derive from it, so an implementation
/// is only both if it declares both.
/// </summary>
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
    Result[] BuildAll(BinaryBitmap source);
    Result[] BuildAll(BinaryBitmap source, IDictionary<DecodeHintType, object> hints);
}
