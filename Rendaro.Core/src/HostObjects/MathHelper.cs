namespace Rendaro.HostObjects
{
    internal static class MathHelper
    {
        /// <summary>
        /// The line through (x1, y1) and (x2, y2), at value.
        /// </summary>
        public static double Map(double x1, double y1, double x2, double y2, double value)
        {
            return y1 + (value - x1) * (y2 - y1) / (x2 - x1);
        }
    }
}
