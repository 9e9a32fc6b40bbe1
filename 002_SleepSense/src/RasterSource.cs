using System.Runtime.CompilerServices;

public abstract class RasterSource
{
    protected AffineMatrix paintTransform;
    protected AffineMatrix deviceTransform;
	protected AffineMatrix deviceToPaint;
	public abstract bool IsOpaque();
	public abstract void FillScanline(int x, int y, int[] colors, int count);
	protected RasterSource()
	{
	}
	public AffineMatrix GetTransform()
	{
		return this.paintTransform;
	}
	public void SetTransform(AffineMatrix matrix)
	{
		this.paintTransform = new AffineMatrix(matrix);
        // Stored matrices are copies, then adjusted by Invert, so the caller's matrix is untouched.
        this.paintTransform.Invert();
	}
	public AffineMatrix GetDeviceTransform()
	{
		return this.deviceTransform;
	}
	public void SetDeviceTransform(AffineMatrix matrix)
	{
		this.deviceTransform = new AffineMatrix(matrix);
		this.deviceTransform.Invert();
		// The combined matrix is recomputed only here, so set the paint transform before the
		// device transform.
		this.deviceToPaint = new AffineMatrix(this.deviceTransform);
		if (this.paintTransform != null)
		{
            this.deviceToPaint.Concatenate(this.paintTransform);
		}
	}
	public void AddTransform(AffineMatrix matrix)
	{
		AffineMatrix copy = new AffineMatrix(matrix);
		copy.Invert();
		// The first added matrix becomes the paint transform; later ones are combined into it.
		if (this.paintTransform == null)
		{
			this.paintTransform = copy;
			return;
		}
        this.paintTransform.Concatenate(copy);
	}
}
