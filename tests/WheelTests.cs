// Tests of the wheel picker (iWheel with TextCylinder drums) and the transparent controls of
// 001_EvreRex, driven as a program uses them: on a shown form, through mouse events and spins.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using EvreRex;
using EvreRex.TransparentControls;
using Xunit;

/// <summary>
/// The calling thread acts as the UI thread: ShowWheel and WaitFor pump its message queue with
/// Application.DoEvents, so paints and handlers waiting there can run before the test checks
/// pictures or counters.
/// </summary>
public class WheelTests
{
    // A shown 260x170 wheel with 10-pixel margins and three drums 90, 70 and 70 wide (1-pixel gaps).
    static iWheel ShowWheel(Form form)
    {
        // Location 0,0 makes wheel coordinates equal to the form's client coordinates; 10-pixel
        // margins leave a drum area from 10 to 250 across and 10 to 160 down.
        var wheel = new iWheel { Location = Point.Empty, Size = new Size(260, 170) };
        wheel.Cylinders.Add(new TextCylinder(new[] { "Mon", "Tue", "Wed", "Thu", "Fri" }) { Width = 90 });
        wheel.Cylinders.Add(new TextCylinder(new[] { "00", "01", "02", "03", "04", "05" }) { Width = 70 });
        wheel.Cylinders.Add(new TextCylinder(new[] { "AM", "PM" }) { Width = 70 });
        form.ClientSize = new Size(300, 200);
        form.Controls.Add(wheel);
        // Show then DoEvents lets the form lay out and paint once before any test renders or sends
        // mouse events.
        form.Show();
        Application.DoEvents();
        return wheel;
    }

    static Bitmap Render(Control c)
    {
        var bmp = new Bitmap(c.Width, c.Height);
        // DrawToBitmap makes the control paint into the bitmap, so the picture reflects its
        // current state without reading the screen.
        c.DrawToBitmap(bmp, new Rectangle(Point.Empty, c.Size));
        return bmp;
    }

    // Counts dark (text) pixels in a rectangle of the picture; text under the cursor band is
    // dimmed to about 0.31.
    static int Dark(Bitmap bmp, Rectangle r)
    {
        int n = 0;
        for (int x = r.Left; x < r.Right; x++)
            for (int y = r.Top; y < r.Bottom; y++)
                if (bmp.GetPixel(x, y).GetBrightness() < 0.35f) n++;
        return n;
    }

    static void Mouse(Control c, string handler, int x, int y)
    {
        // The handlers are protected, so reflection calls them directly with a left-button press
        // at (x, y); no real input or capture takes part.
        c.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
    }

    static bool WaitFor(Func<bool> done, int ms)
    {
        var sw = Stopwatch.StartNew();
        // Polls every 5 ms while pumping messages and checks done() once more after the loop, so a
        // condition met on the last pump still passes; WaitFor(() => false, ms) serves as a
        // pumping delay.
        while (!done() && sw.ElapsedMilliseconds < ms) { Application.DoEvents(); System.Threading.Thread.Sleep(5); }
        return done();
    }

    [Fact]
    public void WheelShowsEachDrumsItemsBetweenTheMargins()
    {
        using (var form = new Form())
        using (var bmp = Render(ShowWheel(form)))
        {
            // Each drum shows its items in its own column (rows above the cursor band).
            foreach (var column in new[] { new Rectangle(12, 12, 86, 60), new Rectangle(103, 12, 66, 60), new Rectangle(174, 12, 66, 60) })
                Assert.True(Dark(bmp, column) > 20);
            // Drums are light, the margins around them are the frame, not drum.
            Assert.True(bmp.GetPixel(50, 40).GetBrightness() > 0.6f);
            // x=5 lies in the left margin and (250,85) right of the last drum, which ends at 241,
            // so both points are frame.
            Assert.True(bmp.GetPixel(5, 40).GetBrightness() < 0.6f && bmp.GetPixel(250, 85).GetBrightness() < 0.6f);
        }
    }

