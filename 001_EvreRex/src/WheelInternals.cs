/// <summary>
/// Masks that have to be recreated.
/// </summary>
internal enum MaskRecreation
{
	/// <summary>
	/// These are bit flags; RecreateAllMasks is 7, the OR of the three single masks 1, 2 and 4.
	/// </summary>
	None = 0,
	RecreateCursorMask = 1,
	RecreateCylinderShadowMask = 2,
	RecreateOverallMask = 4,
	RecreateAllMasks = 7
}

/// <summary>
/// The fields are in left, top, right, bottom order, matching the native RECT layout.
/// </summary>
internal struct NativeRect
{
	public int Left;
	public int Top;
	public int Right;
	public int Bottom;
}

internal delegate void CylindersChangedHandler(object sender, EvreRex.CylindersChangedEventArgs e);
