using System;
using System.Drawing;
using System.Security.Permissions;

namespace EvreRex
{
	/// <summary>
	/// Represents plain text cylinder that accepts any objects and prints theirs ToString() method results, 
	/// aligned horizontally by cylinder's length.
	/// </summary>
	public class TextCylinder: Cylinder
	{
		#region Fields

		// StringAlignment already has HorizontalTextAlignment meaning,
		// so we use it instead of HorizontalTextAlignment
		private StringAlignment m_HorzTextAlign;
		private Color m_ForeColor;
		private Font m_Font;

		#endregion

		/// <summary>
		/// Constructs instance of TextCylinder class.
		/// </summary>
		public TextCylinder()
		{
			m_ForeColor = Color.Black;
			// The font and color set here are the defaults that the ShouldSerialize methods
			// compare against, so both must change together.
			m_Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold);
			// Centered by default
			m_HorzTextAlign = StringAlignment.Center;
			// An empty array, so drawing code never meets a null Data.
			m_Data = new string[0];
		}
		/// <summary>
		/// Constructs instance of TextCylinder class.
		/// 
		/// </summary>
		/// <param name="data">Array to initialize Cylinder.Data property</param>
		public TextCylinder(string[] data): this()
		{
			// Assigned directly, not through SetData, so the caller's array is kept by reference
			// and a null argument is stored as is.
			m_Data = data;
		}

		#region Properties

		/// <summary>
		/// Gets or sets horizontal text alignment of items.
		/// </summary>
		public StringAlignment HorizontalTextAlignment
		{
			get{ return m_HorzTextAlign; }
			set
			{
				if (m_HorzTextAlign != value)
				{	
					m_HorzTextAlign = value;
					OnChanged(CylinderChangeType.ContentChanged);
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the text.
		/// </summary>
		public Color ForeColor
		{
			get{ return m_ForeColor; }
			set
			{
				if (m_ForeColor != value)
				{
					m_ForeColor = value;
					OnChanged(CylinderChangeType.ContentChanged);
				}
			}
		}

		/// <summary>
		/// Gets or sets font of the text.
		/// </summary>
		public Font Font
		{
			get { return m_Font; }
			set
			{
				if (m_Font != value)
				{	
					m_Font = value;
					OnChanged(CylinderChangeType.ContentChanged);
				}
			}
		}

		/// <summary>
		/// Sets or gets cylinder strings.
		/// </summary>
		public string[] Strings
		{
			// The cast throws if Data was set to an array that is not a string array.
			get { return (string[])m_Data; }
			set { SetData(value); }
		}


		#endregion

		#region Drawing

		/// <summary>
		/// Draws item on specified point of canvas.
		/// </summary>
		/// <param name="aGraphics">Graphics environment in which draw.</param>
		/// <param name="aRectF">Rectangle of item.</param>
		/// <param name="aIndex">Index of item.</param>
		protected override void DrawItem(Graphics aGraphics,
				RectangleF aRectF, int aIndex)
		{
			// Items that are not strings, including null entries, are skipped and leave their
			// rectangle blank.
			if (!(m_Data[aIndex] is string))
				return;

			string temp = (string)m_Data[aIndex];
			// Text is centred vertically and never wrapped, so long items are clipped at the item
			// rectangle.
			StringFormat sf = new StringFormat();
			sf.LineAlignment = StringAlignment.Center;
			sf.FormatFlags = StringFormatFlags.NoWrap;
			sf.Alignment = m_HorzTextAlign;
			// A brush is requested from BrushFactory on every item draw and is never disposed
			// here.
			aGraphics.DrawString(temp, Font, BrushFactory.GetSolidBrush(ForeColor),
				aRectF, sf);
			sf.Dispose();
		}
		#endregion

		#region Serialization

		///// <summary>
		///// Determines whether the property value should be serialized (at runtime by a visual designer).
		///// </summary>
		///// <returns>true, if the property value should be serialized; otherwise, false</returns>
		protected virtual bool ShouldSerializeForeColor()
		{
			return this.ForeColor != Color.Black;
		}
		///// <summary>
		///// Determines whether the property value should be serialized (at runtime by a visual designer).
		///// </summary>
		///// <returns>true, if the property value should be serialized; otherwise, false</returns>
		protected virtual bool ShouldSerializeFont()
		{
			// Font is serialized only if it differs from the constructor default in name, size or
			// style.
			return m_Font.Name != "Microsoft Sans Serif" || m_Font.Size != 8F || m_Font.Style != FontStyle.Bold;
		}

		///// <summary>
		///// Determines whether the property value should be serialized (at runtime by a visual designer).
		///// </summary>
		///// <returns>true, if the property value should be serialized; otherwise, false</returns>
		protected virtual bool ShouldSerializeHorizontalTextAlignment()
		{
			return HorizontalTextAlignment != StringAlignment.Center;
		}


		#endregion
	}

}
