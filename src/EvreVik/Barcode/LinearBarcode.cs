using ZXing;

namespace EvreVik.Barcode
{
    /// <summary>
    /// Option with a character set for the data
    /// </summary>
    public class LinearBarcode : BarcodeOption
    {
        /// <summary>
        /// Character set the data is encoded in
        /// </summary>
        public void setEncoding(string encoding)
        {
            this.hints[EncodeHintType.CHARACTER_SET] = encoding;
        }

        /// <summary>
        /// Mark the symbol as UTF-8 with an ECI designator
        /// </summary>
        public void setIsUTF8(bool isUTF8)
        {
            this.hints[EncodeHintType.DISABLE_ECI] = !isUTF8;
        }
    }
}
