using System;
using System.Runtime.InteropServices;

/// <summary>
/// The Windows CE GDI structs GdiNative passes to coredll: RECT, TEXTMETRICW, SIZE and BITMAP.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct RectStruct
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
}

[StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
public struct TextMetricStruct
{
    public int Height;
    public int Ascent;
    public int Descent;
    public int InternalLeading;
    public int ExternalLeading;
    public int AveCharWidth;
    public int MaxCharWidth;
    public int Weight;
    public int Overhang;
    public int DigitizedAspectX;
    public int DigitizedAspectY;
    public char FirstChar;
    public char LastChar;
    public char DefaultChar;
    public char BreakChar;
    public byte Italic;
    public byte Underlined;
    public byte StruckOut;
    public byte PitchAndFamily;
    public byte CharSet;
}

[StructLayout(LayoutKind.Sequential)]
public struct SizeStruct
{
    public int Width;
    public int Height;
}

[StructLayout(LayoutKind.Sequential)]
public struct BitmapStruct
{
    public int Type;
    public int Width;
    public int Height;
    public int WidthBytes;
    public ushort Planes;
    public ushort BitsPixel;
    public IntPtr Bits;
}
