using System.ComponentModel;
using System.Drawing;
using System.Numerics;
using System.Text;
using devDept.Geometry;
using SharpGLTF.Geometry;
using SharpGLTF.Geometry.VertexTypes;
using SharpGLTF.Materials;
using SharpGLTF.Scenes;

namespace devDept.Eyeshot.Entities
{
	public partial class Mesh
	{
		internal override void ExportGltf(SceneBuilder sceneBuilder, NodeBuilder parentNode, BlockReference parentBlockRef, LayerKeyedCollection layers, MaterialKeyedCollection materials, BlockKeyedCollection blocks, Color edgeColor, double deviation, double angle, linearUnitsType units, UpdateProgressCallback progressCallback, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, StringBuilder log)
		{
			AddGltfTriangles(sceneBuilder, parentNode, GetGltfColor(layers));
		}

		/// <summary>
		/// Adds the triangles of the mesh to the scene at node, in the given colour, each with its
		/// face normal; a mesh with no triangles adds nothing.
		/// </summary>
		internal void AddGltfTriangles(SceneBuilder sceneBuilder, NodeBuilder node, Color color)
		{
			if (_vertices == null || TriangleIndices == null || TriangleIndices.Length == 0)
				return;

			var meshBuilder = new MeshBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(LayerName);
			var material = new MaterialBuilder(color.Name);
			IPrimitiveBuilder primitive = meshBuilder.UsePrimitive(material);
			var rgba = new Vector4(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);

			foreach (IndexTriangle tri in TriangleIndices)
			{
				Point3D a = _vertices[tri.V1], b = _vertices[tri.V2], c = _vertices[tri.V3];
				Vector3D n = Vector3D.Cross(new Vector3D(a, b), new Vector3D(a, c));
				n.Normalize();
				primitive.AddTriangle(Vertex(a, n, rgba), Vertex(b, n, rgba), Vertex(c, n, rgba));
			}

			sceneBuilder.AddRigidMesh(meshBuilder, node);
		}

		private static IVertexBuilder Vertex(Point3D p, Vector3D n, Vector4 color)
		{
			return new VertexBuilder<VertexPositionNormal, VertexColor1, VertexEmpty>(
				new VertexPositionNormal((float)p.X, (float)p.Y, (float)p.Z, (float)n.X, (float)n.Y, (float)n.Z),
				new VertexColor1(color));
		}
	}
}
