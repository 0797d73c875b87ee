using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Geometry.ConstraintSolver;
using Point = devDept.Eyeshot.Entities.Point;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Manages all the operations related to creating and editing a parametric sketch on a <see cref="SketchEntity"/>.
	/// </summary>
	public sealed partial class SketchManager : ISketchManager
	{
		/// <summary>Tells how this library was compiled.</summary>
		static class BuildInfo
		{
			internal static bool IsDebugBuild()
			{
#if DEBUG
				return true;
#else
				return false;
#endif
			}
		}

		#region Events

		public delegate void SketchCurveDeletedEventHandler(object source, SketchCurveDeletedEventArgs e);
		
		public class SketchCurveDeletedEventArgs : EventArgs
		{
			public SketchCurveDeletedEventArgs(SketchEntity sketchEntity, SketchCurve deletedSketchCurve)
			{
				SketchEntity = sketchEntity;
				DeletedSketchCurve = deletedSketchCurve;
			}

			public SketchEntity SketchEntity { get; private set; }
			public SketchCurve DeletedSketchCurve { get; private set; }
		}

		public delegate void SketchCurveLinkedEventHandler(object source, SketchCurveLinkedEventArgs e);
		
		public class SketchCurveLinkedEventArgs : EventArgs
		{
			public SketchCurveLinkedEventArgs(SketchEntity sketchEntity, SketchCurve addedSketchCurve)
			{
				SketchEntity = sketchEntity;
				AddedSketchCurve = addedSketchCurve;
			}

			public SketchEntity SketchEntity { get; private set; }
			public SketchCurve AddedSketchCurve { get; private set; }
		}

		public delegate void SolveEventHandler(object source, SolveEventArgs e);

		private sealed class IntersectionResult
		{
			public SketchCurve sketchCurve;
			public Point3D point;
		}
		#endregion

		public enum exitType
		{
			KeepChanges = 0,
			DiscardChanges = 1,
			DeleteSketch = 2,
		}

		public enum zoomFitType
		{
			Face = 0,
			Body = 1,
			Block = 2,
		}

		/// <summary>
		/// Collects, for each other visible curve, the points where it meets the given curve, and
		/// adds an entry only when at least one point is found. The dictionary must not already
		/// hold any of those curves, because Add throws on a duplicate key.
		/// </summary>
		private void CollectIntersections(Entity curve, SketchCurve newSketchCurve, Dictionary<Entity, Point3D[]> projectableItems, bool sketchOnly)
		{
			ICurve curveIcurve = curve as ICurve;

			List<Point3D> intersectionList;
			// With sketchOnly set, only visible non-construction sketch curves of this sketch are
			// scanned; otherwise every entity in the design is scanned. The curve itself and point
			// entities are always skipped.
			foreach (Entity e in sketchOnly ? Entities.ToList() : design.Entities.ToList())
			{
				if (e is ICurve && e != curve && !(e is Point))
				{
					if (sketchOnly && (!IsSketchEntity(e) || IsConstruction(e)))
						continue;

					if (e.IsVisible(design.Layers) == false)
						continue;

					ICurve iCurve = (ICurve)e;

					// Ellipses are left out of intersection searches except in debug builds.
					if (!BuildInfo.IsDebugBuild() && iCurve is devDept.Eyeshot.Entities.Ellipse)
						continue;

					intersectionList = new List<Point3D>();
					if (sketchOnly)
					{
						ISketchCurve tempItem = GetSketchCurve(e) as ISketchCurve;
						if (tempItem != null)
						{
							// An endpoint of the other curve that a PointOnConstraint already ties
							// to the new curve counts as a crossing even when the numeric
							// intersection misses it.
							if (SketchEntity.Sketch.Constraints.Any(x => (x is PointOnConstraint) && ((PointOnConstraint)x).Point == tempItem.StartPoint && ((PointOnConstraint)x).Curve == newSketchCurve))
							{
								intersectionList.Add(iCurve.StartPoint);
							}

							if (SketchEntity.Sketch.Constraints.Any(x => (x is PointOnConstraint) && ((PointOnConstraint)x).Point == tempItem.EndPoint && ((PointOnConstraint)x).Curve == newSketchCurve))
							{
								intersectionList.Add(iCurve.EndPoint);
							}
						}
					}

					Point3D[] intersections = curveIcurve.IntersectWith(iCurve, 0, true);

					// Crossings at the new curve's own start or end are dropped, so its joints are
					// not reported as intersections.
					if (sketchOnly && newSketchCurve is ISketchCurve)
						intersections = intersections.Where(pt => (pt != curveIcurve.StartPoint && pt != curveIcurve.EndPoint)).ToArray();

					if (intersections.Length > 0)
					{
						foreach (Point3D p in intersections)
						{
							// Points that fail IsValid are discarded.
							if (p.IsValid())
							{
								if (!sketchOnly || (!(newSketchCurve is ISketchCurve) || (!p.Equals(curveIcurve.StartPoint) && !p.Equals(curveIcurve.EndPoint))))
								{
									intersectionList.Add(p);
								}
							}
						}
					}

					if (intersectionList.Count > 0)
					{
						projectableItems.Add(e, intersectionList.ToArray());
					}
				}
			}
		}

		/// <summary>
		/// Converts a <see cref="SketchPoint"/> object to a <see cref="Point"/>.
		/// </summary>
		/// <param name="point">The <see cref="SketchPoint"/> object to be converted.</param>
		private Point GetPointEntity(SketchPoint point)
		{
			return CreatePoint(point, design.Entities);
		}

		/// <summary>
		/// Converts a <see cref="Point2D"/> on the sketch plane to a <see cref="Point3D"/> on the world plane.
		/// </summary>
		/// <param name="point">The local point onto the sketch plane.</param>
		private Point3D ToPoint3D(Point2D point)
		{
			return SketchPlane.PointAt(point);
		}

		/// <summary>
		/// Converts a <see cref="Point4D"/> in world space to a <see cref="Point2D"/> on the sketch plane.
		/// </summary>
		/// <param name="point">The 3D point onto the world plane.</param>
		private Point2D ToPoint2D(Point4D point)
		{
			return SketchPlane.Project(point);
		}

		/// <summary>
		/// Determines whether a specified <see cref="Entity"/> can be moved.
		/// </summary>
		/// <param name="e">The item to check.</param>
		private bool IsMovable(Entity e)
		{
			return IsSketchEntity(e) && !IsFixed(e);
		}
	}

	#region SolveEventArgs
	/// <summary>
	/// Carries a solver outcome; Dragging tells whether the solve ran during an interactive drag.
	/// </summary>
	public class SolveEventArgs : EventArgs
	{
		public solveFailureType Result;
		public bool OverConstrained;
		public bool Dragging;

		public SolveEventArgs(solveFailureType result, bool overConstrained, bool dragging)
		{
			Result = result;
			OverConstrained = overConstrained;
			Dragging = dragging;
		}
	}
	#endregion
}
