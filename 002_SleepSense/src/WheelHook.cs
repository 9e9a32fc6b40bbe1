using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

/// <summary>
/// Перехватывает сообщения навигационного колеса формы
/// и передаёт обработчикам скорость и угол поворота
/// </summary>
public sealed partial class WheelHook : IDisposable, IRotationSource
{
    private int lastTick = 0;
    /// <summary>
    /// The delegate is kept in a field so the garbage collector does not free it while the window
    /// holds its function pointer.
    /// </summary>
    private WheelHook.WndProcDelegate wndProc;
    private Form form = null;
    private IntPtr oldWndProc = IntPtr.Zero;
    private RotationHandler rotated;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="form">Токущее окно формы, требуется для формирования перехвата событий</param>
    public WheelHook(Form form)
    {
        this.wndProc = new WndProcDelegate(this.WndProc);
        this.form = form;
        // SetWindowLong returns the previous procedure, which is kept for forwarding messages and
        // for restoring it in Dispose.
        this.oldWndProc = SetWindowLong(form.Handle, WindowLongIndex.WndProc, System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(this.wndProc));
        HtcNative.HTCNavOpen(form.Handle, 1u);
        HtcNative.HTCNavSetMode(form.Handle, NavMode.Rotation);
    }
    /// <summary>
    /// Handles message 1224 and forwards every message, handled or not, to the saved procedure.
    /// </summary>
    private int WndProc(IntPtr hWnd, int msg, int wParam, int lParam)
    {
        try
        {
            if (msg == 1224)
            {
                // Measures the time since the previous wheel message. Gaps over 1500 ms count as
                // 0, so the first step after a pause gives angle 0.
                int elapsed = Environment.TickCount - this.lastTick;
                this.lastTick = Environment.TickCount;
                int maxInterval = 1500;
                if (elapsed > maxInterval)
                {
                    elapsed = 0;
                }
                // Bit 256 of wParam gives the direction and the low byte the step count. For
                // example, wParam 259 has bit 256 set, so it means 3 steps backward and a negative
                // speed; with elapsed 500 the angle is speed * 0.5.
                bool forward = (wParam & 256) == 0;
                int steps = wParam & 255;
                double speed = steps * 0.038910505836575876;
                if (!forward)
                {
                    speed = -speed;
                }
                double angle = speed * (double)elapsed / 1000.0;
                if (this.rotated != null)
                {
                    this.rotated(speed, angle);
                }
            }
        }
        catch (Exception)
        {
        }
        return CallWindowProc(this.oldWndProc, hWnd, msg, wParam, lParam);
    }

    /// <summary>
    /// Освобождение ресурсов
    /// </summary>
    public void Dispose()
    {
        // The guard restores the procedure only once; HTCNavClose still runs on every call.
        if (this.oldWndProc != IntPtr.Zero && this.form != null)
        {
            SetWindowLong(this.form.Handle, WindowLongIndex.WndProc, this.oldWndProc);
            this.oldWndProc = IntPtr.Zero;
        }
        HtcNative.HTCNavClose(1u);
        this.form = null;
        this.rotated = null;
    }
    [DllImport("coredll", EntryPoint = "SetWindowLong")]
    private static extern IntPtr SetWindowLong(IntPtr hWnd, WindowLongIndex index, IntPtr newLong);
    [DllImport("coredll", EntryPoint = "CallWindowProc")]
    private static extern int CallWindowProc(IntPtr prevWndFunc, IntPtr hWnd, int msg, int wParam, int lParam);

    /// <summary>
    /// Добавляет обработчик поворота колеса
    /// </summary>
    /// <param name="handler">Обработчик</param>
    public void AddRotated(RotationHandler handler)
    {
        // Handlers are combined into a multicast delegate; all of them are called in the order
        // they were added.
        this.rotated += handler;
    }

    /// <summary>
    /// Удаляет обработчик поворота колеса
    /// </summary>
    /// <param name="handler">Обработчик</param>
    public void RemoveRotated(RotationHandler handler)
    {
        this.rotated -= handler;
    }

    private delegate int WndProcDelegate(IntPtr hWnd, int msg, int wParam, int lParam);
}
