/*
 * Renders per-light shadow maps for a viewport and flattens sets of entities into a small number
 * of colour-grouped batch entities. RenderShadowMaps prepares the shadow targets, camera, culling
 * state and the draw parameters, then calls CreateShadowMaps, which asks the render context for
 * one map per shadow-casting light; the render context calls back into DrawShadowMapPass, which
 * recomputes visibility against the supplied clipping planes and draws through
 * DrawEntitiesForShadow. CompileEntities wraps the input entities in a temporary block and
 * reference, flattens them to one level and makes two passes over the result. The first pass
 * creates one batch per colour key and entity kind with AddEntityToBuckets, and the second fills
 * the batches through DispatchEntityToBatches. Each batch then becomes a point cloud or mesh
 * prepared by PrepareBucketEntity, and the temporary block is removed before returning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Attribute = devDept.Eyeshot.Entities.Attribute;
using BlockReference = devDept.Eyeshot.Entities.BlockReference;
using Color = System.Drawing.Color;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control {
	/// <summary>
	/// Abstract base class for Eyeshot workspace control.
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager {
		/// <summary>
		/// Produces the shadow maps for the viewport in drawSceneParams, so it has to run before
		/// the scene pass that samples them.
		/// </summary>
		private void RenderShadowMaps(DrawSceneParams drawSceneParams) {
			RenderParams renderParams;
			DrawEntitiesParams drawEntitiesParams;
			Viewport viewportLinked;

			bool shadowMapResized = false;
			// The resize call sets the flag passed by reference, and the maps are sized from the
			// control size and the realistic shadow quality setting.
			rcx.ResizeShadowMaps(Size, RenderedDisplaySettings.RealisticShadowQuality, ref shadowMapResized);

			viewportLinked = (Viewport)drawSceneParams.Viewport;
			// The camera is set up before the shadow parameters below read viewportLinked.Camera
			// and its view frame, so they describe the current view.
			SetupViewportCamera(viewportLinked, false, System.Drawing.RectangleF.Empty, CameraEyePosType.LeavePosition, true);

			// The rasterizer state follows the backface colour method: Back when backfaces are
			// culled, Both for every other method.
			if (BackfaceOptions.ColorMethod == backfaceColorMethodType.Cull)
				rcx.SetState(rasterizerStateType.Back, false);
			else
				rcx.SetState(rasterizerStateType.Both, false);

			// Passing a null transformation returns the stored box corners as they are, and these
			// become entMin and entMax, the volume the shadow maps are fitted to.
			Geometry.Utility.GetBoundingBoxTransformed((Transformation)null, boundingBox.akbc, boundingBox.akbb, out Point3D boundingBoxMin, out Point3D boundingBoxMax);

			// Line weights are zeroed, selection scaling is neutral and planar reflections are
			// off, because the shadow pass only needs depth from geometry.
			renderParams = new RenderParams(viewportLinked, drawSceneParams.Blocks, drawSceneParams.ShaderParams) {
				LineWeightFactor = 0,
				SelectionLineWeightScaleFactor = 1,
				Attributes = new GfxAttributesRendered(this.Layers),
				ParentSelected = false,
				SelectionStatus = selectionStatusType.EntireEntity,
				PlanarReflections = false,
				shouldUseSeparateBuffers = drawSceneParams.shouldUseSeparateBuffers
			};

			drawEntitiesParams = new DrawEntitiesParams(this, drawSceneParams.Entities, renderParams, null, drawSceneParams.Simplify) {
				DrawParams = {
					ForceGray = false
				},
				layers = this.Layers,
				Blocks = drawSceneParams.Blocks,
				isProgressiveDrawing = drawSceneParams.isProgressiveDrawing,
				shouldUseSeparateBuffers = drawSceneParams.shouldUseSeparateBuffers
			};
			
			// Bundles everything the render context needs to build the light views: the scene
			// extents, the active lights, shader support and the linked camera and view frame.
			drawEntitiesParams.gfxShadowParams = new ShadowMapData.GfxShadowParams {
				entMin = boundingBoxMin,
				entMax = boundingBoxMax,
				activeLights = rcx.ActiveLights,
				shaders = rcx.ShadersSupported,
				renderContext = rcx,
				camera = viewportLinked.Camera,
				viewFrame = viewportLinked.GetViewFrame()
			};

			drawEntitiesParams.animating = IsAnimationActive();
			drawEntitiesParams.defaultMaterial = GetDefaultMaterial();
			drawEntitiesParams.boundingBox = GetBoundingBoxSettings();

			//shadows
			CreateShadowMaps(drawEntitiesParams, IndexOfViewport(viewportLinked));

			// Clears depth after the shadow passes so the following scene pass does not start with
			// depth values left by the light views.
			rcx.ClearDepthStencil(true, false, 0);
		}

		/// <summary>
		/// Passes DrawShadowMapPass as the callback together with a DrawForShadowMapParams holding
		/// this viewport's visibility parameters and the draw parameters; the render context
		/// returns that object to the callback as its param argument.
		/// </summary>
		internal bool CreateShadowMap(int viewportNumber, int shadowLightIndex, bool computeNewMap, DrawEntitiesParams drawEntParams) {
			return rcx.CreateShadowMap(shadowLightIndex,
										 computeNewMap,
										 drawEntParams.gfxShadowParams,
										 ClippingPlanes,
										 rcx.ActiveLights,
										 DrawShadowMapPass,
			                             new DrawForShadowMapParams() {
				                             computeEntitiesVisibilityParams = CreateVisibilityParams(viewportNumber, drawEntParams.entList),
				                             drawShadowParams = drawEntParams
				});
		}

		/// <summary>
		/// Returns false as soon as one map fails and true otherwise, including when no light casts
		/// shadows.
		/// </summary>
		internal bool CreateShadowMaps(DrawEntitiesParams drawEntitiesParams, int viewportNumber) {
			bool computeMap = true;
			
			var viewport = Viewports2[viewportNumber];
			// The shadow data is initialised from the viewport camera before any map is created,
			// since each CreateShadowMap call builds on it.
			rcx.InitShadowMapData(viewport.Camera, null, viewport.GetViewFrame());

			if (!RenderContextBase.MultipleLightsWithShadows) {
				// In single-shadow mode only the first shadow-casting light gets a map; an index
				// below zero means none, and the method falls through to return true.
				int lightShadowIndex = drawEntitiesParams.GetFirstShadowLight();

				if (lightShadowIndex >= 0)
					return CreateShadowMap(viewportNumber, lightShadowIndex, true, drawEntitiesParams);

			} else {
				// computeMap is true only for the first light that yields shadows. For example,
				// with lights [no shadow, shadow, shadow] light 1 is created with computeMap true
				// and light 2 with false.
				for (int i = 0; i < drawEntitiesParams.gfxShadowParams.activeLights.Length; i++) {
					if (!drawEntitiesParams.gfxShadowParams.activeLights[i].YieldShadow)
						continue;

					if (!CreateShadowMap(viewportNumber, i, computeMap, drawEntitiesParams))
						return false;

					computeMap = false;
				}
			}

			return true;
		}

		/// <summary>
		/// Called by the render context for each light view with that view's clipping planes and
		/// the DrawForShadowMapParams built in CreateShadowMap.
		/// </summary>
		private bool DrawShadowMapPass(PlaneEquation[] clippingPlanes, object param) {
			DrawForShadowMapParams dsParams = (DrawForShadowMapParams)param;
			
			// Visibility is recomputed against the light's clipping planes, so entities outside
			// the camera view can still cast shadows into it.
			ComputeEntitiesVisibility(dsParams.computeEntitiesVisibilityParams, new FrustumParams(clippingPlanes, this, dsParams.drawShadowParams.Blocks), dsParams.drawShadowParams.simplify, dsParams.drawShadowParams.isProgressiveDrawing);

			DrawEntitiesParams drawEntParams = dsParams.drawShadowParams;
			// Fresh attributes and an empty parents stack stop state left over from an earlier
			// pass or light from reaching this one.
			drawEntParams.DrawParams.Attributes = new GfxAttributesRendered(this.Layers);
			drawEntParams.DrawParams.Parents = new Stack<BlockReference>();

			if (drawEntParams.DrawParams.Transformation != null)
				rcx.MultMatrixModelView(drawEntParams.DrawParams.Transformation);

			return DrawEntitiesForShadow(drawEntParams);
		}

		/// <summary>
		/// The result is the AND of the BlockReference results, and plain entities do not affect
		/// it. For example, two block references returning true and false give false.
		/// </summary>
		internal bool DrawEntitiesForShadow(DrawEntitiesParams drawEntParams) {
			Entity ent;

			// The clone keeps the starting attributes, and Assign restores them before each
			// entity, so one entity's propagated layer and material do not reach the next.
			GfxAttributesRendered attributesRoot = (GfxAttributesRendered)drawEntParams.DrawParams.Attributes.Clone();
			bool shadowIsInSameFBO = true;
			Stack<BlockReference> parentsForAttributes = GetFullParentStack(drawEntParams.DrawParams);

			for (int i = 0; i < drawEntParams.entList.Count; i++) {
				ent = drawEntParams.entList[i];

				// Entities that are not drawable with the current simplification and parents, or
				// that are not valid for drawing, are skipped.
				if (!IsEntityDrawable(drawEntParams.simplify, ent, parentsForAttributes, null) || !ent.IsValidForDraw())
					continue;

				drawEntParams.DrawParams.Attributes.Assign(attributesRoot);
				drawEntParams.DrawParams.Attributes.Propagate(ent, drawEntParams.layers[ent.LayerName], ((RenderParams)drawEntParams.DrawParams).materials);

				if (ent is BlockReference)
					shadowIsInSameFBO &= ((BlockReference)ent).DrawTrianglesForShadowMap(drawEntParams);
				else {
					// Plain entities cast shadows only when their resolved material diffuse alpha
					// is exactly 0xFF; a material with alpha 0x80, for example, is skipped.
					if (((GfxAttributesRendered)drawEntParams.DrawParams.Attributes).GetMaterial(WorkspaceMaterials, drawEntParams.defaultMaterial).Diffuse.A != 0xFF)
						continue;

					ent.DrawForShadow((RenderParams)drawEntParams.DrawParams);
				}
			}

			return shadowIsInSameFBO;
		}

		/// <summary>
		/// Converts the entities into point clouds and meshes grouped by color to improve performances.
		/// </summary>
		/// <param name="entities">Entities to convert</param>
		/// <param name="out_edgeEntities">The generated edge PointClouds</param>
		/// <returns>The generated entities</returns>
		internal Entity[] CompileEntities(IList<Entity> entities, out Entity[] out_edgeEntities) {
			// Uses the current Turbo operating mode to decide which geometry and edge conversions
			// take place.
			return CompileEntities(entities, Turbo.OperatingMode, out out_edgeEntities);
		}

		/// <summary>
		/// Converts the entities into point clouds and meshes grouped by color to improve performances.
		/// </summary>
		/// <param name="entities">Entities to convert</param>
		/// <param name="operatingType">The operating type enum to use to discard some entities geometries or conversions </param>
		/// <param name="out_edgeEntities">The generated edge PointClouds</param>
		/// <returns>The generated entities</returns>
		Entity[] CompileEntities(IList<Entity> entities, operatingType operatingType, out Entity[] out_edgeEntities) {
			DisplayModeSettings renderModeSettings;
			Color color;
			List<Entity> entitiesOneLevelList;

			// watchBlockRefExploding times the traversals, watch times the bucketing passes and
			// watchAdding times turning batches into entities; the edge phase restarts all three,
			// so each total covers both phases.
			var watch = new Stopwatch();
			var watchAdding = new Stopwatch();
			var watchBlockRefExploding = new Stopwatch();
			
			// Chronometer start
			watchBlockRefExploding.Start();

			// Stack with parents of current entity if any
			Stack<BlockReference> currentParents = Parents;

			// Center of the entities box, used to translate the temporary block reference
			if (aoat == null)
				aoat = Geometry.Point3D.MidPoint(Entities.BoxMin, Entities.BoxMax);

			// The temporary block is registered in Blocks so the reference can resolve it by name
			// during traversal, and it is removed again at the end.
			Block blockOfEntities = new Block("BlockForAlgorithm123");
			blockOfEntities.Entities.AddRange(entities);

			Blocks.Add(blockOfEntities);

			BlockReference blockReferenceForAlgorithm123 = new BlockReference(-aoat.X, -aoat.Y, -aoat.Z, "BlockForAlgorithm123", 0);

			// The reference uses the default layer and colour byEntity with the document default
			// colour, so the flattened children resolve their colour against fixed values.
			blockReferenceForAlgorithm123.LayerName = Layers.GetDefaultLayerName();
			blockReferenceForAlgorithm123.ColorMethod = colorMethodType.byEntity;
			blockReferenceForAlgorithm123.Color = Document.DefaultColor;

			var linePathGrouped = new Dictionary<Color, BatchBase>(); //Key: color
			var meshGrouped = new Dictionary<Color, BatchBase>(); //Key: color
			var flatMeshGrouped = new Dictionary<Color, BatchBase>(); //Key: color
			var textMeshGrouped = new Dictionary<Color, BatchBase>(); //Key: color
			var pointCloudGrouped = new Dictionary<Color, BatchBase>(); //Key: color

			// ONE LEVEL CONVERSION

			// Viewport for display mode tests
			Viewport viewportLinked = GetActiveViewport();
			// DisplayMode object will be used to read DisplayMode states (e.g. edge color)
			renderModeSettings = GetDisplayModeSettings(viewportLinked.DisplayMode);

			// numToCheck is used only as a list capacity: it is computed from the entities and
			// blocks when Turbo.amyk equals Int32.MaxValue, and otherwise it is amyk.
			int numToCheck = Turbo.amyk == Int32.MaxValue ? Geometry.Utility.ComputeItemsCount(entities, Blocks) : Turbo.amyk;
			bool shadedOrRendered = viewportLinked.DisplayMode == displayType.Shaded || viewportLinked.DisplayMode == displayType.Rendered;
			bool wireframe = viewportLinked.DisplayMode == displayType.Wireframe;

			entitiesOneLevelList = new List<Entity>(numToCheck);
			// Flattens the temporary reference into entitiesOneLevelList, using the display mode
			// flags and operating type to choose which geometry is produced.
			TraverseEntities(new Entity[] { blockReferenceForAlgorithm123 }, entitiesOneLevelList, shadedOrRendered, wireframe, operatingType, currentParents, null);

			watchBlockRefExploding.Stop();
			watch.Start();

			color = Color.Black;
			Color edgeColor = Color.Black;

			// color is computed only when there are no inserted blocks, the mode is not
			// HiddenLines or the hidden-lines colour method is not SingleColor; otherwise every
			// entity keeps the Black set above.
			bool shouldComputeColor = GetInsertedBlocks().Count == 0 || viewportLinked.DisplayMode != displayType.HiddenLines || HiddenLines.ColorMethod != hiddenLinesColorMethodType.SingleColor;
			// First pass: group the entities by color
			foreach (Entity entity in entitiesOneLevelList) {
				// Set color
				if (shouldComputeColor)
					color = GetEntityDisplayColor(renderModeSettings, entity, entity.EntityData is BlockReference ? (BlockReference)entity.EntityData : null);

				// Both passes derive the same colour for each entity, so the keys created here are
				// the ones the second pass dispatches into.
				AddEntityToBuckets(entity, color, linePathGrouped, meshGrouped, flatMeshGrouped, textMeshGrouped, pointCloudGrouped);
			}
			// Second pass: fill the batches
			foreach (Entity entity in entitiesOneLevelList) {
				// Set color
				if (shouldComputeColor)
					color = GetEntityDisplayColor(renderModeSettings, entity, entity.EntityData is BlockReference ? (BlockReference)entity.EntityData : null);

				DispatchEntityToBatches(entity, color, linePathGrouped, meshGrouped, flatMeshGrouped, textMeshGrouped, pointCloudGrouped);
			}
			
			watch.Stop();
			watchAdding.Start();

			var resultList = new List<Entity>();

			var compileParams = new CompileParams(this);

			// Add linepaths
			foreach (KeyValuePair<Color, BatchBase> kvp in linePathGrouped) {
				// Line paths become square-style point clouds, one for each colour key.
				var pointCloud = new FastPointCloud(((LineBatch)kvp.Value).Values.ToArray());
				pointCloud.Nature = PointCloud.natureType.Shaded;
				pointCloud.DrawingStyle = PointCloud.drawingStyleType.Square;
				pointCloud.ZoomFitSpeed = 0;

				PrepareBucketEntity(pointCloud, kvp, compileParams);
				resultList.Add(pointCloud);
			}

			// Add meshes
			foreach (KeyValuePair<Color, BatchBase> kvp in meshGrouped) {
				MeshBatch container = (MeshBatch)kvp.Value;
				// Regular and fast meshes are merged into one Mesh per colour with the collected
				// normals and no edges.
				var mesh = new Mesh(container.apic, container.apid) {
					Normals = container.apie.ToArray(),
					Edges = new IndexLine[0]
				};

				PrepareBucketEntity(mesh, kvp, compileParams);
				resultList.Add(mesh);
			}

			// Add meshed linepaths
			foreach (KeyValuePair<Color, BatchBase> kvp in flatMeshGrouped) {
				MeshBatch container = (MeshBatch)kvp.Value;
				// Flat meshes are rebuilt without normals, and text meshes below are handled the
				// same way.
				var mesh = new EntityList.FlatMesh() {
					Vertices = container.apic.ToArray(),
					Triangles = container.apid.ToArray(),
					Normals = null,
					Edges = new IndexLine[0]
				};

				PrepareBucketEntity(mesh, kvp, compileParams);
				resultList.Add(mesh);
			}

			// Add text
			foreach (KeyValuePair<Color, BatchBase> kvp in textMeshGrouped) {
				MeshBatch container = (MeshBatch)kvp.Value;
				var mesh = new EntityList.TextMesh() {
					Vertices = container.apic.ToArray(),
					Triangles = container.apid.ToArray(),
					Normals = null,
					Edges = new IndexLine[0]
				};

				PrepareBucketEntity(mesh, kvp, compileParams);
				resultList.Add(mesh);
			}

			// Add point clouds
			foreach (KeyValuePair<Color, BatchBase> kvp in pointCloudGrouped) {
				// Point cloud batches use no drawing style, unlike the line-path clouds above,
				// which are square.
				var pointCloud = new FastPointCloud(((LineBatch)kvp.Value).Values.ToArray());

				pointCloud.Nature = PointCloud.natureType.Shaded;
				pointCloud.DrawingStyle = PointCloud.drawingStyleType.None;

				PrepareBucketEntity(pointCloud, kvp, compileParams);
				resultList.Add(pointCloud);
			}

			watchAdding.Stop();
			
			// Generated edge entities array
			out_edgeEntities = Array.Empty<Entity>();

			// Edges are collected only when the operating mode draws them
			if (operatingType == operatingType.GeometryAndEdges || operatingType == operatingType.Edges) {
				var entitiesOneLevelList2 = new List<Entity>(numToCheck);
				var linePathOneLevelGrouped2 = new Dictionary<Color, BatchBase>(); //Key: color

				watchBlockRefExploding.Start();

				bool singleEdgeColor = renderModeSettings.EdgeColorMethod == edgeColorMethodType.SingleColor;
				// The second traversal gathers edge geometry, passing whether a single edge colour
				// applies and which colour it is.
				TraverseEntitiesByColor(new Entity[] { blockReferenceForAlgorithm123 }, entitiesOneLevelList2, singleEdgeColor, renderModeSettings.EdgeColor, currentParents, null);

				watchBlockRefExploding.Stop();
				watch.Start();

				// First pass: group the edges by color
				foreach (Entity entity in entitiesOneLevelList2) {
					// Set color
					if (shouldComputeColor) {
						color = GetEntityDisplayColor(renderModeSettings, entity, entity.EntityData is BlockReference ? (BlockReference)entity.EntityData : null);
						// Edge batches are keyed by the edge colour derived from the entity
						// colour, not by the entity colour itself.
						edgeColor = GetEdgeColor(renderModeSettings, color);
					}

					AddEntityToBuckets(entity, edgeColor, linePathOneLevelGrouped2);
				}
				// Second pass: fill the batches
				foreach (Entity entity in entitiesOneLevelList2) {
					// Set color
					if (viewportLinked.DisplayMode != displayType.HiddenLines) {
						color = GetEntityDisplayColor(renderModeSettings, entity, entity.EntityData is BlockReference ? (BlockReference)entity.EntityData : null);
						edgeColor = GetEdgeColor(renderModeSettings, color);
					}
					// Dispatches each edge entity into the batch its edge colour selects.
					DispatchEdgeEntity(entity, edgeColor, linePathOneLevelGrouped2);
				}

				watch.Stop();
				watchAdding.Start();

				var resultList2 = new List<Entity>();

				// Add linepaths
				foreach (KeyValuePair<Color, BatchBase> kvp in linePathOneLevelGrouped2) {
					var pointCloud = new FastPointCloud(((LineBatch)kvp.Value).Values.ToArray());

					pointCloud.Nature = PointCloud.natureType.Shaded;
					pointCloud.DrawingStyle = PointCloud.drawingStyleType.Square;

					PrepareBucketEntity(pointCloud, kvp, compileParams);
					resultList2.Add(pointCloud);
				}

				out_edgeEntities = resultList2.ToArray();
			}

			watchAdding.Stop();

			// Stores the phase timings, and the total of all three goes to Turbo.amyj.
			aoar = watch.ElapsedMilliseconds;
			aoas = watchAdding.ElapsedMilliseconds;
			LastFrameTicks = watchBlockRefExploding.ElapsedMilliseconds;

			devDept.Diagnostic.Logger.Instance.Info($"byLayerByEntityByTriangleAndLinePath took {LastFrameTicks / 1000.0 :F3} ms for converting Blockrefs, {aoar / 1000.0 :F3} ms for computing new entities and {aoas / 1000.0 :F3} ms for adding new entities.\n{resultList.Count} entities generated.");

			Turbo.amyj = aoar + aoas + LastFrameTicks;

			// Removing temporary block
			blockOfEntities.Entities.ClearNoDispose();
			Blocks.Remove(blockOfEntities);

			return resultList.ToArray();

		}

		/// <summary>
		/// Gives each merged entity its colour from the key, the default layer, line weight 1 and
		/// the whole Entities box as its local extents, then compiles it.
		/// </summary>
		private void PrepareBucketEntity(Entity entity,  KeyValuePair<Color, BatchBase> kvp, CompileParams compileParams) {
			entity.Color = kvp.Key;
			entity.ColorMethod = colorMethodType.byEntity;
			entity.LayerName = Layers.GetDefaultLayerName();
			entity.LineWeight = 1;
			entity.LineWeightMethod = colorMethodType.byEntity;
			entity.localMin = Entities.BoxMin;
			entity.localMax = Entities.BoxMax;
			entity.visibleAndInFrustum = true;
			entity.Compile(compileParams);

			var pointCloud = entity as FastPointCloud;
			if (pointCloud != null) {
				// After compilation the coordinate arrays are dropped and only a count is kept in
				// EntityData: a point array of 12 values is stored as 4 points, and other entities
				// store their vertex count.
				entity.EntityData = pointCloud.PointArray.Length / 3;
				pointCloud.PointArray = null;
			}
			else {
				entity.EntityData = entity.Vertices.Length;
				entity.Vertices = null;
			}

			var mesh = entity as Mesh;
			if (mesh != null) {
				// Meshes also lose their triangles and normals once compiled.
				mesh.Triangles = null;
				mesh.Normals = null;
			}
		}

		/// <summary>
		/// Resolves the colour an entity is batched under, depending on the entity kind and display
		/// settings.
		/// </summary>
		private Color GetEntityDisplayColor(DisplayModeSettings renderModeSettings, Entity entity, BlockReference entityAsInsertOrNull) {
			Color color;

			if (entity is Mesh) {
				if (renderModeSettings is DisplayModeSettingsRendered) {
					// In rendered mode a textured entity material, or failing that a textured
					// layer material, replaces the resolved colour with that material's WireColor.
					color = ResolveEntityColor(entity, entityAsInsertOrNull, Layers, WorkspaceMaterials);
					if (!string.IsNullOrEmpty(entity.MaterialName) && WorkspaceMaterials.GetItemFast(entity.MaterialName).TextureImage != null) {
						color = WorkspaceMaterials[entity.MaterialName].WireColor;
					}
					else if (!string.IsNullOrEmpty(Layers.GetItemFast(entity.LayerName).MaterialName) && WorkspaceMaterials.GetItemFast(Layers.GetItemFast(entity.LayerName).MaterialName).TextureImage != null) {
						color = WorkspaceMaterials[Layers.GetItemFast(entity.LayerName).MaterialName].WireColor;
					}

					color = ApplyVertexColor(entity, color);
				}
				else {
					HiddenLinesSettings hiddenLinesSettings = renderModeSettings as HiddenLinesSettings;
					// In hidden-lines mode with a single colour, every mesh takes the polygon
					// colour and any vertex colours are ignored.
					if (hiddenLinesSettings != null && hiddenLinesSettings.ColorMethod == hiddenLinesColorMethodType.SingleColor)
						color = ((HiddenLinesSettings)renderModeSettings).PolygonColor;

					else {
						color = entity.GetColor(entityAsInsertOrNull, Layers, Document);
						color = ApplyVertexColor(entity, color);
					}
				}
			}
			else {
				color = entity.GetColor(entityAsInsertOrNull, Layers, Document);
				color = ApplyVertexColor(entity, color);
			}

			return color;
		}

		/// <summary>
		/// With the EntityColor method the edge colour is the entity colour, otherwise the
		/// settings' EdgeColor; when Turbo.amyk equals Int32.MaxValue the entity colour is used
		/// either way.
		/// </summary>
		private Color GetEdgeColor(DisplayModeSettings renderModeSettings, Color color) {
			var tempColor = renderModeSettings.EdgeColorMethod == edgeColorMethodType.EntityColor ? color : renderModeSettings.EdgeColor;

			if (Turbo.amyk == Int32.MaxValue)
				tempColor = color;

            // Hidden-lines settings override both choices above with their own EdgeColor.
            if (renderModeSettings is HiddenLinesSettings)
                return ((HiddenLinesSettings)(renderModeSettings)).EdgeColor;

            return tempColor;
        }

        /// <summary>
        /// Only the first vertex or triangle is sampled. For example, entity alpha 128 with a first
        /// vertex RGB of (10,20,30) gives ARGB(128,10,20,30).
        /// </summary>
        static Color ApplyVertexColor(Entity entity, Color toCheck) {
			if (entity is Mesh) {
				Mesh mesh = (Mesh)entity;
				if (mesh.Vertices != null && mesh.Vertices.Length > 0 && mesh.Vertices[0] is PointRGB) {
					PointRGB p = (PointRGB)mesh.Vertices[0];
					return Color.FromArgb(entity.Color.A, p.R, p.G, p.B);
				}
				else {
					// Also guards against a null triangle array before reading the first triangle.
					if (mesh.Triangles != null?mesh.Triangles.Length>0:false) {
						if (mesh.Triangles[0] is ColorTriangle) {
							ColorTriangle t = (ColorTriangle)mesh.Triangles[0];
							return Color.FromArgb(entity.Color.A, t.R, t.G, t.B);
						}
						else if (mesh.Triangles[0] is ColorSmoothTriangle) {
							ColorSmoothTriangle t = (ColorSmoothTriangle)mesh.Triangles[0];
							return Color.FromArgb(entity.Color.A, t.R, t.G, t.B);
						}
					}
				}

			}
			else if (entity is FastPointCloud) {
				FastPointCloud cloud = (FastPointCloud)entity;
				// Point cloud colours come from the first three ColorArray bytes, and the
				// three-argument FromArgb makes the result fully opaque.
				if (cloud.ColorArray != null && cloud.ColorArray.Length > 2)
					return Color.FromArgb(cloud.ColorArray[0], cloud.ColorArray[1], cloud.ColorArray[2]);
			}

			return toCheck;
		}

		/// <summary>
		/// The order of the checks matters: FastMesh is tested before Mesh, and TextMesh and
		/// FlatMesh before a generic Mesh, so each entity lands in exactly one dictionary, while
		/// kinds that match nothing are ignored.
		/// </summary>
		void AddEntityToBuckets(Entity entity, Color colorKey,
				Dictionary<Color, BatchBase> linePathGrouped,
					Dictionary<Color, BatchBase> meshGrouped, Dictionary<Color, BatchBase> flatMeshGrouped,
				Dictionary<Color, BatchBase> textMeshGrouped, Dictionary<Color, BatchBase> pointCloudGrouped) {
			// ADD LINEPATH
			if (entity is LinearPath) {

				if (linePathGrouped.TryGetValue(colorKey, out BatchBase value)) {
					CountLinePathVertices(entity, (LineBatch)value);
				}

				else {
					value = new LineBatch();
					CountLinePathVertices(entity, (LineBatch)value);
					linePathGrouped.Add(colorKey, value);
				}
				return;
			}

			// ADD TEXT ATTRIBUTE
			if (entity is Attribute) {
				// Attribute text geometry is added through AddTextGeometry, and the method makes
				// sure a line batch exists for the key.
				if (linePathGrouped.TryGetValue(colorKey, out BatchBase value)) {
					AddTextGeometry(colorKey, linePathGrouped, textMeshGrouped, (Attribute)entity);
				}

				else {
					value=new LineBatch();
					AddTextGeometry(colorKey, linePathGrouped, textMeshGrouped, (Attribute)entity);
					linePathGrouped.Add(colorKey, value);
				}
				return;
			}

			// Add FAST MESH
			if (entity is FastMesh) {
				FastMesh mesh = (FastMesh)entity;

				if (meshGrouped.TryGetValue(colorKey, out BatchBase value)) {
					CountFastMeshBatch((MeshBatch)value, mesh);
				}
				else {
					value = new MeshBatch();
					CountFastMeshBatch((MeshBatch)value, mesh);
					meshGrouped.Add(colorKey, value);
				}
				return;
			}

			// Add MESH
			else if (entity is Mesh) {
				var entityAsEntityList = (Mesh)entity;

				if (entityAsEntityList is EntityList.TextMesh)
				{
					if (textMeshGrouped.TryGetValue(colorKey, out BatchBase value)) {
						CountMeshBatch((MeshBatch)value, entityAsEntityList);
					}
					else {
						value = new MeshBatch();
						CountMeshBatch((MeshBatch)value, entityAsEntityList);
						textMeshGrouped.Add(colorKey, value);
					}
					return;
				}

				if (entityAsEntityList is EntityList.FlatMesh) {
					if (flatMeshGrouped.TryGetValue(colorKey, out BatchBase value)) {
						CountMeshBatch((MeshBatch)value, entityAsEntityList);
					}
					else {
						value = new MeshBatch();
						CountMeshBatch((MeshBatch)value, entityAsEntityList);
						flatMeshGrouped.Add(colorKey, value);
					}
					return;
				}

				// Generic meshes share meshGrouped with FastMesh entities but are counted together
				// with their normals.
				if (meshGrouped.TryGetValue(colorKey, out BatchBase value2)) {
					CountMeshWithNormals((MeshBatch)value2, entityAsEntityList);
				}
				else {
					value2 = new MeshBatch();
					CountMeshWithNormals((MeshBatch)value2, entityAsEntityList);
					meshGrouped.Add(colorKey, value2);
				}
				return;
			}

			// Add FAST POINT CLOUD
			if (entity is FastPointCloud) {
				var pntCld = (FastPointCloud)entity;

				if (pointCloudGrouped.TryGetValue(colorKey, out BatchBase value)) {
					CountPointCloudPoints((LineBatch)value, pntCld);
				}
				else {
					value = new LineBatch();
					CountPointCloudPoints((LineBatch)value, pntCld);
					pointCloudGrouped.Add(colorKey, value);
				}
				return;
			}
		}

		/// <summary>
		/// Edge overload: line paths, edge point clouds and mesh edges all go into the single
		/// line-path dictionary keyed by edge colour.
		/// </summary>
		void AddEntityToBuckets(Entity entity, Color colorKey, Dictionary<Color, BatchBase> linePathOneLevelGrouped) {
			if (entity is LinearPath) {
				var entityAsLinPath = (LinearPath)entity;

				if (linePathOneLevelGrouped.TryGetValue(colorKey, out BatchBase value)) {
					CountLinePathVertices(entityAsLinPath, (LineBatch)value);
				}
				else {
					value = new LineBatch();
					CountLinePathVertices(entityAsLinPath, (LineBatch)value);
					linePathOneLevelGrouped.Add(colorKey, value);
				}
				return;
			}

			if (entity is EntityList.EdgeFastPointCloud) {
				var pointCloud = (FastPointCloud)entity;

				if (linePathOneLevelGrouped.TryGetValue(colorKey, out BatchBase value)) {
					CountPointCloudPoints((LineBatch)value, pointCloud);
				}
				else {
					value = new LineBatch();
					CountPointCloudPoints((LineBatch)value, pointCloud);
					linePathOneLevelGrouped.Add(colorKey, value);
				}
				return;
			}

			// Add Mesh edges
			if (entity is Mesh) {
				var entityAsEntityList = (Mesh)entity;

				if (linePathOneLevelGrouped.TryGetValue(colorKey, out BatchBase value)) {
					CountLinePathVertices(entityAsEntityList, (LineBatch)value);
				}
				else {
					value = new LineBatch();
					CountLinePathVertices(entityAsEntityList, (LineBatch)value);
					linePathOneLevelGrouped.Add(colorKey, value);
				}
				return;
			}
		}
	}
}
