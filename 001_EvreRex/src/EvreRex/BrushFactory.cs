using System.Collections.Generic;
using System.Drawing;

namespace EvreRex
{
	/// <summary>
	/// Hands out solid brushes and pens, one per colour (and width), kept for the life of the
	/// program; callers use them without disposing them.
	/// </summary>
	public static class BrushFactory
	{
		private static Dictionary<Color, Brush> brushes = new Dictionary<Color, Brush>();
		private static Dictionary<KeyValuePair<Color, float>, Pen> pens = new Dictionary<KeyValuePair<Color, float>, Pen>();

		public static Brush GetSolidBrush( Color color )
		{
			Brush brush;
			if( !brushes.TryGetValue( color, out brush ) )
			{
				brush = new SolidBrush( color );
				brushes.Add( color, brush );
			}
			return brush;
		}

		public static Pen GetPen( Color color, float width )
		{
			KeyValuePair<Color, float> key = new KeyValuePair<Color, float>( color, width );
			Pen pen;
			if( !pens.TryGetValue( key, out pen ) )
			{
				pen = new Pen( color, width );
				pens.Add( key, pen );
			}
			return pen;
		}
	}
}
