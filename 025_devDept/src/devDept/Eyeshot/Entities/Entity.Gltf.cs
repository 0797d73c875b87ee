using System.ComponentModel;
using System.Drawing;
using System.Numerics;
using System.Text;
using devDept.Geometry;
using SharpGLTF.Scenes;

namespace devDept.Eyeshot.Entities
{
	public abstract partial class Entity
	{
		/// <summary>
		/// Reports the progress of an export (current out of total, with the step's text) and tells
		/// whether to go on; false when the work was cancelled.
		/// </summary>
		public delegate bool UpdateProgressCallback(double current, double total, string text, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, bool showText = true, params string[] args);

		/// <summary>
		/// Adds what the entity shows as triangles to the glTF scene, at parentNode. Entities with no
		/// surface of their own (curves, points, texts) add nothing; meshes, solids and surfaces add
		/// their triangles, block references the entities of their block.
		/// </summary>
		internal virtual void ExportGltf(SceneBuilder sceneBuilder, NodeBuilder parentNode, BlockReference parentBlockRef, LayerKeyedCollection layers, MaterialKeyedCollection materials, BlockKeyedCollection blocks, Color edgeColor, double deviation, double angle, linearUnitsType units, UpdateProgressCallback progressCallback, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, StringBuilder log)
		{
		}

		/// <summary>
		/// The colour the entity is drawn with: its own, or its layer's when it takes the layer's
		/// colour and the layer is found.
		/// </summary>
		internal Color GetGltfColor(LayerKeyedCollection layers)
		{
			Layer layer;
			if (ColorMethod == colorMethodType.byLayer && layers != null && LayerName != null && layers.TryGetValue(LayerName, out layer))
				return layer.Color;

			return Color;
		}

		/// <summary>
		/// The glTF (row-vector) matrix of a transformation, which maps column vectors.
		/// </summary>
		internal static Matrix4x4 ToGltfMatrix(Transformation t)
		{
			return new Matrix4x4(
				(float)t[0, 0], (float)t[1, 0], (float)t[2, 0], (float)t[3, 0],
				(float)t[0, 1], (float)t[1, 1], (float)t[2, 1], (float)t[3, 1],
				(float)t[0, 2], (float)t[1, 2], (float)t[2, 2], (float)t[3, 2],
				(float)t[0, 3], (float)t[1, 3], (float)t[2, 3], (float)t[3, 3]);
		}
	}
}
