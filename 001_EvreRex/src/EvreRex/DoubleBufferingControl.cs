#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace EvreRex
{
	/// <summary>
	/// Base for controls that paint through one off-screen bitmap; subclasses implement Draw and
	/// set Dirty when their picture changes.
	/// </summary>
	[DesignTimeVisible( false )]
	public abstract class DoubleBufferingControl : UserControl
	{
		#region Methods and Delegates

		private IContainer components;

		/// <summary>
		/// While false, OnPaint blits the cached bitmap without calling Draw; a subclass that
		/// changes its look must set it to true first.
		/// </summary>
		protected bool Dirty;
		private Bitmap bmp;
		private bool TrueDoubleBuffering;
		protected abstract void Draw(Graphics gxOff);





		/// <summary>
		/// Default Constructor.
		/// This initializes components and default fields.
		/// </summary>
		/// <remarks> Dirty flag is set after the initialization so that the control at least draws once.</remarks>
		public DoubleBufferingControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Starts true and is switched off for good at the first paint that sees a design-mode
			// site.
			TrueDoubleBuffering = true;
			Dirty = true;
		}

		private void InitializeComponent()
		{
			components = new Container();
			this.AutoScaleMode = AutoScaleMode.Dpi;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}

				if( bmp != null )
				{
					bmp.Dispose();
					bmp = null;
				}
			}
			base.Dispose( disposing );
		}

		protected override void OnPaintBackground( PaintEventArgs e )
		{
			// Don't call base class to turn off unpleasant flicker
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			// If control is in design mode, revert to single buffering
			if( Site != null && Site.DesignMode )
			{
				TrueDoubleBuffering = false;
			}

			if( TrueDoubleBuffering )
			{
				// If the control was resized, make a new bmp the right size
				if( bmp == null )
				{
					// The bitmap is sized once from ClientSize; OnResize drops it so the next
					// paint rebuilds it at the new size.
					bmp = new Bitmap( ClientSize.Width, ClientSize.Height );
				}

				// This call will draw the control unless it has not changed since the last draw.
				if( Dirty )
				{
					Graphics gxOff = Graphics.FromImage( bmp );
					try
					{
						Draw( gxOff );
					}
					finally
					{
						if( gxOff != null )
						{
							gxOff.Dispose();
						}
					}
				}

				// The cached bitmap is copied even when nothing was redrawn, so a clean paint
				// costs only this blit.
				e.Graphics.DrawImage( bmp, 0, 0 );
			}
			else
			{
				// Revert to single buffering
				this.Draw( e.Graphics );
			}

			base.OnPaint( e );
		}

		protected override void OnResize( EventArgs e )
		{
			// When the control is resized, we need to recreate the backbuffer
			if( bmp != null )
			{
				// Disposing here keeps a stale buffer from being drawn at the old size after the
				// control changes size.
				bmp.Dispose();
				bmp = null;
			}
			base.OnResize( e );
		}
		#endregion
	}
}
