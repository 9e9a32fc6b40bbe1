using System.Drawing;

/// <summary>
/// Pixel target of the span renderer: ARGB pixels, a fill, and a bitmap rebuilt when flagged dirty.
/// </summary>
public interface ISurface
{
    int Width { get; }
    int Height { get; }
    int this[int x, int y] { get; set; }
    bool IsDirty { get; set; }
    void Fill(int color);
    Bitmap GetBitmap();
}
