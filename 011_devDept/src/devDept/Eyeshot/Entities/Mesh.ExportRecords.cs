using devDept.Geometry;
using System.Collections.Generic;
using System.Drawing;

namespace devDept.Eyeshot.Entities;

public partial class Mesh
{
	internal override Element2[] BuildTrianglePlanes(Color defaultColor, Dictionary<string, List<Element2>> dict, linearUnitsType linearUnits)
	{
		int count = Triangles.Length;
		ReportTable lw = new ReportTable();
		for (int i = 0; i < count; i++)
		{
			IndexTriangle indexTriangle = Triangles[i];
			Point3D origin = Vertices[indexTriangle.V1];
			Point3D point3D = Vertices[indexTriangle.V2];
			Point3D point3D2 = Vertices[indexTriangle.V3];
			Vector3D axisZ = new Vector3D(origin, point3D, point3D2);
			// Degenerate triangles with a zero normal are skipped, so the row count can be lower
			// than the triangle count.
			if (axisZ.IsZero)
			{
				continue;
			}
			// The plane axis is the negated triangle normal, which reverses the orientation
			// implied by the V1, V2, V3 winding.
			axisZ.Negate();
			Plane plane = new Plane(origin, axisZ);
			List<List<CartesianPointData>> list = new List<List<CartesianPointData>>();
			list.Add(new List<CartesianPointData>
			{
				new CartesianPointData(origin.ToArray()),
				new CartesianPointData(point3D.ToArray()),
				new CartesianPointData(point3D2.ToArray())
			});
			ModelWrapper modelWrapper = new ModelWrapper();
			modelWrapper.SetTruss(plane.Origin.ToArray(), plane.AxisZ.ToArray());
			modelWrapper.SetNodeGroups(list);
			lw.rows.Add(modelWrapper);
		}
		AssignColors(lw, defaultColor, dict);
		return new Element2[1] { lw };
	}
}
