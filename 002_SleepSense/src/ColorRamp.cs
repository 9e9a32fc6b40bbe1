/*
 * Supplies gradient colors for scanlines. SetStop records colors at positions in a 1024-entry
 * table, BuildColorTable interpolates every entry between and around the stops, and FillScanline
 * maps each device pixel back into the gradient's own space to pick a table entry. Mode 1 gives a
 * linear ramp along the rotated x axis; any other mode uses distance from the rectangle's center.
 * Stops should all be set before BuildColorTable runs, since until then only the stop entries
 * themselves hold colors.
 */
using System;

public sealed class ColorRamp : RasterSource
{
	/// <summary>
	/// Number of valid entries in stopPositions, which are kept in ascending order without repeats.
	/// </summary>
	private int stopCount;
	/// <summary>
	/// Length of the gradient along its direction in fixed point; table position 0 and 1023 lie at
	/// its two ends.
	/// </summary>
	private int gradientLength;
	private int position;
	private int positionStep;
	public ColorRamp(int x1, int y1, int x2, int y2, int angle) : this(x1, y1, x2, y2, angle, 1)
	{
	}
	private int gradientMode = 1;
	/// <summary>
	/// One color per gradient position, 0 to 1023.
	/// </summary>
	private int[] colorTable = new int[1024];
	private int[] stopPositions = new int[64];
	protected FixedRect bounds = new FixedRect();
	public ColorRamp(int x1, int y1, int x2, int y2, int angle, int mode)
	{
		// A zero width or height is widened to 1 so the divisions below never use zero.
		this.bounds.Set(x1, y1, (x2 == x1) ? (x1 + 1) : x2, (y2 == y1) ? (y1 + 1) : y2);
		this.paintTransform = new AffineMatrix();
		// Moves the rectangle's center to the origin, then rotates by -angle so the gradient runs
		// along x.
		this.paintTransform.Translate(-(x1 + x2) / 2, -(y1 + y2) / 2);
		this.paintTransform.Rotate(-angle);
		this.gradientMode = mode;
		int halfAngle = FixedMath.ArcSin(FixedMath.Divide(this.bounds.GetHeight(), (this.bounds.GetWidth() == 0) ? 1 : this.bounds.GetWidth()));
		int diagonal = FixedPoint.Hypot(this.bounds.GetHeight(), this.bounds.GetWidth());
		// The length is the diagonal times the larger of the two cosines, so it spans the
		// rectangle's corners as seen along the gradient direction.
		this.gradientLength = FixedMath.Multiply(diagonal, FixedMath.Max(FixedMath.Abs(FixedMath.Cos(angle - halfAngle)), FixedMath.Abs(FixedMath.Cos(angle + halfAngle))));
	}
	public override bool IsOpaque()
	{
		return false;
	}
	public void SetStop(int offset, int color)
	{
		// Turns a 16.16 offset into a table index: 32768 (0.5) becomes 512, and 65536 (1.0)
		// becomes 1024 and is clamped to 1023.
		offset >>= 6;
		offset = ((offset < 0) ? 0 : ((offset > 1023) ? 1023 : offset));
		// The position list grows by 16 slots when full.
		if (this.stopCount == this.stopPositions.Length)
		{
			int[] array = new int[this.stopCount + 16];
			Array.Copy(this.stopPositions, 0, array, 0, this.stopCount);
			this.stopPositions = array;
		}
		// The color is stored even when the offset repeats, so a repeated stop replaces the
		// earlier color.
		this.colorTable[offset] = color;
		int index = this.stopCount;
		// Walks back from the end to find where the new offset keeps the list sorted.
		while (index > 0)
		{
			if (offset >= this.stopPositions[index - 1])
			{
				break;
			}
			index--;
		}
		// Inserts the offset only when it is not already the entry before the insert point.
		if (index <= 0 || offset != this.stopPositions[index - 1])
		{
			if (index < this.stopCount)
			{
				Array.Copy(this.stopPositions, index, this.stopPositions, index + 1, this.stopCount - index);
			}
			this.stopPositions[index] = offset;
			this.stopCount++;
		}
	}
	public void BuildColorTable()
	{
		if (this.stopCount == 0)
		{
			return;
		}
		// Entries before the first stop take that stop's color.
		for (int i = 0; i < this.stopPositions[0]; i++)
		{
			this.colorTable[i] = this.colorTable[this.stopPositions[0]];
		}
		for (int i = 1; i < this.stopCount; i++)
		{
			int previous = this.stopPositions[i - 1];
			int next = this.stopPositions[i];
			for (int j = previous + 1; j < next; j++)
			{
				// The weight grows from 0 toward 256 across the gap: with stops at 0 and 4, index
				// 2 gets weight 256·2/4 = 128, an even mix.
				this.colorTable[j] = ColorRamp.BlendColors(this.colorTable[previous], this.colorTable[next], 256 * (j - previous) / (next - previous));
			}
		}
		// Entries from the last stop to the end take the last stop's color.
		for (int i = this.stopPositions[this.stopCount - 1]; i <= 1023; i++)
		{
			this.colorTable[i] = this.colorTable[this.stopPositions[this.stopCount - 1]];
		}
	}
	/// <summary>
	/// Mixes each ARGB channel separately as (from·(255−w) + to·w) &gt;&gt; 8 with w = weight &amp;
	/// 255; a channel from 0 to 255 at weight 128 gives 255·128 &gt;&gt; 8 = 127.
	/// </summary>
	public static int BlendColors(int from, int to, int weight)
	{
		int toWeight = weight & 255;
		int fromWeight = 255 - toWeight;
		int alpha = (from >> 24 & 255) * fromWeight + (to >> 24 & 255) * toWeight;
		int red = (from >> 16 & 255) * fromWeight + (to >> 16 & 255) * toWeight;
		int green = (from >> 8 & 255) * fromWeight + (to >> 8 & 255) * toWeight;
		int blue = (from & 255) * fromWeight + (to & 255) * toWeight;
		return alpha >> 8 << 24 | red >> 8 << 16 | green >> 8 << 8 | blue >> 8;
	}
	public override void FillScanline(int x, int y, int[] colors, int count)
	{
		int index;
		// Pixel coordinates become 16.16 fixed point, and the span end lies count pixels to the
		// right.
		FixedPoint start = new FixedPoint(x << 16, y << 16);
		FixedPoint end = null;
		if (count > 1)
		{
			end = new FixedPoint(start.X + 65536 * count, start.Y);
		}
		if (this.deviceToPaint != null)
		{
			// Both ends move into gradient space, so only two points are transformed per span.
			start.Transform(this.deviceToPaint);
			if (count > 1)
			{
				end.Transform(this.deviceToPaint);
			}
		}
		if (this.gradientMode == 1)
		{
			// Shifting by half the length puts the center at table position 512.
			int offset = start.X + this.gradientLength / 2;
			// Shifting left by 26 scales to 1024 table steps in 16.16: a point at the center gives
			// offset length/2, position 2^25 and index 512.
			this.position = (int)(((long)offset << 26) / this.gradientLength);
			if (count > 1)
			{
				// Total position change across the span; it is spread over the pixels below.
				this.positionStep = (int)(((long)(end.X - start.X) << 26) / this.gradientLength);
			}
			index = this.position >> 16;
			// Per-pixel change in table-index units, stepped as a float so it does not lose its
			// fraction.
			float step = this.positionStep / (float)count / 65536f;
			float current = index;
			for (int i = 0; i < count; i++)
			{
				index = (int)current;
				colors[i] = this.colorTable[((index < 0) ? 0 : ((index > 1023) ? 1023 : index))];
				current += step;
			}
			return;
		}
		// Radial mode divides the distance from center by half the length; at that distance the
		// position is 65536, index 1024, clamped to 1023.
		this.position = FixedMath.Divide(FixedPoint.Hypot(start.X, start.Y), this.gradientLength >> 1);
		index = this.position >> 6;
		colors[0] = this.colorTable[((index < 0) ? 0 : ((index > 1023) ? 1023 : index))];
		if (count > 1)
		{
			// Steps linearly between the transformed ends, so each pixel needs no matrix
			// transform.
			int stepX = (end.X - start.X) / count;
			int stepY = (end.Y - start.Y) / count;
			int pointX = start.X + stepX;
			int pointY = start.Y + stepY;
			for (int j = 1; j < count; j++)
			{
				this.position = FixedMath.Divide(FixedPoint.Hypot(pointX, pointY), this.gradientLength >> 1);
				index = this.position >> 6;
				colors[j] = this.colorTable[((index < 0) ? 0 : ((index > 1023) ? 1023 : index))];
				pointX += stepX;
				pointY += stepY;
			}
		}
	}
}
