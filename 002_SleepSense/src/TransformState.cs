/// <summary>
/// Float-facing transform over a fixed-point AffineMatrix (Matrix); angles are in degrees.
/// </summary>
public sealed class TransformState
{
    /// <summary>
    /// Reset and Prepend combines put a new object here, while Append changes it in place, so a
    /// reference held to this field can stop following the state.
    /// </summary>
    public AffineMatrix Matrix = new AffineMatrix();

    public TransformState()
    {
    }

    public void Multiply(TransformState matrix)
    {
        this.Multiply(matrix, TransformOrder.Prepend);
    }

    public void Multiply(TransformState matrix, TransformOrder order)
    {
        this.Combine(new AffineMatrix(matrix.Matrix), order);
    }

    /// <summary>
    /// Back to identity.
    /// </summary>
    public void Reset()
    {
        // A fresh matrix is assigned rather than the old one being cleared, so whoever still holds
        // the previous Matrix keeps its values.
        this.Matrix = new AffineMatrix();
    }

    /// <summary>
    /// Rotates by angle degrees.
    /// </summary>
    public void Rotate(float angle, TransformOrder order)
    {
        AffineMatrix rotation = new AffineMatrix();
        rotation.Rotate(FixedMath.ToRadians(FixedNumber.FromFloat(angle)));
        this.Combine(rotation, order);
    }

    public void Scale(float sx, float sy, TransformOrder order)
    {
        this.Combine(new AffineMatrix(FixedNumber.FromFloat(sx), FixedNumber.FromFloat(sy), 0, 0, 0, 0), order);
    }

    public void Translate(float dx, float dy, TransformOrder order)
    {
        AffineMatrix translation = new AffineMatrix();
        translation.Translate(FixedNumber.FromFloat(dx), FixedNumber.FromFloat(dy));
        this.Combine(translation, order);
    }

    private void Combine(AffineMatrix step, TransformOrder order)
    {
        if (order == TransformOrder.Append)
        {
            // Append concatenates the step onto the held matrix itself; the step object is left as
            // it was.
            this.Matrix.Concatenate(step);
            return;
        }
        // Prepend concatenates the held matrix onto the step object, which then becomes Matrix, so
        // the step passed in is changed and kept rather than copied.
        step.Concatenate(this.Matrix);
        this.Matrix = step;
    }
}
