using System;
using System.Collections;
using System.Collections.Generic;

namespace EvreRex
{
	/// <summary>
	/// The drums of one wheel, left to right. Adding, inserting, removing and clearing drums, and
	/// any change a drum reports, raise ListChanged with the kind of change and the drum's index.
	/// </summary>
	public class CylinderCollection : IEnumerable<Cylinder>
	{
		private List<Cylinder> m_List = new List<Cylinder>();
		private iWheel m_Owner;

		/// <summary>
		/// Raised when a drum changes or drums are added or removed.
		/// </summary>
		internal event CylindersChangedHandler ListChanged;

		/// <summary>
		/// Constructs the drum collection of a wheel.
		/// </summary>
		public CylinderCollection( iWheel owner )
		{
			m_Owner = owner;
		}

		/// <summary>
		/// Gets the drum at the given index.
		/// </summary>
		public Cylinder this[int index]
		{
			get { return m_List[index]; }
		}

		/// <summary>
		/// Gets the number of drums.
		/// </summary>
		public int Count
		{
			get { return m_List.Count; }
		}

		/// <summary>
		/// Adds a drum at the right end.
		/// </summary>
		public void Add( Cylinder cylinder )
		{
			Insert( m_List.Count, cylinder );
		}

		/// <summary>
		/// Inserts a drum at the given index.
		/// </summary>
		public void Insert( int index, Cylinder cylinder )
		{
			m_List.Insert( index, cylinder );
			cylinder.m_Owner = this;
			onListChanged( CylinderChangeType.CylinderInserted, index );
		}

		/// <summary>
		/// Removes a drum; a drum that is not in the collection is ignored.
		/// </summary>
		public void Remove( Cylinder cylinder )
		{
			int index = m_List.IndexOf( cylinder );
			if( index < 0 )
			{
				return;
			}
			m_List.RemoveAt( index );
			cylinder.m_Owner = null;
			onListChanged( CylinderChangeType.OneCylinderRemoved, index );
		}

		/// <summary>
		/// Removes all drums.
		/// </summary>
		public void Clear()
		{
			foreach( Cylinder curr in m_List )
			{
				curr.m_Owner = null;
			}
			m_List.Clear();
			onListChanged( CylinderChangeType.AllCylindersRemoved, -1 );
		}

		public IEnumerator<Cylinder> GetEnumerator()
		{
			return m_List.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_List.GetEnumerator();
		}

		/// <summary>
		/// Called by a drum of this collection when it changed.
		/// </summary>
		internal void OnCylinderChanged( Cylinder cylinder, CylinderChangeType change )
		{
			onListChanged( change, m_List.IndexOf( cylinder ) );
		}

		private void onListChanged( CylinderChangeType change, int index )
		{
			if( ListChanged != null )
			{
				ListChanged( this, new CylindersChangedEventArgs( change, index ) );
			}
		}
	}
}
