using System;

namespace EvreRex
{
	/// <summary>
	/// Tells what changed in a wheel's drum collection and at which drum index (-1 when all drums
	/// were removed; after a removal the index may be past the end).
	/// </summary>
	public class CylindersChangedEventArgs : EventArgs
	{
		private CylinderChangeType m_ChangeType;
		private int m_CylinderIndex;

		public CylindersChangedEventArgs( CylinderChangeType changeType, int cylinderIndex )
		{
			m_ChangeType = changeType;
			m_CylinderIndex = cylinderIndex;
		}

		/// <summary>
		/// Gets the kind of change.
		/// </summary>
		public CylinderChangeType ChangeType
		{
			get { return m_ChangeType; }
		}

		/// <summary>
		/// Gets the index of the drum concerned.
		/// </summary>
		public int CylinderIndex
		{
			get { return m_CylinderIndex; }
		}
	}
}
