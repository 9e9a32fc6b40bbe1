/*
 * Lets a background worker hand work to the thread that created the object. The constructor
 * creates a hidden MessageWindow, and SendWakeMessage sends that window message 50000. The
 * window's WndProc then calls the subclass's OnWakeMessage. Win32 SendMessage runs a window
 * procedure on the window's own thread, so the worker is blocked until OnWakeMessage returns.
 * Dispose and the finalizer share one guarded release, which aborts the worker and disposes the
 * window.
 */
using System;
using System.Threading;
using Microsoft.WindowsCE.Forms;

internal abstract class MessageHostBase : IDisposable
{
    private MessageHostBase.HostWindow hostWindow;
    private Thread workerThread;
    private bool disposed;
    protected abstract void OnWakeMessage();
    public MessageHostBase()
    {
        hostWindow = new MessageHostBase.HostWindow(this);
    }
    protected void SendWakeMessage()
    {
        Message message = default(Message);
        message.Msg = 50000;
        message.HWnd = hostWindow.Hwnd;
        MessageWindow.SendMessage(ref message);
    }
    public void Dispose()
    {
        this.Release(true);
    }
    /// <summary>
    /// A second call while a worker is already set is ignored. IsBackground stops the thread from
    /// keeping the process open.
    /// </summary>
    protected void StartWorker(ThreadStart worker)
    {
        if (workerThread != null)
        {
            return;
        }
        this.workerThread = new Thread(worker);
        this.workerThread.IsBackground = true;
        this.workerThread.Start();
    }
    protected void StopWorker()
    {
        if (workerThread != null)
        {
            this.workerThread.Abort();
            this.workerThread = null;
        }
    }
    /// <summary>
    /// disposed is set only after Dispose(bool) returns, and any later call then returns at once.
    /// </summary>
    private void Release(bool disposing)
    {
        if (disposed)
        {
            return;
        }
        Dispose(disposing);
        disposed = true;
    }
    protected virtual void Dispose(bool disposing)
    {
        this.StopWorker();
        if (hostWindow != null)
        {
            hostWindow.Dispose();
            hostWindow = null;
        }
    }
    ~MessageHostBase()
    {
        this.Release(false);
    }
    private sealed class HostWindow : MessageWindow
    {
        public MessageHostBase Owner;
        public HostWindow(MessageHostBase owner)
        {
            this.Owner = owner;
        }
        protected override void WndProc(ref Message message)
        {
            // 50000 is this class's private wake message. The same value is used in
            // SendWakeMessage.
            if (message.Msg == 50000)
            {
                this.Owner.OnWakeMessage();
            }
            base.WndProc(ref message);
        }
    }
}
