/*
 * Turns the workspace's entities into render input in two ways. RenderEntities walks a list of
 * entities and feeds DataStore triangles for those that are visible, not construction or FEM, and
 * whose color, rendered color or material is not fully opaque. Block references are exploded and
 * walked recursively. RenderMesh and its helpers unpack each mesh kind into triangles.
 * FlattenEntities and CollectVisibleEntities build a flat list of NestedEntity items that carry
 * their parent path, transformation and attributes. RemoveSmallEntities, the isolation checks and
 * IsEntityTransparent then filter or classify that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using SharpDX;
using SharpDX.Direct3D11;
using devDept.Graphics;
using SharpDX.Direct3D;
using SharpDX.Mathematics.Interop;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace
	{
		#region Methods.Private

		/// <summary>
		/// When owner is null, the caller's gfxAttributes object is overwritten in place for each
		/// entity. When owner is set, the entities come from an exploded block and use the
		/// precomputed innerGfxAttributes entry at the same index, so both arrays must have at
		/// least count items.
		/// </summary>
		private void RenderEntities(IList<devDept.Eyeshot.Entities.Entity> entities, int count, BlockKeyedCollection blocks, devDept.Eyeshot.Entities.Entity owner, Stack<BlockReference> parents, GfxAttributesColorAndMaterial gfxAttributes, GfxAttributesColorAndMaterial[] innerGfxAttributes)
		{
			// Snapshot of the incoming attributes, so that each top-level entity starts from the
			// caller's values rather than from the previous entity's propagated ones.
			GfxAttributesColorAndMaterial localGfxAttributes = (GfxAttributesColorAndMaterial)gfxAttributes.Clone();
			for (int i = 0; i < count; ++i)
			{
				var entity = entities[i];

				if (Layers[entity.LayerName].Visible && entity.entityNature != entityNatureType.Construction && entity.entityNature != entityNatureType.FEM && entity.Visible)
				{
					bool localIsSelected = entity.IsSelected(new Stack<BlockReference>(), selectionStatusType.Indirect);
				
					if (owner == null)
					{
						gfxAttributes.Assign(localGfxAttributes);
						gfxAttributes.Propagate(entity, Layers[entity.LayerName], Materials);
					}
					else
					{
						gfxAttributes = innerGfxAttributes[i];
					}

					// Only non-opaque geometry goes further. Block references always pass because
					// their children may be transparent even when the reference is not. A fully
					// opaque triangle is skipped here.
					if (gfxAttributes.GetColor().A != 255 || gfxAttributes.RenderedColor.A != 255 || gfxAttributes.IsMaterialTransparent() || entity is BlockReference)
					{
						if (entity is Triangle)
						{
							var triangle = (Triangle)entity;
							// A missing normal is regenerated before use, because DataStore
							// receives a single face normal for the whole triangle.
							if (triangle.Normal == null) triangle.Regen(0);
							DataStore.AddTriangle(triangle._vertices[0], triangle._vertices[1], triangle._vertices[2], triangle.Normal, gfxAttributes, owner ?? entity, localIsSelected);
						}
						else if (entity is Quad)
						{
							var quad = (Quad)entity;
							if (quad.Normal == null) quad.Regen(0);
							DataStore.AddQuad(quad._vertices[0], quad._vertices[1], quad._vertices[2], quad._vertices[3], quad.Normal, gfxAttributes, owner ?? entity, localIsSelected);
						}
						else
						{
							if (entity is BlockReference)
							{
								var blkRef = (BlockReference)entity;

								var nestedReferences = new Stack<BlockReference>();
								// Explodes the block with a clone of the current attributes, so
								// the reference's own attributes are not changed. innerAttrs
								// returns one attribute set per exploded entity, and the recursive
								// call reads it by index.
								Entity[] ents = blkRef.ExplodeInternal(
									true,
									Layers,
									new TraversalParams(blkRef, blocks, this),
									(GfxAttributesColorAndMaterial)gfxAttributes.Clone(),
									Materials,
									out GfxAttributesColorAndMaterial[] innerAttrs,
									nestedReferences,
									true,
									true,
									false,
									false);

								// blkRef becomes the owner, so every triangle from nested entities
								// is reported to DataStore as belonging to the top-level reference
								// and not to the exploded child.
								RenderEntities(ents, ents.Length, blocks, blkRef, nestedReferences, gfxAttributes, innerAttrs);
							}
							else if (entity is Mesh)
							{
								RenderMesh(owner, gfxAttributes, entity, localIsSelected);
							}
							else if (entity is Surface)
							{
								// Surfaces are tessellated into a smooth mesh on every call, and
								// then go through the same mesh path as Mesh entities.
								Mesh mesh = ((Surface)entity).ConvertToMesh(0, 0, Mesh.natureType.Smooth, true);
								RenderMesh(owner, gfxAttributes, mesh, localIsSelected);
							}
							else if (entity is Solid)
							{
								Solid solid = (Solid)entity;
								// Solids set to regenerate upon change are regenerated here, so
								// their portions are current before they are read.
								if (solid.RegenMode == regenType.UponChange)
								{
									solid.Regen(0);
								}

								GfxAttributesColorAndMaterial outerGfxAttributes = null;
								// With inner colors, each portion propagates its own layer and
								// color from the solid's attributes. Portions that come out fully
								// opaque are skipped, so only translucent portions are added.
								if (solid.UseInnerColors)
								{
									outerGfxAttributes = (GfxAttributesColorAndMaterial)gfxAttributes.Clone();
								}

								for (int j = 0; j < solid.Portions.Count; ++j)
								{
									Solid.Portion portion = solid.Portions[j];

									if (solid.UseInnerColors)
									{
										gfxAttributes.Assign(outerGfxAttributes);
										gfxAttributes.Propagate(portion, Layers[portion.LayerName], Materials);
										if (gfxAttributes.GetColor().A == 255 && gfxAttributes.RenderedColor.A == 255)
											continue;
									}
									RenderMesh(owner, gfxAttributes, portion, localIsSelected);
								}
							}
							else if (entity is Bar)
							{
								Bar bar = (Bar)entity;
								// Each slice makes one quad split into two triangles,
								// A-point2-point3 and point2-D-point3, with vertex normals, so the
								// bar looks round when lit.
								for (int j = 0; j < bar.Slices; ++j)
								{
									Point3D A, point2, point3, D;
									Vector3D normalA, normalB, normalC, normalD;
									Utility.GetSliceVerticesAndNormals(j, bar.Radius, bar.Slices, bar.StartPoint, bar.EndPoint, bar.Vertices, out A, out point2, out point3, out D, out normalA, out normalB, out normalC, out normalD);
									DataStore.AddTriangle(A, point2, point3, normalA, normalB, normalC, gfxAttributes, owner ?? entity, localIsSelected);
									DataStore.AddTriangle(point2, D, point3, normalB, normalD, normalC, gfxAttributes, owner ?? entity, localIsSelected);
								}
							}
							else if (entity is Joint)
							{
								Joint joint = (Joint)entity;
								// The three normal vectors are passed in and filled for each
								// triangle, so the same instances are reused across the loop.
								Vector3D normal = new Vector3D();
								Vector3D normalt1 = new Vector3D();
								Vector3D normalt2 = new Vector3D();
								for (int j = 0; j < joint.Triangles.Length; ++j)
								{
									Point3D A, B, C;
									joint.GetTriangleVerticesAndNormals(j, out A, out B, out C, normal, normalt1, normalt2);
									DataStore.AddTriangle(A, B, C, normal, normalt1, normalt2, gfxAttributes, owner ?? entity, localIsSelected);
								}
							}
							else
							{
								// Only solid hatches have a filled tessellation. Every triangle
								// uses the hatch plane's Z axis as its flat normal, and Region
								// below does the same.
								if (entity is Hatch && ((Hatch)entity).IsSolid())
								{
									var h = (Hatch)entity;
									for (int j = 0; j < h.Triangles.Length; ++j)
									{
										var triangle = h.Triangles[j];
										DataStore.AddTriangle(
											h._vertices[triangle.V1],
											h._vertices[triangle.V2],
											h._vertices[triangle.V3],
											h.Plane.AxisZ,
											gfxAttributes,
											owner ?? entity, localIsSelected
										);
									}
								}
								else if (entity is FastMesh)
								{
									FastMesh f = (FastMesh)entity;

									// Indexed layout: every three entries of TriangleArray are
									// vertex indices, and each index i points to the coordinates
									// at 3i..3i+2 in PointArray and NormalArray. For example,
									// index 5 reads elements 15, 16 and 17.
									if (f.TriangleArray != null)
									{
										for (int j = 0; j < f.TriangleArray.Length; j += 3)
										{
											var i0 = f.TriangleArray[j];
											var i1 = f.TriangleArray[j + 1];
											var i2 = f.TriangleArray[j + 2];

											var P0 = new Point3D(f.PointArray[i0 * 3], f.PointArray[i0 * 3 + 1], f.PointArray[i0 * 3 + 2]);
											var P1 = new Point3D(f.PointArray[i1 * 3], f.PointArray[i1 * 3 + 1], f.PointArray[i1 * 3 + 2]);
											var P2 = new Point3D(f.PointArray[i2 * 3], f.PointArray[i2 * 3 + 1], f.PointArray[i2 * 3 + 2]);

											var N0 = new Vector3D(f.NormalArray[i0 * 3], f.NormalArray[i0 * 3 + 1], f.NormalArray[i0 * 3 + 2]);
											var N1 = new Vector3D(f.NormalArray[i1 * 3], f.NormalArray[i1 * 3 + 1], f.NormalArray[i1 * 3 + 2]);
											var N2 = new Vector3D(f.NormalArray[i2 * 3], f.NormalArray[i2 * 3 + 1], f.NormalArray[i2 * 3 + 2]);				
											
											DataStore.AddTriangle(
												P0,
												P1,
												P2,
												N0,
												N1,
												N2,
												gfxAttributes,
												owner ?? entity, localIsSelected
											);
										}
									}
									else
									{
										// Without a triangle array, the points are taken as a
										// plain triangle list: 9 values per triangle, three xyz
										// triples, with normals in the same positions.
										for (int j = 0; j < f.PointArray.Length; j += 9)
										{
											var P0 = new Point3D(f.PointArray[j], f.PointArray[j + 1], f.PointArray[j + 2]);
											var P1 = new Point3D(f.PointArray[j + 3], f.PointArray[j + 4], f.PointArray[j + 5]);
											var P2 = new Point3D(f.PointArray[j + 6], f.PointArray[j + 7], f.PointArray[j + 8]);

											var N0 = new Vector3D(f.NormalArray[j], f.NormalArray[j + 1], f.NormalArray[j + 2]);
											var N1 = new Vector3D(f.NormalArray[j + 3], f.NormalArray[j + 4], f.NormalArray[j + 5]);
											var N2 = new Vector3D(f.NormalArray[j + 6], f.NormalArray[j + 7], f.NormalArray[j + 8]);

											DataStore.AddTriangle(
												P0,
												P1,
												P2,
												N0,
												N1,
												N2,
												gfxAttributes,
												owner ?? entity, localIsSelected);
										}
									}
								}
								else if (entity is Region)
								{
									Region r = (Region)entity;
									for (int j = 0; j < r.Triangles.Length; ++j)
									{
										var triangle = r.Triangles[j];
										DataStore.AddTriangle(
											r._vertices[triangle.V1],
											r._vertices[triangle.V2],
											r._vertices[triangle.V3],
											r.Plane.AxisZ,
											gfxAttributes,
											owner ?? entity, localIsSelected
									  );
									}
								}
								else if (entity is Brep)
								{
									Brep b = (Brep)entity;
									// Outer faces are rendered first and then every inner face
									// array. Inners may be null, and then only the outer faces are
									// added.
									RenderBrepFaces(owner, gfxAttributes, b, b.Faces, localIsSelected);
									if (b.Inners != null)
										for (int faceIndex = 0; faceIndex < b.Inners.Length; faceIndex++)
										{
											RenderBrepFaces(owner, gfxAttributes, b, b.Inners[faceIndex], localIsSelected);
										}
								}
								else
								{
									// Any other entity type that reaches this point aborts the
									// whole traversal with an exception.
									throw new EyeshotException("Class " + entity.GetType() + " is not supported.");
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Dispatches on MeshNature to pick the triangle layout. Normals are regenerated first when
		/// absent, because every branch indexes mesh.Normals.
		/// </summary>
		private void RenderMesh(Entity owner, GfxAttributesColorAndMaterial gfxAttributes, Entity entity, bool selected)
		{
			Mesh mesh = (Mesh)entity;
			var ts = mesh.Triangles;
			if (mesh.Normals == null)
				mesh.Regen(0);

			switch (mesh.MeshNature)
			{
				case Mesh.natureType.Plain:
					// Plain meshes have one normal per triangle, indexed by the triangle's
					// position.
					RenderFlatTriangles(owner, gfxAttributes, entity, selected, ts, mesh);
					break;
				case Mesh.natureType.Smooth:
					RenderSmoothTriangles(owner, gfxAttributes, entity, selected, ts, mesh);
					break;
				case Mesh.natureType.Textured:

					// The textured layouts are used only when the resolved material has a texture.
					// Without one, they fall back to the untextured path of the same shading kind.
					if (gfxAttributes.Material != null && gfxAttributes.Material.Texture != null)
					{
						for (int i = 0; i < ts.Length; ++i)
						{
							// The cast assumes a Textured mesh stores RichTriangle items, whose
							// T1..T3 index TextureCoords. The normal is still one per triangle.
							var triangle = (RichTriangle)ts[i];
							DataStore.AddTriangle(
								mesh._vertices[triangle.V1],
								mesh._vertices[triangle.V2],
								mesh._vertices[triangle.V3],
								mesh.Normals[i],
								mesh.TextureCoords[triangle.T1],
								mesh.TextureCoords[triangle.T2],
								mesh.TextureCoords[triangle.T3],
								gfxAttributes,
								owner ?? entity, selected);
						}
					}
					else
					{
						RenderFlatTriangles(owner, gfxAttributes, entity, selected, ts, mesh);
					}
					break;
				case Mesh.natureType.SmoothPlusTexture:
					if (gfxAttributes.Material != null && gfxAttributes.Material.Texture != null)
					{
						for (int i = 0; i < ts.Length; ++i)
						{
							// Smooth plus texture needs both the per-vertex normal indices and the
							// texture indices.
							var triangle = (RichSmoothTriangle)ts[i];
							DataStore.AddTriangle(
								mesh._vertices[triangle.V1],
								mesh._vertices[triangle.V2],
								mesh._vertices[triangle.V3],
								mesh.Normals[triangle.N1],
								mesh.Normals[triangle.N2],
								mesh.Normals[triangle.N3],
								mesh.TextureCoords[triangle.T1],
								mesh.TextureCoords[triangle.T2],
								mesh.TextureCoords[triangle.T3],
								gfxAttributes,
								owner ?? entity, selected);
						}
					}
					else
					{
						RenderSmoothTriangles(owner, gfxAttributes, entity, selected, ts, mesh);
					}
					break;
				default:
					// Any MeshNature value not handled above throws, naming both the entity type
					// and the nature.
					throw new EyeshotException("Class " + entity.GetType() + " with " + mesh.MeshNature.ToString() + " MeshNature not supported.");
			}
		}

		private void RenderFlatTriangles(Entity owner, GfxAttributesColorAndMaterial gfxAttributes, Entity entity, bool selected, IndexTriangle[] ts, Mesh mesh)
		{
			for (int j = 0; j < ts.Length; ++j)
			{
				var temporary2 = ts[j];
				DataStore.AddTriangle(
					mesh._vertices[temporary2.V1],
					mesh._vertices[temporary2.V2],
					mesh._vertices[temporary2.V3],
					mesh.Normals[j],
					gfxAttributes,
					owner ?? entity,
					selected
				);
			}
		}

		/// <summary>
		/// Smooth shading: triangles are cast to SmoothTriangle, and their N1..N3 give one normal
		/// index per vertex.
		/// </summary>
		private void RenderSmoothTriangles(Entity owner, GfxAttributesColorAndMaterial gfxAttributes, Entity entity, bool selected, IndexTriangle[] ts, Mesh mesh)
		{
			for (int j = 0; j < ts.Length; ++j)
			{
				var temporary2 = (SmoothTriangle)ts[j];
				DataStore.AddTriangle(
					mesh._vertices[temporary2.V1],
					mesh._vertices[temporary2.V2],
					mesh._vertices[temporary2.V3],
					mesh.Normals[temporary2.N1],
					mesh.Normals[temporary2.N2],
					mesh.Normals[temporary2.N3],
					gfxAttributes,
					owner ?? entity,
					selected
				);
			}
		}

		/// <summary>
		/// Each face's tessellation stores flat arrays: three indices per triangle, each multiplied
		/// by 3 to reach an xyz triple in PointArray and NormalArray. For example, index 4 reads
		/// elements 12, 13 and 14. Normal values are widened to double.
		/// </summary>
		private void RenderBrepFaces(Entity owner, GfxAttributesColorAndMaterial gfxAttributes, Brep entity, Brep.Face[] faces, bool selected)
		{
			foreach (Brep.Face face in faces)
			{
				var ft = face.Tessellation;
				for (int i = 0; i < ft.TriangleArray.Length; i += 3)
				{
					var i0 = 3 * ft.TriangleArray[i];
					var i1 = 3 * ft.TriangleArray[i + 1];
					var i2 = 3 * ft.TriangleArray[i + 2];

					var i0_1 = i0 + 1;
					var i1_1 = i1 + 1;
					var i2_1 = i2 + 1;
					var i0_2 = i0 + 2;
					var i1_2 = i1 + 2;
					var i2_2 = i2 + 2;

					Point3D P0 = new Point3D(ft.PointArray[i0], ft.PointArray[i0_1], ft.PointArray[i0_2]);
					Point3D P1 = new Point3D(ft.PointArray[i1], ft.PointArray[i1_1], ft.PointArray[i1_2]);
					Point3D P2 = new Point3D(ft.PointArray[i2], ft.PointArray[i2_1], ft.PointArray[i2_2]);

					Vector3D N0 = new Vector3D((double)ft.NormalArray[i0], (double)ft.NormalArray[i0_1], (double)ft.NormalArray[i0_2]);
					Vector3D N1 = new Vector3D((double)ft.NormalArray[i1], (double)ft.NormalArray[i1_1], (double)ft.NormalArray[i1_2]);
					Vector3D N2 = new Vector3D((double)ft.NormalArray[i2], (double)ft.NormalArray[i2_1], (double)ft.NormalArray[i2_2]);

					DataStore.AddTriangle(P0, P1, P2, N0, N1, N2, gfxAttributes, owner ?? entity, selected);
				}
			}
		}

		/// <summary>
		/// True when any layer, or any entity of any block, has been flagged since the last
		/// FlattenEntities call, which clears these same flags.
		/// </summary>
		private bool IsFlattenTreeDirty()
		{
			if (Layers.Any(a => a.isDirtyForFlattenTree))
				return true;

			foreach (var bl in Blocks)
				if (bl.Entities.Any(a => a.isDirtyForFlattenTree))
					return true;

			return false;
		}

		/// <returns>Flat tree of entities; filters out invisible objects/parents</returns>
		internal List<Entity> FlattenEntities()
		{
			// The dirty flags are cleared before the tree is rebuilt, so IsFlattenTreeDirty
			// reports false until something is flagged again.
			foreach (var l in Layers)
				l.isDirtyForFlattenTree = false;
			
			foreach (var bl in Blocks)
				foreach (var entity in bl.Entities)
					entity.isDirtyForFlattenTree = false;

			// Reset before the rebuild. CollectVisibleEntities sets it again if it collects any
			// polygonal entity.
			IsUpdatePending = false;
			return BuildFlatTree(GetEntitiesForDisplay(), GetAllBlocks(), 0);
		}

		/// <summary>
		/// Builds the parameters that IsSmall uses for the active viewport. When a current
		/// transformation exists, it is combined with the camera's model-view-projection matrix, so
		/// the size test sees transformed geometry.
		/// </summary>
		private IsSmallParams CreateSmallParams(double threshold)
		{
			var viewFrame = ActiveViewport().GetViewFrame();

			var mvp = ActiveViewport().Camera.GetModelViewProjectionMatrix(false);

			if (CurrentTransformation != null)
				mvp = Utility.MultMatrixd(CurrentTransformation.MatrixAsVectorByColumn, mvp);

			return new IsSmallParams
			{
				ModelViewProj = mvp,
				ViewFrame = viewFrame,
				SmallSize = threshold,
				RenderContext = ActiveRenderContext
			};
		}

		/// <summary>
		/// The selected-entities cache is always dropped. Entities3 is dropped only on a full
		/// clear, and the progressive state is reset in both cases.
		/// </summary>
		internal void ClearCaches(bool clearAll)
		{
			if (SelectedEntities != null)
			{
				SelectedEntities.Clear();
				SelectedEntities = null;
			}

			if (clearAll)
				Entities3 = null;

			ResetProgressiveState();
		}

		/// <summary>
		/// Stack.CopyTo writes the items from top to bottom, so reversing and pushing them back
		/// keeps their order. The result has the workspace Parents at the bottom and the given
		/// parents above them. For example, Parents [B,A] and parents [D,C] (top first) give
		/// D,C,B,A.
		/// </summary>
		private Stack<BlockReference> MergeParentStack(Stack<BlockReference> parents)
		{
			var lhs = new BlockReference[Parents.Count];
			Parents.CopyTo(lhs, 0);
			Array.Reverse(lhs);

			var fullStack = new Stack<BlockReference>(lhs);

			var rhs = new BlockReference[parents.Count];
			parents.CopyTo(rhs, 0);
			Array.Reverse(rhs);

			foreach (var parent in rhs)
			{
				fullStack.Push(parent);
			}

			return fullStack;
		}

		/// <summary>
		/// Recursive walk that fills filteredFlatTree. The parents stack is shared and is pushed
		/// and popped around each block reference. sel carries an inherited selection, ol turns off
		/// selection highlighting below, and alreadyDisplayed carries isolation visibility down to
		/// the children.
		/// </summary>
		private void CollectVisibleEntities(IList<Entity> entities, BlockKeyedCollection blocks, Stack<BlockReference> parents, Transformation currentTransformation, GfxAttributesWire gfxAttributes, int level, bool sel, bool ol, bool alreadyDisplayed, BlockReference pbr, List<Entity> filteredFlatTree)
		{
			double fullScaleFactor = currentTransformation.MaxAbsScaleFactor;

			foreach (var entity in entities)
			{
				if (entity.IsSketchEntity()) // don't draw sketch entities
					continue;

				Layer layer = Layers.GetItemFast(entity.LayerName);
				// The merged path that includes the workspace Parents is built only when pbr is
				// set, and it is used only for the GetVisibility test. The other checks use the
				// local parents.
				var entityParents = pbr != null ? MergeParentStack(parents) : parents;

				if (entity is AttributeReferenceData attref && !attref.IsVisible(parents, Layers, AttributeReferenceVisibilityMode))
					continue;

				if (entity is Entities.Attribute attrib && attrib.IsHidden(parents, this))
					continue;

				if (entity.GetVisibility(entityParents) && layer.Visible && entity.IsValidForDraw())
				{
					bool ao = alreadyDisplayed || IsVisibleInIsolation(parents, entity);
					// An entity counts as selected when an ancestor was or when it is indirectly
					// selected, but never while ol is set.
					bool s = !ol && (sel || entity.IsSelected(parents, selectionStatusType.Indirect));

					if (entity is BlockReference blkRef)
					{
						var localGfxAttributes = gfxAttributes.Clone() as GfxAttributesWire;

						localGfxAttributes.Propagate(entity, layer, Materials);
						localGfxAttributes.PropagateLayer0(entity, layer);

						parents.Push(blkRef);

						var blockEntities = blkRef.GetEntities(blocks);

						// Below a ParentBlockReference, or below a reference that already had ol
						// set, children get ol set, which turns off their selection state.
						var any = ol || blkRef is ParentBlockReference;

						CollectVisibleEntities(
							blockEntities,
							blocks,
							parents,
							(currentTransformation * blkRef.GetFullTransformation(blocks)),
							localGfxAttributes,
							level + 1,
							s,
							any,
							ao,
							pbr,
							filteredFlatTree);

						parents.Pop();
					}
					else
					{
						// WireAttributes is one shared field. It is reset from the inherited
						// attributes and propagated for each leaf entity before the NestedEntity
						// is built.
						WireAttributes.Assign(gfxAttributes);
						WireAttributes.Propagate(entity, layer, Materials);

						var nestedEntity = new NestedEntity(
							entity,
							WireAttributes,
							parents,
							level == 0 ? null : currentTransformation,
							fullScaleFactor,
							sel,
							s,
							ol || !ao);

						IsUpdatePending |= entity.IsPolygonal();

						filteredFlatTree.Add(nestedEntity);
					}
				}
			}
		}

		private bool IsVisibleInIsolation(IIsolateParams i, Entity ent)
		{
			// An isolated parent makes every descendant visible without checking the path.
			return i.ParentIsolated || IsVisibleInIsolation(i.Parents, ent);
		}

		/// <summary>
		/// With no isolation data the result is true. With block path pairs, the entity and its
		/// exact parent stack must match a pair, compared top first. Otherwise the name checked
		/// against isolatedBlockNames is the reference's own block, then the innermost parent's
		/// block, then the open block at top level.
		/// </summary>
		private bool IsVisibleInIsolation(Stack<BlockReference> parents, Entity ent)
		{
			var retVal = true;
			if (blockPathPairs != null)
			{
				retVal = false;
				foreach (var tuple in blockPathPairs)
				{
					if (ent == tuple.Item2 && parents.SequenceEqual(tuple.Item1))
					{
						retVal = true;
						break;
					}
				}
			}
			else if (isolatedBlockNames != null)
			{
				var blkRef = ent as BlockReference;

				var lastBlkName = blkRef != null ? blkRef.BlockName : (parents.Count > 0 ? parents.Peek().BlockName : OpenBlock.Name);
				retVal = isolatedBlockNames.Contains(lastBlkName);
			}

			return retVal;
		}

		/// <summary>
		/// Keeps the entities that IsSmall rejects for the given threshold, in their original
		/// order. The list is returned unchanged when no parameters were built.
		/// </summary>
		private List<Entity> RemoveSmallEntities(List<Entity> lst, double SmallSize)
		{
			// build "small area" filter
			IsSmallParams smallAreaParams = CreateSmallParams(SmallSize);
			if (smallAreaParams is not null)
			{
				var filteredFlatTree = new List<Entity>(lst.Count);

				foreach (var entity in lst)
				{
					if (!entity.IsSmall(smallAreaParams))
						filteredFlatTree.Add(entity);
				}

				return filteredFlatTree;
			}

			return lst;
		}

		/// <summary>
		/// The result is true for an entity that is not found transparent. It is also true for
		/// entities matched by IsGrayMinFr, and for non-polygonal entities when
		/// AccurateTransparency is on.
		/// </summary>
		private bool IsEntityTransparent(Entity entity, Viewport vp)
		{
			string matName = entity.MaterialName;
			// Entities forced to gray are judged by the substituted gray color rather than their
			// own color.
			System.Drawing.Color color = entity is NestedEntity forceGrayEntity && forceGrayEntity.ForceGray ?
				ComputeNonCurrentEntityColor(entity, entity.Color, false, true) : entity.Color;

			bool retVal = false;
			switch (vp.DisplayMode)
			{
				case displayType.EnhancedWireframe:
					// In enhanced wireframe, surface entities take their transparency from the
					// resolved material. Every other entity uses only the color's alpha.
					if (UtilityEx.IsSurfaceEntity(entity))
					{
						retVal = GfxAttributesColor.GetMaterial(Materials, matName, color, DefaultMaterial, entity is NestedEntity forceGrayEntity2 && forceGrayEntity2.ForceGray, this, entity, true).IsTransparent();
					}
					else
					{
						retVal = color.A != 255;
					}
					break;
				case displayType.Rendered:
					{
						// In rendered mode, a non-opaque color or a named material that is
						// transparent is enough. An empty material name skips the material lookup.
						retVal = color.A != 255 || !string.IsNullOrEmpty(matName) && Materials[matName].IsTransparent();
					}
					break;

				case displayType.Flat:
				case displayType.Wireframe:
				default:
					retVal = color.A != 255;
					break;
			}
			
			// Picture entities can change the result through the ref argument.
			UpdatePictureTransparency(entity, ref retVal);

			return !retVal || NestedEntity.IsGrayMinFr(entity) || (AccurateTransparency && !entity.IsPolygonal());
		}
		#endregion

		#region IWorkspace Members

		ISelectionSettings IWorkspace.Selection => Selection;

		IViewport IWorkspace.ActiveViewport => ActiveViewport();
		/// <summary>
		/// Builds a new array on every read, so the returned list is a snapshot and changes to it
		/// do not alter Viewports.
		/// </summary>
		IList<IViewport> IWorkspace.Viewports
		{
			get
			{
				var iViewports = new IViewport[Viewports.Count];

				for (int i = 0; i < Viewports.Count; i++)
					iViewports[i] = Viewports[i];

				return iViewports;
			}
		}
		#endregion
	}
}
