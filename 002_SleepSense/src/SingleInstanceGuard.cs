using System;
using System.Threading;

/// <summary>
/// Holds a named mutex while the program runs, so a second start with the same name can tell that
/// one is already running.
/// </summary>
internal sealed class SingleInstanceGuard : IDisposable
{
    private Mutex mutex;
    private bool first;
    public SingleInstanceGuard(string name)
    {
        this.mutex = new Mutex(true, name, out this.first);
    }
    /// <summary>
    /// True for the only instance of this name.
    /// </summary>
    public bool a()
    {
        return this.first;
    }
    public void Dispose()
    {
        if (this.mutex != null)
        {
            if (this.first)
            {
                this.mutex.ReleaseMutex();
            }
            this.mutex.Close();
            this.mutex = null;
        }
    }
}
