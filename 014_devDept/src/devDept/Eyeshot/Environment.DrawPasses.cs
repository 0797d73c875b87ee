/*
 * Implements the drawing passes the environment runs over its entity lists: a colour-wireframe
 * overlay, vertex and normal overlays, edges, silhouettes, and wireframe, flat and shaded passes
 * that split opaque from transparent entities. Each loop skips entities that fail
 * IsVisibleAndInFrustum against the parent block stack, then runs a gate (lsp, lsr or lss) and
 * passes its own method as the callback. It then works out selection with IsEntitySelected, sets
 * line weight, colour and shader state on renderContext, and calls one entity draw method.
 * SetRasterizerState stores rasterizerState, which ApplyPrimitiveState later re-applies for
 * triangles. The wire and shading loops set transparencyFound to mark skipped transparent entities
 * and finish with EndWireBuffer to flush buffered lines.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

namespace devDept.Eyeshot
{
	public abstract partial class Environment : EnvironmentBase
	{
		/// <summary>
		/// Draws the overlays that go on top of the main scene: picked or selected vertices,
		/// normals when DrawSelectionOverlay is on, and a colour wireframe when UseColorWireframe
		/// is on. Each block sets the shader and colour it needs, so the three can run in any
		/// combination.
		/// </summary>
		internal virtual void DrawScene3(DrawSceneParams sceneParams)
		{
			Viewport viewport = sceneParams.Viewport;
			bool simplify = sceneParams.Simplify;
			// Unlit colour shader, less-or-equal depth test and black wires are the base state;
			// with less-or-equal, overlay lines at the same depth as the surfaces they lie on
			// still pass the depth test.
			renderContext.SetLighting(lightingState: false);
			renderContext.SetShader(shaderType.ShColor, null);
			renderContext.SetState(depthStencilStateType.DepthTestLessEqual);
			renderContext.SetColorWireframe(Color.Black);
			bool pickVertices = ShouldPickVertices(sceneParams);
			// The vertex pass runs when viewport.pth is set or ShouldPickVertices returned true;
			// the selection status passed is Permanent.
			if (viewport.pth | pickVertices)
			{
				DrawSelectedWireframe(viewport, Entities, pickVertices, selectionStatusType.Permanent);
			}
			if (DrawSelectionOverlay)
			{
				// Normals are drawn in the contrast colour of the background, 1-pixel wide and
				// without antialiasing, so they show on any background.
				Color contrastColor = GetBackground().GetContrastColor();
				renderContext.SetLineSize(1f, antiAlias: false);
				renderContext.SetColorWireframe(contrastColor);
				DrawEntitiesParams drawEntitiesParams = new DrawEntitiesParams(this, viewport, 1f, 1f, Entities, new DrawParams(Entities.Parents), new GfxAttributes(contrastColor), curveBasedOnWorld: false, simplify: false, null, hiddenLinesWithBlockColor: false, new Identity(), sceneParams.SelectionStatus, forceFace: false);
				DrawNormals(drawEntitiesParams);
			}
			if (UseColorWireframe)
			{
				GfxAttributes gfxAttributes;
				// In hidden-lines mode with the single-colour method every wire takes the
				// hidden-lines WireColor; otherwise GfxAttributesColor builds per-entity colours
				// from the default colour and the layers.
				if (viewport.pte == displayType.HiddenLines && GetHiddenLinesSettings().ColorMethod == hiddenLinesColorMethodType.SingleColor)
				{
					gfxAttributes = new GfxAttributes(GetHiddenLinesSettings().WireColor);
				}
				else
				{
					gfxAttributes = new GfxAttributesColor(GetDefaultColor(), Layers);
				}
				DirectionDrawParams directionParams = new DirectionDrawParams(this, viewport, 1f, SelectionLineWeightScaleFactor, Entities, gfxAttributes, curveBasedOnWorld: false, simplify, sceneParams.ShaderParams, hiddenLinesWithBlockColor: false, new Identity(), sceneParams.SelectionStatus, forceFace: false);
				// The GfxParams object is cast to DrawDirectionParams, and the viewport, control
				// height and the block, layer, font and text-style tables are copied onto it,
				// because DrawEntityList hands it to Entity.DrawDirection.
				DrawDirectionParams drawDirectionParams = (DrawDirectionParams)directionParams.GfxParams;
				drawDirectionParams.Viewport = viewport;
				drawDirectionParams.Height = GetControlHeight();
				drawDirectionParams.Blocks = directionParams.GfxParams.Blocks;
				drawDirectionParams.Layers = directionParams.GfxParams.Layers;
				drawDirectionParams.FontDefs = directionParams.GfxParams.FontDefs;
				drawDirectionParams.TextStyles = directionParams.GfxParams.TextStyles;
				renderContext.SetShader(shaderType.ShColor, null);
				// IsDrawingColorWireframe is true only for the length of DrawEntityList, so code
				// reached from there can tell this pass apart from the normal wireframe.
				IsDrawingColorWireframe = true;
				DrawEntityList(directionParams);
				IsDrawingColorWireframe = false;
			}
		}

		/// <summary>
		/// Draws entity vertices as point sprites in the background contrast colour. When
		/// pickVertices is false the status is forced to Unselected, so DrawVertices draws every
		/// vertex; otherwise DrawVertices hands the list to DrawSelectedVertices2.
		/// </summary>
		private void DrawSelectedWireframe(Viewport viewport, IList<devDept.Eyeshot.Entities.Entity> entities, bool pickVertices, selectionStatusType selectionStatus)
		{
			SetupPointRendering(viewport);
			GfxAttributes gfxAttributes = new GfxAttributes(GetBackground().GetContrastColor());
			DrawEntitiesParams drawEntitiesParams = new DrawEntitiesParams(this, viewport, 1f, 1f, entities, new DrawParams(Entities.Parents), gfxAttributes, curveBasedOnWorld: false, simplify: false, null, hiddenLinesWithBlockColor: false, new Identity(), pickVertices ? selectionStatus : selectionStatusType.Unselected, forceFace: false);
			// Wireframe colour mode keeps the vertex points in the flat attribute colour rather
			// than in a shaded colour.
			drawEntitiesParams.GfxParams.ColorMode = colorType.Wireframe;
			// A Temporary status uses SelectionColorDynamic and any other status uses
			// SelectionColor, and the same colour is written to both SelectionColor and
			// InsideSelectionColor.
			drawEntitiesParams.GfxParams.InsideSelectionColor = (drawEntitiesParams.GfxParams.SelectionColor = ((selectionStatus == selectionStatusType.Temporary) ? SelectionColorDynamic : SelectionColor));
			DrawVertices(drawEntitiesParams);
			// SetupPointRendering switched to the Thicklines shader, so the colour shader is put
			// back for the passes that follow.
			renderContext.SetShader(shaderType.ShColor, null);
		}

		/// <summary>
		/// Sets up point-sprite drawing with the Thicklines shader. The point size is viewport.ptj
		/// scaled by the height of the display scaling level; for example, 4 with a height factor
		/// of 1.5 gives 6-pixel points.
		/// </summary>
		private void SetupPointRendering(Viewport viewport)
		{
			renderContext.SetShader(shaderType.Thicklines, null);
			renderContext.SetPointSize(viewport.ptj * Utility.GetScalingLevel().Height);
			renderContext.SetState(rasterizerStateType.PointSprite);
		}

		/// <summary>
		/// Same point setup as SetupPointRendering, but with the ThicklinesWithDepth shader instead
		/// of Thicklines.
		/// </summary>
		private void SetupFlatPointShader(Viewport viewport)
		{
			renderContext.SetShader(shaderType.ThicklinesWithDepth, null);
			renderContext.SetPointSize(viewport.ptj * Utility.GetScalingLevel().Height);
			renderContext.SetState(rasterizerStateType.PointSprite);
		}

		/// <summary>
		/// Draws each visible entity of the list through Entity.DrawDirection, using the
		/// colour-wireframe parameters prepared by DrawScene3.
		/// </summary>
		private void DrawEntityList(DirectionDrawParams directionParams)
		{
			DrawParams gfxParams = directionParams.GfxParams;
			// The attributes are cloned once before the loop, and the clone is passed to lsp for
			// each entity.
			GfxAttributes attributesCopy = (GfxAttributes)gfxParams.Attributes.Clone();
			renderContext.SetLighting(lightingState: false);
			Stack<BlockReference> viewportModelContainer = GetParentBlockStack(gfxParams);
			for (int i = 0; i < directionParams.entList.Count; i++)
			{
				devDept.Eyeshot.Entities.Entity entity = directionParams.entList[i];
				if (!entity.IsVisibleAndInFrustum(viewportModelContainer, Layers, AttributeReferenceVisibilityMode))
				{
					continue;
				}
				// lsp gets this method as its callback; entities for which it returns false are
				// not drawn here.
				if (!this.lsp(directionParams, entity, attributesCopy, DrawEntityList))
				{
					continue;
				}
				// Colour and selection state are set before the line size, and the render context
				// is attached to the parameters just before DrawDirection uses them.
				ltd(gfxParams, gfxParams.Attributes.GetColor(), IsEntitySelected(gfxParams.ParentSelected, gfxParams, entity));
				// Each entity's line weight comes from GetEntityLineWeight, which takes the layers
				// into account.
				renderContext.SetLineSize(GetEntityLineWeight(entity, null, Layers), true, false);
				gfxParams.RenderContext = renderContext;
				entity.DrawDirection((DrawDirectionParams)(object)gfxParams);
			}
		}

		/// <summary>
		/// Reports whether an entity counts as selected while drawing. ForceGray always yields
		/// false; otherwise a selected parent is enough, and if the parent is not selected the
		/// entity's own check against the parent stack and the selection status decides.
		/// </summary>
		internal bool IsEntitySelected<T>(bool parentSelected, T genericDrawParams, devDept.Eyeshot.Entities.Entity entity) where T : DrawParams
		{
			if (!genericDrawParams.ForceGray)
			{
				return parentSelected || entity.__n4a39c521caad7d00201d0e7f(genericDrawParams.Parents, genericDrawParams.SelectionStatus);
			}
			return false;
		}

		/// <summary>
		/// Prepares the render context for a shaded display mode: resets the previous-colour cache,
		/// picks the rasterizer state, then binds the shader. Without shader support it falls back
		/// to ShNormalColor and skips the per-frame constant buffer.
		/// </summary>
		private void PrepareDisplayMode(DrawSceneParams sceneParams, DisplayModeSettings settings, bool forceOffset)
		{
			renderContext.InitializePreviousColors();
			SetRasterizerState(settings, forceOffset);
			if (!renderContext.ShadersSupported)
			{
				renderContext.SetShader(shaderType.ShNormalColor, null);
				return;
			}
			// The shader is enabled before the per-frame constant buffer is updated, so the update
			// goes to the shader that is active.
			renderContext.GetShaderAndEnable(sceneParams.ShaderParams);
			renderContext.UpdateConstantBufferPerFrame(sceneParams.ShaderParams);
		}

		/// <summary>
		/// Picks culling and polygon offset from the backface colour method and the edge or wire
		/// settings, and keeps the result in rasterizerState so that ApplyPrimitiveState can put it
		/// back for triangles.
		/// </summary>
		private void SetRasterizerState(DisplayModeSettings settings, bool forceOffset)
		{
			if (BackfaceSettings.ColorMethod == backfaceColorMethodType.SameAsFrontFace)
			{
				// A null settings object counts as neither edges nor internal wires. Polygon
				// offset is picked whenever edges, internal wires or forceOffset are on, so faces
				// are pushed back and lines drawn later at the same depth still pass the depth
				// test.
				rasterizerState = (((settings != null && (settings.ShowEdges || settings.ShowInternalWires)) | forceOffset) ? rasterizerStateType.NoCullPolygonOffset : rasterizerStateType.NoCull);
			}
			else
			{
				// When backfaces are not coloured like front faces, back faces are culled, with
				// the same polygon-offset rule as the branch above.
				rasterizerState = (((settings != null && (settings.ShowEdges || settings.ShowInternalWires)) | forceOffset) ? rasterizerStateType.CullBackPolygonOffset : rasterizerStateType.CullBack);
			}
			renderContext.SetState(rasterizerState);
		}

		/// <summary>
		/// Draws the feature edges of sceneParams.Entities for one display mode. With
		/// dashedHiddenLines set, the thickness and colour come from the hidden-lines dashed
		/// settings instead of the mode's own edge settings.
		/// </summary>
		private void DrawEdges2(DrawSceneParams sceneParams, DisplayModeSettings settings, bool dashedHiddenLines)
		{
			Color dashedColor = Color.Empty;
			float thickness;
			if (dashedHiddenLines)
			{
				thickness = HiddenLines.DashedHiddenLinesThickness;
				dashedColor = HiddenLines.DashedHiddenLinesColor;
			}
			else
			{
				thickness = settings.EdgeThickness;
			}
			// The line size and the thick-line polygon mode are set before the ShowEdges check, so
			// they stay in effect even when no edges are drawn.
			renderContext.SetLineSize(thickness * sceneParams.LineWeightFactor);
			renderContext.EnableThickLinesInPolygonLineMode();
			if (!settings.ShowEdges)
			{
				return;
			}
			IList<devDept.Eyeshot.Entities.Entity> entities = sceneParams.Entities;
			// With the entity-colour method, Flat mode draws no edges here. Rendered mode uses
			// ColorAttributes and the other modes use GfxAttributesColor, so edge colours follow
			// the entities.
			if (settings.EdgeColorMethod == edgeColorMethodType.EntityColor)
			{
				if (sceneParams.Viewport.pte == displayType.Flat)
				{
					return;
				}
				EdgeDrawContext edgeDrawContext = ((sceneParams.Viewport.pte != displayType.Rendered) ? new EdgeDrawContext(this, sceneParams.Viewport, thickness, sceneParams.LineWeightFactor, SelectionLineWeightScaleFactor, sceneParams.Entities, CreateGfxAttributes<GfxAttributesColor>(), curveBasedOnWorld: false, sceneParams.Simplify, sceneParams.ShaderParams, hiddenLinesWithBlockColor: false, new Identity(), sceneParams.SelectionStatus, sceneParams.PlanarReflections) : new EdgeDrawContext(this, sceneParams.Viewport, thickness, sceneParams.LineWeightFactor, SelectionLineWeightScaleFactor, sceneParams.Entities, CreateGfxAttributes<ColorAttributes>(), curveBasedOnWorld: false, sceneParams.Simplify, sceneParams.ShaderParams, hiddenLinesWithBlockColor: false, new Identity(), sceneParams.SelectionStatus, sceneParams.PlanarReflections));
				// During a simplified fast zoom/pan/rotate, the FastZoomEntities are drawn as
				// points, each with its own colour, inside a model-view push and pop. The list for
				// the full pass is then replaced by the entities of the current block, or by an
				// empty list when there is no block reference data.
				if (SimplifyOnFastZPR(sceneParams))
				{
					sceneParams.RenderContext.SetPointSize(((DrawEdgesParams)(object)edgeDrawContext.GfxParams).Thickness, true, false);
					PreRemoveJitteringForFastZPR(sceneParams.RenderContext);
					devDept.Eyeshot.Entities.Entity[] fastEntities = FastZoomEntities;
					foreach (devDept.Eyeshot.Entities.Entity entity in fastEntities)
					{
						edgeDrawContext.GfxParams.Attributes.Color = entity.Color;
						sceneParams.RenderContext.SetColorWireframe(edgeDrawContext.GfxParams.Attributes.GetColor(HasBlockReferenceData(), this, null, processOccluded: true));
						entity.Draw(edgeDrawContext.GfxParams);
					}
					PostRemoveJitteringForFastZPR(sceneParams.RenderContext);
					if (HasBlockReferenceData())
					{
						// The block is looked up by the name of the top block on Entities.Parents,
						// so this relies on HasBlockReferenceData meaning that the stack is not
						// empty.
						edgeDrawContext.entList = new List<devDept.Eyeshot.Entities.Entity>(Blocks[Entities.Parents.Peek().BlockName].Entities);
					}
					else
					{
						edgeDrawContext.entList = new List<devDept.Eyeshot.Entities.Entity>();
					}
				}
				lsl(edgeDrawContext);
			}
			else
			{
				// With any other colour method every edge gets one colour: the dashed hidden-line
				// colour in dashed mode, otherwise the mode's EdgeColor.
				GfxAttributes gfxAttributes = new GfxAttributes(dashedHiddenLines ? dashedColor : settings.EdgeColor);
				EdgeDrawContext drawEdgesParams = new EdgeDrawContext(this, sceneParams.Viewport, thickness, sceneParams.LineWeightFactor, SelectionLineWeightScaleFactor, sceneParams.Entities, gfxAttributes, curveBasedOnWorld: false, sceneParams.Simplify, sceneParams.ShaderParams, hiddenLinesWithBlockColor: false, new Identity(), sceneParams.SelectionStatus, sceneParams.PlanarReflections);
				// Same fast zoom/pan/rotate path as above, except that the wire colour is set once
				// for all fast entities, because they share one fixed colour.
				if (SimplifyOnFastZPR(sceneParams))
				{
					sceneParams.RenderContext.SetPointSize(((DrawEdgesParams)(object)drawEdgesParams.GfxParams).Thickness, true, false);
					sceneParams.RenderContext.SetColorWireframe(drawEdgesParams.GfxParams.Attributes.GetColor(HasBlockReferenceData(), this, null, processOccluded: true));
					PreRemoveJitteringForFastZPR(sceneParams.RenderContext);
					devDept.Eyeshot.Entities.Entity[] fastEntities = FastZoomEntities;
					foreach (devDept.Eyeshot.Entities.Entity entity2 in fastEntities)
					{
						entity2.Draw(drawEdgesParams.GfxParams);
					}
					PostRemoveJitteringForFastZPR(sceneParams.RenderContext);
					if (HasBlockReferenceData())
					{
						drawEdgesParams.entList = new List<devDept.Eyeshot.Entities.Entity>(Blocks[Entities.Parents.Peek().BlockName].Entities);
					}
					else
					{
						drawEdgesParams.entList = new List<devDept.Eyeshot.Entities.Entity>();
					}
				}
				lsm(drawEdgesParams);
			}
			// sceneParams.Entities is set back to the list read at the start of the method.
			sceneParams.Entities = entities;
		}

		/// <summary>
		/// Must be paired with PreRemoveJitteringForFastZPR: it pops the model-view matrix that was
		/// pushed there.
		/// </summary>
		protected void PostRemoveJitteringForFastZPR(RenderContextBase renderContext)
		{
			renderContext.PopModelView();
		}

		/// <summary>
		/// Pushes the model-view matrix and, when Entities.blockCenter is set, multiplies in a
		/// translation by that centre. With no block centre the push still happens, so the matching
		/// pop stays balanced.
		/// </summary>
		protected void PreRemoveJitteringForFastZPR(RenderContextBase renderContext)
		{
			renderContext.PushModelView();
			if (Entities.blockCenter != null)
			{
				renderContext.MultMatrixModelView(new Translation(Entities.blockCenter.X, Entities.blockCenter.Y, Entities.blockCenter.Z));
			}
		}

		/// <summary>
		/// Draws the silhouettes of sceneParams.Entities. Nothing is drawn while an animation timer
		/// is active.
		/// </summary>
		private void DrawSilhouettes2(DrawSceneParams sceneParams, DisplayModeSettings settings, bool dashedHiddenLines)
		{
			if (HasAnimationTimer())
			{
				return;
			}
			float thickness;
			bool isHiddenLines;
			Color dashedColor = Color.Empty;
			float edgeThickness;
			if (dashedHiddenLines)
			{
				thickness = HiddenLines.DashedHiddenLinesThickness;
				dashedColor = HiddenLines.DashedHiddenLinesColor;
				edgeThickness = thickness;
				// In dashed mode the edge thickness equals the silhouette thickness, and the
				// hidden-lines silhouette colour is not used.
				isHiddenLines = false;
			}
			else
			{
				thickness = settings.SilhouetteThickness;
				edgeThickness = settings.EdgeThickness;
				isHiddenLines = settings is HiddenLinesSettings;
				// Outside dashed mode the depth test runs without depth writes, so silhouettes do
				// not occlude the lines drawn after them; the normal depth state is put back at
				// the end.
				sceneParams.RenderContext.SetState(depthStencilStateType.DepthTestLessEqualNoWrite);
			}
			renderContext.SetLineSize(thickness * sceneParams.LineWeightFactor);
			renderContext.EnableThickLinesInPolygonLineMode();
			GfxAttributes gfxAttributes;
			// settings.EdgeColorMethod is read in dashed mode as well, so settings must not be
			// null. Per-entity colours are used only outside Flat mode with the entity-colour
			// method.
			if (sceneParams.Viewport.pte != displayType.Flat && settings.EdgeColorMethod == edgeColorMethodType.EntityColor)
			{
				gfxAttributes = ((sceneParams.Viewport.pte == displayType.Rendered) ? CreateGfxAttributes<ColorAttributes>() : CreateGfxAttributes<GfxAttributesColor>());
			}
			else
			{
				// Fixed colour: the dashed colour in dashed mode, the hidden-lines SilhouetteColor
				// when settings is HiddenLinesSettings, otherwise settings.EdgeColor.
				gfxAttributes = new GfxAttributes(dashedHiddenLines ? dashedColor : ((!isHiddenLines) ? settings.EdgeColor : GetHiddenLinesSettings().SilhouetteColor));
			}
			// The context carries the current entity transformation, the camera
			// model-view-projection matrix and the view frame, together with both thicknesses.
			SilhouetteDrawContext silhouetteDrawContext = new SilhouetteDrawContext(this, sceneParams.Viewport, SelectionLineWeightScaleFactor, sceneParams.Entities, gfxAttributes, curveBasedOnWorld: false, sceneParams.Simplify, sceneParams.ShaderParams, Entities.CurrentTransformation, sceneParams.Viewport.Camera.GetModelViewProjectionMatrix(), sceneParams.Viewport.GetViewFrame(), sceneParams.SelectionStatus, sceneParams.PlanarReflections, thickness, edgeThickness);
			// Inside a block reference, the reference's own attributes, with its layer and the
			// materials, are applied over the base attributes.
			if (Entities.CurrentBlockReference != null)
			{
				silhouetteDrawContext.GfxParams.Attributes.ApplyEntityAttributes(Entities.CurrentBlockReference, LayerCollection[Entities.CurrentBlockReference.LayerName], Materials);
			}
			lsi(silhouetteDrawContext);
			// Less-or-equal depth testing with writes is put back whichever depth state was in use
			// above.
			sceneParams.RenderContext.SetState(depthStencilStateType.DepthTestLessEqual);
		}

		/// <summary>
		/// Maps a display mode to its settings object; any value not listed falls back to
		/// ShadedSettings.
		/// </summary>
		internal DisplayModeSettings GetDisplaySettings(displayType displayMode)
		{
			switch (displayMode)
			{
				case displayType.Wireframe:
					return WireframeSettings;
				case displayType.Flat:
					return FlatSettings;
				case displayType.Shaded:
					return ShadedSettings;
				case displayType.Rendered:
					return RenderedSettings;
				case displayType.HiddenLines:
					return HiddenLines;
				default:
					return ShadedSettings;
			}
		}

		/// <summary>
		/// Draws the vertices of each visible entity. Any status other than Unselected hands the
		/// whole list to DrawSelectedVertices2.
		/// </summary>
		protected virtual void DrawVertices(DrawEntitiesParams myParams)
		{
			if (myParams.GfxParams.SelectionStatus != selectionStatusType.Unselected)
			{
				DrawSelectedVertices2(myParams);
				return;
			}
			// The attributes are cloned once before the loop, and the clone is passed to lsp,
			// which gets this method as its callback.
			GfxAttributes attributesCopy = (GfxAttributes)myParams.GfxParams.Attributes.Clone();
			Stack<BlockReference> viewportModelContainer = GetParentBlockStack(myParams.GfxParams);
			for (int i = 0; i < myParams.entList.Count; i++)
			{
				devDept.Eyeshot.Entities.Entity entity = myParams.entList[i];
				if (entity.IsVisibleAndInFrustum(viewportModelContainer, Layers, AttributeReferenceVisibilityMode) && this.lsp(myParams, entity, attributesCopy, DrawVertices))
				{
					// lsw gets the entity colour (with ForceGray), the selection colour and the
					// selection flag before the entity draws its vertices.
					lsw(myParams.GfxParams, myParams.GfxParams.Attributes.GetColor(myParams.GfxParams.ForceGray, this, entity, processOccluded: false), myParams.GfxParams.SelectionColor, IsEntitySelected(myParams.GfxParams.ParentSelected, myParams.GfxParams, entity));
					entity.DrawVertices(myParams.GfxParams);
				}
			}
		}

		/// <summary>
		/// Same loop as DrawVertices, but it calls DrawSelectedVertices on each entity and passes
		/// itself to lsp as the callback.
		/// </summary>
		private void DrawSelectedVertices2(DrawEntitiesParams myParams)
		{
			GfxAttributes attributesCopy = (GfxAttributes)myParams.GfxParams.Attributes.Clone();
			Stack<BlockReference> viewportModelContainer = GetParentBlockStack(myParams.GfxParams);
			for (int i = 0; i < myParams.entList.Count; i++)
			{
				devDept.Eyeshot.Entities.Entity entity = myParams.entList[i];
				if (entity.IsVisibleAndInFrustum(viewportModelContainer, Layers, AttributeReferenceVisibilityMode) && this.lsp(myParams, entity, attributesCopy, DrawSelectedVertices2))
				{
					lsw(myParams.GfxParams, myParams.GfxParams.Attributes.GetColor(myParams.GfxParams.ForceGray, this, entity, processOccluded: false), myParams.GfxParams.SelectionColor, IsEntitySelected(myParams.GfxParams.ParentSelected, myParams.GfxParams, entity));
					entity.DrawSelectedVertices(myParams.GfxParams);
				}
			}
		}

		/// <summary>
		/// Draws normals for each visible entity. No selection or colour setup is done per entity;
		/// the colour comes from the attributes DrawScene3 passed in.
		/// </summary>
		private void DrawNormals(DrawEntitiesParams myParams)
		{
			Stack<BlockReference> viewportModelContainer = GetParentBlockStack(myParams.GfxParams);
			for (int i = 0; i < myParams.entList.Count; i++)
			{
				devDept.Eyeshot.Entities.Entity entity = myParams.entList[i];
				if (entity.IsVisibleAndInFrustum(viewportModelContainer, Layers, AttributeReferenceVisibilityMode))
				{
					// A block reference first has this method run over its own entities through
					// BlockReference.Draw, and then DrawNormals is called on the reference itself.
					if (entity is BlockReference)
					{
						((BlockReference)entity).Draw(myParams, DrawNormals);
					}
					entity.DrawNormals(myParams.GfxParams);
				}
			}
		}

		/// <summary>
		/// True when the entity nature is Undefined, Polygon or RichPolygon, and false for any
		/// other nature.
		/// </summary>
		private bool IsPolygonNature(devDept.Eyeshot.Entities.Entity entity)
		{
			if (entity.entityNature != entityNatureType.Undefined && entity.entityNature != entityNatureType.Polygon)
			{
				return entity.entityNature == entityNatureType.RichPolygon;
			}
			return true;
		}

		/// <summary>
		/// Static adapters that forward one entity and its selection parameters to the matching
		/// DrawForSelection method, so each can be passed as a delegate.
		/// </summary>
		internal static void DrawForSelectionCallback(devDept.Eyeshot.Entities.Entity entity, GfxDrawForSelectionParams selectionParams)
		{
			entity.DrawForSelection(selectionParams);
		}

		internal static void DrawForSelectionFacesCallback(devDept.Eyeshot.Entities.Entity entity, GfxDrawForSelectionParams selectionParams)
		{
			entity.DrawForSelectionFaces(selectionParams);
		}

		internal static void DrawForSelectionEdgesCallback(devDept.Eyeshot.Entities.Entity entity, GfxDrawForSelectionParams selectionParams)
		{
			entity.DrawForSelectionEdges(selectionParams);
		}

		internal static void DrawForSelectionVerticesCallback(devDept.Eyeshot.Entities.Entity entity, GfxDrawForSelectionParams selectionParams)
		{
			entity.DrawForSelectionVertices(selectionParams);
		}

		internal static void DrawForSelectionWireframeCallback(devDept.Eyeshot.Entities.Entity entity, GfxDrawForSelectionParams selectionParams)
		{
			entity.DrawForSelectionWireframe(selectionParams);
		}

		/// <summary>
		/// Wireframe loop for entities with opaque colours. An entity whose colour alpha is below
		/// 255 is only marked in transparencyFound and left for a later pass, unless
		/// AccurateTransparency is on, in which case it is drawn here too.
		/// </summary>
		private void DrawTransparentWires(WireDrawContext context)
		{
			GfxAttributesWire gfxAttributesWire = (GfxAttributesWire)context.GfxParams.Attributes.Clone();
			int count = context.entList.Count;
			bool selected = false;
			Stack<BlockReference> viewportModelContainer = GetParentBlockStack(context.GfxParams);
			for (int i = 0; i < count; i++)
			{
				devDept.Eyeshot.Entities.Entity entity = context.entList[i];
				if (!entity.IsVisibleAndInFrustum(viewportModelContainer, Layers, AttributeReferenceVisibilityMode) || !PrepareWireEntity(context, gfxAttributesWire, ref entity, ref selected, DrawTransparentWires))
				{
					continue;
				}
				Color color = context.GfxParams.Attributes.GetColor(context.GfxParams.ForceGray, this, entity, processOccluded: false);
				// For example, alpha 128 with AccurateTransparency off sets the flag; alpha 255
				// draws the entity straight away.
				if (!(color.A == 255 || AccurateTransparency))
				{
					context.transparencyFound = true;
				}
				else
				{
					DrawWireframeEntity(context, selected, entity, color);
				}
			}
			// Lines buffered while drawing are flushed once, after the loop.
			EndWireBuffer();
		}

		/// <summary>
		/// Flat pass for opaque entities. DrawMaterialEntity is called with transparent set to
		/// true, so it skips transparent entities and marks them in transparencyFound. Selected or
		/// ForceGray entities use DrawFlatSelected.
		/// </summary>
		private void DrawFlatPass(EntityDrawState drawState)
		{
			GfxAttributesWire gfxAttributesWire = (GfxAttributesWire)drawState.GfxParams.Attributes.Clone();
			int count = drawState.entList.Count;
			bool selected = false;
			Stack<BlockReference> viewportModelContainer = GetParentBlockStack(drawState.GfxParams);
			for (int i = 0; i < count; i++)
			{
				devDept.Eyeshot.Entities.Entity entity = drawState.entList[i];
				if (entity.IsVisibleAndInFrustum(viewportModelContainer, Layers, AttributeReferenceVisibilityMode) && PrepareWireEntity(drawState, gfxAttributesWire, ref entity, ref selected, DrawFlatPass) && DrawMaterialEntity(drawState, selected, entity, transparent: true))
				{
					if (selected || drawState.GfxParams.ForceGray)
					{
						entity.DrawFlatSelected(drawState.GfxParams);
					}
					else
					{
						entity.DrawFlat(drawState.GfxParams);
					}
				}
			}
			EndWireBuffer();
		}

		/// <summary>
		/// Counterpart of DrawFlatPass: with transparent set to false, DrawMaterialEntity lets only
		/// transparent entities through, and these are drawn with the context's lineRenderer
		/// delegate.
		/// </summary>
		private void DrawFlatWirePass(EntityDrawState drawState)
		{
			GfxAttributesWire gfxAttributesWire = (GfxAttributesWire)drawState.GfxParams.Attributes.Clone();
			int count = drawState.entList.Count;
			bool selected = false;
			Stack<BlockReference> viewportModelContainer = GetParentBlockStack(drawState.GfxParams);
			for (int i = 0; i < count; i++)
			{
				devDept.Eyeshot.Entities.Entity entity = drawState.entList[i];
				if (entity.IsVisibleAndInFrustum(viewportModelContainer, Layers, AttributeReferenceVisibilityMode) && PrepareWireEntity(drawState, gfxAttributesWire, ref entity, ref selected, DrawFlatWirePass) && DrawMaterialEntity(drawState, selected, entity, transparent: false))
				{
					drawState.lineRenderer(drawState.GfxParams, entity, (GfxAttributesWire)drawState.GfxParams.Attributes);
				}
			}
			EndWireBuffer();
		}

		/// <summary>
		/// Decides whether an entity takes part in the current pass, and if so sets its selection,
		/// primitive type and colour state through primitiveDrawer. In transparent mode it rejects
		/// transparent entities (flagging transparencyFound); otherwise it rejects opaque ones.
		/// </summary>
		private bool DrawMaterialEntity(EntityDrawState drawState, bool selected, devDept.Eyeshot.Entities.Entity entity, bool transparent)
		{
			Color color = drawState.GfxParams.Attributes.GetColor(drawState.GfxParams.ForceGray, this, entity, processOccluded: false);
			string materialName = drawState.GfxParams.Attributes.MaterialName;
			// An entity counts as transparent when its colour alpha is not 255 or when it names a
			// material that reports IsTransparent. A non-empty material name must exist in
			// GetMaterials().
			bool isTransparent = color.A != 255 || (!string.IsNullOrEmpty(materialName) && GetMaterials()[drawState.GfxParams.Attributes.MaterialName].IsTransparent());
			if (transparent)
			{
				// With AccurateTransparency on, a transparent entity is still deferred when
				// entity.jxj() is true.
				if (isTransparent && (!AccurateTransparency || entity.jxj()))
				{
					drawState.transparencyFound = true;
					return false;
				}
			}
			else if (!isTransparent)
			{
				// In the transparent-only mode, opaque entities are skipped without setting
				// transparencyFound.
				return false;
			}
			// The selection result is written to GfxParams.Selected; the selected parameter is a
			// copy, so the caller's variable keeps its old value.
			drawState.GfxParams.Selected = selected = IsEntitySelected(drawState.GfxParams.ParentSelected, drawState.GfxParams, entity);
			// The full SelectionColor is used only for a selected entity when entity.jxj() is
			// true; every other case uses WireSelectionColor.
			Color wireSelectionColor = ((selected && entity.jxj()) ? drawState.GfxParams.SelectionColor : drawState.GfxParams.WireSelectionColor);
			shaderPrimitiveType primitiveType = entity.__n1d05f9f57f764866b5cc3805();
			// The primitive type goes into the shader parameters only when shaders are supported,
			// but it is passed to primitiveDrawer in both cases.
			if (renderContext.ShadersSupported)
			{
				drawState.GfxParams.ShaderParams.PrimitiveType = primitiveType;
			}
			drawState.primitiveDrawer(primitiveType, drawState.GfxParams, color, materialName, wireSelectionColor, selected, entity.SelectedInternal());
			return true;
		}

		/// <summary>
		/// Primitive state used by DrawMaterialEntity: triangles get the stored rasterizerState and
		/// a material shader with no normals, while thick lines and points switch on their thick
		/// modes. lsx then gets the colour and the selection colours for every type.
		/// </summary>
		private void ApplyPrimitiveState(shaderPrimitiveType primitiveType, DrawParams drawParams, Color color, string materialName, Color wireSelectionColor, bool selected, bool selectedInternal)
		{
			switch (primitiveType)
			{
				case shaderPrimitiveType.Triangle:
					renderContext.SetState(rasterizerState);
					// A selected entity passes skipTexture as true, so it is drawn with the plain
					// colour shader and the selection colour shows instead of the texture.
					ApplyMaterialShader(materialName, false, selected);
					break;
				case shaderPrimitiveType.ThickLine:
					renderContext.EnableThickLines();
					break;
				case shaderPrimitiveType.ThickPoint:
					renderContext.EnableThickPoints();
					break;
			}
			lsx(drawParams, color, wireSelectionColor, selected);
		}

		/// <summary>
		/// Binds a texture shader only when a material name is given, skipTexture is false and the
		/// material has a TextureImage. An AlphaMapImage picks the alpha-map variant, withNormals
		/// picks the normal variants, and every other case ends on the colour shader.
		/// </summary>
		private void ApplyMaterialShader(string materialName, bool withNormals, bool skipTexture)
		{
			if (!(string.IsNullOrEmpty(materialName) || skipTexture))
			{
				Material material = GetMaterials()[materialName];
				if (material.TextureImage != null)
				{
					// The texture is set on the render context before the matching shader is
					// chosen.
					material.SetTexture(renderContext);
					if (material.AlphaMapImage != null)
					{
						renderContext.SetShader(withNormals ? shaderType.ShNormalTextureColorAlphaMap : shaderType.ShTextureColorAlphaMap, null);
					}
					else
					{
						renderContext.SetShader(withNormals ? shaderType.ShNormalTexture : shaderType.ShTexture, null);
					}
					return;
				}
			}
			renderContext.SetShader(withNormals ? shaderType.ShNormalColor : shaderType.ShColor, null);
		}

		/// <summary>
		/// Draw callback that calls DrawSelected for a selected entity and Draw otherwise.
		/// </summary>
		private void DrawEntityWithSelection(DrawParams drawParams, devDept.Eyeshot.Entities.Entity entity, bool selected, GfxAttributesWire attributes)
		{
			if (selected)
			{
				entity.DrawSelected(drawParams);
			}
			else
			{
				entity.Draw(drawParams);
			}
		}

		/// <summary>
		/// Wireframe loop that, after the same visibility and PrepareWireEntity steps, draws only
		/// entities whose colour alpha is below 255; entities with alpha 255 are not drawn here.
		/// </summary>
		private void DrawOpaqueWires(WireDrawContext context)
		{
			GfxAttributesWire gfxAttributesWire = (GfxAttributesWire)context.GfxParams.Attributes.Clone();
			int count = context.entList.Count;
			bool selected = false;
			Stack<BlockReference> viewportModelContainer = GetParentBlockStack(context.GfxParams);
			for (int i = 0; i < count; i++)
			{
				devDept.Eyeshot.Entities.Entity entity = context.entList[i];
				if (!entity.IsVisibleAndInFrustum(viewportModelContainer, Layers, AttributeReferenceVisibilityMode) || !PrepareWireEntity(context, gfxAttributesWire, ref entity, ref selected, DrawOpaqueWires))
				{
					continue;
				}
				Color color = context.GfxParams.Attributes.GetColor(context.GfxParams.ForceGray, this, entity, processOccluded: false);
				if (color.A != 255)
				{
					DrawWireframeEntity(context, selected, entity, color);
				}
			}
			EndWireBuffer();
		}

		/// <summary>
		/// Ends the buffered line drawing on the render context so that lines queued during a pass
		/// are emitted.
		/// </summary>
		private void EndWireBuffer()
		{
			renderContext.EndDrawBufferedLines();
		}

		/// <summary>
		/// Draws one entity as wireframe: sets its colours through lsw, prepares the shader state
		/// for its primitive type, then calls the selected or normal wireframe draw.
		/// </summary>
		private void DrawWireframeEntity(WireDrawContext context, bool selected, devDept.Eyeshot.Entities.Entity entity, Color color)
		{
			Color wireSelectionColor = context.GfxParams.WireSelectionColor;
			// A selected entity for which jxj() is true uses the full SelectionColor in place of
			// the wire selection colour.
			if (selected && entity.jxj())
			{
				wireSelectionColor = context.GfxParams.SelectionColor;
			}
			lsw(context.GfxParams, color, wireSelectionColor, selected);
			// Only with shader support is the primitive type stored and the state set: triangles
			// get the colour shader and the default rasterizer state, lines and points get the
			// thick modes in polygon-line mode.
			if (renderContext.ShadersSupported)
			{
				context.GfxParams.ShaderParams.PrimitiveType = entity.__ncaf0357e69efdd4daafdc6b5();
				switch (context.GfxParams.ShaderParams.PrimitiveType)
				{
					case shaderPrimitiveType.Triangle:
						renderContext.SetShader(shaderType.ShColor, null);
						renderContext.SetState(rasterizerStateType.Default);
						break;
					case shaderPrimitiveType.ThickLine:
						renderContext.EnableThickLinesInPolygonLineMode();
						break;
					case shaderPrimitiveType.ThickPoint:
						renderContext.EnableThickPointsInPolygonLineMode();
						break;
				}
			}
			// ForceGray entities also go through DrawWireframeSelected.
			if (selected || context.GfxParams.ForceGray)
			{
				entity.DrawWireframeSelected(context.GfxParams);
			}
			else
			{
				entity.DrawWireframe(context.GfxParams);
			}
		}

		/// <summary>
		/// Shared step of the wire loops: runs lsr with the caller's callback, then stores the
		/// selection state in both GfxParams.Selected and the ref selected variable and sets the
		/// entity's line weight. Returns false when lsr rejects the entity.
		/// </summary>
		private bool PrepareWireEntity<T>(T context, GfxAttributesWire attributes, ref devDept.Eyeshot.Entities.Entity entity, ref bool selected, drawCallback<T> callback) where T : WireDrawContext
		{
			if (!lsr(context, entity, attributes, callback))
			{
				return false;
			}
			DrawParams gfxParams = context.GfxParams;
			gfxParams.Selected = (selected = IsEntitySelected(gfxParams.ParentSelected, gfxParams, entity));
			GfxAttributesWire gfxAttributesWire = (GfxAttributesWire)gfxParams.Attributes;
			// Line weight is the attribute LineWeight, multiplied by
			// SelectionLineWeightScaleFactor when selected, then by LineWeightFactor; for example,
			// 2 × 1.5 × 1 gives 3 for a selected entity.
			entity.SetLineWeight(renderContext, (selected ? (SelectionLineWeightScaleFactor * gfxAttributesWire.LineWeight) : gfxAttributesWire.LineWeight) * gfxParams.LineWeightFactor);
			return true;
		}

		/// <summary>
		/// Returns black with a reduced alpha for entities that are not current. Curves and point
		/// clouds keep half the alpha and everything else keeps a twentieth, with integer division:
		/// alpha 255 gives 127 and 12.
		/// </summary>
		protected internal virtual Color ComputeNonCurrentEntityColor(devDept.Eyeshot.Entities.Entity entity, Color color, bool edge = false)
		{
			if (entity is ICurve || entity is PointCloud || entity is FastPointCloud)
			{
				return Color.FromArgb(color.A / 2, Color.Black);
			}
			return Color.FromArgb(color.A / 20, Color.Black);
		}

		/// <summary>
		/// Shaded loop for entities with opaque colours. Transparent ones are flagged in
		/// transparencyFound, unless AccurateTransparency is on and jxj() is false, in which case
		/// they are drawn here. The rest are prepared by PrepareEntityForShading and drawn selected
		/// or plain.
		/// </summary>
		private void DrawTransparencyPass(SelectionWireDrawParams drawParams)
		{
			GfxAttributesWire gfxAttributesWire = (GfxAttributesWire)drawParams.GfxParams.Attributes.Clone();
			int count = drawParams.entList.Count;
			Stack<BlockReference> viewportModelContainer = GetParentBlockStack(drawParams.GfxParams);
			for (int i = 0; i < count; i++)
			{
				devDept.Eyeshot.Entities.Entity entity = drawParams.entList[i];
				if (!entity.IsVisibleAndInFrustum(viewportModelContainer, Layers, AttributeReferenceVisibilityMode) || !lss(drawParams, entity, gfxAttributesWire, DrawTransparencyPass))
				{
					continue;
				}
				Color color = drawParams.GfxParams.Attributes.GetColor(drawParams.GfxParams.ForceGray, this, entity, processOccluded: false);
				if (color.A != 255 && (!AccurateTransparency || entity.jxj()))
				{
					drawParams.transparencyFound = true;
				}
				else if (PrepareEntityForShading(drawParams, entity, out var selected))
				{
					// ForceGray entities also take the DrawSelected path.
					if (selected || drawParams.GfxParams.ForceGray)
					{
						entity.DrawSelected(drawParams.GfxParams);
					}
					else
					{
						entity.Draw(drawParams.GfxParams);
					}
				}
			}
			EndWireBuffer();
		}

		/// <summary>
		/// Prepares one entity for shading: stores the selection state, sets the line weight as in
		/// PrepareWireEntity, chooses lighting and primitive type, sets the colour, and binds the
		/// entity's shader. In the shown code it returns true in every case.
		/// </summary>
		private bool PrepareEntityForShading(SelectionWireDrawParams drawParams, devDept.Eyeshot.Entities.Entity entity, out bool selected)
		{
			DrawParams gfxParams = drawParams.GfxParams;
			GfxAttributesWire gfxAttributesWire = (GfxAttributesWire)gfxParams.Attributes;
			gfxParams.Selected = (selected = IsEntitySelected(gfxParams.ParentSelected, gfxParams, entity));
			entity.SetLineWeight(renderContext, (selected ? (SelectionLineWeightScaleFactor * gfxAttributesWire.LineWeight) : gfxAttributesWire.LineWeight) * gfxParams.LineWeightFactor);
			Color color = gfxAttributesWire.GetColor(gfxParams.ForceGray, this, entity, processOccluded: false);
			if (renderContext.ShadersSupported)
			{
				// When UtilityEx.qki accepts the entity it is lit and drawn as triangles;
				// otherwise lighting is off and the entity supplies its own primitive type.
				if (UtilityEx.qki(entity))
				{
					gfxParams.ShaderParams.Lighting = true;
					gfxParams.ShaderParams.PrimitiveType = shaderPrimitiveType.Triangle;
				}
				else
				{
					gfxParams.ShaderParams.Lighting = false;
					gfxParams.ShaderParams.PrimitiveType = entity.__ncaf0357e69efdd4daafdc6b5();
				}
			}
			// Colour state goes through lsz when AccurateTransparency is off and through lsy,
			// which also gets the internal selection state, when it is on.
			if (!AccurateTransparency)
			{
				lsz(gfxParams, entity.entityNature, color, selected, drawParams.GfxParams.SelectionColor);
			}
			else
			{
				lsy(null, gfxParams, entity.entityNature, color, null, selected, drawParams.GfxParams.SelectionColor, entity.SelectedInternal());
			}
			if (renderContext.ShadersSupported)
			{
				entity.SetShader(gfxParams);
			}
			return true;
		}

		/// <summary>
		/// Loop over entities whose colour alpha is below 255. With drawZBufferOnly each is drawn
		/// through DrawSelected with no shading setup; otherwise it is prepared for shading and
		/// drawn with the context's drawStyle delegate.
		/// </summary>
		private void DrawZBufferPass(SelectionWireDrawParams drawParams)
		{
			GfxAttributesWire gfxAttributesWire = (GfxAttributesWire)drawParams.GfxParams.Attributes.Clone();
			int count = drawParams.entList.Count;
			Stack<BlockReference> viewportModelContainer = GetParentBlockStack(drawParams.GfxParams);
			for (int i = 0; i < count; i++)
			{
				devDept.Eyeshot.Entities.Entity entity = drawParams.entList[i];
				if (!entity.IsVisibleAndInFrustum(viewportModelContainer, Layers, AttributeReferenceVisibilityMode) || !lss(drawParams, entity, gfxAttributesWire, DrawZBufferPass))
				{
					continue;
				}
				Color color = drawParams.GfxParams.Attributes.GetColor(drawParams.GfxParams.ForceGray, this, entity, processOccluded: false);
				if (color.A != 255)
				{
					if (drawParams.drawZBufferOnly)
					{
						entity.DrawSelected(drawParams.GfxParams);
					}
					else if (PrepareEntityForShading(drawParams, entity, out var _))
					{
						drawParams.drawStyle(drawParams.GfxParams, entity, (GfxAttributesWire)drawParams.GfxParams.Attributes);
					}
				}
			}
			EndWireBuffer();
		}

		/// <summary>
		/// Adapters with the (DrawParams, Entity, GfxAttributesWire) signature that forward to a
		/// single entity draw method, so they can serve as the draw delegates held by the contexts.
		/// </summary>
		private void DrawFastCallback(DrawParams drawParams, devDept.Eyeshot.Entities.Entity entity, GfxAttributesWire attributes)
		{
			entity.DrawFast(drawParams);
		}

		private void DrawFlatFastCallback(DrawParams drawParams, devDept.Eyeshot.Entities.Entity entity, GfxAttributesWire attributes)
		{
			entity.DrawFlatFast(drawParams);
		}

		private void DrawFlatCallback(DrawParams drawParams, devDept.Eyeshot.Entities.Entity entity, GfxAttributesWire attributes)
		{
			entity.DrawFlat(drawParams);
		}

		private void DrawPlainCallback(DrawParams drawParams, devDept.Eyeshot.Entities.Entity entity, GfxAttributesWire attributes)
		{
			entity.Draw(drawParams);
		}
	}
}
