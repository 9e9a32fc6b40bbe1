/// <summary>
/// Receives a GeometryPath's figures in order when the path is replayed.
/// </summary>
public interface IPathVisitor
{
    void Begin();
    void MoveTo(FixedPoint point);
    void LineTo(FixedPoint point);
    void QuadTo(FixedPoint control, FixedPoint end);
    void CubicTo(FixedPoint control1, FixedPoint control2, FixedPoint end);
    void ClosePath();
    void End();
}
