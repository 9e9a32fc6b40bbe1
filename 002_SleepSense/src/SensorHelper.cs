using System;

/// <summary>
/// Three values of one sensor query, shown in Accelerometer2's descriptive text.
/// </summary>
public struct SensorReading
{
    public float X;
    public float Y;
    public float Z;
}

/// <summary>
/// Reads the Samsung accelerometer's current vector into a SensorReading.
/// </summary>
internal static class SensorHelper
{
    public static SmiResult ReadVector(ref SensorReading reading)
    {
        Accelerometer2.AccelerometerVector vector = default(Accelerometer2.AccelerometerVector);
        SmiResult result = Accelerometer2.SmiAccelerometerGetVector(ref vector);
        reading.X = vector.X;
        reading.Y = vector.Y;
        reading.Z = vector.Z;
        return result;
    }
}
