using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace EvreRex
{
	/// <summary>
	/// Drawing helpers of the wheel: blending a bitmap with a given opacity, and filling the
	/// wheel's window with the colour key that is later drawn as transparent.
	/// </summary>
	public static class ImageDrawing
	{
		/// <summary>
		/// Draws image at (x, y) at its own size with the given opacity (0 clear, 255 opaque).
		/// </summary>
		public static void DrawTransparentImage( Graphics g, Image image, byte alpha, int x, int y )
		{
			ColorMatrix matrix = new ColorMatrix();
			matrix.Matrix33 = alpha / 255F;
			using( ImageAttributes attributes = new ImageAttributes() )
			{
				attributes.SetColorMatrix( matrix );
				g.DrawImage( image, new Rectangle( x, y, image.Width, image.Height ), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes );
			}
		}

		/// <summary>
		/// Fills window with keyColor and outlines it with pen; the corners are rounded with arcs
		/// of cornerSize (square corners when it is empty). Drawn without anti-aliasing, so every
		/// pixel has exactly the key colour.
		/// </summary>
		public static void FillTransparentRectangle( Graphics g, Pen pen, Color keyColor, Rectangle window, Size cornerSize )
		{
			SmoothingMode oldMode = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.None;
			if( cornerSize.Width <= 0 || cornerSize.Height <= 0 )
			{
				g.FillRectangle( BrushFactory.GetSolidBrush( keyColor ), window );
				g.DrawRectangle( pen, window );
			}
			else
			{
				using( GraphicsPath path = new GraphicsPath() )
				{
					int w = cornerSize.Width;
					int h = cornerSize.Height;
					path.AddArc( window.X, window.Y, w, h, 180, 90 );
					path.AddArc( window.Right - w, window.Y, w, h, 270, 90 );
					path.AddArc( window.Right - w, window.Bottom - h, w, h, 0, 90 );
					path.AddArc( window.X, window.Bottom - h, w, h, 90, 90 );
					path.CloseFigure();
					g.FillPath( BrushFactory.GetSolidBrush( keyColor ), path );
					g.DrawPath( pen, path );
				}
			}
			g.SmoothingMode = oldMode;
		}
	}
}
