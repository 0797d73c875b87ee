/*
 * Draws the workspace's scene passes and decides which extra passes a frame needs.
 * DrawScenePasses, DrawSceneEntities and DrawHiddenLines2 each build draw parameters from a
 * DrawSceneParams, choose state callbacks based on the backface and hidden-lines color methods,
 * and run an opaque polygon pass and then a transparent pass. During drawing they OR
 * transparencyFound and selectionFound into the DrawSceneParams, which the Requires* predicates
 * read later. SaveAndEnableLighting and RestoreLighting must run as a pair around a pass, linked
 * by the activatedLights array. The visibility methods set each entity's visibleAndInFrustum from
 * layers and the camera frustum, and TestSceneFrustum clears the frustum when the whole scene box
 * is inside it, so per-entity frustum tests are skipped.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        /// <summary>
        /// Draws all entities belonging to the current list.
        /// </summary>
        private void DrawScenePasses(DrawSceneParams data, DrawPassFlags part, GfxAttributesWire wireAttributes)
        {
            // Every scene-level draw setting is copied into a fresh DrawParams, with
            // ParentSelected starting false because drawing begins at the top level of the entity
            // tree.
            var dsp = new DrawParams(data.Viewport, data.Blocks, data.ShaderParams)
            {
                LineWeightFactor = data.LineWeightFactor,
                Attributes = wireAttributes,
                ParentSelected = false,
                SelectionStatus = data.SelectionStatus,
                PlanarReflections = data.PlanarReflections,
                shouldUseSeparateBuffers = data.shouldUseSeparateBuffers,
            };

            var dep = new DrawEntitiesParams(this, data.Entities, dsp, data.Simplify);
            dep.DrawParams.ColorMode = colorType.byObject;
            dep.isProgressiveDrawing = data.isProgressiveDrawing;
            dep.shouldUseSeparateBuffers = data.shouldUseSeparateBuffers;
            // The wire selection and transparent wire passes below draw with lighting switched
            // off.
            ActiveRenderContext.SetLighting(false);

            // The draw helpers can replace dep.entList. For example, DrawTransparentPass swaps it
            // for a single block reference under AccurateTransparency. The original list is saved
            // here and put back after each pass so that later passes see it.
            IList<Entity> entitiesList = dep.entList;

            // part is a flag set, so Polygons and Transparency can each be requested alone or
            // together, and the polygon pass always runs first.
            if ((part & DrawPassFlags.Polygons) == DrawPassFlags.Polygons)
            {
                // With separate buffers, the same DrawWireSelection callback is routed through
                // DrawWithFrozenBuffers instead of being called directly.
                if (ShouldUseSeparateBuffers(data))
                    DrawWithFrozenBuffers(dep, DrawWireSelection, false);
                else
                    DrawWireSelection(dep);
            }

            dep.entList = entitiesList;
            // The flag is ORed rather than assigned, so a true value left by an earlier pass on
            // the same data is never cleared.
            data.transparencyFound |= dep.transparencyFound;

            if ((part & DrawPassFlags.Transparency) == DrawPassFlags.Transparency)
            {
                // The transparent wire pass tests depth without writing it and blends additively.
                // Unlike DrawTransparentPass, it resets both states to their defaults at the end
                // instead of pushing and popping them.
                ActiveRenderContext.SetState(depthStencilStateType._NOT_WRITE_BUT_TEST, false);

                ActiveRenderContext.SetState(blendStateType.AdditiveBlending, false);

                // Once hasProgressiveFrame is set, RequiresSsao and RequiresImageSilhouettes stop
                // requesting their effects for progressive drawing.
                if (data.isProgressiveDrawing)
                    hasProgressiveFrame = true;

                DrawWireframeEntities(dep);
                dep.entList = entitiesList;

                ActiveRenderContext.SetState(blendStateType._DEFAULT, false);
                ActiveRenderContext.SetState(depthStencilStateType.Default, false);
            }

            // RequiresSelectionPass reads this accumulated flag to decide whether a selection pass
            // follows.
            data.selectionFound |= dep.selectionFound;
        }

        /// <summary>
        /// Draws all entities belonging to the current list.
        /// </summary>
        private void DrawSceneEntities(DrawSceneParams data, DisplayModeSettings displayModeSettings, bool dynamicBatchingAvailable, DrawPassFlags part, GfxAttributesWire wireAttributes)
        {
            ActiveRenderContext.InitializePreviousColors();
            // The rasterizer state comes from the display mode settings before any entity is
            // drawn.
            SetRasterizerState(displayModeSettings, dynamicBatchingAvailable);
            
            var dsp = new DrawParams(data.Viewport, data.Blocks, data.ShaderParams)
            {
                LineWeightFactor = data.LineWeightFactor,
                Attributes = wireAttributes,
                ParentSelected = false,
                SelectionStatus = data.SelectionStatus,
                PlanarReflections = data.PlanarReflections,
                shouldUseSeparateBuffers = data.shouldUseSeparateBuffers,
                IsDrawingForHaloDynamic = data.isDrawingDynamicWithHalo,
                IsDrawingForHaloStatic = data.isDrawingStaticWithHalo,
            };

            var dep = new DrawEntitiesParams(this, data.Entities, dsp, data.Simplify);
            dep.DrawParams.BackFaceColorMethod = Backface.ColorMethod;
            dep.isProgressiveDrawing = data.isProgressiveDrawing;
            dep.shouldUseSeparateBuffers = data.shouldUseSeparateBuffers;
            dep.isDrawingDynamicWithHalo = data.isDrawingDynamicWithHalo;
            dep.isDrawingStaticWithHalo = data.isDrawingStaticWithHalo;
            bool[] activatedLights = null;

            // With useFillAndLinesColor, lighting is switched on with every light turned off and a
            // white ambient, so faces take the backface color given to the material's back
            // ambient. The previous light states are stored in activatedLights and restored at the
            // end of the method.
            if (Backface.ColorMethod == backfaceColorMethodType.useFillAndLinesColor)
            {
                SaveAndEnableLighting(data.ShaderParams, ref activatedLights);
                dep.SetStatesFunc = DrawLitPrimitive;
            }
            else
            {
                ActiveRenderContext.SetLighting(false);
                dep.SetStatesFunc = SetStatesFunction;

                // The shader lighting flag is cleared only when shaders are supported, so without
                // shaders only the render context's lighting switch is turned off.
                if (ActiveRenderContext.ShadersSupported)
                    dep.DrawParams.ShaderParams.Lighting = false;
            }

            IList<Entity> entitiesList = dep.entList;

            if ((part & DrawPassFlags.Polygons) == DrawPassFlags.Polygons)
            {
                // The separate-buffer path replaces the state callback chosen above with a
                // per-primitive one that matches the same backface method.
                if (ShouldUseSeparateBuffers(data))
                {
                    if (Backface.ColorMethod == backfaceColorMethodType.useFillAndLinesColor)
                        dep.SetStatesFunc = DrawFlatPrimitive;
                    else
                        dep.SetStatesFunc = SetStatesForPrimitive;

                    DrawWithFrozenBuffers(dep, DrawFlatEntities, false);
                }
                else
                {
                    DrawFlatEntities(dep);
                }

                dep.entList = entitiesList;
                data.transparencyFound |= dep.transparencyFound;
            }

            if ((part & DrawPassFlags.Transparency) == DrawPassFlags.Transparency)
            {
                if (data.isProgressiveDrawing)
                    hasProgressiveFrame = true;

                // The fast transparency callback is used only with hardware acceleration and a
                // backface method other than none. Otherwise the lambda calls the entity's own
                // DrawFlat and ignores its third argument.
                if (ControlInfo.isHardwareAccelerated && Backface.ColorMethod != backfaceColorMethodType.none)
                    dep.drawFastTransparencyEntityCallBack = DrawEntityFlatFast;
                else
                    dep.drawFastTransparencyEntityCallBack = (p, e, a) => ((IEntityInternal)e).DrawFlat(p);

                if (Backface.ColorMethod == backfaceColorMethodType.useFillAndLinesColor)
                    dep.SetStatesFunc = DrawFlatPrimitive;
                else
                {
                    // Setting the rasterizerState field also changes what SetStatesFunction
                    // applies to triangles from now on, because it reads this field.
                    rasterizerState = rasterizerStateType.BackFaceCullingWithOffset;
                    dep.SetStatesFunc = SetStatesForPrimitive;
                }

                DrawTransparentPass(dep, DrawFastTransparency);

                dep.entList = entitiesList;
            }

            data.selectionFound |= dep.selectionFound;

            // activatedLights is non-null only when SaveAndEnableLighting ran above, so lighting
            // is restored only in that case.
            if (activatedLights != null)
                RestoreLighting(data.ShaderParams, activatedLights);
        }

        /// <summary>
        /// Triangles get the current rasterizerState field and a material shader, lines get thick
        /// lines, and points get thick points. Any other primitive type gets only the camera
        /// projection and the wireframe color that all types receive.
        /// </summary>
        private void SetStatesFunction(shaderPrimitiveType primitiveType, DrawParams p, Color color, string materialName, Color selectionColor, bool parentSelected, bool insideParent)
        {
            switch (primitiveType)
            {
                case shaderPrimitiveType.Triangles:
                    ActiveRenderContext.SetState(rasterizerState, false);
                    SetShaderForMaterial(materialName, false, parentSelected);
                    break;
                case shaderPrimitiveType.Lines:
                    ActiveRenderContext.EnableThickLines();
                    break;
                case shaderPrimitiveType.Points:
                    ActiveRenderContext.EnableThickPoints();
                    break;
            }

            SetCameraProjection(p.Viewport.Camera, parentSelected);
            SetWireframeColor(p, color, selectionColor, parentSelected);
        }

        /// <summary>
        /// Reverses SaveAndEnableLighting, but the scene ambient is set from BackgroundColor2
        /// rather than from a saved value. activatedLights must have at least as many entries as
        /// ActiveLights has lights, which holds when both calls see the same light count.
        /// </summary>
        private void RestoreLighting(ShaderParameters sp, bool[] activatedLights)
        {
            ActiveRenderContext.SetSceneAmbient(Utility.ColorToFloatArray(BackgroundColor2));
            ActiveRenderContext.EndDrawMulticolorWithAmbientAndDiffuse(sp);

            // Each light's Active flag and its render-context status are both restored, so the two
            // stay in agreement.
            for (int i = 0; i < ActiveRenderContext.ActiveLights.Length; ++i)
            {
                ActiveRenderContext.ActiveLights[i].Active = activatedLights[i];
                ActiveRenderContext.SetLightStatus(i, activatedLights[i]);
            }
        }

        /// <summary>
        /// activatedLights is passed by ref so the caller receives the saved states. A caller whose
        /// array is still null knows nothing was saved.
        /// </summary>
        private void SaveAndEnableLighting(ShaderParameters sp, ref bool[] activatedLights)
        {
            ActiveRenderContext.SetLighting(true);

            // One entry is allocated per active-light slot, holding its Active flag before all
            // lights are switched off.
            activatedLights = new bool[ActiveRenderContext.ActiveLights.Length];

            for (int i = 0; i < ActiveRenderContext.ActiveLights.Length; ++i)
            {
                activatedLights[i] = ActiveRenderContext.ActiveLights[i].Active;
                ActiveRenderContext.ActiveLights[i].Active = false;
                ActiveRenderContext.SetLightStatus(i, false);
            }

            // A white ambient of 1,1,1,1 together with every light off leaves the ambient terms
            // alone to color the geometry.
            ActiveRenderContext.SetSceneAmbient(new float[] { 1, 1, 1, 1 });

            ActiveRenderContext.SetMaterialBackAmbient(Backface.Color, false);

            ActiveRenderContext.BeginDrawMulticolorWithAmbientAndDiffuse(sp);

            // Without shader parameters the shader setup is skipped, and only the render-context
            // state above is changed.
            if (sp != null)
            {
                sp.Lighting = true;

                // Each Blinn multicolor shader is compiled only on first use, and both receive the
                // same parameters so either can be enabled afterwards.
                if (!StandardShaders[shaderType.BlinnMulticolor].IsCompiled)
                    StandardShaders[shaderType.BlinnMulticolor].Compile(sp.RenderContext);

                StandardShaders[shaderType.BlinnMulticolor].SetParameters(sp);

                if (!StandardShaders[shaderType.BlinnWithShadowsMulticolor].IsCompiled)
                    StandardShaders[shaderType.BlinnWithShadowsMulticolor].Compile(sp.RenderContext);

                StandardShaders[shaderType.BlinnWithShadowsMulticolor].SetParameters(sp);

                ActiveRenderContext.GetShaderAndEnable(sp);

                ActiveRenderContext.UpdateConstantBufferPerFrame(sp);
            }
        }

        /// <summary>
        /// Multiplies R, G and B by factor, keeps alpha and truncates each channel. For example,
        /// (200,100,50) with factor 0.8 gives (160,80,40). A result above 255 makes Color.FromArgb
        /// throw, so factors above 1 can fail on bright colors.
        /// </summary>
        internal Color ScaleColor(Color c, double factor)
        {
            return Color.FromArgb(c.A, (int)(c.R * factor), (int)(c.G * factor), (int)(c.B * factor));
        }

        /// <summary>
        /// Pushes the depth and blend states, draws with depth testing but no depth writes and with
        /// additive blending, then pops both. If a colored or gray pass was drawn, it calls the
        /// callback again with the color mask off so that only depth is written.
        /// </summary>
        internal void DrawTransparentPass(DrawEntitiesParams dep, WorkspaceDrawCallback drawCallback)
        {
            ActiveRenderContext.PushDepthStencilState();
            ActiveRenderContext.SetState(depthStencilStateType._NOT_WRITE_BUT_TEST, false);
            ActiveRenderContext.PushBlendState();
            ActiveRenderContext.SetState(blendStateType.AdditiveBlending, false);

            ActiveRenderContext.ProcessClippingPlanesVisibility(clippingPlanes2, true);

            // Polygon offset is used when hardware acceleration is on or the Backface2 color
            // method is none.
            bool usePolygonOffset = ControlInfo.isHardwareAccelerated || Backface2.ColorMethod == backfaceColorMethodType.none;

            // With edges shown, back faces are culled, and without edges no faces are culled.
            // Offset is added in either case when usePolygonOffset is true.
            bool hasEdges = HasEdges(GetDisplayModeSettings(dep.DrawParams.Viewport.DisplayMode));

            ActiveRenderContext.SetState(hasEdges
                ? (usePolygonOffset ? rasterizerStateType.BackFaceCullingWithOffset : rasterizerStateType.BackFaceCulling)
                : (usePolygonOffset ? rasterizerStateType.NoFaceCullingAndOffset : rasterizerStateType.NoFaceCulling), false);

            IList<Entity> entitiesList = null;
            if (AccurateTransparency)
            {
                entitiesList = dep.entList;

                // Under AccurateTransparency the callback is given a one-element list holding the
                // ParentSceneBlockReference of the top entry of the current block-reference data,
                // and the saved list is put back after the call.
                dep.entList = new Entity[] { GetCurrentBlockReferencesData().Peek().ParentSceneBlockReference };
            }

            ActiveRenderContext.UpdateConstantBufferPerFrame(null);

            drawCallback(dep);

            if (AccurateTransparency)
                dep.entList = entitiesList;

            // The rasterizer is set to BackFaceCulling rather than restored, while the blend and
            // depth states are popped.
            ActiveRenderContext.SetState(rasterizerStateType.BackFaceCulling, false);
            ActiveRenderContext.PopBlendState();
            ActiveRenderContext.PopDepthStencilState();

            if (ColoredPassDrawn || GrayPassDrawn)
            {
                ActiveRenderContext.SetColorMask(colorMaskFlags.None);

                // drawZBufferOnly stays true on dep after this method returns, so a caller that
                // reuses dep keeps depth-only drawing unless it resets the flag.
                dep.drawZBufferOnly = true;
                drawCallback(dep);

                ActiveRenderContext.SetColorMask(colorMaskFlags.All);
            }
        }

        private void UpdateAmbientOcclusion(DrawSceneParams args)
        {
            // The radius is scaled by the viewport height. For example, a Radius of 0.05 on an
            // 800-pixel-high viewport gives 40. The camera near and far values are narrowed to
            // float.
            args.RenderContext.aoCompositing.UpdateAoData(
                args.Viewport.Camera.ProjectionMatrix,
                0.001f, 1f, (float)args.Viewport.Camera.Near, (float)args.Viewport.Camera.Far,
                AmbientOcclusionSettings.DefaultOmega,
                AmbientOcclusionSettings.DefaultGamma,
                AmbientOcclusion.Radius * args.Viewport.Size.Height,
                AmbientOcclusion.Strength);
        }

        private void UpdateSilhouette(DrawSceneParams args)
        {
            DisplayModeSettings displayModeSettings = GetDisplayModeSettings(args.Viewport.DisplayMode);

            // The silhouette thickness is truncated to an int, and the edge color is darkened to
            // 80% through ScaleColor, so (200,100,50) becomes (160,80,40).
            args.RenderContext.silhoCompositing.UpdateSilhoData((int)displayModeSettings.SilhouetteThickness, ScaleColor(displayModeSettings.EdgeColor, 0.8),
                args.Viewport.Camera.ProjectionMatrix,
                0.001f, 1f, (float)args.Viewport.Camera.Near, (float)args.Viewport.Camera.Far);
        }

        private void DrawAmbientOcclusion(DrawSceneParams args)
        {
            // Ambient occlusion is composited onto the viewport's own render target and takes
            // clippingPlanes2 into account.
            args.RenderContext.aoCompositing.DrawOnTopOfCurrentTarget(((Viewport)args.Viewport).GetViewportRenderTarget(), clippingPlanes2);
        }

        private bool RequiresTransparencyPass(DrawEntitiesParams dep)
        {
            // Under AccurateTransparency nothing is drawn as transparent while no block reference
            // is current. Otherwise, transparency found during drawing triggers the pass unless
            // only depth is being drawn.
            if (AccurateTransparency && CurrentBlockReference == null)
                return false;

            return dep.transparencyFound && dep.Workspace.RenderContext.IsDrawingForDepth == false;
        }

        private bool RequiresTransparencyPass(DrawSceneParams data)
        {
            // Uses the same rule as the DrawEntitiesParams overload, but reads the flag and render
            // context from the scene data.
            if (AccurateTransparency && CurrentBlockReference == null)
                return false;

            return data.transparencyFound && data.RenderContext.IsDrawingForDepth == false;
        }

        private bool RequiresSelectionPass(DrawSceneParams data)
        {
            // A selection pass needs all four conditions: selected items were found, selection
            // status is Active, this is not a planar-reflection render, and this is not a
            // depth-only render.
            if (data.selectionFound && data.SelectionStatus == selectionStatusType.Active && data.PlanarReflections == false && data.RenderContext.IsDrawingForDepth == false)
                return true;
            return false;
        }

        private bool RequiresSsao(DrawSceneParams args)
        {
            // SSAO applies only in Shaded mode. In progressive drawing it runs only until a
            // progressive frame exists, and it also needs Entities3 to be null or an update to be
            // pending.
            return IsAmbientOcclusionEnabled() &&
               args.SkipSsao == false &&
               args.Viewport.DisplayMode == displayType.Shaded &&
               args.PlanarReflections == false &&
               args.RenderContext.IsDrawingForDepth == false &&
               (args.isProgressiveDrawing == false || hasProgressiveFrame == false) &&
               (Entities3 == null || IsUpdatePending);
        }

        private bool RequiresImageSilhouettes(DrawSceneParams args)
        {
            // Image-based silhouettes apply in Shaded, Wireframe and WireframeOnShaded. They are
            // skipped for reflections, depth-only rendering and manipulator previews. In
            // progressive drawing they are skipped once a progressive frame exists.
            return GetDisplayModeSettings(args.Viewport.DisplayMode).SilhouettesDrawingMode == silhouettesDrawingType.Image &&
                   args.SkipImageBasedSilho == false &&
                   (args.Viewport.DisplayMode == displayType.Shaded
                    || args.Viewport.DisplayMode == displayType.Wireframe
                    || args.Viewport.DisplayMode == displayType.WireframeOnShaded) &&
               args.PlanarReflections == false &&
               args.RenderContext.IsDrawingForDepth == false &&
               args.ObjectManipulatorDrawPreview == false &&
               ((args.isProgressiveDrawing && hasProgressiveFrame == false) || args.isProgressiveDrawing == false);
        }

        /// <summary>
        /// Draws hidden lines in wireframe style.
        /// </summary>
        private void DrawHiddenLines2(DrawSceneParams data, DrawPassFlags part, DisplayModeSettings displayModeSettings, IList<Entity> entList)
        {
            // The three branches below choose callbacks for polygons, wires and text. With
            // HiddenLines.Lighting, the choice depends on HiddenLines2.ColorMethod. With
            // useFillAndLinesColor backfaces, polygons use selection material or ambient color,
            // wires are unlit, and the shader is Blinn. In every other case, polygons use lit
            // material or unlit wireframe, and wires and text use the shaded color.
            GfxAttributesHDLWiresSingleColor attributes = GetHiddenLinesAttributes();
            activeShader = shaderType.Multicolor;
            DrawEntitiesParams.SetHiddenLinesAttributesFunc setAttributesFunc = SetSelectedAttributes;
            float wireThickness;
            bool[] activatedLights = null;
            IList<Entity> entitiesList;

            WorkspaceSetMatrixAndColorFunc setMatrixAndColorForPolygons = null;
            WorkspaceSetMatrixAndColorFunc setMatrixAndColorForWireFunc = null;
            WorkspaceSetMatrixAndColorFunc setMatrixAndColorForText = null;

            if (HiddenLines.Lighting)
            {
                // A color method other than the three listed leaves the polygon and wire callbacks
                // null.
                switch (HiddenLines2.ColorMethod)
                {
                    case hiddenLinesColorMethodType.useCurrentColor:
                    case hiddenLinesColorMethodType.useMaterial:
                        setMatrixAndColorForPolygons = SetMatrixAndColorForPolygonsForHiddenLinesCurrColorOrMaterialWithLighting;
                        setMatrixAndColorForWireFunc = SetShadedColor;
                        break;
                    case hiddenLinesColorMethodType.lightingOnly:
                        setMatrixAndColorForPolygons = SetShadedColor;
                        setMatrixAndColorForWireFunc = SetShadedColor;
                        break;
                }

                setMatrixAndColorForText = setMatrixAndColorForWireFunc;
            }
            else if (Backface.ColorMethod == backfaceColorMethodType.useFillAndLinesColor)
            {
                if (HiddenLines2.ColorMethod == hiddenLinesColorMethodType.useMaterial)
                    setMatrixAndColorForPolygons = ApplySelectionMaterial;
                else
                    setMatrixAndColorForPolygons = ApplyAmbientColor;

                setMatrixAndColorForText = setMatrixAndColorForPolygons;

                activeShader = shaderType.Blinn;
                setMatrixAndColorForWireFunc = ApplyUnlitWireframe;
                setAttributesFunc = SetHiddenLinesAttributes;
            }
            else
            {
                if (HiddenLines2.ColorMethod == hiddenLinesColorMethodType.useMaterial)
                    setMatrixAndColorForPolygons = ApplyLitWireframeMaterial;
                else
                    setMatrixAndColorForPolygons = ApplyUnlitWireframe;

                setMatrixAndColorForWireFunc = SetShadedColor;
                setMatrixAndColorForText = setMatrixAndColorForWireFunc;
            }

            // The previous-color setup is told whether the useCurrentColor method is active.
            ActiveRenderContext.InitializePreviousColorsHiddenLines(HiddenLines.ColorMethod == hiddenLinesColorMethodType.useCurrentColor);

            ActiveRenderContext.SetState(depthStencilStateType.Default, false);

            ActiveRenderContext.SetLighting(HiddenLines.Lighting);

            // The wire shader follows the same lighting decision as the render context.
            // ShaderParams may be null, so its flag is set only when it exists.
            if (HiddenLines.Lighting || Backface.ColorMethod == backfaceColorMethodType.useFillAndLinesColor)
            {
                hiddenLinesWireShader = shaderType.Blinn;
                if (data.ShaderParams != null)
                    data.ShaderParams.Lighting = true;
            }
            else
            {
                hiddenLinesWireShader = shaderType.Multicolor;
                if (data.ShaderParams != null)
                    data.ShaderParams.Lighting = false;
            }

            SetRasterizerState(displayModeSettings, true);

            // For example, a WireThickness of 2 with a LineWeightFactor of 1.5 gives 3 for both
            // point and line size. renderParams below then carries a LineWeightFactor of 1.0 while
            // the scaled size is already set on the render context.
            wireThickness = HiddenLines.WireThickness * data.LineWeightFactor;

            data.RenderContext.SetPointSize(wireThickness, false, false);

            data.RenderContext.SetLineSize(wireThickness, false, false);

            var renderParams = new RenderParams(data.Viewport, data.Blocks, data.ShaderParams)
            {
                LineWeightFactor = 1.0f,
                Attributes = attributes,
                ParentSelected = false,
                SelectionStatus = data.SelectionStatus,
                PlanarReflections = data.PlanarReflections
            };

            var dep = new DrawEntitiesParams(this, entList, renderParams, data.Simplify)
            {
                SetMatrixAndColorForPolygons = setMatrixAndColorForPolygons,
                SetMatrixAndColorForText = setMatrixAndColorForText,
                SetMatrixAndColorForWire = setMatrixAndColorForWireFunc,
                ShaderParams = data.ShaderParams,
                SetAttributesFunc = setAttributesFunc,
                UseMaterial = HiddenLines2.ColorMethod == hiddenLinesColorMethodType.useMaterial,
            };

            #region Solid drawing

            activatedLights = null;
            // Lights are saved and switched off only for fill-and-lines backfaces without
            // hidden-lines lighting, the same case that chose the Blinn shader above.
            if (Backface.ColorMethod == backfaceColorMethodType.useFillAndLinesColor && !HiddenLines.Lighting)
                SaveAndEnableLighting(data.ShaderParams, ref activatedLights);

            entitiesList = dep.entList;

            // The solid pass runs first, and its saved list is put back before the transparency
            // pass reads dep.
            DrawHiddenLinesPass(dep);

            dep.entList = entitiesList;

            #endregion

            // Transparency, accurate transparency and dashed hidden lines are all skipped when
            // only depth is being drawn.
            if (!ActiveRenderContext.IsDrawingForDepth)
            {
                #region Transparency drawing

                if (RequiresTransparencyPass(dep))
                {
                    // The fast transparency callback is chosen by the same rule as in
                    // DrawSceneEntities.
                    if (ControlInfo.isHardwareAccelerated && Backface.ColorMethod != backfaceColorMethodType.none)
                        dep.drawFastTransparencyEntityCallBack = DrawHiddenLinesEntityFast;
                    else
                    {
                        dep.drawFastTransparencyEntityCallBack = DrawHiddenLinesEntity;
                    }

                    // In the fill-and-lines case, lighting is turned on for transparency and the
                    // local callbacks are replaced. The dashed pass below reuses these replaced
                    // values.
                    if (Backface.ColorMethod == backfaceColorMethodType.useFillAndLinesColor && !HiddenLines.Lighting)
                    {
                        ActiveRenderContext.SetLighting(true);

                        if (HiddenLines2.ColorMethod == hiddenLinesColorMethodType.useMaterial)
                            setMatrixAndColorForPolygons = ApplyFrontAndBackDiffuse;
                        else
                            setMatrixAndColorForPolygons = ApplyShaderMaterialColor;

                        activeShader = shaderType.Blinn;
                        setMatrixAndColorForWireFunc = ApplyShaderMaterialColor;
                    }

                    dep.SetMatrixAndColorForPolygons = setMatrixAndColorForPolygons;
                    dep.SetMatrixAndColorForWire = setMatrixAndColorForWireFunc;

                    DrawTransparentPass(dep, DrawSingleColorHiddenLinesFast);
                    dep.entList = entitiesList;
                }

                // selectionFound is merged even when no transparency pass ran, because the solid
                // pass may have found selected entities.
                data.selectionFound |= dep.selectionFound;

                // Accurate transparency draws the transparent scene separately, except with the
                // useCurrentColor method.
                if (AccurateTransparency && HiddenLines.ColorMethod != hiddenLinesColorMethodType.useCurrentColor)
                {
                    if (HiddenLines.Lighting || Backface.ColorMethod == backfaceColorMethodType.useFillAndLinesColor)
                        ActiveRenderContext.SetLighting(true);

                    DrawTransparentScene(data, dep.DrawParams.SelectionColor);
                }

                #endregion

                #region Dashed hidden lines

                if (HiddenLines.DashedHiddenLines)
                {
                    // This depth-only pass uses the entities as hidden-lines entities with full
                    // line weights, so the dashed depth state that follows has depth values to
                    // compare against.
                    if (!AccurateTransparency)
                    {
                        //Write the depth to the zbuffer
                        ActiveRenderContext.SetState(blendStateType.NoBlending, false);
                        dep.drawFastTransparencyEntityCallBack = DrawHiddenLinesEntity;
                        dep.DrawParams.LineWeightFactor = data.LineWeightFactor;
                        dep.DrawParams.SelectionLineWeightScaleFactor = Selection.LineWeightScaleFactor;
                        dep.drawZBufferOnly = true;
                        dep.SetMatrixAndColorForPolygons = setMatrixAndColorForPolygons;
                        dep.SetMatrixAndColorForWire = setMatrixAndColorForWireFunc;
                        DrawSingleColorHiddenLinesFast(dep);
                        ActiveRenderContext.SetState(blendStateType._DEFAULT, false);
                    }

                    ActiveRenderContext.SetLighting(false);
                    // The silhouettes are drawn twice. The first time uses stippling with the
                    // DashedLines depth state and an argument of true. The second time uses solid
                    // lines with depth testing disabled and an argument of false.
                    ActiveRenderContext.SetState(depthStencilStateType.DashedLines, false);

                    var usesSilhouettes = UsesSilhouettes(displayModeSettings, data.Simplify);

                    ActiveRenderContext.SetLineStipple(3, HiddenLines.DashedHiddenLinesPattern, data.Viewport.Camera);
                    ActiveRenderContext.EnableLineStipple(true);
                    DrawAtFrontSilhouettes(data, displayModeSettings, true);

                    // By-layer silhouettes are drawn only when UsesSilhouettes allows them for
                    // this display mode and simplify setting.
                    if (usesSilhouettes)
                        DrawByLayerSilhouettes(data, displayModeSettings, true);

                    ActiveRenderContext.EnableLineStipple(false);

                    ActiveRenderContext.SetState(depthStencilStateType.Disabled, false);//Make hidden dashes overlap visible edges
                    DrawAtFrontSilhouettes(data, displayModeSettings, false);

                    if (usesSilhouettes)
                    {
                        // The second by-layer silhouette draw turns face culling off.
                        ActiveRenderContext.SetState(rasterizerStateType.NoFaceCulling, false);
                        DrawByLayerSilhouettes(data, displayModeSettings, false);
                    }

                    ActiveRenderContext.EnableLineStipple(false);

                    // The default depth state is restored so later drawing tests depth normally.
                    ActiveRenderContext.SetState(depthStencilStateType.Default, false);
                }

                #endregion
            }

            // Lighting is restored only if it was saved before the solid pass.
            if (activatedLights != null)
                RestoreLighting(data.ShaderParams, activatedLights);

            // The method always ends with face culling off, whatever rasterizer state the passes
            // left.
            ActiveRenderContext.SetState(rasterizerStateType.NoFaceCulling, false);
        }

        /// <summary>
        /// Sets the camera, the lighting and the material for hidden lines drawing with lighting enabled.
        /// </summary>
        /// <param name="shaderParams"></param>
        /// <param name="p"></param>
        /// <param name="nature"></param>
        /// <param name="currentColor">Current color of the shader.</param>
        /// <param name="entityMaterial">The per-entity material if specified, or null.</param>
        /// <param name="parentInsideSelection">If the current entity is inside a selection.</param>
        /// <param name="selectionColor">The selection color, that might affect the diffuse color of the material.</param>
        /// <param name="insideParent">True when calling this method for the first time after entering the block.</param>
        private void SetMatrixAndColorForPolygonsForHiddenLinesCurrColorOrMaterialWithLighting(
            ShaderParameters shaderParams, DrawParams p, entityNatureType nature, Color currentColor, Material entityMaterial, bool parentInsideSelection, Color selectionColor, bool insideParent)
        {
            // The camera is always set, but lighting and material are changed only for Mesh or
            // Solid entities that have a material. Any other entity gets only the camera.
            SetCameraProjection(p.Viewport.Camera, parentInsideSelection);

            if (nature == entityNatureType.Mesh || nature == entityNatureType.Solid)
            {
                ActiveRenderContext.SetLighting(true);

                if (entityMaterial != null)
                {
                    if (parentInsideSelection)
                    {
                        // The shared SelectionMaterial's diffuse is temporarily set to the
                        // selection color with the entity material's alpha, then put back after
                        // SetMaterial. For example, a material alpha of 128 with a yellow
                        // selection color yields yellow at alpha 128.
                        Color orgDiffuseColor = p.SelectionMaterial.Diffuse;
                        p.SelectionMaterial.Diffuse = Color.FromArgb(entityMaterial.Diffuse.A, selectionColor);
                        ActiveRenderContext.SetMaterial(p.SelectionMaterial, parentInsideSelection, p);
                        p.SelectionMaterial.Diffuse = orgDiffuseColor;

                        // On the first call after entering a block, the inside materials are
                        // recorded and ColorMode switches to byEntity.
                        if (insideParent)
                        {
                            p.InsideSelectionMaterial = p.SelectionMaterial;
                            p.InsideMaterial = entityMaterial;
                            p.ColorMode = colorType.byEntity;
                        }
                    }
                    else
                    {
                        // Textured materials switch to the BlinnMulticolor shader before the
                        // material is applied.
                        if (entityMaterial.TextureImage != null)
                            ActiveRenderContext.SetShader(shaderType.BlinnMulticolor, shaderParams, false);

                        ActiveRenderContext.SetMaterial(entityMaterial, false, p);
                    }
                }
            }
        }

        /// <summary>
        /// None and Image modes never count as silhouettes. When simplify is true, only the Always
        /// mode counts, so OnlyWhenNotSimplified-style modes are excluded then.
        /// </summary>
        private bool UsesSilhouettes(DisplayModeSettings displayMode, bool simplify)
        {
            return displayMode.SilhouettesDrawingMode != silhouettesDrawingType.None &&
                   displayMode.SilhouettesDrawingMode != silhouettesDrawingType.Image &&
                   (!simplify || displayMode.SilhouettesDrawingMode == silhouettesDrawingType.Always);
        }

        /// <summary>
        /// Computes the visible and in frustum property of the given entities.
        /// </summary>
        /// <param name="data">The data containing entities and viewport information to compute the visibility from.</param>
        /// <param name="shouldCheckFrustumFirst">True to cull objects against the camera frustum.</param>
        /// <param name="blocks">Collection of blocks for the frustum.</param>
        internal void ComputeEntitiesVisibility(ComputeEntitiesVisibilityParams data, bool shouldCheckFrustumFirst, BlockKeyedCollection blocks, bool shouldTestAgainstBBoxes, bool shouldCalculateVisibilityForSubblocks)
        {
            // The frustum comes from the viewport at data.viewportIndex, and
            // shouldCheckFrustumFirst is passed to GetFrustum.
            var frustString = new FrustumParams(Viewports[data.viewportIndex].GetFrustum(shouldCheckFrustumFirst), this, blocks);
            ComputeEntitiesVisibility(data, frustString, shouldTestAgainstBBoxes, shouldCalculateVisibilityForSubblocks);
        }

        internal void ComputeEntitiesVisibility(ComputeEntitiesVisibilityParams data, FrustumParams fParams, bool shouldTestAgainstBBoxes, bool shouldAlsoComputeVisForSubblocks)
        {
            // When TestSceneFrustum returns false, the entities keep their previous
            // visibleAndInFrustum values.
            if (!TestSceneFrustum(data, fParams))
                return;

            // When bounding-box or sub-block visibility is requested and SelectedEntities is not
            // null, only the frustum is tested and layers are ignored.
            if ((shouldTestAgainstBBoxes || shouldAlsoComputeVisForSubblocks) && SelectedEntities != null)
            {
                ComputeFrustumVisibility(data, fParams);
                return;
            }

            //store the index count for us within the loop to avoid extra function calls during the for loop
            int entitiesCount = data.entities.Count;
            // A null frustum here also covers the case where TestSceneFrustum found the whole
            // scene inside it, so only layer visibility is tested.
            if (data.animating || fParams.Frustum == null)
            {
                for (int i = 0; i < entitiesCount; i++)
                {
                    Entity ent = data.entities[i];
                    ent.visibleAndInFrustum = ent.IsVisible(Layers);
                }
            }
            else
            {
                for (int i = 0; i < entitiesCount; i++)
                {
                    Entity ent = data.entities[i];
                    ent.visibleAndInFrustum = ent.IsVisible(Layers) && ent.IsInFrustum(fParams);
                }
            }
        }

        /// <summary>
        /// With a frustum, each entity's flag is the frustum test alone. Without one, every entity
        /// is marked visible.
        /// </summary>
        private void ComputeFrustumVisibility(ComputeEntitiesVisibilityParams data, FrustumParams fParams)
        {
            if (fParams.Frustum != null)
            {
                foreach (var entity in data.entities)
                {
                    entity.visibleAndInFrustum = entity.IsInFrustum(fParams);
                }
            }
            else
            {
                foreach (var entity in data.entities)
                {
                    entity.visibleAndInFrustum = true;
                }
            }
        }

        /// <summary>
        /// Only sets entities to true, and only for a visible block reference. It never hides an
        /// entity.
        /// </summary>
        private void PropagateBlockVisibility(Entity ent)
        {
            if (ent.visibleAndInFrustum && ent is BlockReference b)
            {
                foreach (Entity e in b.GetEntities(Blocks, null))
                    e.visibleAndInFrustum = true;
            }
        }

        /// <summary>
        /// Computes the visible and in frustum property of the given entities, taking layers and attribute references into account.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="fParams"></param>
        internal void ComputeVisibilityWithLayers(ComputeEntitiesVisibilityParams data, FrustumParams fParams)
        {
            // Works like ComputeEntitiesVisibility, but also considers attribute-reference
            // visibility and gives each entity a new empty block-reference stack.
            if (!TestSceneFrustum(data, fParams))
                return;

            //store the index count for us within the loop to avoid extra function calls during the for loop
            int entitiesCount = data.entities.Count;
            if (data.animating || fParams.Frustum == null)
            {
                for (int i = 0; i < entitiesCount; i++)
                {
                    Entity ent = data.entities[i];
                    ent.visibleAndInFrustum = ent.IsVisible(new Stack<BlockReference>(), Layers, AttributeReferenceVisibilityMode);
                }
            }
            else
            {
                for (int i = 0; i < entitiesCount; i++)
                {
                    Entity ent = data.entities[i];
                    ent.visibleAndInFrustum = ent.IsVisible(new Stack<BlockReference>(), Layers, AttributeReferenceVisibilityMode) && ent.IsInFrustum(fParams);
                }
            }
        }

        private bool TestSceneFrustum(ComputeEntitiesVisibilityParams data, FrustumParams fParams)
        {
            // While animating, the frustum is kept as is and the method returns true.
            if (!data.animating)
            {
                // A missing frustum when not animating makes callers skip the visibility update
                // entirely.
                if (fParams.Frustum == null)
                    return false;

                Point3D[] corners;

                // The eight corners come from BoundingBoxOptions when it overrides the scene
                // extents, otherwise from the global entity extents.
                if (BoundingBoxOptions.OverrideSceneExtents)
                    corners = Utility.GetBoundingBoxCorners(BoundingBoxOptions.Min, BoundingBoxOptions.Max);
                else
                    corners = Utility.GetBoundingBoxCorners(data.entityGlobalMin, data.entityGlobalMax);

                // The frustum is cleared only if all eight corners are inside it. For example,
                // seven corners inside and one outside stops the loop at the outside corner, and
                // the frustum is kept.
                for (int i = 0; i < 8; i++)
                {
                    if (Utility.IsInFrustum(fParams.Frustum, corners[i], 0) == false)
                        break;

                    if (i == 7)
                        fParams.Frustum = null;// set frustum as null because always visible 
                }
            }

            return true;
        }

        [DebuggerStepThrough]
        internal int IndexOfViewport(Viewport vp)
        {
            // Viewports are compared with == against viewports2, and the method returns -1 when vp
            // is not in the list.
            for (int i = 0; i < viewports2.Count; i++)
            {
                if (viewports2[i] == vp)
                    return i;
            }

            return -1;
        }

        private bool RequiresColorPass(DrawSceneParams args)
        {
            // Only matters when the Vertex selection filter bit is set. Because && binds tighter
            // than ||, the condition is a transform action, or active navigation whose current
            // action is a transform type. In that case a color pass is needed unless only the
            // z-buffer is drawn.
            if ((SelectionFilter & selectionFilterType.Vertex) != 0)
            {
                if (IsTransformAction() || IsNavigationActive && IsTransformActionType(currentAction2))
                    return !args.ZBufferOnly;
            }

            return false;
        }
    }
}
