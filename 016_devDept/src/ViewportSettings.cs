/// <summary>
/// Plain container for a viewport's display mode string and its settings objects: background,
/// origin symbols, coordinate system icon, histogram, view cube, grids, toolbars, legends, camera,
/// rotation and scale bar. Each property reads or writes its backing field directly, with no
/// validation, copying or defaults, so every member stays null until assigned. Origin symbols,
/// grids, toolbars and legends are lists, so several of each can be stored.
/// </summary>
internal sealed class ViewportSettings
{
  #region Private Settings

  private string displayMode;

  private BackgroundSettings2 background;

  private System.Collections.Generic.List<OriginSymbolSettings> originSymbols;

  private ArrowColorSettings coordinateSystemIcon;

  private HistogramSettings histogram;

  private ViewCubeSettings viewCubeIcon;

  private System.Collections.Generic.List<GridSettings> grids;

  private System.Collections.Generic.List<ToolBarSettings> toolBars;

  private System.Collections.Generic.List<LegendSettings> legends;

  private CameraSettings camera;

  private RotateSettings rotate;

  private DisplaySettings scaleBar;

  #endregion
  #region Public Properties

  public string DisplayMode { get { return displayMode; } set { displayMode = value; } }

  public BackgroundSettings2 Background { get { return background; } set { background = value; } }

  public System.Collections.Generic.List<OriginSymbolSettings> OriginSymbols { get { return originSymbols; } set { originSymbols = value; } }

  /// <summary>
  /// Returns null when OriginSymbols is null. An empty list throws ArgumentOutOfRangeException,
  /// because index 0 is read without checking the count.
  /// </summary>
  public OriginSymbolSettings FirstOriginSymbol()
  {
    return OriginSymbols?[0];
  }

  public ArrowColorSettings CoordinateSystemIcon { get { return coordinateSystemIcon; } set { coordinateSystemIcon = value; } }

  public HistogramSettings Histogram { get { return histogram; } set { histogram = value; } }

  public ViewCubeSettings ViewCubeIcon { get { return viewCubeIcon; } set { viewCubeIcon = value; } }

  public System.Collections.Generic.List<GridSettings> Grids { get { return grids; } set { grids = value; } }

  public System.Collections.Generic.List<ToolBarSettings> ToolBars { get { return toolBars; } set { toolBars = value; } }

  public System.Collections.Generic.List<LegendSettings> Legends { get { return legends; } set { legends = value; } }

  public CameraSettings Camera { get { return camera; } set { camera = value; } }

  public RotateSettings Rotate { get { return rotate; } set { rotate = value; } }

  public DisplaySettings ScaleBar { get { return scaleBar; } set { scaleBar = value; } }

  #endregion
}
