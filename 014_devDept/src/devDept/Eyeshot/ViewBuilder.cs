using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot.Control;

namespace devDept.Eyeshot
{
	/// <summary>
	/// Utility class used to build views.
	/// </summary>
	public class ViewBuilder : WorkUnit, IDisposable
	{
		#region Fields

		private Dictionary<Sheet, IList<View>> sheetsViews;
		private Dictionary<View, Block> viewsBlocks;
		private string buildingViewText = "Building " + "view";
		private string buildingViewSuffix;
		private string buildingViewName;
		private bool justOneView;
		private int totalViews;		// number of views
		private int currentViewIndex;
		private Viewport viewportModel2d;
		private Design mainModel;		
		private linearUnitsType mainModelUnits;
		private int selectedViewport;
		private string silhouettesLayerName;
		private string edgesLayerName;
		private string wiresLayerName;
		private string hiddenSilhouettesLayerName;
		private string hiddenEdgesLayerName;
		private string hiddenWiresLayerName;
		private HiddenLinesViewSettings hiddenLinesViewSettings;
		private HiddenLinesView hiddenLinesView;
		/// <summary>The document of the 3D design the views are built from.</summary>
		private protected Document _designDoc;
		/// <summary>The camera of the view being built, set by <see cref="InitializeCameraAndUpdateView"/>.</summary>
		private protected Camera _camera;
		/// <summary>The size of the viewport the views are built in.</summary>
		private protected Size _viewportSize;

		#endregion
		
		#region Constructors

		/// <summary>
		/// Creates a new instance of ViewBuilder class for a collection of views.
		/// </summary>
		/// <param name="model">Your 3D <see cref="Design">Design</see>.</param>
		/// <param name="drawings">The <see cref="Drawing">Drawing</see> that contains the views to build.</param>
		/// <param name="dirtyOnly">Build views only if dirty.</param>
		public ViewBuilder(Design model, Drawing drawings, bool dirtyOnly = false)
		{
			Dictionary<Sheet, IList<View>> sheetsViews = new Dictionary<Sheet, IList<View>>();

			foreach (Sheet sheet in drawings.Sheets)
			{
				List<View> viewsList = new List<View>();

				foreach (Entity ent in sheet.Entities)
				{
					View view = ent as View;
					if (view != null)
					{
						// A view whose block is missing from the drawings is always rebuilt, even
						// when dirtyOnly is set and the view is not dirty.
						var exists = drawings.Blocks != null && drawings.Blocks.Contains(view.BlockName);

						if( !dirtyOnly || view.Dirty || !exists)
							viewsList.Add(view);
					}
				}


				// Every sheet gets an entry, possibly with an empty list, so totals and later
				// lookups cover all sheets.
				sheetsViews.Add(sheet, viewsList);
			}

			Init(model, drawings, sheetsViews);
		}

		/// <summary>
		/// Creates a new instance of ViewBuilder class for a collection of views, from the documents of the design and of the drawing.
		/// </summary>
		public ViewBuilder(Document design, Document drawing, bool changedOnly = false) : this((Design)design.workspace, (Drawing)drawing.workspace, changedOnly)
		{
		}

		/// <summary>
		/// Creates a new instance of ViewBuilder class for a single view, from the documents of the design and of the drawing.
		/// </summary>
		public ViewBuilder(Document design, Document drawing, View view, Sheet sheet) : this((Design)design.workspace, (Drawing)drawing.workspace, view, sheet)
		{
		}

		/// <summary>
		/// Creates a new instance of ViewBuilder class for a collection of views, from the documents of the design and of the drawing.
		/// </summary>
		internal ViewBuilder(Document design, Document drawing, Dictionary<Sheet, IList<View>> sw) : this((Design)design.workspace, (Drawing)drawing.workspace, sw)
		{
		}

		/// <summary>
		/// Creates a new instance of ViewBuilder class for a single view.
		/// </summary>
		internal ViewBuilder(Design m, Drawing dr, View v, Sheet s) : this(m, dr, new Dictionary<Sheet, IList<View>>() {{s, new List<View>() {v}}})
		{
		}

		/// <summary>
		/// Creates a new instance of ViewBuilder class for a collection of views.
		/// </summary>
		internal ViewBuilder(Design m, Drawing dr, Dictionary<Sheet, IList<View>> sw)
		{
			Init(m, dr, sw);
		}

