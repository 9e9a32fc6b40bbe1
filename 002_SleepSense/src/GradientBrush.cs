/*
 * Linear gradient brush that keeps its geometry (a bounds rectangle and an angle in degrees) and a
 * ColorBlend of stops, and turns them into a ColorRamp on demand. Every constructor funnels into
 * Configure, which installs a two-stop blend and clears the cached ramp. AsRasterSource builds the
 * ramp once from the bounds, the angle, the blend's stops and the optional transform, then returns
 * that same object until Configure runs again. The transform helpers create the TransformState on
 * first use and change it in place.
 */
using System;

#region gradient class
public class GradientBrush : BrushBase {
    private System.Drawing.RectangleF bounds;
    private float angle;
    private bool gammaCorrected;
    /// <summary>
    /// Cached result of AsRasterSource; null means it must be rebuilt. Only Configure sets it back
    /// to null, so changes to the blend or transform made after a build do not reach the ramp that
    /// was already built.
    /// </summary>
    private ColorRamp ramp;
    private WrapKind wrapMode;
    private ColorBlend blend;
    private System.Drawing.Color[] colors;
    private TransformState transform;
    private RenderContext context;
    /// <summary>
    /// Converts the integer points to FloatPoint and defers to the float overload.
    /// </summary>
    public GradientBrush(System.Drawing.Point startPoint, System.Drawing.Point endPoint, System.Drawing.Color color, System.Drawing.Color endColor) : this(new FloatPoint(startPoint.X, startPoint.Y), new FloatPoint(endPoint.X, endPoint.Y), color, endColor) { }
    public GradientBrush(FloatPoint startPoint, FloatPoint endPoint, System.Drawing.Color color, System.Drawing.Color endColor) {
        // Only the absolute extents are kept, so the bounds always have a non-negative width and
        // height, whichever way round the points are given.
        float w = System.Math.Abs(endPoint.GetX() - startPoint.GetX());
        float h = System.Math.Abs(endPoint.GetY() - startPoint.GetY());
        // The top-left corner is the smaller of each coordinate, and the angle is atan2(h, w) in
        // degrees. For (0,0) to (100,100) it is 45. For (100,0) to (0,100) it is also 45, because
        // the extents are absolute. For a horizontal pair (h = 0) it is 0.
        this.Configure(new System.Drawing.RectangleF(System.Math.Min(startPoint.GetX(), endPoint.GetX()), System.Math.Min(startPoint.GetY(), endPoint.GetY()), w, h), color, endColor, (float)(180.0 * System.Math.Atan2(h, w) / System.Math.PI));
    }
    public GradientBrush(System.Drawing.Rectangle rect, System.Drawing.Color color, System.Drawing.Color endColor) : this(rect, color, endColor, 0.0f) { }
    public GradientBrush(System.Drawing.Rectangle rect, System.Drawing.Color color, System.Drawing.Color endColor, float angle) {
        this.Configure(new System.Drawing.RectangleF(rect.X, rect.Y, rect.Width, rect.Height), color, endColor, angle);
    }
    public GradientBrush(System.Drawing.RectangleF rect, System.Drawing.Color color, System.Drawing.Color endColor) : this(rect, color, endColor, 0.0f) { }
    public GradientBrush(System.Drawing.RectangleF rect, System.Drawing.Color color, System.Drawing.Color endColor, float angle) {
        this.Configure(rect, color, endColor, angle);
    }
    /// <summary>
    /// Passed as the last argument of the ColorRamp constructor; a subclass can override it to pass
    /// a different value.
    /// </summary>
    protected virtual int GetGradientMode() {
        return 1;
    }
    public RasterSource AsRasterSource() {
        if (ramp == null) {
            FixedRect fixedBounds = GeometryConverter.ToFixedRect(bounds);
            // The bounds are converted to a FixedRect, and the angle goes from degrees to
            // fixed-point radians through FixedNumber.FromFloat and FixedMath.ToRadians.
            ramp = new ColorRamp(fixedBounds.GetLeft(), fixedBounds.GetTop(), fixedBounds.GetRight(), fixedBounds.GetBottom(), FixedMath.ToRadians(FixedNumber.FromFloat(angle)), GetGradientMode());
            float[] positions = Blend().GetPositions();
            System.Drawing.Color[] scolors = Blend().GetColors();
            // Adds one stop per color and reads positions with the same index, so the blend must
            // hold at least as many positions as colors.
            for (int i = 0; i < scolors.Length; i++) {
                ramp.SetStop(FixedNumber.FromFloat(positions[i]), scolors[i].ToArgb());
            }
            // The color table is built after every stop is set and before the transform is added.
            ramp.BuildColorTable();
            if (transform != null) {
                ramp.AddTransform(transform.Matrix);
            }
        }
        return ramp;
    }
    /// <summary>
    /// Replaces the blend with a two-stop ramp: color at 0 and endColor at 1. Clearing ramp forces
    /// the next AsRasterSource call to rebuild it.
    /// </summary>
    public void Configure(System.Drawing.RectangleF rect, System.Drawing.Color color, System.Drawing.Color endColor, float angle) {
        bounds = rect;
        // Calls Blend() rather than reading the field, so the ColorBlend is created on first use.
        Blend().SetPositions(new float[] { 0.0f, 1.0f });
        Blend().SetColors(new System.Drawing.Color[] { color, endColor });
        this.angle = angle;
        ramp = null;
    }
    public WrapKind WrapMode() {
        return this.wrapMode;
    }
    public void WrapMode(WrapKind value) {
        this.wrapMode = value;
    }
    public bool GammaCorrected() {
        return gammaCorrected;
    }
    public void GammaCorrected(bool value) {
        gammaCorrected = value;
    }
    /// <summary>
    /// Creates an empty ColorBlend whenever none is set, including after Blend(null).
    /// </summary>
    public ColorBlend Blend() {
        if (this.blend == null) {
            this.blend = new ColorBlend();
        }
        return this.blend;
    }
    public void Blend(ColorBlend value) {
        this.blend = value;
    }
    public System.Drawing.Color[] Colors() {
        return this.colors;
    }
    public void Colors(System.Drawing.Color[] value) {
        this.colors = value;
    }
    public System.Drawing.RectangleF Bounds() {
        return bounds;
    }
    public TransformState Transform() {
        return this.transform;
    }
    public void Transform(TransformState value) {
        this.transform = value;
    }
    public RenderContext Context() {
        return this.context;
    }
    public void Context(RenderContext value) {
        this.context = value;
    }
    public void MultiplyTransform(TransformState matrix) {
        this.MultiplyTransform(matrix, TransformOrder.Prepend);
    }
    public void MultiplyTransform(TransformState matrix, TransformOrder order) {
        // A null matrix is replaced with a new TransformState, and the brush's own transform is
        // created if it is missing, before the two are multiplied in the given order. The
        // one-argument overload uses Prepend.
        if (matrix == null) {
            matrix = new TransformState();
        }
        if (this.transform == null) {
            this.transform = new TransformState();
        }
        this.transform.Multiply(matrix, order);
    }
    public void ResetTransform() {
        if (this.transform == null) {
            this.transform = new TransformState();
        }
        this.transform.Reset();
    }
    /// <summary>
    /// Creates the transform on first use and rotates it with Prepend order.
    /// </summary>
    public void RotateTransform(float angle) {
        if (this.transform == null) {
            this.transform = new TransformState();
        }
        this.transform.Rotate(angle, TransformOrder.Prepend);
    }
    public void RotateTransform(float angle, TransformOrder order) {
        if (this.transform == null) {
            this.transform = new TransformState();
        }
        this.transform.Rotate(angle, order);
    }
    public void ScaleTransform(float sx, float sy) {
        this.ScaleTransform(sx, sy, TransformOrder.Prepend);
    }
    public void ScaleTransform(float sx, float sy, TransformOrder order) {
        if (this.transform == null) {
            this.transform = new TransformState();
        }
        this.transform.Scale(sx, sy, order);
    }
    public void TranslateTransform(float dx) {
        this.TranslateTransform(dx, 1f);
    }
    public void TranslateTransform(float dx, float dy) {
    }
    public void ShearTransform(float shearX) {
        this.ShearTransform(shearX, 1f);
    }
    public void ShearTransform(float shearX, float shearY) {
    }
    public void TranslateTransform2(float dx, float dy) {
        this.TranslateTransform(dx, dy, TransformOrder.Prepend);
    }
    public void TranslateTransform(float dx, float dy, TransformOrder order) {
        if (this.transform == null) {
            this.transform = new TransformState();
        }
        this.transform.Translate(dx, dy, order);
    }
}
#endregion
