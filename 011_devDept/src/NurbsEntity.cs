using System;
using System.Collections.Generic;
using devDept.Geometry;

/// <summary>
/// The IGES rational B-spline surface (entity 128) on this part's Entity2, as 028's RationalBSplineSurface writes
/// and reads it: upper indices, degrees, closure and form flags, both knot vectors, the weights, the Euclidean control
/// points (U varying fastest) and the parameter ranges. Its directory label is left blank, as the label text of this
/// entity is not among the declared lookups.
/// </summary>
internal sealed class NurbsEntity : Entity2
{
	private double[] uKnots;
	private double[] vKnots;
	private int uDegree;
	private int vDegree;
	private Point4D[,] controlPoints;
	private bool closedInU;
	private bool closedInV;
	private int polynomialForm;
	private bool periodicInU;
	private bool periodicInV;
	private double uMin;
	private double uMax;
	private double vMin;
	private double vMax;

	/// <summary>
	/// The parameter ranges default to the first and last knots, so each knot array must hold at least one value.
	/// </summary>
	public NurbsEntity(int uDegree, double[] uKnots, int vDegree, double[] vKnots, Point4D[,] controlPoints, string layerName) : base(StringResources.GetString(923234295), false, layerName, System.Drawing.Color.Black)
	{
		this.uKnots = uKnots;
		this.vKnots = vKnots;
		this.uDegree = uDegree;
		this.vDegree = vDegree;
		this.controlPoints = controlPoints;
		uMin = uKnots[0];
		uMax = uKnots[uKnots.Length - 1];
		vMin = vKnots[0];
		vMax = vKnots[vKnots.Length - 1];
		isFlagged = 128;
	}

	public NurbsEntity(int code, int layer, int colorIndex, int lineWeight, bool visible, bool locked, int groupId) : base(code, layer, colorIndex, lineWeight, visible, locked, groupId)
	{
	}

	public override void WriteFlagEntry(Dictionary<string, int> table)
	{
		base.WriteFlagEntry(table);
		// Upper indices are written, so a 4x3 control net writes 3 and 2.
		AppendNumber(controlPoints.GetLength(0) - 1, ',');
		AppendNumber(controlPoints.GetLength(1) - 1, ',');
		AppendNumber(uDegree, ',');
		AppendNumber(vDegree, ',');
		AppendFlag(closedInU, ',');
		AppendFlag(closedInV, ',');
		// Rational form, not periodic in either direction.
		AppendNumber(0, ',');
		AppendNumber(0, ',');
		AppendNumber(0, ',');
		for (int i = 0; i < uKnots.Length; i++)
			AppendFloat(uKnots[i], ',');
		for (int i = 0; i < vKnots.Length; i++)
			AppendFloat(vKnots[i], ',');
		for (int j = 0; j < controlPoints.GetLength(1); j++)
			for (int i = 0; i < controlPoints.GetLength(0); i++)
				AppendFloat(controlPoints[i, j].W, ',');
		for (int j = 0; j < controlPoints.GetLength(1); j++)
		{
			for (int i = 0; i < controlPoints.GetLength(0); i++)
			{
				// Points are held weighted; the record stores them divided back to Euclidean values.
				Point3D point = controlPoints[i, j].Euclid;
				AppendFloat(point.X, ',');
				AppendFloat(point.Y, ',');
				AppendFloat(point.Z, ',');
			}
		}
		AppendFloat(uMin, ',');
		AppendFloat(uMax, ',');
		AppendFloat(vMin, ',');
		AppendFloat(vMax, ';');
	}

	public override void ProcessChildren(string record, List<Entity2> children)
	{
		string[] fields = Entity2.SplitFields(record);
		// Field 0 is the entity type; the upper indices become counts.
		long uCount = (long)StringCodec.ParseLengthPrefix(fields[1]) + 1L;
		long vCount = (long)StringCodec.ParseLengthPrefix(fields[2]) + 1L;
		int uDegreeValue = StringCodec.ParseLengthPrefix(fields[3]);
		int vDegreeValue = StringCodec.ParseLengthPrefix(fields[4]);
		long available = fields.Length;
		if (uCount < 1 || vCount < 1 || uCount > available || vCount > available ||
			uDegreeValue < 0 || vDegreeValue < 0 || uDegreeValue > available || vDegreeValue > available)
		{
			throw new System.IO.InvalidDataException();
		}
		// Ten header fields, both knot vectors, a weight and three coordinates per point, and four range values.
		if (10L + (uCount + uDegreeValue + 1L) + (vCount + vDegreeValue + 1L) + uCount * vCount * 4L + 4L > available)
		{
			throw new System.IO.InvalidDataException();
		}
		controlPoints = new Point4D[uCount, vCount];
		uDegree = uDegreeValue;
		vDegree = vDegreeValue;
		closedInU = Convert.ToBoolean(StringCodec.ParseLengthPrefix(fields[5]));
		closedInV = Convert.ToBoolean(StringCodec.ParseLengthPrefix(fields[6]));
		polynomialForm = StringCodec.ParseLengthPrefix(fields[7]);
		periodicInU = Convert.ToBoolean(StringCodec.ParseLengthPrefix(fields[8]));
		periodicInV = Convert.ToBoolean(StringCodec.ParseLengthPrefix(fields[9]));
		uKnots = new double[uCount + uDegree + 1];
		vKnots = new double[vCount + vDegree + 1];
		int position = 10;
		for (int i = 0; i < uKnots.Length; i++)
			uKnots[i] = Utility.DoubleParse(fields[position++]);
		for (int i = 0; i < vKnots.Length; i++)
			vKnots[i] = Utility.DoubleParse(fields[position++]);
		// The weights come before the coordinates, and each coordinate is scaled by its point's weight.
		for (int j = 0; j < vCount; j++)
		{
			for (int i = 0; i < uCount; i++)
			{
				controlPoints[i, j] = new Point4D();
				controlPoints[i, j].W = Utility.DoubleParse(fields[position++]);
			}
		}
		for (int j = 0; j < vCount; j++)
		{
			for (int i = 0; i < uCount; i++)
			{
				double weight = controlPoints[i, j].W;
				controlPoints[i, j].X = Utility.DoubleParse(fields[position++]) * weight;
				controlPoints[i, j].Y = Utility.DoubleParse(fields[position++]) * weight;
				controlPoints[i, j].Z = Utility.DoubleParse(fields[position++]) * weight;
			}
		}
		uMin = Utility.DoubleParse(fields[position++]);
		uMax = Utility.DoubleParse(fields[position++]);
		vMin = Utility.DoubleParse(fields[position++]);
		vMax = Utility.DoubleParse(fields[position++]);
	}
}
