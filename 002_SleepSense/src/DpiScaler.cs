using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Scales the layout's pixel sizes, drawn for a 192 DPI screen (the form's AutoScaleDimensions),
/// to the screen's DPI. Forms scale themselves from their AutoScaleDimensions; ScaleFactor is what
/// is still left to scale after that.
/// </summary>
internal static class DpiScaler
{
	private const float LayoutDpi = 192f;

	private static SizeF factor = SizeF.Empty;

	public static SizeF ScaleFactor(Control control)
	{
		ContainerControl container = control as ContainerControl;
		if (container == null || container.AutoScaleDimensions.IsEmpty)
		{
			return Factor();
		}
		return new SizeF(container.CurrentAutoScaleDimensions.Width / container.AutoScaleDimensions.Width, container.CurrentAutoScaleDimensions.Height / container.AutoScaleDimensions.Height);
	}

	private static SizeF Factor()
	{
		if (factor.IsEmpty)
		{
			using (Graphics graphics = Graphics.FromHwnd(System.IntPtr.Zero))
			{
				factor = new SizeF(graphics.DpiX / LayoutDpi, graphics.DpiY / LayoutDpi);
			}
		}
		return factor;
	}

	public static int ScaleX(int value)
	{
		return (int)(value * Factor().Width);
	}

	public static int ScaleY(int value)
	{
		return (int)(value * Factor().Height);
	}
}
