/*
 * Shared read-only drawing values: row and column counts, pen thickness and half of it.
 */
namespace IxbeZo
{
    static class DrawingConstants
    {
        public static readonly int Rows = 200;
        public static readonly int Columms = 10;
        public static readonly double PenThickness = 1;
        public static readonly double HalfOfPenThickness = PenThickness / 2;
    }
}
