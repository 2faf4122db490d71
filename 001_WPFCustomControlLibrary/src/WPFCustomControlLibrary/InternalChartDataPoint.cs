namespace WPFCustomControlLibrary
{
    /// <summary>A PolylineSeries' working copy of a ChartDataPoint, with its place on the drawing.</summary>
    internal class InternalChartDataPoint
    {
        public InternalChartDataPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
        public bool IsMinYOfSeries { get; set; }
        public bool IsMaxYOfSeries { get; set; }
        public double XOffset { get; set; }
        public double YOffset { get; set; }
    }
}
