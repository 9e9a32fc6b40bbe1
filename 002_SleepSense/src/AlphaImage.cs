/*
 * Keeps an image as a PixelBuffer holding the colour bits plus a parallel byte array holding one
 * alpha byte per pixel, indexed x + y * Width. The indexer splits a packed ARGB int between these
 * two stores and joins them again on read. GetBitmap converts only the buffer and caches the
 * result. Neither the indexer nor Fill sets IsDirty, so callers must set it after editing to get a
 * fresh bitmap.
 */
using System.Drawing;

/// <summary>
/// Изображение с отдельным каналом прозрачности
/// </summary>
public sealed class AlphaImage : ISurface
{
    private bool dirty;
    private PixelBuffer buffer;
    private byte[] alpha;
    private Bitmap bitmap;

    public AlphaImage(int width, int height) : this(new PixelBuffer(width, height))
    {
    }

    public AlphaImage(PixelBuffer buffer)
    {
        this.buffer = buffer;
        this.alpha = new byte[this.buffer.GetWidth() * this.buffer.GetHeight()];
    }

    public int Width
    {
        get
        {
            return this.buffer.GetWidth();
        }
    }

    public int Height
    {
        get
        {
            return this.buffer.GetHeight();
        }
    }

    public int this[int x, int y]
    {
        get
        {
            int color = this.alpha[x + y * this.Width];
            // The top byte comes from the alpha array and the low 24 bits from the buffer. For
            // example, alpha 0x80 and pixel 0x00FF0000 give 0x80FF0000, which is negative as an
            // int.
            color = color << 24 | this.buffer.GetPixel(x, y) & 16777215;
            return color;
        }
        set
        {
            // The shift is arithmetic, so & 255 drops the copied sign bits of negative colours.
            this.alpha[x + y * this.Width] = (byte)(value >> 24 & 255);
            this.buffer.SetPixel(x, y, value & 16777215);
        }
    }

    public bool IsDirty
    {
        get
        {
            return this.dirty;
        }
        set
        {
            this.dirty = value;
        }
    }

    public void Fill(int color)
    {
        byte alphaValue = (byte)(color >> 24 & 255);
        for (int index = 0; index < this.Width * this.Height; index++)
        {
            this.alpha[index] = alphaValue;
        }
        for (int x = 0; x < this.Width; x++)
        {
            for (int y = 0; y < this.Height; y++)
            {
                this.buffer.SetPixel(x, y, color);
            }
        }
    }

    public Bitmap GetBitmap()
    {
        // The bitmap is rebuilt on the first call and after IsDirty is set; otherwise the cached
        // object is returned.
        if (this.bitmap == null || this.dirty)
        {
            this.bitmap = this.buffer.ToBitmap();
            this.dirty = false;
        }
        return this.bitmap;
    }
}
