using System;
using System.Collections.Generic;

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// Makes each constraint again with newCurve in the place of oldCurve, its other curves kept.
		/// Kinds that cannot be made again on other curves are left out of cloned.
		/// </summary>
		public static void ReplaceOldConstraints(ConstraintSolver.Constraint[] constraints, ConstraintSolver.SketchCurve newCurve, ConstraintSolver.SketchCurve oldCurve, out ConstraintSolver.Constraint[] cloned)
		{
			List<ConstraintSolver.Constraint> result = new List<ConstraintSolver.Constraint>();
			foreach (ConstraintSolver.Constraint constraint in constraints)
			{
				ConstraintSolver.Constraint copy = CloneConstraintOn(constraint, oldCurve, newCurve);
				if (copy != null)
					result.Add(copy);
			}
			cloned = result.ToArray();
		}

		/// <summary>
		/// Makes the constraint of a curve that was cut in two again on the piece that holds the
		/// constraint's other curves: the piece nearer to their points (first piece on a tie). Null
		/// when the constraint does not bind the old curve or cannot be made again.
		/// </summary>
		public static ConstraintSolver.Constraint CloneConstraintAtRightParameter(ConstraintSolver.Constraint constraint, Eyeshot.Entities.ICurve oldItem, Eyeshot.Entities.ICurve firstTrim, Eyeshot.Entities.ICurve secondTrim, ConstraintSolver.SketchCurve oldSketchItem, ConstraintSolver.SketchCurve firstSketchItem, ConstraintSolver.SketchCurve secondSketchItem)
		{
			if (Array.IndexOf(constraint.GetEntities(), oldSketchItem) < 0)
				return null;
			double toFirst = 0, toSecond = 0;
			foreach (ConstraintSolver.SketchCurve curve in constraint.GetEntities())
			{
				if (curve == oldSketchItem)
					continue;
				IEnumerable<ConstraintSolver.SketchPoint> points = curve is ConstraintSolver.SketchPoint point ? new[] { point } : curve.Vertices;
				foreach (ConstraintSolver.SketchPoint p in points)
				{
					toFirst += DistanceToCurve(firstTrim, p.Position);
					toSecond += DistanceToCurve(secondTrim, p.Position);
				}
			}
			return CloneConstraintOn(constraint, oldSketchItem, toSecond < toFirst ? secondSketchItem : firstSketchItem);
		}

		static double DistanceToCurve(Eyeshot.Entities.ICurve curve, Point3D point)
		{
			curve.ClosestPointTo(point, out double t);
			return curve.PointAt(t).DistanceTo(point);
		}

		static ConstraintSolver.Constraint CloneConstraintOn(ConstraintSolver.Constraint constraint, ConstraintSolver.SketchCurve oldCurve, ConstraintSolver.SketchCurve newCurve)
		{
			ConstraintSolver.SketchCurve[] curves = constraint.GetEntities();
			if (curves.Length == 0)
				return null;
			for (int i = 0; i < curves.Length; i++)
			{
				if (curves[i] == oldCurve)
					curves[i] = newCurve;
			}
			return constraint.CreateConstraint(curves[0], curves.Length > 1 ? curves[1] : null);
		}
	}
}
