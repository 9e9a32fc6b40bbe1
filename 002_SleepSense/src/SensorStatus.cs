/// <summary>
/// A sensor's state: Ready for a sensor that only reports readings, otherwise the way the phone
/// lies (Acceleration.ToStatus).
/// </summary>
public enum SensorStatus
{
    Ready,
    FaceUp,
    FaceDown,
    Upright,
    UpsideDown,
    TiltedLeft,
    TiltedRight
}
