// Stand-in for the ARES (Teigha) .NET API: Teigha.Colors.
namespace Teigha.Colors
{
    /// <summary>
    /// Four methods numbered 0 to 3 here, unlike Teigha's enum, whose values differ (ByLayer is
    /// 192) and which has more, such as None.
    /// </summary>
    public enum ColorMethod { ByAci, ByColor, ByLayer, ByBlock }

    /// <summary>An entity or layer colour: an ACI index or true colour.</summary>
    public sealed class Color
    {
        public ColorMethod ColorMethod { get; private set; }
        public short ColorIndex { get; private set; }
        public byte Red { get; private set; }
        public byte Green { get; private set; }
        public byte Blue { get; private set; }

        public static Color FromColorIndex(ColorMethod method, short index)
        {
            var m = method == ColorMethod.ByAci && index == 256 ? ColorMethod.ByLayer
                  : method == ColorMethod.ByAci && index == 0 ? ColorMethod.ByBlock : method;
            return new Color { ColorMethod = m, ColorIndex = index };
        }

        public static Color FromRgb(byte r, byte g, byte b) =>
            new Color { ColorMethod = ColorMethod.ByColor, Red = r, Green = g, Blue = b, ColorIndex = -1 };

        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;

        public override string ToString() =>
            ColorMethod == ColorMethod.ByLayer ? "BYLAYER" : ColorMethod == ColorMethod.ByBlock ? "BYBLOCK"
            : ColorMethod == ColorMethod.ByColor ? Red + "," + Green + "," + Blue : ColorIndex.ToString();
    }
}