		/// <summary>
		/// Common constructor code.
		/// </summary>
		private void Init(Design m, Drawing dr, Dictionary<Sheet, IList<View>> sw)
		{
		#region Sets Properties

			mainModel = m;
			_designDoc = m.Document;
			mainModelUnits = m.Units;

			selectedViewport = mainModel.Viewports.IndexOf(mainModel.ActiveViewport);

			// Work on a clone of the active viewport so camera, size and target changes made while
			// building vector views never touch what the user sees.
			viewportModel2d = (Viewport) mainModel.Viewports[selectedViewport].Clone();
			
			// If viewport camera is set in PerspectiveCamera mode it has to be set to orthogonal mode
			// for the built views to be orthogonal.
			// PerspectiveCamera mode can only be used with a Viewport not for a single View.
			viewportModel2d.Camera.ProjectionMode = projectionType.Orthographic;
			_viewportSize = viewportModel2d.Size;

			SheetsViews = sw;

			// Reads the layer names and the progress texts from the drawings
			silhouettesLayerName = dr.SilhouettesLayerName;
			edgesLayerName = dr.EdgesLayerName;
			wiresLayerName = dr.WiresLayerName;
			hiddenSilhouettesLayerName = dr.HiddenSilhouettesLayerName;
			hiddenEdgesLayerName = dr.HiddenEdgesLayerName;
			hiddenWiresLayerName = dr.HiddenWiresLayerName;

			buildingViewText = dr.ViewBuilderText;
			buildingViewSuffix = dr.ViewBuilderSuffix;

		#endregion
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the Sheets and the Views on them
		/// </summary>
		public Dictionary<Sheet, IList<View>> SheetsViews
		{
			get { return sheetsViews; }
			set { sheetsViews = value; }
		}

		/// <summary>
		/// Gets the blocks built for each view
		/// </summary>
		public Dictionary<View, Block> ViewsBlocks
		{
			get { return viewsBlocks; }
		}

		

		private void setViewsBlocks(Dictionary<View, Block> value)
		{
			viewsBlocks = value;
		}

		/// <summary>
		/// Gets/Sets a string that is prefixed to the text for the Progress Bar Window while views are built.
		/// The default value is "Building view".
		/// </summary>
		public string BuildingViewText
		{
			get { return buildingViewText; }
			set { buildingViewText = value; }
		}

		/// <summary>
		/// Gets/Sets a string that is appended to the text for the Progress Bar Window while views are built.
		/// The default value is the view name.
		/// </summary>
		public string BuildingViewSuffix
		{
			get { return buildingViewSuffix; }
			set 
			{
				buildingViewSuffix = value;
			}
		}

		#endregion

		/// <summary>
		/// Process the view creation for each view.
		/// Method invoked as a result of calling the ViewBuilder.DoWork()
		/// </summary>
		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			setViewsBlocks(new Dictionary<View, Block>());
			totalViews = 0;

			foreach (KeyValuePair<Sheet, IList<View>> kvp in sheetsViews)
			{
				totalViews += kvp.Value.Count;
			}

			currentViewIndex = 0;

			justOneView = totalViews == 1;

			foreach (KeyValuePair<Sheet, IList<View>> kvp in sheetsViews)
			{
				Sheet sheet = kvp.Key;

				foreach (View view in kvp.Value)
				{
					// A non-null BuildingViewSuffix replaces the block name for every view, so all
					// views then show the same progress text.
					buildingViewName = BuildingViewText + " " + (buildingViewSuffix ?? view.BlockName);

					// A single view gets an indeterminate animation rather than percentage
					// progress, and so it is never checked for cancellation here.
					if (justOneView)
						StartContinuousAnimation(buildingViewName, worker);
					else if(!UpdateProgressAndCheckCancelled(currentViewIndex, totalViews, buildingViewName, worker, doWorkEventArgs, false))
						return;


					// Cleared before the block is built, so a view stays non-dirty even if
					// building it throws or is cancelled.
					view.Dirty = false;

					// Add throws if the same view appears twice across sheets, since views are
					// dictionary keys.
					ViewsBlocks.Add(view, buildView(view, sheet, worker, doWorkEventArgs));

					currentViewIndex++;

				}
			}

			if(justOneView)
				StopContinuousAnimation(worker);
			else
				UpdateProgressTo100(buildingViewName, worker);

		}

		/// <summary>
		/// Run the appropriate method for view creation based on view type.
		/// </summary>
		private Block buildView(View view, Sheet sheet, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			RasterView rasterView = view as RasterView;
			
			if (rasterView != null)
				return RebuildBlockRaster(rasterView, sheet);

			return buildViewVector((VectorView) view, sheet, worker, doWorkEventArgs);
		}

