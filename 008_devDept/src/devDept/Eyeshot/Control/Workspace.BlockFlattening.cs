/*
 * Turns the workspace's entity and block tree into flat lists for drawing, and feeds the triangles
 * of transparent entities to SceneData. GetFlattenedEntities either rebuilds the list on every
 * call through FlattenTree, or, under adaptive batching, caches it in VisibleEntities until a
 * layer or block entity is marked dirty, then drops entities that are small under the current
 * camera. FlattenBlockEntities walks block references recursively. It keeps the chain of parent
 * references in a stack that is pushed before and popped after each descent, and combines
 * transforms and wire attributes on the way down. RenderEntities walks exploded block references
 * in a similar way for transparency, sending each entity type to code that emits triangles with
 * the color and material propagated from its layer and parents.
 */
#region usings
using System;
using System.Collections.Generic;
using System.Linq;

using devDept.Geometry;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using static devDept.Eyeshot.Environment;

#endregion

namespace devDept.Eyeshot.Control
{
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		#region Transparent entities

		/// <summary>
		/// Adds the triangles of the transparent entities of a list to the scene data.
		/// </summary>
		/// <param name="currentBlockReferenceEntity">BlockReference that contains the block that's being regenerated in a recursive way.</param>
		private void RenderEntities( IList<Entity> entityList, int entityCount, BlockKeyedCollection blocks, Entity currentBlockReferenceEntity, Stack<BlockReference> parentBlockReferenceChain, GfxAttributesColorAndMaterial externalParentLayerAttributes, GfxAttributesColorAndMaterial[] entityGfxAttributes)
		{
			// Snapshot of the incoming attributes. At top level, each entity restarts from this
			// copy, so one entity's propagated color never leaks into the next.
			var propagatedSelection = (GfxAttributesColorAndMaterial)externalParentLayerAttributes.Clone();

			for( int i = 0; i < entityCount; i++ )
			{
				Entity ent = entityList[i];

				// Hidden layers, excluded or sketch geometry, and invisible entities emit nothing,
				// and block references among them are not expanded.
				if( !Layers[ent.LayerName].Visible || ent.entityNature == entityNatureType.Excluded || ent.entityNature == entityNatureType.SketchGeo || !ent.Visible ) continue;

				// Selection is tested with an empty parent chain, so only the entity's own
				// owner-level selection counts here.
				bool forceSelected = ent.IsSelected(new Stack<BlockReference>(), selectionStatusType.Owner);

				// Applies a different attribute for each entity.
				if( currentBlockReferenceEntity == null )
				{
					// Propagates layer, block instance or entity external color/material properties.
					externalParentLayerAttributes.Assign(propagatedSelection);
					externalParentLayerAttributes.Propagate(ent, Layers[ent.LayerName], WorkspaceMaterials);
				}
				else
				{
					// Inside an exploded block, the attributes come from the array built by
					// ExplodeInternal, which is parallel to the entity list: entity i uses
					// entityGfxAttributes[i].
					externalParentLayerAttributes = entityGfxAttributes[i];
				}

				// Only transparent entities are emitted: color or rendered color alpha below 255,
				// or a transparent material. Block references always pass, so that transparent
				// children inside them are still found by the recursion.
				if( externalParentLayerAttributes.GetColor().A != 255 || externalParentLayerAttributes.RenderedColor.A != 255 || externalParentLayerAttributes.IsMaterialTransparent() || ent is BlockReference ) // Finally, if it is a transparent entity we flatten it.
				{
					if( ent is Triangle )
					{
						Triangle temp = (Triangle)ent;
						// A triangle without a normal is regenerated first, because AddTriangle
						// needs the face normal.
						if( temp.Normal == null ) temp.Regen(0);
						// Triangles are attributed to the enclosing block reference when there is
						// one, otherwise to the entity itself. The same rule is applied for every
						// type below.
						SceneData.AddTriangle(temp._vertices[ 0 ], temp._vertices[ 1 ], temp._vertices[ 2 ], temp.Normal, externalParentLayerAttributes, currentBlockReferenceEntity ?? ent, forceSelected);
					}
					else if( ent is Quad )
					{
						Quad temp = (Quad)ent;
						if( temp.Normal == null ) temp.Regen(0);
						SceneData.AddQuad(temp._vertices[ 0 ], temp._vertices[ 1 ], temp._vertices[ 2 ], temp._vertices[ 3 ], temp.Normal, externalParentLayerAttributes, currentBlockReferenceEntity ?? ent, forceSelected);
					}
					else if( ent is BlockReference )
					{
						BlockReference temp = (BlockReference)ent;
						Stack<BlockReference> parentChainStack = new Stack<BlockReference>();
						// Explodes the reference into its entities and, through layerAttributes,
						// gives one attribute set per returned entity. The clone keeps
						// ExplodeInternal from changing the attributes used by this loop.
						var entities = temp.ExplodeInternal(true, Layers, new TraversalParams(temp, blocks, this), (GfxAttributesColorAndMaterial)externalParentLayerAttributes.Clone(), WorkspaceMaterials, out var layerAttributes, parentChainStack, true, true, false, false);

						// Recursion with this reference as owner. The nested call takes each
						// child's attributes from layerAttributes instead of propagating again.
						RenderEntities(entities, entities.Length, blocks, temp, parentChainStack, externalParentLayerAttributes, layerAttributes);
					}
					else if( ent is Mesh )
					{
						RenderMesh(currentBlockReferenceEntity, externalParentLayerAttributes, ent, forceSelected);
					}
					else if( ent is Surface )
					{
						// A surface is turned into a smooth mesh on each call and rendered like
						// any other mesh; the mesh is not stored.
						Mesh meshTemp = ((Surface)ent).ConvertToMesh(0, 0, Mesh.natureType.Smooth, true);
						RenderMesh(currentBlockReferenceEntity, externalParentLayerAttributes, meshTemp, forceSelected);
					}
					else if( ent is Solid )
					{
						Solid temp = (Solid)ent;

						// Portions are only valid after regeneration, so a pending regen is done
						// before they are read.
						if( temp.RegenMode == regenType.RegenNeeded ) temp.Regen(0);

						GfxAttributesColorAndMaterial entityPropagatedSelection = null;

						if( temp.UseInnerColors )
						{
							// With inner colors, each portion restarts from this copy of the
							// entity's attributes before its own color is propagated.
							entityPropagatedSelection = (GfxAttributesColorAndMaterial)externalParentLayerAttributes.Clone();
						}

						for( int portionIndex = 0; portionIndex < temp.Portions.Count; ++portionIndex )
						{
							Solid.Portion portion = temp.Portions[portionIndex];

							if( temp.UseInnerColors )
							{
								externalParentLayerAttributes.Assign(entityPropagatedSelection);
								externalParentLayerAttributes.Propagate(portion, Layers[portion.LayerName], WorkspaceMaterials);

								// An opaque portion of a solid that uses inner colors is skipped,
								// so only its transparent portions reach SceneData. Without inner
								// colors, every portion is emitted with the entity's attributes.
								if( externalParentLayerAttributes.GetColor().A == 255 && externalParentLayerAttributes.RenderedColor.A == 255 ) continue;
							}

							RenderMesh(currentBlockReferenceEntity, externalParentLayerAttributes, portion, forceSelected);
						}
					}
					else if( ent is Bar )
					{
						Bar temp = (Bar)ent;
						Bar bar = temp;
						// Each slice is one quad of the bar's side, split into two triangles. For
						// example, 16 slices give 32 triangles.
						for( int slice = 0; slice < bar.Slices; slice++ )
						{
							devDept.Geometry.Utility.GetSliceVerticesAndNormals(slice, bar.Radius, bar.Slices, bar.StartPoint, bar.EndPoint, temp.Vertices, out Point3D p1, out Point3D p2, out Point3D p3, out Point3D p4, out Vector3D v1, out Vector3D v2, out Vector3D v3, out Vector3D v4);
							SceneData.AddTriangle(p1, p2, p3, v1, v2, v3, externalParentLayerAttributes, currentBlockReferenceEntity ?? ent, forceSelected); // Part 1 of 2 of slice.
							SceneData.AddTriangle(p2, p4, p3, v2, v4, v3, externalParentLayerAttributes, currentBlockReferenceEntity ?? ent, forceSelected); // Part 2 of 2 of slice.
						}
					}
					else if( ent is Joint )
					{
						Joint mesh = (Joint)ent;
						// These three vectors are created once and filled by
						// GetTriangleVerticesAndNormals for each triangle.
						Vector3D n0 = new Vector3D(), n1 = new Vector3D(), n2 = new Vector3D();
						for( int k = 0; k < mesh.Triangles.Length; k++ )
						{
							mesh.GetTriangleVerticesAndNormals(k, out Point3D p0, out Point3D p1, out Point3D p2, n0, n1, n2);

							SceneData.AddTriangle(p0, p1, p2, n0, n1, n2, externalParentLayerAttributes, currentBlockReferenceEntity ?? ent, forceSelected);
						}
					}
					else if( ent is Hatch hatch && hatch.IsSolid() )
					{
						for( int ii = 0; ii < hatch.Triangles.Length; ii++ )
						{
							IndexTriangle tr = hatch.Triangles[ii];
							// A solid hatch is planar, so all its triangles share the plane's Z
							// axis as normal.
							SceneData.AddTriangle(hatch._vertices[ tr.V1 ], hatch._vertices[ tr.V2 ], hatch._vertices[ tr.V3 ], hatch.Plane.AxisZ, externalParentLayerAttributes, currentBlockReferenceEntity ?? ent, forceSelected);
						}
					}
					else if( ent is FastMesh )
					{
						FastMesh temp = (FastMesh)ent;

						// With a TriangleArray, the mesh is indexed: three vertex indices per
						// triangle, and three floats per point starting at index*3.
						if( temp.TriangleArray != null )
						{
							for( int k = 0; k < temp.TriangleArray.Length; k += 3 )
							{
								int v1, v2, v3, n1, n2, n3;
								v1 = temp.TriangleArray[ k + 0 ]; v2 = temp.TriangleArray[ k + 1 ]; v3 = temp.TriangleArray[ k + 2 ];
								// Normals are looked up with the same vertex indices as the
								// points.
								n1 = temp.TriangleArray[ k + 0 ]; n2 = temp.TriangleArray[ k + 1 ]; n3 = temp.TriangleArray[ k + 2 ];
								// Example: if the indices are 4, 5 and 6, p0 is read from
								// PointArray[12..14], p1 from [15..17] and p2 from [18..20].
								Point3D p0 = new Point3D(temp.PointArray[ v1 * 3 + 0 ], temp.PointArray[ v1 * 3 + 1 ], temp.PointArray[ v1 * 3 + 2 ]);
								Point3D p1 = new Point3D(temp.PointArray[ v2 * 3 + 0 ], temp.PointArray[ v2 * 3 + 1 ], temp.PointArray[ v2 * 3 + 2 ]);
								Point3D p2 = new Point3D(temp.PointArray[ v3 * 3 + 0 ], temp.PointArray[ v3 * 3 + 1 ], temp.PointArray[ v3 * 3 + 2 ]);
								Vector3D v0 = new Vector3D(temp.NormalArray[ n1 * 3 + 0 ], temp.NormalArray[ n1 * 3 + 1 ], temp.NormalArray[ n1 * 3 + 2 ]);
								Vector3D v11 = new Vector3D(temp.NormalArray[ n2 * 3 + 0 ], temp.NormalArray[ n2 * 3 + 1 ], temp.NormalArray[ n2 * 3 + 2 ]);
								Vector3D v22 = new Vector3D(temp.NormalArray[ n3 * 3 + 0 ], temp.NormalArray[ n3 * 3 + 1 ], temp.NormalArray[ n3 * 3 + 2 ]);
								SceneData.AddTriangle(p0, p1, p2, v0, v11, v22, externalParentLayerAttributes, currentBlockReferenceEntity ?? ent, forceSelected);
							}
						}
						else
						{
							// Each triangle takes 9 floats.
							for( int k = 0; k < temp.PointArray.Length; k += 9 )
							{
								// Without indices, triangle k/9 reads its points from
								// PointArray[k..k+8]. For example, k = 9 is the second triangle.
								// Normals use the same offsets.
								Point3D p1 = new Point3D(temp.PointArray[ k + 0 ], temp.PointArray[ k + 1 ], temp.PointArray[ k + 2 ]);
								Point3D p2 = new Point3D(temp.PointArray[ k + 3 ], temp.PointArray[ k + 4 ], temp.PointArray[ k + 5 ]);
								Point3D p3 = new Point3D(temp.PointArray[ k + 6 ], temp.PointArray[ k + 7 ], temp.PointArray[ k + 8 ]);
								Vector3D v1 = new Vector3D(temp.NormalArray[ k + 0 ], temp.NormalArray[ k + 1 ], temp.NormalArray[ k + 2 ]);
								Vector3D v2 = new Vector3D(temp.NormalArray[ k + 3 ], temp.NormalArray[ k + 4 ], temp.NormalArray[ k + 5 ]);
								Vector3D v3 = new Vector3D(temp.NormalArray[ k + 6 ], temp.NormalArray[ k + 7 ], temp.NormalArray[ k + 8 ]);
								SceneData.AddTriangle(p1, p2, p3, v1, v2, v3, externalParentLayerAttributes, currentBlockReferenceEntity ?? ent, forceSelected);
							}
						}
					}
					else if( ent is Region )
					{
						Region temp = (Region)ent;
						for( int k = 0; k < temp.Triangles.Length; k++ )
						{
							IndexTriangle tr = temp.Triangles[ k ];
							// A region is planar, so one shared normal, the plane's Z axis, serves
							// every triangle.
							SceneData.AddTriangle(temp._vertices[ tr.V1 ], temp._vertices[ tr.V2 ], temp._vertices[ tr.V3 ], temp.Plane.AxisZ, externalParentLayerAttributes, currentBlockReferenceEntity ?? ent, forceSelected);
						}
					}
					else if( ent is Brep )
					{
						Brep temp = (Brep)ent;
						// Outer faces are rendered first, then the faces of each inner set, if the
						// brep has any.
						RenderBrepFaces(currentBlockReferenceEntity, externalParentLayerAttributes, temp, temp.Faces, forceSelected);

						if( temp.Inners != null )
						{
							for( int k = 0; k < temp.Inners.Length; k++ )
							{
								RenderBrepFaces(currentBlockReferenceEntity, externalParentLayerAttributes, temp, temp.Inners[ k ], forceSelected);
							}
						}
					}
					else
					{
						// Any entity type not matched above throws instead of being skipped
						// silently.
						throw new EyeshotException(ResourceStrings.GetString(984722790) + ent.GetType() + ResourceStrings.GetString(984987082));
					}
				}
			}
		}

