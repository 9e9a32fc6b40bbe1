/// <summary>
/// Float-facing transform over a fixed-point AffineMatrix (ml); angles are in degrees.
/// </summary>
public sealed class TransformState
{
    public AffineMatrix ml = new AffineMatrix();

    public TransformState()
    {
    }

    public void a(TransformState matrix)
    {
        this.a(matrix, TransformOrder.Prepend);
    }

    public void a(TransformState matrix, TransformOrder order)
    {
        this.Combine(new AffineMatrix(matrix.ml), order);
    }

    /// <summary>
    /// Back to identity.
    /// </summary>
    public void st()
    {
        this.ml = new AffineMatrix();
    }

    /// <summary>
    /// Rotates by angle degrees.
    /// </summary>
    public void a(float angle, TransformOrder order)
    {
        AffineMatrix rotation = new AffineMatrix();
        rotation.bo(FixedMath.ToRadians(FixedNumber.a(angle)));
        this.Combine(rotation, order);
    }

    public void a(float sx, float sy, TransformOrder order)
    {
        this.Combine(new AffineMatrix(FixedNumber.a(sx), FixedNumber.a(sy), 0, 0, 0, 0), order);
    }

    public void c(float dx, float dy, TransformOrder order)
    {
        AffineMatrix translation = new AffineMatrix();
        translation.b(FixedNumber.a(dx), FixedNumber.a(dy));
        this.Combine(translation, order);
    }

    private void Combine(AffineMatrix step, TransformOrder order)
    {
        if (order == TransformOrder.Append)
        {
            this.ml.bo(step);
            return;
        }
        step.bo(this.ml);
        this.ml = step;
    }
}
