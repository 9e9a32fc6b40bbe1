/*
 * Turns a polled sensor into one that raises status changes. Adding a handler starts a background
 * worker that calls GetAcceleration once a second and converts the reading to a SensorStatus. A
 * new status is adopted only after three consecutive polls report it, which takes about three
 * seconds. The worker then sends the wake message, and the MessageHostBase window calls
 * OnWakeMessage, which invokes the handlers. Removing the last handler stops the worker.
 */
using System;
using System.Threading;

internal abstract partial class PollingSensorBase : MessageHostBase, Accelerometer, IDisposable
{
    protected SensorStatus currentStatus;
    private SensorChangedHandler statusChanged;
    public PollingSensorBase()
    {
        // Reads an initial status, so a subclass's GetAcceleration must already work before that
        // subclass's own constructor body runs.
        currentStatus = this.GetAcceleration().ToStatus();
    }
    private void PollStatus()
    {
        SensorStatus lastStatus = currentStatus;
        int stableCount = 0;
        while (true)
        {
            try
            {
                SensorStatus status = this.GetAcceleration().ToStatus();
                if (status != lastStatus)
                {
                    stableCount = 0;
                }
                lastStatus = status;
                if (status != currentStatus)
                {
                    stableCount++;
                }
                // stableCount counts consecutive polls that agree with each other and differ from
                // currentStatus. The first differing poll sets it to 1, so the third such poll
                // takes it past 2.
                if (stableCount > 2)
                {
                    currentStatus = (lastStatus = status);
                    stableCount = 0;
                    base.SendWakeMessage();
                }
            }
            catch (Exception)
            {
            }
            // Failed reads are swallowed above, and the poll repeats a second later.
            Thread.Sleep(1000);
        }
    }
    public void AddStatusChanged(SensorChangedHandler handler)
    {
        this.statusChanged += handler;
        // StartWorker ignores the call while a worker exists, so adding more handlers still runs
        // one thread.
        this.StartWorker(new ThreadStart(this.PollStatus));
    }
    public void RemoveStatusChanged(SensorChangedHandler handler)
    {
        this.statusChanged -= handler;
        if (this.statusChanged == null)
        {
            this.StopWorker();
        }
    }
    public SensorStatus Status()
    {
        // Reads the sensor directly instead of returning the debounced currentStatus.
        return this.GetAcceleration().ToStatus();
    }
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        this.StopWorker();
    }
    ~PollingSensorBase()
    {
        this.Dispose(false);
    }
    protected override void OnWakeMessage()
    {
        if (this.statusChanged != null)
        {
            this.statusChanged(this);
        }
    }
}
