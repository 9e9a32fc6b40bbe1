/// <summary>
/// Rectangle held by its corners in 16.16 fixed point.
/// </summary>
public sealed class FixedRect
{
    private int left;
    private int top;
    private int right;
    private int bottom;

    public FixedRect()
    {
    }

    /// <summary>
    /// Sets the corners: left, top, right, bottom.
    /// </summary>
    public void Set(int left, int top, int right, int bottom)
    {
        this.left = left;
        this.top = top;
        this.right = right;
        this.bottom = bottom;
    }

    /// <summary>Left.</summary>
    public int GetLeft()
    {
        return this.left;
    }

    /// <summary>Top.</summary>
    public int GetTop()
    {
        return this.top;
    }

    /// <summary>Right.</summary>
    public int GetRight()
    {
        return this.right;
    }

    /// <summary>Bottom.</summary>
    public int GetBottom()
    {
        return this.bottom;
    }

    /// <summary>Width.</summary>
    public int GetWidth()
    {
        return this.right - this.left;
    }

    /// <summary>Height.</summary>
    public int GetHeight()
    {
        return this.bottom - this.top;
    }
}
