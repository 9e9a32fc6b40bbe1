using System;
using System.Runtime.InteropServices;

/// <summary>
/// Holds the phone's named mutex while the program runs, so a second start with the same name
/// can tell that one is already running.
/// </summary>
internal sealed class SingleInstanceGuard : IDisposable
{
    private const int ErrorAlreadyExists = 183;
    [DllImport("coredll.dll", EntryPoint = "CreateMutexW", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern IntPtr CreateMutex(IntPtr attributes, bool initialOwner, string name);
    [DllImport("coredll.dll")]
    private static extern bool CloseHandle(IntPtr handle);
    private IntPtr mutex;
    private bool first;
    public SingleInstanceGuard(string name)
    {
        this.mutex = CreateMutex(IntPtr.Zero, true, name);
        this.first = this.mutex != IntPtr.Zero && Marshal.GetLastWin32Error() != ErrorAlreadyExists;
    }
    /// <summary>
    /// True for the only instance of this name.
    /// </summary>
    public bool IsFirstInstance()
    {
        return this.first;
    }
    public void Dispose()
    {
        if (this.mutex != IntPtr.Zero)
        {
            CloseHandle(this.mutex);
            this.mutex = IntPtr.Zero;
        }
    }
}