    [Fact]
    public void DraggingADrumScrollsItAndRepaints()
    {
        using (var form = new Form())
        {
            var wheel = ShowWheel(form);
            var before = Render(wheel);
            // Items are 150/5 = 30 pixels high: dragging the middle drum up 60 pixels moves two items.
            Mouse(wheel, "OnMouseDown", 130, 85);
            Mouse(wheel, "OnMouseMove", 130, 55);
            Mouse(wheel, "OnMouseUp", 130, 25);
            Assert.Equal(2, wheel.Cylinders[1].SelectedIndex);
            // x=130 falls inside drum 1 (101..170), so drum 0 keeps index 0.
            Assert.Equal(0, wheel.Cylinders[0].SelectedIndex);
            var after = Render(wheel);
            // The band 72..97 is the cursor row around y=85; other text sits there after the drag,
            // while drum 0's untouched column renders with the same dark count.
            var band = new Rectangle(103, 72, 66, 26);
            Assert.NotEqual(Dark(before, band), Dark(after, band));
            Assert.Equal(Dark(before, new Rectangle(12, 12, 86, 150)), Dark(after, new Rectangle(12, 12, 86, 150)));
        }
    }

    [Fact]
    public void BeginSpinningLandsTheDrumsAndRaisesSpinningComplete()
    {
        using (var form = new Form())
        {
            var wheel = ShowWheel(form);
            int completed = 0;
            wheel.SpinningComplete += (s, e) => completed++;
            // The first argument names the drum and the second its landing index, as the check
            // below shows: drum 0 ends at 3, drum 2 at 1, and unspun drum 1 stays 0; one
            // SpinningComplete covers the whole list.
            wheel.BeginSpinning(new List<SpinInfo> { new SpinInfo(2, 1, 7, 150), new SpinInfo(0, 3, 5, 100) });
            Assert.True(WaitFor(() => completed == 1, 5000));
            Assert.Equal(new[] { 3, 0, 1 }, new[] { wheel.Cylinders[0].SelectedIndex, wheel.Cylinders[1].SelectedIndex, wheel.Cylinders[2].SelectedIndex });
        }
    }

    [Fact]
    public void EndSpinningStopsASpinEarly()
    {
        using (var form = new Form())
        {
            var wheel = ShowWheel(form);
            int completed = 0;
            wheel.SpinningComplete += (s, e) => completed++;
            var sw = Stopwatch.StartNew();
            wheel.BeginSpinning(new List<SpinInfo> { new SpinInfo(1, 4, 3, 20000) });
            // Pumps 100 ms so the spin is under way before it is ended.
            WaitFor(() => false, 100);
            wheel.EndSpinning();
            Assert.True(WaitFor(() => completed == 1, 5000));
            // Completion within the 5-second wait and a total under 10 seconds are how the test
            // sees EndSpinning cut the spin short.
            Assert.True(sw.ElapsedMilliseconds < 10000);
        }
    }

    [Fact]
    public void BeginSpinningDuringASpinOrFromItsEndStartsTheNextSpin()
    {
        using (var form = new Form())
        {
            var wheel = ShowWheel(form);
            int completed = 0;
            // The end of the second spin starts a third from the handler.
            wheel.SpinningComplete += (s, e) => { if (++completed == 2) wheel.BeginSpinning(new List<SpinInfo> { new SpinInfo(0, 4, 3, 100) }); };
            // A UI thread still waiting after ten seconds is interrupted, failing the test.
            var ui = System.Threading.Thread.CurrentThread;
            // Thread.Interrupt only throws once the thread blocks in a wait or sleep, such as the
            // Sleep inside WaitFor; disposing the timer at the block's end cancels it after a
            // pass.
            using (new System.Threading.Timer(_ => ui.Interrupt(), null, 10000, System.Threading.Timeout.Infinite))
            {
                wheel.BeginSpinning(new List<SpinInfo> { new SpinInfo(1, 4, 3, 20000) });
                WaitFor(() => false, 100);
                wheel.BeginSpinning(new List<SpinInfo> { new SpinInfo(1, 2, 3, 100) });
                Assert.True(WaitFor(() => completed == 3, 5000));
            }
            // Drum 0 ends at 4 from the third spin and drum 1 at 2 from the second spin, which
            // replaced the first spin's target of 4.
            Assert.Equal(new[] { 4, 2 }, new[] { wheel.Cylinders[0].SelectedIndex, wheel.Cylinders[1].SelectedIndex });
        }
    }

