using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
	public partial class Curve
	{
		/// <summary>
		/// Removes, at the beginning and at the end, the control points where the control polygon
		/// folds back on itself: the second point of each end is dropped while the polygon turns
		/// there by more than maxTurn radians (a turn of pi reverses it).
		/// </summary>
		internal void RemoveStartEndFoldedControlPoints(double maxTurn)
		{
			// The end is cleaned first, so the indices scanned at the start are not shifted.
			while (acdr.Length > 2 && TurnAt(acdr.Length - 2) > maxTurn)
				RemoveControlPoint(acdr.Length - 2);

			while (acdr.Length > 2 && TurnAt(1) > maxTurn)
				RemoveControlPoint(1);
		}

		/// <summary>Angle between the control polygon legs entering and leaving control point i.</summary>
		private double TurnAt(int i)
		{
			Vector3D before = new Vector3D(acdr[i - 1].Euclid, acdr[i].Euclid);
			Vector3D after = new Vector3D(acdr[i].Euclid, acdr[i + 1].Euclid);
			if (before.IsZero || after.IsZero)
				return 0;
			return Vector3D.AngleBetween(before, after);
		}
	}
}
