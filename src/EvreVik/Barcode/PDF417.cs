using ZXing;

namespace EvreVik.Barcode
{
    /// <summary>
    /// PDF-417 option
    /// </summary>
    public class PDF417 : BarcodeOption
    {
        /// <summary>
        /// Truncated (compact) PDF-417
        /// </summary>
        public void setTruncated(bool truncated)
        {
            this.hints[EncodeHintType.PDF417_COMPACT] = truncated;
        }
    }
}
