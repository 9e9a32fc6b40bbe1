/*
 * Renders one night of sensor entries as a chart: a header with the time span, a legend column, a
 * time bar with hour labels, a phase curve and vertical event markers, and can save the result as
 * a PNG. SaveSleepChart resets the shared point lists and mode flags, loads the themed background
 * bitmap, and calls DrawSleepChart with a scaled rectangle. DrawSleepChart applies the theme once
 * through ApplyTheme, maps each entry to a raw point, and reduces those points with
 * PathSimplifier. It then draws a raw polyline, a simplified polyline, or a spline from
 * DrawSplineCurve, which fits a natural cubic spline using SolveTridiagonal. All state is held in
 * static fields, so the lists, layout sizes and flags written by one method are read by the next
 * method in that chain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

/// <summary>
/// All members are static, so the public instance constructor creates an object that holds no state
/// of its own.
/// </summary>
public sealed class SleepChartPainter
{
	/// <summary>
	/// Together with AppState.DebugMode, this flag enables the diagnostic circles that
	/// DrawSplineCurve draws around merged and kept points; the static constructor sets it to
	/// false.
	/// </summary>
	private static bool showDebugMarkers;

	private static Font headerFont;

	private static Brush headerBrush;

	private static Font summaryFont;

	private static Brush summaryBrush;

	private static Font modeFont;

	private static Color canvasBackColor;

	private static Pen markerPen;

	private static Pen alarmPen;

	private static Pen curvePen;

	private static Pen hourLinePen;

	private static Pen borderPen;

	/// <summary>
	/// Gap in pixels between the legend edge and the canvas. It is also subtracted from the canvas
	/// width and from the last X, so the curve's right end stays inside the plot.
	/// </summary>
	private static int curveOffset;

	private static Font startTimeFont;

	private static Brush legendBackBrush;

	private static Brush legendTextBrush;

	private static Font legendFont;

	private static Brush timeBarBackBrush;

	private static Brush hourLabelBrush;

	private static Brush timeLabelBrush;

	private static Font timeLabelFont;

	/// <summary>
	/// Width of the left legend column, recomputed on each draw from the widest legend label;
	/// plotWidth is the rectangle width minus this value.
	/// </summary>
	private static int legendWidth;

	private static int plotWidth;

	/// <summary>
	/// 91% of the chart rectangle's height; the remaining height is timeBarHeight. Point Y values
	/// run from 0 at the top of the plot down to this value.
	/// </summary>
	private static int plotHeight;

	/// <summary>
	/// Makes ApplyTheme run on the first DrawSleepChart call only; nothing in this class sets it
	/// back to false.
	/// </summary>
	private static bool themeApplied;

	/// <summary>
	/// Set from SaveSleepChart's kind argument. Sensor always draws the raw polyline and tall
	/// markers; other kinds can use the simplified or spline curve and draw short marker ticks.
	/// </summary>
	private static AppState.ChartKind chartKind;

	private static AppState.ChartDetail chartDetail;

	/// <summary>
	/// When true, SaveSleepChart first adds markers to the items. Marker-only events (WakeUpMarker,
	/// PeakMarker, Sleep, SleepMarker) and the mean-phase line are then drawn as well.
	/// </summary>
	private static bool showMarkers;

	/// <summary>
	/// True when a thin spline is drawn over a polyline; DrawSplineCurve then swaps the thick
	/// curve-colored pens for 1-pixel pens in the marker color.
	/// </summary>
	private static bool curveOverlay;

	/// <summary>
	/// One canvas-relative point per entry, in entry order, so rawPoints[index] matches
	/// Entries[index]; the marker loop relies on this match for WakeUpStart and Sleep positions.
	/// DrawSleepChart only appends to this list; SaveSleepChart and the static constructor create
	/// new ones.
	/// </summary>
	private static List<Point> rawPoints;

	/// <summary>
	/// Output of PathSimplifier as plain points; DrawSplineCurve removes entries from this same
	/// list while it filters them.
	/// </summary>
	private static List<Point> simplifiedPoints;

	/// <summary>
	/// Filtered points that the spline passes through. DrawSplineCurve appends to this list; it is
	/// replaced only in SaveSleepChart and the static constructor.
	/// </summary>
	private static List<Point> splinePoints;

	/// <summary>
	/// Y position of the time-bar text, recomputed for each label from that label's measured
	/// height. The hour labels reuse the last value, which was centred for the end-time label.
	/// </summary>
	private static float timeLabelY;

	private static int timeBarHeight;

	/// <summary>
	/// Default fonts, pens, brushes and modes; ApplyTheme later overrides any of these that the
	/// theme defines.
	/// </summary>
	static SleepChartPainter()
	{
		showDebugMarkers = false;
		SleepChartPainter.headerFont = new Font(StringTable.Get(746931341), (float) 7, FontStyle.Bold);
		SleepChartPainter.headerBrush = new SolidBrush(Color.White);
		SleepChartPainter.summaryFont = new Font(StringTable.Get(746931341), (float) 7, FontStyle.Bold);
		SleepChartPainter.summaryBrush = new SolidBrush(Color.White);
		SleepChartPainter.modeFont = new Font(StringTable.Get(746931341), (float) 2, FontStyle.Bold);
		SleepChartPainter.canvasBackColor = Color.LightGray;
		SleepChartPainter.markerPen = new Pen(Color.Green, (float) 1);
		SleepChartPainter.alarmPen = new Pen(Color.Red, (float) 1);
		SleepChartPainter.curvePen = new Pen(Color.White, (float) 3);
		SleepChartPainter.hourLinePen = new Pen(Color.White, (float) 1);
		SleepChartPainter.borderPen = new Pen(Color.Black, (float) 1);
		SleepChartPainter.curveOffset = 1;
		SleepChartPainter.startTimeFont = new Font(StringTable.Get(746931341), (float) 5, FontStyle.Bold);
		SleepChartPainter.legendBackBrush = new SolidBrush(Color.LightBlue);
		SleepChartPainter.legendTextBrush = new SolidBrush(Color.White);
		SleepChartPainter.legendFont = new Font(StringTable.Get(746931341), (float) 4, FontStyle.Bold);
		SleepChartPainter.timeBarBackBrush = new SolidBrush(Color.White);
		SleepChartPainter.hourLabelBrush = new SolidBrush(Color.Gray);
		SleepChartPainter.timeLabelBrush = new SolidBrush(Color.Black);
		SleepChartPainter.timeLabelFont = new Font(StringTable.Get(746931341), (float) 5, FontStyle.Bold);
		SleepChartPainter.themeApplied = false;
		SleepChartPainter.chartKind = AppState.ChartKind.Sensor;
		SleepChartPainter.chartDetail = AppState.ChartDetail.Normal;
		SleepChartPainter.showMarkers = false;
		SleepChartPainter.curveOverlay = false;
		SleepChartPainter.rawPoints = new List<Point>();
		SleepChartPainter.simplifiedPoints = new List<Point>();
		SleepChartPainter.splinePoints = new List<Point>();
	}

	public SleepChartPainter()
	{
	}

	/// <summary>
	/// Resets the point lists and mode flags before drawing, because DrawSleepChart and
	/// DrawSplineCurve append to static lists. kind and detail are cast to AppState.ChartKind and
	/// AppState.ChartDetail without checks. With null items, nothing is drawn or saved and only the
	/// cursor is restored.
	/// </summary>
	public static void SaveSleepChart(SleepSense.SensorItems sensorItems, int kind, int detail, bool withMarkers)
	{
		SleepChartPainter.rawPoints = new List<Point>();
		SleepChartPainter.simplifiedPoints = new List<Point>();
		SleepChartPainter.splinePoints = new List<Point>();
		SleepChartPainter.curveOverlay = false;
		SleepChartPainter.chartKind = (AppState.ChartKind) kind;
		SleepChartPainter.chartDetail = (AppState.ChartDetail) detail;
		SleepChartPainter.showMarkers = withMarkers;
		AppState.CurrentChartKind = (AppState.ChartKind) kind;
		// The wait cursor is reset both in the finally block and after the null check, so both
		// paths end with the default cursor.
		Cursor.Current = Cursors.WaitCursor;
		string imageFile = string.Empty;
		if (sensorItems != null)
		{
			// Removes the previous PNG before a new one is written to FileNamePNG.
			sensorItems.DeleteExistingFileNamePNG();
			if (SleepChartPainter.showMarkers)
			{
				// The result of AddMarkers replaces sensorItems for the rest of the method, so
				// drawing and saving both use the returned object.
				sensorItems = sensorItems.AddMarkers();
			}
			imageFile = string.Empty;
			// Resolves the themed background image into imageFile; the chart is drawn on top of a
			// bitmap loaded from that file.
			SleepSense.ApplicationTheme.SetThemeImageFile1(StringTable.Get(746930935), ref imageFile, false);
			Image bitmap = new Bitmap(imageFile);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				// The layout is defined for a 380-pixel-wide design and scaled to the real bitmap.
				// Example: a 760-pixel-wide image gives a scale of 2 and a chart rectangle at (40,
				// 88) sized 680 by 540.
				float scale = (float) bitmap.Width / 380f;
				Rectangle rectangle = new Rectangle()
				{
					Location = new Point((int) (20f * scale), (int) (44f * scale)),
					Width = (int) (340f * scale),
					Height = (int) (270f * scale)
				};
				SleepChartPainter.DrawSleepChart(graphics, rectangle, sensorItems);
			}
			// The finally block disposes the bitmap and restores the cursor even if saving throws;
			// an exception from Save still reaches the caller.
			try
			{
				bitmap.Save(sensorItems.FileNamePNG, ImageFormat.Png);
				Logger.LogWarning(string.Format(StringTable.Get(746939532), sensorItems.FileNamePNG));
			}
			finally
			{
				DisposeExtensions.DisposeIfNeeded(bitmap);
				Cursor.Current = Cursors.Default;
			}
		}
		Cursor.Current = Cursors.Default;
	}

	/// <summary>
	/// Draws into the rectangle on graphics, plus some text outside it: the header 39 pixels above,
	/// and the mode and summary lines below. Any exception is caught and reported with the last
	/// computed point, so a failure leaves a partly drawn chart instead of throwing. Layout sizes
	/// and rawPoints are stored in static fields for DrawSplineCurve and the marker loop.
	/// </summary>
	public static void DrawSleepChart(Graphics graphics, Rectangle rectangle, SleepSense.SensorItems sensorItems)
	{
		SizeF textSize;
		int pointX = 0;
		int pointY = 0;
		// The theme is applied before the null check, so even a call with null items loads it.
		if (!SleepChartPainter.themeApplied)
		{
			SleepChartPainter.themeApplied = true;
			SleepChartPainter.ApplyTheme();
		}
		if (sensorItems == null)
		{
			return;
		}
		try
		{
			// Example: a height of 540 gives plotHeight 491 (540 × 0.91 = 491.4, truncated) and
			// timeBarHeight 49.
			SleepChartPainter.plotHeight = (int) ((double) rectangle.Height * 0.91);
			SleepChartPainter.timeBarHeight = rectangle.Height - SleepChartPainter.plotHeight;
			// The header's start time is shifted by FromStartToPreviousDayInHours before it is
			// formatted together with the end time.
			DateTime headerStart = sensorItems.StartTime.AddHours((double) AppState.GetSettings().FromStartToPreviousDayInHours);
			string text = string.Format(AppState.GetStrings().Header, headerStart, sensorItems.EndTime);
			text = FileSizeFormatter.FormatClockTimes(text);
			textSize = graphics.MeasureString(text, SleepChartPainter.headerFont);
			int left = rectangle.Left;
			int top = rectangle.Top - 39;
			graphics.DrawString(text, SleepChartPainter.headerFont, SleepChartPainter.headerBrush, (float) left, (float) top);
			left = rectangle.Left;
			top = rectangle.Top + rectangle.Height + 1;
			text = string.Empty;
			if (SleepChartPainter.chartKind == AppState.ChartKind.Sensor)
			{
				text = StringTable.Get(746939565);
				graphics.DrawString(text, SleepChartPainter.modeFont, SleepChartPainter.summaryBrush, (float) left, (float) top);
			}
			if (SleepChartPainter.chartKind == AppState.ChartKind.Sleep)
			{
				text = StringTable.Get(746939643);
				graphics.DrawString(text, SleepChartPainter.modeFont, SleepChartPainter.summaryBrush, (float) left, (float) top);
			}
			left = rectangle.Left + rectangle.Width - 1;
			top = rectangle.Top + rectangle.Height + 1;
			text = string.Empty;
			if (SleepChartPainter.chartDetail == AppState.ChartDetail.Detailed)
			{
				text = StringTable.Get(746939565);
				graphics.DrawString(text, SleepChartPainter.modeFont, SleepChartPainter.summaryBrush, (float) left, (float) top);
			}
			// The total-time line is right-aligned and drawn 17 pixels below the rectangle.
			if (sensorItems.TotalTime != null && sensorItems.TotalTime.Length != 0)
			{
				text = string.Format(AppState.GetStrings().TotalTime, sensorItems.TotalTime);
				textSize = graphics.MeasureString(text, SleepChartPainter.summaryFont);
				left = rectangle.Left + rectangle.Width - (int) textSize.Width;
				top = rectangle.Top + rectangle.Height + 17;
				graphics.DrawString(text, SleepChartPainter.summaryFont, SleepChartPainter.summaryBrush, (float) left, (float) top);
			}
			// The average line appears only when the average spans more than one day; it is
			// right-aligned 43 pixels below the rectangle.
			if (sensorItems.AverageTime != null && sensorItems.AveragePer != 0 && sensorItems.AverageTime.Length != 0 && sensorItems.AveragePer > 1)
			{
				text = string.Format(AppState.GetStrings().AverageOverDays, sensorItems.AveragePer, sensorItems.AverageTime);
				textSize = graphics.MeasureString(text, SleepChartPainter.summaryFont);
				left = rectangle.Left + rectangle.Width - (int) textSize.Width;
				top = rectangle.Top + rectangle.Height + 43;
				graphics.DrawString(text, SleepChartPainter.summaryFont, SleepChartPainter.summaryBrush, (float) left, (float) top);
			}
			// Margins are 1% of the rectangle size. Example: 680 by 540 gives marginX 6 and
			// marginY 5.
			int marginX = rectangle.Width / 100;
			int marginY = rectangle.Height / 100;
			// The legend text width is the widest of the three phase labels and the start-time
			// label plus two margins. legendWidth then adds a margin on each side. Example: a
			// widest label of 60 with marginX 6 gives legendWidth 72 and plotWidth 608.
			float legendTextWidth = 0f;
			textSize = graphics.MeasureString(AppState.GetStrings().Awake, SleepChartPainter.legendFont);
			if (legendTextWidth < textSize.Width)
			{
				legendTextWidth = textSize.Width;
			}
			textSize = graphics.MeasureString(AppState.GetStrings().Dreaming, SleepChartPainter.legendFont);
			if (legendTextWidth < textSize.Width)
			{
				legendTextWidth = textSize.Width;
			}
			textSize = graphics.MeasureString(AppState.GetStrings().DeepSleep, SleepChartPainter.legendFont);
			if (legendTextWidth < textSize.Width)
			{
				legendTextWidth = textSize.Width;
			}
			text = string.Format(AppState.GetStrings().DisplayTime, sensorItems.StartTime);
			textSize = graphics.MeasureString(text, SleepChartPainter.startTimeFont);
			if (legendTextWidth < textSize.Width + (float) (2 * marginX))
			{
				legendTextWidth = textSize.Width + (float) (2 * marginX);
			}
			SleepChartPainter.legendWidth = marginX + (int) legendTextWidth + marginX;
			SleepChartPainter.plotWidth = rectangle.Width - SleepChartPainter.legendWidth;
			graphics.FillRectangle(SleepChartPainter.legendBackBrush, rectangle.Left, rectangle.Top, SleepChartPainter.legendWidth, SleepChartPainter.plotHeight);
			left = rectangle.Left + marginX;
			// Awake sits near the top and Dreaming two text heights plus six margins below it.
			// DeepSleep is placed 1.5 text heights above the bottom of the plot, so the labels
			// follow the curve's vertical scale.
			top = rectangle.Top + 3 * marginY;
			textSize = graphics.MeasureString(AppState.GetStrings().Awake, SleepChartPainter.legendFont);
			graphics.DrawString(AppState.GetStrings().Awake, SleepChartPainter.legendFont, SleepChartPainter.legendTextBrush, (float) left, (float) top);
			top = top + (int) (2f * textSize.Height) + 6 * marginY;
			graphics.DrawString(AppState.GetStrings().Dreaming, SleepChartPainter.legendFont, SleepChartPainter.legendTextBrush, (float) left, (float) top);
			textSize = graphics.MeasureString(AppState.GetStrings().DeepSleep, SleepChartPainter.legendFont);
			top = rectangle.Top + SleepChartPainter.plotHeight - (int) (1.5 * (double) textSize.Height);
			graphics.DrawString(AppState.GetStrings().DeepSleep, SleepChartPainter.legendFont, SleepChartPainter.legendTextBrush, (float) left, (float) top);
			// The time bar spans the full width under the plot. A horizontal border line caps it,
			// and a vertical line through both plot and bar separates the legend from the plot.
			graphics.FillRectangle(SleepChartPainter.timeBarBackBrush, rectangle.Left, rectangle.Top + SleepChartPainter.plotHeight, rectangle.Width, SleepChartPainter.timeBarHeight);
			graphics.DrawLine(SleepChartPainter.borderPen, rectangle.Left, rectangle.Top + SleepChartPainter.plotHeight, rectangle.Left + rectangle.Width - 1, rectangle.Top + SleepChartPainter.plotHeight);
			// This first timeLabelY is replaced below before any text is drawn with it.
			textSize = graphics.MeasureString(StringTable.Get(746939635), SleepChartPainter.timeLabelFont);
			SleepChartPainter.timeLabelY = (float) rectangle.Top + (float) SleepChartPainter.plotHeight + ((float) SleepChartPainter.timeBarHeight - textSize.Height) / 2f;
			graphics.DrawLine(SleepChartPainter.borderPen, rectangle.Left + SleepChartPainter.legendWidth, rectangle.Top, rectangle.Left + SleepChartPainter.legendWidth, rectangle.Top + rectangle.Height);
			text = string.Format(AppState.GetStrings().DisplayTime, sensorItems.StartTime);
			textSize = graphics.MeasureString(text, SleepChartPainter.startTimeFont);
			// The start time is right-aligned in the legend column, ending two margins before the
			// plot. If that leaves one pixel of room or less, two substrings are removed from the
			// label and it is measured again.
			int startLabelSpace = SleepChartPainter.legendWidth - (int) textSize.Width - 2 * marginX;
			if (startLabelSpace <= 1)
			{
				text = text.Replace(StringTable.Get(746939610), string.Empty);
				text = text.Replace(StringTable.Get(746939596), string.Empty);
				textSize = graphics.MeasureString(text, SleepChartPainter.startTimeFont);
			}
			SleepChartPainter.timeLabelY = (float) rectangle.Top + (float) SleepChartPainter.plotHeight + ((float) SleepChartPainter.timeBarHeight - textSize.Height) / 2f;
			graphics.DrawString(text, SleepChartPainter.startTimeFont, SleepChartPainter.timeLabelBrush, (float) rectangle.Left + (float) SleepChartPainter.legendWidth - textSize.Width - (float) (2 * marginX), SleepChartPainter.timeLabelY);
			// endLabelX also limits the hour labels: an hour label is drawn only if its position
			// plus four margins stays left of this X.
			int endLabelX = rectangle.Left + rectangle.Width;
			text = string.Format(AppState.GetStrings().DisplayTime, sensorItems.EndTime);
			textSize = graphics.MeasureString(text, SleepChartPainter.timeLabelFont);
			endLabelX = rectangle.Left + rectangle.Width - (int) textSize.Width - 2 * marginX;
			SleepChartPainter.timeLabelY = (float) rectangle.Top + (float) SleepChartPainter.plotHeight + ((float) SleepChartPainter.timeBarHeight - textSize.Height) / 2f;
			graphics.DrawString(text, SleepChartPainter.timeLabelFont, SleepChartPainter.timeLabelBrush, (float) endLabelX, SleepChartPainter.timeLabelY);
			float normalizedPhase = 0f;
			float progress = 0f;
			// Maps each entry to a canvas point. X comes from the entry's position in the list,
			// not from its time; Y comes from its phase as a share of AwakeInMs, inverted so that
			// higher phases sit nearer the top.
			if (sensorItems.Entries.Count > 0)
			{
				float phase = 0f;
				int index = 0;
				while (index < sensorItems.Entries.Count)
				{
					SleepSense.SensorItems.SensorItem item = sensorItems.Entries[index];
					phase = item.Phase;
					progress = (float) index / (float) sensorItems.Entries.Count;
					// A margin of 4% of AwakeInMs keeps the curve away from the edges. Phases
					// within 10 of AwakeInMs or above are lowered to AwakeInMs minus the margin,
					// and phases below the margin are raised to it.
					float phaseMargin = AppState.GetSettings().AwakeInMs * 0.04f;
					if (phase >= AppState.GetSettings().AwakeInMs - 10f)
					{
						phase = AppState.GetSettings().AwakeInMs - phaseMargin;
					}
					if (phase < phaseMargin)
					{
						phase = phaseMargin;
					}
					normalizedPhase = phase * (1f / AppState.GetSettings().AwakeInMs);
					// Example: with 100 entries and plotWidth 500, index 50 gives 0.5 × 499 = 249.
					// The first and last entries are forced to 0 and plotWidth - curveOffset, so
					// the curve spans the whole canvas.
					pointX = (int) (progress * (float) (SleepChartPainter.plotWidth - SleepChartPainter.curveOffset));
					// Example with AwakeInMs 1000 and plotHeight 491: phase 960 gives 471, so Y =
					// |471 - 491| = 20; phase 40 gives 19, so Y = 472.
					pointY = Math.Abs((int) (normalizedPhase * (float) SleepChartPainter.plotHeight) - SleepChartPainter.plotHeight);
					if (index == 0)
					{
						pointX = 0;
					}
					if (index == sensorItems.Entries.Count - 1)
					{
						pointX = SleepChartPainter.plotWidth - SleepChartPainter.curveOffset;
					}
					// These clamps keep every point inside the canvas, whose size is (plotWidth -
					// curveOffset) by plotHeight.
					if (pointX < 0)
					{
						pointX = 0;
					}
					if (pointX > SleepChartPainter.plotWidth - SleepChartPainter.curveOffset)
					{
						pointX = SleepChartPainter.plotWidth - SleepChartPainter.curveOffset;
					}
					if (pointY < 0)
					{
						pointY = 0;
					}
					if (pointY > SleepChartPainter.plotHeight)
					{
						pointY = SleepChartPainter.plotHeight;
					}
					SleepChartPainter.rawPoints.Add(new Point(pointX, pointY));
					index++;
				}
			}
			// Each PathPoint carries its original index alongside X and Y.
			List<PathSimplifier.PathPoint> sourcePoints = new List<PathSimplifier.PathPoint>();
			List<PathSimplifier.PathPoint> reducedPoints = new List<PathSimplifier.PathPoint>();
			if (SleepChartPainter.rawPoints.Count > 0)
			{
				for (int i = 0; i < SleepChartPainter.rawPoints.Count; i++)
				{
					sourcePoints.Add(new PathSimplifier.PathPoint(Convert.ToInt32(SleepChartPainter.rawPoints[i].X), Convert.ToInt32(SleepChartPainter.rawPoints[i].Y), i));
				}
				// Only more than two points are simplified. Otherwise simplifiedPoints is left as
				// it was (empty after SaveSleepChart), which sends drawing to the raw-polyline
				// branch.
				if (sourcePoints.Count > 2)
				{
					// Searches for a tolerance whose compression ratio (source count divided by
					// reduced count, integer division) reaches SleepNoiseLevel. The first pass
					// picks a direction: a ratio at or below the level makes the search step the
					// tolerance up by 5 until the ratio reaches the level; a higher ratio makes it
					// step down by 5 until the ratio falls to the level. Example: 200 points and
					// level 10; at tolerance 20 there are 25 reduced points (ratio 8), so the
					// tolerance rises to 25; if that yields 18 points (ratio 11), the loop stops
					// and keeps those 18.
					double tolerance = 20;
					int direction = -1;
					do
					{
						reducedPoints = PathSimplifier.Simplify(sourcePoints, tolerance);
						// With no reduced points the loop stops, simplifiedPoints ends up empty,
						// and the raw polyline is drawn instead.
						if (reducedPoints.Count < 1)
						{
							break;
						}
						if (direction == -1)
						{
							if (sourcePoints.Count / reducedPoints.Count <= AppState.GetSettings().SleepNoiseLevel)
							{
								direction = 1;
								tolerance += 5;
							}
							else
							{
								direction = 0;
								tolerance -= 5;
							}
						}
						else if (direction == 0)
						{
							if (sourcePoints.Count / reducedPoints.Count <= AppState.GetSettings().SleepNoiseLevel)
							{
								break;
							}
							tolerance -= 5;
						}
						else if (direction == 1)
						{
							if (sourcePoints.Count / reducedPoints.Count >= AppState.GetSettings().SleepNoiseLevel)
							{
								break;
							}
							tolerance += 5;
						}
					}
					while (tolerance > 0 && tolerance < 100);
					SleepChartPainter.simplifiedPoints = new List<Point>();
					foreach (PathSimplifier.PathPoint pathPoint in reducedPoints)
					{
						SleepChartPainter.simplifiedPoints.Add(new Point(Convert.ToInt32(pathPoint.X()), Convert.ToInt32(pathPoint.Y())));
					}
				}
			}
			// The canvas is exactly plot-sized and uses the same coordinates as the points. It is
			// painted onto graphics at the legend edge plus curveOffset.
			ChartCanvas canvas = new ChartCanvas(SleepChartPainter.plotWidth - SleepChartPainter.curveOffset, SleepChartPainter.plotHeight);
			canvas.Clear(SleepChartPainter.canvasBackColor);
			SleepChartPainter.curveOverlay = false;
			// Sensor charts, and charts with two or fewer simplified points, draw the raw
			// polyline; Detailed adds a thin spline over it. Otherwise, Detailed draws the
			// simplified polyline with a thin spline over it, and Normal draws only the thick
			// spline.
			if (SleepChartPainter.chartKind == AppState.ChartKind.Sensor || SleepChartPainter.simplifiedPoints.Count <= 2)
			{
				if (SleepChartPainter.rawPoints.Count > 0)
				{
					ChartPen pen = new ChartPen(SleepChartPainter.curvePen.Color, SleepChartPainter.curvePen.Width);
					pen.SetJoinType(LineJoinType.Round);
					pen.SetStartCap(LineCapType.Round);
					pen.SetEndCap(LineCapType.Round);
					SleepChartPainter.rawPoints.Capacity = SleepChartPainter.rawPoints.Count;
					canvas.DrawLines(pen, SleepChartPainter.rawPoints.ToArray());
					if (SleepChartPainter.chartDetail == AppState.ChartDetail.Detailed)
					{
						SleepChartPainter.curveOverlay = true;
						SleepChartPainter.DrawSplineCurve(canvas);
					}
				}
			}
			else if (SleepChartPainter.simplifiedPoints.Count > 0)
			{
				if (SleepChartPainter.chartDetail == AppState.ChartDetail.Detailed)
				{
					ChartPen detailPen = new ChartPen(SleepChartPainter.curvePen.Color, SleepChartPainter.curvePen.Width);
					detailPen.SetJoinType(LineJoinType.Round);
					detailPen.SetStartCap(LineCapType.Round);
					detailPen.SetEndCap(LineCapType.Round);
					SleepChartPainter.simplifiedPoints.Capacity = SleepChartPainter.simplifiedPoints.Count;
					canvas.DrawLines(detailPen, SleepChartPainter.simplifiedPoints.ToArray());
					SleepChartPainter.curveOverlay = true;
					SleepChartPainter.DrawSplineCurve(canvas);
				}
				else
				{
					SleepChartPainter.DrawSplineCurve(canvas);
				}
			}
			// After DrawTo, the canvas is cleared and released; all later drawing goes directly
			// onto graphics.
			canvas.DrawTo(graphics, rectangle.Left + SleepChartPainter.legendWidth + SleepChartPainter.curveOffset, rectangle.Top);
			canvas.Clear(SleepChartPainter.canvasBackColor);
			canvas = null;
			pointY = -1;
			// These default to the left and right plot edges and bound the mean-phase line. Sleep
			// and SleepMarker events move the start, and WakeUpStart moves the end.
			int sleepStartX = rectangle.Left + SleepChartPainter.legendWidth;
			int wakeStartX = rectangle.Left + SleepChartPainter.legendWidth + SleepChartPainter.plotWidth;
			float meanPhase = 0f;
			// MeanPhaseInMs is used when it is nonzero; a zero value falls back to
			// AveragePhaseWithoutSpikes.
			if (sensorItems.MeanPhaseInMs != 0f)
			{
				meanPhase = sensorItems.MeanPhaseInMs;
			}
			else
			{
				meanPhase = sensorItems.AveragePhaseWithoutSpikes;
			}
			bool drawMarker = false;
			Pen markerLine = SleepChartPainter.curvePen;
			// Hour lines and event markers are drawn only when there are at least two entries.
			if (sensorItems.Entries.Count > 1)
			{
				for (int index = 0; index < sensorItems.Entries.Count; index++)
				{
					SleepSense.SensorItems.SensorItem entry = sensorItems.Entries[index];
					// Entries that fall exactly on a full hour get a label and a vertical line. On
					// a 12-hour clock the hour is converted: 0 becomes (0+11)%12+1 = 12, 13
					// becomes 1, and 12 stays 12.
					if (entry.Period.Minute == 0)
					{
						int hour = entry.Period.Hour;
						if (!FileSizeFormatter.Uses24HourClock())
						{
							hour = (entry.Period.Hour + 11) % 12 + 1;
						}
						string hourText = string.Format(StringTable.Get(746934901), hour.ToString());
						progress = (float) index / (float) sensorItems.Entries.Count;
						// Unlike the curve, this X uses plotWidth without subtracting curveOffset
						// and is absolute on graphics. Example: index 50 of 100, plotWidth 608,
						// legendWidth 72, left 40 gives 304 + 72 + 40 = 416.
						pointX = (int) (progress * (float) SleepChartPainter.plotWidth) + SleepChartPainter.legendWidth + rectangle.Left;
						textSize = graphics.MeasureString(hourText, SleepChartPainter.timeLabelFont);
						// The label is drawn only if its left edge clears the legend and it stays
						// left of the end-time label. The line is drawn only strictly inside the
						// plot.
						if (pointX - (int) (textSize.Width / 2f) > rectangle.Left + SleepChartPainter.legendWidth && pointX + 4 * marginX < endLabelX)
						{
							graphics.DrawString(hourText, SleepChartPainter.timeLabelFont, SleepChartPainter.hourLabelBrush, (float) (pointX - (int) (textSize.Width / 2f)), SleepChartPainter.timeLabelY);
						}
						if (pointX > rectangle.Left + SleepChartPainter.legendWidth && pointX < rectangle.Left + SleepChartPainter.legendWidth + SleepChartPainter.plotWidth)
						{
							graphics.DrawLine(SleepChartPainter.hourLinePen, pointX, rectangle.Top + 3, pointX, rectangle.Top + SleepChartPainter.plotHeight - 3);
						}
					}
					// Event names are matched as items of entry.Event. When several events match,
					// the pen from the last matching check is the one used. WakeUpMarker and
					// PeakMarker are drawn only with markers enabled.
					drawMarker = false;
					if (entry.Event != null)
					{
						if (StringExtensions.ContainsListItem(entry.Event, AppState.SleepEvent.WakeUp.ToString()))
						{
							drawMarker = true;
							markerLine = (Pen) SleepChartPainter.markerPen.Clone();
							markerLine.DashStyle = DashStyle.Dash;
						}
						if (SleepChartPainter.showMarkers && StringExtensions.ContainsListItem(entry.Event, AppState.SleepEvent.WakeUpMarker.ToString()))
						{
							drawMarker = true;
							markerLine = (Pen) SleepChartPainter.markerPen.Clone();
							markerLine.DashStyle = DashStyle.Solid;
						}
						if (StringExtensions.ContainsListItem(entry.Event, AppState.SleepEvent.WakeUpStart.ToString()))
						{
							drawMarker = true;
							markerLine = (Pen) SleepChartPainter.markerPen.Clone();
							markerLine.DashStyle = DashStyle.Dash;
							// A WakeUpStart event also moves the mean-phase line's right end to
							// this entry's raw X.
							wakeStartX = rectangle.Left + SleepChartPainter.legendWidth + SleepChartPainter.rawPoints[index].X;
						}
						if (SleepChartPainter.showMarkers && StringExtensions.ContainsListItem(entry.Event, AppState.SleepEvent.PeakMarker.ToString()))
						{
							drawMarker = true;
							markerLine = (Pen) SleepChartPainter.borderPen.Clone();
							markerLine.DashStyle = DashStyle.Dash;
						}
						if (StringExtensions.ContainsListItem(entry.Event, AppState.SleepEvent.Alarm.ToString()))
						{
							drawMarker = true;
							markerLine = (Pen) SleepChartPainter.alarmPen.Clone();
							markerLine.DashStyle = DashStyle.Solid;
						}
						if (StringExtensions.ContainsListItem(entry.Event, AppState.SleepEvent.LowBatteryLevel.ToString()))
						{
							drawMarker = true;
							markerLine = (Pen) SleepChartPainter.alarmPen.Clone();
							markerLine.DashStyle = DashStyle.Solid;
						}
						if (StringExtensions.ContainsListItem(entry.Event, AppState.SleepEvent.Sleep.ToString()))
						{
							// Sleep and SleepMarker events always move the mean-phase line's left
							// end, but they draw a marker only when markers are enabled.
							sleepStartX = rectangle.Left + SleepChartPainter.legendWidth + SleepChartPainter.rawPoints[index].X;
							if (SleepChartPainter.showMarkers)
							{
								drawMarker = true;
								markerLine = (Pen) SleepChartPainter.markerPen.Clone();
								markerLine.DashStyle = DashStyle.Dash;
							}
						}
						if (StringExtensions.ContainsListItem(entry.Event, AppState.SleepEvent.SleepMarker.ToString()))
						{
							sleepStartX = rectangle.Left + SleepChartPainter.legendWidth + SleepChartPainter.rawPoints[index].X;
							if (SleepChartPainter.showMarkers)
							{
								drawMarker = true;
								markerLine = (Pen) SleepChartPainter.markerPen.Clone();
								markerLine.DashStyle = DashStyle.Dash;
							}
						}
					}
					// An entry whose time equals StartTime (other than the first entry), or one at
					// AlarmTime, gets a dashed marker with the alarm pen whatever its events.
					if (index > 0 && entry.Period.CompareTo(sensorItems.StartTime) == 0)
					{
						drawMarker = true;
						markerLine = (Pen) SleepChartPainter.alarmPen.Clone();
						markerLine.DashStyle = DashStyle.Dash;
					}
					if (entry.Period.CompareTo(sensorItems.AlarmTime) == 0)
					{
						drawMarker = true;
						markerLine = (Pen) SleepChartPainter.alarmPen.Clone();
						markerLine.DashStyle = DashStyle.Dash;
					}
					if (drawMarker)
					{
						progress = (float) index / (float) sensorItems.Entries.Count;
						pointX = (int) (progress * (float) SleepChartPainter.plotWidth) + SleepChartPainter.legendWidth + rectangle.Left;
						if (pointX > rectangle.Left + SleepChartPainter.legendWidth && pointX < rectangle.Left + SleepChartPainter.legendWidth + SleepChartPainter.plotWidth)
						{
							// Sensor charts draw the marker from 3 pixels below this entry's curve
							// point down to 3 pixels above the plot bottom. Other kinds draw a
							// tick timeBarHeight tall at the bottom of the plot.
							if (SleepChartPainter.chartKind == AppState.ChartKind.Sensor)
							{
								graphics.DrawLine(markerLine, pointX, rectangle.Top + 3 + SleepChartPainter.rawPoints[index].Y, pointX, rectangle.Top + SleepChartPainter.plotHeight - 3);
							}
							else
							{
								graphics.DrawLine(markerLine, pointX, rectangle.Top + SleepChartPainter.plotHeight - SleepChartPainter.timeBarHeight, pointX, rectangle.Top + SleepChartPainter.plotHeight - 3);
							}
						}
						// Each cloned pen is disposed after its marker is drawn.
						markerLine.Dispose();
					}
				}
			}
			// The mean-phase line's Y is the phase share of plotHeight measured down from the top
			// plus 3. It is drawn dashed, from sleepStartX to wakeStartX, only when markers are
			// enabled.
			normalizedPhase = meanPhase * (1f / AppState.GetSettings().AwakeInMs);
			pointY = rectangle.Top + 3 + Math.Abs((int) (normalizedPhase * (float) SleepChartPainter.plotHeight));
			if (SleepChartPainter.showMarkers)
			{
				markerLine = (Pen) SleepChartPainter.markerPen.Clone();
				markerLine.DashStyle = DashStyle.Dash;
				graphics.DrawLine(markerLine, sleepStartX, pointY, wakeStartX, pointY);
				markerLine.Dispose();
			}
		}
		catch (Exception exception)
		{
			// pointX and pointY hold the last values computed before the failure; pointY is -1
			// once the canvas step has finished.
			Logger.ReportException(exception, string.Format(StringTable.Get(746939590), pointX, pointY));
		}
	}

	/// <summary>
	/// Looks up five theme objects by name and copies each defined color or font into the static
	/// fields; properties that are null keep their current values. objectName and property are
	/// updated before each read so that an exception report names what was being read, together
	/// with the theme file. An exception stops the remaining assignments, while those already made
	/// stay in effect.
	/// </summary>
	public static void ApplyTheme()
	{
		string property = string.Empty;
		string objectName = string.Empty;
		try
		{
			objectName = StringTable.Get(746930935);
			// The index returned by SearchForObject is used directly to index Controls.
			int index = SleepSense.ApplicationTheme.SearchForObject(objectName);
			property = StringTable.Get(746946303);
			if (AppState.GetTheme().Controls[index].BackColor != null)
			{
				// StringToColor receives the current value as its fallback. The new legend,
				// time-bar and text brushes fall back to fixed White or Black instead.
				SleepChartPainter.canvasBackColor = SleepSense.ApplicationTheme.StringToColor(AppState.GetTheme().Controls[index].BackColor, SleepChartPainter.canvasBackColor);
			}
			property = StringTable.Get(746945600);
			if (AppState.GetTheme().Controls[index].BorderColor != null)
			{
				SleepChartPainter.borderPen.Color = SleepSense.ApplicationTheme.StringToColor(AppState.GetTheme().Controls[index].BorderColor, SleepChartPainter.borderPen.Color);
			}
			property = StringTable.Get(746946540);
			if (AppState.GetTheme().Controls[index].BackgroundColor1 != null)
			{
				SleepChartPainter.curvePen.Color = SleepSense.ApplicationTheme.StringToColor(AppState.GetTheme().Controls[index].BackgroundColor1, SleepChartPainter.curvePen.Color);
			}
			property = StringTable.Get(746946517);
			if (AppState.GetTheme().Controls[index].BackgroundColor2 != null)
			{
				SleepChartPainter.hourLinePen.Color = SleepSense.ApplicationTheme.StringToColor(AppState.GetTheme().Controls[index].BackgroundColor2, SleepChartPainter.hourLinePen.Color);
			}
			property = StringTable.Get(746946498);
			if (AppState.GetTheme().Controls[index].BackgroundColor3 != null)
			{
				SleepChartPainter.markerPen.Color = SleepSense.ApplicationTheme.StringToColor(AppState.GetTheme().Controls[index].BackgroundColor3, SleepChartPainter.markerPen.Color);
			}
			property = StringTable.Get(746946347);
			if (AppState.GetTheme().Controls[index].BackgroundColor4 != null)
			{
				SleepChartPainter.alarmPen.Color = SleepSense.ApplicationTheme.StringToColor(AppState.GetTheme().Controls[index].BackgroundColor4, SleepChartPainter.alarmPen.Color);
			}
			property = StringTable.Get(746946453);
			if (AppState.GetTheme().Controls[index].Font != null)
			{
				SleepChartPainter.startTimeFont = SleepSense.ApplicationTheme.StringToFont(AppState.GetTheme().Controls[index].Font, SleepChartPainter.startTimeFont);
			}
			objectName = StringTable.Get(746943018);
			index = SleepSense.ApplicationTheme.SearchForObject(objectName);
			property = StringTable.Get(746946303);
			if (AppState.GetTheme().Controls[index].BackColor != null)
			{
				SleepChartPainter.legendBackBrush = new SolidBrush(SleepSense.ApplicationTheme.StringToColor(AppState.GetTheme().Controls[index].BackColor, Color.White));
			}
			property = StringTable.Get(746946446);
			if (AppState.GetTheme().Controls[index].ForeColor != null)
			{
				SleepChartPainter.legendTextBrush = new SolidBrush(SleepSense.ApplicationTheme.StringToColor(AppState.GetTheme().Controls[index].ForeColor, Color.White));
			}
			property = StringTable.Get(746946453);
			if (AppState.GetTheme().Controls[index].Font != null)
			{
				SleepChartPainter.legendFont = SleepSense.ApplicationTheme.StringToFont(AppState.GetTheme().Controls[index].Font, SleepChartPainter.legendFont);
			}
			objectName = StringTable.Get(746942998);
			index = SleepSense.ApplicationTheme.SearchForObject(objectName);
			property = StringTable.Get(746946303);
			if (AppState.GetTheme().Controls[index].BackColor != null)
			{
				SleepChartPainter.timeBarBackBrush = new SolidBrush(SleepSense.ApplicationTheme.StringToColor(AppState.GetTheme().Controls[index].BackColor, Color.White));
			}
			property = StringTable.Get(746945600);
			if (AppState.GetTheme().Controls[index].BorderColor != null)
			{
				SleepChartPainter.timeLabelBrush = new SolidBrush(SleepSense.ApplicationTheme.StringToColor(AppState.GetTheme().Controls[index].BorderColor, Color.Black));
			}
			property = StringTable.Get(746946446);
			if (AppState.GetTheme().Controls[index].ForeColor != null)
			{
				SleepChartPainter.hourLabelBrush = new SolidBrush(SleepSense.ApplicationTheme.StringToColor(AppState.GetTheme().Controls[index].ForeColor, Color.White));
			}
			property = StringTable.Get(746946453);
			if (AppState.GetTheme().Controls[index].Font != null)
			{
				SleepChartPainter.timeLabelFont = SleepSense.ApplicationTheme.StringToFont(AppState.GetTheme().Controls[index].Font, SleepChartPainter.timeLabelFont);
			}
			objectName = StringTable.Get(746943100);
			index = SleepSense.ApplicationTheme.SearchForObject(objectName);
			property = StringTable.Get(746946446);
			if (AppState.GetTheme().Controls[index].ForeColor != null)
			{
				SleepChartPainter.headerBrush = new SolidBrush(SleepSense.ApplicationTheme.StringToColor(AppState.GetTheme().Controls[index].ForeColor, Color.White));
			}
			property = StringTable.Get(746946453);
			if (AppState.GetTheme().Controls[index].Font != null)
			{
				SleepChartPainter.headerFont = SleepSense.ApplicationTheme.StringToFont(AppState.GetTheme().Controls[index].Font, SleepChartPainter.headerFont);
			}
			objectName = StringTable.Get(746943081);
			index = SleepSense.ApplicationTheme.SearchForObject(objectName);
			property = StringTable.Get(746946446);
			if (AppState.GetTheme().Controls[index].ForeColor != null)
			{
				SleepChartPainter.summaryBrush = new SolidBrush(SleepSense.ApplicationTheme.StringToColor(AppState.GetTheme().Controls[index].ForeColor, Color.White));
			}
			property = StringTable.Get(746946453);
			if (AppState.GetTheme().Controls[index].Font != null)
			{
				SleepChartPainter.summaryFont = SleepSense.ApplicationTheme.StringToFont(AppState.GetTheme().Controls[index].Font, SleepChartPainter.summaryFont);
			}
		}
		catch (Exception exception)
		{
			Logger.ReportException(exception, string.Format(StringTable.Get(746939435), objectName, property, SleepSense.ApplicationTheme.ThemeFile));
		}
	}

	/// <summary>
	/// Solves a tridiagonal system with the Thomas algorithm, using 1-based rows 1..count. Forward
	/// elimination folds each lower entry into the diagonal and the right-hand side; back
	/// substitution then overwrites values with the solution. lower, diagonal and values are
	/// modified in place, index 0 is never touched, and lower[1] is never read. Example: with count
	/// 1 the loop is skipped and values[1] becomes values[1] / diagonal[1].
	/// </summary>
	private static void SolveTridiagonal(float[] lower, float[] diagonal, float[] upper, ref float[] values, int count)
	{
		for (int i = 2; i <= count; i++)
		{
			lower[i] = lower[i] / diagonal[i - 1];
			diagonal[i] = diagonal[i] - lower[i] * upper[i - 1];
			values[i] = values[i] - lower[i] * values[i - 1];
		}
		values[count] = values[count] / diagonal[count];
		for (int j = count - 1; j >= 1; j--)
		{
			values[j] = (values[j] - upper[j] * values[j + 1]) / diagonal[j];
		}
	}

	/// <summary>
	/// Filters simplifiedPoints into splinePoints, fits a natural cubic spline through them, and
	/// draws it as short line segments on the canvas, clamped between 4% and 96% of plotHeight. It
	/// reads plotHeight, plotWidth, curveOverlay and the pens from fields set by DrawSleepChart, so
	/// it depends on that method having run first.
	/// </summary>
	public static void DrawSplineCurve(ChartCanvas canvas)
	{
		CurveMode mode = CurveMode.Spline;
		int markerKind = 0;
		ChartPen yellowPen = new ChartPen(Color.Yellow);
		ChartPen redPen = new ChartPen(Color.Red);
		ChartPen bluePen = new ChartPen(Color.DarkBlue);
		// primaryPen and alternatePen have the same settings, and the drawing loop alternates
		// between them on every step.
		ChartPen primaryPen = new ChartPen(SleepChartPainter.curvePen.Color, SleepChartPainter.curvePen.Width);
		ChartPen alternatePen = new ChartPen(SleepChartPainter.curvePen.Color, SleepChartPainter.curvePen.Width);
		ChartPen previousPen = null;
		ChartPen currentPen = primaryPen;
		// In overlay mode, 1-pixel pens in the marker color keep the spline visible over the thick
		// polyline.
		if (SleepChartPainter.curveOverlay)
		{
			primaryPen = new ChartPen(SleepChartPainter.markerPen.Color, 1f);
			alternatePen = new ChartPen(SleepChartPainter.markerPen.Color, 1f);
		}
		// Example: plotHeight 491 gives minY 19 and maxY 472.
		int minY = (int) ((float) SleepChartPainter.plotHeight * 0.04f);
		int maxY = SleepChartPainter.plotHeight - minY;
		int deltaY = 0;
		int deltaX = 0;
		bool accept = false;
		int lastY = -9999;
		int midX = 0;
		bool useMidX = false;
		if (SleepChartPainter.simplifiedPoints.Count > 0)
		{
			for (int i = 0; i < SleepChartPainter.simplifiedPoints.Count; i++)
			{
				accept = true;
				markerKind = 0;
				midX = 0;
				useMidX = false;
				Point point = new Point(SleepChartPainter.simplifiedPoints[i].X, SleepChartPainter.simplifiedPoints[i].Y);
				// The last point has no successor, so it is always considered.
				if (i + 1 >= SleepChartPainter.simplifiedPoints.Count)
				{
					accept = true;
				}
				else
				{
					accept = false;
					deltaX = SleepChartPainter.simplifiedPoints[i].X - SleepChartPainter.simplifiedPoints[i + 1].X;
					deltaY = SleepChartPainter.simplifiedPoints[i].Y - SleepChartPainter.simplifiedPoints[i + 1].Y;
					if (i > 0)
					{
						// midX is the average X of the two neighbours; it stays 0 for the first
						// point.
						midX = (SleepChartPainter.simplifiedPoints[i - 1].X + SleepChartPainter.simplifiedPoints[i + 1].X) / 2;
					}
					accept = true;
					// A next point within 10 pixels horizontally and 60 vertically is removed from
					// the shared list. Count is read again on each pass, so the point after it
					// becomes the new neighbour and the list gets shorter.
					if (Math.Abs(deltaX) < 10 && Math.Abs(deltaY) < 60)
					{
						if (SleepChartPainter.showDebugMarkers && AppState.DebugMode)
						{
							canvas.DrawEllipse(redPen, (float) SleepChartPainter.simplifiedPoints[i].X - 4f, (float) SleepChartPainter.simplifiedPoints[i].Y - 4f, 8f, 8f);
						}
						accept = true;
						SleepChartPainter.simplifiedPoints.RemoveAt(i + 1);
					}
					else if (Math.Abs(deltaX) < 15 && midX > 0)
					{
						accept = true;
						useMidX = true;
						markerKind = 1;
					}
					else
					{
						accept = true;
					}
				}
				if (accept)
				{
					// A point is added only if its Y differs from the last added Y by more than
					// 10; lastY starts at -9999, so the first point always passes. Example: lastY
					// 200 and point.Y 205 means the point is skipped.
					int distance = Math.Abs(lastY - point.Y);
					if (distance > 10)
					{
						lastY = point.Y;
						if (useMidX)
						{
							point.X = midX;
						}
						// Y is clamped to ChartSleepPeakMin..ChartSleepPeakMax unless both i ≤ 2
						// and i + 2 ≥ Count. Example: with 4 points, only index 2 escapes the
						// clamp.
						if (i > 2 || i + 2 < SleepChartPainter.simplifiedPoints.Count)
						{
							if (point.Y < (int) AppState.GetSettings().ChartSleepPeakMin)
							{
								point.Y = (int) AppState.GetSettings().ChartSleepPeakMin;
							}
							if (point.Y > (int) AppState.GetSettings().ChartSleepPeakMax)
							{
								point.Y = (int) AppState.GetSettings().ChartSleepPeakMax;
							}
						}
						SleepChartPainter.splinePoints.Add(point);
						if (SleepChartPainter.showDebugMarkers && AppState.DebugMode)
						{
							if (markerKind == 0)
							{
								canvas.DrawEllipse(bluePen, (float) point.X - 4f, (float) point.Y - 4f, 8f, 8f);
							}
							else
							{
								canvas.DrawEllipse(yellowPen, (float) point.X - 4f, (float) point.Y - 4f, 8f, 8f);
							}
						}
					}
				}
			}
		}
		// Each spline segment is drawn in 10 steps.
		int count = SleepChartPainter.splinePoints.Count;
		float[] ys = new float[count];
		float[] xs = new float[count];
		float previousY = 0f;
		float previousX = 0f;
		float stepsPerSegment = 10f;
		float totalSteps = (float) count * stepsPerSegment;
		if (count > 0)
		{
			for (int j = 0; j < count; j++)
			{
				// Each spline point is copied through a PathPoint into the parallel xs and ys
				// arrays.
				PathSimplifier.PathPoint pathPoint = new PathSimplifier.PathPoint((double) SleepChartPainter.splinePoints[j].X, (double) SleepChartPainter.splinePoints[j].Y, 0);
				xs[j] = (float) pathPoint.X();
				ys[j] = (float) pathPoint.Y();
			}
			switch (mode)
			{
				case CurveMode.Polynomial:
				{
					for (int order = 1; order <= count - 1; order++)
					{
						for (int k = 0; k <= count - 1 - order; k++)
						{
							ys[k] = (ys[k + 1] - ys[k]) / (xs[k + order] - xs[k]);
						}
					}
					float stepWidth = ((float) SleepChartPainter.plotWidth - 1f) / totalSteps;
					for (int step = 0; step <= (int) totalSteps; step++)
					{
						float x = (float) step * stepWidth;
						float y = ys[0];
						for (int l = 1; l <= count - 1; l++)
						{
							y = y * (x - xs[l]) + ys[l];
						}
						try
						{
							canvas.DrawLine(currentPen, (int) previousX, (int) previousY, (int) x, (int) y);
						}
						catch (Exception exception)
						{
							Logger.LogTrace(string.Format(string.Concat(exception.Message, StringTable.Get(746939472)), previousX, previousY, x, y));
						}
						previousX = x;
						previousY = y;
					}
					break;
				}
				case CurveMode.Spline:
				{
					// A spline needs at least two points. With exactly two, no system is solved
					// and both second derivatives stay 0, so the segment is a straight line.
					if (count > 1)
					{
						float[] secondDerivatives = new float[count];
						// intervals[m] is the width of segment m, and intervals[0] is unused. A
						// zero-width interval makes y NaN in its segment, and the NaN check below
						// ends that segment.
						float[] intervals = new float[count];
						for (int m = 1; m <= count - 1; m++)
						{
							intervals[m] = xs[m] - xs[m - 1];
						}
						if (count > 2)
						{
							float[] lower = new float[count - 1];
							float[] diagonal = new float[count - 1];
							float[] upper = new float[count - 1];
							// Builds the natural-spline equations for the interior knots
							// 1..count-2: (hₙ/6)·Mₙ₋₁ + ((hₙ+hₙ₊₁)/3)·Mₙ + (hₙ₊₁/6)·Mₙ₊₁ equals
							// the change in slope at knot n. The end second derivatives stay 0,
							// and arrays of length count-1 hold rows up to count-2.
							for (int n = 1; n <= count - 2; n++)
							{
								diagonal[n] = (intervals[n] + intervals[n + 1]) / 3f;
								upper[n] = intervals[n + 1] / 6f;
								lower[n] = intervals[n] / 6f;
								secondDerivatives[n] = (ys[n + 1] - ys[n]) / intervals[n + 1] - (ys[n] - ys[n - 1]) / intervals[n];
							}
							SleepChartPainter.SolveTridiagonal(lower, diagonal, upper, ref secondDerivatives, count - 2);
						}
						// A zero-length line marks the first spline point before the segments are
						// drawn.
						previousX = xs[0];
						previousY = ys[0];
						try
						{
							canvas.DrawLine(currentPen, (int) previousX, (int) previousY, (int) previousX, (int) previousY);
						}
						catch (Exception exception)
						{
							Logger.LogTrace(string.Format(string.Concat(exception.Message, StringTable.Get(746940331)), previousX, previousY));
						}
						for (int segment = 1; segment <= count - 1; segment++)
						{
							for (int step = 1; step <= (int) stepsPerSegment; step++)
							{
								// offset is the distance from the segment's left knot and
								// remaining is the distance to its right knot; y is the standard
								// cubic-spline value regrouped. Example: step 5 of a 20-wide
								// segment gives offset 10 and remaining 10; with zero second
								// derivatives, y = (ys[left]·10 + ys[right]·10) / 20, the midpoint
								// of the two knots.
								float offset = intervals[segment] * (float) step / stepsPerSegment;
								float remaining = intervals[segment] - offset;
								float y = ((-secondDerivatives[segment - 1] / 6f * (remaining + intervals[segment]) * offset + ys[segment - 1]) * remaining + (-secondDerivatives[segment] / 6f * (offset + intervals[segment]) * remaining + ys[segment]) * offset) / intervals[segment];
								float x = xs[segment - 1] + offset;
								if (float.IsNaN(x) || float.IsNaN(y))
								{
									break;
								}
								// Steps alternate between primaryPen and alternatePen, starting
								// with primaryPen.
								if (previousPen == null || previousPen == alternatePen)
								{
									currentPen = primaryPen;
								}
								else
								{
									currentPen = alternatePen;
								}
								previousPen = currentPen;
								// Spline overshoot is clamped to the minY..maxY band.
								if (y < (float) minY && y < (float) minY)
								{
									y = (float) minY;
								}
								if (y > (float) maxY)
								{
									y = (float) maxY;
								}
								try
								{
									// Steps that do not move are not drawn; they are only traced.
									if (previousX != x || previousY != y)
									{
										canvas.DrawLine(currentPen, (int) previousX, (int) previousY, (int) x, (int) y);
									}
									else
									{
										Logger.LogTrace(string.Format(StringTable.Get(746940290), previousX, previousY, x, y));
									}
								}
								catch (Exception exception)
								{
									Logger.LogTrace(string.Format(string.Concat(exception.Message, StringTable.Get(746940368)), previousX, previousY, x, y));
								}
								previousX = x;
								previousY = y;
							}
						}
					}
					break;
				}
			}
		}
	}
}
