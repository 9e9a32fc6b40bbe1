using System;

/// <summary>
/// Three values of one sensor query, shown in Accelerometer2's descriptive text.
/// </summary>
public struct SensorReading
{
    public float a;
    public float b;
    public float c;
}

/// <summary>
/// Reads the Samsung accelerometer's current vector into a SensorReading.
/// </summary>
internal static class SensorHelper
{
    public static SmiResult a(ref SensorReading reading)
    {
        Accelerometer2.AccelerometerVector vector = default(Accelerometer2.AccelerometerVector);
        SmiResult result = Accelerometer2.SmiAccelerometerGetVector(ref vector);
        reading.a = vector.X;
        reading.b = vector.Y;
        reading.c = vector.Z;
        return result;
    }
}
