/*
 * Brush source that paints scanlines by sampling a pixel buffer, mapping each device pixel through
 * the optional deviceToPaint transform in 16.16 fixed point. The bounded constructor records an
 * offset and resizes the source to the bounds when the sizes differ. FillScanline steps across the
 * span, clamps each sample to the buffer edges and writes opaque ARGB, or 0 when the colour falls
 * inside colorKeyRange. Spans with count of 1 or less take a separate path that samples one pixel
 * without a step.
 */
using System.Drawing;

public class Sampler : RasterSource, BrushBase
{
	private int stepX;

	private int stepY;

	private int currentX;

	private int currentY;

	private int offsetX;

	private int offsetY;

	private PixelBuffer pixels;

	internal ColorRange colorKeyRange;

	public Sampler(PixelBuffer source)
	{
		// No offset: device pixel (0,0) samples buffer pixel (0,0).
		this.offsetX = (this.offsetY = 0);
		this.pixels = source;
	}

	public Sampler(PixelBuffer source, Rectangle bounds)
	{
		this.offsetX = bounds.Left;
		this.offsetY = bounds.Top;
		if (source.GetWidth() == bounds.Width && source.GetHeight() == bounds.Height)
		{
			this.pixels = source;
			return;
		}
		// The resized copy is sized to the bounds, so one sample step covers one bounds pixel.
		this.pixels = PixelBuffer.Resize(source, bounds.Width, bounds.Height);
	}

	public RasterSource AsRasterSource()
	{
		return this;
	}

	/// <summary>
	/// False because keyed colours become fully transparent pixels.
	/// </summary>
	public override bool IsOpaque()
	{
		return false;
	}

	public override void FillScanline(int x, int y, int[] buffer, int count)
	{
		// Shifting by 16 gives 16.16 fixed point; for example x = 3 becomes 196608.
		FixedPoint start = new FixedPoint(x << 16, y << 16);
		int width = this.pixels.GetWidth();
		int height = this.pixels.GetHeight();
		if (count > 1)
		{
			// The end point lies count pixels to the right; after any transform through
			// deviceToPaint, dividing by count gives the per-pixel step.
			FixedPoint end = new FixedPoint(start.X + 65536 * count, start.Y);
			if (deviceToPaint != null)
			{
				start.Transform(deviceToPaint);
				end.Transform(deviceToPaint);
			}
			// Without a transform and count = 4, end.X - start.X is 262144, giving a step of
			// 65536, exactly one source pixel per device pixel.
			this.stepX = (end.X - start.X) / count;
			this.stepY = (end.Y - start.Y) / count;
			this.currentX = start.X;
			this.currentY = start.Y;
			for (int i = 0; i < count; i++)
			{
				// Shifting right by 16 drops the fraction, and subtracting the offset maps
				// bounds.Left to column 0.
				int column = (this.currentX >> 16) - this.offsetX;
				int row = (this.currentY >> 16) - this.offsetY;
				// Out-of-range samples take the edge pixel: column -2 becomes 0, and width + 5
				// becomes width - 1.
				column = ((column < 0) ? 0 : ((column >= width) ? (width - 1) : column));
				row = ((row < 0) ? 0 : ((row >= height) ? (height - 1) : row));
				Color color = this.pixels.GetColor(column, row);
				// The mask removes alpha so the key range is compared against RGB only.
				int rgb = color.ToArgb() & 16777215;
				if (this.colorKeyRange != null && this.colorKeyRange.Low <= rgb && this.colorKeyRange.High >= rgb)
				{
					// Zero is transparent black, letting keyed colours show through.
					buffer[i] = 0;
				}
				else
				{
					// ORing with -16777216 sets alpha to 255.
					buffer[i] = (rgb | -16777216);
				}
				this.currentX += this.stepX;
				this.currentY += this.stepY;
			}
			return;
		}
		// This path writes buffer[0] even when count is 0, and it leaves stepX and stepY as they
		// were.
		if (deviceToPaint != null)
		{
			start.Transform(deviceToPaint);
		}
		this.currentX = start.X;
		this.currentY = start.Y;
		int singleColumn = (this.currentX >> 16) - this.offsetX;
		int singleRow = (this.currentY >> 16) - this.offsetY;
		singleColumn = ((singleColumn < 0) ? 0 : ((singleColumn >= width) ? (width - 1) : singleColumn));
		singleRow = ((singleRow < 0) ? 0 : ((singleRow >= height) ? (height - 1) : singleRow));
		int singleRgb = this.pixels.GetColor(singleColumn, singleRow).ToArgb() & 16777215;
		if (this.colorKeyRange != null && this.colorKeyRange.Low <= singleRgb && this.colorKeyRange.High >= singleRgb)
		{
			buffer[0] = 0;
		}
		else
		{
			buffer[0] = (singleRgb | -16777216);
		}
	}
}
