using System.ComponentModel;
using System.Drawing;
using System.Text;
using devDept.Geometry;
using SharpGLTF.Scenes;

namespace devDept.Eyeshot.Entities
{
	public partial class Brep
	{
		/// <summary>
		/// Exported as the mesh it tessellates to with the deviation and angle of the export.
		/// </summary>
		internal override void ExportGltf(SceneBuilder sceneBuilder, NodeBuilder parentNode, BlockReference parentBlockRef, LayerKeyedCollection layers, MaterialKeyedCollection materials, BlockKeyedCollection blocks, Color edgeColor, double deviation, double angle, linearUnitsType units, UpdateProgressCallback progressCallback, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, StringBuilder log)
		{
			devDept.Eyeshot.Entities.Mesh mesh = ConvertToMesh(deviation, angle, devDept.Eyeshot.Entities.Mesh.natureType.Plain, true);
			if (mesh != null)
				mesh.AddGltfTriangles(sceneBuilder, parentNode, GetGltfColor(layers));
		}
	}
}
