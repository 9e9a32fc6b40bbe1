using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvreRex
{
	/// <summary>
	/// One drum of an iWheel: holds the items, the drum width and the scroll position, draws the
	/// background and the visible items (each through DrawItem) and scrolls when dragged with the
	/// mouse or spun by the wheel. The items repeat around the drum, so scrolling past the last item
	/// comes back to the first.
	/// </summary>
	public abstract class Cylinder
	{
		#region Fields

		/// <summary>
		/// DPI of the screen divided by 96; set by iWheel, it scales the drum width.
		/// </summary>
		public static SizeF screenDPI = new SizeF( 1F, 1F );

		/// <summary>
		/// The items of the drum; any objects, drawn by DrawItem.
		/// </summary>
		protected object[] m_Data;

		/// <summary>
		/// The collection this drum belongs to; it passes changes on to the wheel.
		/// </summary>
		internal CylinderCollection m_Owner;

		// Width in pixels at 96 DPI.
		private int m_Width = 60;

		// Scroll position in items: 2.0 puts item 2 in the middle of the cursor band, 2.5 is half
		// way to item 3.
		private float m_Position;

		// Height of one item from the last drawing; the cursor band is one item high.
		private float m_ItemHeight;

		private bool m_Dragging;
		private int m_LastY;

		#endregion

		/// <summary>
		/// Constructs an empty drum.
		/// </summary>
		protected Cylinder()
		{
			// The default wheel (170 pixels less two margins of 10) until the first drawing
			// measures it.
			m_ItemHeight = 150F / WheelConstants.GapDenominator * screenDPI.Height;
		}

		#region Properties

		/// <summary>
		/// Gets or sets the items of the drum.
		/// </summary>
		public object[] Data
		{
			get { return m_Data; }
			set { SetData( value ); }
		}

		/// <summary>
		/// Gets the drum width in screen pixels; sets it in pixels at 96 DPI.
		/// </summary>
		public int Width
		{
			get { return (int)( m_Width * screenDPI.Width ); }
			set
			{
				if( m_Width != value )
				{
					m_Width = value;
					OnChanged( CylinderChangeType.DimensionsChanged );
				}
			}
		}

		/// <summary>
		/// Gets the index of the item in the cursor band, or -1 when the drum has no items.
		/// </summary>
		public int SelectedIndex
		{
			get
			{
				int count = ItemCount();
				if( count == 0 )
				{
					return -1;
				}
				int index = (int)Math.Round( m_Position ) % count;
				return index < 0 ? index + count : index;
			}
		}

		#endregion

		#region Data and notification

		/// <summary>
		/// Replaces the items and tells the wheel.
		/// </summary>
		protected void SetData( object[] data )
		{
			m_Data = data;
			OnChanged( CylinderChangeType.ContentChanged );
		}

		/// <summary>
		/// Tells the owning collection, which raises ListChanged with this drum's index.
		/// </summary>
		protected void OnChanged( CylinderChangeType change )
		{
			if( m_Owner != null )
			{
				m_Owner.OnCylinderChanged( this, change );
			}
		}

		private int ItemCount()
		{
			return m_Data == null ? 0 : m_Data.Length;
		}

		// Keeps the position within one turn of the drum.
		private float wrap( float position )
		{
			int count = ItemCount();
			if( count == 0 )
			{
				return 0F;
			}
			position = position % count;
			return position < 0 ? position + count : position;
		}

		#endregion

		#region Scrolling

		/// <summary>
		/// Puts the item with the given index in the cursor band. Does not repaint: the spinning
		/// wheel repaints after each step.
		/// </summary>
		public void ScrollTo( int landingPosition )
		{
			m_Position = wrap( landingPosition );
		}

		/// <summary>
		/// Moves the drum by the given number of pixels (positive brings the following items up).
		/// Does not repaint: the spinning wheel repaints after each step.
		/// </summary>
		public void ScrollBy( int velocity )
		{
			m_Position = wrap( m_Position + velocity / m_ItemHeight );
		}

		/// <summary>
		/// Starts a drag at the given point of the wheel.
		/// </summary>
		public void OnMouseDown( int x, int y )
		{
			m_Dragging = true;
			m_LastY = y;
		}

		/// <summary>
		/// Moves the items with the mouse while dragging.
		/// </summary>
		public void OnMouseMove( int x, int y )
		{
			if( !m_Dragging || y == m_LastY )
			{
				return;
			}
			m_Position = wrap( m_Position - ( y - m_LastY ) / m_ItemHeight );
			m_LastY = y;
			OnChanged( CylinderChangeType.ContentChanged );
		}

		/// <summary>
		/// Ends the drag and snaps the nearest item into the cursor band.
		/// </summary>
		public void OnMouseUp( int x, int y )
		{
			if( !m_Dragging )
			{
				return;
			}
			OnMouseMove( x, y );
			m_Dragging = false;
			m_Position = wrap( (float)Math.Round( m_Position ) );
			OnChanged( CylinderChangeType.ContentChanged );
		}

		#endregion

		#region Drawing

		/// <summary>
		/// Paints the drum: light at the middle, darker towards the top and bottom edges.
		/// </summary>
		public void DrawBackground( Graphics g, Rectangle bounds )
		{
			Color edge = Color.FromArgb( 190, 190, 196 );
			Rectangle half = new Rectangle( bounds.X, bounds.Y, bounds.Width, bounds.Height / 2 );
			GradientPainter.FillRectangle( g, half, edge, Color.White, GradientPainter.GradientDirection.Vertical );
			half.Y = half.Bottom;
			half.Height = bounds.Bottom - half.Y;
			GradientPainter.FillRectangle( g, half, Color.White, edge, GradientPainter.GradientDirection.Vertical );
		}

		/// <summary>
		/// Draws the items visible in bounds through DrawItem, the selected one in the middle,
		/// clipped to bounds.
		/// </summary>
		public void DrawData( Graphics g, Rectangle bounds )
		{
			int count = ItemCount();
			if( count == 0 || bounds.Width <= 0 || bounds.Height <= 0 )
			{
				return;
			}
			m_ItemHeight = bounds.Height / (float)WheelConstants.GapDenominator;
			float position = m_Position;
			int first = (int)Math.Floor( position );
			float middle = bounds.Y + bounds.Height / 2F - m_ItemHeight / 2F;
			int rows = WheelConstants.GapDenominator / 2 + 1;

			Region oldClip = g.Clip;
			g.SetClip( bounds, CombineMode.Intersect );
			for( int k = -rows; k <= rows; k++ )
			{
				int index = ( ( first + k ) % count + count ) % count;
				float top = middle + ( first + k - position ) * m_ItemHeight;
				DrawItem( g, new RectangleF( bounds.X, top, bounds.Width, m_ItemHeight ), index );
			}
			g.Clip = oldClip;
			oldClip.Dispose();
		}

		/// <summary>
		/// Draws one item in its rectangle.
		/// </summary>
		/// <param name="aGraphics">Graphics environment in which draw.</param>
		/// <param name="aRectF">Rectangle of item.</param>
		/// <param name="aIndex">Index of item.</param>
		protected abstract void DrawItem( Graphics aGraphics, RectangleF aRectF, int aIndex );

		#endregion
	}
}
