/*
 * Passes fixed pairs of segments to GeometryUtil.SegmentIntersection and hands each result to
 * ValidatePoints. The pairs cover crossing, touching, parallel, disjoint, overlapping and
 * identical segments. ValidatePoints returns without output or exception for any result.
 */
using System.Drawing;

public sealed class CurveSamples
{
    public CurveSamples()
    {
    }
    public static void ValidatePoints(Point[] points)
    {
        if (points != null)
        {
            if (points.Length < 1)
            {
                return;
            }
            if (points.Length == 1)
            {
                return;
            }
        }
    }
    public static void ValidateIntersection(Point start1, Point end1, Point start2, Point end2)
    {
        Point[] pointArray = GeometryUtil.SegmentIntersection(start1, end1, start2, end2);
        CurveSamples.ValidatePoints(pointArray);
    }
    public static void RunSamples()
    {
        // The two diagonals of a 100 by 100 square, which cross at (50, 50).
        CurveSamples.ValidateIntersection(new Point(0, 0), new Point(100, 100), new Point(100, 0), new Point(0, 100));
        // Two skewed segments that cross inside both of them.
        CurveSamples.ValidateIntersection(new Point(5, 0x11), new Point(100, 100), new Point(100, 0x1d), new Point(8, 100));
        // Segments with different slopes that share only the end point (25, 25).
        CurveSamples.ValidateIntersection(new Point(0, 0), new Point(0x19, 0x19), new Point(0x19, 0x19), new Point(100, 0x4b));
        // Two parallel vertical segments 100 apart.
        CurveSamples.ValidateIntersection(new Point(0, 0), new Point(0, 100), new Point(100, 0), new Point(100, 100));
        // The lines through these segments meet at (12.5, 12.5), which lies outside both segments.
        CurveSamples.ValidateIntersection(new Point(50, 50), new Point(100, 100), new Point(0, 0x19), new Point(0x19, 0));
        // Collinear on y = x but disjoint.
        CurveSamples.ValidateIntersection(new Point(0, 0), new Point(0x19, 0x19), new Point(0x4b, 0x4b), new Point(100, 100));
        // Collinear and touching at (25, 25).
        CurveSamples.ValidateIntersection(new Point(0, 0), new Point(0x19, 0x19), new Point(0x19, 0x19), new Point(100, 100));
        // Collinear and overlapping from (25, 25) to (75, 75).
        CurveSamples.ValidateIntersection(new Point(0, 0), new Point(0x4b, 0x4b), new Point(0x19, 0x19), new Point(100, 100));
        // Identical segments.
        CurveSamples.ValidateIntersection(new Point(0, 0), new Point(100, 100), new Point(0, 0), new Point(100, 100));
    }
}
