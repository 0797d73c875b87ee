/*
 * Models a circular arc that is built from a center, radius and two angles but stored as the
 * center plus absolute start and end points. WriteFlagEntry and ProcessChildren write and read
 * those seven values in one fixed order, center Z first, so the two methods must change together.
 * GetArcParameters and CreateEntity both recover the radius and angles from the stored points.
 */
using devDept.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

internal sealed class ArcShape : GridEntity
{
	private double centerX;

	private double centerY;

	private double centerZ;

	private double startX;

	private double startY;

	private double endX;

	private double endY;

	/// <summary>
	/// Stores the start and end points as absolute points, e.g. center (1, 1) and radius 2 at
	/// angle 0 give (3, 1).
	/// </summary>
	public ArcShape(double x, double y, double z, double radius, double startAngle, double endAngle, double[,] matrix, bool visible, string layerName, Color color, bool closed)
		: base(matrix, visible, layerName, color)
	{
		centerX = x;
		centerY = y;
		centerZ = z;
		startX = x + radius * Math.Cos(startAngle);
		startY = y + radius * Math.Sin(startAngle);
		endX = x + radius * Math.Cos(endAngle);
		endY = y + radius * Math.Sin(endAngle);
		isFlagged = 100;
		label = StringResources.Resolve(923234324);
	}

	public ArcShape(int first, int second, int third, int fourth, bool flagA, bool flagB, int count)
		: base(first, second, third, fourth, flagA, flagB, count)
	{
	}

	public override void WriteFlagEntry(Dictionary<string, int> references)
	{
		base.WriteFlagEntry(references);
		AppendFloat(centerZ, ',');
		AppendFloat(centerX, ',');
		AppendFloat(centerY, ',');
		AppendFloat(startX, ',');
		AppendFloat(startY, ',');
		AppendFloat(endX, ',');
		AppendFloat(endY, ';');
	}

	/// <summary>
	/// Field 0 is skipped, and fields 1 to 7 map back in write order; a line with fewer than eight
	/// fields throws IndexOutOfRangeException.
	/// </summary>
	public override void ProcessChildren(string line, List<Entity2> entities)
	{
		string[] array = Entity2.SplitFields(line);
		centerZ = Utility.DoubleParse(array[1]);
		centerX = Utility.DoubleParse(array[2]);
		centerY = Utility.DoubleParse(array[3]);
		startX = Utility.DoubleParse(array[4]);
		startY = Utility.DoubleParse(array[5]);
		endX = Utility.DoubleParse(array[6]);
		endY = Utility.DoubleParse(array[7]);
	}

	public override void WriteSection(TextWriter writer, ref int recordIndex)
	{
		int number = 0;
		if (children != null)
		{
			// With copies present the second child's number is used, otherwise the first child's;
			// without children the number stays zero.
			number = (hasCopies ? children[1].GetNumber() : children[0].GetNumber());
		}
		WriteRecords(writer, startIndex, 0, 0, 0, number, 0, recordIndex, 0, 0);
		recordIndex += 2;
	}

	public void GetArcParameters(out Point3D center, out double radius, out double startAngle, out double endAngle)
	{
		center = new Point3D(centerX, centerY, centerZ);
		// The radius comes from the start point alone; the end point's distance from the center is
		// never used.
		radius = Math.Sqrt((startX - centerX) * (startX - centerX) + (startY - centerY) * (startY - centerY));
		startAngle = Utility.ArcTanProblem(startX - centerX, startY - centerY);
		endAngle = Utility.ArcTanProblem(endX - centerX, endY - centerY);
		Utility.FixEndAngle(startAngle, ref endAngle);
	}

	/// <summary>
	/// The arc, counterclockwise from the start to the end point about the center, on the plane at
	/// the center's height; a full circle when the two points coincide.
	/// </summary>
	public override devDept.Eyeshot.Entities.Entity CreateEntity(List<Entity2> entities, devDept.Eyeshot.BlockKeyedCollection blocks, bool simplify)
	{
		Point3D center = new Point3D(centerX, centerY, centerZ);
		double radius = Math.Sqrt((startX - centerX) * (startX - centerX) + (startY - centerY) * (startY - centerY));
		double startAngle = Math.Atan2(startY - centerY, startX - centerX);
		double endAngle = Math.Atan2(endY - centerY, endX - centerX);
		devDept.Eyeshot.Entities.Entity entity;
		// Start and end points closer than 1e-12 in both X and Y give a full circle instead of an
		// arc.
		if (Math.Abs(startX - endX) < 1e-12 && Math.Abs(startY - endY) < 1e-12)
			entity = new devDept.Eyeshot.Entities.Circle(center, radius);
		else
		{
			// Atan2 yields angles in (-π, π], so an end at or below the start gains a full turn to
			// keep the sweep counterclockwise: start π/2 and end 0 become π/2 to 2π, a sweep of
			// 3π/2.
			if (endAngle <= startAngle)
				endAngle += 2 * Math.PI;
			entity = new devDept.Eyeshot.Entities.Arc(center, radius, startAngle, endAngle);
		}
		return Placed(entity, entities);
	}
}
