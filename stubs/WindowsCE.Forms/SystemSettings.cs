// Stand-in for Microsoft.WindowsCE.Forms.SystemSettings (the phone's display settings): the screen
// orientation comes from System.Windows.Forms.SystemInformation.
namespace Microsoft.WindowsCE.Forms
{
    public static class SystemSettings
    {
        public static System.Windows.Forms.ScreenOrientation ScreenOrientation
        {
            get { return System.Windows.Forms.SystemInformation.ScreenOrientation; }
        }
    }
}