		/// <summary>
		/// Emits a mesh's triangles in the way its MeshNature selects. parentEntity, when set, is
		/// recorded as the owner in place of the mesh.
		/// </summary>
		private void RenderMesh(Entity parentEntity, GfxAttributesColorAndMaterial appliedAttributes, Entity ent, bool forceSelected)
		{
			Mesh msh = (Mesh)ent;
			IndexTriangle[] tris = msh.Triangles;
			// Normals are regenerated if missing, because every branch below reads msh.Normals.
			if (msh.Normals == null) msh.Regen(0);

			if (msh.MeshNature == Mesh.natureType.Basic)
			{
				// Basic meshes have one normal per triangle, indexed by triangle position.
				RenderFlatMeshTriangles(parentEntity, appliedAttributes, ent, forceSelected, tris, msh);
			}
			else if (msh.MeshNature == Mesh.natureType.Smooth)
			{
				RenderSmoothMeshTriangles(parentEntity, appliedAttributes, ent, forceSelected, tris, msh);
			}
			else if (msh.MeshNature == Mesh.natureType.TextureBasic)
			{
				// Textured natures use texture coordinates only when the applied material actually
				// has a texture. Otherwise they fall back to the plain flat or smooth path.
				if (appliedAttributes.Material != null && appliedAttributes.Material.Texture != null)
				{
					for (int i = 0; i < tris.Length; i++)
					{
						// The cast assumes a TextureBasic mesh stores RichTriangle items, which
						// hold the texture-coordinate indices T1..T3.
						RichTriangle rt = (RichTriangle)tris[i];
						SceneData.AddTriangle(msh._vertices[rt.V1], msh._vertices[rt.V2], msh._vertices[rt.V3],
													msh.Normals[i],
													msh.TextureCoords[rt.T1], msh.TextureCoords[rt.T2], msh.TextureCoords[rt.T3],
													appliedAttributes, parentEntity ?? ent, forceSelected);
					}
				}
				else
				{
					RenderFlatMeshTriangles(parentEntity, appliedAttributes, ent, forceSelected, tris, msh);
				}
			}
			else if (msh.MeshNature == Mesh.natureType.TextureSmooth)
			{
				if (appliedAttributes.Material != null && appliedAttributes.Material.Texture != null)
				{
					for (int i = 0; i < tris.Length; i++)
					{
						// TextureSmooth triangles carry both per-vertex normal indices N1..N3 and
						// texture indices T1..T3.
						RichSmoothTriangle rt = (RichSmoothTriangle)tris[i];
						SceneData.AddTriangle(msh._vertices[rt.V1], msh._vertices[rt.V2], msh._vertices[rt.V3],
													msh.Normals[rt.N1], msh.Normals[rt.N2], msh.Normals[rt.N3],
													msh.TextureCoords[rt.T1], msh.TextureCoords[rt.T2], msh.TextureCoords[rt.T3],
													appliedAttributes, parentEntity ?? ent, forceSelected);
					}
				}
				else
				{
					RenderSmoothMeshTriangles(parentEntity, appliedAttributes, ent, forceSelected, tris, msh);
				}
			}
			else
			{
				// Any other mesh nature throws.
				throw new EyeshotException(ResourceStrings.GetString(984722790) + ent.GetType() + ResourceStrings.GetString(984987034) + msh.MeshNature.ToString() + ResourceStrings.GetString(984987068));
			}
		}

