/*
 * Builds sheet views from a Design control. Its main job is rendering raster views into bitmap
 * pictures that are wrapped in blocks. Each constructor clones the design's active viewport and
 * copies the drawing's view-builder text and suffix. RebuildBlockRaster then uses that clone on
 * the design's UI thread. It saves the design and viewport settings, switches to plain rendering
 * settings, and temporarily adds the clone to the design's viewports. It hides the requested
 * entities, renders, and then restores everything. AddViewport and RemoveViewport share the
 * originalLayoutMode field, so they must be called in pairs and never nested.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows.Forms;
using Viewport = devDept.Eyeshot.Viewport;
using View = devDept.Eyeshot.Entities.View;

namespace devDept.Eyeshot.Control
{
    /// <summary>
    /// Utility class that assists with the building of Views (<see cref="Entities.View" />) for <see cref="Drawing" /> Sheets. This class can create new Views or update existing ones.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class ViewBuilderEx : ViewBuilder
    {
        #region Public API

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewBuilderEx" /> class. This version creates new Views for all the Sheets.
        /// </summary>
        /// <param name="design">The design.</param>
        /// <param name="drawing">The drawing.</param>
        /// <param name="changedOnly">if set to <c>true</c> it only operate on Views that change (Views that have ChangesCountForBuild != ChangesCountForRebuild)</param>
        public ViewBuilderEx(Design design, Drawing drawing, bool changedOnly = false) : base(design.Document, drawing.Document, changedOnly)
        {
            // Runs after the base constructor, so the cloned viewport and texts are set on top of
            // whatever state the base has prepared.
            Initialize(design, drawing);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewBuilderEx" /> class. This version creates a new View for the passed Sheet.
        /// </summary>
        /// <param name="design">The design.</param>
        /// <param name="drawing">The drawing.</param>
        /// <param name="view">The View whose Camera parameter will be used to build the view.</param>
        /// <param name="sheet">The Sheet that will have a new view added to.</param>
        public ViewBuilderEx(Design design, Drawing drawing, View view, Sheet sheet) : base(design.Document, drawing.Document, view, sheet)
        {
            Initialize(design, drawing);
        }

        /// <summary>
        /// Takes a ready-made map from each sheet to the views to build there; initialization is
        /// the same as in the public constructors.
        /// </summary>
        internal ViewBuilderEx(Design designDoc, Drawing drawingDoc, Dictionary<Sheet, IList<View>> viewsPerSheet) :
            base(designDoc.Document, drawingDoc.Document, viewsPerSheet)
        {
            Initialize(designDoc, drawingDoc);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Disposes the Object.
        /// Backbuffer is destroyed.
        /// </summary>
        public override void Dispose()
        {
            // The clone created in Initialize belongs to this builder, so it is disposed here
            // before the base releases its own resources.
            _viewport?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Adds the views to drawing.
        /// </summary>
        /// <param name="drawing">The drawing.</param>
        public void AddTo(Drawing drawing)
        {
            // Forwards to the base overload using the drawing's underlying document.
            base.AddTo(drawing.Document);
        }

        #endregion

        #endregion

        #region Private Members

        /// <summary>
        /// Private clone of the design's active viewport, used only for raster rendering, so
        /// changes to camera, size and icons stay off the user's viewport.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Viewport _viewport;
        /// <summary>
        /// Layout mode saved by AddViewport and put back by RemoveViewport; because there is a
        /// single field, a second AddViewport before RemoveViewport would overwrite the saved
        /// value.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private viewportLayoutType originalLayoutMode;

        /// <summary>
        /// Initializes the specified design
        /// </summary>
        /// <param name="design">The <see cref="Design"/>.</param>
        /// <param name="drawing">The <see cref="Drawing"/>.</param>
        private void Initialize(Design design, Drawing drawing)
        {
            // Cloning lets RebuildBlockRaster change camera, size and visibility freely.
            // Design-level settings are shared, so that method restores them itself.
            _viewport = (Viewport)design.ActiveViewport.Clone();
            _viewport.SetOriginSymbol(design);
            // Records the clone's size in the inherited _viewportSize field.
            _viewportSize = _viewport.Size;

            BuildingViewText = drawing.ViewBuilderText;
            BuildingViewSuffix = drawing.ViewBuilderSuffix;
        }

        /// <summary>
        /// Adds a viewport.
        /// </summary>
        /// <param name="viewport">The <see cref="Viewport"/>.</param>
        private void AddViewport(Viewport viewport)
        {
            Design designDoc = _designDoc.workspace as Design;
            // The current mode is saved before switching to NoActive, so RemoveViewport can put it
            // back after the viewport is taken out again.
            originalLayoutMode = designDoc.LayoutMode;
            designDoc.LayoutMode = viewportLayoutType.NoActive;
            designDoc.Viewports.Add(viewport);
        }

        /// <summary>
        /// Removes a viewport.
        /// </summary>
        /// <param name="viewport">The <see cref="Viewport"/>.</param>
        private void RemoveViewport(Viewport viewport)
        {
            Design designDoc = _designDoc.workspace as Design;
            designDoc.Viewports.Remove(viewport);
            // Restores the mode captured by the matching AddViewport call.
            designDoc.LayoutMode = originalLayoutMode;
        }

        /// <summary>
        /// Applies the orientation mode rotation.
        /// </summary>
        /// <param name="camera">The <see cref="Camera"/>.</param>
        private protected override void ApplyOrientationModeRotation(Camera camera)
        {
            // Only a Y-up design changes the camera: the existing rotation is combined with a 90
            // degree turn about the X axis. For any other orientation mode the camera is left as
            // it is.
            if (((Design)_designDoc.workspace).OrientationMode == orientationType.UpAxisY)
            {
                camera.Rotation = new Quaternion(Vector3D.AxisX, 90) * camera.Rotation;
            }
        }

        /// <summary>
        /// Rebuilds a raster block.
        /// </summary>
        /// <param name="view">The <see cref="Entities.RasterView"/>.</param>
        /// <param name="sheet">The <see cref="Sheet"/>.</param>
        /// <exception cref="EyeshotException">ViewBuilderEx.RebuildBlockRaster(): Design document is empty.</exception>
        private protected override Block RebuildBlockRaster(RasterView view, Sheet sheet)
        {
            // The block takes the view's block name; its only entity will be the rendered picture
            // added below.
            var block = new Block(view.BlockName);

            Design design = _designDoc.workspace as Design;
            // All rendering runs through design.Invoke on the control's thread. Invoke is
            // synchronous, so the block is filled before it is returned, and exceptions thrown
            // inside the delegate reach the caller.
            design.Invoke(new MethodInvoker(() =>
            {
                if (design.Entities.Count == 0)
                {
                    throw new EyeshotException(ViewBuilderException.DesignDocIsEmpty);
                }

                Viewport viewport = _viewport;
                // Snapshot of every design and viewport setting changed below; all of them are
                // written back after the try/finally.
                bool oldAccurateTransparency = design.AccurateTransparency;
                backfaceColorMethodType oldBackfaceColorMethod = design.BackfaceSettings.ColorMethod;
                edgeColorMethodType oldRenderedEdgColorMethod = design.RenderedDisplaySettings.EdgeColorMethod;
                edgeColorMethodType oldShadedEdgColorMethod = design.ShadedDisplaySettings.EdgeColorMethod;
                edgeColorMethodType oldFlatdEdgColorMethod = design.FlatDisplaySettings.EdgeColorMethod;
                edgeColorMethodType oldHiddenLinesEdgColorMethod = design.HiddenLines.EdgeColorMethod;
                shadowType oldRenderedShadowMode = design.RenderedDisplaySettings.ShadowMode;
                shadowType oldShadedShadowMode = design.ShadedDisplaySettings.ShadowMode;
                silhouettesDrawingType oldRenderedSilhouettes = design.RenderedDisplaySettings.SilhouettesDrawingMode;
                silhouettesDrawingType oldShadedSilhouettes = design.ShadedDisplaySettings.SilhouettesDrawingMode;
                Camera oldCamera = viewport.Camera;
                displayType oldDisplayMode = viewport.DisplayMode;
                backgroundStyleType oldBackgroundStyleMode = viewport.Background.StyleMode;
                bool oldAutoHideLabels = viewport.AutoHideLabels;
                Size oldViewportSize = viewport.Size;
                // Icons may be absent, so their visibility is kept as nullable and is only
                // restored when the icon is present.
                bool? originSymbolOldVisibility = viewport.OriginSymbol?.Visible;
                bool? viewCubeOldVisibility = viewport.ViewCubeIcon?.Visible;
                bool? coordinateSystemIconOldVisibility = viewport.CoordinateSystemIcon?.Visible;

                int numGrids = viewport.Grids.Length;
                int numToolBars = viewport.ToolBars.Length;
                // A null Legends array counts as zero legends, so the hide and restore loops do
                // nothing.
                int numLegends = viewport.Legends is null ? 0 : viewport.Legends.Length;

                // Grids, toolbars and legends are hidden one by one, and their previous visibility
                // is kept by index so the restore loops can match them.
                bool[] oldGridVisibility = new bool[numGrids];
                for (int i = 0; i < numGrids; i++)
                {
                    oldGridVisibility[i] = viewport.Grids[i].Visible;
                    viewport.Grids[i].Visible = false;
                }

                bool[] oldTBVisibility = new bool[numToolBars];
                for (int i = 0; i < numToolBars; i++)
                {
                    oldTBVisibility[i] = viewport.ToolBars[i].Visible;
                    viewport.ToolBars[i].Visible = false;
                }

                bool[] oldLegendVisibility = new bool[numLegends];
                for (int i = 0; i < numLegends; i++)
                {
                    oldLegendVisibility[i] = viewport.Legends[i].Visible;
                    viewport.Legends[i].Visible = false;
                }

                // temporarily disabling accurate transparency, accurate transparency does not work for rendering outside of the context.
                design.AccurateTransparency = false;
                // Backfaces use diffuse paint and all edge modes use entity color, so edges are
                // rendered the same way in every display mode.
                design.BackfaceSettings.ColorMethod = backfaceColorMethodType.UseDiffusePaint;
                design.HiddenLines.EdgeColorMethod = edgeColorMethodType.UseEntityColor;
                design.FlatDisplaySettings.EdgeColorMethod = design.ShadedDisplaySettings.EdgeColorMethod = design.RenderedDisplaySettings.EdgeColorMethod = edgeColorMethodType.UseEntityColor;
                // Ground shadows are used only when the view asks for them.
                design.RenderedDisplaySettings.ShadowMode = design.ShadedDisplaySettings.ShadowMode = view.Shadow ? shadowType.GroundShadow : shadowType.None;
                design.RenderedDisplaySettings.SilhouettesDrawingMode = silhouettesDrawingType.DrawHidden;
                design.ShadedDisplaySettings.SilhouettesDrawingMode = silhouettesDrawingType.None;
                viewport.DisplayMode = view.DisplayMode;
                viewport.Background.StyleMode = backgroundStyleType.SingleColor;
                viewport.AutoHideLabels = false;

                if (viewport.OriginSymbol is not null)
                {
                    viewport.OriginSymbol.Visible = false;
                }
                if (viewport.ViewCubeIcon is not null)
                {
                    viewport.ViewCubeIcon.Visible = false;
                }
                if (viewport.CoordinateSystemIcon is not null)
                {
                    viewport.CoordinateSystemIcon.Visible = false;
                }

                // The clone joins the design's viewports before the camera is set up. The base
                // call computes _camera for this view and sheet, and that camera is then given to
                // the viewport.
                AddViewport(viewport);
                base.InitializeCameraAndUpdateView(view, sheet);
                viewport.Camera = _camera;

                // Factor from design units to sheet units; for example, a millimeter design on an
                // inch sheet gives about 1/25.4.
                double conversionFactor = Utility.GetLinearUnitsConversionFactor(design.Units, sheet.Units);

                // An empty Window means the whole model is shown; otherwise the view covers a zoom
                // window.
                SizeF vWindow = view.Window;
                Size3D vSize;
                if (vWindow.IsEmpty)
                {
                    if (viewport.Camera.ProjectionMode is projectionType.Orthographic)
                    {
                        // Orthographic: the sheet-space size is taken from the viewport's size
                        // multiplied by the unit factor.
                        vSize = new Size3D(viewport.Size.Width * conversionFactor, viewport.Size.Height * conversionFactor, 0);
                    }
                    else
                    {
                        // Perspective: the camera's projected bounding box of the design entities
                        // gives the extents, scaled to sheet units.
                        viewport.Camera.UpdateBoundingBox(viewport.GetNormalizedSize(design.Size.Height), design.Entities, design.Document, false, false, false);
                        Point3D vSizeMin = viewport.Camera.projectedMin;
                        Point3D vSizeMax = viewport.Camera.projectedMax;

                        vSize = new Size3D(vSizeMin * conversionFactor, vSizeMax * conversionFactor);
                    }
                }
                else
                {
                    // Window case: sheet width and height divided by the view scale give model
                    // extents; for example, Width 100 and Scale 0.5 give 200.
                    vSize = new Size3D(
                        view.Width / ((Entities.View)view).Scale,
                        view.Height / ((Entities.View)view).Scale, 0);
                }

                // Height over width; it keeps the bitmap and viewport proportional to the view.
                var ratio = vSize.Y / vSize.X;

                // Pixels per model unit is sheet units converted to inches, times the DPI, times
                // the view scale. For example, a millimeter sheet at 300 DPI and scale 1 gives
                // about 11.8, so a width of 200 becomes about 2362 pixels.
                double scale = Utility.GetLinearUnitsConversionFactor(sheet.Units, linearUnitsType.Inches) * view.Dpi * ((Entities.View)view).Scale;

                int bitmapWidth, bitmapHeight;
                // The longer side is computed from the scale and capped at 16384 pixels, and the
                // other side follows from the ratio. For example, 2362 wide with a ratio of 0.5
                // gives 1181 high.
                if (vSize.X > vSize.Y)
                {
                    if (vWindow.IsEmpty)
                    {
                        // With no window, the viewport is resized to 1024 pixels along its longer
                        // side, at the view's aspect ratio, before ZoomFit.
                        viewport.Size = new Size(1024, (int)(1024 * ratio));
                    }

                    bitmapWidth = (int)(vSize.X * scale);

                    if (bitmapWidth > 16384)
                    {
                        bitmapWidth = 16384;
                    }

                    bitmapHeight = (int)(bitmapWidth * ratio);
                }
                else
                {
                    if (vWindow.IsEmpty)
                    {
                        viewport.Size = new Size((int)(1024 / ratio), 1024);
                    }

                    bitmapHeight = (int)(vSize.Y * scale);

                    if (bitmapHeight > 16384)
                    {
                        bitmapHeight = 16384;
                    }

                    bitmapWidth = (int)(bitmapHeight / ratio);
                }

                // isParallel is cleared before rendering and is not restored in this method.
                design.isParallel = false;
                if (vWindow.IsEmpty)
                {
                    viewport.ZoomFit();
                }
                else
                {
                    // Window case: the viewport is sized to the window, and the view camera's zoom
                    // factor and window center are copied so the same region is rendered.
                    viewport.Size = new Size((int)view.Window.Width, (int)view.Window.Height);
                    viewport.Camera.ZoomFactor = ((Entities.View)view).Camera.ZoomFactor;
                    viewport.Camera.Target = ((Entities.View)view).WindowCenter;
                }

                Picture renderPic;
                // Stays null until hiding has run, so the finally block only restores visibility
                // if entities were actually hidden.
                List<Tuple<Stack<BlockReference>, Entity, bool>> entitiesVisibility = null;
                try
                {
                    // Distinct drops repeated entries, so each entity's original visibility is
                    // recorded once before it is hidden.
                    entitiesVisibility =
                        RemoveDuplicates(view.EntitiesToHide.Distinct().ToList());
                    Bitmap renderBitmap = viewport.RenderToBitmap(RectangleF.Empty,
                        new Size(bitmapWidth, bitmapHeight),
                        (float)view.Scale,
                        false,
                        true,
                        flipY: false);
                    // The picture is sized in sheet units (vSize), not pixels, so it fits the
                    // view's area whatever the bitmap resolution.
                    renderPic = new Picture(Plane.XY, vSize.X, vSize.Y, renderBitmap.ToByteArray(), false);

                    // Hiding entities changed visibility, so the design's bounding box is marked
                    // for recomputation.
                    if (view.EntitiesToHide.Count > 0)
                    {
                        _designDoc.isBoundingBoxDirty = true;
                    }
                }
                catch (Exception)
                {
                    // Any render failure produces a 512-pixel, dark-red cross-hatched placeholder
                    // with the same aspect ratio, so the view still gets a block.
                    const int size = 512;
                    if (vSize.X > vSize.Y)
                    {
                        bitmapWidth = size;
                        bitmapHeight = (int)(bitmapWidth * ratio);
                    }
                    else
                    {
                        bitmapHeight = size;
                        bitmapWidth = (int)(bitmapHeight / ratio);
                    }
                    Bitmap renderBitmap = new Bitmap(bitmapWidth, bitmapHeight);
                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(renderBitmap);
                    HatchBrush hatchBrush = new HatchBrush(HatchStyle.Cross, Color.DarkRed, Color.Empty);
                    g.FillRectangle(hatchBrush, 0, 0, bitmapWidth, bitmapHeight);
                    g.Flush();

                    renderPic = new Picture(Plane.XY, vSize.X, vSize.Y, renderBitmap.ToByteArray(), false);
                }
                finally
                {
                    // Runs on both the success and the failure path: hidden entities get their
                    // visibility back and the temporary viewport is removed, restoring the layout
                    // mode.
                    if (entitiesVisibility is not null)
                    {
                        ResetEntitiesVisibility(entitiesVisibility);
                    }
                    RemoveViewport(viewport);
                }

                // The picture takes its color from the layer, with a white color at alpha 254, and
                // no edge is drawn.
                renderPic.ColorMethod = colorMethodType.byLayer;
                renderPic.Color = Color.FromArgb(254, Color.White);
                renderPic.DrawEdge = false;

                block.Entities.Add(renderPic);
                // The base point sits at the center of the picture, which is the middle of the
                // view's area.
                block.BasePoint = new Point3D(renderPic.Width / 2, renderPic.Height / 2);

                // Settings are written back in the same groups they were saved in: design settings
                // first, then the viewport's camera, display mode, background, labels and size.
                design.AccurateTransparency = oldAccurateTransparency;
                design.BackfaceSettings.ColorMethod = oldBackfaceColorMethod;
                design.RenderedDisplaySettings.EdgeColorMethod = oldRenderedEdgColorMethod;
                design.ShadedDisplaySettings.EdgeColorMethod = oldShadedEdgColorMethod;
                design.FlatDisplaySettings.EdgeColorMethod = oldFlatdEdgColorMethod;
                design.HiddenLines.EdgeColorMethod = oldHiddenLinesEdgColorMethod;
                design.RenderedDisplaySettings.ShadowMode = oldRenderedShadowMode;
                design.ShadedDisplaySettings.ShadowMode = oldShadedShadowMode;
                design.RenderedDisplaySettings.SilhouettesDrawingMode = oldRenderedSilhouettes;
                design.ShadedDisplaySettings.SilhouettesDrawingMode = oldShadedSilhouettes;
                viewport.Camera = oldCamera;
                viewport.DisplayMode = oldDisplayMode;
                viewport.Background.StyleMode = oldBackgroundStyleMode;
                viewport.AutoHideLabels = oldAutoHideLabels;
                viewport.Size = oldViewportSize;

                // The restore loops reuse the counts taken before hiding, so each item gets back
                // its own saved value.
                for (int i = 0; i < numGrids; i++)
                {
                    viewport.Grids[i].Visible = oldGridVisibility[i];
                }

                for (int i = 0; i < numToolBars; i++)
                {
                    viewport.ToolBars[i].Visible = oldTBVisibility[i];
                }

                for (int i = 0; i < numLegends; i++)
                {
                    viewport.Legends[i].Visible = oldLegendVisibility[i];
                }

                if (viewport.OriginSymbol is not null)
                {
                    // The saved nullable held a value when the icon existed at snapshot time, and
                    // it is cast back here.
                    viewport.OriginSymbol.Visible = (bool)originSymbolOldVisibility;
                }

                if (viewport.ViewCubeIcon is not null)
                {
                    viewport.ViewCubeIcon.Visible = (bool)viewCubeOldVisibility;
                }

                if (viewport.CoordinateSystemIcon is not null)
                {
                    viewport.CoordinateSystemIcon.Visible = (bool)coordinateSystemIconOldVisibility;
                }
            }));

            // Invoke has finished by this point, so the block already contains the picture or the
            // placeholder.
            return block;
        }

        /// <summary>
        /// Removes the duplicates.
        /// </summary>
        /// <param name="entities">The entities.</param>
        private List<Tuple<Stack<BlockReference>, Entity, bool>> RemoveDuplicates(List<Tuple<Stack<BlockReference>, Entity>> entities)
        {
            // Each entry holds the block-reference path, the entity, and its visibility before
            // hiding.
            var out_ = new List<Tuple<Stack<BlockReference>, Entity, bool>>();

            for (int i = 0; i < entities.Count; i++)
            {
                var eh = entities[i];
                out_.Add(new Tuple<Stack<BlockReference>, Entity, bool>(eh.Item1, eh.Item2, eh.Item2.GetVisibility(eh.Item1)));
                // Visibility is read before it is set to false through the same path, so
                // ResetEntitiesVisibility can put the exact prior state back.
                eh.Item2.SetVisibility(false, eh.Item1);
            }

            return out_;
        }

        /// <summary>
        /// Resets the entities visibility state.
        /// </summary>
        /// <param name="entities">The entities.</param>
        private void ResetEntitiesVisibility(List<Tuple<Stack<BlockReference>, Entity, bool>> entities)
        {
            for (int i = 0; i < entities.Count; i++)
            {
                var entity = entities[i];
                // Applies the recorded visibility through the same block-reference path that was
                // used when hiding.
                entity.Item2.SetVisibility(entity.Item3, entity.Item1);
            }
        }
        #endregion
    }
}
