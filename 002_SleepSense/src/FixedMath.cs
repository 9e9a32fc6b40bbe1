/*
 * Implements 16.16 fixed-point arithmetic on ints, where 65536 stands for 1.0. Multiply and Divide
 * widen to long and shift by 16, and Sqrt, Modulo, ArcSin and ArcCosHelper are built from them.
 * Sin, Cos and Tan instead go through float and System.Math, with angles in radians and pi as
 * 205887.
 */
using System;
public sealed class FixedMath
{
    public static int Min(int x, int y)
    {
        if (x < y)
        {
            return x;
        }
        else
        {
            return y;
        }
    }
    public static int Max(int x, int y)
    {
        if (x > y)
        {
            return x;
        }
        else
        {
            return y;
        }
    }
    public static int Abs(int x)
    {
        if (x < 0)
        {
            return -x;
        }
        else
        {
            return x;
        }
    }
    public static int Multiply(int x, int y)
    {
        // The long product carries 32 fractional bits, and shifting by 16 returns it to 16.16. For
        // example, 2.0*3.0 gives 131072*196608>>16 = 393216, which is 6.0.
        return (int)(((long)x * y) >> 16);
    }
    public static int Divide(int x, int y)
    {
        // The dividend is shifted first so the quotient keeps 16 fractional bits. For example,
        // 1.0/2.0 gives (65536<<16)/131072 = 32768, which is 0.5.
        return (int)(((long)x << 16) / y);
    }
    public static int Sqrt(int x)
    {
        int estimate;
        // Below 128.0 the guesses are too far off for three steps: the root of x*256 is taken and
        // divided by 16.
        if (x > 0 && x < 0x800000) return Sqrt(x << 8) >> 4;
        // The first guess divides x by a constant that grows with x's range, so the three Newton
        // steps start near the root.
        if (x < 0x3E80000) estimate = x / 20;
        else if (x < 0x9C40000) estimate = x / 40;
        else if (x < 0x13880000) estimate = x / 60;
        else if (x < 0x27100000) estimate = x / 86;
        else if (x < 0x61A80000) estimate = x / 132;
        else estimate = x / 168;
        // A zero x gives a zero guess, and returning here keeps Divide from dividing by zero.
        if (estimate == 0) return 0;
        // Each Newton step averages the guess with x divided by the guess.
        estimate = (estimate + Divide(x, estimate)) >> 1;
        estimate = (estimate + Divide(x, estimate)) >> 1;
        estimate = (estimate + Divide(x, estimate)) >> 1;
        return estimate;
    }
    public static int Modulo(int x, int y)
    {
        // Uses x - floor(x/y)*y, so the result takes y's sign. For example, -5.0 mod 3.0 gives
        // floor(-1.67) = -2, and -5 + 6 = 1.0.
        return x - Multiply(Floor(Divide(x, y)), y);
    }
    public static int Floor(int x)
    {
        // A negative x with a fraction rounds its magnitude up, moving toward minus infinity. For
        // example, -1.5 (-98304) becomes 163840 & mask, which is -2.0.
        if (x < 0 && (-x & (~(~0 << 16))) != 0) return -((-x + (1 << 16)) & (~0 << 16));
        return (x >> 16) << 16;
    }
    public static int Round(int x)
    {
        // Adding 32768 (0.5) before dropping the fraction rounds halves away from zero, so 2.5
        // becomes 3.0 and -2.5 becomes -3.0.
        if (x < 0) return -((-x + (1 << (16 - 1))) >> 16 << 16);
        return (x + (1 << (16 - 1))) >> 16 << 16;
    }
    public static int ToDegrees(int x)
    {
        // x*180 is a plain int product, so it fits only while x stays below about 11930464 in
        // magnitude.
        return Divide(x * 180, 205887);
    }
    public static int ToRadians(int x)
    {
        return Multiply(x, 205887) / 180;
    }
    public static int Sin(int x)
    {
        // The result carries only float precision, and the cast truncates it toward zero.
        float radians = x / 65536.0f;
        return (int)(System.Math.Sin(radians) * 65536.0f);
    }
    public static int Cos(int x)
    {
        float radians = x / 65536.0f;
        return (int)(System.Math.Cos(radians) * 65536.0f);
    }
    public static int Tan(int x)
    {
        float radians = x / 65536.0f;
        return (int)(System.Math.Tan(radians) * 65536.0f);
    }
    public static int ArcSin(int x)
    {
        // An input beyond ±1.0 is replaced by its positive reciprocal, and the final line maps the
        // result back using pi/2.
        int reduced = x > 65536 ? Divide(65536, x) : (x < -65536 ? Divide(65536, -x) : x);
        int square = Multiply(reduced, reduced);
        // Horner evaluation in the square, with the last multiply by reduced giving odd powers.
        int series = 1365;
        series = Multiply(series, square);
        series -= 5579;
        series = Multiply(series, square);
        series += 11805;
        series = Multiply(series, square);
        series -= 21646;
        series = Multiply(series, square);
        series += 65527;
        series = Multiply(series, reduced);
        return x <= 65536 ? (x >= -65536 ? series : -(102943 - series)) : 102943 - series;// 102943.7388... = pi/2*65536;
    }
    public static int ArcCos(int x)
    {
        // ArcCosHelper holds for 0..1; a negative x gives pi (205887) less the arccos of -x.
        return x < 0 ? 205887 - ArcCosHelper(-x) : ArcCosHelper(x);
    }
    public static int ArcCosHelper(int x)
    {
        // Expects x in 0..1.0, and ArcCos passes the magnitude.
        int root = Sqrt((1 << 16) - x);
        int poly = -1228;
        poly = Multiply(poly, x);
        poly += 4866;
        poly = Multiply(poly, x);
        poly -= 13901;
        poly = Multiply(poly, x);
        poly += 102939;
        poly = Multiply(root, poly);
        return poly;
    }
    public static long Min(long x, long y)
    {
        if (x < y)
        {
            return x;
        }
        else
        {
            return y;
        }
    }
    public static long Max(long x, long y)
    {
        if (x > y)
        {
            return x;
        }
        else
        {
            return y;
        }
    }
    public static long Abs(long x)
    {
        if (x < 0)
        {
            return -x;
        }
        else
        {
            return x;
        }
    }
}
