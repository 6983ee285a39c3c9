/*
 * Defines option enumerations for barcode generation: the symbology, a four-step level, a layer
 * selector and a shape selector, each with explicit integer values.
 */
namespace EvreVik.Barcode.Generator.Trial
{
    /// <summary>
    /// Values are set explicitly, so reordering the members keeps any stored or cast numbers
    /// stable.
    /// </summary>
    public enum CSBarcodeType
    {
        QRCode = 0,
        DataMatrix = 1,
        PDF417 = 2,
        Aztec = 3,
        Code39 = 4,
        Code128 = 5,
        EAN8 = 6,
        EAN13 = 7,
        UPCA = 8,
    }

    public enum ECLMode
    {
        L = 0,
        M = 1,
        Q = 2,
        H = 3,
    }

    /// <summary>
    /// Each member's value equals its digit suffix, so Compact1 to Compact4 give 1 to 4 and Normal5
    /// to Normal32 continue from 5 to 32 without gaps; Default is 0.
    /// </summary>
    public enum LayerMode
    {
        Default = 0,
        Compact1 = 1,
        Compact2 = 2,
        Compact3 = 3,
        Compact4 = 4,
        Normal5 = 5,
        Normal6 = 6,
        Normal7 = 7,
        Normal8 = 8,
        Normal9 = 9,
        Normal10 = 10,
        Normal11 = 11,
        Normal12 = 12,
        Normal13 = 13,
        Normal14 = 14,
        Normal15 = 15,
        Normal16 = 16,
        Normal17 = 17,
        Normal18 = 18,
        Normal19 = 19,
        Normal20 = 20,
        Normal21 = 21,
        Normal22 = 22,
        Normal23 = 23,
        Normal24 = 24,
        Normal25 = 25,
        Normal26 = 26,
        Normal27 = 27,
        Normal28 = 28,
        Normal29 = 29,
        Normal30 = 30,
        Normal31 = 31,
        Normal32 = 32,
    }

    public enum ShapeMode
    {
        Auto = 0,
        Square = 1,
        Rectangle = 2,
    }
}
