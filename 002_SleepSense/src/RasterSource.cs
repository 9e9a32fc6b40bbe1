using System.Runtime.CompilerServices;

public abstract class RasterSource
{
    protected AffineMatrix startRegion;
    protected AffineMatrix endRegion;
	protected AffineMatrix deltaRegion;
	public abstract bool IsOpaque();
	public abstract void FillScanline(int x, int y, int[] colors, int count);
	protected RasterSource()
	{
	}
	public AffineMatrix GetTransform()
	{
		return this.startRegion;
	}
	public void SetTransform(AffineMatrix matrix)
	{
		this.startRegion = new AffineMatrix(matrix);
        // Stored matrices are copies, then adjusted by nl, so the caller's matrix is untouched.
        this.startRegion.nl();
	}
	public AffineMatrix GetEnd()
	{
		return this.endRegion;
	}
	public void SetEnd(AffineMatrix matrix)
	{
		this.endRegion = new AffineMatrix(matrix);
		this.endRegion.nl();
		// The delta matrix combines end with start and is recomputed only here, so set start
		// before end.
		this.deltaRegion = new AffineMatrix(this.endRegion);
		if (this.startRegion != null)
		{
            this.deltaRegion.bo(this.startRegion);
		}
	}
	public void AddRegion(AffineMatrix matrix)
	{
		AffineMatrix copy = new AffineMatrix(matrix);
		copy.nl();
		// The first added matrix becomes the start; later ones are combined into it.
		if (this.startRegion == null)
		{
			this.startRegion = copy;
			return;
		}
        this.startRegion.bo(copy);
	}
}
