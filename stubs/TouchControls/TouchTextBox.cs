// Stand-in for the TouchTextBox of the mirabyte.Mobile.TouchControls library (a third-party touch
// control library for Windows Mobile that no registry serves): a UserControl around a TextBox.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace mirabyte.Mobile.TouchControls
{
    public enum TextBoxBorderStyle
    {
        FixedSingle
    }

    /// <summary>
    /// A text box filling the control; TextBoxText is its content. The skin and extra-button
    /// settings are kept but not drawn.
    /// </summary>
    public class TouchTextBox : UserControl
    {
        private readonly TextBox textBox = new TextBox();

        public TouchTextBox()
        {
            textBox.Dock = DockStyle.Fill;
            textBox.BorderStyle = BorderStyle.FixedSingle;
            Controls.Add(textBox);
            ActiveControl = textBox;
        }

        public string TextBoxText
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        /// <summary>The library's one border style, FixedSingle, is the inner box's border.</summary>
        public TextBoxBorderStyle TextBoxBorderStyle { get; set; }

        public bool AcceptReturn
        {
            get { return textBox.AcceptsReturn; }
            set { textBox.AcceptsReturn = value; }
        }

        public bool AcceptTab
        {
            get { return textBox.AcceptsTab; }
            set { textBox.AcceptsTab = value; }
        }

        public bool HideSelection
        {
            get { return textBox.HideSelection; }
            set { textBox.HideSelection = value; }
        }

        public bool Multiline
        {
            get { return textBox.Multiline; }
            set { textBox.Multiline = value; }
        }

        public char PasswordChar
        {
            get { return textBox.PasswordChar; }
            set { textBox.PasswordChar = value; }
        }

        public bool ReadOnly
        {
            get { return textBox.ReadOnly; }
            set { textBox.ReadOnly = value; }
        }

        public ScrollBars ScrollBars
        {
            get { return textBox.ScrollBars; }
            set { textBox.ScrollBars = value; }
        }

        public HorizontalAlignment TextAlign
        {
            get { return textBox.TextAlign; }
            set { textBox.TextAlign = value; }
        }

        public bool WordWrap
        {
            get { return textBox.WordWrap; }
            set { textBox.WordWrap = value; }
        }

        public bool AutoBackColor { get; set; }
        public Image ExtraButton1IImage { get; set; }
        public Image ExtraButton1IImageDown { get; set; }
        public string ExtraButton1Image { get; set; }
        public string ExtraButton1ImageDown { get; set; }
        public string LicenseKey { get; set; }
        public Image SkinBitmap { get; set; }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            // A colour inherited from a transparent parent can't go to the text box.
            if (BackColor.A == 255)
            {
                textBox.BackColor = BackColor;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            textBox.Focus();
        }
    }
}