		private void RenderFlatMeshTriangles(Entity parentEntity, GfxAttributesColorAndMaterial appliedAttributes, Entity ent, bool forceSelected, IndexTriangle[] tris, Mesh msh)
		{
			for (int i = 0; i < tris.Length; i++)
			{
				IndexTriangle tr = tris[i];
				// Flat shading: the normal of triangle i is Normals[i], shared by its three
				// vertices.
				SceneData.AddTriangle(msh._vertices[tr.V1], msh._vertices[tr.V2], msh._vertices[tr.V3],
											msh.Normals[i],
											appliedAttributes, parentEntity ?? ent, forceSelected);
			}
		}

		private void RenderSmoothMeshTriangles(Entity parentEntity, GfxAttributesColorAndMaterial appliedAttributes, Entity ent, bool forceSelected, IndexTriangle[] tris, Mesh msh)
		{
			for (int i = 0; i < tris.Length; i++)
			{
				// Smooth shading: the cast assumes SmoothTriangle items, whose N1..N3 pick one
				// normal per vertex.
				SmoothTriangle tr = (SmoothTriangle)tris[i];
				SceneData.AddTriangle(msh._vertices[tr.V1], msh._vertices[tr.V2], msh._vertices[tr.V3],
											msh.Normals[tr.N1], msh.Normals[tr.N2], msh.Normals[tr.N3],
											appliedAttributes, parentEntity ?? ent, forceSelected);
			}
		}

