/*
 * Returns the first source that opens, trying SpeedSensor and then FallbackInfoSource and
 * swallowing any exception; returns null when both fail.
 */
using System;

public static class SystemInfoFactory
{
    public static DeviceInfo Create()
    {
        try
        {
            return SpeedSensor.Open();
        }
        catch (Exception)
        {
        }
        try
        {
            return FallbackInfoSource.Open();
        }
        catch (Exception)
        {
        }
        return null;
    }
}
