using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	/// <summary>
	/// A named line type: a pattern of pen-down (positive), pen-up (negative) and dot (zero) lengths.
	/// </summary>
	[Serializable]
	public class LinePattern : devDept.Graphics.IKeyedCollectionItem<LinePattern>, ICloneable
	{
		public LinePattern(string name, float[] pattern, string description)
		{
			Name = name;
			Pattern = pattern;
			Description = description;
		}

		/// <summary>Gets or sets the name, the key of the pattern in its collection.</summary>
		public string Name { get; set; }

		public string GetKey()
		{
			return Name;
		}

		/// <summary>Gets or sets the successive pen-down, pen-up and dot lengths; empty or null for a continuous line.</summary>
		public float[] Pattern { get; set; }

		/// <summary>Gets or sets the description.</summary>
		public string Description { get; set; }

		/// <summary>Deep copy of the current object.</summary>
		public virtual object Clone()
		{
			return new LinePattern(Name, Pattern == null ? null : (float[])Pattern.Clone(), Description);
		}

		/// <summary>
		/// Tells whether <paramref name="pattern"/> can be drawn, and gives its total length (the sum of
		/// the absolute values). An empty pattern is accepted only when <paramref name="allowEmpty"/> is true;
		/// a non-empty pattern needs finite values and a length above zero.
		/// </summary>
		public static bool CheckPattern(float[] pattern, bool allowEmpty, out float length)
		{
			length = 0;
			if (pattern == null || pattern.Length == 0)
				return allowEmpty;

			foreach (float v in pattern)
			{
				if (float.IsNaN(v) || float.IsInfinity(v))
					return false;
				length += Math.Abs(v);
			}
			return length > 0;
		}

		/// <summary>
		/// Walks <paramref name="segment"/> from P0 to P1 along <paramref name="pattern"/> (its lengths times
		/// <paramref name="scale"/>) and gives the pen-down pieces; dots are zero-length pieces. The walk starts
		/// at pattern element <paramref name="ipen"/>, of which <paramref name="pos"/> is already used, and both
		/// are left where the walk stopped, so a next call continues the pattern.
		/// </summary>
		public static void GetPenDowns(Segment3D segment, float[] pattern, double scale, out Segment3D[] penDowns, ref int ipen, ref double pos)
		{
			float total;
			if (!CheckPattern(pattern, false, out total) || total * scale <= 0)
			{
				penDowns = new[] { segment };
				return;
			}

			List<Segment3D> pieces = new List<Segment3D>();
			double len = segment.Length;
			double walked = 0;
			while (walked < len)
			{
				double elem = Math.Abs(pattern[ipen]) * scale;
				double step = Math.Min(elem - pos, len - walked);
				if (pattern[ipen] > 0 && step > 0)
					pieces.Add(new Segment3D(segment.PointAt(walked / len), segment.PointAt((walked + step) / len)));
				else if (pattern[ipen] == 0)
				{
					Point3D dot = segment.PointAt(walked / len);
					pieces.Add(new Segment3D(dot, new Point3D(dot.X, dot.Y, dot.Z)));
				}
				walked += step;
				pos += step;
				if (pos < elem)
					break;
				ipen = (ipen + 1) % pattern.Length;
				pos = 0;
			}
			penDowns = pieces.ToArray();
		}
	}
}
