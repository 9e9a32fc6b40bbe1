using System.Drawing;
using System.Windows.Forms;

namespace EvreRex.TransparentControls
{
	/// <summary>
	/// A label whose background colour is laid over what lies behind it at BackColorOpacity, with
	/// its text at the top, aligned by TextAlignHorizontal inside the margins.
	/// </summary>
	public class TLabel : Control
	{
		private byte m_BackColorOpacity = 255;
		private int m_MarginLeftRight;
		private int m_MarginTopBottom;
		private StringAlignment m_TextAlignHorizontal = StringAlignment.Near;

		public TLabel()
		{
			SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true );
		}

		#region Properties

		/// <summary>
		/// Gets or sets how opaque the background colour is: 0 clear, 255 opaque.
		/// </summary>
		public byte BackColorOpacity
		{
			get { return m_BackColorOpacity; }
			set { m_BackColorOpacity = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the space left of and right of the text.
		/// </summary>
		public int MarginLeftRight
		{
			get { return m_MarginLeftRight; }
			set { m_MarginLeftRight = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the space above and below the text.
		/// </summary>
		public int MarginTopBottom
		{
			get { return m_MarginTopBottom; }
			set { m_MarginTopBottom = value; Invalidate(); }
		}

		public StringAlignment TextAlignHorizontal
		{
			get { return m_TextAlignHorizontal; }
			set { m_TextAlignHorizontal = value; Invalidate(); }
		}

		#endregion

		protected override void OnPaintBackground( PaintEventArgs e )
		{
			if( BackColor.A < 255 || m_BackColorOpacity == 255 || Parent == null )
			{
				base.OnPaintBackground( e );
				return;
			}
			// An opaque colour made see-through: paint the parent's background under it first.
			System.Drawing.Drawing2D.GraphicsState state = e.Graphics.Save();
			e.Graphics.TranslateTransform( -Left, -Top );
			InvokePaintBackground( Parent, new PaintEventArgs( e.Graphics, Parent.ClientRectangle ) );
			e.Graphics.Restore( state );
			e.Graphics.FillRectangle( BrushFactory.GetSolidBrush( Color.FromArgb( m_BackColorOpacity, BackColor ) ), ClientRectangle );
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			Rectangle textRect = new Rectangle( m_MarginLeftRight, m_MarginTopBottom,
				ClientSize.Width - 2 * m_MarginLeftRight, ClientSize.Height - 2 * m_MarginTopBottom );
			StringFormat sf = new StringFormat();
			sf.Alignment = m_TextAlignHorizontal;
			sf.LineAlignment = StringAlignment.Near;
			e.Graphics.DrawString( Text, Font, BrushFactory.GetSolidBrush( ForeColor ), textRect, sf );
			sf.Dispose();
			base.OnPaint( e );
		}

		protected override void OnTextChanged( System.EventArgs e )
		{
			Invalidate();
			base.OnTextChanged( e );
		}
	}
}
