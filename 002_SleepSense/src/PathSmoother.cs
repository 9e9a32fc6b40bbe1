/// <summary>
/// Базовый класс для построения пути из сплайнов
/// </summary>
public class PathSmoother : IPathVisitor
{
    /// <summary>
    /// Признак начатого пути
    /// </summary>
    protected bool started = false;
    /// <summary>
    /// Начальная точка пути
    /// </summary>
    protected FixedPoint startPoint = new FixedPoint();
    /// <summary>
    /// Текущая точка пути
    /// </summary>
    protected FixedPoint currentPoint = new FixedPoint();
    /// <summary>
    /// Конструктор по умолчанию
    /// </summary>
    public PathSmoother()
    {
    }
    /// <summary>
    /// Возвращает текущую точку
    /// </summary>
    public virtual FixedPoint GetCurrentPoint()
    {
        return this.currentPoint;
    }
    /// <summary>
    /// Возвращает начальную точку
    /// </summary>
    public virtual FixedPoint GetStartPoint()
    {
        return this.startPoint;
    }
    /// <summary>
    /// Сбрасывает признак начатого пути
    /// </summary>
    public virtual void Begin()
    {
        this.started = false;
    }
    public virtual void End()
    {
    }
    /// <summary>
    /// Начинает путь в точке
    /// </summary>
    public virtual void MoveTo(FixedPoint point)
    {
        // started is set but never cleared here; points are overwritten on every call, so a new
        // move always replaces the start.
        if (!this.started)
        {
            this.started = true;
        }
        // Both the start and the current point are copied from the argument, so later changes to
        // it do not affect the path.
        this.startPoint.Set(point);
        this.currentPoint.Set(point);
    }
    /// <summary>
    /// Продолжает путь до точки
    /// </summary>
    public virtual void LineTo(FixedPoint point)
    {
        this.currentPoint.Set(point);
    }
    /// <summary>
    /// Создание сплайна второго порядка с управляющей точкой control до точки end, из 24 отрезков
    /// </summary>
    public virtual void QuadTo(FixedPoint control, FixedPoint end)
    {
        FixedPoint point = new FixedPoint(this.currentPoint);
        // With 24 steps, h is 1/24 and h squared is 1/576; this is the quadratic's second
        // difference halved, used in forward differencing.
        FixedPoint curvature = new FixedPoint((this.currentPoint.X - control.X * 2 + end.X) / 576, (this.currentPoint.Y - control.Y * 2 + end.Y) / 576);
        FixedPoint delta2 = new FixedPoint(curvature.X * 2, curvature.Y * 2);
        // First forward difference at t = 0: 2 * (control - current) * h plus the h squared term.
        FixedPoint delta = new FixedPoint(curvature.X + (control.X - this.currentPoint.X) * 2 / 24, curvature.Y + (control.Y - this.currentPoint.Y) * 2 / 24);
        // 23 stepped points are emitted and the 24th goes exactly to end, so accumulated rounding
        // in fixed-point steps never leaves the curve short of its endpoint.
        for (int i = 0; i < 23; i++)
        {
            point.Add(delta);
            delta.Add(delta2);
            this.LineTo(point);
        }
        this.LineTo(end);
    }
    /// <summary>
    /// Создание сплайна третьего порядка с управляющими точками control1, control2 до точки end, из 24 отрезков
    /// </summary>
    public virtual void CubicTo(FixedPoint control1, FixedPoint control2, FixedPoint end)
    {
        // second and third are the cubic's t squared and t cubed coefficients scaled, divided
        // below by 576 = 24 squared and 13824 = 24 cubed.
        FixedPoint second = new FixedPoint(this.currentPoint.X - control1.X * 2 + control2.X, this.currentPoint.Y - control1.Y * 2 + control2.Y);
        FixedPoint third = new FixedPoint((control1.X - control2.X) * 3 - this.currentPoint.X + end.X, (control1.Y - control2.Y) * 3 - this.currentPoint.Y + end.Y);
        FixedPoint point = new FixedPoint(this.currentPoint);
        // Integer divisions happen separately per term, so small coefficients can round to zero
        // and flatten short curves.
        FixedPoint delta = new FixedPoint((control1.X - this.currentPoint.X) * 3 / 24 + second.X * 3 / 576 + third.X / 13824, (control1.Y - this.currentPoint.Y) * 3 / 24 + second.Y * 3 / 576 + third.Y / 13824);
        FixedPoint delta2 = new FixedPoint(second.X * 6 / 576 + third.X * 6 / 13824, second.Y * 6 / 576 + third.Y * 6 / 13824);
        FixedPoint delta3 = new FixedPoint(third.X * 6 / 13824, third.Y * 6 / 13824);
        for (int i = 0; i < 23; i++)
        {
            point.Add(delta);
            delta.Add(delta2);
            delta2.Add(delta3);
            this.LineTo(point);
        }
        this.LineTo(end);
    }
    /// <summary>
    /// Замыкает путь, возвращаясь в начальную точку
    /// </summary>
    public virtual void ClosePath()
    {
        // Closing draws a line back to the start point and then clears started.
        this.LineTo(this.startPoint);
        this.started = false;
    }
}