		/// <summary>
		/// Converts a "VectorView" instance to a "Block" instance.
		/// </summary>
		private Block buildViewVector(VectorView view, Sheet sheet, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			System.Drawing.Size originalViewerSize = viewportModel2d.Size;

			// Viewport state is changed on the workspace's UI thread because DoWork runs on a
			// background worker; the hidden-line computation itself runs outside this call.
			mainModel.Invoke(
				(Action)(() =>
				{
					// Sets the temporary viewport settings based on the settings stored in the view.

					InitializeCameraAndUpdateView(view, sheet);

					// if window is set, set size of virtual viewport accordingly
					if (!view.Window.IsEmpty)
						viewportModel2d.Size = new System.Drawing.Size((int)view.Window.Width, (int)view.Window.Height);

					// The hidden line algorithm uses viewportModel2d.CamTarget property
					// to truncate the vector geometry. We must make sure the property
					// reflects what the view window determines by overriding its value with
					// the windowCenter.
					viewportModel2d.Camera.Target = view.WindowCenter;

					//hiddenLineSettings to create new viewPort
					if (view.Window.IsEmpty)
						hiddenLinesViewSettings = new HiddenLinesViewSettings(viewportModel2d, mainModel);
					else
						hiddenLinesViewSettings = new HiddenLinesViewSettings(viewportModel2d, mainModel, mainModel.Entities, new RectangleF(0, 0, viewportModel2d.Size.Width, viewportModel2d.Size.Height));

					// sets custom viewport for view generation
					hiddenLinesViewSettings.KeepHiddenSegments = view.HiddenSegments;
					hiddenLinesViewSettings.FillTexts = view.FillTexts;
					hiddenLinesViewSettings.FontAccuracy = view.FontAccuracy;
					hiddenLinesViewSettings.IgnoreTransparency = view.IgnoreTransparency;
					hiddenLinesViewSettings.FillRegions = view.FillRegions;
	
					hiddenLinesView = new HiddenLinesView(hiddenLinesViewSettings);
				})
			);


			//
			// Generate the hidden lines view.
			//
			hiddenLinesView.DoWork();

			// This refreshes the block
			Block retBlock = buildViewFromHiddenLinesView(view, sheet, worker, doWorkEventArgs);

			// Releases resources after view has been read.
			hiddenLinesViewSettings = null;
			hiddenLinesView = null;

			// Release the virtual viewport resource after view generation is complete.
			mainModel.Invoke(
				(Action)(() =>
				{
					viewportModel2d.Size = originalViewerSize;
				})
			);

			return retBlock;
		}

		/// <summary>
		/// Sets <see cref="_camera"/> from the view's camera (turned by <see cref="ApplyOrientationModeRotation"/>) on the
		/// building viewport and, where the view has no window center yet, works out its window from the sheet.
		/// </summary>
		private protected void InitializeCameraAndUpdateView(View view, Sheet sheet)
		{
			_camera = (Camera) view.Camera.Clone();
			ApplyOrientationModeRotation(_camera);
			viewportModel2d.Camera = _camera;

			if (view.WindowCenter == null)
				setScreenWithWorldConversion2DAlgorithm(view, sheet, viewportModel2d);
		}

		/// <summary>
		/// Turns the camera to the orientation mode of the design; the base class leaves it as it is.
		/// </summary>
		private protected virtual void ApplyOrientationModeRotation(Camera camera)
		{
		}

