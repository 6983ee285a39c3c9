namespace EvreVik.Barcode
{
    /// <summary>
    /// Symbologies of the engine, each valued as the ZXing format that encodes it
    /// </summary>
    public enum enum_barcodeType
    {
        QRCODE = ZXing.BarcodeFormat.QR_CODE,
        DataMatrix = ZXing.BarcodeFormat.DATA_MATRIX,
        PDF417 = ZXing.BarcodeFormat.PDF_417,
        AztecCode = ZXing.BarcodeFormat.AZTEC,
        CODE39 = ZXing.BarcodeFormat.CODE_39,
        CODE128 = ZXing.BarcodeFormat.CODE_128,
        EAN8 = ZXing.BarcodeFormat.EAN_8,
        EAN13 = ZXing.BarcodeFormat.EAN_13,
        UPCA = ZXing.BarcodeFormat.UPC_A,
    }

    /// <summary>
    /// DataMatrix symbol shapes, each valued as the ZXing shape hint
    /// </summary>
    public enum enum_symbolShape
    {
        CS_SHAPE_AUTO = ZXing.Datamatrix.Encoder.SymbolShapeHint.FORCE_NONE,
        CS_SHAPE_SQUARE = ZXing.Datamatrix.Encoder.SymbolShapeHint.FORCE_SQUARE,
        CS_SHAPE_RECTANGLE = ZXing.Datamatrix.Encoder.SymbolShapeHint.FORCE_RECTANGLE,
    }

    /// <summary>
    /// QR Code error correction levels, named as ZXing's
    /// </summary>
    public enum ErrorCorrection
    {
        L,
        M,
        Q,
        H,
    }
}
