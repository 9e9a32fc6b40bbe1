using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace EvreRex.TransparentControls
{
	/// <summary>
	/// A picture read from a file (ImageFile; a missing file shows none), at its own size in the
	/// top left corner or stretched over the control, with its text on top, aligned inside
	/// the text margins.
	/// </summary>
	public class TPictureBox : Control
	{
		private string m_ImageFile = string.Empty;
		private Bitmap m_Image;
		private bool m_StretchImage;
		private StringAlignment m_TextAlignHorizontal = StringAlignment.Near;
		private StringAlignment m_TextAlignVertical = StringAlignment.Near;
		private int m_TextMarginBottom;
		private int m_TextMarginLeft;
		private int m_TextMarginRight;
		private int m_TextMarginTop;

		public TPictureBox()
		{
			SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true );
		}

		#region Properties

		/// <summary>
		/// Gets or sets the path of the picture file.
		/// </summary>
		public string ImageFile
		{
			get { return m_ImageFile; }
			set
			{
				m_ImageFile = value;
				if( m_Image != null )
				{
					m_Image.Dispose();
					m_Image = null;
				}
				if( File.Exists( value ) )
				{
					m_Image = new Bitmap( value );
				}
				Invalidate();
			}
		}

		public bool StretchImage
		{
			get { return m_StretchImage; }
			set { m_StretchImage = value; Invalidate(); }
		}

		public StringAlignment TextAlignHorizontal
		{
			get { return m_TextAlignHorizontal; }
			set { m_TextAlignHorizontal = value; Invalidate(); }
		}

		public StringAlignment TextAlignVertical
		{
			get { return m_TextAlignVertical; }
			set { m_TextAlignVertical = value; Invalidate(); }
		}

		public int TextMarginBottom
		{
			get { return m_TextMarginBottom; }
			set { m_TextMarginBottom = value; Invalidate(); }
		}

		public int TextMarginLeft
		{
			get { return m_TextMarginLeft; }
			set { m_TextMarginLeft = value; Invalidate(); }
		}

		public int TextMarginRight
		{
			get { return m_TextMarginRight; }
			set { m_TextMarginRight = value; Invalidate(); }
		}

		public int TextMarginTop
		{
			get { return m_TextMarginTop; }
			set { m_TextMarginTop = value; Invalidate(); }
		}

		#endregion

		protected override void OnPaint( PaintEventArgs e )
		{
			if( m_Image != null )
			{
				if( m_StretchImage )
				{
					e.Graphics.DrawImage( m_Image, ClientRectangle );
				}
				else
				{
					e.Graphics.DrawImage( m_Image, 0, 0, m_Image.Width, m_Image.Height );
				}
			}
			Rectangle textRect = new Rectangle( m_TextMarginLeft, m_TextMarginTop,
				ClientSize.Width - m_TextMarginLeft - m_TextMarginRight, ClientSize.Height - m_TextMarginTop - m_TextMarginBottom );
			StringFormat sf = new StringFormat();
			sf.Alignment = m_TextAlignHorizontal;
			sf.LineAlignment = m_TextAlignVertical;
			e.Graphics.DrawString( Text, Font, BrushFactory.GetSolidBrush( ForeColor ), textRect, sf );
			sf.Dispose();
			base.OnPaint( e );
		}

		protected override void OnTextChanged( System.EventArgs e )
		{
			Invalidate();
			base.OnTextChanged( e );
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && m_Image != null )
			{
				m_Image.Dispose();
				m_Image = null;
			}
			base.Dispose( disposing );
		}
	}
}