		private void RenderBrepFaces(Entity parentEntity, GfxAttributesColorAndMaterial appliedAttributes, Brep ent, Brep.Face[] faces, bool forceSelected)
		{
			foreach (Brep.Face f in faces)
			{
				FastMesh tt = f.Tessellation;
				// Each face's tessellation is an indexed FastMesh, walked three indices at a time.
				for (int i = 0; i < tt.TriangleArray.Length; i += 3)
				{
					// Index times 3 is the offset of the x coordinate; +1 and +2 give y and z.
					// Example: index 7 reads floats 21, 22 and 23.
					int nt1 = 3 * tt.TriangleArray[ i + 0 ],
						nt2 = 3 * tt.TriangleArray[ i + 1 ],
						nt3 = 3 * tt.TriangleArray[ i + 2 ];

					int nt10 = nt1 + 1, nt11 = nt1 + 2;
					int nt20 = nt2 + 1, nt21 = nt2 + 2;
					int nt30 = nt3 + 1, nt31 = nt3 + 2;

					Point3D p0 = new Point3D(tt.PointArray[ nt1 ], tt.PointArray[ nt10 ], tt.PointArray[ nt11 ]);
					Point3D p1 = new Point3D(tt.PointArray[ nt2 ], tt.PointArray[ nt20 ], tt.PointArray[ nt21 ]);
					Point3D p2 = new Point3D(tt.PointArray[ nt3 ], tt.PointArray[ nt30 ], tt.PointArray[ nt31 ]);

					// Normals are stored with the same layout and offsets as the points.
					Vector3D v0 = new Vector3D(tt.NormalArray[ nt1 ], tt.NormalArray[ nt10 ], tt.NormalArray[ nt11 ]);
					Vector3D v1 = new Vector3D(tt.NormalArray[ nt2 ], tt.NormalArray[ nt20 ], tt.NormalArray[ nt21 ]);

					Vector3D v2 = new Vector3D(tt.NormalArray[ nt3 ], tt.NormalArray[ nt30 ], tt.NormalArray[ nt31 ]);
					SceneData.AddTriangle(p0, p1, p2, v0, v1, v2, appliedAttributes, parentEntity ?? ent, forceSelected);
				}
			}
		}
		#endregion

