// Tests of the stand-ins in stubs/: the touch list and text box on a form, the message window's
// cross-thread SendMessage and the mail program's .eml output.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;
using mirabyte.Mobile.TouchControls;
using Xunit;

// Windows Forms under Mono does not bear forms made on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StubTests
{
    private static void Mouse(Control control, string handler, int y)
    {
        typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 100, y, 0) });
    }

    private static bool RowHas(Bitmap shot, int top, int height, Func<Color, bool> match)
    {
        for (int y = top; y < top + height; y++)
        {
            for (int x = 0; x < shot.Width; x++)
            {
                if (match(shot.GetPixel(x, y)))
                {
                    return true;
                }
            }
        }
        return false;
    }

    [Fact]
    public void TouchListBoxDrawsItsItemsAndReportsTheClickedOne()
    {
        string icon = Path.Combine(Path.GetTempPath(), "stubtests-icon.png");
        using (Bitmap red = new Bitmap(20, 20))
        {
            using (Graphics g = Graphics.FromImage(red))
            {
                g.Clear(Color.Red);
            }
            red.Save(icon, ImageFormat.Png);
        }
        using (Form form = new Form())
        {
            form.ClientSize = new Size(300, 300);
            TouchListBox list = new TouchListBox();
            list.Bounds = new Rectangle(0, 0, 240, 250);
            list.ItemHeight = 50;
            list.ItemBackgroundColor = Color.Navy;
            list.ItemBackgroundColor2 = Color.DarkGreen;
            list.TextColor = Color.Yellow;
            list.SubTextColor = Color.Yellow;
            for (int i = 0; i < 12; i++)
            {
                TouchListBox.TouchListItem item = new TouchListBox.TouchListItem();
                item.Text = "Item " + i;
                item.SubText = "Sub " + i;
                item.ItemIcon = i == 0 ? icon : "/nonexistent/icon.png";
                item.ShowItemIcon = true;
                list.Items.Add(item);
            }
            int clicked = -1;
            list.ItemClick += delegate(object sender, int index) { clicked = index; };
            form.Controls.Add(list);
            form.Show();
            list.UpdateList();
            Application.DoEvents();

            using (Bitmap shot = new Bitmap(240, 250))
            {
                list.DrawToBitmap(shot, new Rectangle(0, 0, 240, 250));
                for (int row = 0; row < 5; row++)
                {
                    Assert.Equal((row % 2 == 0 ? Color.Navy : Color.DarkGreen).ToArgb(), shot.GetPixel(200, row * 50 + 2).ToArgb());
                    Assert.True(RowHas(shot, row * 50, 50, c => c.R > 200 && c.G > 200 && c.B < 100), "no text in row " + row);
                    Assert.Equal(row == 0, RowHas(shot, row * 50, 50, c => c.ToArgb() == Color.Red.ToArgb()));
                }
            }

            Mouse(list, "OnMouseDown", 125);
            Mouse(list, "OnMouseUp", 125);
            Assert.Equal(2, clicked);
            Assert.Equal(2, list.SelectedIndex);

            // A drag of three rows scrolls without clicking; the top row is then item 3.
            clicked = -1;
            Mouse(list, "OnMouseDown", 200);
            Mouse(list, "OnMouseMove", 120);
            Mouse(list, "OnMouseMove", 50);
            Mouse(list, "OnMouseUp", 50);
            Assert.Equal(-1, clicked);
            Mouse(list, "OnMouseDown", 10);
            Mouse(list, "OnMouseUp", 10);
            Assert.Equal(3, clicked);
        }
    }

    [Fact]
    public void TouchTextBoxTakesTypedText()
    {
        using (Form form = new Form())
        {
            TouchTextBox box = new TouchTextBox();
            box.Bounds = new Rectangle(10, 10, 200, 30);
            form.Controls.Add(box);
            form.Show();
            box.Focus();
            Application.DoEvents();
            // Keys go to the focused control as WM_CHAR (0x0102), as the keyboard sends them.
            Control focused = box.ActiveControl;
            Assert.True(focused.Focused);
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (char c in "night 7")
            {
                wndProc.Invoke(focused, new object[] { Message.Create(focused.Handle, 0x0102, (IntPtr)c, (IntPtr)1) });
            }
            Assert.Equal("night 7", box.TextBoxText);
        }
    }

    private sealed class RecordingWindow : Microsoft.WindowsCE.Forms.MessageWindow
    {
        public int HandledOnThread;

        protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == 50000)
            {
                HandledOnThread = Thread.CurrentThread.ManagedThreadId;
                m.Result = (IntPtr)(m.WParam.ToInt32() + 1);
            }
        }
    }

    [Fact]
    public void MessageWindowHandlesAMessageFromAnotherThreadOnItsOwnThread()
    {
        int windowThread = 0;
        int handledOn = -1;
        IntPtr answer = IntPtr.Zero;
        Thread owner = new Thread(delegate()
        {
            windowThread = Thread.CurrentThread.ManagedThreadId;
            using (RecordingWindow window = new RecordingWindow())
            {
                IntPtr hwnd = window.Hwnd;
                Thread sender = new Thread(delegate()
                {
                    Microsoft.WindowsCE.Forms.Message message = Microsoft.WindowsCE.Forms.Message.Create(hwnd, 50000, (IntPtr)41, IntPtr.Zero);
                    Microsoft.WindowsCE.Forms.MessageWindow.SendMessage(ref message);
                    answer = message.Result;
                });
                sender.Start();
                DateTime end = DateTime.Now.AddSeconds(10);
                while (sender.IsAlive && DateTime.Now < end)
                {
                    Application.DoEvents();
                    Thread.Sleep(5);
                }
                handledOn = window.HandledOnThread;
            }
        });
        owner.SetApartmentState(ApartmentState.STA);
        owner.Start();
        owner.Join();
        Assert.Equal(windowThread, handledOn);
        Assert.Equal((IntPtr)42, answer);
    }

    [Fact]
    public void DisplayComposeFormLeavesAnEmlWithTheMessageAndItsAttachment()
    {
        string chart = Path.Combine(Path.GetTempPath(), "stubtests-chart.png");
        byte[] content = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
        File.WriteAllBytes(chart, content);
        string outbox = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Outbox");
        string[] before = Directory.Exists(outbox) ? Directory.GetFiles(outbox, "*.eml") : new string[0];

        EmailMessage message = new EmailMessage();
        message.To.Add(new Recipient("Sleeper", "sleeper@example.org"));
        message.Subject = "Night of 3 May";
        message.BodyText = "The chart of the night.";
        message.Attachments.Add(new Attachment(chart));
        using (OutlookSession session = new OutlookSession())
        {
            MessagingApplication.DisplayComposeForm(session.EmailAccounts[0], message);
        }

        string file = Directory.GetFiles(outbox, "*.eml").Except(before).Single();
        string eml = File.ReadAllText(file);
        File.Delete(file);
        Assert.Contains("To: \"Sleeper\" <sleeper@example.org>\r\n", eml);
        Assert.Contains("Subject: Night of 3 May\r\n", eml);
        Assert.Contains("\r\n\r\nThe chart of the night.\r\n", eml);
        Assert.Contains("filename=\"stubtests-chart.png\"", eml);
        string part = "filename=\"stubtests-chart.png\"\r\n\r\n";
        string encoded = eml.Substring(eml.IndexOf(part) + part.Length);
        encoded = encoded.Substring(0, encoded.IndexOf("--"));
        Assert.Equal(content, Convert.FromBase64String(encoded));
    }
}
