/*
 * Holds a rotation as a two-dimensional array of doubles and converts itself to a surrogate for
 * serialization.
 */
using System;
using devDept.Serialization;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Eyeshot.Translators;
using Array = System.Array;

namespace devDept.Eyeshot.Fem
{
	/// <summary>
	/// Used to apply a rotation.
	/// </summary>
	[Serializable()]
	public class Rotation
	{
		double[,] matrix;
		protected internal Rotation(double[,] matrix)
		{
			Matrix = matrix;
		}

		public double[,] Matrix
		{
			get { return matrix; }
			// Stores the array reference as given, with no size or null check.
			set { matrix = value; }
		}

		public virtual FemRotationSurrogate ConvertToSurrogate()
		{
			return new FemRotationSurrogate(this);
		}
	}
}
