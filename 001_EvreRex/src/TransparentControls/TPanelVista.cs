using System.Drawing;
using System.Windows.Forms;

namespace EvreRex.TransparentControls
{
	/// <summary>
	/// A panel that draws a four-colour gradient with rounded corners (Radius) and a border, at
	/// Opacity over its background, and holds other controls.
	/// </summary>
	public class TPanelVista : Panel
	{
		private VistaGradient m_GradientBackground;
		private Color m_BorderColor = Color.Black;
		private byte m_Opacity = 255;
		private int m_Radius;

		public TPanelVista()
		{
			SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
				| ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true );
			m_GradientBackground = new VistaGradient( this );
		}

		public VistaGradient GradientBackground
		{
			get { return m_GradientBackground; }
		}

		public Color BorderColor
		{
			get { return m_BorderColor; }
			set { m_BorderColor = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets how opaque the gradient is: 0 clear, 255 opaque.
		/// </summary>
		public byte Opacity
		{
			get { return m_Opacity; }
			set { m_Opacity = value; Invalidate(); }
		}

		/// <summary>
		/// Gets or sets the radius of the rounded corners in pixels.
		/// </summary>
		public int Radius
		{
			get { return m_Radius; }
			set { m_Radius = value; Invalidate(); }
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			m_GradientBackground.Fill( e.Graphics, ClientRectangle, m_Opacity, m_Radius );
			VistaGradient.DrawBorder( e.Graphics, ClientRectangle, m_BorderColor, m_Radius );
			base.OnPaint( e );
		}
	}
}
