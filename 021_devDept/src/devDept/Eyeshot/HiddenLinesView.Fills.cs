using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot
{
	public partial class HiddenLinesView
	{
		/// <summary>
		/// Gets the filled areas of the view when the settings fill regions: each visible region's
		/// triangles projected on the view plane, in the same coordinates as the computed lines
		/// (x along the camera right axis, y along its up axis), in the region's color.
		/// </summary>
		public IList<Mesh> GetFilledAreas()
		{
			List<Mesh> areas = new List<Mesh>();
			HiddenLinesViewSettings settings = HdlViewSettings;
			if (!settings.FillRegions)
				return areas;

			Projector proj = CreateProjector(settings.Viewport.Camera);

			foreach (Entity ent in settings.Entities)
			{
				Region region = ent as Region;
				if (region == null || !region.Visible || region.Vertices == null || region.Triangles == null)
					continue;

				Point3D[] projected = new Point3D[region.Vertices.Length];
				for (int i = 0; i < projected.Length; i++)
				{
					proj.Project(region.Vertices[i], out double u, out double v, out _);
					projected[i] = new Point3D(u, v, 0);
				}

				Mesh area = new Mesh(projected, region.Triangles);
				area.Color = region.Color;
				areas.Add(area);
			}

			return areas;
		}
	}
}