		/// <summary>
		/// Calculate the view scale in view space.
		/// </summary>
		private void setScreenWithWorldConversion2DAlgorithm(View view, Sheet sheet, Viewport viewportModel2D)
		{
			// the "if" part of this branch is executed when the view is the result of a zoom operation (
			// executed by a Viewport zoom gesture, by executing the MMBSelectViewFactor method or by executing
			// the ZoomWindow method).
			// The "else" part is executed when, as example, a View Factor has been directly specified when
			// constructing the View object.
			if (!view.Window.IsEmpty)
			{
				#region Computes views screen values

				// computes original width and height of the view
				float origWidth = view.Window.Width;
				float origHeight = view.Window.Height;

				#region Sets viewport for the process

				// the viewport is zoomed to fit the model when the view requires it
				if (view.NeedsZoomFit())
				{
					if (view is VectorView)
					{
						// The clone is added to the model only for the duration of ZoomFit, in
						// Stacked layout, and then removed; the layout mode is saved first and
						// restored last so the model is left as it was.
						viewportLayoutType layoutMode = mainModel.LayoutMode;
						mainModel.LayoutMode = viewportLayoutType.Stacked;
						mainModel.Viewports.Add(viewportModel2D);
						viewportModel2D.ZoomFit(mainModel.Entities, false, false, Camera.perspectiveFitType.Quick, false, false, 0, false, false, false);
						mainModel.Viewports.Remove(viewportModel2D);
						mainModel.LayoutMode = layoutMode;
					}
					else
						mainModel.ZoomFit(0);

					// After the viewport is zoomed, the view camera has to reflect the zoom
					view.Camera.ZoomFactor = viewportModel2D.Camera.ZoomFactor;
				}

				#endregion

				#region Computes viewport values

				// creates plane for deprojection (coord sys is at the center of the viewport with x and y axis 
				// pointing in the opposite direction of the camera projection vector)
				Plane vpPlaneAtCenter;
				Point3D frameOrigin;
				Vector3D dirUp;
				Vector3D dirRight;
				Vector3D dirNormal;

				viewportModel2D.Camera.GetFrame(out frameOrigin, out dirUp, out dirRight, out dirNormal);

				vpPlaneAtCenter = new Plane(frameOrigin, dirUp, dirRight);

				// get screen plane's center and distance
				// The view's window is kept as a size centered on the viewport.
				System.Drawing.Point screenCenter = new System.Drawing.Point((int)(viewportModel2D.Size.Width / 2F), (int)(viewportModel2D.Size.Height / 2F));
				Point3D winCenter;
				viewportModel2D.ScreenToPlane(screenCenter, vpPlaneAtCenter.Equation, out winCenter);
				view.WindowCenter = winCenter;

				// The size of the view in screen space.
				// When computing the size of the view in screen space the center of the
				// virtual viewport is taken as the reference. The problem is that when
				// communicating with the proper viewport - such as the one actually
				// used for zoom operations - the same center may not be there.
				// Thus go to absolute position first by adding half the virtual viewport
				// width, then substract view width div 2
				// in order to take the right start point for the rectangle
				RectangleF newWin = new RectangleF(
					viewportModel2D.Size.Width / 2F - origWidth / 2,
					viewportModel2D.Size.Height / 2F - origHeight / 2,
					view.Window.Width,
					view.Window.Height
				);

				view.Window = newWin.Size;
				#endregion

				#region Computes width and height values
				double systemScalingLevel = viewportModel2D.GetWorldSizeOfPixel();

				// calculate unit conversion factor between screen space and the planes used by the views
				double dpiMultiplier = Utility.GetLinearUnitsConversionFactor(mainModel.Units, sheet.Units);

				// compute new scaled width and height of the view
				view.Width = origWidth * systemScalingLevel * view.Scale * dpiMultiplier;
				view.Height = origHeight * systemScalingLevel * view.Scale * dpiMultiplier;

				#endregion
				#endregion
			}
			else
			{
				#region Computes uncropped/whole view bounding box values

				// the view center is either the model bounding box center
				// or the view camera target
				if (view.NeedsZoomFit())
				{
					Point3D windowCenter = (mainModel.Entities.BoxMin + mainModel.Entities.BoxMax) / 2;
					view.WindowCenter = windowCenter;
				}
				else
				{
					view.WindowCenter = view.Camera.Target;
				}

				#region Computes width and height values

				if (view.Width > 0 && view.Height > 0)
				{
					// init viewportModel2D area
					// including the factor ScaleFactor
					// that already accounts for Sheet's Dpi
					// and the View's scaling
					double dpiMultiplier = Utility.GetLinearUnitsConversionFactor(mainModel.Units, sheet.Units);
					// Inverse of the sheet-size formula: sheet Width 100 with Scale 2 and factor
					// 10 gives a model-space width of 5.
					double viewport_width = view.Width / (view.Scale * dpiMultiplier);
					double vieport_height = view.Height / (view.Scale * dpiMultiplier);

					Point2D a = new Point2D(-viewport_width / 2.0, vieport_height / 2.0);
					Point2D b = new Point2D(viewport_width / 2.0, -vieport_height / 2.0);

					// get screen plane's center and distance
					Vector3D ignore;
					viewportModel2D.Camera.GetFrame(out Point3D tt, out Vector3D cy, out Vector3D cx, out ignore);
					Plane vpPlaneAtCenter = new Plane(tt, cy, cx);

					Point3D ptA = viewportModel2D.WorldToScreen(vpPlaneAtCenter.PointAt(a));
					Point3D ptB = viewportModel2D.WorldToScreen(vpPlaneAtCenter.PointAt(b));

					// Screen Y grows downward while the window rectangle uses the viewport height
					// minus Y, so ptA (top-left) becomes the origin and the height is ptA.Y minus
					// ptB.Y.
					view.Window = new SizeF((float)(ptB.X - ptA.X), (float)(ptA.Y - ptB.Y));
				}
				else
					setScreenWithWorldConversion2DAlgorithm0(view, sheet, viewportModel2D);

				#endregion
				#endregion
			}
		}

		/// <summary>
		/// Calculate the view scale in view space.
		/// </summary>
		private void setScreenWithWorldConversion2DAlgorithm0(View view, Sheet sheet, Viewport viewportModel2D)
		{
			// refreshes model bounding box and camera position
			viewportModel2D.Camera.UpdateBoundingBox(viewportModel2D.GetNormalizedSize(mainModel.Size.Height), mainModel.Entities, mainModel.Document, false , false, false);

			// uses the computed bounding box and camera position
			// for computing the view window size
			// and the view's scale
			Point3D boxMin = viewportModel2D.Camera.projectedMin;
			Point3D boxMax = viewportModel2D.Camera.projectedMax;

			// Enlarges both extents by 10%, so a 50-unit wide fitted box at Scale 1 and factor 1
			// yields Width 55.
			double infoSpaceVerticalGrowthFactor = 1.1;	// 10% more of the width and height measurement

			// calculate unit conversion factor between screen space and the planes used by the views
			double dpiMultiplier = Utility.GetLinearUnitsConversionFactor(mainModel.Units, sheet.Units);

			// calculate the maximum scale factor needed for the view
			// to fit within the viewport area
			view.Width = (boxMax.X - boxMin.X) * view.Scale * dpiMultiplier * infoSpaceVerticalGrowthFactor;
			view.Height = (boxMax.Y - boxMin.Y) * view.Scale * dpiMultiplier * infoSpaceVerticalGrowthFactor;
		}

