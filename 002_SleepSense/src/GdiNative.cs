/*
 * Declares the native Windows CE functions used for text, fonts, bitmaps, device contexts and raw
 * memory, and adds LoadBitmap, which tries one bitmap loader and falls back to another.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;

internal sealed class GdiNative
{
	/// <summary>
	/// Takes a pointer to a LOGFONT already laid out in unmanaged memory, such as one from
	/// LocalAlloc.
	/// </summary>
	[DllImport("Coredll")]
	public static extern IntPtr CreateFontIndirect(IntPtr logFont);
	[DllImport("Coredll")]
	public static extern int SetTextColor(IntPtr hdc, int color);
	/// <summary>
	/// This overload allows a null rectangle pointer; the next one passes a rectangle struct by
	/// reference.
	/// </summary>
	[DllImport("Coredll")]
	public static extern int DrawText(IntPtr hdc, string text, int length, IntPtr rect, uint format);
	[DllImport("Coredll")]
	public static extern int DrawText(IntPtr hdc, string text, int length, ref RectStruct rect, uint format);
	[DllImport("Coredll")]
	public static extern int ExtTextOut(IntPtr hdc, int x, int y, uint options, ref RectStruct rect, string text, int length, int[] widths);
	[DllImport("Coredll")]
	public static extern int GetTextMetrics(IntPtr hdc, ref TextMetricStruct metrics);
	/// <summary>
	/// fitCount receives how many characters fit within maxExtent, and widths the running extents.
	/// </summary>
	[DllImport("Coredll")]
	public static extern int GetTextExtentExPoint(IntPtr hdc, string text, int length, int maxExtent, out int fitCount, int[] widths, ref SizeStruct size);
	[DllImport("Coredll")]
	public static extern IntPtr LocalAlloc(int flags, int size);
	[DllImport("Coredll")]
	public static extern void LocalFree(IntPtr memory);
	/// <summary>
	/// Raw byte copy between pointers; callers need an unsafe context.
	/// </summary>
	[DllImport("Coredll")]
	public extern unsafe static void memcpy(byte* destination, byte* source, int count);
	[DllImport("Coredll")]
	public static extern bool DeleteObject(IntPtr handle);
	[DllImport("Coredll")]
	public static extern IntPtr SelectObject(IntPtr hdc, IntPtr handle);
	[DllImport("Coredll")]
	public static extern int GetObject(IntPtr handle, int size, ref BitmapStruct bitmap);
	/// <summary>
	/// Imported by ordinal and reached only through LoadBitmap.
	/// </summary>
	[DllImport("aygshell.dll", EntryPoint="#75")]
	extern static IntPtr SHLoadDIBitmap(string fileName);
	[DllImport("imageloader.dll", CharSet=CharSet.Unicode)]
	public static extern IntPtr LoadBitmapFromResource(IntPtr module, uint resourceId, string resourceType, IntPtr reserved);
	[DllImport("imageloader.dll", CharSet=CharSet.Unicode)]
	public static extern IntPtr LoadBitmapFromFilename(IntPtr reserved, string fileName);
	/// <summary>
	/// This overload returns the bits pointer through a ref IntPtr.
	/// </summary>
	[DllImport("coredll")]
	public static extern IntPtr CreateDIBSection(IntPtr hdc, IntPtr bitmapInfo, uint usage, ref IntPtr bits, IntPtr section, uint offset);
	/// <summary>
	/// SetLastError lets Marshal.GetLastWin32Error report why the call failed.
	/// </summary>
	[DllImport("coredll", SetLastError=true)]
	public unsafe static extern IntPtr CreateDIBSection(IntPtr hdc, byte* bitmapInfo, uint usage, byte** bits, IntPtr section, uint offset);
	[DllImport("Coredll")]
	public static extern bool BitBlt(IntPtr destination, int x, int y, int width, int height, IntPtr source, int sourceX, int sourceY, uint rop);
	[DllImport("Coredll")]
	public static extern int StretchBlt(IntPtr destination, int x, int y, int width, int height, IntPtr source, int sourceX, int sourceY, int sourceWidth, int sourceHeight, uint rop);
	[DllImport("Coredll")]
	public static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int width, int height);
	[DllImport("coredll")]
	public static extern int GetDeviceCaps(IntPtr hdc, int index);
	[DllImport("Coredll")]
	public static extern int SetBkColor(IntPtr hdc, int color);
	[DllImport("Coredll")]
	public static extern int SetBkMode(IntPtr hdc, int mode);
	[DllImport("coredll.dll")]
	public static extern int GetLastError();
	[DllImport("coredll.dll")]
	public static extern IntPtr GetCapture();
	[DllImport("coredll.dll")]
	public static extern IntPtr GetActiveWindow();
	[DllImport("Coredll")]
	public static extern IntPtr GetDC(IntPtr window);
	/// <summary>
	/// One overload takes the device context alone, the other the window as well.
	/// </summary>
	[DllImport("Coredll")]
	public static extern void ReleaseDC(IntPtr hdc);
	[DllImport("Coredll")]
	public static extern int ReleaseDC(IntPtr window, IntPtr hdc);
	[DllImport("Coredll")]
	public static extern IntPtr CreateCompatibleDC(IntPtr hdc);
	[DllImport("Coredll")]
	public static extern bool DeleteDC(IntPtr hdc);
	/// <summary>
	/// A zero handle from the first loader triggers the second; if both fail the result is
	/// IntPtr.Zero. The bitmap handle is released with DeleteObject.
	/// </summary>
	public static IntPtr LoadBitmap(string fileName)
	{
		IntPtr intPtr = GdiNative.SHLoadDIBitmap(fileName);
		if (intPtr == IntPtr.Zero)
		{
			return GdiNative.LoadBitmapFromFilename(IntPtr.Zero, fileName);
		}
		return intPtr;
	}
}
