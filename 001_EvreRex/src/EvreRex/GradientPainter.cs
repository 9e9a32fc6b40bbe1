using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvreRex
{
	/// <summary>
	/// Fills rectangles with a linear two-colour gradient.
	/// </summary>
	public static class GradientPainter
	{
		/// <summary>
		/// The direction the colour changes in.
		/// </summary>
		public enum GradientDirection
		{
			Vertical = 0,
			Horizontal = 1
		}

		/// <summary>
		/// Fills rect going from colour from (top or left) to colour to (bottom or right).
		/// An empty rectangle draws nothing.
		/// </summary>
		public static void FillRectangle( Graphics g, Rectangle rect, Color from, Color to, GradientDirection direction )
		{
			if( rect.Width <= 0 || rect.Height <= 0 )
			{
				return;
			}
			LinearGradientMode mode = direction == GradientDirection.Vertical ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal;
			using( LinearGradientBrush brush = new LinearGradientBrush( rect, from, to, mode ) )
			{
				g.FillRectangle( brush, rect );
			}
		}
	}
}
