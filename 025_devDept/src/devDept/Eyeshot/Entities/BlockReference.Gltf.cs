using System.ComponentModel;
using System.Drawing;
using System.Text;
using devDept.Geometry;
using SharpGLTF.Scenes;

namespace devDept.Eyeshot.Entities
{
	public partial class BlockReference
	{
		/// <summary>
		/// Adds a node placed by the reference's transformation under parentNode, holding the
		/// visible entities of the referenced block; an unknown block adds an empty node.
		/// </summary>
		internal override void ExportGltf(SceneBuilder sceneBuilder, NodeBuilder parentNode, BlockReference parentBlockRef, LayerKeyedCollection layers, MaterialKeyedCollection materials, BlockKeyedCollection blocks, Color edgeColor, double deviation, double angle, linearUnitsType units, UpdateProgressCallback progressCallback, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, StringBuilder log)
		{
			NodeBuilder node = parentNode.AddNode(new NodeBuilder(BlockName));
			if (Transformation != null)
				node.LocalMatrix = ToGltfMatrix(Transformation);

			Block block;
			if (blocks == null || BlockName == null || !blocks.TryGetValue(BlockName, out block))
				return;

			foreach (Entity entity in block.Entities)
			{
				if (!entity.Visible)
					continue;
				entity.ExportGltf(sceneBuilder, node, this, layers, materials, blocks, edgeColor, deviation, angle, units, progressCallback, worker, doWorkEventArgs, log);
			}
		}
	}
}
