using System;

/// <summary>
/// Point whose coordinates are 16.16 fixed-point values, so 65536 stands for 1.0. It is mutable:
/// Set (from two values or a point), Add, Subtract and Transform change this
/// instance and return it for chaining.
/// </summary>
public sealed class FixedPoint {
    /// X coordinate.
    public int X;
    /// Y coordinate.
    public int Y;
    /// The origin point (0,0).
    public static readonly FixedPoint Zero;
    /// Undefined point.
    public static readonly FixedPoint Invalid;
    public FixedPoint() {
    }
    /// Creates a new point that is a copy of the passed point.
    public FixedPoint(FixedPoint point) {
        X = point.X;
        this.Y = point.Y;
    }
    public FixedPoint(int x, int y) {
        X = x;
        this.Y = y;
    }
    static FixedPoint() {
        Zero = new FixedPoint(0, 0);
        // Sentinel for "no point". It is compared by value, so any point that reaches these
        // coordinates also counts as invalid.
        Invalid = new FixedPoint(-2147483647, -2147483647);
    }
    /// Checks whether the point is the undefined point.
    /// True if the point equals the undefined point, otherwise false.
    public static bool IsInvalid(FixedPoint point) {
        // Invalid is never null, so a null argument makes Equals return false.
        return Invalid.Equals(point);
    }
    /// Assigns the point an exact copy of the other passed point.
    /// Returns the base, assigned point.
    public FixedPoint Set(FixedPoint point) {
        X = point.X;
        this.Y = point.Y;
        return this;
    }
    public FixedPoint Set(int x, int y) {
        X = x;
        this.Y = y;
        return this;
    }
    /// Applies a transform to the point.
    /// Returns the base, transformed point.
    public FixedPoint Transform(AffineMatrix matrix) {
        // Products are widened to long before the shift so that two 16.16 values can multiply
        // without overflow. Shifting right by 16 brings the result back to 16.16 before the
        // offset is added.
        int newX = (int)(((long)X * matrix.ScaleX) + ((long)this.Y * matrix.ShearX) >> 16) + matrix.OffsetX;
        int newY = (int)(((long)this.Y * matrix.ScaleY) + ((long)X * matrix.ShearY) >> 16) + matrix.OffsetY;
        // Both results are computed before either field is written, because newY still needs the
        // old X.
        X = newX;
        this.Y = newY;
        return this;
    }
    public static int Distance(FixedPoint a, FixedPoint b) {
        return FixedPoint.Hypot(a.X - b.X, a.Y - b.Y);
    }
    /// <summary>
    /// Takes fixed-point lengths and returns a fixed-point length. Two Newton steps refine the
    /// first estimate, so the result is close but not exact.
    /// </summary>
    public static int Hypot(int dx, int dy) {
        dx = FixedMath.Abs(dx);
        dy = FixedMath.Abs(dy);
        // This early return also covers (0,0), which would otherwise make the estimate zero and
        // divide by it.
        if (dx == 0) {
            return dy;
        }
        if (dy == 0) {
            return dx;
        }
        long sumSquares = ((long)dx * dx >> 16) + ((long)dy * dy >> 16);
        // First guess: the larger side plus half the smaller one. For dx=3.0 and dy=4.0 this gives
        // 5.5, and the two Newton steps bring it to about 5.0.
        long estimate = dx + dy - (FixedMath.Min(dx, dy) >> 1);
        // Newton step for a square root, x = (x + S/x) / 2. S is shifted up by 16 so that the
        // quotient stays in 16.16.
        estimate = estimate + (sumSquares << 16) / estimate >> 1;
        estimate = estimate + (sumSquares << 16) / estimate >> 1;
        return (int)estimate;
    }
    /// Adds to each coordinate the specified x and y values in the point passed.
    /// The freshly added point.
    public FixedPoint Add(FixedPoint point) {
        Set((X + point.X), (this.Y + point.Y));
        return this;
    }
    /// Subtracts each coordinate (this.X - p.X, this.Y - p.Y) of the passed point to the base point.
    /// The fresh subtracted point.
    public FixedPoint Subtract(FixedPoint point) {
        Set((X - point.X), (this.Y - point.Y));
        return this;
    }
    /// Compares the values of the passed object to those of the current point.
    /// true if all of the x and y values of point are equal to this, otherwise false.
    public override bool Equals(object obj) {
        FixedPoint other = obj as FixedPoint;
        return other != null && (X == other.X && this.Y == other.Y);
    }
    public override string ToString() {
        return StringTable.Get(746939545) + new FixedNumber(X) + StringTable.Get(746935706) + new FixedNumber(this.Y) + StringTable.Get(746935698);
    }
    public override int GetHashCode() {
        // Stays on reference identity, so two equal points can hash differently. Equal points must
        // not be relied on to match as dictionary or set keys.
        return base.GetHashCode();
    }
}
