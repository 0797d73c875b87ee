/*
 * Models a rational B-spline surface entity for IGES: U and V knot vectors, two degrees, a grid of
 * weighted control points and the parameter bounds. The first two constructors build a surface
 * from in-memory data. The third creates an empty shell that ReadParameterData fills later.
 * BuildParameterString and ReadParameterData share one layout: upper indices, degrees, five flags,
 * U knots, V knots, every weight, every coordinate triple, then four bounds. Both sides loop with
 * U varying fastest, so changing the order on one side breaks round-tripping.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

internal sealed class RationalBSplineSurface : devDept.Eyeshot.Iges.Entity
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private double[] uKnots;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private double[] vKnots;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int uDegree;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int vDegree;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Point4D[,] controlPoints;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int form;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool closedInU;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool closedInV;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int polynomialForm;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool periodicInU;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool periodicInV;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private double uMin;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private double uMax;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private double vMin;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private double vMax;

	/// <summary>
	/// The bounds come from the first and last knots, so both knot arrays must be non-empty. The
	/// flags start false, the entity is invisible and black, and the type number 128 and the label
	/// are fixed.
	/// </summary>
	public RationalBSplineSurface(int uDegreeOfFreedom, double[] uKnots, int vDegreeOfFreedom, double[] vKnots, Point4D[,] controlPoints, string layerName) : base(StringResolver.GetString(-436470304), false, layerName, Color.Black)
	{
		this.uKnots = uKnots;
		this.vKnots = vKnots;
		uDegree = uDegreeOfFreedom;
		vDegree = vDegreeOfFreedom;
		this.controlPoints = controlPoints;
		closedInU = false;
		closedInV = false;
		polynomialForm = 0;
		periodicInU = false;
		periodicInV = false;
		uMin = uKnots[0];
		uMax = uKnots[uKnots.Length - 1];
		vMin = vKnots[0];
		vMax = vKnots[vKnots.Length - 1];
		entityTypeNumber = 128;
		entityLabel = StringResolver.GetString(-436505341);
	}

	/// <summary>
	/// The caller supplies the closed flags, polynomial form, bounds, visibility and color. The
	/// periodic flags are still forced to false.
	/// </summary>
	public RationalBSplineSurface(int uDegreeOfFreedom, double[] uKnots, int vDegreeOfFreedom, double[] vKnots, Point4D[,] controlPoints, bool closedInU, bool closedInV, int polynomialForm, double uMin, double uMax, double vMin, double vMax, bool visible, string layerName, Color color) : base(StringResolver.GetString(-436470304), visible, layerName, color)
	{
		this.uKnots = uKnots;
		this.vKnots = vKnots;
		uDegree = uDegreeOfFreedom;
		vDegree = vDegreeOfFreedom;
		this.controlPoints = controlPoints;
		this.closedInU = closedInU;
		this.closedInV = closedInV;
		this.polynomialForm = polynomialForm;
		periodicInU = false;
		periodicInV = false;
		this.uMin = uMin;
		this.uMax = uMax;
		this.vMin = vMin;
		this.vMax = vMax;
		entityTypeNumber = 128;
		entityLabel = StringResolver.GetString(-436505341);
	}

	/// <summary>
	/// Only the directory values go to the base. Knots, degrees and points stay null or zero until
	/// ReadParameterData runs.
	/// </summary>
	public RationalBSplineSurface(int entityTypeNumber, int parameterData, int structure, int lineFontPattern, bool level, bool view, int matrix) : base(entityTypeNumber, parameterData, structure, lineFontPattern, level, view, matrix)
	{
	}

	/// <summary>
	/// The arrays handed out are the same references this entity holds, so any change the caller
	/// makes to them alters this surface.
	/// </summary>
	public void GetComponents(out double[] uKnots, out double[] vKnots, out int udgf, out int vdgf, out Point4D[,] controlPoints)
	{
		uKnots = this.uKnots;
		vKnots = this.vKnots;
		udgf = uDegree;
		vdgf = vDegree;
		controlPoints = this.controlPoints;
	}

	public override void BuildParameterString(Dictionary<string, int> pointesTable)
	{
		base.BuildParameterString(pointesTable);

		// Writes upper indices rather than counts: a 4×3 grid writes 3 and 2.
		AddIntegerParameter(controlPoints.GetLength(0) - 1, ',');
		AddIntegerParameter(controlPoints.GetLength(1) - 1, ',');
		AddIntegerParameter(uDegree, ',');
		AddIntegerParameter(vDegree, ',');
		AddIntegerParameter(closedInU, ',');
		AddIntegerParameter(closedInV, ',');
		AddIntegerParameter(0, ','); // polynomial form
		AddIntegerParameter(0, ','); // periodic u (not used)
		AddIntegerParameter(0, ','); // periodic v (not used)

		for (int i = 0; i < uKnots.Length; i++) // U knot values
		{
			AddFloatingPointParameter(uKnots[i], ',');
		}

		for (int i = 0; i < vKnots.Length; i++) // V knot values
		{
			AddFloatingPointParameter(vKnots[i], ',');
		}

		// Weights are written row by row with U fastest. For a 2×2 grid the order is [0,0], [1,0],
		// [0,1], [1,1].
		for (int j = 0; j < controlPoints.GetLength(1); j++)
		{
			for (int i = 0; i < controlPoints.GetLength(0); i++)
			{
				AddFloatingPointParameter(controlPoints[i, j].W, ',');
			}
		}

		for (int j = 0; j < controlPoints.GetLength(1); j++)
		{
			for (int i = 0; i < controlPoints.GetLength(0); i++)
			{
				// Writes the Euclid point, while ReadParameterData stores coordinates multiplied
				// by the weight, so the two sides stay consistent.
				Point3D pt = controlPoints[i, j].Euclid;

				AddFloatingPointParameter(pt.X, ',');
				AddFloatingPointParameter(pt.Y, ',');
				AddFloatingPointParameter(pt.Z, ',');
			}
		}

		AddFloatingPointParameter(uMin, ',');
		AddFloatingPointParameter(uMax, ',');
		AddFloatingPointParameter(vMin, ',');
		// The last value ends with ';' instead of ',', which ends the parameter record.
		AddFloatingPointParameter(vMax, ';');
	}

	public override void ReadParameterData(string parametersString, List<devDept.Eyeshot.Iges.Entity> pointsList)
	{
		string[] parametersStrings = SplitParameters(parametersString);
		// The file stores upper indices, so "3" gives 4 points in that direction.
		long uCount = (long)IntParser.Parse(parametersStrings[1]) + 1;
		long vCount = (long)IntParser.Parse(parametersStrings[2]) + 1;
		int uDegreeValue = IntParser.Parse(parametersStrings[3]);
		int vDegreeValue = IntParser.Parse(parametersStrings[4]);

		long available = parametersStrings.Length;
		// Rejects negative values and any count or degree larger than the number of tokens before
		// allocating. Because of this bound, the product uCount*vCount computed in long cannot
		// overflow.
		if (uCount < 1 || vCount < 1 || uCount > available || vCount > available ||
			uDegreeValue < 0 || vDegreeValue < 0 || uDegreeValue > available || vDegreeValue > available)
		{
			throw new ArgumentOutOfRangeException(nameof(parametersString));
		}

		// For example, with 4×3 points and degrees 3 and 2: 10 + 8 + 6 + 48 + 4 = 76 tokens are
		// needed, and the last read is at index 75.
		long required = 10 + (uCount + uDegreeValue + 1) + (vCount + vDegreeValue + 1) + uCount * vCount * 4 + 4;
		if (required > available)
		{
			throw new ArgumentOutOfRangeException(nameof(parametersString));
		}

		// The casts fit in int because both counts were already bounded by the token array's
		// length.
		controlPoints = new Point4D[(int)uCount, (int)vCount];

		uDegree = uDegreeValue;
		vDegree = vDegreeValue;
		// Convert.ToBoolean turns any nonzero integer into true.
		closedInU = Convert.ToBoolean(IntParser.Parse(parametersStrings[5]));
		closedInV = Convert.ToBoolean(IntParser.Parse(parametersStrings[6]));
		polynomialForm = IntParser.Parse(parametersStrings[7]);
		periodicInU = Convert.ToBoolean(IntParser.Parse(parametersStrings[8]));
		periodicInV = Convert.ToBoolean(IntParser.Parse(parametersStrings[9]));

		// Knot count is the control point count plus degree plus one: 4 points of degree 3 need 8
		// knots.
		uKnots = new double[controlPoints.GetLength(0) + uDegree + 1];
		vKnots = new double[controlPoints.GetLength(1) + vDegree + 1];

		int i;
		int index = 10;

		int j;
		int k;

		for (i = 0; i < uKnots.Length; i++)
		{
			uKnots[i] = Utility.DoubleParseIges(parametersStrings[index++]);
		}

		for (i = 0; i < vKnots.Length; i++)
		{
			vKnots[i] = Utility.DoubleParseIges(parametersStrings[index++]);
		}

		// Weights must be read before the coordinates, in the same U-fastest order used when
		// writing, because the coordinate loop below needs each weight.
		for (j = 0; j < controlPoints.GetLength(1); j++)
		{
			for (k = 0; k < controlPoints.GetLength(0); k++)
			{
				controlPoints[k, j] = new Point4D();
				controlPoints[k, j].W = Utility.DoubleParseIges(parametersStrings[index++]);
			}
		}

		for (i = 0; i < controlPoints.GetLength(1); i++)
		{
			for (j = 0; j < controlPoints.GetLength(0); j++)
			{
				// Coordinates are stored multiplied by the weight: a weight of 2 and X = 1.5
				// stores 3.
				double weight = controlPoints[j, i].W;
				controlPoints[j, i].X = Utility.DoubleParseIges(parametersStrings[index++]) * weight;
				controlPoints[j, i].Y = Utility.DoubleParseIges(parametersStrings[index++]) * weight;
				controlPoints[j, i].Z = Utility.DoubleParseIges(parametersStrings[index++]) * weight;
			}
		}

		// The four bounds are the last tokens of the layout.
		uMin = Utility.DoubleParseIges(parametersStrings[index++]);
		uMax = Utility.DoubleParseIges(parametersStrings[index++]);
		vMin = Utility.DoubleParseIges(parametersStrings[index++]);
		vMax = Utility.DoubleParseIges(parametersStrings[index++]);
	}
}
