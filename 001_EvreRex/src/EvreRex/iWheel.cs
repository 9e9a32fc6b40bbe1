/*
 * Draws a row of drums side by side inside adjustable margins: per-drum backgrounds with divider
 * lines, the drums' data, a translucent cursor band across the middle and a framing mask over
 * everything outside the drum area. Drawing goes into the base class's back buffer, and every
 * state change goes through invalidateWheel, which sets Dirty, invalidates a region and discards
 * whichever cached bitmaps (cursor band, overall mask, shadow mask) the change affects; the next
 * Draw rebuilds the missing ones. A mouse press picks the drum under the pointer, and the
 * following moves and the release go to that drum. BeginSpinning runs a background thread that
 * scrolls the drums pass by pass, marshals each repaint to the UI thread with Invoke and posts
 * SpinningComplete when it ends.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

#endregion

namespace EvreRex
{
	/// <summary>
	/// Derives from the double-buffering base, so Draw renders into the back buffer only while
	/// Dirty is set, and each change here must go through invalidateWheel to set it.
	/// </summary>
	public class iWheel : DoubleBufferingControl
	{
		#region Constants

		/// <summary>
		/// Colour of the divider lines drawn between drums.
		/// </summary>
		private static Color gradientOpaqueColor1 = Color.Black;

		/// <summary>
		/// The upper half of the GradientFill frame runs from this colour to
		/// gradientTransparentColor2.
		/// </summary>
		private static Color gradientTransparentColor1 = Color.FromArgb( 163, 164, 169 );

		private static Color gradientTransparentColor2 = Color.FromArgb( 74, 76, 88 );

		/// <summary>
		/// The lower half of the GradientFill frame runs from this colour to
		/// colorTransparentEdges1.
		/// </summary>
		private static Color gradientOpaqueColor2 = Color.FromArgb( 38, 40, 53 );

		private static Color colorTransparentEdges1 = Color.FromArgb( 40, 42, 57 );

		/// <summary>
		/// Colour key: overall-mask pixels in this colour are skipped when the mask is drawn, so
		/// the drums show through the hole in the frame.
		/// </summary>
		private static Color colorBackColorKey = Color.Pink;


		/// <summary>
		/// Cursor band gradients: the top half goes from colorCursorGradTransparent1 to
		/// colorCursorGradOpaque1, the bottom half from colorCursorGradOpaque2 to
		/// colorCursorGradTransparent2.
		/// </summary>
		private static Color colorCursorGradTransparent1 = Color.FromArgb( 176, 178, 184 );

		private static Color colorCursorGradOpaque1 = Color.FromArgb( 141, 145, 166 );
		private static Color colorCursorGradOpaque2 = Color.FromArgb( 119, 124, 145 );
		private static Color colorCursorGradTransparent2 = Color.FromArgb( 125, 129, 150 );

		#endregion



		#region Methods and Delegates

		/// <summary>
		/// Raised on the UI thread through BeginInvoke once a spin run ends or is cancelled.
		/// </summary>
		private EventHandler spinningComplete;

		/// <summary>
		/// Drums in left-to-right order; its ListChanged event drives repainting through
		/// OnCylindersChanged.
		/// </summary>
		private CylinderCollection cylinders;

		private Color shadowColor = Color.Black;

		/// <summary>
		/// Cursor band image, built by drawCursorBitmap at the current band size; null means the
		/// next draw must rebuild it.
		/// </summary>
		private Bitmap cursorBmp;

		/// <summary>
		/// Whole-control frame image with a colour-keyed hole over the drum area, built lazily by
		/// drawMaskBitmap.
		/// </summary>
		private Bitmap overallMask;

		/// <summary>
		/// Top and bottom shading in shadowColor over the content area; discarded when ShadowColor
		/// changes.
		/// </summary>
		private Bitmap cylinderShadowMask;

		private BackColorFillType backColorFill = BackColorFillType.GradientFill;

		/// <summary>
		/// The drum held since the last press, or -1 while none is.
		/// </summary>
		private int currentCylinder = -1;

		/// <summary>
		/// Set by the UI thread to ask the spin thread to stop; the spin loop reads it once per
		/// pass.
		/// </summary>
		private bool cancelThread;

		/// <summary>
		/// While set, presses, moves and releases are not passed on to drums.
		/// </summary>
		private bool ignoreMouseEvents = false;

		private bool disposedValue;

		/// <summary>
		/// Last factor given to ScaleControl; pixel margins, drum gaps, mask sizes and the wheel
		/// height are multiplied by it.
		/// </summary>
		private SizeF currentFactor = new SizeF( 1.0F, 1.0F );

		/// <summary>
		/// Plan of the running spin; the spin thread sorts it in place and holds its lock until the
		/// spin ends.
		/// </summary>
		private List<SpinInfo> spinOrder;

		/// <summary>
		/// Thread of the latest spin, kept so a new spin or handle destruction can wait for it to
		/// end.
		/// </summary>
		private Thread SpinningDaemon;

		/// <summary>
		/// The cursor band's opacity in percent, within the setter's 0..100: 60 draws it at an
		/// alpha of 153.
		/// </summary>
		private int cursorOpacity = 60;

		/// <summary>
		/// Margins around the drum area, each in pixels or as a percent of the control's size; a
		/// change repaints and rebuilds all masks.
		/// </summary>
		private Margins margins = new Margins();




		/// <summary>
		/// Constructor
		/// </summary>
		public iWheel()
		{
			disposedValue = false;
			margins.PropertyChanged += new PropertyChangedEventHandler( margins_PropertyChanged );

			initializeMargins();
			this.currentFactor = new SizeF( 1.0F, 1.0F );
			// The factor is still 1 here, so the initial height is 170 pixels.
			this.Height = getWheelHeight();
			this.shadowColor = Color.Black;
			this.cylinders = new CylinderCollection( this );
			this.cylinders.ListChanged += new CylindersChangedHandler( OnCylindersChanged );
			this.backColorFill = BackColorFillType.GradientFill;
			ignoreMouseEvents = false;
			SizeF factor = this.CurrentAutoScaleDimensions;
			// Shares the DPI ratio with all drums through a static field: at 144 DPI the
			// dimensions are 144, giving a ratio of 1.5.
			Cylinder.screenDPI = new SizeF( factor.Width/96, this.CurrentAutoScaleDimensions.Height / 96 );
			cursorOpacity = 60;
		}
		/// <summary>
		/// Get the pixels that serves as space between two cylinders
		/// </summary>
		/// <returns>
		/// DPI-adjusted space between two cylinders.
		/// </returns>
		private int getSpaceBetweenCylinders()
		{
			// The one-pixel gap times the factor, truncated: a factor of 1.5 gives 1, a factor of
			// 2 gives 2.
			return (int)(1 * this.currentFactor.Width);
		}

		private int getWheelHeight()
		{
			return (int)(170 * currentFactor.Height);
		}

		/// <summary>
		/// fires when spinning completes.
		/// </summary>
		public event EventHandler SpinningComplete
		{
			add
			{
				spinningComplete += value;
			}
			remove
			{
				spinningComplete -= value;
			}
		}

		/// <summary>
		/// Used to determine what cylinder is at a certain point in the wheel
		/// </summary>
		/// <param name="p">Point to test against.</param>
		/// <returns>Index of the cylinder that contains the point in question.</returns>
		public int GetCylinderIndexAt( Point p )
		{
			// tmpWidth is the left edge of the drum being tested. Only X is checked. With a left
			// margin of 10, widths 50 and 40 and a gap of 1, drum 0 covers x 10..59 and drum 1
			// covers 61..100, so x 60 (the gap) and x 101 both give -1.
			int tmpWidth = LeftMarginPixels();
			if( p.X < tmpWidth )
			{
				return -1;
			}
			else
			{
				int i = 0;
				Cylinder curr;
				for( ; i < this.cylinders.Count; i++ )
				{
					curr = this.cylinders[i];
					if( p.X >= tmpWidth && tmpWidth + curr.Width > p.X )
					{
						return i;
					}
					tmpWidth += curr.Width + getSpaceBetweenCylinders();
				}
			}
			return -1;
		}

		public void BeginSpinning( List<SpinInfo> spinInfo )
		{
			// A plan may name fewer drums than exist but not more; the message text comes from
			// resources.
			if( spinInfo.Count > this.Cylinders.Count )
			{
				throw new SpinInfoException( ResourceProvider.GetResourceManager().GetString( "ExceptionSpinOrderLengthMismatch" ) );
			}
			// The list is stored, not copied, and the spin thread sorts it in place, so the
			// caller's list is reordered.
			spinOrder = spinInfo;
			if( SpinningDaemon != null )
			{
				// Stops the previous spin and waits for its thread to end, so two threads never
				// drive the drums at once. The thread may be waiting in Invoke for this thread, so
				// messages are handled while waiting.
				cancelThread = true;
				while( !SpinningDaemon.Join( 10 ) )
				{
					Application.DoEvents();
				}
			}
			// Cleared only after any earlier thread has ended, so the new thread does not inherit
			// the old stop request.
			cancelThread = false;
			SpinningDaemon = new Thread( spinCylinders );
			// A background thread does not keep the process alive once the UI has closed.
			SpinningDaemon.IsBackground = true;
			SpinningDaemon.Start();
		}

		public void EndSpinning()
		{
			// Only requests a stop; the thread ends after its current pass and still posts
			// SpinningComplete.
			cancelThread = true;
		}




		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		public void Dispose()
		{
			// disposedValue makes any later call do nothing.
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected override void Dispose( bool disposing )
		{
			if( !disposedValue )
			{
				base.Dispose( disposing );
				if( disposing )
				{
					// The three cached bitmaps are released after the base has disposed its
					// components and back buffer.
					invalidateMasks( MaskRecreation.RecreateAllMasks );
				}
				disposedValue = true;
			}
		}

		protected override void OnHandleDestroyed( EventArgs e )
		{
			// A running spin is stopped while the window still exists, so its thread never
			// invokes onto a destroyed control; a new handle keeps the spin going.
			if( SpinningDaemon != null && !RecreatingHandle )
			{
				cancelThread = true;
				while( !SpinningDaemon.Join( 10 ) )
				{
					Application.DoEvents();
				}
			}
			base.OnHandleDestroyed( e );
		}

		/// <summary>
		/// Paint the Control.
		/// </summary>
		/// <param name="gxOff">Graphics object to draw on.</param>
		protected override void Draw( Graphics gxOff )
		{
			// With no drums a message is drawn and Dirty stays set, so every paint redraws it.
			if( this.Cylinders.Count == 0 )
			{
				DrawWelcomeScreen( gxOff );
				return;
			}
			// The layout says how many drums fit and how wide the last visible one is.
			CylinderLayout currLayout = getLayoutInfo();
			if( currLayout.WidthOfWheel > 0 && ContentHeight() > 0 && ContentWidth() > 0 )
			{
				// Order matters: each layer draws over the previous ones, and the overall mask,
				// drawn last, covers everything except its colour-keyed hole.
				drawBackground( gxOff, currLayout );
				drawDataSections( gxOff, currLayout );
				drawCursor( gxOff, currLayout );
				drawOverallMask( gxOff, currLayout );
			}
			else
			{
				showMessage( gxOff, ResourceProvider.GetResourceManager().GetString( "MessageInsufficientSpace" ) );
			}
			Dirty = false;
		}



		protected override void OnMouseDown( MouseEventArgs e )
		{
			base.OnMouseDown( e );
			if( ignoreMouseEvents )
			{
				return;
			}
			Point p = new Point( e.X, e.Y );

			// The drum under the press becomes the target of later moves and of the release, even
			// after the pointer leaves it.
			currentCylinder = GetCylinderIndexAt( p );
			if( currentCylinder > -1 )
			{
				cylinders[currentCylinder].OnMouseDown( e.X, e.Y );
			}
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			if( ignoreMouseEvents )
			{
				return;
			}
			base.OnMouseMove( e );
			if( currentCylinder > -1 )
			{
				cylinders[currentCylinder].OnMouseMove( e.X, e.Y );
			}
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			if( ignoreMouseEvents )
			{
				return;
			}
			base.OnMouseUp( e );
			if( currentCylinder > -1 )
			{
				cylinders[currentCylinder].OnMouseUp( e.X, e.Y );
			}
			// Moves after the release reach no drum, so drums removed meanwhile are not indexed.
			currentCylinder = -1;
		}


		/// <summary>
		/// Reached on the UI thread through BeginInvoke from spinCylinders; an override can act
		/// before or instead of the handlers.
		/// </summary>
		protected virtual void OnSpinningComplete( EventArgs e )
		{
			if( this.spinningComplete != null )
			{
				this.spinningComplete( this, e );
			}
		}

		/// <summary>
		/// Centres one line of text over the whole control; which line depends on whether a
		/// designer site is present.
		/// </summary>
		protected virtual void DrawWelcomeScreen( Graphics gxOff )
		{
			gxOff.Clear( this.BackColor );
			RectangleF clientRect = new RectangleF( 0.0F, 0.0F, this.Width, this.Height );
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			Font fnt = new Font( FontFamily.GenericSansSerif, 9F, FontStyle.Regular );
			string s = "Placeholder: this text controler will be displayed in WYSIWYG Designer";
			string s2 = "This control has no data feed.";
			if( this.Site != null && this.Site.DesignMode )
			{
				gxOff.DrawString( s, fnt, BrushFactory.GetSolidBrush( this.ForeColor ), clientRect, sf );
			}
			else
			{
				gxOff.DrawString( s2, fnt, BrushFactory.GetSolidBrush( this.ForeColor ), clientRect, sf );
			}
			fnt.Dispose();
			sf.Dispose();
		}

		/// <summary>
		/// Same layout as the welcome screen, used when the margins leave no room for drums.
		/// </summary>
		private void showMessage( Graphics gxOff, String s )
		{
			gxOff.Clear( BackColor );
			RectangleF clientRect = new RectangleF( 0.0F, 0.0F, this.Width, this.Height );
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;
			using( Font fnt = new Font( FontFamily.GenericSansSerif, 9F, FontStyle.Regular ) )
			{
				gxOff.DrawString( s, fnt, BrushFactory.GetSolidBrush( this.ForeColor ), clientRect, sf );
			}
			sf.Dispose();
		}

		protected override void OnResize( System.EventArgs e )
		{
			// Every mask depends on the control size, so all are discarded before the width is
			// clamped.
			this.invalidateWheel( MaskRecreation.RecreateAllMasks );
			// Keeps the width at least the sum of both margins: two 10-pixel margins at factor 1
			// hold the control to at least 20 pixels.
			if( this.Width <= LeftMarginPixels() + RightMarginPixels() )
			{
				this.Width = LeftMarginPixels() + RightMarginPixels();
			}
			base.OnResize( e );
		}

		protected override void ScaleControl( SizeF factor, BoundsSpecified specified )
		{
			// The new factor replaces the stored one rather than multiplying into it.
			currentFactor = factor;
			base.ScaleControl( factor, specified );
		}

		
		public CylinderCollection Cylinders
		{
			get
			{
				return this.cylinders;
			}
		}

		public bool IgnoreMouseEvents
		{
			get
			{
				return this.ignoreMouseEvents;
			}
			set
			{
				this.ignoreMouseEvents = value;
			}
		}

		/// <summary>
		/// The designer leaves the property out of generated code while it is still the default
		/// black.
		/// </summary>
		protected virtual bool ShouldSerializeShadowColor()
		{
			return this.ShadowColor != Color.Black;
		}

		public Color ShadowColor
		{
			get
			{
				return this.shadowColor;
			}
			set
			{
				if( !value.Equals( this.shadowColor ) )
				{
					this.shadowColor = value;
					// Only the content area is repainted, since the shadow lies inside it.
					Rectangle rect = new Rectangle( LeftMarginPixels(), TopMarginPixels(), ContentWidth(), ContentHeight() );
					invalidateWheel( rect, MaskRecreation.RecreateCylinderShadowMask );
				}
			}
		}

		public int CursorOpacity
		{
			get
			{
				return this.cursorOpacity;
			}
			set
			{
				if( value != this.cursorOpacity )
				{
					this.cursorOpacity = value;
					// Out-of-range values are clamped: -5 becomes 0 and 150 becomes 100.
					if( cursorOpacity < 0 )
					{
						cursorOpacity = 0;
					}
					if( cursorOpacity > 100 )
					{
						cursorOpacity = 100;
					}
					invalidateWheel( MaskRecreation.RecreateCursorMask );
				}
			}
		}

		public Margins Margins
		{
			get
			{
				return this.margins;
			}
			set
			{
				// The handler moves from the old margins object to the new one, so edits to the
				// replaced object no longer repaint.
				this.margins.PropertyChanged -= new PropertyChangedEventHandler( margins_PropertyChanged );
				this.margins = value;
				this.margins.PropertyChanged += new PropertyChangedEventHandler( margins_PropertyChanged );
				this.invalidateWheel( MaskRecreation.RecreateAllMasks );
			}
		}

		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				if( !this.BackColor.Equals( value ) )
				{
					base.BackColor = value;
					// Of the cached bitmaps only the overall mask uses BackColor, so only it is
					// rebuilt.
					invalidateWheel( MaskRecreation.RecreateOverallMask );
				}
			}
		}

		public BackColorFillType BackColorFill
		{
			get
			{
				return this.backColorFill;
			}
			set
			{
				if( !this.backColorFill.Equals( value ) )
				{
					this.backColorFill = value;
					// The fill type decides how drawMaskBitmap paints the frame, so the overall
					// mask is rebuilt.
					invalidateWheel( MaskRecreation.RecreateOverallMask );
				}
			}
		}

		protected virtual bool ShouldSerializeBackColorFill()
		{
			return !this.BackColorFill.Equals( BackColorFillType.GradientFill );
		}

		protected virtual bool ShouldSerializeCursorOpacity()
		{
			return !this.CursorOpacity.Equals( 60 );
		}

		/// <summary>
		/// Runs on the spin thread. Each pass moves every planned drum: one whose SpinTime in
		/// milliseconds has passed is set to its LandingPosition, the rest scroll by
		/// ScrollVelocity. The loop ends after a pass in which all had landed, or on a stop
		/// request. With times of 1000 and 2000 ms, from 1 s on the first drum is set to its
		/// landing position on every pass while the second keeps scrolling until 2 s.
		/// </summary>
		private void spinCylinders()
		{
			lock(spinOrder)
			{
				Comparison<SpinInfo> comp = SpinInfo.CompareSpinInfoByCylinderIndex;
				// Passes move the drums in drum-index order.
				spinOrder.Sort( comp );
				bool spinningComplete = false;
				// TickCount differences stay correct across its wraparound, since int subtraction
				// is unchecked by default and wraps too.
				int start = Environment.TickCount;
				while( cancelThread == false && spinningComplete == false )
				{
					spinningComplete = true;
					for( int i = 0; i < this.spinOrder.Count; i++ )
					{
						Cylinder curr = cylinders[spinOrder[i].CylinderIndex];
						if( Environment.TickCount - start > spinOrder[i].SpinTime )
						{
							curr.ScrollTo( spinOrder[i].LandingPosition );
						}
						else
						{
							spinningComplete = false;
							curr.ScrollBy( spinOrder[i].ScrollVelocity );
						}
					}
					// Invoke blocks until the UI thread has marked the wheel dirty and invalidated
					// it, which is why BeginSpinning and OnHandleDestroyed pump messages while
					// they wait for this thread.
					Invoke( new CylinderRedrawHandler( invalidateWheel ), new object[]{ MaskRecreation.None } );
					// Only yields the rest of the time slice; there is no fixed frame delay
					// between passes.
					Thread.Sleep( 0 );
				}
			}
			// Runs after the lock is released, whether the spin finished or was cancelled. Posted
			// without waiting, so a handler that starts the next spin does not wait on this thread.
			BeginInvoke( new SpinCompleteHandler( OnSpinningComplete ), new object[]{ EventArgs.Empty } );
		}

		private void invalidateWheel( object sender, EventArgs e )
		{
			invalidateWheel( false );
		}

		private void invalidateWheel( bool showDesigner )
		{
			if( currentCylinder > -1 && cylinders[currentCylinder] is TextCylinder )
			{
				TextCylinder tempTC = (TextCylinder)cylinders[currentCylinder];
			}
		}

		void margins_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			// A margin change moves the content area, so every mask is rebuilt.
			this.invalidateWheel( MaskRecreation.RecreateAllMasks );
		}

		private void initializeMargins()
		{
			// Defaults are 10 pixels on every side.
			this.margins.Left.Unit = DistanceUnits.Pixels;
			this.margins.Right.Unit = DistanceUnits.Pixels;
			this.margins.Top.Unit = DistanceUnits.Pixels;
			this.margins.Bottom.Unit = DistanceUnits.Pixels;

			this.margins.Left.Quantity = 10;
			this.margins.Right.Quantity = 10;
			this.margins.Top.Quantity = 10;
			this.margins.Bottom.Quantity = 10;

		}

		internal void OnCylindersChanged( object sender, CylindersChangedEventArgs e )
		{
			if( this.Site != null && this.Site.DesignMode )
			{
				invalidateWheel( MaskRecreation.RecreateAllMasks );
				return;
			}
			Rectangle areaToInvalid;
			// Picks how much to repaint from the change type. Content changes repaint one drum's
			// rectangle and keep the masks; size changes, inserts and removals repaint from that
			// drum's left edge to the control's right edge at full height, since drums after it
			// may shift.
			switch( e.ChangeType )
			{
				case CylinderChangeType.AllCylindersRemoved:
					invalidateWheel( MaskRecreation.RecreateAllMasks );
					break;
				case CylinderChangeType.ContentChanged:
					areaToInvalid = this.getCylinderBounds( e.CylinderIndex );
					invalidateWheel( areaToInvalid, MaskRecreation.None );
					break;
				case CylinderChangeType.DimensionsChanged:
				case CylinderChangeType.CylinderInserted:
				case CylinderChangeType.OneCylinderRemoved:
					// An index outside the current list falls back to the whole client area.
					if( e.CylinderIndex >= 0 && e.CylinderIndex < cylinders.Count )
					{
						areaToInvalid = this.getCylinderBounds( e.CylinderIndex );
						areaToInvalid.Y = 0;
						areaToInvalid.Height = this.Height;
						areaToInvalid.Width = this.Width - areaToInvalid.X;
					}
					else
					{
						areaToInvalid = this.ClientRectangle;
					}
					this.invalidateWheel( areaToInvalid, MaskRecreation.RecreateAllMasks );
					break;
				case CylinderChangeType.NoVisualChanged:
					break;
				default:
					invalidateWheel( MaskRecreation.RecreateAllMasks );
					break;
			}
		}

		internal int LeftMarginPixels()
		{
			// Pixel margins are multiplied by the whole part of the factor. Percent margins are a
			// share of the current width, rounded with Math.Round's default to-even rule: 5
			// percent of 250 is 12.5, which becomes 12.
			if( this.margins.Left.Unit == DistanceUnits.Pixels )
			{
				return margins.Left.Quantity * (int)currentFactor.Width;
			}
			else
			{
				return (int)( Math.Round( margins.Left.Quantity / 100F * this.Width ) );
			}
		}

		internal int RightMarginPixels()
		{
			if( margins.Right.Unit == DistanceUnits.Pixels )
			{
				return margins.Right.Quantity * (int)currentFactor.Width;
			}
			else
			{
				return (int)( Math.Round( margins.Right.Quantity / 100F * this.Width ) );
			}
		}

		internal int TopMarginPixels()
		{
			// Percent margins here use the height: 10 percent of 170 gives 17.
			if( margins.Top.Unit == DistanceUnits.Pixels )
			{
				return margins.Top.Quantity * (int)currentFactor.Height;
			}
			else
			{
				return (int)( Math.Round( margins.Top.Quantity / 100F * this.Height ) );
			}
		}

		internal int BottomMarginPixels()
		{
			if( margins.Bottom.Unit == DistanceUnits.Pixels )
			{
				return margins.Bottom.Quantity * (int)currentFactor.Height;
			}
			else
			{
				return (int)( Math.Round( margins.Bottom.Quantity / 100F * this.Height ) );
			}
		}

		internal int ContentWidth()
		{
			// Zero or negative when the margins take the whole width; Draw then shows the
			// insufficient-space message.
			return this.Width - LeftMarginPixels() - RightMarginPixels();
		}

		internal int ContentHeight()
		{
			return this.Height - TopMarginPixels() - BottomMarginPixels();
		}

		private void invalidateWheel( MaskRecreation recreateMask )
		{
			this.invalidateWheel( this.ClientRectangle, recreateMask );
		}

		private void invalidateWheel( Rectangle rect, MaskRecreation recreateMask )
		{
			// Dirty must be set, because the base repaints from a stale back buffer while it is
			// clear; masks are dropped at once and rebuilt by the next Draw.
			this.Dirty = true;
			base.Invalidate( rect );
			this.invalidateMasks( recreateMask );
		}

		internal int ControlHeight()
		{
			return this.Height;
		}

		/// <summary>
		/// Builds the mask if needed, then copies it over the whole control with colorBackColorKey
		/// made transparent, so only the frame covers the drums.
		/// </summary>
		private void drawOverallMask( Graphics gxOff, CylinderLayout currLayout )
		{
			Size fullSize = new Size( this.Width, this.Height );
			Point topLeft = new Point( LeftMarginPixels(), TopMarginPixels() );
			// The hole is one pixel narrower than the wheel and one scaled pixel plus one shorter
			// than the content height.
			Size wholeColumns = new Size( currLayout.WidthOfWheel - 1, ContentHeight() - (int)currentFactor.Height - 1 );
			Size bmpSize = new Size( 9 * (int)currentFactor.Width, 9 * (int)currentFactor.Height );
			drawMaskBitmap( fullSize, topLeft, wholeColumns, bmpSize );
			Rectangle temp = new Rectangle( 0, 0, this.Width, this.Height );
			ImageAttributes imgAttr = new ImageAttributes();
			imgAttr.SetColorKey( colorBackColorKey, colorBackColorKey );
			gxOff.DrawImage( overallMask, temp, temp.X, temp.Y, temp.Width, temp.Height, GraphicsUnit.Pixel, imgAttr );
			imgAttr.Dispose();
		}

		private void drawDataSections( Graphics gxOff, CylinderLayout currLayout )
		{
			Rectangle allCylindersBounds;
			allCylindersBounds = new Rectangle();
			allCylindersBounds.X = LeftMarginPixels();
			allCylindersBounds.Y = TopMarginPixels();
			allCylindersBounds.Height = ContentHeight();
			Cylinder curr;

			// Lays drums out from the left margin, each at its own width except the last visible
			// one, which is cut to the layout's width; drums past that index are not drawn.
			for( int i = 0; i <= currLayout.IndexOfLastCylinderPartlyDrawn; i++ )
			{
				curr = cylinders[i];
				if( i < currLayout.IndexOfLastCylinderPartlyDrawn )
				{
					allCylindersBounds.Width = curr.Width;
				}
				else
				{
					allCylindersBounds.Width = currLayout.WidthOfLastCylinderPartlyDrawn;
				}
				curr.DrawData( gxOff, allCylindersBounds );
				allCylindersBounds.X += allCylindersBounds.Width + getSpaceBetweenCylinders();
			}
		}

		private void drawBackground( Graphics gxOff, CylinderLayout currLayout )
		{
			Rectangle allCylindersBounds;
			allCylindersBounds = new Rectangle();
			allCylindersBounds.X = LeftMarginPixels();
			allCylindersBounds.Y = TopMarginPixels();
			allCylindersBounds.Height = ContentHeight();
			Cylinder curr;
			// The pen is as wide as the gap, so each divider fills the gap it is centred in.
			Pen borderPen = new Pen( gradientOpaqueColor1, getSpaceBetweenCylinders() );
			for( int i = 0; i <= currLayout.IndexOfLastCylinderPartlyDrawn; i++ )
			{
				curr = cylinders[i];
				if( i < currLayout.IndexOfLastCylinderPartlyDrawn )
				{
					allCylindersBounds.Width = curr.Width;
					// Draw Dividing Line
					gxOff.DrawLine( borderPen, allCylindersBounds.Right + getSpaceBetweenCylinders() / 2, TopMarginPixels(), allCylindersBounds.Right + getSpaceBetweenCylinders() / 2, this.Bottom - BottomMarginPixels() );
				}
				else
				{ 
					allCylindersBounds.Width = currLayout.WidthOfLastCylinderPartlyDrawn;
				}
				curr.DrawBackground( gxOff, allCylindersBounds );
				allCylindersBounds.X = allCylindersBounds.Right + getSpaceBetweenCylinders();
			}
			borderPen.Dispose();
		}

		private void drawCursor( Graphics gxOff, CylinderLayout currLayout )
		{
			int hgt = ContentHeight();
			Rectangle rectCursor;
			rectCursor = new Rectangle();
			rectCursor.X = LeftMarginPixels();
			// The band is a fraction of the content height set by WheelConstants.GapDenominator
			// and is centred vertically in the content area.
			rectCursor.Height = hgt / WheelConstants.GapDenominator;
			rectCursor.Y = TopMarginPixels() + hgt / 2 - rectCursor.Height / 2;
			rectCursor.Width = currLayout.WidthOfWheel + ( this.cylinders.Count - 1 ) * getSpaceBetweenCylinders() + 1;
			Size cursorSize = new Size( rectCursor.Width, rectCursor.Height );
			drawCursorBitmap( cursorSize );
			// cursorBmp stays null only if building it failed, so drawing is skipped then.
			if( cursorBmp != null )
			{
				// Draw the cursor
				ImageDrawing.DrawTransparentImage( gxOff, cursorBmp, (byte)( CursorOpacity / 100F * 255F ), rectCursor.X, rectCursor.Y );
			}
		}

		private void drawCursorShadow( Graphics gxOff, CylinderLayout currLayout )
		{
			Size invalidationSize;
			invalidationSize = new Size();
			invalidationSize.Height = ContentHeight();
			invalidationSize.Width = currLayout.WidthOfWheel + ( this.cylinders.Count - 1 ) * getSpaceBetweenCylinders() + 1;

			this.drawCylinderShadowBitmap( invalidationSize, currLayout );
			if( cylinderShadowMask != null )
			{
				gxOff.DrawImage( cylinderShadowMask, LeftMarginPixels(), TopMarginPixels() );
			}
		}

		private void drawCylinderShadowBitmap( Size invalidation, CylinderLayout currLayout )
		{
			if( cylinderShadowMask == null )
			{
				cylinderShadowMask = new Bitmap( invalidation.Width, invalidation.Height );
				Bitmap background = new Bitmap( cylinderShadowMask.Width, cylinderShadowMask.Height );
				using( Graphics gxBit = Graphics.FromImage( cylinderShadowMask ) )
				using( Graphics gxBackground = Graphics.FromImage( background ) )
				{
					gxBit.Clear( Color.White );
					Rectangle gradReg = new Rectangle( 0, 0, invalidation.Width, ( 2 * invalidation.Height ) / 7 );
					GradientPainter.FillRectangle( gxBit, gradReg, shadowColor, Color.White, GradientPainter.GradientDirection.Vertical );
					gradReg = new Rectangle( 0, (int)Math.Round( 5 * invalidation.Height / 7.0 ), invalidation.Width, ( 2 * invalidation.Height ) / 7 );
					GradientPainter.FillRectangle( gxBit, gradReg, Color.White, shadowColor, GradientPainter.GradientDirection.Vertical );
				}
			}
		}

		private void drawMaskBitmap( Size viewable, Point topLeft, Size wholeColumns, Size bmpSize )
		{
			// Fills the whole control image with the chosen back fill, then fills the content hole
			// in the key colour. Plain fill uses BackColor; Transparent uses the parent's
			// BackColor or, under a PropertyGrid, strips of its canvas; otherwise two vertical
			// gradients fill the top and bottom halves.
			if( overallMask == null )
			{
				overallMask = new Bitmap( viewable.Width, viewable.Height );

				// This area (with the exception of the start column, which may be partially clipped to the left) will be opaque
				Rectangle visibleFullyOpaqueBorder;
				visibleFullyOpaqueBorder = new Rectangle();
				using( Graphics gxBit = Graphics.FromImage( overallMask ) )
				{
					if( backColorFill == BackColorFillType.PlainFill )
					{
						gxBit.Clear( this.BackColor );
					}
					else if( backColorFill == BackColorFillType.Transparent )
					{
						Type tmpType = Type.GetType("System.Windows.Forms.PropertyGrid");
						// A null type lookup also falls back to the parent's BackColor.
						if (tmpType == null || !tmpType.IsInstanceOfType(Parent)){
							gxBit.Clear( this.Parent.BackColor );
						} else {
							Rectangle saveArea = new Rectangle( topLeft.X, topLeft.Y, wholeColumns.Width, wholeColumns.Height );
							getParentPropertyGridImageAndCropToSaveArea( tmpType, gxBit, saveArea );
						}
					}
					else
					{
						visibleFullyOpaqueBorder.X = visibleFullyOpaqueBorder.Y = 0;
						visibleFullyOpaqueBorder.Width = viewable.Width;
						visibleFullyOpaqueBorder.Height = viewable.Height / 2;
	                    
						GradientPainter.FillRectangle( gxBit, visibleFullyOpaqueBorder, gradientTransparentColor1, gradientTransparentColor2, GradientPainter.GradientDirection.Vertical );

						visibleFullyOpaqueBorder.Y = visibleFullyOpaqueBorder.Height;
						GradientPainter.FillRectangle( gxBit, visibleFullyOpaqueBorder, gradientOpaqueColor2, colorTransparentEdges1, GradientPainter.GradientDirection.Vertical );
					}
					visibleFullyOpaqueBorder.X = topLeft.X;
					visibleFullyOpaqueBorder.Y = topLeft.Y;
					visibleFullyOpaqueBorder.Width = wholeColumns.Width;
					visibleFullyOpaqueBorder.Height = wholeColumns.Height;
					// With a plain fill in the key colour itself, the hole is drawn in that colour
					// with blue raised by 10: Pink's blue of 203 becomes 213.
					if( this.backColorFill == BackColorFillType.PlainFill && this.BackColor == colorBackColorKey )
					{
						Color temp = colorBackColorKey;
						temp = Color.FromArgb( temp.R, temp.G, temp.B + 10 );
						ImageDrawing.FillTransparentRectangle( gxBit, BrushFactory.GetPen( temp, 1.0F ), temp, visibleFullyOpaqueBorder, bmpSize );
					}
					else
					{
						ImageDrawing.FillTransparentRectangle( gxBit, BrushFactory.GetPen( colorBackColorKey, 1.0F ), colorBackColorKey, visibleFullyOpaqueBorder, bmpSize );
					}
				}
			}
		}

		private void getParentPropertyGridImageAndCropToSaveArea( Type parentType, Graphics gx, Rectangle saveArea )
		{
			// Reads the parent's CanvasImage by reflection and copies four strips of it, above,
			// below, left and right of saveArea, into the mask, taking source rectangles offset by
			// this control's Location and extending each strip by nine scaled pixels. Throws
			// MissingMethodException when the property is absent.
			PropertyInfo bitmapProperty = parentType.GetProperty( "CanvasImage" );
			if( bitmapProperty != null )
			{
				Bitmap backgroundImage = (Bitmap)bitmapProperty.GetValue( Parent, null );
				Rectangle bg = new Rectangle( 0, 0, overallMask.Width, saveArea.Top );
				bg.Height += 9 * (int)currentFactor.Height;
				Rectangle parent = bg;
				bg.X = Location.X;
				bg.Y = Location.Y;
				gx.DrawImage( backgroundImage, parent, bg, GraphicsUnit.Pixel );

				bg.Y = bg.Y + saveArea.Height + bg.Height - 18 * (int)currentFactor.Height;
				parent.Y = parent.Y + saveArea.Height + bg.Height - 18 * (int)currentFactor.Height;
				bg.Height = overallMask.Height - saveArea.Bottom + 9 * (int)currentFactor.Height;
				parent.Height = bg.Height;

				gx.DrawImage( backgroundImage, parent, bg, GraphicsUnit.Pixel );

				bg.Y = Location.Y + saveArea.Top;
				parent.Y = saveArea.Top;
				bg.Width = saveArea.X + 9 * (int)currentFactor.Width;
				parent.Width = bg.Width;
				bg.Height = saveArea.Height;
				parent.Height = bg.Height;

				gx.DrawImage( backgroundImage, parent, bg, GraphicsUnit.Pixel );

				bg.X = Location.X + overallMask.Width - saveArea.Right - 9 * (int)currentFactor.Width;
				parent.X = overallMask.Width - saveArea.Right - 9 * (int)currentFactor.Width;
				bg.Width = overallMask.Width - parent.X;
				parent.Width = bg.Width;

				gx.DrawImage( backgroundImage, parent, bg, GraphicsUnit.Pixel );
				return;
			}
			else
			{
				throw new MissingMethodException( "Could not find bitmap with name of CanvasImage" );
			}
		}

		private void drawCursorBitmap( Size invalidation )
		{
			// Two vertical gradients, one per half, with a one-pixel black line on the top and
			// bottom rows. For a height of 11 the halves fill rows 0..4 and 5..9, and row 10 is
			// covered only by the bottom line.
			if( cursorBmp == null )
			{
				cursorBmp = new Bitmap( invalidation.Width, invalidation.Height );
				using( Graphics gxBit = Graphics.FromImage( cursorBmp ) )
				{
					Rectangle gradReg = new Rectangle( 0, 0, invalidation.Width, invalidation.Height / 2 );
					GradientPainter.FillRectangle( gxBit, gradReg, colorCursorGradTransparent1, colorCursorGradOpaque1, GradientPainter.GradientDirection.Vertical );

					gradReg.Y += gradReg.Height;
					GradientPainter.FillRectangle( gxBit, gradReg, colorCursorGradOpaque2, colorCursorGradTransparent2, GradientPainter.GradientDirection.Vertical );

					// Draw border on top and bottom
					Pen borderPen = BrushFactory.GetPen( Color.Black, 1.0F );
					gxBit.DrawLine( borderPen, 0, 0, invalidation.Width, 0 );
					gxBit.DrawLine( borderPen, 0, invalidation.Height - 1, invalidation.Width, invalidation.Height - 1 );
				}
			}
		}

		private void invalidateMasks( MaskRecreation recreateMask )
		{
			// Each flag is tested on its own, so one combined value can clear several bitmaps in
			// one call; a bitmap that is already null is skipped.
			if( ( recreateMask & MaskRecreation.RecreateCursorMask ) != 0 )
			{
				if( cursorBmp != null )
				{
					cursorBmp.Dispose();
					cursorBmp = null;
				}
			}
			if( ( recreateMask & MaskRecreation.RecreateCylinderShadowMask ) != 0 )
			{
				if( cylinderShadowMask != null )
				{
					cylinderShadowMask.Dispose();
					cylinderShadowMask = null;
				}
			}
			if( ( recreateMask & MaskRecreation.RecreateOverallMask ) != 0 )
			{
				if( overallMask != null )
				{
					overallMask.Dispose();
					overallMask = null;
				}
			}
		}

		private CylinderLayout getLayoutInfo()
		{
			CylinderLayout layout = new CylinderLayout();
			// Adds drum widths, and gaps between drums, until the total reaches the content width;
			// the drum that reaches it is the last one drawn, cut by the overflow. Content 100,
			// widths 60 and 60, gap 1: drum 0 gives 61, drum 1 gives 121, overflow 21, so drum 1
			// is drawn 39 wide and WidthOfWheel becomes 100.
			int count = Cylinders.Count;
			if( count > 0 )
			{
				layout.WidthOfWheel = 0;
				int index = 0;
				int leftMargin = LeftMarginPixels();
				int rightMargin = RightMarginPixels();
				int availableWidth = ContentWidth();
				foreach( Cylinder curr in Cylinders )
				{
					layout.WidthOfWheel = layout.WidthOfWheel + curr.Width;
					if( layout.WidthOfWheel >= availableWidth )
					{
						layout.OverflowWidth = layout.WidthOfWheel - this.Width + leftMargin + rightMargin;
						layout.WidthOfWheel = layout.WidthOfWheel - layout.OverflowWidth;
						layout.IndexOfLastCylinderPartlyDrawn = index;
						layout.WidthOfLastCylinderPartlyDrawn = curr.Width - layout.OverflowWidth;
						// Zero means the gap before this drum ended exactly at the content edge,
						// so the previous drum becomes the last one drawn at full width; with no
						// previous drum nothing is drawn.
						if( layout.WidthOfLastCylinderPartlyDrawn == 0 )
						{
							if( layout.IndexOfLastCylinderPartlyDrawn > 0 )
							{
								layout.IndexOfLastCylinderPartlyDrawn = layout.IndexOfLastCylinderPartlyDrawn - 1;
								layout.WidthOfLastCylinderPartlyDrawn = Cylinders[layout.IndexOfLastCylinderPartlyDrawn].Width;
							}
							else
							{
								layout.IndexOfLastCylinderPartlyDrawn = 0;
								layout.WidthOfLastCylinderPartlyDrawn = 0;
							}
						}
						return layout;
					}
					if( index < count - 1 )
					{
						layout.WidthOfWheel = layout.WidthOfWheel + getSpaceBetweenCylinders();
					}
					index++;
				}
				// Every drum fits: the last is drawn whole, and OverflowWidth is zero or negative,
				// the spare width.
				layout.IndexOfLastCylinderPartlyDrawn = index - 1;
				layout.WidthOfLastCylinderPartlyDrawn = Cylinders[layout.IndexOfLastCylinderPartlyDrawn].Width;
				layout.OverflowWidth = layout.WidthOfWheel - availableWidth;
			}
			return layout;
		}

		private Rectangle getCylinderBounds( int cylinderIndex )
		{
			// An index outside the list gives an empty rectangle. Otherwise, with a left margin of
			// 10, widths 50 and 40 and a gap of 1, index 2 starts at X = 10 + 51 + 41 = 102.
			if( cylinderIndex < 0 || cylinderIndex >= cylinders.Count )
			{
				return new Rectangle( 0, 0, 0, 0 );
			}
			Rectangle bounds = new Rectangle( 0, 0, 0, 0 );
			bounds.X = LeftMarginPixels();
			bounds.Y = TopMarginPixels();
			bounds.Height = this.Height - TopMarginPixels() - BottomMarginPixels();
			bounds.Width = cylinders[cylinderIndex].Width;
			// Sums the widths of the drums to the left, each with the gap after it.
			for( int i = 1; i <= cylinderIndex; i++ )
			{
				bounds.X += cylinders[i - 1].Width + getSpaceBetweenCylinders();
			}
			return bounds;
		}

		/// <summary>
		/// Signatures for the Invoke and BeginInvoke calls that the spin thread makes onto the UI
		/// thread.
		/// </summary>
		private delegate void CylinderRedrawHandler( MaskRecreation recreateMask );

		private delegate void SpinCompleteHandler( EventArgs e );
		#endregion
	}
}
