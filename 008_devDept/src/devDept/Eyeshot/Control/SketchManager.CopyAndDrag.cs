/*
 * Keeps the dimension annotations of sketch constraints in step with the geometry after the sketch
 * plane is transformed, copies and pastes selected sketch entities, and runs a drag session. Copy
 * and paste share one DataForCopyAndPaste object. FillCopyData collects the selected entities
 * through CollectSketchEntities, and keeps only constraints whose entities were all collected,
 * storing each as indices into the entity key list. PasteEntities then adds the curves, shifts
 * them by editedEntityIndex times PasteOffset, rebuilds the constraints from those indices and
 * refreshes the dimensions. Dragging shares isDragging and trackedEntity: DragStart opens a
 * session, DragTo moves things only while it is open, and DragEnd closes it and saves a snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;
using Point = devDept.Eyeshot.Entities.Point;

namespace devDept.Eyeshot.Control
{
	public sealed partial class SketchManager: ISketchManager
	{
		/// <summary>Updates labels' anchors offset and entities dimensions after a transformation was applied to the plane containing the sketch</summary>
		/// <param name="transformation">The transformation matrix</param>
		private void RefreshConstraintDimensions(Transformation transformation)
		{
			// Dragging is read once, so every constraint below makes the same choice: dimension
			// lines are carried to the new plane and re-positioned only during a drag.
			bool wasDragging = this.Dragging;
			this.UpdateStackedLabels(transformation);

			// Each visual constraint is rebuilt according to its kind; kinds not matched below
			// only get the attribute update at the end of the loop.
			foreach(var vc in this.constraintVisualMap.SecondValues)
			{
				// Entities are matched by position (index 0, 1, 2) against the types each
				// constraint kind expects, so their order matters.
				var sketchEnts = vc.GetEntities();

				if(vc is AngleVisualConstraint)
				{
					AngularDim angle = vc.ConstraintDimension as AngularDim;
					// The old plane is kept so that, during a drag, DimLinePosition can be carried
					// from the old plane to the new one with Align3D.
					var oldDimPlane = angle.Plane;

					// ext lines for arc
					if(sketchEnts[0] is SketchArc arc)
					{
						var arcRot = Map<Arc>(arc);

						GetArcOrientation(arcRot, out Plane dimPlane,
							out Point3D extLine1, out Point3D extLine2);

						angle.Plane = dimPlane;
						angle.ExtLine1 = extLine1;
						angle.ExtLine2 = extLine2;

						angle.Height = TextHeight;
						angle.ArrowheadSize = TextHeight;

						if(wasDragging)
						{
							angle.DimLinePosition.TransformBy(new Align3D(oldDimPlane, dimPlane));
							SetDimensionPosition(angle, (ValueConstraint)vc.GConstraint);
						}
					}
					else if(sketchEnts[0] is SketchLine line1 && sketchEnts[1] is SketchLine line2)
					{
						var l1 = Map<Line>(line1);
						var l2 = Map<Line>(line2);

						// A temporary AngularDim is built only to work out the plane and extension
						// lines from the two lines; the existing dimension keeps its identity and
						// copies those values. The current arc midpoint and DimLinePosition serve
						// as placement hints.
						var new1 = new AngularDim(SketchPlane, l1, l2, angle.UnderlyingArc.MidPoint, angle.DimLinePosition, TextHeight);
						angle.Plane = new1.Plane;
						angle.ExtLine1 = new1.ExtLine1;
						angle.ExtLine2 = new1.ExtLine2;

						angle.Height = TextHeight;
						angle.ArrowheadSize = TextHeight;

						if(wasDragging)
						{
							angle.DimLinePosition.TransformBy(new Align3D(oldDimPlane, new1.Plane));
							SetDimensionPosition(angle, (ValueConstraint)vc.GConstraint);
						}
					}
					else if(sketchEnts[0] is SketchPoint p1 && sketchEnts[1] is SketchPoint p2 && sketchEnts[2] is SketchPoint p3)
					{
						// For three points, the dimension plane is centred on the middle point p2
						// with the sketch axes, and p1 and p3 give the two sides of the angle.
						var new1 = new AngularDim(new Plane(p2.Position, SketchPlane.AxisX, SketchPlane.AxisY), p1.Position, p3.Position, angle.UnderlyingArc.MidPoint, TextHeight);
						angle.Plane = new1.Plane;
						angle.ExtLine1 = new1.ExtLine1;
						angle.ExtLine2 = new1.ExtLine2;

						angle.Height = TextHeight;
						angle.ArrowheadSize = TextHeight;

						if(wasDragging)
						{
							angle.DimLinePosition.TransformBy(new Align3D(oldDimPlane, new1.Plane));
							SetDimensionPosition(angle, (ValueConstraint)vc.GConstraint);
						}
					}
					else
						throw new EyeshotException(DescribeConstraintType(vc));
				}

				else if(vc is DiameterVisualConstraint)
				{
					// radius arc
					if(sketchEnts[0] is SketchArc arc)
					{
						var arcRot = Map<Arc>(arc);

						var radial = vc.ConstraintDimension as RadialDim;
						var oldDimPlane = radial.Plane;
						// The plane is cloned before its origin is moved to the arc centre, so
						// SketchPlane itself keeps its origin.
						radial.Plane = SketchPlane.Clone() as Plane;
						radial.Plane.Origin = arcRot.Center;
						radial.Radius = arcRot.Radius;
						radial.Height = TextHeight;
						radial.ArrowheadSize = TextHeight;
						if(wasDragging)
						{
							radial.DimLinePosition.TransformBy(new Align3D(oldDimPlane, radial.Plane));
							SetDimensionPosition(radial, (ValueConstraint)vc.GConstraint);
						}
					}
					// radius circle
					else if(sketchEnts[0] is SketchCircle circle)
					{
						var circleRot = Map<Circle>(circle);

						DiametricDim diametric = vc.ConstraintDimension as DiametricDim;
						var oldDimPlane = diametric.Plane;
						diametric.Plane = SketchPlane.Clone() as Plane;
						diametric.Plane.Origin = circleRot.Center;
						diametric.Radius = circleRot.Radius;
						diametric.Height = TextHeight;
						diametric.ArrowheadSize = TextHeight;
						if(wasDragging)
						{
							diametric.DimLinePosition.TransformBy(new Align3D(oldDimPlane, diametric.Plane));
							SetDimensionPosition(diametric, (ValueConstraint)vc.GConstraint);
						}
					}
					else
						throw new EyeshotException(DescribeConstraintType(vc));
				}
				else if(vc is LengthVisualConstraint lvc)
				{
					// line length
					if(sketchEnts[0] is SketchLine line)
					{
						var lineRot = Map<Line>(line);

						var linearDim = vc.ConstraintDimension as LinearDim;
						var oldDimPlane = linearDim.Plane;
						Plane newDimPlane;

						// The dimension plane is derived from the mapped line; only ExtLine2 is
						// reassigned here.
						UtilityEx.GetDimensionPlaneFromSketchLine(SketchPlane, lineRot, out newDimPlane);
						linearDim.Plane = newDimPlane;

						linearDim.ExtLine2 = lineRot.EndPoint;

						linearDim.Height = TextHeight;
						linearDim.ArrowheadSize = TextHeight;
						if(wasDragging)
						{
							linearDim.DimLinePosition.TransformBy(new Align3D(oldDimPlane, newDimPlane));
							SetDimensionPosition(linearDim, (ValueConstraint)lvc.GConstraint);
						}
					}
					// arc length
					else if(sketchEnts[0] is SketchArc arc)
					{
						var arcRot = Map<Arc>(arc);

						AngularDim angle = vc.ConstraintDimension as AngularDim;
						var oldDimPlane = angle.Plane;

						// ext lines for arc
						GetArcOrientation(arcRot, out Plane dimPlane,
							out Point3D extLine1, out Point3D extLine2);

						// Arc length is drawn with an AngularDim, so the text is overridden with
						// the constraint's value; the label then shows the length rather than the
						// angle.
						angle.TextOverride = ((LengthConstraint)lvc.GConstraint).GetValue().ToString();

						angle.Plane = dimPlane;
						angle.ExtLine1 = extLine1;
						angle.ExtLine2 = extLine2;

						angle.Height = TextHeight;
						angle.ArrowheadSize = TextHeight;

						if(wasDragging)
						{
							angle.DimLinePosition.TransformBy(new Align3D(oldDimPlane, dimPlane));
							SetDimensionPosition(angle, (ValueConstraint)lvc.GConstraint);
						}
					}
					else
						throw new EyeshotException(DescribeConstraintType(vc));
				}
				else if(vc is LinesDistanceVisualConstraint)
				{
					var lengthConstr = vc.ConstraintDimension as LinearDim;
					var oldDimPlane = lengthConstr.Plane;

					if(!(sketchEnts[0] is SketchLine line1) || !(sketchEnts[1] is SketchLine line2))
						throw new EyeshotException(DescribeConstraintType(vc));

					// Only the plane and the second extension point are used; the first extension
					// output is discarded.
					CreateLineLineDimension(Map<Line>(line1), Map<Line>(line2), out Plane plane,
						out Point3D _, out Point3D extLine2);

					lengthConstr.Plane = plane;
					lengthConstr.ExtLine2 = extLine2;

					lengthConstr.Height = TextHeight;
					lengthConstr.ArrowheadSize = TextHeight;
					if(wasDragging)
					{
						lengthConstr.DimLinePosition.TransformBy(new Align3D(oldDimPlane, plane));
						SetDimensionPosition(lengthConstr, vc.GConstraint as ValueConstraint);
					}
				}
				else if(vc is PointLineDistanceVisualConstraint)
				{
					var lengthConstr = vc.ConstraintDimension as LinearDim;
					var oldDimPlane = lengthConstr.Plane;

					if(!(sketchEnts[0] is SketchPoint point) || !(sketchEnts[1] is SketchLine line))
						throw new EyeshotException(DescribeConstraintType(vc));

					CreateLinePointDimension(Map<Line>(line),
						Map<Point>(point).Position, out Plane plane, out Point3D _, out Point3D extLine2);

					lengthConstr.Plane = plane;
					lengthConstr.ExtLine2 = extLine2;

					lengthConstr.Height = TextHeight;
					lengthConstr.ArrowheadSize = TextHeight;
					if(wasDragging)
					{
						lengthConstr.DimLinePosition.TransformBy(new Align3D(oldDimPlane, plane));

						SetDimensionPosition(lengthConstr, vc.GConstraint as ValueConstraint);
					}
				}
				else if(vc is PointsDistanceVisualConstraint)
				{
					var lengthConstr = vc.ConstraintDimension as LinearDim;
					var oldDimPlane = lengthConstr.Plane;

					if(!(sketchEnts[0] is SketchPoint p1) || !(sketchEnts[1] is SketchPoint p2))
						throw new EyeshotException(DescribeConstraintType(vc));

					Plane plane;
					Point3D extLine2;

					// Horizontal and vertical point-distance constraints use an oriented
					// dimension; any other point-distance constraint is measured directly between
					// the two points.
					if(vc.GConstraint is HorizontalPointsDistanceConstraint)
						CreateOrientedDimension(Map<Point>(p1).Position, Map<Point>(p2).Position, out plane,
							out Point3D _, out extLine2, pointsDistanceOrientationType.Horizontal);
					else if(vc.GConstraint is VerticalPointsDistanceConstraint)
						CreateOrientedDimension(Map<Point>(p1).Position, Map<Point>(p2).Position, out plane,
							out Point3D _, out extLine2, pointsDistanceOrientationType.Vertical);
					else
						CreatePointDimension(Map<Point>(p1).Position, Map<Point>(p2).Position, out plane,
							out Point3D _, out extLine2);


					lengthConstr.Plane = plane;
					lengthConstr.ExtLine2 = extLine2;

					lengthConstr.Height = TextHeight;
					lengthConstr.ArrowheadSize = TextHeight;
					if(wasDragging)
					{
						lengthConstr.DimLinePosition.TransformBy(new Align3D(oldDimPlane, plane));
						SetDimensionPosition(lengthConstr, vc.GConstraint as ValueConstraint);
					}
				}
				else if(vc is ConcentricCirclesDistanceVisualConstraint)
				{
					var lengthConstr = vc.ConstraintDimension as LinearDim;
					var oldDimPlane = lengthConstr.Plane;


					if(!(sketchEnts[0] is SketchCircle c1) || !(sketchEnts[1] is SketchCircle c2))
						throw new EyeshotException(DescribeConstraintType(vc));

					CreateCircleDimension(Map<Circle>(c1), Map<Circle>(c2),
						out Plane plane, out Point3D _, out Point3D extLine2);

					lengthConstr.Plane = plane;
					lengthConstr.ExtLine2 = extLine2;

					lengthConstr.Height = TextHeight;
					lengthConstr.ArrowheadSize = TextHeight;
					if (wasDragging)
					{
						lengthConstr.DimLinePosition.TransformBy(new Align3D(oldDimPlane, plane));
						SetDimensionPosition(lengthConstr, vc.GConstraint as ValueConstraint);
					}
				}

				// Runs for every constraint that has a dimension, including kinds no branch above
				// matched.
				if (vc.ConstraintDimension != null)
				{
					SketchEntity.SetAttributes(SketchEntity, vc.ConstraintDimension, (ValueConstraint)vc.GConstraint);
				}
			}
		}

		/// <summary>
		/// Moves each stacked label's anchor by the transformation and counts how many earlier
		/// visible stacked labels share that anchor. Labels count as coincident when their squared
		/// distance is below 1e-12, a distance below 1e-6. Only labels earlier in viewport.Labels
		/// are compared, and those have already been transformed. For example, with three visible
		/// stacked labels on one anchor, the third gets two increments and the second gets one.
		/// </summary>
		private void UpdateStackedLabels(Transformation transformation)
		{
			for (int i = 0; i < viewport.Labels.Count; i++)
			{
				if (viewport.Labels[i] is StackedLabel sl)
				{
					sl.TransformAnchorPoint(transformation);

					sl.UpdateStackPow();
					for (int j = 0; j < i; j++)
					{
						Label label = viewport.Labels[j];
						StackedLabel sl1 = label as StackedLabel;
						if (sl1 != null && label.Visible)
						{
							if (Point3D.DistanceSquared(sl.AnchorPoint, sl1.AnchorPoint) < 1e-12)
							{
								sl.IncrementStackPow();
							}
						}
					}
				}
			}
		}

		/// <summary>Collects the entity and, recursively, the entities of its sketch vertices.</summary>
		/// <param name="e">The entity being processed.</param>
		/// <param name="data">Collection where to put the found entity.</param>
		private void CollectSketchEntities(Entity e, EntityList.DataForCopyAndPaste data)
		{
			// Stops the recursion when an entity was already collected, so vertices shared by
			// several curves are added once.
			if (data.SketchEntities.ContainsKey(e))
				return;

			// An entity with no sketch counterpart leaves sketchEntity null, so it is neither
			// added nor recursed into.
			if (sketch_curve_dictionary.TryGetBySecond(e, out var sketchEntity))
				data.SketchEntities.Add(e, sketchEntity);

			// Points are leaves; for a curve, the entities of its vertices are collected too, so a
			// copied curve brings its end points along.
			if(sketchEntity != null && !(e is Point))
				foreach (SketchPoint vertex in sketchEntity.Vertices)
				{
					var pEnt = GetEntity(vertex);
					CollectSketchEntities(pEnt, data);
				}
		}

		internal void FillCopyData(EntityList.DataForCopyAndPaste filler, HashSet<string> includeLayers,
			HashSet<string> excludeLayers, HashSet<string> includeGroups, HashSet<string> excludeGroups,
			HashSet<string> exceptionSet, bool removeEntitiesAfterwards)
		{
			// The snapshot is taken before anything is deleted.
			SaveSnapshot();
			// PasteEntities increments this before offsetting by editedEntityIndex × PasteOffset.
			// After a cut (-1), the first paste lands at offset 0, the original place. After a
			// copy (0), the first paste is shifted by one PasteOffset and the second by two.
			editedEntityIndex = removeEntitiesAfterwards ? -1 : 0; // the entities are moved at the same place

			// The count is captured once, and deletions wait until after the loop, so indices into
			// sketchBlock.Entities stay valid while iterating.
			var counter = sketchBlock.Entities.Count;

			var removedEntities = new List<Entity>();

			for (var i = 0; i < counter; i++)
			{
				var e = sketchBlock.Entities[i];

				// Points held by a PointFixedConstraint are not copied.
				if (e.Selected && IsSketchEntity(e) && !HasPointConstraints(e))
				{
					CollectSketchEntities(e, filler);
					EntityList.FillCollectionToCopy(e, includeLayers, excludeLayers, includeGroups,
						excludeGroups, exceptionSet);

					if (removeEntitiesAfterwards)
					{
						// A child curve whose parent curve is also selected is not queued for
						// deletion on its own.
						if(GetSketchCurve(e).ParentCurve == null || !GetEntity(GetSketchCurve(e)
							.ParentCurve).Selected)
							removedEntities.Add(e);
					}
				}
			}

			// additional checks
			var allDataEntities = filler.SketchEntities.Keys.ToList();
			foreach (var entityAndCurve in filler.SketchEntities)
			{
				var curve = entityAndCurve.Value;

				if (curve != null)
				{
					foreach (var cstr in curve.Constraints)
					{
						bool success = true;
						List<int> indicesForEntity = new List<int>();

						foreach(var entityForCurve in cstr.GetEntities())
						{
							// A constraint is kept only if every entity it references was
							// collected. For example, a constraint between a copied line and an
							// uncopied arc gets index -1 for the arc and is dropped.
							var ind = allDataEntities.IndexOf(GetEntity(entityForCurve));

							if (ind < 0)
							{
								success = false;
								break;
							}

							indicesForEntity.Add(ind);
						}

						// A constraint shared by several collected curves is met once per curve;
						// the ContainsKey check keeps a single entry.
						if (success && !filler.Constraints.ContainsKey(cstr))
							filler.Constraints.Add(cstr, indicesForEntity.ToArray());
					}
				}
			}

			// Deletion runs only after the copy data, constraints included, is complete.
			if(removeEntitiesAfterwards)
			{
				foreach(var ent in removedEntities)
				{
					DeleteEntity(ent);
				}

				UpdateAndInvalidate(false);
			}
		}

		/// <summary>Determines whether <c>e</c> is a <see cref="SketchPoint"/> of a Fixed constraint.</summary>
		bool HasPointConstraints(Entity e)
		{
			// "fixed" point
			var pt = GetSketchCurve(e) as SketchPoint;
			// Returns true only for a sketch point that is the target of a PointFixedConstraint in
			// the sketch; every other entity gives false.
			if (pt != null && SketchEntity.Sketch.Constraints.Any(cstr => cstr is PointFixedConstraint fixCstr && fixCstr.Point == pt))
				return true;

			return false;
		}

		/// <summary>
		/// Unit shift applied per paste, stored in defaultTextOffset.
		/// </summary>
		public Point2D PasteOffset
		{
			get { return defaultTextOffset;}
			set { defaultTextOffset = value; }
		}

		/// <summary>Adds the <see cref="SketchEntity" /> contained in <paramref name="setToPaste" /></summary>
		internal void PasteEntities(EntityList.DataForCopyAndPaste setToPaste)
		{
			// An empty set changes nothing, not even editedEntityIndex.
			if (setToPaste.SketchEntities.Count == 0)
				return;

			editedEntityIndex++;

			foreach (var kvp in setToPaste.SketchEntities)
			{
				// Only entries whose key is an ICurve are added as sketch curves here.
				if (kvp.Key is ICurve)
				{
					AddSketchCurve(kvp.Value, kvp.Key, design.Entities);
				}
			}

			// The copies are placed before their constraints are rebuilt.
			PlaceSketchCopies(setToPaste);

			// rebuild constraints
			var entityArr = setToPaste.SketchEntities.Keys.ToArray();
			foreach (var kvp in setToPaste.Constraints)
			{
				CreateConstraintFromPair(kvp, setToPaste, entityArr);
			}

			UpdateAndInvalidate(false);
			SaveSnapshot();
			// Dimensions are rebuilt against the current transformation after the snapshot is
			// saved.
			RefreshConstraintDimensions(design.CurrentTransformation);
		}

		private void PlaceSketchCopies(EntityList.DataForCopyAndPaste data)
		{
			// Starts a rigid transformation of all copied vertices from the origin, then moves
			// them together. For example, editedEntityIndex 2 and PasteOffset (5,5) translate them
			// by (10,10).
			animationState.ApplyRigidTransformationToVertices(Point2D.Origin,
				data.SketchEntities.Values.ToArray());

			animationState.TranslateBy(editedEntityIndex * PasteOffset);

			UpdateAndInvalidate(false);

			animationState.EnsureBezierKnotsConsistency();
		}

		/// <summary>Gets a value indicating whether this instance is dragging (<see cref="DragStart"/> was called, waiting for <see cref="DragEnd"/> or <see cref="DragTo"/>).</summary>
		/// <value><c>true</c> if dragging; otherwise, <c>false</c>.</value>
		public bool Dragging
		{
			get { return this.isDragging; }
		}

		private void SetDragging(bool value)
		{
			this.isDragging = value;
		}

		/// <summary>Starts a dragging for entities.</summary>
		/// <param name="start">Start location in local coordinates.</param>
		/// <param name="entities">Entities to be dragged.</param>
		public void DragStart(Point2D start, params Entity[] entities)
		{
			// Calling DragStart while already dragging ends the current drag instead of starting a
			// new one.
			if (Dragging)
			{
				DragEnd();
				return;
			}

			SaveSnapshot();

			Entity entity;

			if (entities.Length == 1)
			{
				entity = entities[0];

				// A single fixed entity does not start a drag.
				if (IsFixed(entity))
					return;
				var type = entity.GetType();
				// An entity whose type is exactly Circle, or any Dimension, is tracked for special
				// handling in DragTo rather than translated.
				if (typeof(Circle) == type || entity is Dimension)
				{
					SetDragging(true);
					trackedEntity = entities[0];
					return;
				}
			}

			// Only movable entities are dragged; if none remain, no drag starts, though the
			// snapshot has already been saved.
			var set = entities.Where(IsMovable).Select(GetSketchCurve).ToArray();

			if (set.Length != 0)
			{
				SetDragging(true);
				animationState.ApplyRigidTransformationToVertices(start, set);
			}
		}

		public void DragTo(Point2D to)
		{
			// Outside a drag, DragTo only resets the drag state through DragEnd.
			if (!Dragging)
			{
				DragEnd();
				return;
			}

			var circle = trackedEntity as Circle;
			if (circle != null)
			{
				var tag = Map<SketchCircle>(circle);
				// The radius becomes the distance from the centre to the pointer: with the centre
				// at (0,0) and the pointer at (3,4), the radius is 5.
				tag.Radius = tag.Center.PlanePosition.DistanceTo(to);
				return;
			}
			
			var dimension = trackedEntity as Dimension;
			if(dimension != null)
			{
				// The 2D pointer is lifted onto the sketch plane, then the dimension is positioned
				// according to its value constraint.
				dimension.DimLinePosition = SketchPlane.PointAt(to);
				var cstr = (ValueVisualConstraint)GetConstraint(dimension);
				SetDimensionPosition(dimension, (ValueConstraint)cstr.GConstraint);
				return;
			}

			// Otherwise, the vertices prepared in DragStart are moved by animationState.
			animationState.TranslateBy(to);
		}

		public void DragEnd()
		{
			// Without an active drag, only the state is cleared: no knot fixing, snapshot or
			// update happens.
			if (!Dragging)
			{
				SetDragging(false);
				trackedEntity = null;
				return;
			}

			SetDragging(false);
			trackedEntity = null;

			// Bezier knots are made consistent before the snapshot, so the saved state includes
			// that correction.
			animationState.EnsureBezierKnotsConsistency();

			SaveSnapshot();

			UpdateAndInvalidate(true);
		}

		private void RemoveSketchEntity(Entity e)
		{
			// Entities with no sketch counterpart are ignored.
			if (!sketch_curve_dictionary.TryGetBySecond(e, out var sketchEntity))
				return;

			// The curve's constraints are deleted while it is still mapped, then the mapping and
			// the drawn entity are removed.
			DeleteCurveConstraints(sketchEntity);

			sketch_curve_dictionary.RemoveByFirst(sketchEntity);
			design.Entities.Remove(e);
		}

		/// <summary>Deletes the specified entity.</summary>
		/// <param name="entity">The entity to delete.</param>
		/// <returns>true if the specified entity was found and deleted, otherwise false.</returns>
		public bool DeleteEntity(Entity entity)
		{
			return RemoveEntityAndDependents(entity, true);
		}
	}
}
