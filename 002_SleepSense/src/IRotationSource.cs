using System;

/// <summary>
/// Something that reports wheel turns (WheelHook) to its RotationHandlers.
/// </summary>
public interface IRotationSource : IDisposable
{
    void AddRotated(RotationHandler handler);
    void RemoveRotated(RotationHandler handler);
}
