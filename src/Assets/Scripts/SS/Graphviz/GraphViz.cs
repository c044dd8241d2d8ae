/*
 * Declares two enums in the GraphViz namespace: nineteen named colors and seven node shapes. Each
 * member's integer value follows its position, so inserting a member shifts every later value.
 */
namespace GraphViz
{
    public enum VizColors
    {
        VIZ_RED,
        VIZ_GREEN,
        VIZ_BLUE,
        VIZ_YELLOW,
        VIZ_ORANGE,
        VIZ_PURPLE,
        VIZ_PINK,
        VIZ_CYAN,
        VIZ_MAGENTA,
        VIZ_BROWN,
        VIZ_GRAY,
        VIZ_BLACK,
        VIZ_WHITE,
        VIZ_LIME,
        VIZ_MAROON,
        VIZ_NAVY,
        VIZ_OLIVE,
        VIZ_SILVER,
        VIZ_TEAL
    }

    public enum VizShapes
    {
        VIZ_BOX,
        VIZ_ELLIPSE,
        VIZ_DIAMOND,
        VIZ_CIRCLE,
        VIZ_HEXAGON,
        VIZ_TRIANGLE,
        VIZ_DOUBLECIRCLE
    }
}
