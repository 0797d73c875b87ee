internal static class GeometryConverter {
	/// <summary>
	/// Converts any WPF Geometry to a GDI+ path. CreateFromGeometry first turns shapes such as
	/// ellipses or groups into path figures, so only figures and segments need handling here.
	/// </summary>
	internal static System.Drawing.Drawing2D.GraphicsPath ToGraphicsPath(this System.Windows.Media.Geometry geometry) {
		System.Drawing.Drawing2D.GraphicsPath path;
		System.Windows.Media.PathGeometry pathGeometry = System.Windows.Media.PathGeometry.CreateFromGeometry(geometry);
		path = new System.Drawing.Drawing2D.GraphicsPath();
		// Set before any figure is added. EvenOdd maps to Alternate and every other rule maps to
		// Winding.
		path.FillMode = ToFillMode(pathGeometry.FillRule);
		System.Drawing.PointF currentPoint;
		foreach (System.Windows.Media.PathFigure figure in pathGeometry.Figures) {
			// Unfilled figures are only traced here; they are still added, so GDI+ fills them like
			// the others.
			if (!figure.IsFilled) {
				Logger.WriteTrace(ResourceStrings.GetString(984668236), new object[0]);
			}
			// Each figure begins a new subpath, so its first segment is not joined to the end of
			// the previous figure.
			path.StartFigure();
			currentPoint = PointConverter.ToPointF(figure.StartPoint);
			foreach (System.Windows.Media.PathSegment segment in figure.Segments) {
				// WPF segments carry only their end points. The running point is therefore passed
				// in, and each call returns the start for the next segment.
				currentPoint = PointConverter.AppendSegment(segment, currentPoint, path);
			}
			// Open figures stay open, because CloseFigure would add an edge back to the start
			// point.
			if (figure.IsClosed) {
				path.CloseFigure();
			}
		}
		// The transform is applied once, after all figures. The identity case is skipped because
		// it would not move any point.
		if ((object)pathGeometry.Transform != null) {
			if (!pathGeometry.Transform.Value.IsIdentity) {
				path.Transform(PointConverter.ToGdiMatrix(pathGeometry.Transform.Value));
			}
		}
		return path;
	}
	internal static System.Drawing.Drawing2D.FillMode ToFillMode(this System.Windows.Media.FillRule fillRule) {
		if (fillRule == System.Windows.Media.FillRule.EvenOdd) {
			return System.Drawing.Drawing2D.FillMode.Alternate;
		}
		return System.Drawing.Drawing2D.FillMode.Winding;
	}
}
