using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Full-screen view of one picture: a night's chart (AppState.ImagePath with ShowImage) or an
/// alarm's background being chosen (AppState.SelectedAlarmFullPathFile). A tap closes it.
/// </summary>
public sealed class BackgroundPickerForm : Form
{
	public BackgroundPickerForm()
	{
		string file = AppState.ShowImage ? AppState.ImagePath : AppState.SelectedAlarmFullPathFile;
		AppState.ShowImage = false;
		this.Text = AppState.GetStrings().Title;
		this.FormBorderStyle = FormBorderStyle.None;
		this.StartPosition = FormStartPosition.Manual;
		this.Bounds = Screen.PrimaryScreen.Bounds;
		this.BackColor = Color.Black;
		PictureBox picture = new PictureBox();
		picture.Dock = DockStyle.Fill;
		picture.SizeMode = PictureBoxSizeMode.Zoom;
		try
		{
			picture.Image = Image.FromFile(file);
		}
		catch (Exception ex)
		{
			Logger.LogExceptionDetails(ex, file);
		}
		picture.Click += delegate { this.Close(); };
		this.Controls.Add(picture);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			foreach (Control control in this.Controls)
			{
				DisposeExtensions.DisposeIfNeeded(((PictureBox)control).Image);
			}
		}
		base.Dispose(disposing);
	}
}
