using devDept.Geometry;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace devDept.Eyeshot.Entities;

public partial class Mesh
{
	/// <summary>
	/// Writes the material of the mesh's colour into the MTL file and the line that uses it into
	/// the OBJ file, named by the group counter and the colour as the colour natures name theirs.
	/// </summary>
	private void WriteUsemtl(int objGroupsCounter, TextWriter objFileSw, TextWriter mtlFileSw, LayerKeyedCollection layers)
	{
		Color color = GetColor(null, layers, null);
		new Material(string.Empty, color).WriteObj(StringResources.GetString(923181920) + objGroupsCounter + StringResources.GetString(923181906) + color.Name, mtlFileSw, null);
		objFileSw.WriteLine(StringResources.GetString(923181889) + objGroupsCounter + StringResources.GetString(923181906) + color.Name);
	}

	/// <summary>
	/// Writes the OBJ line that makes the faces after it use the named material.
	/// </summary>
	private static void WriteUsemtl(string materialName, TextWriter objFileSw)
	{
		objFileSw.WriteLine("usemtl " + materialName);
	}

	/// <summary>
	/// Opens the ASCII STL solid of the entity numbered <paramref name="level"/> in the file.
	/// </summary>
	private static void BeginTriangleBlock(TextWriter output, int level)
	{
		output.WriteLine("solid " + level.ToString(CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// Writes one ASCII STL facet: the unit normal and the three corners.
	/// </summary>
	private static void WriteTriangle(Point3D p1, Point3D p2, Point3D p3, Vector3D normal, TextWriter output)
	{
		double length = normal.Length;
		if (length == 0)
			length = 1;

		output.WriteLine("facet normal " + StlNumbers(normal.X / length, normal.Y / length, normal.Z / length));
		output.WriteLine("outer loop");
		output.WriteLine("vertex " + StlNumbers(p1.X, p1.Y, p1.Z));
		output.WriteLine("vertex " + StlNumbers(p2.X, p2.Y, p2.Z));
		output.WriteLine("vertex " + StlNumbers(p3.X, p3.Y, p3.Z));
		output.WriteLine("endloop");
		output.WriteLine("endfacet");
	}

	/// <summary>
	/// Closes the ASCII STL solid opened by <see cref="BeginTriangleBlock"/>.
	/// </summary>
	private static void EndTriangleBlock(TextWriter output)
	{
		output.WriteLine("endsolid");
	}

	private static string StlNumbers(double x, double y, double z)
	{
		NumberFormatInfo nfi = CultureInfo.InvariantCulture.NumberFormat;
		return x.ToString("E6", nfi) + " " + y.ToString("E6", nfi) + " " + z.ToString("E6", nfi);
	}
}