    [Fact]
    public void ClosingTheFormDuringASpinEndsTheSpinsThread()
    {
        // No using block: Close itself must dispose the form and the wheel, and the wheel's spin
        // thread must end with them.
        var form = new Form();
        var wheel = ShowWheel(form);
        wheel.BeginSpinning(new List<SpinInfo> { new SpinInfo(1, 4, 3, 20000) });
        WaitFor(() => false, 100);
        // The private SpinningDaemon field holds the spin thread; it is read while the spin runs
        // so its end can be checked after Close.
        var spin = (System.Threading.Thread)typeof(iWheel).GetField("SpinningDaemon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wheel);
        form.Close();
        Assert.True(wheel.IsDisposed);
        // IsAlive is read right after Close with no wait, so the thread must have stopped by the
        // time Close returns.
        Assert.False(spin.IsAlive);
    }

    [Fact]
    public void MovingTheMouseOverAWheelWithoutDrumsReachesNoDrum()
    {
        using (var form = new Form())
        {
            var wheel = ShowWheel(form);
            // With the drums cleared on a shown wheel, mouse events reach no drum; the test passes
            // by not throwing.
            wheel.Cylinders.Clear();
            Mouse(wheel, "OnMouseMove", 50, 50);
            // A drum pressed and released, then removed.
            wheel.Cylinders.Add(new TextCylinder(new[] { "00", "01" }) { Width = 90 });
            Mouse(wheel, "OnMouseDown", 50, 85);
            Mouse(wheel, "OnMouseUp", 50, 55);
            // Clearing after a press and release leaves no drum for the following move; only the
            // absence of an exception is checked.
            wheel.Cylinders.Clear();
            Mouse(wheel, "OnMouseMove", 50, 50);
        }
    }

    [Fact]
    public void TheDefaultCursorOpacityDrawsAsTheSameOpacitySetAgain()
    {
        using (var form = new Form())
        {
            var wheel = ShowWheel(form);
            int opacity = wheel.CursorOpacity;
            using (var fresh = Render(wheel))
            {
                // Setting 0 and then the old value runs the setter twice; the pixel at (15,85), in
                // drum 0 on the cursor band, must match the fresh render.
                wheel.CursorOpacity = 0;
                wheel.CursorOpacity = opacity;
                using (var set = Render(wheel))
                    Assert.Equal(fresh.GetPixel(15, 85).ToArgb(), set.GetPixel(15, 85).ToArgb());
            }
        }
    }

    [Fact]
    public void MoreSpinEntriesThanDrumsThrows()
    {
        using (var form = new Form())
        {
            var wheel = ShowWheel(form);
            var spin = new List<SpinInfo>();
            // Four entries with drum indexes 0, 1, 2, 0 against three drums; the exception's
            // message is compared as exact text.
            for (int i = 0; i < 4; i++) spin.Add(new SpinInfo(i % 3, 0, 1, 10));
            var ex = Assert.Throws<SpinInfoException>(() => wheel.BeginSpinning(spin));
            Assert.Equal("The spin order has more entries than the wheel has cylinders.", ex.Message);
        }
    }

    [Fact]
    public void GetCylinderIndexAtFindsTheDrumUnderAPoint()
    {
        using (var form = new Form())
        {
            var wheel = ShowWheel(form);
            // Left margin, drums 10..99, 101..170, 172..241, the gap at 100, past the last drum.
            int[] xs = { 5, 10, 99, 100, 101, 200, 245 };
            int[] expected = { -1, 0, 0, -1, 1, 2, -1 };
            for (int i = 0; i < xs.Length; i++)
                Assert.Equal(expected[i], wheel.GetCylinderIndexAt(new Point(xs[i], 50)));
        }
    }

    [Fact]
    public void TransparentControlsPaintGradientBorderIconAndText()
    {
        // An 8x8 orange PNG in the temp folder serves as the icon file later; its fixed path means
        // each run overwrites it.
        string icon = Path.Combine(Path.GetTempPath(), "evrerex-icon.png");
        using (var orange = new Bitmap(8, 8))
        {
            using (var g = Graphics.FromImage(orange)) g.Clear(Color.Orange);
            orange.Save(icon);
        }
        using (var form = new Form { ClientSize = new Size(300, 200), BackColor = Color.Black })
        {
            var panel = new TPanelVista { Size = new Size(300, 200), BackColor = Color.Transparent, BorderColor = Color.Lime, Radius = 8 };
            // Color1 and Color2 red, Color3 and Color4 blue: the panel is expected to read red
            // near its top and blue near its bottom, checked at y=30 and y=170.
            panel.GradientBackground.Color1 = panel.GradientBackground.Color2 = Color.Red;
            panel.GradientBackground.Color3 = panel.GradientBackground.Color4 = Color.Blue;
            var button = new TVistaButton { Location = new Point(10, 10), Size = new Size(120, 40), BackColor = Color.Transparent,
                BorderColor = Color.Yellow, ForeColor = Color.White, Text = "Stop", IconPosition = new Point(4, 4) };
            button.GradientBackground.Color1 = button.GradientBackground.Color2 = button.GradientBackground.Color3 = button.GradientBackground.Color4 = Color.Navy;
            button.GradientBackgroundDisabled.Color1 = button.GradientBackgroundDisabled.Color2 = Color.Gray;
            button.GradientBackgroundDisabled.Color3 = button.GradientBackgroundDisabled.Color4 = Color.Gray;
            var label = new TLabel { Location = new Point(10, 60), Size = new Size(200, 30), BackColor = Color.Transparent,
                ForeColor = Color.White, Text = "Right", TextAlignHorizontal = StringAlignment.Far };
            // A path that does not exist: the button must still paint, with only navy where the
            // icon would be.
            button.ImageFileIcon = "/nonexistent/icon.png";
            panel.Controls.AddRange(new Control[] { button, label });
            form.Controls.Add(panel);
            form.Show();
            Application.DoEvents();

            using (var p = Render(panel))
            {
                // (150,0) lies on the top border; (0,0) lies in the corner that the 8-pixel radius
                // cuts away.
                Assert.Equal(Color.Red.ToArgb(), p.GetPixel(150, 30).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), p.GetPixel(150, 170).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), p.GetPixel(150, 0).ToArgb());
                Assert.NotEqual(Color.Lime.ToArgb(), p.GetPixel(0, 0).ToArgb()); // rounded corner
            }
            using (var l = Render(label))
            {
                Func<Rectangle, int> light = r => { int n = 0; for (int x = r.Left; x < r.Right; x++) for (int y = r.Top; y < r.Bottom; y++) if (l.GetPixel(x, y).GetBrightness() > 0.9f) n++; return n; };
                // With far alignment the light text pixels fall only in the right part: some in x
                // 150..199 and none in x 0..99.
                Assert.True(light(new Rectangle(150, 0, 50, 30)) > 5 && light(new Rectangle(0, 0, 100, 30)) == 0);
            }
            using (var b = Render(button))
            {
                Assert.Equal(Color.Yellow.ToArgb(), b.GetPixel(60, 0).ToArgb());
                Assert.Equal(Color.Navy.ToArgb(), b.GetPixel(110, 20).ToArgb());
                // Navy's brightness is about 0.25, so bare navy would count all 1800 pixels of the
                // 60x30 area; fewer means the white text was drawn.
                Assert.True(Dark(b, new Rectangle(30, 5, 60, 30)) < 30 * 60); // white text on navy
                // IconPosition (4,4) puts an 8x8 icon over 4..11, so (6,6) samples it; navy there
                // shows the missing file drew nothing.
                Assert.Equal(Color.Navy.ToArgb(), b.GetPixel(6, 6).ToArgb()); // missing icon file: no icon
            }
            button.ImageFileIcon = icon;
            button.Enabled = false;
            using (var b = Render(button))
            {
                // Disabled, the button takes the gray gradient, while the now readable icon paints
                // orange at the same pixel.
                Assert.Equal(Color.Orange.ToArgb(), b.GetPixel(6, 6).ToArgb());
                Assert.Equal(Color.Gray.ToArgb(), b.GetPixel(110, 20).ToArgb());
            }
        }
    }
}
