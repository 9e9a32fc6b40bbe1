// Stand-in for Microsoft.WindowsCE.Forms.MessageWindow and Message (the .NET Compact Framework's
// hidden message window): a real hidden window, made on the thread that constructs it.
// SendMessage hands a message to that thread and waits until WndProc has handled it, as the
// phone's SendMessage does.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    /// <summary>A window message.</summary>
    public struct Message
    {
        public IntPtr HWnd { get; set; }
        public int Msg { get; set; }
        public IntPtr WParam { get; set; }
        public IntPtr LParam { get; set; }
        public IntPtr Result { get; set; }

        public static Message Create(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
        {
            Message message = default(Message);
            message.HWnd = hWnd;
            message.Msg = msg;
            message.WParam = wparam;
            message.LParam = lparam;
            return message;
        }
    }

    /// <summary>
    /// A hidden window whose messages reach WndProc on the thread that created it. Override
    /// WndProc to handle them.
    /// </summary>
    public class MessageWindow : IDisposable
    {
        private static readonly Dictionary<IntPtr, MessageWindow> windows = new Dictionary<IntPtr, MessageWindow>();

        private HiddenWindow window;

        public MessageWindow()
        {
            window = new HiddenWindow(this);
            window.Visible = false;
            IntPtr handle = window.Handle;
            lock (windows)
            {
                windows[handle] = this;
            }
        }

        public IntPtr Hwnd
        {
            get { return window != null ? window.Handle : IntPtr.Zero; }
        }

        /// <summary>Handles a message; this default passes it to the default window procedure.</summary>
        protected virtual void WndProc(ref Message m)
        {
            if (window == null)
            {
                return;
            }
            System.Windows.Forms.Message wm = System.Windows.Forms.Message.Create(m.HWnd, m.Msg, m.WParam, m.LParam);
            window.BaseWndProc(ref wm);
            m.Result = wm.Result;
        }

        /// <summary>
        /// Delivers the message to the window it names and returns when it has been handled, with
        /// the window's answer in Result. A window that isn't a MessageWindow of this program gets
        /// nothing, and Result is zero.
        /// </summary>
        public static void SendMessage(ref Message m)
        {
            MessageWindow target;
            lock (windows)
            {
                windows.TryGetValue(m.HWnd, out target);
            }
            m.Result = IntPtr.Zero;
            if (target == null)
            {
                return;
            }
            if (!target.window.InvokeRequired)
            {
                target.WndProc(ref m);
                return;
            }
            Message[] box = new Message[] { m };
            target.window.Invoke((MethodInvoker)delegate { target.WndProc(ref box[0]); });
            m = box[0];
        }

        public void Dispose()
        {
            if (window == null)
            {
                return;
            }
            lock (windows)
            {
                windows.Remove(window.Handle);
            }
            window.Dispose();
            window = null;
        }

        /// <summary>
        /// The window itself: a never-shown Control, whose window is a NativeWindow. (A bare
        /// NativeWindow would do on Windows, but Mono can't destroy one: its DestroyHandle takes
        /// every window for a control's.) Control.Invoke carries sends from other threads over.
        /// </summary>
        private sealed class HiddenWindow : Control
        {
            private readonly MessageWindow owner;

            public HiddenWindow(MessageWindow owner)
            {
                this.owner = owner;
            }

            protected override void WndProc(ref System.Windows.Forms.Message m)
            {
                Message message = Message.Create(m.HWnd, m.Msg, m.WParam, m.LParam);
                owner.WndProc(ref message);
                m.Result = message.Result;
            }

            public void BaseWndProc(ref System.Windows.Forms.Message m)
            {
                base.WndProc(ref m);
            }
        }
    }
}