		#region Block collection

		/// <summary>
		/// Gets the <see cref="BlockKeyedCollection"/> used by the flattening.
		/// </summary>
		private BlockKeyedCollection GetBlocks()
		{
			return BlockRegistry;
		}

		/// <summary>
		/// Sets the <see cref="BlockKeyedCollection"/> used by the flattening.
		/// </summary>
		/// <param name="blocks"><see cref="BlockKeyedCollection"/> instance.</param>
		private void SetBlocks(BlockKeyedCollection blocks)
		{
			BlockRegistry = blocks;
		}
		#endregion

		#region FlattenTree

		/// <summary>
		/// Flattens the whole data structure for rendering.
		/// </summary>
		/// <returns></returns>
		internal List<Entity> GetFlattenedEntities()
		{
			// Under adaptive batching, the flattened list is cached and only the small-entity
			// filter runs on each call.
			if (ShouldAdaptBatchSize())
			{
				// The cache is rebuilt when it is empty or when a layer or block entity changed
				// since the last flatten.
				if (VisibleEntities == null || HasDirtyEntities())
				{
					// Flattened without size culling, so the cached list stays valid when the
					// camera moves. Culling is applied afterwards by FilterSmallEntities.
					VisibleEntities = FlattenTree(false);
				}

				return FilterSmallEntities(VisibleEntities, 1);
			}

			// Without adaptive batching, the tree is flattened on every call with size culling
			// applied during the walk.
			return FlattenTree(true);
		}

		/// <summary>
		/// Determines if any dirty flag is set.
		/// </summary>
		/// <returns></returns>
		private bool HasDirtyEntities()
		{
			// Layers are checked first. Block entities are scanned only if no layer is dirty, and
			// the scan stops at the first dirty one.
			bool dirtyForFlattenTree = Layers.Any(l => l.isDirtyForFlattenTree);
			if (!dirtyForFlattenTree)
			{
				foreach (Block b in Blocks)
				{
					dirtyForFlattenTree = b.Entities.Any(a => { return a.isDirtyForFlattenTree; });
					if (dirtyForFlattenTree)
						break;
				}
			}
			return dirtyForFlattenTree;
		}

