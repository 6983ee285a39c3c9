using ZXing;
using ZXing.Datamatrix.Encoder;

namespace EvreVik.Barcode
{
    /// <summary>
    /// DataMatrix option
    /// </summary>
    public class DataMatrix : BarcodeOption
    {
        /// <summary>
        /// Symbol shape
        /// </summary>
        public void setShape(enum_symbolShape shape)
        {
            this.hints[EncodeHintType.DATA_MATRIX_SHAPE] = (SymbolShapeHint)shape;
        }
    }
}
