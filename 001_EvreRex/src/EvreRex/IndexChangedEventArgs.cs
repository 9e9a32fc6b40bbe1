using System;

namespace EvreRex
{
	/// <summary>
	/// Carries a selection change as the index before and after it; both values are fixed at
	/// construction.
	/// </summary>
	public class IndexChangedEventArgs : EventArgs
	{
		#region Methods and Delegates

		int originalIndex;
		int newIndex;


		/// <summary>
		/// Event Accessor, to access the original selection index from the original.
		/// </summary>
		/// <returns> Index of the original selection. </returns>
		public int OriginalIndex
		{
			get
			{
				return originalIndex;
			}
		}

		/// <summary>
		/// Event Accessor, to access the new selection index from the original.
		/// </summary>
		/// <returns> Index of the new selection. </returns>
		public int NewIndex
		{
			get
			{
				return newIndex;
			}
		}

		/// <summary>
		/// Values are stored as given with no range check, so either index may be negative.
		/// </summary>
		public IndexChangedEventArgs( int aOriginalIndex, int aNewIndex )
		{
			originalIndex = aOriginalIndex;
			newIndex = aNewIndex;
		}
	}
	#endregion
}
