using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

/// <summary>
/// Stands for the device's colour bitmap: one int per pixel, row-major. Its bitmap carries colour
/// only, every pixel opaque (AlphaImage keeps the alpha apart).
/// </summary>
public sealed class PixelBuffer
{
    private int width;
    private int height;
    private int[] pixels;

    public PixelBuffer(int width, int height)
    {
        this.width = width;
        this.height = height;
        this.pixels = new int[width * height];
    }

    /// <summary>Width.</summary>
    public int GetWidth()
    {
        return this.width;
    }

    /// <summary>Height.</summary>
    public int GetHeight()
    {
        return this.height;
    }

    /// <summary>The stored value at (x, y).</summary>
    public int GetPixel(int x, int y)
    {
        return this.pixels[x + y * this.width];
    }

    public void SetPixel(int x, int y, int color)
    {
        this.pixels[x + y * this.width] = color;
    }

    public Color GetColor(int x, int y)
    {
        return Color.FromArgb(this.pixels[x + y * this.width]);
    }

    /// <summary>A new bitmap of the colours.</summary>
    public Bitmap ToBitmap()
    {
        Bitmap bitmap = new Bitmap(this.width, this.height, PixelFormat.Format32bppArgb);
        int[] opaque = new int[this.pixels.Length];
        for (int index = 0; index < opaque.Length; index++)
        {
            opaque[index] = this.pixels[index] | -16777216;
        }
        BitmapData data = bitmap.LockBits(new Rectangle(0, 0, this.width, this.height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
        for (int y = 0; y < this.height; y++)
        {
            Marshal.Copy(opaque, y * this.width, data.Scan0 + y * data.Stride, this.width);
        }
        bitmap.UnlockBits(data);
        return bitmap;
    }

    /// <summary>A copy resized to width × height, nearest pixel.</summary>
    public static PixelBuffer Resize(PixelBuffer source, int width, int height)
    {
        PixelBuffer result = new PixelBuffer(width, height);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                result.SetPixel(x, y, source.GetPixel(x * source.width / width, y * source.height / height));
            }
        }
        return result;
    }
}
