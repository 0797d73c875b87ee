/*
 * Turns the workspace scene into a flat list of drawable entities and sends mesh and Brep
 * triangles to PrimaryRenderer. FlattenTree clears the dirty flags that HasDirtyEntities reads,
 * then CollectVisibleEntities walks the entity list recursively. At each block reference it pushes
 * the reference onto a shared parents stack, composes the transformation, clones the graphics
 * attributes and pops the reference again after the nested level is done. Each visible leaf is
 * wrapped in a NestedEntity that carries its inherited attributes, transformation, selection and
 * isolation state. The rest of the file implements IWorkspace and IWorkspaceInternal members, most
 * of which forward to other workspace members; clipboard access runs on its own STA thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.Drawing;
using devDept.Graphics;
using System.Drawing.Imaging;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace : WorkspaceBase, devDept.Eyeshot.IWorkspace, devDept.Eyeshot.IWorkspaceInternal, devDept.ISupportWorkManager
	{
		#region Methods

		/// <summary>
		/// Chooses a triangle path from the mesh nature. The cast makes parent the mesh source, so
		/// it must be a Mesh. Every renderer call passes entity ?? parent, so the polygon is
		/// attributed to the wrapping entity when one is given.
		/// </summary>
		private void AddMeshEntity(Entity entity, GfxAttributesColorAndMaterial gfxAttribs, Entity parent, bool isSelected)
		{
			Mesh mesh = (Mesh)parent;

			IndexTriangle[] indexTriangles = mesh.Triangles;

			// Every branch below indexes mesh.Normals, so missing normals are regenerated before
			// any triangle is emitted.
			if (mesh.Normals == null)
				mesh.Regen(new RegenParams(0));


			switch (mesh.MeshNature)
			{
				case Mesh.natureType.Plain:
					AddFlatTriangles(entity, gfxAttribs, parent, isSelected, indexTriangles, mesh);
					break;

				case Mesh.natureType.Smooth:
					AddSmoothTriangles(entity, gfxAttribs, parent, isSelected, indexTriangles, mesh);
					break;

				// Textured output only applies when the resolved material has a texture; otherwise
				// the rich mesh draws exactly like a Plain one. The textured branch uses one
				// normal per triangle, taken by position ii, and three texture coordinates per
				// triangle.
				case Mesh.natureType.RichPlain:
					if (gfxAttribs.Material == null || gfxAttribs.Material.Texture == null)
						AddFlatTriangles(entity, gfxAttribs, parent, isSelected, indexTriangles, mesh);
					else
					{
						for (int ii = 0; ii < mesh.Triangles.Length; ii++)
						{
							RichTriangle triangle = (RichTriangle)mesh.Triangles[ii];
							PrimaryRenderer.AddPolygon(mesh._vertices[triangle.V1], mesh._vertices[triangle.V2], mesh._vertices[triangle.V3], mesh.Normals[ii], mesh.TextureCoords[triangle.T1], mesh.TextureCoords[triangle.T2], mesh.TextureCoords[triangle.T3], gfxAttribs, entity ?? parent, isSelected);
						}
					}
					break;

				// Same choice as RichPlain, but with per-vertex normals taken through N1..N3
				// instead of one normal per triangle.
				case Mesh.natureType.RichSmooth:
					if (gfxAttribs.Material == null || gfxAttribs.Material.Texture == null)
						AddSmoothTriangles(entity, gfxAttribs, parent, isSelected, indexTriangles, mesh);
					else
					{
						for (int ii = 0; ii < mesh.Triangles.Length; ii++)
						{
							RichSmoothTriangle triangle = (RichSmoothTriangle)mesh.Triangles[ii];
							PrimaryRenderer.AddPolygon(mesh._vertices[triangle.V1], mesh._vertices[triangle.V2], mesh._vertices[triangle.V3], mesh.Normals[triangle.N1], mesh.Normals[triangle.N2], mesh.Normals[triangle.N3], mesh.TextureCoords[triangle.T1], mesh.TextureCoords[triangle.T2], mesh.TextureCoords[triangle.T3], gfxAttribs, entity ?? parent, isSelected);
						}
					}

					break;

				default:
					// Any mesh nature outside the four handled cases stops the flattening with an
					// exception.
					throw new EyeshotException($"{parent.GetType()} with MeshNature {mesh.MeshNature} must be.");
			}
		}

		/// <summary>
		/// The flat normal is looked up by the triangle's position ii, so Normals needs at least
		/// one entry per triangle.
		/// </summary>
		private void AddFlatTriangles(Entity entity, GfxAttributesColorAndMaterial gfxAttribs, Entity parent, bool isSelected, IndexTriangle[] indexTriangles, Mesh mesh)
		{
			for (int ii = 0; ii < indexTriangles.Length; ii++)
			{
				IndexTriangle triangle = indexTriangles[ii];

				PrimaryRenderer.AddPolygon(mesh._vertices[triangle.V1], mesh._vertices[triangle.V2], mesh._vertices[triangle.V3], mesh.Normals[ii], gfxAttribs, entity ?? parent, isSelected);
			}
		}

		/// <summary>
		/// Each triangle is cast to SmoothTriangle so its N1..N3 indices can pick one normal per
		/// corner; a plain IndexTriangle here would fail the cast.
		/// </summary>
		private void AddSmoothTriangles(Entity entity, GfxAttributesColorAndMaterial gfxAttribs, Entity parent, bool isSelected, IndexTriangle[] indexTriangles, Mesh mesh)
		{
			for (int ii = 0; ii < indexTriangles.Length; ii++)
			{
				SmoothTriangle triangle = (SmoothTriangle)indexTriangles[ii];
				PrimaryRenderer.AddPolygon(mesh._vertices[triangle.V1], mesh._vertices[triangle.V2], mesh._vertices[triangle.V3], mesh.Normals[triangle.N1], mesh.Normals[triangle.N2], mesh.Normals[triangle.N3], gfxAttribs, entity ?? parent, isSelected);
			}
		}

		/// <summary>
		/// A face tessellation stores flat float arrays: TriangleArray holds three vertex indices
		/// per triangle, and PointArray and NormalArray hold x, y, z per vertex. Multiplying a
		/// vertex index by 3 gives its first float; vertex 4, for example, reads floats 12, 13 and
		/// 14 of both arrays.
		/// </summary>
		private void AddBrepFaces(Entity entity, GfxAttributesColorAndMaterial gfxAttribs, Brep brep, Brep.Face[] faces, bool isSelected)
		{

			foreach (Brep.Face face in faces)
			{
				FastMesh triMesh = face.Tessellation;
				// The loop advances by 3 because each triangle takes three consecutive entries of
				// TriangleArray.
				for (int ii = 0; ii < triMesh.TriangleArray.Length; ii += 3)
				{
					int index0 = 3 * triMesh.TriangleArray[ii];
					int index1 = 3 * triMesh.TriangleArray[ii + 1];
					int index2 = 3 * triMesh.TriangleArray[ii + 2];

					float[] points = triMesh.PointArray;

					Geometry.Point3D p0 = new Geometry.Point3D(points[index0], points[index0 + 1], points[index0 + 2]);
					Geometry.Point3D p1 = new Geometry.Point3D(points[index1], points[index1 + 1], points[index1 + 2]);
					Geometry.Point3D p2 = new Geometry.Point3D(points[index2], points[index2 + 1], points[index2 + 2]);

					float[] normals = triMesh.NormalArray;
					Geometry.Vector3D n0 = new Geometry.Vector3D(normals[index0], normals[index0 + 1], normals[index0 + 2]);
					Geometry.Vector3D n1 = new Geometry.Vector3D(normals[index1], normals[index1 + 1], normals[index1 + 2]);
					Geometry.Vector3D n2 = new Geometry.Vector3D(normals[index2], normals[index2 + 1], normals[index2 + 2]);

					PrimaryRenderer.AddPolygon(p0, p1, p2, n0, n1, n2, gfxAttribs, entity ?? brep, isSelected);
				}
			}
		}

		/// <summary>
		/// Reports true as soon as any layer, or any entity inside any block, still carries the
		/// flag that FlattenTree clears.
		/// </summary>
		private bool HasDirtyEntities()
		{
			if (Layers.Any(layer => layer.isDirtyForFlattenTree))
				return true;

			foreach (Block block in Blocks)
				if (block.Entities.Any(a => a.isDirtyForFlattenTree))
					return true;

			return false;
		}

		/// <summary>
		/// The flags are reset before flattening, so HasDirtyEntities returns false until a layer
		/// or entity is flagged again.
		/// </summary>
		internal List<Entity> FlattenTree()
		{
			// When FlattenTree is called we will be able to say that the tree is Flattened
			foreach (Layer layer in Layers)
				layer.isDirtyForFlattenTree = false;

			foreach (Block b in Blocks)
				foreach (Entity e in b.Entities)
					e.isDirtyForFlattenTree = false;

			return FlattenTree(GetActiveEntities(), GetAllBlocks(), 0);
		}

		/// <summary>
		/// Gathers the visible entities of <paramref name="entities"/>, walking the block references
		/// down from nesting level <paramref name="nesting"/>, placed in the world.
		/// </summary>
		internal List<Entity> FlattenTree(IList<Entity> entities, BlockKeyedCollection blocks, int nesting)
		{
			List<Entity> result = new List<Entity>();
			// The walk starts with an empty parents stack, the identity transformation and wire
			// attributes built from the document default color, with every selection and isolation
			// flag off.
			CollectVisibleEntities(entities, blocks, new Stack<BlockReference>(), new Identity(), new GfxAttributesWire(Document.DefaultColor, Layers), nesting, false, false, false, CurrentBlockReference, result);
			return result;
		}

		/// <summary>
		/// Combines the active viewport's model-view-projection matrix with CurrentTransformation,
		/// when one is set, so the IsSmall test uses the same matrix the scene is drawn with.
		/// </summary>
		private IsSmallParams CreateSmallParams(double tol)
		{
			int[] viewFrame = GetActiveViewport().GetViewFrame();
			double[] modelViewProj = GetActiveViewport().Camera.GetModelViewProjectionMatrix(false);

			if (CurrentTransformation != null)
				modelViewProj = Utility.MultMatrixd(CurrentTransformation.MatrixAsVectorByColumn, modelViewProj);

			return new IsSmallParams { ModelViewProj = modelViewProj, ViewFrame = viewFrame, SmallSize = tol, RenderContext = renderContext };
		}

		/// <summary>
		/// HiddenEntities is always discarded. VisibleEntities is discarded only on a recursive
		/// clear, and the progressive counters restart in both cases.
		/// </summary>
		internal void ClearFlattenedTree(bool recursive)
		{
			HiddenEntities?.Clear();
			HiddenEntities = null;

			if (recursive)
				VisibleEntities = null;

			ResetProgressiveCounters();
		}

		/// <summary>
		/// Builds a new stack with the workspace Parents at the bottom and the given parents on
		/// top. CopyTo writes a stack top-first, and the Stack constructor pushes in array order,
		/// so reversing keeps each top on top. With Parents A then B and parents C then D, the
		/// result pops D, C, B, A.
		/// </summary>
		private Stack<BlockReference> MergeParentStack(Stack<BlockReference> parents)
		{
			BlockReference[] erray = new BlockReference[Parents.Count];
			Parents.CopyTo(erray, 0);
			Array.Reverse(erray);
			Stack<BlockReference> ris = new Stack<BlockReference>(erray);

			erray = new BlockReference[parents.Count];
			parents.CopyTo(erray, 0);
			Array.Reverse(erray);

			foreach (var item in erray)
				ris.Push(item);

			return ris;
		}

		/// <summary>
		/// Recursive walk that appends visible leaves to result. The parents stack is shared and
		/// mutated, while transformation and gfxAttribs are passed down as new values for each
		/// nested level.
		/// </summary>
		private void CollectVisibleEntities(IList<Entity> entitiesList, BlockKeyedCollection wholeBlockContainer, Stack<BlockReference> parents, Geometry.Transformation transformation, GfxAttributesWire gfxAttribs, int nesting, bool isSelected, bool isolated, bool checkObjectIsolation, BlockReference currBlockReference, List<Entity> result)
		{
			// Read once per level because every NestedEntity produced at this level stores the
			// same value.
			double transformationMaxAbsScaleFactor = transformation.MaxAbsScaleFactor;

			foreach (Entity entity in entitiesList)
			{
				// Sketch entities never reach the flattened list.
				if (entity.isSketchEntity)
					continue;

				Layer myLayer = Layers.GetItemFast(entity.LayerName);
				// While a block reference is being edited, visibility is judged on the full path
				// including the workspace Parents; otherwise the local stack is used as it is.
				Stack<BlockReference> parents1 = currBlockReference == null ? parents : MergeParentStack(parents);

				{
					// Attribute visibility and hiding are tested against the local parents only,
					// not the merged path.
					if (entity is AttributeReference att && !att.IsVisible(parents, Layers, AttributeReferenceVisibilityMode))
						continue;

					if (entity is Entities.Attribute tempAttribute && tempAttribute.IsHidden(parents, this))
						continue;

					if (entity.GetVisibility(parents1) && myLayer.Visible && entity.IsValidForDraw())
					{
						// An isolation result inherited from the caller skips the lookup in
						// IsEntityIsolated.
						bool totalIsolated = checkObjectIsolation || IsEntityIsolated(parents, entity);

						// When this level isn't isolated, a reference marks everything beneath it
						// as selected, either because an ancestor was selected or because the
						// reference itself is selected as a block container.
						bool wrongBlockForSel = !isolated && (isSelected || entity.IsSelected(parents, selectionStatusType.BlockContainer));

						if (entity is BlockReference entRef)
						{
							// The attributes are cloned so the reference's color and layer reach
							// only its own subtree, not the siblings that follow.
							var nestedAttributes = gfxAttribs.Clone() as GfxAttributesWire;
							nestedAttributes.ApplyEntityColor(entity, myLayer, Materials);
							nestedAttributes.ApplyLayer(entity, myLayer);

							parents.Push(entRef);
							var entities = entRef.GetEntities(wholeBlockContainer, null);

							// Children are treated as isolated when this level already is, or when
							// the reference is a ParentBlockReference.
							bool checkObjectIsolationTemp = isolated || ((entRef is ParentBlockReference) ? true : false);

							// The argument order shifts meaning: wrongBlockForSel becomes the
							// children's isSelected, the temporary flag becomes isolated, and
							// totalIsolated becomes checkObjectIsolation.
							CollectVisibleEntities(entities, wholeBlockContainer, parents, transformation * entRef.GetFullTransformation(wholeBlockContainer, null), nestedAttributes, nesting + 1, wrongBlockForSel, checkObjectIsolationTemp, totalIsolated, currBlockReference, result);

							// Popping restores the stack so the next sibling sees the same parent
							// path as this one.
							parents.Pop();
						}
						else
						{
							// WireGraphicsAttributes is a single reused object, so it is reset
							// from the inherited attributes before the leaf's own color is
							// applied.
							WireGraphicsAttributes.Assign(gfxAttribs);
							WireGraphicsAttributes.ApplyEntityColor(entity, myLayer, Materials);

							// Top-level entities get a null transformation instead of identity.
							// The last flag is true when this level is isolated or when the entity
							// is outside the isolation set.
							NestedEntity nestedEntity = new NestedEntity(entity, WireGraphicsAttributes, parents, nesting == 0 ? null : transformation, transformationMaxAbsScaleFactor, isSelected, wrongBlockForSel, isolated || !totalIsolated);
							result.Add(nestedEntity);
						}
					}
				}
			}
		}

		private bool IsEntityIsolated(IIsolateParams info, Entity entity)
		{
			// An isolated parent makes every descendant isolated without checking the entity
			// itself.
			return info.ParentIsolated || IsEntityIsolated(info.Parents, entity);
		}

		/// <summary>
		/// When neither BlockStacks nor SceneNames is set, every entity counts as isolated.
		/// BlockStacks needs both the same entity and an identical parent path. SceneNames matches
		/// a block name: the reference's own block, otherwise the innermost parent's block,
		/// otherwise the open block.
		/// </summary>
		private bool IsEntityIsolated(Stack<BlockReference> blockReferences, Entity entity)
		{
			bool value = true;
			if (BlockStacks != null)
			{
				value = false;
				foreach (var tuple in BlockStacks)
					if (entity == tuple.Item2 && blockReferences.SequenceEqual(tuple.Item1))
					{
						value = true;
						break;
					}
			}
			else if (SceneNames != null)
			{
				BlockReference entRef = entity as BlockReference;
				string blockName = entRef != null ? entRef.BlockName : blockReferences.Count > 0 ? blockReferences.Peek().BlockName : OpenBlock.Name;
				value = SceneNames.Contains(blockName);
			}

			return value;
		}

		/// <summary>
		/// Returns a new list without the entities IsSmall rejects for the given size tolerance;
		/// the input list is left unchanged.
		/// </summary>
		private List<Entity> RemoveSmallEntities(List<Entity> toDraw, double tol)
		{
			var isSmallParams = CreateSmallParams(tol);

			if (isSmallParams != null)
			{
				List<Entity> ris = new List<Entity>(toDraw.Count);
				foreach (var item in toDraw)
					if (!item.IsSmall(isSmallParams))
						ris.Add(item);

				return ris;
			}

			return toDraw;
		}

		/// <summary>
		/// Returns true for opaque entities. It also returns true for entities matched by
		/// IsGrayMinFr, and for non-polygonal entities when AccurateTransparency is on. It returns
		/// false only in the remaining transparent cases.
		/// </summary>
		private bool IsEntityTransparent(Entity entity, Viewport viewport)
		{
			var matName = entity.MaterialName;

			// Force-gray nested entities are judged by the gray color they are drawn with, not by
			// their stored color.
			Color actualColor = (entity is NestedEntity nesEntity && nesEntity.ForceGray) ? ComputeNonCurrentEntityColor(entity, entity.Color, false, true) : entity.Color;

			bool entityIsTransparent = false;
			// An alpha of 128 makes an entity transparent in every display mode except Shaded
			// polygonal, where the resolved material alone decides. Rendered mode also counts a
			// named material that is transparent.
			switch (viewport.DisplayMode)
			{
				case displayType.Shaded:
					if (entity.IsPolygonal())
						entityIsTransparent = GfxAttributesColor.GetMaterial(Materials, matName, actualColor, GetDefaultMaterial(), entity is NestedEntity nesEntity2 && nesEntity2.ForceGray, this, entity, true).IsTransparent();
					else
						entityIsTransparent = !(actualColor.A == 255);
					break;
				case displayType.Rendered:
					entityIsTransparent = actualColor.A != 255 || (!String.IsNullOrEmpty(matName) && (Materials[matName].IsTransparent()));
					break;
				default:
					entityIsTransparent = !(actualColor.A == 255);
					break;
			}

			// The flag is passed by ref, so the image check can still change the result decided
			// above.
			UpdateTransparentImageFlag(entity, ref entityIsTransparent);

			return !entityIsTransparent || NestedEntity.IsGrayMinFr(entity) || (AccurateTransparency && !entity.IsPolygonal());
		}

		#endregion

		#region IWorkspace Members

		ISelectionSettings IWorkspace.Selection
		{
			get { return this.Selection; }
		}

		IViewport IWorkspace.ActiveViewport
		{
			get { return GetActiveViewport(); }
		}

		IList<IViewport> IWorkspace.Viewports
		{
			get
			{
				// Builds a new array on every call, so callers get a snapshot of the viewport list
				// rather than the live collection.
				IViewport[] ris = new IViewport[Viewports.Count];
				for (int ii = 0; ii < Viewports.Count; ii++)
					ris[ii] = Viewports[ii];

				return ris;
			}
		}

		BlockKeyedCollection IWorkspaceInternal.GetAllBlocks()
		{
			return GetAllBlocks();
		}

		IBoundingBoxSettings IWorkspaceInternal.BoundingBox
		{
			get { return GetBoundingBoxSettings(); }
		}

		Stack<BlockReference> IWorkspaceInternal.Parents
		{
			get
			{
				return Parents;
			}
		}

		BlockKeyedCollection IWorkspaceInternal.ParentBlocks
		{
			get
			{
				return GetBlockCollection();
			}
		}

		MaterialKeyedCollection IWorkspaceInternal.Materials { get { return Materials; } }

		IEnvironment IWorkspaceInternal.EnvironmentMap { get { return CurrentEnvironment; } }

		BlockKeyedCollection IWorkspaceInternal.HiddenBlocks { get { return ExtraBlocks; } }

		void IWorkspaceInternal.RaiseCameraMoveBegin(int viewportLayoutIndex)
		{
			RaiseCameraMoveBegin(viewportLayoutIndex);
		}

		void IWorkspaceInternal.RaiseOnViewChanged(IViewport viewport, viewType newView)
		{
			RaiseViewChanged(viewport, newView);
		}

		Color IWorkspaceInternal.ComputeNonCurrentEntityColor(Entity entity, Color entColor, bool isExploded, bool forceGray)
		{
			return ComputeNonCurrentEntityColor(entity, entColor, isExploded, forceGray);
		}

		/// <summary>
		/// The settings of the simplified drawing of complex scenes.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TurboSettings Turbo { get; set; } = new TurboSettings();

		ITurboSettings IWorkspace.Turbo => Turbo;

		/// <summary>
		/// The fast geometry of the block references being edited is built again on the next draw.
		/// </summary>
		void IWorkspaceInternal.ClearFrozenEntitiesTurboRepresentation()
		{
			// Covers every reference-data entry of every open block, so each one rebuilds its fast
			// geometry.
			foreach (var currentBlock in OpenBlockStack)
			{
				foreach (var currentBlockRefData in currentBlock.CurrentBlockReferencesData)
				{
					currentBlockRefData.InvalidateFastGeometry();
				}
			}
		}

		/// <summary>
		/// Null when this workspace is not a Design.
		/// </summary>
		ISketchManager IWorkspaceInternal.SketchManager => (this as Design)?.SketchManager;

		bool IWorkspaceInternal.IsRenderingContextValid()
		{
			return HasValidContext();
		}

		bool IWorkspaceInternal.IsRenderingContextValid(RenderContextBase renderContext)
		{
			return IsContextValid(renderContext);
		}

		bool IWorkspaceInternal.IsAnimationRunning
		{
			get { return IsAnimating(); }
		}

		bool IWorkspaceInternal.SuspendSetColorForSelection { get => SuspendSetColorForSelection; set => SuspendSetColorForSelection = value; }

		int IWorkspaceInternal.MyHeight { get => GetHeight(); }

		int IWorkspaceInternal.MyWidth { get => GetWidth(); }

		BackfaceSettings IWorkspaceInternal.Backface => BackfaceSettings;

		Geometry.Transformation IWorkspaceInternal.CurrentTransformationInverse => GetInverseCurrentTransformation();

		bool IWorkspaceInternal.skipMoveTo => IsPicking;

		BlockReference IWorkspaceInternal.BlockReferenceForObjectManipulator => selectingBlock;

		IObjectManipulator IWorkspaceInternal.ObjectManipulator => Manipulator;

		Stack<Block> IWorkspaceInternal.OpenParents => GetOpenBlocks();

		int IWorkspaceInternal.OpenBlocksDataCount => OpenBlockStack.Count;

		BlockReference IWorkspaceInternal.CurrentBlockReference => CurrentBlockReference;

		Material IWorkspaceInternal.DefaultMaterial => GetDefaultMaterial();

		IHiddenLinesSettings IWorkspaceInternal.HiddenLines => HiddenLines;

		IDisplayModeSettings IWorkspaceInternal.Wireframe => WireframeDisplaySettings;

		IDisplayModeSettingsRendered IWorkspaceInternal.Rendered => RenderedDisplaySettings;

		IDisplayModeSettings IWorkspaceInternal.Shaded => ShadedDisplaySettings;

		IDisplayModeSettings IWorkspaceInternal.Flat => FlatDisplaySettings;

		IDisplayModeSettings IWorkspaceInternal.GetDisplayModeSettings(displayType displayMode)
		{
			return GetDisplayModeSettings(displayMode);
		}

		Stack<BlockReference> IWorkspaceInternal.selectionScope => BlockReferenceStack;

		ClippingPlane IWorkspaceInternal.ClippingPlane1 { get { return GetClippingPlane0(); } set { SetClippingPlane0(value); } }

		ClippingPlaneBase[] IWorkspaceInternal.clippingPlanes => ClippingPlanes;

		LightSettings[] IWorkspaceInternal.lights => lights;

		void IWorkspaceInternal.FireSelectionChanged(SelectionChangedEventArgs e)
		{
			EyeshotSelectionChanged(e);
		}

		Color IWorkspaceInternal.MakeDarkerColor(Color inputColor, double factor)
		{
			return ScaleColor(inputColor, factor);
		}

		bool IWorkspaceInternal.ShouldDrawDynamicWithHalo(IViewportInternal viewport)
		{
			return UsesDynamicSelectionCompositing(viewport);
		}

		bool IWorkspaceInternal.ShouldDrawStaticWithHalo(IViewportInternal viewport)
		{
			return UsesStaticSelectionCompositing(viewport);
		}

		BlockReference IWorkspaceInternal.BuildRootEntity()
		{
			return CreateParentBlockReference();
		}

		void IWorkspaceInternal.ResetAllConvexHulls(IReadOnlyList<Block> blocks, bool layersOnly)
		{
			ClearConvexHullsOf(blocks, layersOnly);
		}

		IList<Entity> IWorkspaceInternal.GetAllEntities()
		{
			return GetActiveEntities();
		}

		bool IWorkspaceInternal.IsSelected<T>(bool hasSelectedSubType, T selTypeFlags, Entity entity)
		{
			return IsSelectedForDraw(hasSelectedSubType, selTypeFlags, entity);
		}

		bool IWorkspaceInternal.ShouldDrawAsSelected<T>(bool hasSelectedSubType, T selTypeFlags)
		{
			return ResolveSelectionState(hasSelectedSubType, selTypeFlags);
		}

		bool IWorkspaceInternal.DrawTrianglesForShadowMap(DrawEntitiesParams drawParams)
		{
			return DrawEntitiesForShadowMap(drawParams);
		}

		void IWorkspaceInternal.ResetNeededConvexHull()
		{
			ClearAllConvexHulls();
		}

		void IWorkspaceInternal.InitializeRootBlock()
		{
			OpenRootBlock();
		}

		void IWorkspaceInternal.DestroyFlattenedTree(bool recursive)
		{
			ClearFlattenedTree(recursive);
		}

		void IWorkspaceInternal.UpdateLayerNameForInternalElements(string layerName)
		{
			SetInternalElementsLayerName(layerName);
		}

		byte[] IWorkspaceInternal.GetMachiningLabelImage(string value, Color underline, Color textColor, nint font, out Size size)
		{
			// The label text is drawn in 40-point bold Arial into a bitmap. The bitmap size is
			// returned through size, and the image bytes are returned as the result.
			using (Font textFont = new Font("Arial", 40, FontStyle.Bold))
			{
				using Image image = CreateTextBitmap(value, textFont, underline, textColor, font, RotateFlipType.RotateNoneFlipNone, true, false, default, 0);
				size = image.Size;
				return image.ToByteArray();
			}
		}

		SizeF IWorkspaceInternal.GetScalingLevel()
		{
			return GetScalingLevel();
		}

		bool IWorkspaceInternal.IsCloserVertex(Point3D p, double px, double py)
		{
			return IsCloserVertex(p, px, py);
		}

		ICursorContainer IWorkspaceInternal.SetWaitCursor()
		{
			return (ICursorContainer) SetWaitCursor();
		}

		void IWorkspaceInternal.RestoreCursor(ICursorContainer cursorContainer)
		{
			RestoreCursor((CursorContainer) cursorContainer);
		}

		object IWorkspaceInternal.GetClipboardData(string dataFormat)
		{
			object resultObject = null;

			// The clipboard is read on a dedicated STA thread because the Windows Forms clipboard
			// requires a single-threaded apartment. Join blocks the caller until the read
			// finishes. An ExternalException leaves the result null.
			var thread = new Thread(() =>
				{
					try
					{
						resultObject = System.Windows.Forms.Clipboard.GetDataObject()?.GetData(dataFormat);
					}
					catch (System.Runtime.InteropServices.ExternalException)
					{
					}
				});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();

			return resultObject;

		}

		void IWorkspaceInternal.SetClipboardData(string dataFormat, object data)
		{
			// Uses the same STA thread and Join pattern as the read, so the caller waits until the
			// data object is placed on the clipboard.
			var thread = new Thread(() =>
			{
				DataObject dataObj = new DataObject();

				dataObj.SetData(dataFormat, data);

				System.Windows.Forms.Clipboard.SetDataObject(dataObj);
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
		}

		bool IWorkspaceInternal.IsRightToLeft()
		{
			return RightToLeft == RightToLeft.Yes;
		}

		void IWorkspaceInternal.PrepareCharactersData(string str, RenderContextBase rc, TextStyle textStyle, FontDataDictionary fontsDataCollection, bool isAnnotation, out string[] listWord)
		{
			ResolveTextFont(str, rc, textStyle, fontsDataCollection, isAnnotation, out listWord);
		}

		Color IWorkspaceInternal.ambientLight => globalAmbient;

		void IWorkspaceInternal.AddToken(string token, RenderContextBase rc, string tokenized, fontStyle fontStyle, FontData fontData)
		{
			AddFontGlyphs(token, rc, tokenized, fontStyle, fontData);
		}

		bool IWorkspaceInternal.IsIsolated(IIsolateParams info, Entity entity)
		{
			return IsEntityIsolated(info, entity);
		}

		bool IWorkspaceInternal.IsSelectableForIsolation(IIsolateParams info, Entity entity)
		{
			return IsEntityCandidate(info, entity);
		}

		zoomFitType IWorkspaceInternal.ZoomFitMode
		{ 
			get
			{
				// Workspaces that are not a Design report zoomFitType.None.
				var design = this as Design;
				if (design != null)
					return design.ZoomFitMode;
				else
					return zoomFitType.None;
			} 
		}

		byte[] IWorkspaceInternal.GetThumbnailBytes(int size, Color color)
		{
			// Without a rendering context no thumbnail can be produced, so null is returned.
			if (renderContext == null)
				return null;

			return GetActiveViewport().GetThumbnailBytes(size, color);
		}

		#endregion
	}
}