		private Block buildViewFromHiddenLinesView(VectorView view, Sheet sheet, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			#region Computes Geometries Values.
			// Creates the definitive view.
			Block block = new Block(view.BlockName);

			// The hidden lines view gives its points in world units along the camera axes, so no
			// conversion from screen space is needed.
			double inverseScaleFactor = 1;

			// calculate unit conversion factor between screen space and the planes used by the views
			double dpiMultiplier = Utility.GetLinearUnitsConversionFactor(mainModelUnits, sheet.Units);

			// Hidden-line output is in screen units; this single factor turns it into sheet units
			// for every segment and mesh below.
			double totalConversionFactor = inverseScaleFactor * dpiMultiplier;

			// Line type patterns are scaled from millimetres to sheet units so dashes keep their
			// printed length.
			float lineTypeScale = (float)Utility.GetLinearUnitsConversionFactor(linearUnitsType.Millimeters, sheet.Units);

			// Adds silhouettes.
			IList<Segment2D> silhouettes = toSegments(hiddenLinesView.Silhouettes);
			if (silhouettes != null && silhouettes.Count > 0)
				blockAddSegments2D(block, silhouettes, totalConversionFactor, lineTypeScale, silhouettesLayerName);

			// Adds edges.
			if (!justOneView && !UpdateProgressAndCheckCancelled(currentViewIndex, totalViews, buildingViewName, worker, doWorkEventArgs, false))
				return null;

			IList<Segment2D> edges = toSegments(hiddenLinesView.Edges);
			if (edges != null && edges.Count > 0)
				blockAddSegments2D(block, edges, totalConversionFactor, lineTypeScale, edgesLayerName);

			// Adds wires.
			if (!justOneView && !UpdateProgressAndCheckCancelled(currentViewIndex, totalViews, buildingViewName, worker, doWorkEventArgs, false))
				return null;

			IList<Segment2D> wires = toSegments(hiddenLinesView.Wires);
			if (wires != null && wires.Count > 0)
				blockAddSegments2D(block, wires, totalConversionFactor, lineTypeScale, wiresLayerName);

			// Adds filled areas.
			if (!justOneView && !UpdateProgressAndCheckCancelled(currentViewIndex, totalViews, buildingViewName, worker, doWorkEventArgs, false))
				return null;

			IList<Mesh> filledAreas = hiddenLinesView.GetFilledAreas();
			if (filledAreas != null && filledAreas.Count > 0)
				blockAddMesh(block, filledAreas, totalConversionFactor, wiresLayerName);

			// Adds hidden lines.
			if (view.HiddenSegments)
			{
				// Adds hidden silhouettes.
				IList<Segment2D> hiddenSilhouettes = toSegments(hiddenLinesView.HiddenSilhouettes);
				if (hiddenSilhouettes != null && hiddenSilhouettes.Count > 0)
					blockAddSegments2D(block, hiddenSilhouettes, totalConversionFactor, lineTypeScale, hiddenSilhouettesLayerName);

				// Adds hidden edges.
				if (!justOneView && !UpdateProgressAndCheckCancelled(currentViewIndex, totalViews, buildingViewName, worker, doWorkEventArgs, false))
					return null;

				IList<Segment2D> hiddenEdges = toSegments(hiddenLinesView.HiddenEdges);
				if (hiddenEdges != null && hiddenEdges.Count > 0)
					blockAddSegments2D(block, hiddenEdges, totalConversionFactor, lineTypeScale, hiddenEdgesLayerName);

				// Adds hidden wires.
				if (!justOneView && !UpdateProgressAndCheckCancelled(currentViewIndex, totalViews, buildingViewName, worker, doWorkEventArgs, false))
					return null;

				IList<Segment2D> hiddenWires = toSegments(hiddenLinesView.HiddenWires);
				if (hiddenWires != null && hiddenWires.Count > 0)
					blockAddSegments2D(block, hiddenWires, totalConversionFactor, lineTypeScale, hiddenWiresLayerName);

				if (!justOneView && !UpdateProgressAndCheckCancelled(currentViewIndex, totalViews, buildingViewName, worker, doWorkEventArgs, false))
					return null;
			}
			// Base point at the centre of the converted viewport, so the block is placed by its
			// middle.
			block.BasePoint = new Point3D((totalConversionFactor * viewportModel2d.Size.Width / 2D), totalConversionFactor * (viewportModel2d.Size.Height / 2D));

			#endregion

			return block;
		}

		/// <summary>
		/// Adds segments2D to the passed Block.
		/// </summary>
		private void blockAddSegments2D(Block block, IList<Segment2D> segments, double conversionFactor, float lineTypeScale, string layerName)
		{
			Entity[] segs = new Entity[segments.Count];

			for (int i = 0; i < segments.Count; i++)
			{
				Segment2D seg = segments[i];

				Line line = new Line(Plane.XY, seg.P0 * conversionFactor, seg.P1 * conversionFactor)
				{
					ColorMethod = colorMethodType.byLayer,
					LineTypeMethod = colorMethodType.byLayer,
					LineWeightMethod = colorMethodType.byLayer,
					LayerName = layerName,
					LineTypeScale = lineTypeScale
				};

				segs[i] = line;
			}

			block.Entities.AddRange(segs);
		}

		/// <summary>
		/// The segments of the polylines the hidden lines view computed, one for each pair of consecutive vertices.
		/// </summary>
		private static IList<Segment2D> toSegments(HiddenLinesView.HdlCurve[] curves)
		{
			List<Segment2D> segments = new List<Segment2D>();

			if (curves != null)
				foreach (HiddenLinesView.HdlLinearPath path in curves.OfType<HiddenLinesView.HdlLinearPath>())
					for (int i = 1; i < path.Vertices.Length; i++)
						segments.Add(new Segment2D(path.Vertices[i - 1], path.Vertices[i]));

			return segments;
		}

