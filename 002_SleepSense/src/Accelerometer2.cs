/*
 * Reads a device accelerometer through a native library's exported functions and serves the
 * readings through PollingSensorBase overrides. GetAcceleration fills a reused vector field with a
 * native call and copies its three axes into an Acceleration. It then checks the status code,
 * throwing on failure, before scaling the result. Name builds its text from
 * SensorHelper.ReadVector instead of the native vector. Instances come only from Create.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class Accelerometer2 : PollingSensorBase
{
	public struct AccelerometerVector
	{
		public float X;

		public float Y;

		public float Z;
	}

	public struct AccelerometerCapabilities
	{
		public uint Capabilities;
	}

	/// <summary>
	/// Shared by every GetAcceleration call on this instance, so concurrent calls write into the
	/// same struct.
	/// </summary>
	private Accelerometer2.AccelerometerVector vector = default(Accelerometer2.AccelerometerVector);

	[DllImport("SamsungMobileSDK_2.dll", EntryPoint = "SmiAccelerometerGetVector")]
	public static extern SmiResult SmiAccelerometerGetVector(ref Accelerometer2.AccelerometerVector vector);

	[DllImport("SamsungMobileSDK_2.dll", EntryPoint = "SmiAccelerometerGetCapabilities")]
	public static extern SmiResult SmiAccelerometerGetCapabilities(ref Accelerometer2.AccelerometerCapabilities capabilities);

	[DllImport("SamsungMobileSDK_2.dll", EntryPoint = "SmiAccelerometerRegisterHandler")]
	public static extern SmiResult SmiAccelerometerRegisterHandler(uint period, EventHandler handler);

	[DllImport("SamsungMobileSDK_2.dll", EntryPoint = "SmiAccelerometerUnregisterHandler")]
	public static extern SmiResult SmiAccelerometerUnregisterHandler();

	/// <summary>
	/// Private, so the static Create is the only way to get an instance.
	/// </summary>
	private Accelerometer2()
	{
	}

	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	}

	public static Accelerometer2 Create()
	{
		return new Accelerometer2();
	}

	public override string Name()
	{
		SensorReading reading = default(SensorReading);
		// Name takes its numbers from SensorHelper rather than from the native call, so it works
		// even when SmiAccelerometerGetVector would fail.
		SensorHelper.ReadVector(ref reading);
		string text = string.Format(StringTable.Get(746942663), new object[]
		{
			reading.X,
			reading.Y,
			reading.Z
		});
		return StringTable.Get(746942513) + text;
	}

	public override Acceleration GetAcceleration()
	{
		Acceleration result = default(Acceleration);
		// The axes are copied before the status is checked, but on failure the throw below means
		// those copied values are never returned.
		SmiResult smiResult = Accelerometer2.SmiAccelerometerGetVector(ref this.vector);
		result.SetX(this.vector.X);
		result.SetY(this.vector.Y);
		result.SetZ(this.vector.Z);
		double scale = 10.0;
		// Zero is success; any other status throws, with its value formatted into the message.
		if (smiResult != 0)
		{
			throw new InvalidOperationException(string.Format(StringTable.Get(746934901), smiResult.ToString()));
		}
		// The result is passed through Scale with a factor of 10 before being returned.
		return result.Scale(scale);
	}
}
