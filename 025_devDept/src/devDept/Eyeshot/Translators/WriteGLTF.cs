/*
 * Exports a document's visible entities to glTF, either as binary GLB written to a file or stream,
 * or as a text glTF file. The constructors record the material collection and the binary choice;
 * DoWork then runs WriteModel. WriteModel builds a SharpGLTF scene under one root node and asks
 * each visible entity to export itself into it through AddEntityNode. It then converts the scene
 * to a glTF model and saves it. Progress is reported while composing, a continuous animation runs
 * during the save, and the output is closed whether or not the write succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Numerics;
using System.Text;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using SharpGLTF.Geometry;
using SharpGLTF.Materials;
using SharpGLTF.Scenes;

namespace devDept.Eyeshot.Translators
{
	public class WriteGLTF : WriteFileAsyncWithUnits
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly bool isBinary;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private edgeColorMethodType? edgeColorMethod;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Color? edgeColor;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private MaterialKeyedCollection materialCollection;

		/// <summary>
		/// Any linear unit is accepted, so no unit check is made before writing.
		/// </summary>
		public static supportedLinearUnitsType SupportedLinearUnitsType => supportedLinearUnitsType.All;

		/// <summary>
		/// When this is null, no edge color rule applies and every entity receives Color.Empty as
		/// its edge color.
		/// </summary>
		public edgeColorMethodType? EdgeColorMethodType
		{
			get
			{
				return edgeColorMethod;
			}
			set
			{
				edgeColorMethod = value;
			}
		}

		public Color? EdgeColor
		{
			get
			{
				return edgeColor;
			}
			set
			{
				edgeColor = value;
			}
		}

		public WriteGLTF(Document document, string filePath, bool selectedOnly = false, bool binary = true)
			: base(new WriteParamsWithUnits(document, selectedOnly), filePath)
		{
			SetMaterials(document);
			isBinary = binary;
		}

		/// <summary>
		/// Stream constructors always write binary, because the text branch in WriteModel saves
		/// only to FilePath.
		/// </summary>
		public WriteGLTF(Document document, Stream stream, bool selectedOnly = false)
			: base(new WriteParamsWithUnits(document, selectedOnly), stream)
		{
			SetMaterials(document);
			isBinary = true;
		}

		public WriteGLTF(Document document, string filePath, double deviation, bool selectedOnly = false, bool binary = true)
			: base(new WriteParamsWithUnits(document, selectedOnly), filePath)
		{
			SetMaterials(document);
			Deviation = deviation;
			isBinary = binary;
		}

		public WriteGLTF(Document document, Stream stream, double deviation, bool selectedOnly = false)
			: base(new WriteParamsWithUnits(document, selectedOnly), stream)
		{
			SetMaterials(document);
			Deviation = deviation;
			isBinary = true;
		}

		public WriteGLTF(WriteParamsWithMaterials writeParams, string filePath, bool binary = true)
			: base(writeParams, filePath)
		{
			SetMaterials(writeParams);
			isBinary = binary;
		}

		public WriteGLTF(WriteParamsWithMaterials writeParams, Stream stream)
			: base(writeParams, stream)
		{
			SetMaterials(writeParams);
			isBinary = true;
		}

		public WriteGLTF(WriteParamsWithMaterials writeParams, string filePath, double deviation, bool binary = true)
			: base(writeParams, filePath)
		{
			SetMaterials(writeParams);
			Deviation = deviation;
			isBinary = binary;
		}

		public WriteGLTF(WriteParamsWithMaterials writeParams, Stream stream, double deviation)
			: base(writeParams, stream)
		{
			SetMaterials(writeParams);
			Deviation = deviation;
			isBinary = true;
		}

		private bool HasEdgeColorMethod()
		{
			return EdgeColorMethodType.HasValue;
		}

		private void SetMaterials(Document document)
		{
			// Only a DesignDocument supplies materials. For any other document the collection
			// stays null, because Prepare is not applied on this path.
			if (document is DesignDocument designDocument)
			{
				materialCollection = designDocument.Materials;
			}
		}

		private void SetMaterials(WriteParamsWithMaterials writeParams)
		{
			materialCollection = writeParams.Materials;
			Prepare(ref materialCollection);
		}

		/// <summary>
		/// Gives the writer a collection to look materials up in: an empty one when the parameters
		/// carry none.
		/// </summary>
		private static void Prepare(ref MaterialKeyedCollection materials)
		{
			if (materials == null)
				materials = new MaterialKeyedCollection();
		}

		public override void DoWork(BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs)
		{
			bool flag = true;
			object[] array = null;
			array = new object[1]
			{
				flag
			};
			EventLogger.GetInstance().Invoke(EventLogger.GetTarget(), "", array);
			WriteModel(worker, doWorkEventArgs);
		}

		private void WriteModel(BackgroundWorker a, DoWorkEventArgs b)
		{
			try
			{
				Color empty = Color.Empty;
				// SingleColor with a set EdgeColor fixes one edge color for all entities; in every
				// other case the color starts empty.
				if (HasEdgeColorMethod() && EdgeColor.HasValue && EdgeColorMethodType == edgeColorMethodType.SingleColor)
				{
					empty = EdgeColor.Value;
				}
				SceneBuilder sceneBuilder = new SceneBuilder();
				IList<Entity> entities = GetEntities();
				Dictionary<string, IMeshBuilder<MaterialBuilder>[]> meshes = new Dictionary<string, IMeshBuilder<MaterialBuilder>[]>();
				string text = blocks.HasRootBlock() ? blocks.RootBlockName : StringLookup.GetString(1159774641);
				// Under the System.Numerics row-vector convention, this matrix sends a point (x,
				// y, z) to (x, z, -y), so the model's Z axis becomes the glTF up axis Y.
				NodeBuilder nodeBuilder = new NodeBuilder(text)
				{
					WorldMatrix = new Matrix4x4(1f, 0f, 0f, 0f, 0f, 0f, -1f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 0f, 1f)
				};
				meshes.Add(text, new IMeshBuilder<MaterialBuilder>[entities.Count]);
				int count = entities.Count;
				// Per-entity progress and cancellation checks run only when there are at least as
				// many top-level entities as blocks. For example, 3 entities and 5 blocks are
				// composed with no progress check in this loop.
				int count2 = blocks.Count;
				for (int i = 0; i < entities.Count; i++)
				{
					Entity entity = entities[i];
					if (IsVisible(entity, out var _))
					{
						// A mesh that has no normals is regenerated with a zero argument before it
						// is exported.
						if (entity is Mesh mesh && (mesh.Normals == null || mesh.Normals.Length == 0))
						{
							mesh.Regen(0.0);
						}
						if (HasEdgeColorMethod())
						{
							Color color = entity.Color;
							// With EntityColor, an entity's own non-empty color replaces the edge
							// color. Because the variable is not reset per entity, that color
							// carries over to later entities whose color is empty.
							if (!color.IsEmpty && EdgeColorMethodType == edgeColorMethodType.EntityColor)
							{
								empty = entity.Color;
							}
						}
						AddEntityNode(entity, nodeBuilder, sceneBuilder, empty, blocks, layers, materialCollection, Deviation, Angle, units, a, b, UpdateProgressAndCheckCancelled, log);
					}
					if (count >= count2 && !UpdateProgressAndCheckCancelled(i + 1, count, ComposingText, a, b))
					{
						return;
					}
				}
				UpdateProgressTo100(ComposingText, a);
				StartContinuousAnimation(WritingText, a);
				// Composing ends here, and the scene is converted with compact vertex weights and
				// strided buffers before the save.
				SharpGLTF.Schema2.ModelRoot modelRoot = sceneBuilder.ToGltf2(new SceneBuilderSchema2Settings
				{
					CompactVertexWeights = true,
					UseStridedBuffers = true
				});
				if (isBinary)
				{
					// For binary output, a stream given at construction takes priority over the
					// file path.
					if (Stream != null)
					{
						modelRoot.WriteGLB(Stream);
					}
					else
					{
						modelRoot.SaveGLB(FilePath);
					}
				}
				else
				{
					modelRoot.SaveGLTF(FilePath);
				}
				StopContinuousAnimation(a);
			}
			catch (Exception ex)
			{
				// Failures are only appended to the log and are not rethrown out of WriteModel, so
				// the log is where errors show up.
				log.AppendLine(ex.Message);
			}
			finally
			{
				// This runs on success, on error, and after the early return taken when the loop
				// is cancelled.
				CloseStream();
			}
		}

		/// <summary>
		/// Block references export straight into the parent node. Every other entity gets its own
		/// new child node, which is added to the parent only after its export returns.
		/// </summary>
		internal static void AddEntityNode(Entity entity, NodeBuilder parentNode, SceneBuilder sceneBuilder, Color edgeColor, BlockKeyedCollection blocks, LayerKeyedCollection layers, MaterialKeyedCollection materials, double deviation, double angle, linearUnitsType units, BackgroundWorker worker, DoWorkEventArgs doWorkEventArgs, Entity.UpdateProgressCallback progressCallback, StringBuilder log)
		{
			if (entity is BlockReference)
			{
				entity.ExportGltf(sceneBuilder, parentNode, null, layers, materials, blocks, edgeColor, deviation, angle, units, progressCallback, worker, doWorkEventArgs, log);
				return;
			}
			NodeBuilder nodeBuilder = new NodeBuilder();
			entity.ExportGltf(sceneBuilder, nodeBuilder, null, layers, materials, blocks, edgeColor, deviation, angle, units, progressCallback, worker, doWorkEventArgs, log);
			parentNode.AddNode(nodeBuilder);
		}
	}
}
