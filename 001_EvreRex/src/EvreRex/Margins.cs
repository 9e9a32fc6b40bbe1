using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace EvreRex
{
	/// <summary>
	/// Class to store decor margins of gadget.
	/// Decor margin divides gadget rectangle onto fixed (Margins) and flexible (Client) areas 
	/// </summary>
	public class Margins : INotifyPropertyChanged
	{
		private Distance m_Left;
		private Distance m_Right;
		private Distance m_Top;
		private Distance m_Bottom;

		private PropertyChangedEventHandler m_MarginsChanged;

		/// <summary>
		/// Initializes a new instance of the Margins class.
		/// </summary>
		public Margins()
		{
			// Each margin gets its own Distance and the handler is attached here, so a change
			// inside any of the four Distances is forwarded as a Margins change without the
			// setters being called.
			m_Left = new Distance();
			m_Left.PropertyChanged += new PropertyChangedEventHandler(MarginChanged);

			m_Right = new Distance();
			m_Right.PropertyChanged += new PropertyChangedEventHandler(MarginChanged);

			m_Top = new Distance();
			m_Top.PropertyChanged += new PropertyChangedEventHandler(MarginChanged);

			m_Bottom = new Distance();
			m_Bottom.PropertyChanged += new PropertyChangedEventHandler(MarginChanged);
		}

		/// <summary>
		/// List of properties that notify about change value.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			// Add and remove lock on this instance, so subscribers can be added or removed from
			// other threads without losing a handler in the combined delegate.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { m_MarginsChanged += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { m_MarginsChanged -= value; }
		}

		#region Properties

		/// <summary>
		/// Gets or sets left fixed margin of gadget client area.
		/// </summary>
		public Distance Left
		{
			get { return m_Left; }
			set
			{
				// Comparison is by reference unless Distance overloads the operator; assigning the
				// current object again raises nothing and leaves the subscription as it is.
				if (m_Left != value)
				{
					// The old Distance is unsubscribed before it is replaced, so it no longer
					// raises Margins events and keeps no reference to this object. A null value
					// would throw on the following subscribe.
					m_Left.PropertyChanged -= new PropertyChangedEventHandler(MarginChanged);
					m_Left = value;
					m_Left.PropertyChanged += new PropertyChangedEventHandler(MarginChanged);
					PropertyChangedEventArgs ev = new PropertyChangedEventArgs("Left");
					OnMarginsChanged(ev);
				}
			}
		}

		/// <summary>
		/// Gets or sets right fixed margin of gadget client area.
		/// </summary>
		public Distance Right
		{
			get { return m_Right; }
			set
			{
				if (m_Right != value)
				{
					m_Right.PropertyChanged -= new PropertyChangedEventHandler(MarginChanged);
					m_Right = value;
					m_Right.PropertyChanged += new PropertyChangedEventHandler(MarginChanged);
					PropertyChangedEventArgs ev = new PropertyChangedEventArgs("Right");
					OnMarginsChanged(ev);
				}
			}
		}

		/// <summary>
		/// Gets or sets top fixed margin of gadget client area.
		/// </summary>
		public Distance Top
		{
			get { return m_Top; }
			set
			{
				if (m_Top != value)
				{
					m_Top.PropertyChanged -= new PropertyChangedEventHandler(MarginChanged);
					m_Top = value;
					m_Top.PropertyChanged += new PropertyChangedEventHandler(MarginChanged);
					PropertyChangedEventArgs ev = new PropertyChangedEventArgs("Top");
					OnMarginsChanged(ev);
				}
			}
		}

		/// <summary>
		/// Gets or sets bottom fixed margin of gadget client area.
		/// </summary>
		public Distance Bottom
		{
			get { return m_Bottom; }
			set
			{
				if (m_Bottom != value)
				{
					m_Bottom.PropertyChanged -= new PropertyChangedEventHandler(MarginChanged);
					m_Bottom = value;
					m_Bottom.PropertyChanged += new PropertyChangedEventHandler(MarginChanged);
					PropertyChangedEventArgs ev = new PropertyChangedEventArgs("Bottom");
					OnMarginsChanged(ev);
				}
			}
		}

		#endregion

		/// <summary>
		/// Raises the PropertyChanged event.
		/// </summary>
		/// <param name="e">Contains information about the event occurrence.</param>
		protected virtual void OnMarginsChanged(PropertyChangedEventArgs e)
		{
			// With no subscribers the delegate is null and nothing is raised.
			if (m_MarginsChanged != null)
				m_MarginsChanged(this, e);
		}

		/// <summary>
		/// Returns a human-readable string that represents the margins of gadget
		/// in form "*,*,*,*," (where * is Distance)
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Produces four comma-joined Distance strings with a trailing comma, so an empty
			// result is never returned.
			return (Left.ToString() + "," + Right.ToString() + "," + Top.ToString() + "," + Bottom.ToString() + ",");
		}

		/// <summary>
		/// Passes the Distance's own event arguments through, so subscribers see the inner property
		/// name, not "Left", "Right", "Top" or "Bottom".
		/// </summary>
		private void MarginChanged(object sender, PropertyChangedEventArgs e)
		{
			OnMarginsChanged(e);
		}

	}
}
