/// <summary>
/// Indexes of SetWindowLong: GWL_WNDPROC.
/// </summary>
public enum WindowLongIndex
{
    WndProc = -4
}
