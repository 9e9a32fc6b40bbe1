using System;

/// <summary>
/// Opens the accelerometer a GSensorID names: -1 none, 0 the first sensor that opens, 1 and 3
/// AccelerometerSensor (Axcon), 2 and 4 Accelerometer2 (Samsung Mobile SDK), as
/// AppState.GetSensorNames names them. Returns null when no sensor opens.
/// </summary>
public static class SensorRegistry
{
    public static Accelerometer Open(int gsensorId)
    {
        if (gsensorId == 0 || gsensorId == 1 || gsensorId == 3)
        {
            try
            {
                return AccelerometerSensor.Open();
            }
            catch (Exception)
            {
            }
        }
        if (gsensorId == 0 || gsensorId == 2 || gsensorId == 4)
        {
            try
            {
                return Accelerometer2.Create();
            }
            catch (Exception)
            {
            }
        }
        return null;
    }
}
