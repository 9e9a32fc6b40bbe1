/// <summary>
/// Called on a wheel turn with its speed and the angle turned since the previous step.
/// </summary>
public delegate void RotationHandler(double speed, double angle);