		/// <summary>
		/// Flattens the data structure.
		/// </summary>
		/// <param name="applySmallSize"></param>
		/// <returns></returns>
		internal List<Entity> FlattenTree(bool applySmallSize)
		{
			// Dirty flags are cleared before flattening, so HasDirtyEntities later reports only
			// changes made after this pass.
			foreach (Layer l in Layers)
			{
				l.isDirtyForFlattenTree = false;
			}

			foreach (Block blk in Blocks)
			{
				foreach (Entity ent in blk.Entities)
				{
					ent.isDirtyForFlattenTree = false;
				}
			}

			{
				IsSmallParams isSmallParams = null;
				if (applySmallSize)
				{
					// Size culling is only set up when the viewport has a positive SmallSizeMoving
					// or adaptive batching is on. Otherwise isSmallParams stays null and nothing
					// is culled by size.
					if (GetActiveViewport().SmallSizeMoving > 0 || ShouldAdaptBatchSize())
					{
						// The threshold is 1 under adaptive batching, otherwise the viewport's
						// SmallSizeMoving value.
						isSmallParams = CreateSmallParams(ShouldAdaptBatchSize() ? 1 : GetActiveViewport().SmallSizeMoving);
					}
				}
				var tempFlattenList = FlattenTreeWithLoD(GetVisibleEntityList(), GetMergedBlocks(), 0, isSmallParams, ShouldAdaptBatchSize());
				return tempFlattenList;
			}
		}

		/// <summary>
		/// Prepares IsSmallParams for flattening/getting list optimizations.
		/// </summary>
		/// <param name="smallSize"></param>
		/// <returns></returns>
		private IsSmallParams CreateSmallParams(double smallSize)
		{
			int[] viewFrame = GetActiveViewport().GetViewFrame();
			double[] vp = GetActiveViewport().Camera.GetModelViewProjectionMatrix(false);
			// When a current transformation is set, it is folded into the model-view-projection
			// matrix, so the size tests use the transformed geometry.
			if (CurrentTransformation != null) vp = devDept.Geometry.Utility.MultMatrixd(CurrentTransformation.MatrixAsVectorByColumn, vp);

			return new IsSmallParams() { ModelViewProj = vp, ViewFrame = viewFrame, SmallSize = smallSize, RenderContext = renderContext };
		}

		/// <summary>
		/// Flushes all flatten caches so it will be regenerated.
		/// </summary>
		/// <param name="hardFlush">Flushes all data structures.</param>
		internal void ResetFlattenCache(bool hardFlush)
		{
			// Hidden entities and the block registry are dropped so they are rebuilt on the next
			// pass.
			HiddenEntities?.Clear();
			HiddenEntities = null;
			GetBlocks()?.Clear();

			if (hardFlush)
			{
			    // Only a hard flush discards the cached flattened list. A soft flush leaves
			    // VisibleEntities for GetFlattenedEntities to reuse until something is marked
			    // dirty.
			    VisibleEntities = null;
			}

			ResetProgressiveState();
		}
		#endregion

		#region BuildFullBlockStack

		/// <summary>
		/// Reverts the infinite regress loop stack into the typical "real" parent block reference stack.
		/// </summary>
		/// <param name="parentBlockReferenceChain"></param>
		/// <returns></returns>
		private Stack<BlockReference> BuildFullBlockStack(Stack<BlockReference> parentBlockReferenceChain)
		{
			// Revert viewport parent chain.
			BlockReference[] tempArray = new BlockReference[Parents.Count];
			// CopyTo writes the stack top first. Reversing the array and building a new stack from
			// it gives a stack whose top equals Parents' top.
			Parents.CopyTo(tempArray, 0);
			Array.Reverse(tempArray);

			// Push processed parent chain.
			Stack<BlockReference> correctedParentBlockReferenceChain = new Stack<BlockReference>(tempArray);

			// The aux parent stack was also reverted previously; we need to revert it to apply the correct propagation of attributes later.
			tempArray = new BlockReference[parentBlockReferenceChain.Count];
			// The chain is pushed bottom first, so it sits on top of the Parents entries in its
			// own order. Example: Parents A (top), B and chain D (top), C give D, C, A, B from top
			// to bottom.
			parentBlockReferenceChain.CopyTo(tempArray, 0);
			Array.Reverse(tempArray);
			foreach (BlockReference baseblockRef in tempArray)
			{
				correctedParentBlockReferenceChain.Push(baseblockRef);
			}

			return correctedParentBlockReferenceChain;
		}
		#endregion

		#region FlattenBlockEntities

