using System;

/// <summary>
/// 2×3 affine matrix in 16.16 fixed point, as FixedPoint.Transform applies it:
/// x' = (x·bl + y·d)>>16 + e, y' = (y·bm + x·bn)>>16 + f. Translate, rotate and concatenate apply
/// the new step after the transform already held.
/// </summary>
public sealed class AffineMatrix
{
    /// <summary>X scale.</summary>
    public int bl;
    /// <summary>Y share of x'.</summary>
    public int d;
    /// <summary>X translation.</summary>
    public int e;
    /// <summary>Y scale.</summary>
    public int bm;
    /// <summary>X share of y'.</summary>
    public int bn;
    /// <summary>Y translation.</summary>
    public int f;

    /// <summary>
    /// Identity.
    /// </summary>
    public AffineMatrix()
    {
        this.bl = 65536;
        this.bm = 65536;
    }

    public AffineMatrix(AffineMatrix matrix)
    {
        this.bl = matrix.bl;
        this.d = matrix.d;
        this.e = matrix.e;
        this.bm = matrix.bm;
        this.bn = matrix.bn;
        this.f = matrix.f;
    }

    /// <summary>
    /// The two scales come first, then the two shares, then the translation.
    /// </summary>
    public AffineMatrix(int bl, int bm, int bn, int d, int e, int f)
    {
        this.bl = bl;
        this.bm = bm;
        this.bn = bn;
        this.d = d;
        this.e = e;
        this.f = f;
    }

    /// <summary>
    /// Moves by (tx, ty) after the current transform.
    /// </summary>
    public void b(int tx, int ty)
    {
        this.e += tx;
        this.f += ty;
    }

    /// <summary>
    /// Rotates by a fixed-point angle in radians after the current transform.
    /// </summary>
    public void bo(int angle)
    {
        int cos = FixedMath.Cos(angle);
        int sin = FixedMath.Sin(angle);
        this.bo(new AffineMatrix(cos, cos, sin, -sin, 0, 0));
    }

    /// <summary>
    /// Concatenates: the result applies this transform first and then matrix.
    /// </summary>
    public void bo(AffineMatrix matrix)
    {
        long bl = ((long)matrix.bl * this.bl + (long)matrix.d * this.bn) >> 16;
        long d = ((long)matrix.bl * this.d + (long)matrix.d * this.bm) >> 16;
        long e = (((long)matrix.bl * this.e + (long)matrix.d * this.f) >> 16) + matrix.e;
        long bn = ((long)matrix.bn * this.bl + (long)matrix.bm * this.bn) >> 16;
        long bm = ((long)matrix.bn * this.d + (long)matrix.bm * this.bm) >> 16;
        long f = (((long)matrix.bn * this.e + (long)matrix.bm * this.f) >> 16) + matrix.f;
        this.bl = (int)bl;
        this.d = (int)d;
        this.e = (int)e;
        this.bn = (int)bn;
        this.bm = (int)bm;
        this.f = (int)f;
    }

    /// <summary>
    /// Inverts the matrix in place. A singular matrix is left unchanged.
    /// </summary>
    public void nl()
    {
        double a = this.bl / 65536.0;
        double c = this.d / 65536.0;
        double b = this.bn / 65536.0;
        double dd = this.bm / 65536.0;
        double tx = this.e / 65536.0;
        double ty = this.f / 65536.0;
        double determinant = a * dd - c * b;
        if (determinant == 0)
        {
            return;
        }
        double ia = dd / determinant;
        double ic = -c / determinant;
        double ib = -b / determinant;
        double id = a / determinant;
        this.bl = (int)Math.Round(ia * 65536.0);
        this.d = (int)Math.Round(ic * 65536.0);
        this.bn = (int)Math.Round(ib * 65536.0);
        this.bm = (int)Math.Round(id * 65536.0);
        this.e = (int)Math.Round(-(ia * tx + ic * ty) * 65536.0);
        this.f = (int)Math.Round(-(ib * tx + id * ty) * 65536.0);
    }
}
