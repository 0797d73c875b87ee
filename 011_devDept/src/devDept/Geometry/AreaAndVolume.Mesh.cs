using System.Collections.Generic;
using Mesh = devDept.Eyeshot.Entities.Mesh;

namespace devDept.Geometry
{
	public abstract partial class AreaAndVolume
	{
		public void Add(Mesh mesh)
		{
			Add(mesh.Vertices, mesh.Triangles);
		}

		public void Add(IEnumerable<Mesh> meshes)
		{
			foreach (Mesh mesh in meshes)
				Add(mesh);
		}
	}

	public partial class AreaProperties
	{
		/// <summary>Adds the triangles of every mesh given (none for null).</summary>
		public AreaProperties(IEnumerable<Mesh> meshes)
		{
			if (meshes != null)
				Add(meshes);
		}
	}

	public partial class VolumeProperties
	{
		/// <summary>Adds the triangles of every mesh given (none for null).</summary>
		public VolumeProperties(IEnumerable<Mesh> meshes)
		{
			if (meshes != null)
				Add(meshes);
		}
	}
}
