/*
 * Represents a plane entity, built either from a plane equation plus a location and size or from
 * defining points. The D coefficient is stored with its sign flipped, and GetPlane flips it back.
 * Only the point-built form adds an outline child when Resolve runs, and its index is recorded in
 * MarkerIndex. WriteParameters and ReadParameters use the same field order: four coefficients,
 * MarkerIndex, Origin X, Y and Z, then Thickness.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using devDept.Geometry;

internal sealed class PlaneFeature : ElementBase2
{
	private double coefficientA;

	private double coefficientB;

	private double coefficientC;

	/// <summary>
	/// Holds the negated equation D. Example: an equation with D = 5 stores -5, and GetPlane passes
	/// 5 back to the Plane.
	/// </summary>
	private double coefficientD;

	public Point3D Origin = Point3D.Origin;

	public float Thickness = 10f;

	private Point3D[] definingPoints;

	/// <summary>
	/// Stays -1 unless Resolve adds an outline or ReadParameters finds a value.
	/// </summary>
	public int MarkerIndex = -1;

	public PlaneFeature(Point3D location, PlaneEquation planeEquation, float size, bool layer, string name, Color color)
		: base(StringTable.plg(-908933875), layer, name, color)
	{
		coefficientA = planeEquation.X;
		coefficientB = planeEquation.Y;
		coefficientC = planeEquation.Z;
		coefficientD = -planeEquation.D;
		Origin = location;
		Thickness = size;
		EntityType = 108;
		EntityLabel = StringTable.plg(-909103352);
		FormNumber = 0;
	}

	/// <summary>
	/// The plane is built from the first three points only. The whole array is kept for the
	/// outline, and Thickness keeps its default of 10.
	/// </summary>
	public PlaneFeature(Point3D[] plane, bool layer, string name, Color color)
		: base(StringTable.plg(-908933875), layer, name, color)
	{
		Plane plane2 = new Plane(plane[0], plane[1], plane[2]);
		coefficientA = plane2.Equation.X;
		coefficientB = plane2.Equation.Y;
		coefficientC = plane2.Equation.Z;
		coefficientD = -plane2.Equation.D;
		Origin = plane2.Origin;
		definingPoints = plane;
		EntityType = 108;
		EntityLabel = StringTable.plg(-909103352);
		FormNumber = 0;
	}

	public PlaneFeature(int pos_offset, int entityDataLength, int colorMethod, int color, bool layer, bool invisible, int bytesPerCoordinate)
		: base(pos_offset, entityDataLength, colorMethod, color, layer, invisible, bytesPerCoordinate)
	{
	}

	/// <summary>
	/// Does nothing unless the plane was built from points. MarkerIndex captures id after the
	/// outline's Resolve and before Assign, which also takes id by reference.
	/// </summary>
	public override void Resolve(ref int id, string blockName)
	{
		if (definingPoints != null)
		{
			base.Resolve(ref id, blockName);
			ElementBase2 outline = new bxf(definingPoints, true, false, StringTable.plg(-908978081), Color.Black);
			outline.Resolve(ref id, blockName);
			MarkerIndex = id;
			outline.Assign(ref id);
			outline.SetGroup(StringTable.plg(-908592854));
			Children.Add(outline);
		}
	}

	public void GetCoefficients(out double a, out double b, out double c, out double d)
	{
		a = coefficientA;
		b = coefficientB;
		c = coefficientC;
		d = coefficientD;
	}

	/// <summary>
	/// The written order must stay in step with the indices ReadParameters reads: coefficients at 1
	/// to 4, marker at 5, origin at 6 to 8, thickness at 9.
	/// </summary>
	public override void WriteParameters(Dictionary<string, int> handleMap)
	{
		base.WriteParameters(handleMap);
		WriteValue(coefficientA, ',');
		WriteValue(coefficientB, ',');
		WriteValue(coefficientC, ',');
		WriteValue(coefficientD, ',');
		WriteValue(MarkerIndex, ',');
		WriteValue(Origin.X, ',');
		WriteValue(Origin.Y, ',');
		WriteValue(Origin.Z, ',');
		WriteValue(Thickness, ';');
	}

	public override void ReadParameters(string data, List<ElementBase2> subEntities)
	{
		string[] array = ElementBase2.SplitFields(data);
		coefficientA = Utility.DoubleParse(array[1]);
		coefficientB = Utility.DoubleParse(array[2]);
		coefficientC = Utility.DoubleParse(array[3]);
		coefficientD = Utility.DoubleParse(array[4]);
		// With five or fewer fields, only the coefficients are read, and the marker, origin and
		// thickness keep their defaults.
		if (array.Length <= 5)
		{
			return;
		}
		if (!string.IsNullOrEmpty(array[5]))
		{
			MarkerIndex = SerialHelper.ParseLeadingInt(array[5]);
		}
		if (!string.IsNullOrEmpty(array[6]))
		{
			Origin = new Point3D(Utility.DoubleParse(array[6]), Utility.DoubleParse(array[7]), Utility.DoubleParse(array[8]));
		}
		if (!string.IsNullOrEmpty(array[9]))
		{
			Thickness = (float)Utility.DoubleParse(array[9]);
		}
	}

	/// <summary>
	/// Advances the shared offset by two after the qcd call.
	/// </summary>
	public override void WriteOutput(TextWriter output, ref int offset)
	{
		qcd(output, qau, 0, 0, 0, 0, 0, offset, 0, 0);
		offset++;
		offset++;
	}

	public Plane GetPlane()
	{
		return new Plane(new double[4] { coefficientA, coefficientB, coefficientC, -coefficientD });
	}
}
