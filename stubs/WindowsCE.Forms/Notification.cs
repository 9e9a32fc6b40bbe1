// Stand-in for Microsoft.WindowsCE.Forms.Notification (the phone's notification balloon). Nothing
// is shown here: it keeps its settings and raises BalloonChanged when Visible changes.
using System;
using System.ComponentModel;

namespace Microsoft.WindowsCE.Forms
{
    public delegate void BalloonChangedEventHandler(object sender, BalloonChangedEventArgs balevent);

    public class BalloonChangedEventArgs : EventArgs
    {
        private readonly bool visible;

        public BalloonChangedEventArgs(bool visible)
        {
            this.visible = visible;
        }

        /// <summary>Whether the balloon is now showing.</summary>
        public bool Visible
        {
            get { return visible; }
        }
    }

    public class Notification : Component
    {
        private bool visible;

        public event BalloonChangedEventHandler BalloonChanged;

        public string Caption { get; set; }
        public string Text { get; set; }
        /// <summary>Seconds the balloon shows before it hides.</summary>
        public int InitialDuration { get; set; }
        public bool Critical { get; set; }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                {
                    return;
                }
                visible = value;
                if (BalloonChanged != null)
                {
                    BalloonChanged(this, new BalloonChangedEventArgs(visible));
                }
            }
        }
    }
}
