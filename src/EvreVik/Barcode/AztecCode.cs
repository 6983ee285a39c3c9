using ZXing;

namespace EvreVik.Barcode
{
    /// <summary>
    /// Aztec Code option
    /// </summary>
    public class AztecCode : BarcodeOption
    {
        /// <summary>
        /// Error correction as a percentage of the symbol
        /// </summary>
        public void setEccPercent(int eccPercent)
        {
            this.hints[EncodeHintType.ERROR_CORRECTION] = eccPercent;
        }

        /// <summary>
        /// Layers: negative for compact, 0 for the fewest, positive for full-range
        /// </summary>
        public void setLayers(int layers)
        {
            this.hints[EncodeHintType.AZTEC_LAYERS] = layers;
        }
    }
}
