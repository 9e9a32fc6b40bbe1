namespace EvreRex
{
	/// <summary>
	/// Specifies how the background is filled.
	/// </summary>
	public enum BackColorFillType
	{
		PlainFill = 0,
		GradientFill = 1,
		Transparent = 2
	}

	/// <summary>
	/// Specifies the kind of change that happened to a cylinder.
	/// </summary>
	public enum CylinderChangeType
	{
		/// <summary>
		/// A change that alters cylinder size, as distinct from one that only needs a repaint of
		/// content.
		/// </summary>
		DimensionsChanged = 0,
		ContentChanged = 1,
		NoVisualChanged = 2,
		AllCylindersRemoved = 3,
		CylinderInserted = 4,
		OneCylinderRemoved = 5
	}

	/// <summary>
	/// Specifies the units a distance is measured in.
	/// </summary>
	public enum DistanceUnits
	{
		/// <summary>
		/// Percentage distances are measured relative to the gadget size, not in fixed pixels.
		/// </summary>
		Pixels = 0,
		Percentage = 1
	}

	/// <summary>
	/// Specifies the alignment of an image.
	/// </summary>
	public enum ImageAlignment
	{
		TopLeft = 0,
		TopCenter = 1,
		TopRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		BottomLeft = 6,
		BottomCenter = 7,
		BottomRight = 8
	}

	/// <summary>
	/// Represents the method that handles a change of the selected index.
	/// </summary>
	public delegate void IndexChangedEventHandler(object sender, IndexChangedEventArgs e);
}
