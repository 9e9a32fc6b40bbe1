using System.ComponentModel;

namespace EvreRex
{
	/// <summary>
	/// A margin size: a number of pixels, or a percentage of the wheel's width or height.
	/// Raises PropertyChanged when Unit or Quantity changes.
	/// </summary>
	public class Distance : INotifyPropertyChanged
	{
		private DistanceUnits m_Unit = DistanceUnits.Pixels;
		private int m_Quantity;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Gets or sets the unit of Quantity.
		/// </summary>
		public DistanceUnits Unit
		{
			get { return m_Unit; }
			set
			{
				if( m_Unit != value )
				{
					m_Unit = value;
					OnPropertyChanged( "Unit" );
				}
			}
		}

		/// <summary>
		/// Gets or sets the size, in Unit.
		/// </summary>
		public int Quantity
		{
			get { return m_Quantity; }
			set
			{
				if( m_Quantity != value )
				{
					m_Quantity = value;
					OnPropertyChanged( "Quantity" );
				}
			}
		}

		protected virtual void OnPropertyChanged( string propertyName )
		{
			if( PropertyChanged != null )
			{
				PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}

		/// <summary>
		/// Returns the distance as "10px" or "10%".
		/// </summary>
		public override string ToString()
		{
			return m_Quantity.ToString() + ( m_Unit == DistanceUnits.Percentage ? "%" : "px" );
		}
	}
}
