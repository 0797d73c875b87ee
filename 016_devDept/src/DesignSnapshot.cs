/*
 * Captures a Design's display state into settings objects whose captured values are stored as
 * strings, and maps constraint label kinds to label instances. Capture walks design.Viewports in
 * order and builds one ViewportSettings per viewport from its background, origin symbol,
 * coordinate-system icon, view cube, camera, rotation, grids, toolbars, legends, histogram and
 * scale bar. Most colors are written only when they differ from a freshly obtained default object,
 * so an unset property means the value matches the default. Camera and grid numbers go through the
 * invariant culture, so their text does not depend on regional settings. LabelFactory does not use
 * the snapshot: it switches on a labelType and builds the matching label around the given sketch
 * curve.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Labels;
using devDept.Geometry.ConstraintSolver;
using devDept.Graphics;

#region Helper Classes

/// <summary>
/// Plain container filled by Capture; a section the design lacks, or that Capture skips, stays
/// null.
/// </summary>
internal sealed class DesignSnapshot
{
    /// <summary>
    /// Capture always sets this, with Lighting fixed to the text of false.ToString() whatever the
    /// design holds.
    /// </summary>
    public ProgressBarSettings ProgressBar { get; set; }
    /// <summary>
    /// Null unless the design's active viewport was in Shaded display mode at capture time; then
    /// only the shadow mode is kept.
    /// </summary>
    public ShadedSettings Shaded { get; set; }
    /// <summary>
    /// Null when the design has no viewports; Capture never leaves it empty, and entries keep the
    /// order of design.Viewports.
    /// </summary>
    public List<ViewportSettings> Viewports { get; set; }

    public ViewportSettings ActiveViewport
    {
        // Reading index 0 cannot go out of range, because Capture only creates the list with at
        // least one entry; with no viewports the null-conditional returns null.
        get { return Viewports?[0]; }
    }

    /// <summary>
    /// Reads the design without changing it and returns a new snapshot. For each viewport i it
    /// builds the sections below in turn and appends the result, so Viewports[i] describes
    /// design.Viewports[i].
    /// </summary>
    internal static DesignSnapshot Capture(Design design)
    {
        DesignSnapshot s = new DesignSnapshot();

        s.ProgressBar = new ProgressBarSettings { Lighting = false.ToString() };

        // The test reads the active viewport, not the ones in the loop, so the shaded section
        // depends only on that viewport's mode.
        if (design.ActiveViewport.DisplayMode == displayType.Shaded)
            s.Shaded = new ShadedSettings { ShadowMode = design.Shaded.ShadowMode.ToString() };

        // Skipping this block leaves Viewports null rather than an empty list, which
        // ActiveViewport relies on.
        if (design.Viewports.Count > 0)
        {
            s.Viewports = new List<ViewportSettings>(design.Viewports.Count);

            for (int i = 0; i < design.Viewports.Count; i++)
            {
                var viewport = design.Viewports[i];
                var vpState = new ViewportSettings { DisplayMode = viewport.DisplayMode.ToString() };

                // Background
                vpState.Background = new BackgroundSettings2
                {
                    StyleMode = viewport.Background.StyleMode.ToString(),
                    BottomColor = viewport.Background.BottomColor.ToString(),
                    TopColor = viewport.Background.TopColor.ToString()
                };

                // OriginSymbol
                var od = new OriginSymbolSettings();

                OriginSymbol originSymbol = viewport.OriginSymbol;
                // A default symbol is fetched on every iteration and serves only as the reference
                // for visibility and color comparisons.
                OriginSymbol defaultOriginSymbol = OriginSymbol.GetDefaultOriginSymbol();

                // When the viewport has no origin symbol, the settings object stays blank but is
                // still stored as the single list entry below.
                if (originSymbol != null)
                {
                    od.DefaultVisible = defaultOriginSymbol.Visible.ToString();
                    od.Visible = originSymbol.Visible.ToString();

                    // Label colors are compared only for a visible symbol; a hidden one keeps just
                    // visibility and lighting. Each color is written only when AreEqual reports a
                    // difference, so an unchanged color leaves its property unset.
                    if (originSymbol.Visible)
                    {
                        if (!RenderContextUtility.AreEqual(originSymbol.LabelColorName, defaultOriginSymbol.LabelColorName))
                            od.LabelColorName = originSymbol.LabelColorName.ToString();

                        if (!RenderContextUtility.AreEqual(originSymbol.LabelColorX, defaultOriginSymbol.LabelColorX))
                            od.LabelColorX = originSymbol.LabelColorX.ToString();

                        if (!RenderContextUtility.AreEqual(originSymbol.LabelColorY, defaultOriginSymbol.LabelColorY))
                            od.LabelColorY = originSymbol.LabelColorY.ToString();

                        if (!RenderContextUtility.AreEqual(originSymbol.LabelColorZ, defaultOriginSymbol.LabelColorZ))
                            od.LabelColorZ = originSymbol.LabelColorZ.ToString();
                    }

                    // Lighting is recorded whether or not the symbol is visible.
                    od.Lighting = originSymbol.Lighting.ToString();
                }

                // The list holds exactly one entry per viewport, even when the viewport has no
                // origin symbol.
                vpState.OriginSymbols = new List<OriginSymbolSettings> { od };

                // CoordinateSystemIcon
                var ct = new ArrowColorSettings();

                CoordinateSystemIcon coordinateSystemIcon = viewport.CoordinateSystemIcon;
                CoordinateSystemIcon defaultCoordinateSystemIcon = CoordinateSystemIcon.GetDefaultCoordinateSystemIcon();

                // Same pattern as the origin symbol, plus X and Y arrow colors; a missing icon
                // still produces a blank ArrowColorSettings, assigned below.
                if (coordinateSystemIcon != null)
                {
                    ct.DefaultVisible = defaultCoordinateSystemIcon.Visible.ToString();
                    ct.Visible = coordinateSystemIcon.Visible.ToString();

                    if (coordinateSystemIcon.Visible)
                    {
                        if (!RenderContextUtility.AreEqual(coordinateSystemIcon.LabelColorName, defaultCoordinateSystemIcon.LabelColorName))
                            ct.LabelColorName = coordinateSystemIcon.LabelColorName.ToString();

                        if (!RenderContextUtility.AreEqual(coordinateSystemIcon.LabelColorX, defaultCoordinateSystemIcon.LabelColorX))
                            ct.LabelColorX = coordinateSystemIcon.LabelColorX.ToString();

                        if (!RenderContextUtility.AreEqual(coordinateSystemIcon.LabelColorY, defaultCoordinateSystemIcon.LabelColorY))
                            ct.LabelColorY = coordinateSystemIcon.LabelColorY.ToString();

                        if (!RenderContextUtility.AreEqual(coordinateSystemIcon.LabelColorZ, defaultCoordinateSystemIcon.LabelColorZ))
                            ct.LabelColorZ = coordinateSystemIcon.LabelColorZ.ToString();

                        if (!RenderContextUtility.AreEqual(coordinateSystemIcon.ArrowColorX, defaultCoordinateSystemIcon.ArrowColorX))
                            ct.ArrowColorX = coordinateSystemIcon.ArrowColorX.ToString();

                        if (!RenderContextUtility.AreEqual(coordinateSystemIcon.ArrowColorY, defaultCoordinateSystemIcon.ArrowColorY))
                            ct.ArrowColorY = coordinateSystemIcon.ArrowColorY.ToString();
                    }

                    ct.Lighting = coordinateSystemIcon.Lighting.ToString();
                }
                vpState.CoordinateSystemIcon = ct;

                // ViewCubeIcon
                ViewCubeIcon viewCubeIcon = viewport.ViewCubeIcon;
                // Unlike the origin symbol and coordinate-system icon, a missing view cube leaves
                // vpState.ViewCubeIcon unset instead of storing a blank object.
                if (viewCubeIcon != null)
                {
                    var vc = new ViewCubeSettings();
                    ViewCubeIcon defaultViewCubeIcon = ViewCubeIcon.GetDefaultViewCubeIcon();

                    vc.DefaultVisible = defaultViewCubeIcon.Visible.ToString();
                    vc.Visible = viewCubeIcon.Visible.ToString();

                    if (viewCubeIcon.Visible)
                    {
                        if (!RenderContextUtility.AreEqual(viewCubeIcon.FrontColor, defaultViewCubeIcon.FrontColor))
                            vc.FrontColor = viewCubeIcon.FrontColor.ToString();

                        if (!RenderContextUtility.AreEqual(viewCubeIcon.RightColor, defaultViewCubeIcon.RightColor))
                            vc.RightColor = viewCubeIcon.RightColor.ToString();

                        if (!RenderContextUtility.AreEqual(viewCubeIcon.BackColor, defaultViewCubeIcon.BackColor))
                            vc.BackColor = viewCubeIcon.BackColor.ToString();

                        if (!RenderContextUtility.AreEqual(viewCubeIcon.LeftColor, defaultViewCubeIcon.LeftColor))
                            vc.LeftColor = viewCubeIcon.LeftColor.ToString();

                        if (!RenderContextUtility.AreEqual(viewCubeIcon.TopColor, defaultViewCubeIcon.TopColor))
                            vc.TopColor = viewCubeIcon.TopColor.ToString();

                        if (!RenderContextUtility.AreEqual(viewCubeIcon.TextColor, defaultViewCubeIcon.TextColor))
                            vc.TextColor = viewCubeIcon.TextColor.ToString();

                        if (!RenderContextUtility.AreEqual(viewCubeIcon.EdgeColor, defaultViewCubeIcon.EdgeColor))
                            vc.EdgeColor = viewCubeIcon.EdgeColor.ToString();

                        // Lighting sits inside the visibility check here, so a hidden view cube
                        // records no lighting value.
                        vc.Lighting = viewCubeIcon.Lighting.ToString();
                    }

                    vpState.ViewCubeIcon = vc;
                }

                // Camera
                vpState.Camera = new CameraSettings
                {
                    Target = string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(-564341), viewport.Camera.Target.X, viewport.Camera.Target.Y, viewport.Camera.Target.Z),
                    Distance = viewport.Camera.Distance.ToString(CultureInfo.InvariantCulture),
                    Rotation = string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(-578457), viewport.Camera.Rotation.X, viewport.Camera.Rotation.Y, viewport.Camera.Rotation.Z, viewport.Camera.Rotation.W),
                    ProjectionMode = viewport.Camera.ProjectionMode.ToString(),
                    FocalLength = viewport.Camera.FocalLength.ToString(CultureInfo.InvariantCulture),
                    ZoomFactor = viewport.Camera.ZoomFactor.ToString(CultureInfo.InvariantCulture),
                    NearPlaneDistanceFactor = viewport.Camera.NearPlaneDistanceFactor.ToString(CultureInfo.InvariantCulture)
                };

                // Rotate
                if (!viewport.Rotate.Enabled)
                {
                    // Rotation is recorded only when disabled, so a stored Enabled value is always
                    // the text of false, and a missing Rotate section means rotation was enabled.
                    vpState.Rotate = new RotateSettings { Enabled = viewport.Rotate.Enabled.ToString() };
                }

                // Grids
                if (viewport.Grids?.Count > 0)
                {
                    // Reached only for a non-empty collection: a null Grids makes the lifted
                    // comparison null > 0 evaluate to false, so Grids stays null, as it does for
                    // an empty collection.
                    vpState.Grids = new List<GridSettings>(viewport.Grids.Count);

                    foreach (var grid in viewport.Grids)
                    {
                        var gr = new GridSettings { Lighting = grid.Lighting.ToString(), Visible = grid.Visible.ToString() };

                        // Hidden grids keep only Lighting and Visible; size, extent, step and
                        // plane are stored only for visible ones.
                        if (grid.Visible)
                        {
                            gr.AutoSize = grid.AutoSize.ToString();
                            // Min and Max share one resource format and the invariant culture, so
                            // an X of 2.5 is written with a period even under a comma-decimal
                            // culture.
                            gr.Min = string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(-558876), grid.Min.X, grid.Min.Y);
                            gr.Max = string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(-558876), grid.Max.X, grid.Max.Y);
                            gr.Step = grid.Step.ToString(CultureInfo.InvariantCulture);

                            // i is the viewport index, not a grid index: grids in the first
                            // viewport never record a Plane, while visible grids in every later
                            // viewport do.
                            if (i > 0)
                            {
                                // Origin and both axes use the same resource format as the camera
                                // target, each filled with its X, Y and Z.
                                gr.Plane = new WorkPlane
                                {
                                    Origin = string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(-564341), grid.Plane.Origin.X, grid.Plane.Origin.Y, grid.Plane.Origin.Z),
                                    AxisX = string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(-564341), grid.Plane.AxisX.X, grid.Plane.AxisX.Y, grid.Plane.AxisX.Z),
                                    AxisY = string.Format(CultureInfo.InvariantCulture, ResourceStrings.GetString(-564341), grid.Plane.AxisY.X, grid.Plane.AxisY.Y, grid.Plane.AxisY.Z)
                                };
                            }
                        }

                        vpState.Grids.Add(gr);
                    }
                }

                // ToolBars
                if (viewport.ToolBars?.Count > 0)
                {
                    // As with Grids, a null or empty toolbar collection leaves ToolBars null.
                    vpState.ToolBars = new List<ToolBarSettings>(viewport.ToolBars.Count);

                    foreach (var toolBar in viewport.ToolBars)
                    {
                        var tb = new ToolBarSettings { Visible = toolBar.Visible.ToString() };

                        // A hidden toolbar keeps only Visible, and its Buttons list stays unset.
                        if (toolBar.Visible)
                        {
                            tb.Position = toolBar.Position.ToString();

                            tb.Buttons = new List<ToolBarButtonSettings>(toolBar.Buttons.Count);

                            foreach (var toolBarButton in toolBar.Buttons)
                            {
                                var tbb = new ToolBarButtonSettings();

                                // GetType().FullName records each button's runtime type, so a
                                // derived button class appears under its own name rather than
                                // under the declared element type.
                                tbb.Type = toolBarButton.GetType().FullName;
                                tbb.Visible = toolBarButton.Visible.ToString();
                                tbb.Enabled = toolBarButton.Enabled.ToString();

                                tb.Buttons.Add(tbb);
                            }
                        }

                        vpState.ToolBars.Add(tb);
                    }
                }

                // Legends
                if (viewport.Legends?.Count > 0)
                {
                    // Unlike toolbars and grids, legends store every item whatever the legend's
                    // Visible flag is.
                    vpState.Legends = new List<LegendSettings>(viewport.Legends.Count);

                    foreach (var legend in viewport.Legends)
                    {
                        var l = new LegendSettings
                        {
                            Visible = legend.Visible.ToString(),
                            Lighting = legend.Lighting.ToString(),
                            Items = new List<StyleSettings>(legend.Items.Count)
                        };
                        foreach (var legendItem in legend.Items)
                        {
                            // Width, Height and Color are converted with parameterless ToString,
                            // not with the invariant culture used for camera and grid values.
                            var li = new StyleSettings { Width = legendItem.Width.ToString(), Height = legendItem.Height.ToString(), Color = legendItem.Color.ToString() };
                            l.Items.Add(li);
                        }
                        vpState.Legends.Add(l);
                    }
                }

                // Histogram
                Histogram histogram = viewport.Histogram;
                // Only a present and visible histogram is captured, so its Visible field always
                // holds the text of true; otherwise vpState.Histogram stays unset.
                if (histogram != null && histogram.Visible)
                {
                    var o = new HistogramSettings();
                    Histogram defaultHistogram = Histogram.GetDefaultHistogram();

                    o.DefaultVisible = defaultHistogram.Visible.ToString();
                    o.Visible = histogram.Visible.ToString();
                    o.Lighting = histogram.Lighting.ToString();

                    vpState.Histogram = o;
                }

                // ScaleBar
                var scaleBar = viewport.ScaleBar;
                // Same rule as the histogram: the scale bar section exists only when the bar is
                // visible. Colors are compared with AreEqual, FormatString with string equality
                // and StyleMode with enum inequality, and each is written only when it differs.
                if (scaleBar != null && scaleBar.Visible)
                {
                    var o = new DisplaySettings();
                    var defaultScaleBar = ScaleBar.GetDefaultScaleBar();
                    o.DefaultVisible = defaultScaleBar.Visible.ToString();
                    o.Visible = scaleBar.Visible.ToString();

                    if (!RenderContextUtility.AreEqual(scaleBar.BackgroundColor1, defaultScaleBar.BackgroundColor1))
                        o.BackgroundColor1 = scaleBar.BackgroundColor1.ToString();

                    if (!RenderContextUtility.AreEqual(scaleBar.BackgroundColor2, defaultScaleBar.BackgroundColor2))
                        o.BackgroundColor2 = scaleBar.BackgroundColor2.ToString();

                    if (scaleBar.FormatString != defaultScaleBar.FormatString)
                        o.FormatString = scaleBar.FormatString;

                    // A captured scale bar always keeps its Lighting value.
                    o.Lighting = scaleBar.Lighting.ToString();

                    if (scaleBar.StyleMode != defaultScaleBar.StyleMode)
                        o.StyleMode = scaleBar.StyleMode.ToString();

                    vpState.ScaleBar = o;
                }

                // Appending inside the loop keeps the snapshot order aligned with
                // design.Viewports.
                s.Viewports.Add(vpState);
            }
        }

        return s;
    }
}

#endregion

#region LabelFactory Class

/// <summary>
/// Creates implementations of <see cref="IStackedLabel"/>.
/// </summary>
internal sealed class LabelFactory : ILabelFactory
{
    #region Methods

    /// <summary>
    /// Returns a new label for each of the fifteen handled labelType values, each built from
    /// sketchCurve alone.
    /// </summary>
    public IStackedLabel Create(labelType type, SketchCurve sketchCurve, Constraint constraint)
    {
        switch (type)
        {
            case labelType.Equal:
                return new EqualLabel(sketchCurve);
            case labelType.Mirror:
                return new MirrorLabel(sketchCurve);
            case labelType.EqualRadius:
                return new EqualRadiusLabel(sketchCurve);
            case labelType.PointOn:
                return new PointOnLabel(sketchCurve);
            case labelType.PointAt:
                return new PointAtLabel(sketchCurve);
            case labelType.Join:
                return new JoinLabel(sketchCurve);
            case labelType.Horizontal:
                return new HorizontalLabel(sketchCurve);
            case labelType.Vertical:
                return new VerticalLabel(sketchCurve);
            case labelType.Parallel:
                return new ParallelLabel(sketchCurve);
            case labelType.Perpendicular:
                return new PerpendicularLabel(sketchCurve);
            case labelType.Fix:
                return new FixLabel(sketchCurve);
            case labelType.Polygon:
                return new PolygonLabel(sketchCurve);
            case labelType.Tangent:
                return new TangentLabel(sketchCurve);
            case labelType.Collinear:
                return new CollinearLabel(sketchCurve);
            case labelType.MidPoint:
                return new MidPointLabel(sketchCurve);

            default:
                // Any labelType without a case throws, with the type's name appended to a resource
                // message, so a new enum member needs a case here before it can be used.
                throw new NotImplementedException(ResourceStrings.GetString(-557773) + type.ToString());
        }
    }

    #endregion Methods
}

#endregion
