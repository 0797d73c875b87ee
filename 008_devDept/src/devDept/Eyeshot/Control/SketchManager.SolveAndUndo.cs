using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Control
{
   public sealed partial class SketchManager : ISketchManager
   {
      private void CreateOrientedDimension(Point3D p, Point3D linePt, out Plane plane, out Point3D vector, out Point3D vector2, pointsDistanceOrientationType orientation)
      {
         var vecX = SketchPlane.AxisX;
         if (orientation == pointsDistanceOrientationType.Vertical)
         {
            vecX = SketchPlane.AxisY;
         }
         // The label is offset from the midpoint along Z cross the measuring axis. For horizontal,
         // with axes X=(1,0,0) and Z=(0,0,1), the offset direction is (0,1,0).
         var dimension = new LinearDim(new Plane(p, vecX, Vector3D.Cross(SketchPlane.AxisZ, vecX)), p, linePt, Point3D.MidPoint(p, linePt) + GetLabelHeight() * Vector3D.Cross(SketchPlane.AxisZ, vecX), TextHeight);
         plane = dimension.Plane;
         vector = dimension.ExtLine1;
         vector2 = dimension.ExtLine2;
      }

      /// <summary>
      /// Creates extension lines for a more advanced <see cref="LinearDim"/> constraint.
      /// <param name="p1">Point to attach constraint to.</param>
      /// <param name="p2">Point to attach constraint to.</param>
      /// <param name="plane">Plane for the dimension.</param>
      /// <param name="startPt">Start point for the dimension's first extension line.</param>
      /// <param name="endPt">End point for the dimension's second extension line.</param>
      /// </summary>
      private void CreatePointDimension(Point3D p1, Point3D p2, out Plane plane, out Point3D startPt, out Point3D endPt)
      {
         var vec = new Vector3D(p1, p2);
         var origin = p1;
         vec.Normalize();
         // When the line faces the same way as the sketch normal, the direction is flipped and the
         // plane origin moves to p2, which puts the label on the other side.
         if (UtilityEx.TestIfLinesNormalAreFacingTheSameDirection(SketchPlane, new Line(p1, p2)))
         {
            vec *= -1;
            origin = p2;
         }
         var dimension = new LinearDim(new Plane(origin, vec, Vector3D.Cross(SketchPlane.AxisZ, vec)), p1, p2, Point3D.MidPoint(p1, p2) + GetLabelHeight() * Vector3D.Cross(SketchPlane.AxisZ, vec), TextHeight);
         plane = dimension.Plane;
         startPt = dimension.ExtLine1;
         endPt = dimension.ExtLine2;
      }

      /// <summary>
      /// Creates extension lines for a more advanced <see cref="LinearDim"/> constraint.
      /// <param name="line">Point to attach constraint to.</param>
      /// <param name="pt">Point to attach constraint to.</param>
      /// <param name="plane">Plane for the dimension.</param>
      /// <param name="startPt">Start point for the first extension line.</param>
      /// <param name="endPt">End point for the second extension line.</param>
      /// </summary>
      private void CreateLinePointDimension(Line line, Point3D pt, out Plane plane, out Point3D startPt, out Point3D endPt)
      {
         double pline;
         // Measures the perpendicular distance: pt is projected to its foot on the line, and the
         // dimension spans pt to that foot.
         line.Project(pt, out pline);
         var ptOnLine = line.PointAt(pline);
         CreatePointDimension(pt, ptOnLine, out plane, out startPt, out endPt);
      }

      /// <summary>
      /// Creates extension lines for a more advanced <see cref="LinearDim"/> constraint.
      /// <param name="line">Line to attach on constraint to.</param>
      /// <param name="ptLine">Line to attach second constraint to.</param>
      /// <param name="plane">Plane for the dimension.</param>
      /// <param name="startPt">Start point for the first extension line.</param>
      /// <param name="endPt">End point for the second extension line.</param>
      /// </summary>
      private void CreateLineLineDimension(Line line, Line ptLine, out Plane plane, out Point3D startPt, out Point3D endPt)
      {
         // Only the start point of the first line is projected onto the second, so the result is
         // the true spacing only when the lines are parallel.
         CreateLinePointDimension(ptLine, line.StartPoint, out plane, out startPt, out endPt);
      }

      /// <summary>
      /// Creates extension lines for a more advanced <see cref="LinearDim"/> constraint.
      /// <param name="crcl1">Circle to attach on constraint to.</param>
      /// <param name="crcl2">Circle to attach on constraint to.</param>
      /// <param name="plane">Plane for the dimension.</param>
      /// <param name="startPt">Start point for the first extension line.</param>
      /// <param name="endPt">End point for the second extension line.</param>
      /// </summary>
      private void CreateCircleDimension(Circle crcl1, Circle crcl2, out Plane plane, out Point3D startPt, out Point3D endPt)
      {
         var crcl = crcl1;
         double param;
         // Starts from the point at the middle of the first circle's domain and projects it onto
         // the second circle to find the matching point.
         var startVect = crcl.PointAt(crcl.Domain.Mid);
         crcl2.Project(startVect, out param);
         var endPt2 = crcl2.PointAt(param);
         var vec = new Vector3D(startVect, endPt2);
         vec.Normalize();
         var dimension = new LinearDim(new Plane(startVect, vec, Vector3D.Cross(SketchPlane.AxisZ, vec)), startVect, endPt2, Point3D.MidPoint(startVect, endPt2) + GetLabelHeight() * Vector3D.Cross(SketchPlane.AxisZ, vec), TextHeight);
         plane = dimension.Plane;
         startPt = dimension.ExtLine1;
         endPt = dimension.ExtLine2;
      }

      /// <summary>
      /// Gets the visual constraint associated to a constraint entity.
      /// </summary>
      /// <param name="ent">DimensionBase of the constraint we are searching</param>
      /// <returns>VisualConstraint that the entity belongs to.</returns>
      public VisualConstraint GetConstraint(Entity ent)
      {
         foreach (var constraint in constraintVisualMap.SecondValues)
         {
            // Matches by reference, so only the dimension instance stored in a visual constraint
            // is found.
            if ((constraint.ConstraintDimension != null) && (ent == constraint.ConstraintDimension))
               return constraint;
         }

         return null;
      }

      /// <summary>
      /// Gets the visual constraint associated to a gconstraint.
      /// </summary>
      /// <param name="constraint">Gconstraint we are searching</param>
      /// <returns>VisualConstraint that the constraint belongs to.</returns>
      public VisualConstraint GetVisualConstraint(Constraint constraint)
      {
         if (!Editing)
            return null;

         // Checking membership first avoids scanning the visual constraints for constraints that
         // belong to another sketch.
         if (SketchEntity.Constraints.Contains(constraint))
         {
            foreach (var visCons in Constraints)
            {
               if (visCons.GConstraint == constraint)
                  return visCons;
            }
         }

         return null;
      }

      /// <summary>
      /// Gets parent <see cref="Entity"/> given a point.
      /// </summary>
      /// <param name="point">The point for which retrieve the parent entity.</param>
      /// <returns>Parent entity.</returns>
      public Entity GetParentEntity(Point point)
      {
         var sketchPoint = GetSketchCurve(point);
         // A point without a parent curve is standalone, so it has no owning entity to return.
         if (sketchPoint.ParentCurve == null)
            return null;
         return GetEntity(sketchPoint.ParentCurve);
      }

      /// <summary>
      /// Gets list of entities constrained by the constraint.
      /// </summary>
      /// <param name="visualConstraint">A <see cref="VisualConstraint"/> of which to retrieve the constrained entities.</param>
      /// <returns>List of Entities constrained by the current constraint.</returns>
      public IEnumerable<Entity> GetConstrained(VisualConstraint visualConstraint)
      {
         return visualConstraint.GConstraint.GetEntities().Select(GetEntity);
      }

      /// <summary>
      /// Gets all constraints using the entity.
      /// </summary>
      /// <param name="entity">The entity for which getting the constraints</param>
      /// <returns>List of <see cref="Constraint"/> that use the entity</returns>
      public Constraint[] GetAllConstraintsFromEntity(Entity entity)
      {
         if (!IsSketchEntity(entity))
            return null;
         // Returns null rather than an empty array when the entity is not part of the sketch.
         return GetSketchCurve(entity).Constraints.ToArray();
      }

      /// <summary>
      /// Updates the entities of the sketch and invalidates the Viewport if any change occurred.
      /// </summary>
      /// <param name="force"></param>
      public void UpdateAndInvalidate(bool force = false)
      {
         if (needsUpdate || force)
         {
            // needsUpdate is cleared even when solving fails, so a failed update is not retried
            // until something sets it again or force is passed.
            if (Solve())
            {
               RefreshEntities();

               // A forced update outside a drag records a snapshot in addition to any that Solve
               // may already have taken.
               if (!Dragging && force)
               {
                  SaveSnapshot();
               }

               design.Entities.Regen();
               // Regions are rebuilt after Regen so that the faces are built from the refreshed
               // sketch.
               TryRebuildRegions();
               design.Invalidate();
            }
            needsUpdate = false;
         }
      }

      private void RebuildRegions()
      {
         // Regions are skipped while dragging to avoid retriangulating on every move; the cached
         // data from before the drag stays in place.
         if (!convertRegions || SketchEntity == null || Dragging)
            return;

         var tracedEntities = SketchEntity.ConvertToRegions();

         if (tracedEntities != null && tracedEntities.Length > 0)
         {
            cachedPolylines = new List<Point3D[]>();
            cachedTriangles = new List<IndexTriangle[]>();
            foreach (var face in tracedEntities)
            {
               if (face == null || !face.IsValid())
                  continue;
               // Faces are moved into the current view transformation so that the cached triangles
               // line up with the transformed sketch entities.
               if (design.CurrentTransformation != null)
                  face.TransformBy(design.CurrentTransformation);
               face.Regen(design.Document.GetVisualRefinement());
               cachedTriangles.Add(face.Triangles);
               cachedPolylines.Add(face.Vertices);
            }
            // Faces that are null or invalid are skipped, so this can be false even when tracing
            // returned faces.
            internalFlag = cachedPolylines.Count > 0;
         }
         else
         {
            cachedPolylines = null;
            cachedTriangles = null;
            internalFlag = false;
         }
      }

      /// <summary>
      /// Solves the avaiable constraints.
      /// </summary>
      /// <returns>True if the Solve has been successfull; otherwise false.</returns>
      /// <remarks>Autmatically called every time an entity is created and when is called regen method.</remarks>
      public bool Solve()
      {
         solveFailureType solveResult;
         if (TrySolve(out solveResult))
         {
            // This flag is set only for a full success with no redundant constraints; a partial
            // result that is not Failure still returns true below.
            solvedWithoutRedundancy = solveResult == solveFailureType.Success && SketchEntity.Sketch.GetRedundantConstraints().Count() == 0;

            if (solveResult == solveFailureType.Failure)
            {
               return false;
            }

            if (!Dragging)
            {
               // A snapshot is taken when the degrees of freedom change or redundancy exists, and
               // never during a drag, so one drag adds no intermediate history entries.
               if (SketchEntity.Sketch.DOF() != lastDof || SketchEntity.Sketch.GetRedundantConstraints().Any())
               {
                  SaveSnapshot();
                  lastDof = SketchEntity.Sketch.DOF();
               }
            }

            RaiseSystemSolved(solveResult);

            return true;
         }
         RaiseSystemSolved(solveResult);
         return false;
      }

      private void TryRebuildRegions()
      {
         try
         {
            RebuildRegions();
         }
         catch (Exception)
         {
            // ignored
         }
      }

      private bool TrySolve(out solveFailureType result)
      {
         result = solveFailureType.Failure;

         try
         {
            result = SketchEntity.Sketch.Solve();

            // Any result other than Failure, including partial solutions, counts as a usable
            // solve.
            return result != solveFailureType.Failure;
         }
         catch (Exception)
         {
            return false;
         }
      }

      /// <summary>
      /// Clears the undo and redo stack
      /// </summary>
      public void ClearHistory()
      {
         streamPool.Dispose();
         // Disposing and recreating the pool drops both undo and redo history, with room for 100
         // buffered snapshots.
         streamPool = new BufferedStreamPool<Stream>(100);
      }

      /// <summary>
      /// Takes the most recent version of the sketch and stores it in the stack.
      /// </summary>
      private void SaveSnapshot()
      {
         streamPool.Write(interactionState.SerializeSketch(SketchEntity.Sketch));
      }

      /// <summary>
      /// Copy the buffered curversion stored in the provided <see cref="Stream"/> to the current sketch.
      /// </summary>
      /// <param name="stream">Stream containing the desired version of this sketch.</param>
      private void RestoreSketch(Stream stream)
      {
         // A non-null empty stream leaves the current sketch untouched, because clearing first
         // would lose it with nothing to replace it.
         if (stream != null && stream.Length == 0)
            return;
         // Entities and visual maps are cleared before the new sketch is assigned, because the
         // maps still refer to curves of the old sketch.
         ClearSketchEntities();
         SketchEntity.Sketch = interactionState.DeserializeSketch(stream);

         RebuildSketch();
         // The result is ignored, so a restored sketch that fails to solve is still displayed.
         TrySolve(out var solveResult);

         design.Entities.Regen();
         design.Invalidate();
      }

      /// <summary>
      /// Removes all sketch entities from the scene.
      /// </summary>
      private void ClearSketchEntities()
      {
         // Remove all curves and constraints.
         sketch_curve_dictionary.Clear();
         constraintVisualMap.Clear();
         SketchEntity.Sketch.ClearAll();

         // Remove entities.
         design.Entities.RemoveRange(counter, design.Entities.Count - counter);
      }

      /// <summary>
      /// Restores the most recent sketch version.
      /// </summary>
      public void Undo()
      {
         if (!UndoReady)
            return;

         // Drops the current snapshot, then restores the one below it, so the history must hold at
         // least two snapshots for ReadPrevious to yield an earlier state.
         streamPool.StepBack();
         RestoreSketch(streamPool.ReadPrevious());

         TryRebuildRegions();
         RefreshEntities();

         design.Entities.Regen();

         if (editedEntityIndex >= 0)
            editedEntityIndex--;
      }

      /// <summary>
      /// Reverts a previous Undo operation to restore the most recently undone sketch version.
      /// </summary>
      public void Redo()
      {
         if (!RedoReady)
         {
            // Unlike Undo, which returns silently when nothing is available, Redo throws, so
            // callers should check RedoReady first.
            throw new EyeshotException(ResourceStrings.GetString(984984878));
         }

         // Moves forward to a previously undone snapshot; ReadPrevious then returns that snapshot, which
         // is the one restored.
         streamPool.StepForward();
         RestoreSketch(streamPool.ReadPrevious());

         TryRebuildRegions();
         RefreshEntities();
         design.Entities.Regen();
      }

      /// <summary>
      /// Spesifies whether the redo stack should be cleared on the next write operation instead of moving to a different redo state.
      /// </summary>
      public void ResetRedoCount()
      {
         streamPool.ResetFilled();
      }

      /// <summary>
      /// Determines whether an undo operation is currently available.
      /// </summary>
      public bool UndoReady { get { return streamPool.HasOffset(); } }

      /// <summary>
      /// Determines whether a redo operation is currently available.
      /// </summary>
      public bool RedoReady { get { return streamPool.HasItems(); } }

      private void RefreshEntities()
      {
         SyncSketchCurves();
         RefreshConstraintDimensions(design.CurrentTransformation);

         for (var i = 0; i < design.Entities.Count; i++)
         {
            var curEnt = design.Entities[i];
            // Uses a strict comparison, so the entity at index counter itself is not marked for
            // regeneration; only entities after it are.
            if (i > counter)
               curEnt.RegenMode = regenType.RegenAndCompile;
         }
      }

      /// <summary>
      /// Updates the SketchEntity with the sketch curves of the Gsketch
      /// </summary>
      private void SyncSketchCurves()
      {
         foreach (var curve in SketchEntity.Sketch.Entities)
         {
            Entity ent;
            // The lookup result is not checked, so every solver curve is expected to have a mapped
            // entity here.
            sketch_curve_dictionary.TryGetByFirst(curve, out ent);
            SketchEntity.SetAttributes(SketchEntity, ent, curve);
            curve.Synch((ICurve) ent, SketchPlane);
            ent.RegenMode = regenType.RegenAndCompile;
         }
      }
   }
}
