using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace EvreRex.TransparentControls
{
	/// <summary>
	/// An owner-drawn button (the screens' soft keys): a four-colour gradient with a border, its
	/// own colours while pressed and disabled, drawn at Opacity over what lies behind it,
	/// an optional icon from a file and its text centred. Raises Click like any control.
	/// </summary>
	public class TVistaButton : Control
	{
		private VistaGradient m_GradientBackground;
		private VistaGradient m_GradientBackgroundDisabled;
		private VistaGradient m_GradientBackgroundFocused;
		private VistaGradient m_GradientBackgroundPressed;
		private Color m_BorderColor = Color.Black;
		private Color m_BorderColorDisabled = Color.Gray;
		private Color m_BorderColorPressed = Color.Black;
		private byte m_Opacity = 255;
		private Point m_IconPosition;
		private string m_ImageFileIcon = string.Empty;
		private Bitmap m_Icon;
		private bool m_Pressed;

		public TVistaButton()
		{
			SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true );
			m_GradientBackground = new VistaGradient( this );
			m_GradientBackgroundDisabled = new VistaGradient( this );
			m_GradientBackgroundFocused = new VistaGradient( this );
			m_GradientBackgroundPressed = new VistaGradient( this );
		}

		#region Properties

		public VistaGradient GradientBackground
		{
			get { return m_GradientBackground; }
		}

		public VistaGradient GradientBackgroundDisabled
		{
			get { return m_GradientBackgroundDisabled; }
		}

		/// <summary>
		/// Kept for the designer's settings; the button has no focused look of its own.
		/// </summary>
		public VistaGradient GradientBackgroundFocused
		{
			get { return m_GradientBackgroundFocused; }
		}

		public VistaGradient GradientBackgroundPressed
		{
			get { return m_GradientBackgroundPressed; }
		}

		public Color BorderColor
		{
			get { return m_BorderColor; }
			set { m_BorderColor = value; Invalidate(); }
		}

		public Color BorderColorDisabled
		{
			get { return m_BorderColorDisabled; }
			set { m_BorderColorDisabled = value; Invalidate(); }
		}

		public Color BorderColorPressed
		{
			get { return m_BorderColorPressed; }
			set { m_BorderColorPressed = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets how opaque the background is: 0 clear, 255 opaque.
		/// </summary>
		public byte Opacity
		{
			get { return m_Opacity; }
			set { m_Opacity = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets where the icon's top left corner sits in the button.
		/// </summary>
		public Point IconPosition
		{
			get { return m_IconPosition; }
			set { m_IconPosition = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the path of the icon's picture file; a missing file shows no icon.
		/// </summary>
		public string ImageFileIcon
		{
			get { return m_ImageFileIcon; }
			set
			{
				m_ImageFileIcon = value;
				if( m_Icon != null )
				{
					m_Icon.Dispose();
					m_Icon = null;
				}
				if( File.Exists( value ) )
				{
					m_Icon = new Bitmap( value );
				}
				Invalidate();
			}
		}

		#endregion

		#region Drawing and input

		protected override void OnPaint( PaintEventArgs e )
		{
			VistaGradient gradient = m_GradientBackground;
			Color border = m_BorderColor;
			if( !Enabled )
			{
				gradient = m_GradientBackgroundDisabled;
				border = m_BorderColorDisabled;
			}
			else if( m_Pressed )
			{
				gradient = m_GradientBackgroundPressed;
				border = m_BorderColorPressed;
			}
			gradient.Fill( e.Graphics, ClientRectangle, m_Opacity, 0 );
			VistaGradient.DrawBorder( e.Graphics, ClientRectangle, border, 0 );
			if( m_Icon != null )
			{
				e.Graphics.DrawImage( m_Icon, m_IconPosition.X, m_IconPosition.Y, m_Icon.Width, m_Icon.Height );
			}
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			e.Graphics.DrawString( Text, Font, BrushFactory.GetSolidBrush( ForeColor ), ClientRectangle, sf );
			sf.Dispose();
			base.OnPaint( e );
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			if( e.Button == MouseButtons.Left )
			{
				m_Pressed = true;
				Invalidate();
			}
			base.OnMouseDown( e );
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			m_Pressed = false;
			Invalidate();
			base.OnMouseUp( e );
		}

		protected override void OnTextChanged( System.EventArgs e )
		{
			Invalidate();
			base.OnTextChanged( e );
		}

		protected override void OnEnabledChanged( System.EventArgs e )
		{
			Invalidate();
			base.OnEnabledChanged( e );
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && m_Icon != null )
			{
				m_Icon.Dispose();
				m_Icon = null;
			}
			base.Dispose( disposing );
		}

		#endregion
	}
}
