// Stand-in for Microsoft.WindowsMobile.Status (the phone's system state notifications). The phone
// here is not in a cradle and runs on mains power with a full battery, unless the environment
// variable SLEEPSENSE_BATTERY gives a battery percentage: then it runs on battery at that level.
// The state never changes while the program runs, so Changed is never raised.
using System;

namespace Microsoft.WindowsMobile.Status
{
    public enum SystemProperty
    {
        /// <summary>1 when the phone sits in its cradle, else 0.</summary>
        CradlePresent,
        /// <summary>Battery charge in percent (0-100).</summary>
        PowerBatteryStrength,
        /// <summary>1 when the phone runs on mains power, else 0.</summary>
        PowerLinePresent
    }

    public delegate void ChangeEventHandler(object sender, ChangeEventArgs args);

    public class ChangeEventArgs : EventArgs
    {
        private readonly object newValue;

        public ChangeEventArgs(object newValue)
        {
            this.newValue = newValue;
        }

        public object NewValue
        {
            get { return newValue; }
        }
    }

    /// <summary>Watches one system property.</summary>
    public class SystemState : IDisposable
    {
        private readonly SystemProperty property;

        public SystemState(SystemProperty property)
        {
            this.property = property;
        }

        public event ChangeEventHandler Changed;

        public object CurrentValue
        {
            get { return GetValue(property); }
        }

        /// <summary>The property's value, an int.</summary>
        public static object GetValue(SystemProperty property)
        {
            int battery;
            bool onBattery = int.TryParse(Environment.GetEnvironmentVariable("SLEEPSENSE_BATTERY"), out battery);
            switch (property)
            {
                case SystemProperty.PowerBatteryStrength:
                    return onBattery ? battery : 100;
                case SystemProperty.PowerLinePresent:
                    return onBattery ? 0 : 1;
                default:
                    return 0;
            }
        }

        public void Dispose()
        {
            Changed = null;
        }
    }
}
