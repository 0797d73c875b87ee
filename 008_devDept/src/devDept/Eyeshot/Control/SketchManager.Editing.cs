using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;
using devDept.Graphics;
using DIMA = devDept.Eyeshot.Entities.Dimension;
using PT = devDept.Eyeshot.Entities.Point;
using SketchEllipticalArc = devDept.Geometry.ConstraintSolver.SketchEllipticalArc;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control {
	/// <summary>
	/// Sketch Manager class for sketch creation and editing
	/// </summary>
	public sealed partial class SketchManager : ISketchManager {
		#region Methods

		/// <summary>
		/// Returns what zoom-fit should frame: for a new sketch only the added non-point entities,
		/// or nothing while the sketch box is still empty; when created from a face, the mode picks
		/// the whole block, the parent body or the selected face outline, falling back to the whole
		/// block.
		/// </summary>
		private IList<Entity> GetZoomFitEntities() {
			if (!creatingFromFace) {
				if (SketchEntity.BoxSize.Max > 0) {
					// Skipping points keeps lone vertices from widening the fit area.
					return sketchBlock.Entities.ToList().GetRange(counter, sketchBlock.Entities.Count - counter).Where((Entity a) => !(a is PT)).ToArray();
				}
				return new Entity[0];
			}
			Entity[] entities = sketchBlock.Entities.ToArray();
			bool hasParent = SketchEntity.Parent != null;
			if (ZoomFitMode == zoomFitType.Block || !hasParent) {
				return entities;
			}
			if (ZoomFitMode == zoomFitType.Body) {
				return new Entity[] { SketchEntity.Parent };
			}
			if (ZoomFitMode == zoomFitType.Face) {
				Entity faceEntity = GetSelectedFaceEntity();
				if (faceEntity != null) {
					// The outline is built on the fly, so it needs a regen before it has display
					// data to frame.
					faceEntity.Regen(design.Document.GetVisualRefinement());
					entities = new Entity[] { faceEntity };
				}
				return entities;
			}
			return entities;
		}

		private Entity GetSelectedFaceEntity() {
			if (selectedFaceIndex == -1) {
				return null;
			}
			if (!(SketchEntity.Parent is Brep parent)) {
				return null;
			}
			return CreateFaceOutline(selectedFaceIndex, parent, SketchEntity.Plane);
		}

		/// <summary>
		/// Gives an axis-aligned rectangle on the sketch plane around the control points of the
		/// face's first trim loop, not the exact face shape; this assumes the first loop is the
		/// outer one.
		/// </summary>
		private static Entity CreateFaceOutline(int faceIndex, Brep brep, Plane sketchPlane) {
			ICurve[] orientedTrimLoops = brep.Faces[faceIndex].GetOrientedTrimLoops(brep.Edges);
			List<Point2D> points = new List<Point2D>();
			foreach (ICurve curve in orientedTrimLoops[0].GetIndividualCurves()) {
				foreach (Point4D controlPoint in curve.GetNurbsForm().ControlPoints) {
					points.Add(sketchPlane.Project(controlPoint.Euclid));
				}
			}
			// For example, projected points (0,0), (4,1) and (2,3) give a rectangle from (0,0) to
			// (4,3).
			Utility.ComputeBoundingRect(points, out var rectMin, out var rectMax);
			LinearPath linearPath = new LinearPath(sketchPlane, rectMin, rectMax);
			linearPath.UpdateBoundingBox();
			return linearPath;
		}

		private void RefreshView(bool rotateToDrawingPlane) {
			RestoreGrid();
			if (rotateToDrawingPlane && savedCamera != null) {
				RestoreCameraState();
			}
		}

		private void RestoreCameraState() {
			// The control's own AnimateCamera setting is swapped in only for this restore and then
			// put back, so the user's preference survives.
			bool animateCamera = design.AnimateCamera;
			design.AnimateCamera = AnimateCamera;
			if (design.ActiveViewport.Camera != null) {
				design.ActiveViewport.Camera.ProjectionMode = savedProjection;
			}
			// The projection mode is set first so the view is restored under the projection saved
			// for it.
			design.RestoreView(savedCamera);
			design.AnimateCamera = animateCamera;
		}
		#endregion

		#region EnableEdgeSelection

		/// <summary>
		/// Enables the selection of the edges of the 3d planar faces.
		/// </summary>
		public void EnableEdgeSelection() {
			for (int i = 0; i < counter; i++) {
				if (sketchBlock.Entities[i] is Brep) {
					sketchBlock.Entities[i].Selectable = true;
				}
			}
		}
		#endregion

		#region DisableEdgeSelection

		/// <summary>
		/// Disables the selection of the edges of the 3d planar faces.
		/// </summary>
		public void DisableEdgeSelection() {
			for (int i = 0; i < counter; i++) {
				if (sketchBlock.Entities[i] is Brep) {
					sketchBlock.Entities[i].Selectable = false;
				}
			}
		}
		#endregion

		#region Edit
		/// <summary>
		/// Enters editSketch mode.
		/// </summary>
		/// <param name="sketchEntity">The sketch to edit.</param>
		public void Edit(SketchEntity sketchEntity) {
			BeginEdit(sketchEntity, true);
		}

		internal void BeginEdit(SketchEntity sketchEntity, bool regenerateBlock)
		{
			// The clone is what DiscardChanges puts back on exit, so it must be taken before any
			// edit touches SketchEntity.Sketch; a null sketchEntity still fails further down, at
			// the drawing plane.
			constraintSketch = sketchEntity == null ? null : (Sketch)sketchEntity.Sketch.Clone();
			interactionState = new SketchSerializer();
			viewport = design.ActiveViewport;
			// Everything at or past this count is a temporary display entity added for editing;
			// Exit removes that range, and GetZoomFitEntities and edge selection split on it.
			counter = design.Entities.Count;
			sketchBlock = design.CurrentBlock;
			SetSketchEntity(sketchEntity);
			sketchBlock.sketchEntity = sketchEntity;
			constructionLineType = new LinePattern(Utility.GetUnusedLineTypeName(ResourceStrings.GetString(984984586), design.LineTypes, true), SketchEntity.constructionCurvesPattern, null);
			if (!design.LineTypes.Contains(constructionLineType)) {
				design.LineTypes.Add(constructionLineType);
			}
			// Records which pre-existing entities were selectable so that Exit restores exactly
			// those, after every one of them has been made unselectable during editing.
			selectedEntityIndexes = new List<int>();
			for (int i = 0; i < sketchBlock.Entities.Count; i++) {
				Entity entity = sketchBlock.Entities[i];
				if (entity.Selectable) {
					selectedEntityIndexes.Add(i);
					entity.Selectable = false;
				}
			}
			SetDrawingPlane(sketchEntity.Plane.Clone() as Plane);
			// Applies the current block transformation so the drawing plane matches what is shown
			// when editing inside a transformed block.
			if (design.CurrentTransformation != (Transformation)null) {
				DrawingPlane.TransformBy(design.CurrentTransformation);
			}
			// Points and curves are stored in separate lists in sketch order, so each counter
			// advances only for its own kind; this assumes pointList and curveList together hold
			// one entity for each sketch entity.
			int pointCounter = 0;
			int curveCounter = 0;
			for (int j = 0; j < SketchEntity.Sketch.Entities.Length; j++) {
				if (SketchEntity.Sketch.Entities[j] is SketchPoint) {
					AddSketchEntity(SketchEntity.Sketch.Entities[j], sketchEntity.pointList[pointCounter], design.Entities);
					pointCounter++;
				}
				else {
					AddSketchEntity(SketchEntity.Sketch.Entities[j], sketchEntity.curveList[curveCounter], design.Entities);
					curveCounter++;
				}
			}
			for (int i = 0; i < SketchEntity.Sketch.Constraints.Length; i++) {
				CreateVisualConstraint(sketchEntity.Sketch.Constraints[i], design.Entities);
			}
			// Dimension positions depend on the display entities and the transformation, so they
			// are refreshed only after every curve and constraint has been added.
			RefreshConstraintDimensions(design.CurrentTransformation);
			design.UpdateBoundingBox();
			design.Entities.Regen();
			animationState = new AnimationController(SketchEntity.Sketch);
			// Fires MarkRegenRequested every 40 ms from a thread-pool thread, starting at once;
			// Exit disposes it.
			animationTimer = new Timer(MarkRegenRequested, this, 0, 40);
			UpdateView(true);
			TryRebuildRegions();
		}
		#endregion

		#region Exit
		/// <summary>
		/// Exits edit sketch mode.
		/// </summary>
		/// <param name="deleteSketch">If True the sketch will be deleted. The default value is False.</param>
		[Obsolete("Use Exit(exitType exitMode) method instead.")]
		public void Exit(bool deleteSketch = false) {
			if (deleteSketch) {
				Exit(exitType.DeleteSketch);
				return;
			}

			Exit(exitType.KeepChanges);
		}

		/// <summary>
		/// Exits edit sketch mode.
		/// </summary>
		/// <param name="exitMode">KeepChanges to keep any changes made during edit sketch mode. DiscardChanges to restore the values prior to entering edit sketch mode. DeleteSketch to delete the sketch. The default value is KeepChanges.</param>
		public void Exit(exitType exitMode) {
			// Calling Exit twice or without Edit does nothing, so the cleanup below runs at most
			// once per session.
			if (!Editing) {
				return;
			}

			interactionState = null;
			editedEntityIndex = -1;
			creatingSketch = false;
			creatingFromFace = false;
			selectedFaceIndex = -1;
			// The camera and grid are restored before the temporary entities are removed.
			RefreshView(RotateToPlane);
			// Removing from counter onward drops every display entity added while editing; anything
			// inserted below that index during editing would shift the saved selectable indexes.
			sketchBlock.Entities.RemoveRange(counter, sketchBlock.Entities.Count - counter);
			foreach (int item in selectedEntityIndexes) {
				sketchBlock.Entities[item].Selectable = true;
			}
			if (SketchEntity != null) {
				if (exitMode == exitType.DeleteSketch) {
					sketchBlock.Entities.Remove(SketchEntity);
				}
				else if (exitMode == exitType.DiscardChanges) {
					// Puts back the clone taken on entry; CompileOnly recompiles the display
					// without regenerating from the solver.
					SketchEntity.Sketch = constraintSketch;
					SketchEntity.RegenMode = regenType.CompileOnly;
				}
				else {
					SketchEntity.RegenInternal(null, Entities);
				}
				design.Entities.Regen();
				SetSketchEntity(null);
				sketchBlock.sketchEntity = null;
				sketchBlock = null;
			}
			if (constructionLineType != null) {
				design.LineTypes.Remove(constructionLineType);
				constructionLineType = null;
			}
			if (viewport != null) {
				// Only labels tied to a sketch constraint are removed, so other labels in the
				// viewport are left alone.
				viewport.Labels.RemoveAll((Label a) => a is StackedLabel stackedLabel && stackedLabel.sketchConstraint != null);
				viewport = null;
			}
			ResetSketchState();
			animationState = null;
			// The timer may still be running a callback; it is disposed after the state it uses
			// has been cleared.
			animationTimer?.Dispose();
			animationTimer = null;
			internalFlag = false;
			cachedPolylines = null;
			cachedTriangles = null;
		}
		#endregion

		#region RedundantConstraints
		/// <summary>
		/// Retrieves the list of redundant constraints.
		/// </summary>
		/// <returns>The list of constraints or an empty list.</returns>
		public IEnumerable<VisualConstraint> RedundantConstraints() {
			return SketchEntity.Sketch.GetRedundantConstraints().Select(GetVisualConstraint2);
		}

		#endregion

		#region Map

		internal static void SetDimensionPosition(DIMA dim, ValueConstraint constraint) {
			constraint.DimPos = dim.DimLinePosition;
		}

		/// <summary>
		/// Every display entity goes through here so that the sketch_curve_dictionary map from sketch curve to entity
		/// stays one-to-one; the lookups below throw when a pair is missing.
		/// </summary>
		private void AddSketchEntity(SketchCurve sketchCurve, Entity entity, EntityList entities) {
			SketchEntity.SetAttributes(SketchEntity, entity, sketchCurve);
			if (sketchCurve.Construction) {
				entity.LineTypeName = constructionLineType.Name;
				entity.LineTypeMethod = colorMethodType.byEntity;
			}
			entities.Add(entity);
			sketch_curve_dictionary.Add(sketchCurve, entity);
		}

		private void AddSketchCurve(SketchCurve c, Entity e, EntityList entities) {
			AddSketchEntity(c, e, entities);
			// Constraints are cleared before the curve joins the sketch so it brings no links from
			// elsewhere.
			c.ClearConstraints();
			SketchEntity.Sketch.AddEntity(c);
		}

		private void AddCurveWithVertices(SketchCurve sketchCurve, Entity entity, EntityList entities) {
			// Only curves get vertex entities; a point is already its own vertex.
			if (!(entity is PT)) {
				CreatePoints(sketchCurve.Vertices);
			}
			AddSketchEntity(sketchCurve, entity, entities);
			RaiseSketchCurveLinked(SketchEntity, sketchCurve);
		}

		private void AddCurveToEntities(SketchCurve sketchCurve, Entity entity)
		{
			AddCurveWithVertices(sketchCurve, entity, design.Entities);
		}

		private string GetExceptionMessage() {
			return string.Format(ResourceStrings.GetString(984984623), GetType());
		}

		private SketchCurve GetSketchCurve(Entity entity) {
			if (!sketch_curve_dictionary.TryGetBySecond(entity, out var value)) {
				throw new EyeshotException(GetExceptionMessage());
			}

			return value;
		}

		private Entity GetEntity(SketchCurve sketchCurve) {
			if (!sketch_curve_dictionary.TryGetByFirst(sketchCurve, out var value)) {
				throw new EyeshotException(GetExceptionMessage());
			}

			return value;
		}

		/// <summary>
		/// Throws both when the curve has no display entity and when that entity is not of type T.
		/// </summary>
		public T Map<T>(SketchCurve ent) where T : Entity {
			if (GetEntity(ent) is T result) {
				return result;
			}
			throw new EyeshotException(GetExceptionMessage());
		}

		/// <summary>
		/// The sketch curve of a display entity; throws like <see cref="Map{T}(SketchCurve)"/>.
		/// </summary>
		public T Map<T>(Entity ent) where T : SketchCurve {
			if (GetSketchCurve(ent) is T result) {
				return result;
			}
			throw new EyeshotException(GetExceptionMessage());
		}

		/// <summary>
		/// Unlike GetEntity this returns null for an unmapped constraint, so RedundantConstraints
		/// may yield null items.
		/// </summary>
		private VisualConstraint GetVisualConstraint2(Constraint key) {
			if (!constraintVisualMap.TryGetByFirst(key, out VisualConstraint value)) {
				return null;
			}

			return value;
		}

		public void DisplayConstraintEntities(StackedLabel label) {
			if (label.sketchConstraint != null) {
				foreach (SketchCurve key in label.sketchConstraint.GetEntities()) {
					if (sketch_curve_dictionary.TryGetByFirst(key, out var value)) {
						// A clone is drawn as a temporary entity so the real display entity keeps
						// its attributes; the alignment takes it from the sketch plane to the
						// drawing plane, where the view shows it.
						Entity entity = value.Clone() as Entity;
						entity.TransformBy(new Align3D(SketchPlane, DrawingPlane));
						entity.Regen(design.Document.GetVisualRefinement());
						entity.LineWeight = (entity is PT) ? PointsThickness : CurvesThickness;
						entity.LineWeightMethod = colorMethodType.byEntity;
						design.TempEntities.Add(entity, HoveringColor);
					}
				}
				if (constraintVisualMap.TryGetByFirst(label.sketchConstraint, out VisualConstraint visualConstraint)) {
					visualConstraint.Highlight();
				}
			}
		}
		#endregion

		#region IsSketchOrDimension

		internal bool IsSketchOrDimension(Entity a) {
			if (!IsSketchEntity(a)) {
				if (a is DIMA && GetConstraint(a) != null) {
					return true;
				}

				return false;
			}

			return true;
		}

		#endregion

		#region Entity to SketchEntity Methods

		/// <summary>
		/// Says if entity is used in sketch edit mode.
		/// </summary>
		/// <param name="entity">Entity to check.</param>
		/// <returns>True if entity is used in sketch edit mode.</returns>
		public bool IsSketchEntity(Entity entity) {
			return sketch_curve_dictionary.TryGetBySecond(entity, out var _);
		}

		/// <summary>
		/// Says if entity is a construction entity.
		/// </summary>
		/// <param name="entity">Entity to check.</param>
		/// <returns>True if entity is a sketch construction entity. False otherwise.</returns>
		public bool IsConstruction(Entity entity) {
			if (sketch_curve_dictionary.TryGetBySecond(entity, out var value)) {
				return value.Construction;
			}

			return false;
		}

		private List<Entity> GetLinkedEntities(Entity entity) {
			List<Entity> linkedEntities = new List<Entity>();
			SketchCurve[] linkedCurves = GetSketchCurve(entity).GetLinkedCurves();
			for (int i = 0; i < linkedCurves.Length; i++) {
				linkedEntities.Add(GetEntity(linkedCurves[i]));
			}

			return linkedEntities;
		}
		private void LinkEntities(Entity entity1, Entity toEntity) {
			GetSketchCurve(toEntity).AddLinkedCurve(GetSketchCurve(entity1));
		}
		private bool UnlinkEntities(Entity entity1, Entity toEntity) {
			return GetSketchCurve(toEntity).DeleteLinkedCurve(GetSketchCurve(entity1));
		}
		#endregion

		#region SetConstruction

		/// <summary>
		/// Sets sketched entity as construction when option is true, as visible when option is false.
		/// </summary>
		/// <param name="entity">Entity to affect.</param>
		/// <param name="status">True to set as construction, false to set as visible.</param>
		public void SetConstruction(Entity entity, bool status) {
			// The construction line type is applied even when the entity is not in the sketch map;
			// SetAttributes then gets a null curve.
			sketch_curve_dictionary.TryGetBySecond(entity, out var sketchCurve);
			if (sketchCurve != null) {
				sketchCurve.Construction = status;
			}
			// The construction line type is set whether status is true or false; SetAttributes
			// runs afterwards.
			entity.LineTypeName = constructionLineType.Name;
			entity.LineTypeMethod = colorMethodType.byEntity;
			SketchEntity.SetAttributes(SketchEntity, entity, sketchCurve);
			design.Entities.Regen();
		}

		#endregion

		#region GetEntities

		/// <summary>
		/// Retrieves sketch entities correspondent to sketch label.
		/// </summary>
		/// <returns>the array of entities correspondent to referencedEntity.</returns>
		public Entity[] GetEntities(StackedLabel stackedLabel) {
			SketchCurve[] entities = stackedLabel.sketchConstraint.GetEntities();
			Entity[] labelEntities = new Entity[entities.Length];
			for (int i = 0; i < entities.Length; i++) {
				labelEntities[i] = GetEntity(entities[i]);
			}

			return labelEntities;
		}
		#endregion

		#region GetEntitiesByType

		private PT CreatePoint(SketchPoint sketchPoint, EntityList entities) {
			PT pT = new PT(sketchPoint.Position);
			AddSketchEntity(sketchPoint, pT, entities);
			return pT;
		}

		private PT[] CreatePoints(IEnumerable<SketchPoint> sketchPoints) {
			return sketchPoints.Select(GetPointEntity).ToArray();
		}
		#endregion

		#region GetPoints

		/// <summary>
		/// Retrieves the initial, final or center points of sketch entities.
		/// </summary>
		/// <remarks>Supported entities are EllipticalArc, Arc, Line, Curve and Circle.
		/// For Ellipse only the center point is supported.</remarks>
		public PT StartPoint(EllipticalArc ellipticalArc) {
			return Map<PT>(Map<SketchEllipticalArc>(ellipticalArc).StartPoint);
		}
		/// <summary>
		/// Retrieves the initial, final or center points of sketch entities.
		/// </summary>
		/// <remarks>Supported entities are EllipticalArc, Arc, Line, Curve and Circle.
		/// For Ellipse only the center point is supported.</remarks>
		public PT EndPoint(EllipticalArc ellipticalArc) {
			return Map<PT>(Map<SketchEllipticalArc>(ellipticalArc).EndPoint);
		}
		/// <summary>
		/// Retrieves the initial, final or center points of sketch entities.
		/// </summary>
		/// <remarks>Supported entities are EllipticalArc, Arc, Line, Curve and Circle.
		/// For Ellipse only the center point is supported.</remarks>
		public PT StartPoint(Arc arc) {
			return Map<PT>(Map<SketchArc>(arc).StartPoint);
		}

		/// <summary>
		/// Retrieves the initial, final or center points of sketch entities.
		/// </summary>
		/// <remarks>Supported entities are EllipticalArc, Arc, Line, Curve and Circle.
		/// For Ellipse only the center point is supported.</remarks>
		public PT StartPoint(Line line) {
			return Map<PT>(Map<SketchLine>(line).StartPoint);
		}
		/// <summary>
		/// Retrieves the initial, final or center points of sketch entities.
		/// </summary>
		/// <remarks>Supported entities are EllipticalArc, Arc, Line, Curve and Circle.
		/// For Ellipse only the center point is supported.</remarks>
		public PT StartPoint(Curve spline) {
			return Map<PT>(Map<SketchSpline>(spline).StartPoint);
		}

		/// <summary>
		/// Retrieves the initial, final or center points of sketch entities.
		/// </summary>
		/// <remarks>Supported entities are EllipticalArc, Arc, Line, Curve and Circle.
		/// For Ellipse only the center point is supported.</remarks>
		public PT EndPoint(Arc arc) {
			return Map<PT>(Map<SketchArc>(arc).EndPoint);
		}
		/// <summary>
		/// Retrieves the initial, final or center points of sketch entities.
		/// </summary>
		/// <remarks>Supported entities are EllipticalArc, Arc, Line, Curve and Circle.
		/// For Ellipse only the center point is supported.</remarks>
		public PT EndPoint(Line line) {
			return Map<PT>(Map<SketchLine>(line).EndPoint);
		}
		/// <summary>
		/// Retrieves the initial, final or center points of sketch entities.
		/// </summary>
		/// <remarks>Supported entities are EllipticalArc, Arc, Line, Curve and Circle.
		/// For Ellipse only the center point is supported.</remarks>
		public PT EndPoint(Curve spline) {
			return Map<PT>(Map<SketchSpline>(spline).EndPoint);
		}

		/// <summary>
		/// Retrieves the initial, final or center points of sketch entities.
		/// </summary>
		/// <remarks>Supported entities are EllipticalArc, Arc, Line, Curve and Circle.
		/// For Ellipse only the center point is supported.</remarks>
		public PT CenterPoint(Circle circle) {
			return Map<PT>(Map<SketchCircle>(circle).Center);
		}
		/// <summary>
		/// Retrieves the initial, final or center points of sketch entities.
		/// </summary>
		/// <remarks>Supported entities are EllipticalArc, Arc, Line, Curve and Circle.
		/// For Ellipse only the center point is supported.</remarks>
		public PT CenterPoint(Arc arc) {
			return Map<PT>(Map<SketchArc>(arc).Center);
		}
		/// <summary>
		/// Retrieves the initial, final or center points of sketch entities.
		/// </summary>
		/// <remarks>Supported entities are EllipticalArc, Arc, Line, Curve and Circle.
		/// For Ellipse only the center point is supported.</remarks>
		public PT CenterPoint(Ellipse ellipse) {
			return Map<PT>(Map<SketchEllipse>(ellipse).Center);
		}

		/// <summary>
		/// Will return an array of points defining the position of entity.
		/// </summary>
		/// <param name="entity">Sketch entity.</param>
		/// <returns>The list of the nodes defining the entity.</returns>
		public PT[] GetPoints(Entity entity) {
			return GetSketchCurve(entity).Vertices.Select(Map<PT>).ToArray();
		}
		#endregion

		#region Move
		/// <summary>
		/// Moves Point to specified position.
		/// </summary>
		/// <param name="p">Eyeshot Point.</param>
		/// <param name="newLocation">New location.</param>
		public void Move(PT p, Point3D newLocation) {
			p.Position = newLocation;
			// Both the display point and the solver point must move together, or the next solve
			// snaps the point back.
			Map<SketchPoint>(p).Position = newLocation;
		}
		#endregion

		#region InternalOverlayDraw
		public void DrawOverlay(Workspace.DrawSceneParams data)
		{
			// Fill is drawn only when region conversion is on and both flags are set, which
			// implies cachedPolylines and cachedTriangles are filled.
			if (convertRegions && internalFlag && solvedWithoutRedundancy)
			{
				DrawTriangles(data);
			}
		}

		/// <summary>
		/// Draws solid filled Z axis oriented overlay.
		/// </summary>
		private void DrawTriangles(Workspace.DrawSceneParams data)
		{
			blendStateType currentBlendState = data.RenderContext.CurrentBlendState;
			Color currentWireColor = data.RenderContext.CurrentWireColor;
			// Blending and wire color are saved and restored so later overlay drawing keeps its
			// own state.
			data.RenderContext.SetState(blendStateType.Blend);
			data.RenderContext.SetColorWireframe(FilledRegionColor, false);
			for (int i = 0; i < cachedPolylines.Count; i++)
			{
				Point3D[] worldPoints = cachedPolylines[i];
				Point3D[] screenPoints = new Point3D[worldPoints.Length];
				for (int j = 0; j < worldPoints.Length; j++)
				{
					// Points go to screen space because the overlay is drawn in screen
					// coordinates; each triangle index list matches its own polyline.
					screenPoints[j] = data.Workspace.WorldToScreen(worldPoints[j]);
				}
				data.RenderContext.DrawTrianglesPlanar(screenPoints, cachedTriangles[i], SketchPlane.AxisZ);
			}
			data.RenderContext.SetState(currentBlendState);
			data.RenderContext.SetColorWireframe(currentWireColor, false);
		}

		#endregion

		#region Solver callback

		private void RebuildSketch() {
			// A new animation controller is made for the rebuilt sketch because the old one was
			// built on the earlier sketch state.
			animationState = new AnimationController(SketchEntity.Sketch);
			foreach (SketchCurve sketchCurve in SketchEntity.Sketch.Entities) {
				Entity entity = SketchEntity.ConvertSingleCurve(sketchCurve, true);
				SketchEntity.SetAttributes(SketchEntity, entity, sketchCurve);
				AddSketchEntity(sketchCurve, entity, design.Entities);
			}
			foreach (Constraint constraint in SketchEntity.Sketch.Constraints) {
				CreateVisualConstraint(constraint, design.Entities);
			}
		}

		#endregion

		private double GetLabelHeight() {
			// Label height is twice the text height.
			return 2.0 * TextHeight;
		}
	}
}
