using System.Linq;
using System.Windows.Media;

namespace WPFCustomControlLibrary.Chart3D
{
    /// <summary>Colour of a gradient at a relative position.</summary>
    public static class GetColorFromGradientStopCollection
    {
        /// <summary>Blends the two stops around offset linearly; before the first or after the last stop, that stop's colour.</summary>
        public static Color GetRelativeColor(GradientStopCollection gradientStops, double offset)
        {
            var stops = gradientStops.OrderBy(c => c.Offset).ToList();
            var before = stops.LastOrDefault(c => c.Offset <= offset) ?? stops[0];
            var after = stops.FirstOrDefault(c => c.Offset >= offset) ?? stops[stops.Count - 1];
            if (after.Offset == before.Offset)
            {
                return before.Color;
            }
            double share = (offset - before.Offset) / (after.Offset - before.Offset);
            byte Blend(byte from, byte to) => (byte)(from + (to - from) * share);
            return Color.FromArgb(Blend(before.Color.A, after.Color.A), Blend(before.Color.R, after.Color.R), Blend(before.Color.G, after.Color.G), Blend(before.Color.B, after.Color.B));
        }
    }
}
