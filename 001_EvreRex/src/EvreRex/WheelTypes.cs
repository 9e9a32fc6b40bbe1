namespace EvreRex
{
	/// <summary>
	/// Fixed numbers of the wheel's drawing.
	/// </summary>
	internal static class WheelConstants
	{
		/// <summary>
		/// The content height divided by this is the height of the cursor band and of one item,
		/// so a drum shows this many items.
		/// </summary>
		public const int GapDenominator = 5;
	}

	/// <summary>
	/// Where the drums fall in the wheel's content width, as worked out by iWheel.getLayoutInfo.
	/// </summary>
	internal class CylinderLayout
	{
		public int WidthOfWheel;
		public int OverflowWidth;
		public int IndexOfLastCylinderPartlyDrawn;
		public int WidthOfLastCylinderPartlyDrawn;
	}
}
