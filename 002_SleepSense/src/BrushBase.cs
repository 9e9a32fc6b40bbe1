/// <summary>
/// A brush that hands the renderer its raster source.
/// </summary>
public interface BrushBase
{
    RasterSource AsRasterSource();
}