		/// <summary>
		/// Adds filled areas to the passed Block.
		/// </summary>
		private void blockAddMesh(Block block, IList<Mesh> meshes, double conversionFactor, string layerName)
		{
			foreach (Mesh mesh in meshes)
			{
				// Meshes are scaled in place, so the list returned by the hidden-line view is
				// modified, not copied.
				mesh.Scale(conversionFactor);
				mesh.ColorMethod = colorMethodType.byLayer;
				mesh.LineTypeMethod = colorMethodType.byLayer;
				mesh.LineWeightMethod = colorMethodType.byLayer;
				mesh.LayerName = layerName;
			}

			block.Entities.AddRange(meshes);
		}
		
		/// <summary>
		/// Converts a "RasterView" instance to a "Block" instance.
		/// </summary>
		private protected virtual Block RebuildBlockRaster(RasterView view, Sheet sheet)
		{
			Block block = new Block(view.BlockName);

			mainModel.Invoke(
				(Action)(() =>
				{
					// Throws on the dispatcher before any model or viewport state is changed, so
					// nothing needs restoring in this case.
					if (mainModel.Entities.Count == 0)
						throw new EyeshotException(ViewBuilderException.DesignDocIsEmpty);
						
					Viewport vportOrig = mainModel.Viewports[selectedViewport];

					//Save main model rendering settings (and set up new ones)
					bool accurateTransparency = mainModel.AccurateTransparency;
					backfaceColorMethodType bfc = mainModel.BackfaceSettings.ColorMethod;

					edgeColorMethodType rendEdgeColor = mainModel.RenderedDisplaySettings.EdgeColorMethod;
					edgeColorMethodType shadedEdgeColor = mainModel.ShadedDisplaySettings.EdgeColorMethod;
					edgeColorMethodType flatEdgeColor = mainModel.FlatDisplaySettings.EdgeColorMethod;
					edgeColorMethodType hlEdgeColor = mainModel.HiddenLines.EdgeColorMethod;
				
					shadowType rendShadowMode = mainModel.RenderedDisplaySettings.ShadowMode;
					shadowType shadedShadowMode = mainModel.ShadedDisplaySettings.ShadowMode;

					//Save viewport parameters
					Camera originalCam = vportOrig.Camera;
					displayType originalDisplayMode = vportOrig.DisplayMode;
					backgroundStyleType originalBgStyle = vportOrig.Background.StyleMode;
					bool originalAutoHideLabels = vportOrig.AutoHideLabels;

					//Save size to restore later
					SizeF workingSurface = Utility.GetScalingLevel();
					// Divides by the system scaling level so the size restored later is in the
					// same units the Size setter expects.
					Size originalViewerSize = new Size((int)(mainModel.Size.Width/workingSurface.Width), (int)(mainModel.Size.Height / workingSurface.Height));

					int originalWidth = mainModel.Width;
					int originalHeight = mainModel.Height;


					//hide symbols
					bool? originOriginalValue = vportOrig.OriginSymbol?.Visible;
					bool? iconOrigValue = vportOrig.ViewCubeIcon?.Visible;
					bool? csOrigValue = vportOrig.CoordinateSystemIcon?.Visible;

					#region Hides grids, toolbars and legends
					int gridsNo = vportOrig.Grids.Length;
					int toolBarsNo = vportOrig.ToolBars.Length;
					// Legends may be null, in which case none are hidden or restored.
					int legendsNo = vportOrig.Legends?.Length ?? 0;
				

					bool[] gridsOrigVisibility = new bool[gridsNo];
					for (int k = 0; k < gridsNo; k++)
					{
						Grid g = vportOrig.Grids[k];
						gridsOrigVisibility[k] = g.Visible;
						g.Visible = false;
					}

					bool[] toolBarsOrigVisibility = new bool[toolBarsNo];
					for (int k = 0; k < toolBarsNo; k++)
					{
						ToolBar t = vportOrig.ToolBars[k];
						toolBarsOrigVisibility[k] = t.Visible;
						t.Visible = false;
					}

					bool[] legendsOrigVisibility = new bool[legendsNo];
					for (int k = 0; k < legendsNo; k++)
					{
						Legend l = vportOrig.Legends[k];
						legendsOrigVisibility[k] = l.Visible;
						l.Visible = false;
					}

					#endregion

					//Sets main model rendering settings to draw the picture
					mainModel.AccurateTransparency = false;
					mainModel.BackfaceSettings.ColorMethod = backfaceColorMethodType.useEntityColor;

					mainModel.RenderedDisplaySettings.EdgeColorMethod = 
						mainModel.ShadedDisplaySettings.EdgeColorMethod = 
						mainModel.FlatDisplaySettings.EdgeColorMethod = 
						mainModel.HiddenLines.EdgeColorMethod = edgeColorMethodType.UseEntityColor;
                    
					mainModel.RenderedDisplaySettings.ShadowMode = mainModel.ShadedDisplaySettings.ShadowMode = view.Shadow? shadowType.GroundShadow : shadowType.None;

					//Sets viewport parameters to draw the picture
					vportOrig.Camera = (Camera)view.Camera.Clone();
					vportOrig.DisplayMode = view.DisplayMode;
					vportOrig.Background.StyleMode = backgroundStyleType.SingleColor;
					vportOrig.AutoHideLabels = false;
                    
					if(vportOrig.OriginSymbol != null) 
						vportOrig.OriginSymbol.Visible = false;

					if (vportOrig.ViewCubeIcon != null) 
						vportOrig.ViewCubeIcon.Visible = false;

					if (vportOrig.CoordinateSystemIcon != null) 
						vportOrig.CoordinateSystemIcon.Visible = false;

                 
					// Projection is set before the window is computed, because screen and world
					// conversions in it depend on the camera just assigned.
					vportOrig.SetTransform(mainModel.Size.Height, RectangleF.Empty, false);

					if (view.WindowCenter == null)
						setScreenWithWorldConversion2DAlgorithm(view, sheet, vportOrig);

					double dpiMultiplier = Utility.GetLinearUnitsConversionFactor(mainModel.Units, sheet.Units);

					double viewWidth, viewHeight;

					if (view.Window.IsEmpty)
					{
						vportOrig.Camera.UpdateBoundingBox(vportOrig.GetNormalizedSize(mainModel.Size.Height), mainModel.Entities, mainModel.Document, false, false, false);

						Point3D a = vportOrig.Camera.projectedMin;
						Point3D b = vportOrig.Camera.projectedMax;
						viewWidth = (b.X - a.X) * dpiMultiplier;
						viewHeight = (b.Y - a.Y) * dpiMultiplier;
					}
					else
					{
						viewWidth = view.Width / (view.Scale);
						viewHeight = view.Height / (view.Scale);
					}

					// Height/width ratio; a zero width would make this infinite or NaN.
					double vHOverVW = viewHeight / viewWidth;

					// Pixels per model unit: sheet units to inches times Dpi times Scale; at 1
					// unit = 1 inch, 96 Dpi and Scale 2, that gives 192.
					double mainmodelPixelToMeterConversion = Utility.GetLinearUnitsConversionFactor(sheet.Units, linearUnitsType.Inches) * view.Dpi * view.Scale;
					            
					// Gets the output bitmap resolution from the calculated aspect ratio.
					int renderBitmapWidth;
					int renderBitmapHeight;

					if (viewWidth > viewHeight)
					{
						if (view.Window.IsEmpty)
							mainModel.Size = new Size(1024, (int)(1024 * vHOverVW));

						renderBitmapWidth = (int)(viewWidth * mainmodelPixelToMeterConversion);
						// The longer side is capped at 16384 px and the shorter side follows the
						// aspect ratio, so a 20000 px request becomes 16384 by 16384 times the
						// ratio.
						if (renderBitmapWidth > 16384)
							renderBitmapWidth = 16384;

						renderBitmapHeight = (int)(renderBitmapWidth * vHOverVW);
					}
					else
					{
						if (view.Window.IsEmpty)
							mainModel.Size = new Size((int)(1024 / vHOverVW), 1024);

						renderBitmapHeight = (int)(viewHeight*mainmodelPixelToMeterConversion);
						if (renderBitmapHeight > 16384)
							renderBitmapHeight = 16384;

						renderBitmapWidth = (int)(renderBitmapHeight / vHOverVW);
					}

					// Allows the model repaint.
					mainModel.IsRendering = false;

					// Sets the camera to zoom extents centered.
					if (view.Window.IsEmpty)
					{
						mainModel.ZoomFit(mainModel.Entities.ToArray(), false, 0);
					}
					else
					{
						mainModel.Size = new Size((int)view.Window.Width, (int)view.Window.Height);
						vportOrig.Camera.ZoomFactor = view.Camera.ZoomFactor;
						vportOrig.Camera.Target = view.WindowCenter;

					}

					Picture picture;

					try
					{
						// Renders the image and creates a Picture from it.
						Bitmap bmp = mainModel.RenderToBitmap(RectangleF.Empty, new Size(renderBitmapWidth, renderBitmapHeight), (float)view.Scale, false, true);
						picture = new Picture(Plane.XY, viewWidth, viewHeight, bmp, false);
					}
					catch (Exception)
					{
						//Something is wrong with the viewport settings, apparently.
						//Create a picture that indicates to the error
						int res = 512;
						if (viewWidth > viewHeight)
						{
							renderBitmapWidth = res;
							renderBitmapHeight = (int)(renderBitmapWidth*vHOverVW);
						}
						else
						{
							renderBitmapHeight = res;
							renderBitmapWidth = (int)(renderBitmapHeight/vHOverVW);
						}

						Bitmap bmp = new Bitmap(renderBitmapWidth, renderBitmapHeight);

						System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp);
						HatchBrush hatchBrush = new HatchBrush(HatchStyle.Cross, Color.DarkRed, Color.Empty);
						g.FillRectangle(hatchBrush, 0, 0, renderBitmapWidth, renderBitmapHeight);
						g.Flush();

						picture = new Picture(Plane.XY, viewWidth, viewHeight, bmp, false);
					}

					picture.ColorMethod = colorMethodType.byEntity;
					// Alpha 254 rather than 255 marks the picture colour as not fully opaque; the
					// colour applies because ColorMethod is byEntity.
					picture.Color = Color.FromArgb(254, Color.White);
					picture.DrawEdge = false;

					block.Entities.Add(picture);
					block.BasePoint = new Point3D(picture.Width/2, picture.Height/2);

					//Restore original properties/state

					mainModel.AccurateTransparency = accurateTransparency;
					mainModel.BackfaceSettings.ColorMethod = bfc;

					mainModel.RenderedDisplaySettings.EdgeColorMethod = rendEdgeColor;
					mainModel.ShadedDisplaySettings.EdgeColorMethod = shadedEdgeColor;
					mainModel.FlatDisplaySettings.EdgeColorMethod = flatEdgeColor;
					mainModel.HiddenLines.EdgeColorMethod = hlEdgeColor;

					mainModel.RenderedDisplaySettings.ShadowMode = rendShadowMode;
					mainModel.ShadedDisplaySettings.ShadowMode = shadedShadowMode;
	                
					mainModel.Size = originalViewerSize;
					mainModel.Width = originalWidth;
					mainModel.Height = originalHeight;

					//Restore Camera
					vportOrig.Camera = originalCam;
					vportOrig.DisplayMode = originalDisplayMode;
					vportOrig.Background.StyleMode = originalBgStyle;
					vportOrig.AutoHideLabels = originalAutoHideLabels;

					//Restore grid visibility
					for (int k = 0; k < gridsNo; k++)
					{
						Grid g = vportOrig.Grids[k];
						g.Visible = gridsOrigVisibility[k];
					}

					//Restore toolbar visibility
					for (int k = 0; k < toolBarsNo; k++)
					{
						ToolBar t = vportOrig.ToolBars[k];
						t.Visible = toolBarsOrigVisibility[k];
					}

					//Restore legend visibility
					for (int k = 0; k < legendsNo; k++)
					{
						Legend l = vportOrig.Legends[k];
						l.Visible = legendsOrigVisibility[k];
					}

					//Restore symbols visibility
					if (vportOrig.OriginSymbol != null)
						vportOrig.OriginSymbol.Visible = originOriginalValue.Value;

					if (vportOrig.ViewCubeIcon != null) 
						vportOrig.ViewCubeIcon.Visible = iconOrigValue.Value;

					if (vportOrig.CoordinateSystemIcon != null) 
						vportOrig.CoordinateSystemIcon.Visible = csOrigValue.Value;
				})
			);

