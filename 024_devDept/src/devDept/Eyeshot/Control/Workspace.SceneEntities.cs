/*
 * Sets up render states, lighting, shaders and per-entity colour callbacks for the workspace's
 * entity passes, then hands entity lists to draw routines. The hidden-lines path picks polygon,
 * text and wire colour callbacks from the lighting, backface and hidden-lines colour settings. It
 * then draws opaque entities, then transparent ones, then an optional dashed pass of hidden and
 * visible wires and silhouettes. Visibility code sets each entity's visibleAndInFrustum flag from
 * layers and the viewport frustum, and drops the frustum when the whole scene box lies inside it.
 * DrawSceneEntities adds vertices, a normals pass during simulation and curve directions, sending
 * each to a progressive-drawing target or a halo compositing target when needed. All of it shares
 * the renderContext field, so state pushes, pops and resets must stay paired and in order.
 */
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.Drawing.Design;
using devDept.Serialization;
using PlaneEquation = devDept.Geometry.PlaneEquation;
using devDept.Graphics;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using static devDept.Eyeshot.Environment;
using ComputeEntitiesVisibilityParams = devDept.Eyeshot.Environment.ComputeEntitiesVisibilityParams<devDept.Eyeshot.Entities.Entity>;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Defines a workspace that holds all the information of your model.
	/// </summary>
	public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
	{
		#region Drawing

		/// <summary>
		/// Switches every active light off so that only a full white scene ambient, times the back
		/// ambient material set to the backface colour, lights the faces. Each light's previous
		/// Active flag is stored in lightsCache at the same index as in ActiveLights. The caller
		/// restores the lights through RestoreMulticolorLighting only when this cache is non-null.
		/// </summary>
		private void SetupBackfaceLighting(ShaderParameters sp, ref bool[] lightsCache)
		{
			renderContext.SetLighting(true);

			// The cache is allocated on every call and sized to ActiveLights. A context with no
			// lights still yields a non-null, empty array, so the later restore still runs.
			lightsCache = new bool[renderContext.ActiveLights.Length];
			for (int i = 0; i < renderContext.ActiveLights.Length; ++i)
			{
				lightsCache[i] = renderContext.ActiveLights[i].Active;
				// Both the light object's own flag and the context's light status are cleared, so
				// the stored flags and the context agree when they are restored.
				renderContext.ActiveLights[i].Active = false;
				renderContext.SetLightStatus(i, false);
			}

			// An ambient of 1,1,1,1 multiplies the back ambient material by one, so the backface
			// colour is passed through unscaled.
			renderContext.SetSceneAmbient(new[] {1.0f, 1.0f, 1.0f, 1.0f});
			renderContext.SetMaterialBackAmbient(BackfaceSettings.Color, false);
			renderContext.BeginDrawMulticolorWithAmbientAndDiffuse(sp);

			// Without shader parameters only the fixed states above apply, and the shader setup
			// below is skipped.
			if (sp != null)
			{
				sp.Lighting = true;

				// Each standard shader is compiled on first use and then given the same
				// parameters. Both the textured and the multicolour variants are therefore ready
				// whichever one an entity later selects.
				if (!StandardShaders[shaderType.DiffuseTexture1].IsCompiled)
					StandardShaders[shaderType.DiffuseTexture1].Compile(sp.RenderContext);
				StandardShaders[shaderType.DiffuseTexture1].SetParameters(sp);
					
				if (!StandardShaders[shaderType.AmbientPlusSpecularMulticolor].IsCompiled)
					StandardShaders[shaderType.AmbientPlusSpecularMulticolor].Compile(sp.RenderContext);
				StandardShaders[shaderType.AmbientPlusSpecularMulticolor].SetParameters(sp);

				// Enabling the shader and updating the per-frame buffer come after SetParameters,
				// so they see the Lighting flag that was just set to true.
				renderContext.GetShaderAndEnable(sp);
				renderContext.UpdateConstantBufferPerFrame(sp);
			}
		}

		/// <summary>
		/// Multiplies R, G and B by the factor and keeps alpha; the int cast truncates. Example:
		/// (255,200,100,50) with 0.8 gives (255,160,80,40). Color.FromArgb rejects components above
		/// 255, so a factor above 1 is only usable on dark colours.
		/// </summary>
		internal Color ScaleColor(Color color, double factor)
		{
			return Color.FromArgb(color.A, (int)(color.R * factor), (int)(color.G * factor), (int)(color.B * factor));
		}

		/// <summary>
		/// Draws the transparent entities with depth writes off and transparent blending, then pops
		/// both states back. When a depth or silhouette pass is requested, the same params object
		/// goes to drawEntitiesRoutine a second time with drawZBufferOnly set and colour writes
		/// masked off. That flag stays set on the params object after this method returns.
		/// </summary>
		internal void DrawTransparentEntities(DrawEntitiesParams p, WorkspaceDrawCallback drawEntitiesRoutine)
		{
			// Every push here is paired with a pop after the draw. The states set in between
			// therefore last only for the transparent pass.
			renderContext.PushDepthStencilState();
			renderContext.SetState(depthStencilStateType.ZWriteDisablePost, false);

			renderContext.PushBlendState();
			renderContext.SetState(blendStateType.BlendTransparent, false);
			
			renderContext.ProcessClippingPlanesVisibility(ClippingPlanes, true);

			// The rasterizer state depends on two tests: whether the display mode shows wires, and
			// whether hardware acceleration or the fore-colour backface method is active. Example:
			// wires shown, no acceleration and a material backface method select
			// SolidFrontOnBackBackOnFront.
			bool cullingForegound = ControlData.isHardwareAccelerated || BackfaceOptions.ColorMethod == backfaceColorMethodType.UseForeColor;
			bool drawWires = ShowsWires(GetDisplayModeSettings(p.DrawParams.Viewport.DisplayMode));
			renderContext.SetState(drawWires ? (cullingForegound ? rasterizerStateType.SolidBackOnForeFrontOnBack : rasterizerStateType.SolidFrontOnBackBackOnFront) : (cullingForegound ? rasterizerStateType.SolidBack : rasterizerStateType.SolidFrontOnBack), false);

			IList<Entities.Entity> backup = null;
			// With accurate transparency, the list is swapped for a single entity: the parent
			// scene block reference of the block reference on top of the current stack. The
			// original list is put back straight after the draw.
			if(AccurateTransparency)
			{
				backup = p.entList;
				p.entList = new Entities.Entity[] { GetCurrentBlockReferences().Peek().ParentSceneBlockReference };
			}

			renderContext.UpdateConstantBufferPerFrame(null);

			drawEntitiesRoutine(p);

			if (AccurateTransparency)
				p.entList = backup;

			// The rasterizer state is set to a fixed value here rather than popped. A caller that
			// needs a different state afterwards has to set it again.
			renderContext.SetState(rasterizerStateType.SolidFrontOnBackBackOnFront, false);

			renderContext.PopBlendState();
			renderContext.PopDepthStencilState();

			// The depth-only redraw runs after blending and depth states are popped, so it writes
			// depth under the caller's restored depth state.
			if(IsDepthPassRequested() || IsSilhouettePassRequested())
			{
				renderContext.SetColorMask(colorMaskFlags.None);
				p.drawZBufferOnly = true;
				drawEntitiesRoutine(p);
				renderContext.SetColorMask(colorMaskFlags.red|colorMaskFlags.green |colorMaskFlags.blue |colorMaskFlags.alpha);//must be restored
			}
		}

		/// <summary>
		/// The depth-pass request is kept in the IsWireframe property and the silhouette-pass
		/// request in IsShaded. These four accessors only read or write those two properties.
		/// </summary>
		internal bool IsDepthPassRequested()
		{
			return IsWireframe;
		}

		internal void SetDepthPassRequested(bool draw)
		{
			IsWireframe = draw;
		}

		internal bool IsSilhouettePassRequested()
		{
			return IsShaded;
		}

		internal void SetSilhouettePassRequested(bool draw)
		{
			IsShaded = draw;
		}

        /// <summary>
        /// Passes the camera projection and clip range, narrowed to float, to the ambient occlusion
        /// compositor. The radius is multiplied by the viewport height, so the value passed grows
        /// with the window. Example: a radius of 0.05 on a 600-pixel-high viewport passes 30.
        /// </summary>
        private void UpdateAmbientOcclusion(DrawSceneParams sceneParams)
        {
            sceneParams.RenderContext.aoCompositing.UpdateAoData(
                sceneParams.Viewport.Camera.ProjectionMatrix, 0.001f, 1,
                (float) sceneParams.Viewport.Camera.Near, (float) sceneParams.Viewport.Camera.Far,
                AmbientOcclusionSettings.Contrast, AmbientOcclusionSettings.Intensity,
                AmbientOcclusion.Radius*sceneParams.Viewport.Size.Height, AmbientOcclusion.Strength);
        }

        /// <summary>
        /// Uses the display mode's silhouette thickness truncated to int, and its edge colour
        /// darkened to 80 percent through ScaleColor. Example: a thickness of 2.7 passes 2, and an
        /// edge colour of (255,100,150,200) becomes (255,80,120,160).
        /// </summary>
        private void UpdateSilhouetteCompositing(DrawSceneParams sceneParams)
        {
            DisplayModeSettings displayModeSettings = GetDisplayModeSettings(sceneParams.Viewport.DisplayMode);

            sceneParams.RenderContext.silhoCompositing.UpdateSilhoData((int)displayModeSettings.SilhouetteThickness,
                ScaleColor(displayModeSettings.EdgeColor, 0.8),
                sceneParams.Viewport.Camera.ProjectionMatrix, 0.001f, 1, (float)sceneParams.Viewport.Camera.Near, (float)sceneParams.Viewport.Camera.Far);
        }

        /// <summary>
        /// Composites the ambient occlusion result over the current target, limited to this
        /// viewport's bounds and passed the clipping planes.
        /// </summary>
        private void DrawCompositingOnTop(DrawSceneParams sceneParams)
        {
            sceneParams.RenderContext.aoCompositing.DrawOnTopOfCurrentTarget(((Viewport)sceneParams.Viewport).GetBounds(), ClippingPlanes);
        }
        
        #endregion

        /// <summary>
        /// Transparency is skipped when accurate transparency is on without a current block
        /// reference, when no transparent entity was found, or while drawing for depth. The
        /// overload below applies the same rule to the scene-level params.
        /// </summary>
        private bool ShouldDrawTransparency(DrawEntitiesParams p)
        {
            return !(AccurateTransparency && CurrentBlockReference == null) 
                && p.transparencyFound && !p.Workspace.RenderContext.IsDrawingForDepth;
        }

        private bool ShouldDrawTransparency(DrawSceneParams p)
        {
            return !(AccurateTransparency && CurrentBlockReference == null) 
                && p.transparencyFound && !p.RenderContext.IsDrawingForDepth;
        }

        /// <summary>
        /// A halo is drawn only for permanent selection once a selected entity was found, and never
        /// for planar reflections or depth drawing.
        /// </summary>
        private bool ShouldDrawSelectionHalo(DrawSceneParams p)
        {
            return p.selectionFound && p.SelectionStatus == selectionStatusType.Permanent && !p.PlanarReflections && !p.RenderContext.IsDrawingForDepth;
        }

        /// <summary>
        /// Ambient occlusion also needs the Rendered display mode, the feature enabled and no skip
        /// request, and is off for planar reflections and depth drawing.
        /// </summary>
        private bool ShouldDrawSsao(DrawSceneParams p)
        {
            // In progressive drawing, SSAO is skipped while the transparencyPassStarted flag is set.
            return IsAmbientOcclusionEnabled() && !p.SkipSsao && p.Viewport.DisplayMode == displayType.Rendered && !p.PlanarReflections && !p.RenderContext.IsDrawingForDepth && (!p.isProgressiveDrawing || !transparencyPassStarted);
        }

        /// <summary>
        /// Image silhouettes apply only when the display mode setting asks for them, and only in
        /// Rendered, Shaded or Flat mode. They are off for skip requests, planar reflections, depth
        /// drawing and object manipulator previews. In progressive drawing they also stop once the
        /// transparency pass has started.
        /// </summary>
        private bool ShouldDrawImageBasedSilhouettes(DrawSceneParams p)
        {
            if (GetDisplayModeSettings(p.Viewport.DisplayMode).SilhouettesDrawingMode == silhouettesDrawingType.Image && !p.SkipImageBasedSilho &&
                (p.Viewport.DisplayMode == displayType.Rendered || p.Viewport.DisplayMode == displayType.Shaded || p.Viewport.DisplayMode == displayType.Flat) && !p.PlanarReflections && 
                !p.RenderContext.IsDrawingForDepth && !p.ObjectManipulatorDrawPreview)
                    return !p.isProgressiveDrawing || !transparencyPassStarted;

            return false;
        }

        /// <summary>
        /// The attributes of the hidden-lines display: wires in the wire color of the hidden-lines
        /// settings, faces in their polygon color.
        /// </summary>
        private GfxAttributesHDLWiresSingleColor GetHiddenLinesWireAttributes()
        {
            // A new attributes object is built on every call, so a caller can change its WireColor
            // for one pass without affecting the next.
            return new GfxAttributesHDLWiresSingleColor(HiddenLinesOptions.WireColor, HiddenLinesOptions.PolygonColor, Layers);
        }

        /// <summary>
        /// Draws the wires of the scene entities of the hidden-lines display, in the dashed
        /// hidden-lines color and thickness for the <paramref name="hidden"/> pass, in the wire
        /// color and thickness otherwise.
        /// </summary>
        private void DrawHiddenLinesWires(DrawSceneParams sceneParams, DisplayModeSettings settings, bool hidden)
        {
            GfxAttributesHDLWiresSingleColor attributes = GetHiddenLinesWireAttributes();
            if (hidden)
                attributes.WireColor = HiddenLinesOptions.DashedHiddenLinesColor;

            float thickness = hidden ? HiddenLinesOptions.DashedHiddenLinesThickness : HiddenLinesOptions.WireThickness;
            // The line size is set once here, scaled by the scene line weight factor, while the
            // params below carry LineWeightFactor 1. Example: a dashed thickness of 2 with factor
            // 1.5 sets lines to 3.
            renderContext.SetLineSize(thickness * sceneParams.LineWeightFactor, false, false);

            var dp = new RenderParams(sceneParams.Viewport, sceneParams.Blocks, sceneParams.ShaderParams)
            {
                LineWeightFactor = 1,
                Attributes = attributes,
                ParentSelected = false,
                SelectionStatus = sceneParams.SelectionStatus,
                PlanarReflections = sceneParams.PlanarReflections
            };

            DrawHiddenLinesWireEntities(new DrawEntitiesParams(this, sceneParams.Entities, dp, sceneParams.Simplify));
        }

        /// <summary>
        /// Walks the list and draws each visible, in-frustum entity as wireframe in the colour its
        /// attributes give. Nested entities are handled by passing this same method to
        /// TryPrepareEntity as its callback. Each call level flushes its buffered lines after its
        /// own loop.
        /// </summary>
        private void DrawHiddenLinesWireEntities(DrawEntitiesParams myParams)
        {
            // The clone is what TryPrepareEntity and the colour lookup receive, so later changes
            // to the attributes held by the params do not reach it.
            var prevAttributes = (GfxAttributesHDLWiresSingleColor)myParams.DrawParams.Attributes.Clone();
            // The visibility test takes the full chain of parent block references, so an entity
            // inside a block is judged together with the references above it.
            var stack = GetFullParents(myParams.DrawParams);
            bool selectionFound = false;

            for (int i = 0; i < myParams.entList.Count; i++)
            {
                Entity ent = myParams.entList[i];

                if (!ent.IsVisibleAndInFrustum(stack, Layers, AttributeReferenceVisibilityMode))
                    continue;

                // ent can be changed by call
                if (!TryPrepareEntity(myParams, prevAttributes, ref ent, ref selectionFound, DrawHiddenLinesWireEntities))
                    continue;

                // selectionFound is passed by reference to TryPrepareEntity, so its value here is
                // the last one that call left, carried from entity to entity.
                DrawWireframeEntity(myParams, selectionFound, ent, prevAttributes.GetWireColor(myParams.DrawParams.ForceGray, this, ent));
            }

            EndBufferedLines();
        }

        /// <summary>
        /// Draws the silhouettes of the scene entities of the hidden-lines display, in the dashed
        /// hidden-lines color keeping the hidden segments for the <paramref name="hidden"/> pass,
        /// in the silhouette color otherwise, <see cref="DisplayModeSettings.SilhouetteThickness"/> thick.
        /// </summary>
        private void DrawSilhouettesEntities(DrawSceneParams sceneParams, DisplayModeSettings settings, bool hidden)
        {
            // The silhouette thickness is scaled by the scene line weight factor, and so is the
            // factor carried in the params. Example: a thickness of 2 with factor 1.5 gives 3.
            // Only the hidden pass keeps hidden segments.
            var dp = new DrawSilhouettesParams(null)
            {
                Viewport = sceneParams.Viewport,
                Blocks = sceneParams.Blocks,
                ShaderParams = sceneParams.ShaderParams,
                RenderContext = renderContext,
                LineWeightFactor = sceneParams.LineWeightFactor,
                Attributes = new GfxAttributes(hidden ? HiddenLinesOptions.DashedHiddenLinesColor : HiddenLinesOptions.SilhouetteColor),
                ParentSelected = false,
                SelectionStatus = sceneParams.SelectionStatus,
                PlanarReflections = sceneParams.PlanarReflections,
                SilhoThickness = settings.SilhouetteThickness * sceneParams.LineWeightFactor,
                KeepHiddenSegments = hidden
            };

            DrawSilhouetteEntities(new DrawEntitiesParams(this, sceneParams.Entities, dp, sceneParams.Simplify));
        }

        /// <summary>
        /// Draws the hidden-lines display in stages. First it chooses the polygon, text and wire
        /// colour callbacks from HiddenLinesOptions.Lighting, the backface colour method and the
        /// hidden-lines colour method. It then draws opaque entities, transparent entities, the
        /// accurate-transparency scene and the dashed pass. Any lights switched off for backface
        /// colouring are restored at the end.
        /// </summary>
        private void DrawHiddenLines(DrawSceneParams sceneParams, DrawMode drawMode, DisplayModeSettings settings, IList<Entities.Entity> entList)
        {
            WorkspaceSetMatrixAndColorFunc setMatrixAndColorForPoly = null, setMatrixAndColorForText = null;
            WorkspaceSetMatrixAndColorFunc setMatrixAndColorForWire = null;
        
            GfxAttributesHDLWiresSingleColor wireAttributesHdl = GetHiddenLinesWireAttributes();
            ActiveShader = shaderType.FlatColor;
            
            // Selection attributes are the default setter; only the unlit branch with material
            // backfaces swaps in SetHiddenLinesAttributes.
            DrawEntitiesParams.SetHiddenLinesAttributesFunc setAttributesFunc = SetHiddenLinesSelection;

            if (HiddenLinesOptions.Lighting)
            {
                // Only ObjectColorForEdges, ObjectMaterial and ByEntity assign callbacks. Any
                // other colour method leaves the polygon, wire and text callbacks null in the lit
                // branch.
                switch (HiddenLines.ColorMethod)
                {
                    case hiddenLinesColorMethodType.ObjectColorForEdges: 
                    case hiddenLinesColorMethodType.ObjectMaterial:
                        // Surfaces and meshes are lit and take their material. Polygons of any
                        // other nature get only the camera projection.
                        setMatrixAndColorForPoly = 
                            (sp, p, nature, color, material, selected, selColor, insideColor) => {
                                SetCameraProjection(p.Viewport.Camera, selected);
                            if (nature == entityNatureType.Surface || nature == entityNatureType.Mesh)
                            {
                                renderContext.SetLighting(true);
                                if (material != null)
                                {
                                    if (selected)
                                    {
                                        // The shared selection material's diffuse is set to the
                                        // selection colour, at the material's alpha, for this one
                                        // SetMaterial call and then put back. Later entities
                                        // therefore see the shared material unchanged.
                                        Color backup = p.SelectionMaterial.Diffuse;
                                        p.SelectionMaterial.Diffuse = Color.FromArgb(material.Diffuse.A, selColor);
                                        renderContext.SetMaterial(p.SelectionMaterial, selected, p);
                                        p.SelectionMaterial.Diffuse = backup;
                                        if (insideColor)
                                        {
                                            // For inside colours, the selection material and the
                                            // entity's own material are stored in the params, with
                                            // the colour mode that pairs them.
                                            p.InsideSelectionMaterial = p.SelectionMaterial;
                                            p.InsideMaterial = material;
                                            p.ColorMode = colorType.ColorByMaterialInsideSelectionMaterialOutside;
                                        }
                                    }
                                    else
                                    {
                                        // An unselected textured material switches to the
                                        // single-texture shader before the material is applied.
                                        if (material.TextureImage != null) 
                                            renderContext.SetShader(shaderType.DiffuseTexture1, sp, false);

                                        renderContext.SetMaterial(material, selected, p);
                                    }
                                }
                            }
                        };
                        setMatrixAndColorForWire = ApplyShadedColorSelection;
                        break;
                    case hiddenLinesColorMethodType.ByEntity:
                        setMatrixAndColorForPoly = ApplyShadedColorSelection;
                        setMatrixAndColorForWire = ApplyShadedColorSelection;
                        break;
                }
                // In the lit branch, text is coloured with the same callback as wires.
                setMatrixAndColorForText = setMatrixAndColorForWire;
            }
            else if (BackfaceSettings.ColorMethod == backfaceColorMethodType.UseMaterial)
            {
                // This branch is unlit, with backfaces coloured by material. Polygons get a front
                // ambient colour, taken from the material for ObjectMaterial and from the entity
                // otherwise. Wires stay unlit, and the Diffuse shader becomes active.
                if (HiddenLines.ColorMethod == hiddenLinesColorMethodType.ObjectMaterial)
                {
                    setMatrixAndColorForPoly =
                        (sp, p, nature, color, material, selected, selColor, insideColor) => {
                            SetCameraProjection(p.Viewport.Camera, selected);
                            if (!selected && material.TextureImage != null)
                            {
                                // The two-texture shader is chosen when an alpha map is present,
                                // the single one otherwise, and the texture is bound straight
                                // after.
                                renderContext.SetShader(material.AlphaMapImage!=null ? shaderType.DiffuseTexture2 : shaderType.DiffuseTexture1, sp, false);
                                material.SetTexture(renderContext);
                            }
                            if (selected)
                            {
                                Color diffBackup = material.Diffuse;
                                // A selected polygon is drawn in the wireframe colour: the
                                // selection colour at the material's alpha. Inside colours, when
                                // requested, pair the material diffuse with that colour.
                                Color newSelColor = Color.FromArgb(diffBackup.A, selColor);
                                if (insideColor)
                                {
                                    p.InsideColor = material.Diffuse;
                                    p.InsideSelectionColor = newSelColor;
                                    p.ColorMode = colorType.ColorByColorInsideSelectionColorOutside;
                                }
                                ((GraphicsEnvironmentParams)p).RenderContext.SetColorWireframe(newSelColor, false);
                            }
                            else
                            {
                                ((GraphicsEnvironmentParams)p).RenderContext.SetMaterialFrontAmbient(material.Diffuse, false);
                            }
                        };
                }
                else 
                    setMatrixAndColorForPoly = ApplyFrontAmbientColor;
                // In this branch, text is coloured with the same callback as polygons.
                setMatrixAndColorForText = setMatrixAndColorForPoly;
                ActiveShader = shaderType.Diffuse;
                setMatrixAndColorForWire = ApplyUnlitWireColor;
                setAttributesFunc = SetHiddenLinesAttributes;
            }
            else
            {
                // This branch is fully unlit with any other backface method. Polygons take an
                // unlit colour, using the material colour and texture for ObjectMaterial. Wires
                // and text use the shaded selection callback.
                if (HiddenLines.ColorMethod == hiddenLinesColorMethodType.ObjectMaterial)
                    setMatrixAndColorForPoly = ApplyTexturedWireColor;
                else 
                    setMatrixAndColorForPoly = ApplyUnlitWireColor;
                setMatrixAndColorForWire = ApplyShadedColorSelection;
                setMatrixAndColorForText = setMatrixAndColorForWire;
            }

            // The flag passed tells the context whether edges take the object colour.
            renderContext.InitializePreviousColorsHiddenLines(HiddenLinesOptions.ColorMethod == hiddenLinesColorMethodType.ObjectColorForEdges);
            renderContext.SetState(depthStencilStateType.ZTestZWriteStencilUpdate, false);
            renderContext.SetLighting(HiddenLinesOptions.Lighting);

            // The fallback shader and the shader parameters' Lighting flag follow the same test.
            // Lit or material-backface drawing uses Diffuse with lighting on; otherwise FlatColor
            // is used with lighting off.
            if (HiddenLinesOptions.Lighting || BackfaceSettings.ColorMethod == backfaceColorMethodType.UseMaterial)
            {
                FallbackShader = shaderType.Diffuse;
                if (sceneParams.ShaderParams != null) sceneParams.ShaderParams.Lighting = true;
            }
            else
            {
                FallbackShader = shaderType.FlatColor;
                if (sceneParams.ShaderParams != null) sceneParams.ShaderParams.Lighting = false;
            }

            SetRasterizerState(settings, true);

            // Points and lines share the wire thickness scaled by the scene factor, for example 2
            // times 1.5 gives 3. The render params again carry a factor of 1.
            float thickness = HiddenLinesOptions.WireThickness * sceneParams.LineWeightFactor;
            sceneParams.RenderContext.SetPointSize(thickness, false, false);
            sceneParams.RenderContext.SetLineSize(thickness, false, false);

            var renderParams = new RenderParams(sceneParams.Viewport, sceneParams.Blocks, sceneParams.ShaderParams)
            {
                LineWeightFactor = 1,
                Attributes = wireAttributesHdl,
                ParentSelected = false,
                SelectionStatus = sceneParams.SelectionStatus,
                PlanarReflections = sceneParams.PlanarReflections
            };

            // The chosen callbacks, the attribute setter and UseMaterial travel in these params to
            // every entity drawn. UseMaterial is true only for the ObjectMaterial colour method.
            DrawEntitiesParams p =
            new DrawEntitiesParams(this, entList, renderParams, sceneParams.Simplify)
            {
                SetMatrixAndColorForPolygons = setMatrixAndColorForPoly,
                SetMatrixAndColorForText = setMatrixAndColorForText,
                SetMatrixAndColorForWire = setMatrixAndColorForWire,

                ShaderParams = sceneParams.ShaderParams,
                SetAttributesFunc = setAttributesFunc,
                UseMaterial = HiddenLines.ColorMethod == hiddenLinesColorMethodType.ObjectMaterial
            };

            bool[] lightsCache = null;

            // Backface lighting is set up only in the unlit material-backface case. In every other
            // case lightsCache stays null, and that is what skips the restore at the end.
            if (BackfaceSettings.ColorMethod == backfaceColorMethodType.UseMaterial && !HiddenLinesOptions.Lighting) SetupBackfaceLighting(sceneParams.ShaderParams, ref lightsCache);

            // The original list reference is kept because the draw below can leave a different
            // list in p.entList. It is put back after the opaque pass and again after the
            // transparent pass.
            var backup = p.entList;

            // This will reorder the entities and apply different render states
            DrawHiddenLinesEntities(p);

            // This will maintain the original order in entList
            p.entList = backup;

            // When drawing for depth, only the opaque pass runs: transparency, accurate
            // transparency and the dashed pass are all skipped.
            if (!renderContext.IsDrawingForDepth)
            {
                bool needsTransparency = ShouldDrawTransparency(p);
            
                if (needsTransparency)
                {
                    // With hardware acceleration and a backface method other than fore colour,
                    // transparent entities use the fast entity draws. The material variant is used
                    // for ObjectMaterial unless ForceGray is set. Otherwise each transparent
                    // entity goes through DrawHiddenLinesEntity.
                    if (ControlData.isHardwareAccelerated && BackfaceSettings.ColorMethod != backfaceColorMethodType.UseForeColor)
                        p.drawFastTransparencyEntityCallBack = (dp, e, attributes) =>
                        {
                            if (HiddenLinesOptions.ColorMethod == hiddenLinesColorMethodType.ObjectMaterial && !dp.ForceGray)
                                e.DrawHiddenLinesMaterialFast((RenderParams)dp);
                            else
                                e.DrawHiddenLinesFast(dp);
                        };
                    else
                        p.drawFastTransparencyEntityCallBack = DrawHiddenLinesEntity;

                    // In the unlit material-backface case, transparent entities are lit and get
                    // front and back diffuse colours instead of front ambient. The reassigned
                    // locals stay in force and are also used by the dashed pass's depth-only draw
                    // further down.
                    if (BackfaceSettings.ColorMethod == backfaceColorMethodType.UseMaterial && !HiddenLinesOptions.Lighting)
                    {
                        renderContext.SetLighting(true);
                        if (HiddenLines.ColorMethod == hiddenLinesColorMethodType.ObjectMaterial)
                            setMatrixAndColorForPoly = ApplyTexturedShadedColor;
                        else
                            setMatrixAndColorForPoly = ApplyWireOrDiffuseColor;
                        ActiveShader = shaderType.Diffuse;
                        setMatrixAndColorForWire = ApplyWireOrDiffuseColor;
                    }
                    
                    // The polygon and wire callbacks are copied again because the locals may have
                    // just been swapped. The text callback keeps its earlier value.
                    p.SetMatrixAndColorForPolygons = setMatrixAndColorForPoly;
                    p.SetMatrixAndColorForWire = setMatrixAndColorForWire;
                    DrawTransparentEntities(p, DrawFastVisibleTransparent);

                    // Restore original order
                    p.entList = backup;
                }
 
                // Any selection found in this method's passes is merged into the scene params,
                // where ShouldDrawSelectionHalo reads it.
                sceneParams.selectionFound |= p.selectionFound;

                // Accurate transparency draws the transparent scene as a separate pass, except
                // when edges take the object colour.
                if (AccurateTransparency && HiddenLinesOptions.ColorMethod != hiddenLinesColorMethodType.ObjectColorForEdges)
                {
                    if (HiddenLinesOptions.Lighting || BackfaceSettings.ColorMethod == backfaceColorMethodType.UseMaterial)
                        renderContext.SetLighting(true);
                    
                    DrawTransparentScene(sceneParams, p.DrawParams.SelectionColor);
                }

                // The dashed pass draws hidden wires stippled in the dashed colour, then visible
                // wires solid in the wire colour. Each of the two is followed by silhouettes when
                // ShouldDrawDashedSilhouettes allows.
                if (HiddenLinesOptions.DashedHiddenLines)
                {
                    if (!AccurateTransparency)
                    {
                        // Blend state was modified by the first pass, since this pass is intended to be in ZBuffer only mode, it makes no sense to have transparency.
                        renderContext.SetState(blendStateType.Default, false);

                        // First pass is equal to the original drawing, this is the ZBuffer pass that is needed to configure the depthtest and that allows selecting entities
                        p.drawFastTransparencyEntityCallBack = DrawHiddenLinesEntity;
                        // This depth-only draw uses the full scene line weight and selection scale
                        // factor, unlike the factor of 1 used by the opaque pass.
                        p.DrawParams.LineWeightFactor = sceneParams.LineWeightFactor;
                        p.DrawParams.SelectionLineWeightScaleFactor = Selection.LineWeightScaleFactor;
                        p.drawZBufferOnly = true;
                        p.SetMatrixAndColorForPolygons = setMatrixAndColorForPoly;
                        p.SetMatrixAndColorForWire = setMatrixAndColorForWire;
                        DrawFastVisibleTransparent(p);
                        renderContext.SetState(blendStateType.ColorWriteAll, false);
                    }

                    // All wires and silhouettes of the dashed pass are unlit.
                    renderContext.SetLighting(false);

                    // The hidden pass uses this depth state and the visible pass uses
                    // DepthRejectVisibleFragments. ZTestZWriteStencilUpdate is set back once both
                    // are done.
                    renderContext.SetState(depthStencilStateType.ZTestDisabledPostZWriteEnabled, false);

                    bool drawSilhouettes = ShouldDrawDashedSilhouettes(settings, sceneParams.Simplify);

                    // The stipple is configured once, with a factor of 3 and the configured
                    // pattern, and switched on only around the hidden wires and hidden
                    // silhouettes.
                    renderContext.SetLineStipple(3, HiddenLinesOptions.DashedHiddenLinesPattern, sceneParams.Viewport.Camera);
                    renderContext.EnableLineStipple(true);
                    DrawHiddenLinesWires(sceneParams, settings, true);

                    if (drawSilhouettes)
                        DrawSilhouettesEntities(sceneParams, settings, true);

                    renderContext.EnableLineStipple(false);

                    renderContext.SetState(depthStencilStateType.DepthRejectVisibleFragments, false);
                    DrawHiddenLinesWires(sceneParams, settings, false);
                    if (drawSilhouettes)
                    {
                        // Visible silhouettes switch the rasterizer to SolidFrontOnBack first, the
                        // same state this method ends with.
                        renderContext.SetState(rasterizerStateType.SolidFrontOnBack, false);
                        DrawSilhouettesEntities(sceneParams, settings, false);
                    }

                    renderContext.EnableLineStipple(false);
                    renderContext.SetState(depthStencilStateType.ZTestZWriteStencilUpdate, false);
                }
            }
                
            // Lights are restored only when SetupBackfaceLighting allocated the cache.
            if(lightsCache!=null) RestoreMulticolorLighting(sceneParams.ShaderParams, lightsCache);
            renderContext.SetState(rasterizerStateType.SolidFrontOnBack, false);
        }

        /// <summary>
        /// Dashed silhouettes need a silhouette mode other than none or image. When simplifying,
        /// only the ObjectSpace mode qualifies.
        /// </summary>
        private bool ShouldDrawDashedSilhouettes(DisplayModeSettings setting, bool simplify)
        {
            return setting.SilhouettesDrawingMode != silhouettesDrawingType.NoSilhouettes && setting.SilhouettesDrawingMode != silhouettesDrawingType.Image && (!simplify || setting.SilhouettesDrawingMode==silhouettesDrawingType.ObjectSpace);
        }

        /// <summary>
        /// Builds the frustum params from this viewport's culling frustum, taken for all layers
        /// when asked, and hands off to the overload below.
        /// </summary>
        internal void ComputeEntitiesVisibility(ComputeEntitiesVisibilityParams p, bool allLayers, BlockKeyedCollection blocks, bool passedGivenFrustum, bool extractFrustum)
        {
            var frustumParams = new FrustumParams(Viewports[p.viewportIndex].GetFrustumCulling(allLayers), this, blocks);
            ComputeEntitiesVisibility(p, frustumParams, passedGivenFrustum, extractFrustum);
        }
        
        /// <summary>
        /// Sets visibleAndInFrustum on each entity in p.entities. When a frustum was given or has
        /// to be extracted, and HiddenEntities exists, layers are ignored and only the frustum test
        /// counts. Otherwise layer visibility is used, combined with the frustum test unless
        /// animating or no frustum is left.
        /// </summary>
        internal void ComputeEntitiesVisibility(ComputeEntitiesVisibilityParams p, FrustumParams frustumParams, bool passedGivenFrustum, bool extractFrustum)
        {
            // A false result returns early and leaves every flag as the previous computation set
            // it.
            if (!PrepareFrustumCulling(p, frustumParams))
                return;

            // The non-short-circuit | on two plain bools gives the same result as ||.
            if ((passedGivenFrustum | extractFrustum) && HiddenEntities!=null)
            {
                ComputeVisibilityInFrustum(p, frustumParams);
            }
            else
            {
                var entitiesCount = p.entities.Count;
                
                // While animating, or once the whole scene box fits inside the frustum, only layer
                // visibility counts and per-entity frustum tests are skipped.
                if (p.animating || frustumParams.Frustum == null)
                {
                    for (int i = 0; i < entitiesCount; i++)
                    {
                        var e = p.entities[i];
                        e.visibleAndInFrustum = e.IsVisible(Layers);
                    }
                }
                else
                {
                    for (int i = 0; i < entitiesCount; i++)
                    {
                        var e = p.entities[i];
                        e.visibleAndInFrustum = e.IsVisible(Layers) && e.IsInFrustum(frustumParams);
                    }
                }
            }
        }

        /// <summary>
        /// Ignores layers: each entity is tested against the frustum, or marked visible when no
        /// frustum is left.
        /// </summary>
        private void ComputeVisibilityInFrustum(ComputeEntitiesVisibilityParams p, FrustumParams fp)
        {
            if (fp.Frustum != null)
            {
                foreach (var e in p.entities)
                {
                    e.visibleAndInFrustum = e.IsInFrustum(fp);
                }
            }
            else
            {
                foreach (var e in p.entities)
                    e.visibleAndInFrustum = true;
            }
        }

        /// <summary>
        /// Marks every entity of a visible block reference's definition as visible, with no layer
        /// or frustum test. Entities that are not visible block references are left untouched.
        /// </summary>
        private void MarkBlockChildrenVisible(Entities.Entity e)
        {
            if (e.visibleAndInFrustum && e is BlockReference br)
            {
                var blocks = Blocks;
                var entities = br.GetEntities(blocks, null);

                foreach (var ee in entities)
                {
                    ee.visibleAndInFrustum = true;
                }
            }
        }

        /// <summary>
        /// Follows the non-given-frustum branch of ComputeEntitiesVisibility, but uses the
        /// IsVisible overload with an empty parent stack and the attribute reference visibility
        /// mode. Each entity is therefore judged as a top-level entity.
        /// </summary>
        internal void ComputeEntitiesVisibilityByMode(ComputeEntitiesVisibilityParams p, FrustumParams fp)
        {
            if (!PrepareFrustumCulling(p, fp))
                return;

            var entitiesCount = p.entities.Count;
            
            if (p.animating || fp.Frustum == null)
            {
                for (int i = 0; i < entitiesCount; i++)
                {
                    var e = p.entities[i];
                    e.visibleAndInFrustum = e.IsVisible(new Stack<BlockReference>(), Layers, AttributeReferenceVisibilityMode);
                }
            }
            else
            {
                for (int i = 0; i < entitiesCount; i++)
                {
                    var e = p.entities[i];
                    e.visibleAndInFrustum = e.IsVisible(new Stack<BlockReference>(), Layers, AttributeReferenceVisibilityMode) && e.IsInFrustum(fp);
                }
            }
        }

        /// <summary>
        /// Returns false only when not animating and there is no frustum; callers then leave
        /// visibility as it was. When all eight corners of the scene box are inside the frustum,
        /// the frustum is set to null so later tests treat every entity as in frustum. The box
        /// comes from the override extents or the entity global extents.
        /// </summary>
        private bool PrepareFrustumCulling(ComputeEntitiesVisibilityParams p, FrustumParams fp)
        {

            if (!p.animating)
            {
                if (fp.Frustum == null)
                    return false;
                

                Point3D[] bbCorners;
                if (boundingBoxSettings.OverrideSceneExtents)
                    bbCorners = Utility.GetBoundingBoxCorners(boundingBoxSettings.Min, boundingBoxSettings.Max);
                else
                    bbCorners = Utility.GetBoundingBoxCorners(p.entityGlobalMin, p.entityGlobalMax);

                // The loop stops at the first corner outside the frustum, so reaching i == 7 means
                // corners 0 through 7 all passed. Example: if corner 3 is outside, the loop breaks
                // there and the frustum stays.
                for (int i = 0; i < 8; ++i)
                {
                    if (!Utility.IsInFrustum(fp.Frustum, bbCorners[i], 0))
                        break;
                    if (i == 7)
                    {
                        fp.Frustum = null;
                    }
                }
            }

            return true;
        }
        
        /// <summary>
        /// Scans the viewports by reference equality and returns -1 when the viewport is not in the
        /// list. The attribute makes the debugger step over this method.
        /// </summary>
        [DebuggerStepThrough]
        internal int GetViewportIndex(Viewport vp)
        {
            for (int i = 0; i < viewports.Count; i++)
            {
                if (viewports[i] == vp) return i; 
            }

            return -1;
        }

        /// <summary>
        /// Vertices are drawn for selection when the selection filter has its 2 flag set and the
        /// current action is a selection action. They are also drawn when navigation is active
        /// while the previous action was one; &amp;&amp; binds tighter than ||. Depth-only passes
        /// never draw them.
        /// </summary>
        private bool ShouldDrawVertices(DrawSceneParams sceneParams)
        {
            if (((int)GetSelectionFilter() & 2) != 0)
            {
                if (IsSelectionAction() || IsNavigationActive2() && IsSelectionAction(PreviousAction))
                    return !sceneParams.ZBufferOnly;
            }
            
            return false;
        }

        /// <summary>
        /// Draws overlays over the scene's entities, in order: vertices, the normals pass while a
        /// simulation runs, then curve directions. It starts from unlit FlatColor, a black wire
        /// colour and the standard depth state.
        /// </summary>
        internal virtual void DrawSceneEntities(DrawSceneParams sceneParams)
        {
            Viewport viewport = (Viewport) sceneParams.Viewport;
            DrawEntitiesParams paramsForEnts;

            bool simplify = sceneParams.Simplify;

            renderContext.SetLighting(false);
            
            renderContext.SetShader(shaderType.FlatColor, null, false);
            renderContext.SetState(depthStencilStateType.ZTestZWriteStencilUpdate, false);
            renderContext.SetColorWireframe(Color.Black, false);

            // This result decides whether vertices are drawn and also whether they carry selection
            // status. ShowVertices alone draws them without selection.
            bool shouldUseDepthNormalsTexture = ShouldDrawVertices(sceneParams);
            
            if (viewport.ShowVertices || shouldUseDepthNormalsTexture)
            {
                DrawVerticesWithSelection(sceneParams, shouldUseDepthNormalsTexture, selectionStatusType.Permanent);
            }

            // During a simulation, the normals pass is drawn at line size 1 in the colour that
            // contrasts with the background.
            if (IsSimulationRunning)
            {
                Color inverseColor = GetActiveViewport().Background.GetContrastColor();
                renderContext.SetLineSize(1, false, false);
                renderContext.SetColorWireframe(inverseColor, false);

                DrawParams dp = new DrawParams(
                    viewport,
                    sceneParams.Blocks, null)
                {
                    LineWeightFactor = 1,
                    SelectionLineWeightScaleFactor = 1,
                    Attributes = new GfxAttributes(inverseColor),
                    ParentSelected = false,
                    SelectionStatus = sceneParams.SelectionStatus,
                    PlanarReflections = false
                };

                paramsForEnts = new DrawEntitiesParams(this, sceneParams.Entities, dp, false);

                // In progressive drawing with separate buffers, every batch but the last draws
                // into the main progressive target and the buffers are restored afterwards. The
                // last batch draws to the current target.
                if (CanUseSeparateBuffers(sceneParams) && !sceneParams.isLastBatch && sceneParams.isProgressiveDrawing)
                {
                    sceneParams.RenderContext.ProgDrawCompositingBase.BindTarget(ProgDrawCompositingBase.progDrawFrameBuffer.Main);
                    DrawNormalsPass(paramsForEnts);
                    sceneParams.RenderContext.ProgDrawCompositingBase.RestoreBuffers();
                }
                else
                {
                    DrawNormalsPass(paramsForEnts);
                }
            }

            if (ShowCurveDirection)
            {
                GfxAttributes wireAttributes;
                // Curve directions use the hidden-lines wire colour when hidden lines colour edges
                // by object colour. Otherwise they use the document's default colour, resolved
                // through the layers.
                if (viewport.CurrentDisplayMode == displayType.HiddenLines && HiddenLines.ColorMethod == hiddenLinesColorMethodType.ObjectColorForEdges)
                {
                    wireAttributes = new GfxAttributes(HiddenLines.WireColor);
                }
                else
                {
                    wireAttributes = new GfxAttributesColor(Document.DefaultColor, Layers);
                }

                DrawParams dp = new DrawParams(
                    viewport,
                    sceneParams.Blocks,
                    sceneParams.ShaderParams)
                {
                    LineWeightFactor = 1,
                    Attributes = wireAttributes,
                    ParentSelected = false,
                    SelectionStatus = sceneParams.SelectionStatus,
                    PlanarReflections = false
                };

                paramsForEnts = new DrawEntitiesParams(this, sceneParams.Entities, dp, simplify);

                renderContext.SetShader(shaderType.FlatColor, null, false);

                // IsPicking stays set for both curve-direction draws, including the halo pass, and
                // is cleared after them.
                IsPicking = true;

                if (CanUseSeparateBuffers(sceneParams) && !sceneParams.isLastBatch && sceneParams.isProgressiveDrawing)
                {
                    sceneParams.RenderContext.ProgDrawCompositingBase.BindTarget(ProgDrawCompositingBase.progDrawFrameBuffer.Main);
                    DrawBlockEntities(paramsForEnts);
                    sceneParams.RenderContext.ProgDrawCompositingBase.RestoreBuffers();
                }
                else
                {
                    DrawBlockEntities(paramsForEnts);
                }

                // For halo compositing, the same entities are drawn again into the compositor's
                // target in the selection colour without halo. The static compositor serves
                // permanent selection and the dynamic one temporary selection.
                if ( (sceneParams.SelectionStatus == selectionStatusType.Permanent && UsesStaticSelectionCompositing(viewport)) || (sceneParams.SelectionStatus == selectionStatusType.Temporary && UsesDynamicSelectionCompositing(viewport)) )
                {
                    paramsForEnts.DrawParams.WireSelectionColor = RenderContextBase.selectionWithoutHaloColor;
                    // Both chained assignments set the flag on the entity params and on its draw
                    // params from one comparison. Because the outer test matched a single status,
                    // exactly one of the two flags is true.
                    paramsForEnts.isDrawingStaticWithHalo = paramsForEnts.DrawParams.IsDrawingForHaloStatic = sceneParams.SelectionStatus == selectionStatusType.Permanent;
                    paramsForEnts.isDrawingDynamicWithHalo = paramsForEnts.DrawParams.IsDrawingForHaloDynamic = sceneParams.SelectionStatus == selectionStatusType.Temporary;

                    HaloSelectionCompositingBase hc = paramsForEnts.isDrawingDynamicWithHalo ? renderContext.dynamicSelectionCompositing : renderContext.staticSelectionCompositing;

                    hc.SetTarget();
                    DrawBlockEntities(paramsForEnts);
                    hc.ResetTarget();
                }

                IsPicking = false;
            }
        }
        
        /// <summary>
        /// Draws entity vertices with the vertex shader in the colour that contrasts with the
        /// background. When the selection status uses halo compositing, it draws them again into
        /// the halo target, saving and restoring the selection colours around that draw. It ends
        /// with FlatColor set.
        /// </summary>
        private void DrawVerticesWithSelection(DrawSceneParams p, bool shouldUseDepthNormalsTexture, selectionStatusType selectionStatus)
        {
            SetupVertexDrawing((Viewport) p.Viewport);


            var attributes = new GfxAttributes(GetActiveViewport().Background.GetContrastColor());
            // The selection status is carried only when vertices are drawn for selection;
            // otherwise None is passed.
            DrawParams dp = new DrawParams(
                p.Viewport,
                p.Blocks, null)
            {
                LineWeightFactor = 1,
                SelectionLineWeightScaleFactor = 1,
                Attributes = attributes,
                ParentSelected = false,
                SelectionStatus = shouldUseDepthNormalsTexture ? selectionStatus : selectionStatusType.None,
                PlanarReflections = false
            };

            DrawEntitiesParams paramsForEnts = new DrawEntitiesParams(this, p.Entities, dp, false);
            paramsForEnts.DrawParams.ColorMode = colorType.Color;
            // Both the selection and inside selection colours take the dynamic colour for
            // temporary selection and the static colour otherwise.
            paramsForEnts.DrawParams.InsideSelectionColor = paramsForEnts.DrawParams.SelectionColor = selectionStatus == selectionStatusType.Temporary ? Selection.ColorDynamic : Selection.Color;

            if (CanUseSeparateBuffers(p) && !p.isLastBatch && p.isProgressiveDrawing)
            {
                p.RenderContext.ProgDrawCompositingBase.BindTarget(ProgDrawCompositingBase.progDrawFrameBuffer.Main);
                DrawVertices(paramsForEnts);
                p.RenderContext.ProgDrawCompositingBase.RestoreBuffers();
            }
            else
            {
                DrawVertices(paramsForEnts);
            }

            IViewportInternal vp = p.viewportInternal;
            if ( (selectionStatus == selectionStatusType.Permanent && UsesStaticSelectionCompositing(vp)) || (selectionStatus == selectionStatusType.Temporary && UsesDynamicSelectionCompositing(vp)) )
            {
                paramsForEnts.isDrawingStaticWithHalo = paramsForEnts.DrawParams.IsDrawingForHaloStatic = selectionStatus == selectionStatusType.Permanent;
                paramsForEnts.isDrawingDynamicWithHalo = paramsForEnts.DrawParams.IsDrawingForHaloDynamic = selectionStatus == selectionStatusType.Temporary;

                HaloSelectionCompositingBase hc = paramsForEnts.isDrawingDynamicWithHalo ? renderContext.dynamicSelectionCompositing : renderContext.staticSelectionCompositing;
                hc.SetTarget();
                // The selection colours are saved before the halo draw and put back after it.
                GetSelectionColors(out Color backup, out Color backupInside);

                paramsForEnts.DrawParams.SelectionColor = selectionStatus == selectionStatusType.Temporary ? Selection.ColorDynamic : Selection.Color;

                DrawVertices(paramsForEnts);

                SetSelectionColors(backup, backupInside);

                hc.ResetTarget();
            }

            renderContext.SetShader(shaderType.FlatColor, null, false);
        }

        /// <summary>
        /// Shaded colour: faces are lit with the colour on both sides, lines and points are drawn
        /// unlit. A selected entity takes the selection colour.
        /// </summary>
        private void ApplyShadedColorSelection(ShaderParameters shaderParams, DrawParams data, entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInsideColors)
        {
            SetCameraProjection(data.Viewport.Camera, selected);
            Color color = selected ? selectionColor : entityColor;
            // Only the Polygon and RichPolygon natures count as faces here. Every other nature,
            // surfaces and meshes included, goes the unlit wire route.
            if (nature == entityNatureType.Polygon || nature == entityNatureType.RichPolygon)
            {
                renderContext.SetLighting(true);
                renderContext.SetMaterialFrontAmbientAndDiffuse(color, false);
                renderContext.SetMaterialBackDiffuse(color, false);
            }
            else
            {
                renderContext.SetLighting(false);
                renderContext.SetColorWireframe(color, false);
            }
            // The inside colours are recorded only when the entity itself is selected.
            if (selected && setInsideColors)
            {
                // The inside selection colour keeps the entity's alpha. Example: entity alpha 128
                // with a pure red selection colour gives (128,255,0,0).
                data.InsideSelectionColor = Color.FromArgb(entityColor.A, selectionColor);
                data.InsideColor = entityColor;
                data.ColorMode = colorType.Shaded;
            }
        }

        /// <summary>
        /// Unlit: the entity colour (the selection colour with the entity alpha when selected) is
        /// the only thing that shows.
        /// </summary>
        private void ApplyUnlitWireColor(ShaderParameters shaderParams, DrawParams data, entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInsideColors)
        {
            SetCameraProjection(data.Viewport.Camera, selected);
            // A selected entity's colour keeps the entity's alpha, so a transparent entity stays
            // transparent in the selection colour.
            Color color = selected ? Color.FromArgb(entityColor.A, selectionColor) : entityColor;
            data.RenderContext.SetLighting(false);
            renderContext.SetColorWireframe(color, false);
            if (selected && setInsideColors)
            {
                data.InsideColor = entityColor;
                data.InsideSelectionColor = color;
                data.ColorMode = colorType.Wireframe;
            }
        }

        /// <summary>
        /// Unlit material colour; unselected textured materials switch to the texture shader.
        /// </summary>
        private void ApplyTexturedWireColor(ShaderParameters shaderParams, DrawParams data, entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInsideColors)
        {
            SetCameraProjection(data.Viewport.Camera, selected);
            if (!selected && material.TextureImage != null)
            {
                renderContext.SetShader(material.AlphaMapImage != null ? shaderType.DiffuseTexture2 : shaderType.DiffuseTexture1, shaderParams, false);
                material.SetTexture(renderContext);
            }
            // The selection colour keeps the material alpha, so a transparent material stays
            // transparent when selected.
            Color color = selected ? Color.FromArgb(material.Diffuse.A, selectionColor) : material.Diffuse;
            if (selected && setInsideColors)
            {
                data.InsideColor = material.Diffuse;
                data.InsideSelectionColor = color;
                data.ColorMode = colorType.Wireframe;
            }
            data.RenderContext.SetLighting(false);
            data.RenderContext.SetColorWireframe(color, false);
        }

        /// <summary>
        /// Front ambient from the entity colour, selected or not.
        /// </summary>
        private void ApplyFrontAmbientColor(ShaderParameters shaderParams, DrawParams data, entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInsideColors)
        {
            SetCameraProjection(data.Viewport.Camera, selected);
            Color color = selected ? Color.FromArgb(entityColor.A, selectionColor) : entityColor;
            // The entity nature is ignored and lighting is left as it was; only the front ambient
            // colour is set.
            renderContext.SetMaterialFrontAmbient(color, false);
            if (selected && setInsideColors)
            {
                data.InsideColor = entityColor;
                data.InsideSelectionColor = color;
                data.ColorMode = colorType.ColorFrontMaterialAmbient;
            }
        }

        /// <summary>
        /// Material colour on the front (ambient and diffuse) and back (diffuse) faces; selected
        /// entities are drawn in the selection colour. Unselected textured materials switch to
        /// the texture shader.
        /// </summary>
        private void ApplyTexturedShadedColor(ShaderParameters shaderParams, DrawParams data, entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInsideColors)
        {
            SetCameraProjection(data.Viewport.Camera, selected);
            if (!selected && material.TextureImage != null)
            {
                renderContext.SetShader(material.AlphaMapImage != null ? shaderType.DiffuseTexture2 : shaderType.DiffuseTexture1, shaderParams, false);
                material.SetTexture(renderContext);
            }
            // The material's diffuse is passed as the entity colour, so the selection alpha and
            // the inside colours come from the material.
            ApplyWireOrDiffuseColor(shaderParams, data, nature, material.Diffuse, material, selected, selectionColor, setInsideColors);
        }

        /// <summary>
        /// Entity colour on the front (ambient and diffuse) and back (diffuse) faces; selected
        /// entities are drawn in the selection colour as wires.
        /// </summary>
        private void ApplyWireOrDiffuseColor(ShaderParameters shaderParams, DrawParams data, entityNatureType nature, Color entityColor, Material material, bool selected, Color selectionColor, bool setInsideColors)
        {
            SetCameraProjection(data.Viewport.Camera, selected);
            Color color = selected ? Color.FromArgb(entityColor.A, selectionColor) : entityColor;
            // A selected entity sets only the wireframe colour, so the face materials keep
            // whatever was last set.
            if (selected)
            {
                renderContext.SetColorWireframe(color, false);
                if (setInsideColors)
                {
                    data.InsideColor = entityColor;
                    data.InsideSelectionColor = color;
                    data.ColorMode = colorType.ColorWireFrameSelected_ColorFrontMaterialAmbientDiffuse_ColorBackMaterialDiffuseNotSelected;
                }
            }
            else
            {
                renderContext.SetMaterialFrontAmbientAndDiffuse(color, false);
                renderContext.SetMaterialBackDiffuse(color, false);
            }
        }

        private void SetupVertexDrawing(Viewport viewport)
        {
            renderContext.SetShader(shaderType.Vertices, null, false);
            // The vertex size is multiplied by the display scaling height. Example: size 4 at a
            // scaling of 1.5 gives 6.
            renderContext.SetPointSize(viewport.VertexSize * UtilityEx.GetScalingLevel().Height, false, false);
            renderContext.SetState(rasterizerStateType.SolidPoints, false);
        }
    }

    /// <summary>
    /// Holds the SetMaterial overload that the hidden-lines callbacks call with a DrawParams. C#
    /// binds to it only where no applicable instance method of the render context matches.
    /// </summary>
    internal static class RenderContextMaterialExtensions
    {
        /// <summary>
        /// Sets the material of the next primitives of the entity drawn with <paramref name="data"/>,
        /// noting on <paramref name="data"/> whether it is drawn as selected.
        /// </summary>
        internal static void SetMaterial(this RenderContextBase renderContext, Material material, bool selected, DrawParams data)
        {
            data.Selected = selected;
            // The selected argument reaches only the params, and the material is applied with its
            // own diffuse either way. Any selection look therefore comes from the material passed
            // in.
            renderContext.SetMaterial(material, material.Diffuse, false);
        }
    }
}
