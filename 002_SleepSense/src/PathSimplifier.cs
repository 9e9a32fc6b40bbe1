/*
 * Reduces a polyline with the Ramer–Douglas–Peucker method. Simplify keeps the first and last
 * points. SimplifySection then finds the point farthest from each chord, and while that distance
 * exceeds the tolerance it keeps the point and splits the range there. The kept positions are
 * collected as indices, sorted and mapped back to the source points, so the result keeps source
 * order. PathPoint holds double coordinates and an integer tag, and supports a box test around
 * itself.
 */
using System;
using System.Collections.Generic;

public sealed class PathSimplifier
{
    public sealed class PathPoint
    {
        private double x;
        private double y;
        private int tag;
        /// <summary>
        /// Public and set per point, so each point can widen or narrow its own hit box.
        /// </summary>
        public int tolerance = 4;
        public PathPoint(double x, double y, int tag)
        {
            this.x = x;
            this.y = y;
            this.tag = tag;
        }
        public double X()
        {
            return x;
        }
        public void SetX(double value)
        {
            x = value;
        }
        public double Y()
        {
            return y;
        }
        public void SetY(double value)
        {
            y = value;
        }
        public int GetTag()
        {
            return this.tag;
        }
        public void SetTag(int value)
        {
            this.tag = value;
        }
        /// <summary>
        /// Accepts points inside a square of half-width tolerance; with the default of 4, a point
        /// at (10, 10) accepts 6 to 14 on each axis, inclusive.
        /// </summary>
        public bool IsNear(int pointX, int pointY)
        {
            return pointX >= x - this.tolerance && pointY >= y - this.tolerance && pointX <= x + this.tolerance && pointY <= y + this.tolerance;
        }
        /// <summary>
        /// Compares only the coordinates; the tag and the tolerance play no part.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is PathSimplifier.PathPoint)
            {
                PathSimplifier.PathPoint other = (PathSimplifier.PathPoint) obj;
                return x == other.x && y == other.y;
            }
            return false;
        }
        /// <summary>
        /// Compares the two slopes from origin by division. For origin (0, 0), first (1, 2) and
        /// second (2, 4), both slopes are 2, so the result is true. A vertical pair divides by
        /// zero, which gives an infinity rather than an exception.
        /// </summary>
        public bool IsCollinear(PathSimplifier.PathPoint origin, PathSimplifier.PathPoint first, PathSimplifier.PathPoint second)
        {
            return (second.Y() - origin.Y()) / (second.X() - origin.X()) == (first.Y() - origin.Y()) / (first.X() - origin.X());
        }
        public int Orientation(PathSimplifier.PathPoint origin, PathSimplifier.PathPoint first, PathSimplifier.PathPoint second)
        {
            return 0;
        }
    }
    public PathSimplifier()
    {
    }
    /// <summary>
    /// A null list, or one with fewer than three points, is returned as the same instance.
    /// </summary>
    public static List<PathSimplifier.PathPoint> Simplify(List<PathSimplifier.PathPoint> source, double tolerance)
    {
        if (source == null || source.Count < 3)
        {
            return source;
        }
        int first = 0;
        int last = source.Count - 1;
        List<int> keptIndices = new List<int>();
        keptIndices.Add(first);
        keptIndices.Add(last);
        // When the path ends where it starts the chord would have zero length, so trailing copies
        // of the first point are dropped from the range, and its new end is kept.
        while (last > first && source[first].Equals(source[last]))
        {
            last--;
        }
        if (!keptIndices.Contains(last))
        {
            keptIndices.Add(last);
        }
        PathSimplifier.SimplifySection(source, first, last, tolerance, ref keptIndices);
        List<PathSimplifier.PathPoint> result = new List<PathSimplifier.PathPoint>();
        // Indices are added depth-first, so sorting restores path order.
        keptIndices.Sort();
        foreach (int index in keptIndices)
        {
            result.Add(source[index]);
        }
        return result;
    }
    private static void SimplifySection(List<PathSimplifier.PathPoint> source, int first, int last, double tolerance, ref List<int> keptIndices)
    {
        double maxDistance = 0.0;
        int farthest = 0;
        for (int i = first; i < last; i++)
        {
            double distance = PathSimplifier.PerpendicularDistance(source[first], source[last], source[i]);
            if (distance > maxDistance)
            {
                maxDistance = distance;
                farthest = i;
            }
        }
        // A point is kept and the range split only above the tolerance. With tolerance 1, the
        // point (5, 3) on the chord (0, 0)–(10, 0) lies 3 away, so it is kept and both halves are
        // recursed; a point 0.5 away would be dropped.
        if (maxDistance > tolerance && farthest != 0)
        {
            keptIndices.Add(farthest);
            PathSimplifier.SimplifySection(source, first, farthest, tolerance, ref keptIndices);
            PathSimplifier.SimplifySection(source, farthest, last, tolerance, ref keptIndices);
        }
    }
    /// <summary>
    /// Twice the triangle's shoelace area divided by the base length gives the height. For the line
    /// (0, 0)–(10, 0) and the point (5, 3), an area of 15 and a base of 10 give 3.
    /// </summary>
    public static double PerpendicularDistance(PathSimplifier.PathPoint lineStart, PathSimplifier.PathPoint lineEnd, PathSimplifier.PathPoint point)
    {
        double area = Math.Abs(0.5 * (lineStart.X() * lineEnd.Y() + lineEnd.X() * point.Y() + point.X() * lineStart.Y() - lineEnd.X() * lineStart.Y() - point.X() * lineEnd.Y() - lineStart.X() * point.Y()));
        double baseLength = Math.Sqrt(Math.Pow(lineStart.X() - lineEnd.X(), 2.0) + Math.Pow(lineStart.Y() - lineEnd.Y(), 2.0));
        return area / baseLength * 2.0;
    }
}
