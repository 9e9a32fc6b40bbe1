using System;

/// <summary>
/// One accelerometer reading: x, y and z in m/s². A phone lying still face up reads about
/// 0, 0, 9.8; face down z is negative, held upright y is positive.
/// </summary>
public struct Acceleration
{
    private double x;
    private double y;
    private double z;
    public Acceleration(double x, double y, double z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }
    /// <summary>
    /// x in m/s².
    /// </summary>
    public double GetX()
    {
        return this.x;
    }
    public void SetX(double value)
    {
        this.x = value;
    }
    /// <summary>
    /// y in m/s².
    /// </summary>
    public double GetY()
    {
        return this.y;
    }
    public void SetY(double value)
    {
        this.y = value;
    }
    /// <summary>
    /// z in m/s².
    /// </summary>
    public double GetZ()
    {
        return this.z;
    }
    public void SetZ(double value)
    {
        this.z = value;
    }
    /// <summary>
    /// The reading with every axis multiplied by the factor.
    /// </summary>
    public Acceleration Scale(double factor)
    {
        return new Acceleration(this.x * factor, this.y * factor, this.z * factor);
    }
    /// <summary>
    /// The way the phone lies: the axis that carries most of the gravity and its sign.
    /// </summary>
    public SensorStatus ToStatus()
    {
        double ax = Math.Abs(this.x);
        double ay = Math.Abs(this.y);
        double az = Math.Abs(this.z);
        if (az >= ax && az >= ay)
        {
            return this.z >= 0.0 ? SensorStatus.FaceUp : SensorStatus.FaceDown;
        }
        if (ay >= ax)
        {
            return this.y >= 0.0 ? SensorStatus.Upright : SensorStatus.UpsideDown;
        }
        return this.x >= 0.0 ? SensorStatus.TiltedRight : SensorStatus.TiltedLeft;
    }
    public override string ToString()
    {
        return string.Format("{0:0.00} {1:0.00} {2:0.00}", this.x, this.y, this.z);
    }
}
