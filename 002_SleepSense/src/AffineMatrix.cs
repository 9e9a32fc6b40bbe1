using System;

/// <summary>
/// 2×3 affine matrix in 16.16 fixed point, as FixedPoint.Transform applies it:
/// x' = (x·ScaleX + y·ShearX)>>16 + OffsetX, y' = (y·ScaleY + x·ShearY)>>16 + OffsetY.
/// Translate, rotate and concatenate apply the new step after the transform already held.
/// </summary>
public sealed class AffineMatrix
{
    /// <summary>X scale.</summary>
    public int ScaleX;
    /// <summary>Y share of x'.</summary>
    public int ShearX;
    /// <summary>X translation.</summary>
    public int OffsetX;
    /// <summary>Y scale.</summary>
    public int ScaleY;
    /// <summary>X share of y'.</summary>
    public int ShearY;
    /// <summary>Y translation.</summary>
    public int OffsetY;

    /// <summary>
    /// Identity.
    /// </summary>
    public AffineMatrix()
    {
        this.ScaleX = 65536;
        this.ScaleY = 65536;
    }

    public AffineMatrix(AffineMatrix matrix)
    {
        this.ScaleX = matrix.ScaleX;
        this.ShearX = matrix.ShearX;
        this.OffsetX = matrix.OffsetX;
        this.ScaleY = matrix.ScaleY;
        this.ShearY = matrix.ShearY;
        this.OffsetY = matrix.OffsetY;
    }

    /// <summary>
    /// The two scales come first, then the two shares, then the translation.
    /// </summary>
    public AffineMatrix(int scaleX, int scaleY, int shearY, int shearX, int offsetX, int offsetY)
    {
        this.ScaleX = scaleX;
        this.ScaleY = scaleY;
        this.ShearY = shearY;
        this.ShearX = shearX;
        this.OffsetX = offsetX;
        this.OffsetY = offsetY;
    }

    /// <summary>
    /// Moves by (tx, ty) after the current transform.
    /// </summary>
    public void Translate(int tx, int ty)
    {
        this.OffsetX += tx;
        this.OffsetY += ty;
    }

    /// <summary>
    /// Rotates by a fixed-point angle in radians after the current transform.
    /// </summary>
    public void Rotate(int angle)
    {
        int cos = FixedMath.Cos(angle);
        int sin = FixedMath.Sin(angle);
        this.Concatenate(new AffineMatrix(cos, cos, sin, -sin, 0, 0));
    }

    /// <summary>
    /// Concatenates: the result applies this transform first and then matrix.
    /// </summary>
    public void Concatenate(AffineMatrix matrix)
    {
        long scaleX = ((long)matrix.ScaleX * this.ScaleX + (long)matrix.ShearX * this.ShearY) >> 16;
        long shearX = ((long)matrix.ScaleX * this.ShearX + (long)matrix.ShearX * this.ScaleY) >> 16;
        long offsetX = (((long)matrix.ScaleX * this.OffsetX + (long)matrix.ShearX * this.OffsetY) >> 16) + matrix.OffsetX;
        long shearY = ((long)matrix.ShearY * this.ScaleX + (long)matrix.ScaleY * this.ShearY) >> 16;
        long scaleY = ((long)matrix.ShearY * this.ShearX + (long)matrix.ScaleY * this.ScaleY) >> 16;
        long offsetY = (((long)matrix.ShearY * this.OffsetX + (long)matrix.ScaleY * this.OffsetY) >> 16) + matrix.OffsetY;
        this.ScaleX = (int)scaleX;
        this.ShearX = (int)shearX;
        this.OffsetX = (int)offsetX;
        this.ShearY = (int)shearY;
        this.ScaleY = (int)scaleY;
        this.OffsetY = (int)offsetY;
    }

    /// <summary>
    /// Inverts the matrix in place. A singular matrix is left unchanged.
    /// </summary>
    public void Invert()
    {
        double a = this.ScaleX / 65536.0;
        double c = this.ShearX / 65536.0;
        double b = this.ShearY / 65536.0;
        double dd = this.ScaleY / 65536.0;
        double tx = this.OffsetX / 65536.0;
        double ty = this.OffsetY / 65536.0;
        double determinant = a * dd - c * b;
        if (determinant == 0)
        {
            return;
        }
        double ia = dd / determinant;
        double ic = -c / determinant;
        double ib = -b / determinant;
        double id = a / determinant;
        this.ScaleX = (int)Math.Round(ia * 65536.0);
        this.ShearX = (int)Math.Round(ic * 65536.0);
        this.ShearY = (int)Math.Round(ib * 65536.0);
        this.ScaleY = (int)Math.Round(id * 65536.0);
        this.OffsetX = (int)Math.Round(-(ia * tx + ic * ty) * 65536.0);
        this.OffsetY = (int)Math.Round(-(ib * tx + id * ty) * 65536.0);
    }
}