			return block;
		}

		/// <summary>
		/// Adds the bulding blocks to the Drawing object
		/// </summary>
		public void AddTo(Document drawing)
		{
			AddToDrawings((Drawing)drawing.workspace);
		}

		/// <summary>
		/// Adds the bulding blocks to the Drawing object
		/// </summary>
		public void AddToDrawings(Drawing drawings)
		{
			drawings.renderContext.MakeCurrent();

			Sheet activeSheet = drawings.ActiveSheet;

			List<Block> blocks = new List<Block>();
			List<Entity> entities = new List<Entity>();

			// is there a view in the active sheet to add ?
			bool replacingActiveSheetView = false;

			foreach (KeyValuePair<Sheet, IList<View>> kvp in SheetsViews)
			{
				Sheet sheet = kvp.Key;

				foreach (View view in kvp.Value)
				{
					// Throws if DoWork has not run for this view; a cancelled build leaves views
					// without entries or with null blocks.
					Block newBlock = ViewsBlocks[view];

					bool existingBlock = false;

					// An existing block with the same name is emptied and refilled with the new
					// entities so references to it by name stay valid; its old entities are
					// disposed first.
					if (drawings.Blocks.Contains(newBlock))
					{
						Block currentBlock = drawings.Blocks[newBlock.Name];
						
						foreach (Entity entity in currentBlock.Entities)
						{
							entity.Dispose();
						}
						
						currentBlock.Entities.Clear();
						currentBlock.Entities = newBlock.Entities;
						currentBlock.BasePoint = newBlock.BasePoint;

						existingBlock = true;
					}
					else
					{
						blocks.Add(newBlock);
					}

					if (sheet == activeSheet)
					{
						// needed to logic regen consistently
						if (drawings.Entities.Contains(view))
						{
							if (existingBlock)
								replacingActiveSheetView = true;
						}
						else
							entities.Add(view);
					}
					else if(!sheet.Entities.Contains(view))
						sheet.Entities.Add(view);

				}
			}

			// New blocks are added before any view entity that refers to them.
			drawings.Blocks.AddRange(blocks);
			
			// Regen runs before the new views are added, so only views already present are
			// regenerated here.
			if(replacingActiveSheetView)
				drawings.Entities.Regen(null);
			
			drawings.Entities.AddRange(entities);
		}
		#region IDisposable

		public virtual void Dispose()
		{
			viewportModel2d?.Dispose();
		}

		#endregion

		/// <summary>
		/// Messages of the exceptions thrown while views are built.
		/// </summary>
		internal static class ViewBuilderException
		{
			internal const string DesignDocIsEmpty = "Nothing to display: the model is empty.";
		}
	}
}
