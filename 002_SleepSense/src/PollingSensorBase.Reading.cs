using System;

/// <summary>
/// The part of PollingSensorBase each sensor supplies: its reading and its descriptive text.
/// </summary>
internal abstract partial class PollingSensorBase
{
    public abstract Acceleration GetAcceleration();
    public abstract string Name();
}