		/// <summary>
		/// Performs the recursive flattening and small size evaluation.
		/// </summary>
		private void FlattenBlockEntities(IList<Entity> entityList, BlockKeyedCollection blocks, Stack<BlockReference> parentBlockReferenceChain, Transformation owner, GfxAttributesWire externalAttributes, int level, bool ancestorsSelected, bool ancestorsModified, bool ancestorsRedirect, IsSmallParams isSmallParams, bool preservedGroup, BlockReference currentBlockReferenceEntity, List<Entity> preRenList)
		{
			BlockReference br;
			IList<Entity> childEntities;
			bool isSelectedSt2;
			GfxAttributesWire thisGeoAttributes;

			Layer lay;

			BlockReferenceFlattened bf;
			Stack<BlockReference> parentsReference;

			// The largest axis scale of the accumulated transform, passed to AddFlattenedEntity.
			var maxScaleFactor = Math.Max(owner.ScaleFactorX, Math.Max(owner.ScaleFactorY, owner.ScaleFactorZ));
			foreach (Entity entity in entityList)
			{
				// Sketch entities are never flattened.
				if (!entity.isSketchEntity)
				{
				    if (isSmallParams != null)
				    {
				        // The size test uses the transform accumulated down to this level, so the
				        // same params object is updated before each entity.
				        isSmallParams.Transformation = owner;
				        if (entity.IsSmall(isSmallParams)) continue;
				    }

				    lay = Layers.GetItemFast(entity.LayerName);

				    // When flattening under a block reference, visibility is judged on the full
				    // stack, with the viewport's parent chain beneath the local one.
				    parentsReference = currentBlockReferenceEntity != null ? BuildFullBlockStack(parentBlockReferenceChain) : parentBlockReferenceChain;

				    // Attribute references and attributes run their own visibility checks against
				    // the local chain. Those that are hidden are skipped before the general
				    // visibility test.
				    if (entity is AttributeReferenceData attributeReferenceData && !attributeReferenceData.IsVisible(parentBlockReferenceChain, Layers, AttributeReferenceVisibilityMode)) continue;

				    if (entity is devDept.Eyeshot.Entities.Attribute attribute && attribute.IsHidden(parentBlockReferenceChain, this)) continue;

				    if (!entity.GetVisibility(parentsReference) || !lay.Visible || !entity.IsValidForDraw()) continue;

					// Inherited from the ancestors if already set. Otherwise it is computed
					// against the block at the top of the chain, or OpenBlock at root level.
					bool hasActiveTransparencyAbove = ancestorsRedirect || IsEntityInSelection(parentBlockReferenceChain, entity, parentBlockReferenceChain.Count > 0 ? blocks[parentBlockReferenceChain.Peek().BlockName] : OpenBlock);
					// A modified ancestor clears selection for the whole subtree. Otherwise
					// selection is inherited, or taken from the entity itself.
					isSelectedSt2 = !ancestorsModified && (ancestorsSelected || entity.IsSelected(parentBlockReferenceChain, selectionStatusType.Owner));

					br = entity as BlockReference;
					// Block references whose name starts with the resource-string prefix are
					// expanded only inside a preserved group. Otherwise they are handled as plain
					// entities in the branches below.
					if (br != null && (!br.BlockName.StartsWith(ResourceStrings.GetString(984986743)) || preservedGroup)) // BlockReference
					{
						// The attributes are cloned so that propagating this reference's color and
						// material does not alter the parent's attributes used by its siblings.
						thisGeoAttributes = externalAttributes.Clone() as GfxAttributesWire;
						thisGeoAttributes.Propagate(entity, lay, WorkspaceMaterials);
						// Layer 0 is treated as a special case referring to the parent's layer. Only possible one level up.
						thisGeoAttributes.PropagateLayer0(entity, lay);

						// Recursion for block elements.
						parentBlockReferenceChain.Push(br);
						// The reference is pushed before its children are read, so the children
						// see it at the top of the chain. It is popped again after the branches
						// below.
						childEntities = br.GetEntities(blocks, null);
						if (preservedGroup)
						{
							// Inside a preserved group, recursion always continues. A
							// ParentBlockReference, or any already-modified ancestor, marks the
							// rest of the subtree as modified.
							bool leaf = ancestorsModified || (br is ParentBlockReference);
							FlattenBlockEntities(childEntities, blocks, parentBlockReferenceChain, owner * br.GetFullTransformation(blocks, null), thisGeoAttributes,
											  level + 1, isSelectedSt2, leaf, hasActiveTransparencyAbove, isSmallParams, preservedGroup, currentBlockReferenceEntity,
											  preRenList);
						}
						else if (Block.IsLeaf(childEntities))
						{
							if (childEntities.Count > 0)
							{
								// Rebuilt because br has just been pushed, so the full stack must
								// include it.
								parentsReference = currentBlockReferenceEntity != null ? BuildFullBlockStack(parentBlockReferenceChain) : parentBlockReferenceChain;

								if (isSmallParams != null)
								{
									// Children are tested for size under the reference's full
									// transform, not the parent's.
									isSmallParams.Transformation = owner * br.GetFullTransformation(blocks, null);
								}

								List<Entity> list;
								// When CollectVisibleEntities reports the whole block usable, one
								// BlockReferenceFlattened, keyed by the first child, stands in for
								// all of it. If it reports only some, the visible subset in list
								// is added instead.
								if (CollectVisibleEntities(childEntities, parentsReference, out list, isSmallParams))
								{
									bf = new BlockReferenceFlattened(parentBlockReferenceChain, owner * br.Transformation, br.BlockName, childEntities[0]);
									bf.SetAttributes(thisGeoAttributes, entity, isSelectedSt2);
									bf.LayerName = br.LayerName;
									preRenList.Add(bf);
									bf.Regen(br, owner);
								}
								else if (list.Count > 0)
								{
									AddFlattenedEntity(parentBlockReferenceChain, owner * br.GetFullTransformation(blocks, null), owner,
										maxScaleFactor, br, thisGeoAttributes, ancestorsSelected, isSelectedSt2, false, preRenList, list, preservedGroup);
								}
							}
						}
						else
						{
							// Non-leaf blocks pass down the attributes propagated from this
							// block reference.
							FlattenBlockEntities(childEntities, blocks, parentBlockReferenceChain, owner * br.GetFullTransformation(blocks, null),
											  thisGeoAttributes, level + 1, isSelectedSt2, false, hasActiveTransparencyAbove, isSmallParams, preservedGroup, currentBlockReferenceEntity,
											  preRenList);
						}
						// Pop pairs with the push above, so the chain is back to its previous
						// state for the next sibling.
						parentBlockReferenceChain.Pop();
					}
					else if (level > 0 | preservedGroup) // block non-BlockReference direct entities.
					{
						// The shared WireAttributes field is reset from the incoming attributes
						// for each entity before its own properties are propagated.
						WireAttributes.Assign(externalAttributes);
						WireAttributes.Propagate(entity, lay, WorkspaceMaterials);

						// At level 0, no owner transform is passed because the entity is not
						// inside a block. The modified flag is also set when no transparency is
						// active above.
						AddFlattenedEntity(parentBlockReferenceChain, level == 0 ? null : owner, owner, maxScaleFactor, entity, WireAttributes,
							ancestorsSelected, isSelectedSt2, ancestorsModified || !hasActiveTransparencyAbove, preRenList,
							new List<Entity>() { entity }, preservedGroup);
					}
					else // Root entities.
					{
						// Root entities outside blocks are added as they are, with no attribute
						// propagation.
						preRenList.Add(entity);
					}
				}
			}
		}

