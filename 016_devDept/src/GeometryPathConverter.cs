/// <summary>
/// Extension methods needed to convert WPF geometries into GDI geometries
/// </summary>
internal static class GeometryPathConverter
{
  #region Internal Methods - Shape

  /// <summary>
  /// EvenOdd maps to Alternate; Nonzero, the only other rule, maps to Winding.
  /// </summary>
  internal static System.Drawing.Drawing2D.FillMode ToFillMode(this System.Windows.Media.FillRule a)
  {
    if (a == System.Windows.Media.FillRule.EvenOdd)
      return System.Drawing.Drawing2D.FillMode.Alternate;
    return System.Drawing.Drawing2D.FillMode.Winding;
  }
  #endregion

  #region Internal Methods - Geometry
  internal static System.Drawing.Drawing2D.GraphicsPath ToGraphicsPath(this System.Windows.Media.Geometry a)
  {
    // CreateFromGeometry turns any Geometry kind into figures and segments, so a single loop
    // handles all of them.
    System.Windows.Media.PathGeometry pathGeometry = System.Windows.Media.PathGeometry.CreateFromGeometry(a); //PathGeometry
    System.Drawing.Drawing2D.GraphicsPath gdiPath = new System.Drawing.Drawing2D.GraphicsPath(); //GraphicsPath
    gdiPath.FillMode = ToFillMode(pathGeometry.FillRule); // Set Fill rule

    //Cycle through each figure in the geometry
    foreach (System.Windows.Media.PathFigure figure in pathGeometry.Figures)
    {
      if (figure.IsFilled == false)
        DrawingHelper.WriteTrace(ResourceStrings.GetString(-565128));

      gdiPath.StartFigure();
      System.Drawing.PointF startpoint = figure.StartPoint.ToPointF();

      //Cycle though each segment in the figure
      foreach (System.Windows.Media.PathSegment pathSegment in figure.Segments)
      {
        // Each segment is appended to the path and returns its end point, which becomes the start
        // of the next segment.
        startpoint = pathSegment.AppendSegment(startpoint, gdiPath);
      }

      //Close the figure if the Geometry figure is closed
      if (figure.IsClosed)
        gdiPath.CloseFigure();
    }

    //Apply transforms to the path
    if (pathGeometry.Transform != null)
      if (!pathGeometry.Transform.Value.IsIdentity)
        gdiPath.Transform(pathGeometry.Transform.Value.ToGdiMatrix());
   
    // The geometry transform was applied once to the whole path after all figures were added, and
    // skipped when it is the identity.
    return (gdiPath);
  }

  #endregion
}