		/// <summary>
		/// Checks parent chain "isSelected" status for transparency batching overriding in leaves.
		/// </summary>
		/// <param name="parentBlockReferenceChain"></param>
		/// <param name="entity"></param>
		/// <param name="currentBlock"></param>
		/// <returns></returns>
		private bool IsEntityInSelection(Stack<BlockReference> parentBlockReferenceChain, Entity entity, Block currentBlock)
		{
			// Without shader transparency, every entity counts as being in the selection.
			if (!UseShaderTransparency()) return true;

			bool hasActiveTransparencyAbove = true;
			if (this.BlockEntries != null)
			{
				hasActiveTransparencyAbove = false;
				foreach (var tuple in this.BlockEntries)
				{
					// With explicit block entries, an entity matches only if both the entity and
					// its whole parent chain, compared in stack order, equal an entry.
					if (entity == tuple.Item2 && parentBlockReferenceChain.SequenceEqual(tuple.Item1))
					{
						hasActiveTransparencyAbove = true;
						break;
					}
				}
			}
			else if (this.SelectedBlocks != null)
			{
				// Otherwise, membership is decided by whether the current block is among the
				// selected blocks. With neither list set, the result stays true.
				hasActiveTransparencyAbove = this.SelectedBlocks.Contains(currentBlock);
			}
			return hasActiveTransparencyAbove;
		}
		#endregion

		#region FilterSmallEntities

		private List<Entity> FilterSmallEntities(List<Entity> flt, double smallSize)
		{
			// The size test uses the current camera and view frame, so the cached list is filtered
			// again on each call.
			IsSmallParams isSmallParams = CreateSmallParams(smallSize);
			if (isSmallParams != null)
			{
				// A new list is built so the cached flattened list itself is never reduced.
				List<Entity> entityList = new List<Entity>(flt.Count);
				foreach (var entity in flt)
				{
					if (!entity.IsSmall(isSmallParams))
					{
						entityList.Add(entity);
					}
				}
				return entityList;
			}
			return flt; // No small size stuff, return fast whole tree.
		}
		#endregion
	}
}
