/*
 * Draws the scene's entities for one render pass, either as shaded geometry in separate opaque and
 * transparent steps or as hidden lines, with optional transparency and dashed hidden lines. It
 * also feeds depth and camera data to the ambient-occlusion and image-based silhouette
 * compositors, and sets each entity's visibleAndInFrustum flag from layer visibility and the
 * camera frustum. Both drawing paths build a DrawEntitiesParams and pick per-primitive state
 * callbacks from the backface and hidden-lines color methods. When SimplifyOnFastZPR holds and
 * solidEnts exists, both paths swap the entity list to draw that subset first and then restore it.
 * When the backface color method is Material, BeginBackfaceLighting saves and disables the lights
 * before drawing, and RestoreLightStates must put them back afterward.
 */
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using devDept.Graphics;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using WpfDrawingContext = System.Windows.Media.DrawingContext;
using MouseButtons = System.Windows.Forms.MouseButtons;
using Keyboard = System.Windows.Input.Keyboard;
using System.Windows;
using System.Windows.Input;
using static devDept.Eyeshot.Environment;

namespace devDept.Eyeshot.Control
{
    public abstract partial class Workspace : WorkspaceBase, IWorkspace, IWorkspaceInternal, ISupportWorkManager
    {
        /// <summary>
        /// Draws the current entity set for the shaded modes. drawPass selects the opaque step, the
        /// transparent step, or both. The transparencyFound, selectionFound and
        /// wireframeEntityFound flags collected on the DrawEntitiesParams are OR-ed back into
        /// parameters, so a caller can run the transparent step or the selection pass later based
        /// on what this call met.
        /// </summary>
        private void DrawSceneEntities(DrawSceneParams parameters, DisplayModeSettings displayModeSettings, bool isSelectedWork, DrawPassFlags drawPass, GfxAttributesWire entitiesAttributes)
        {
            rc.InitializePreviousColors();

            SetRasterizerStateForDisplay(displayModeSettings, isSelectedWork);

            // The per-entity draw parameters copy the scene values, except that ParentSelected
            // starts false and Attributes comes from entitiesAttributes.
            DrawParams DrawParametersForEnts = new DrawParams(parameters.Viewport, parameters.Blocks, parameters.ShaderParams);
            DrawParametersForEnts.LineWeightFactor = parameters.LineWeightFactor;
            DrawParametersForEnts.Attributes = entitiesAttributes;
            DrawParametersForEnts.ParentSelected = false;
            DrawParametersForEnts.SelectionStatus = parameters.SelectionStatus;
            DrawParametersForEnts.PlanarReflections = parameters.PlanarReflections;
            DrawParametersForEnts.shouldUseSeparateBuffers = parameters.shouldUseSeparateBuffers;
            DrawParametersForEnts.IsDrawingForHaloDynamic = parameters.isDrawingDynamicWithHalo;
            DrawParametersForEnts.IsDrawingForHaloStatic = parameters.isDrawingStaticWithHalo;

            // The entity list is filtered through SelectDrawEntities rather than taken straight
            // from parameters.Entities.
            DrawEntitiesParams paramsEnt = new DrawEntitiesParams(this, SelectDrawEntities(parameters, parameters.Entities), DrawParametersForEnts, parameters.SmallParams, parameters.Simplify);
            paramsEnt.DrawParams.BackFaceColorMethod = Backface.ColorMethod;
            paramsEnt.isProgressiveDrawing = parameters.isProgressiveDrawing;
            paramsEnt.shouldUseSeparateBuffers = parameters.shouldUseSeparateBuffers;
            paramsEnt.isDrawingDynamicWithHalo = parameters.isDrawingDynamicWithHalo;
            paramsEnt.isDrawingStaticWithHalo = parameters.isDrawingStaticWithHalo;
            paramsEnt.isDrawingWireframeEntities = parameters.isDrawingWireframeEntities;
            paramsEnt.isDrawingForSsao = parameters.isDrawingForSsao;

            // Stays null unless the Material branch saves the light states; the null check at the
            // end of the method decides whether they are restored.
            bool[] lightsStatus = null;
            if (Backface.ColorMethod == backfaceColorMethodType.Material)
            {
                BeginBackfaceLighting(parameters.ShaderParams, ref lightsStatus);
                // Chooses render states per primitive. Polygons of a selected parent that are not
                // drawn inside it, outside halo drawing, are drawn unlit in the wireframe color.
                // All other polygons are lit with the ambient color and the material shader. Lines
                // and points are always unlit, with thick lines or thick points enabled.
                paramsEnt.SetStatesFunc = delegate (shaderPrimitiveType type, DrawParams dp, Color bColor, string textureImageFile, Color backFaceResultingColor, bool parentSelected, bool insideParentSelected)
                {
                    switch (type)
                    {
                        case shaderPrimitiveType.Polygon:
                            if (parentSelected && !insideParentSelected && !dp.IsDrawingForHalo)
                            {
                                rc.SetLighting(false);
                                rc.SetShader(shaderType.NoLights, null, false);
                                SetCameraProjection(dp.Viewport.Camera, parentSelected);
                                SetWireframeColor(dp, bColor, backFaceResultingColor, parentSelected);
                            }
                            else
                            {
                                rc.SetLighting(true);
                                SetAmbientColorForInside(dp, bColor, backFaceResultingColor, parentSelected);
                                SetMaterialShader(textureImageFile, true, parentSelected);
                            }
                            break;
                        case shaderPrimitiveType.Line:
                            rc.SetLighting(false);
                            rc.SetShader(shaderType.NoLights, null, false);
                            rc.EnableThickLines();
                            SetCameraProjection(dp.Viewport.Camera, parentSelected);
                            SetWireframeColor(dp, bColor, backFaceResultingColor, parentSelected);
                            break;
                        case shaderPrimitiveType.Point:
                            rc.SetLighting(false);
                            rc.SetShader(shaderType.NoLights, null, false);
                            rc.EnableThickPoints();
                            SetCameraProjection(dp.Viewport.Camera, parentSelected);
                            SetWireframeColor(dp, bColor, backFaceResultingColor, parentSelected);
                            break;
                    }
                };
            }
            else
            {
                // Without Material backfaces, lighting is turned off for the whole pass, and also
                // in the shader parameters when shaders are available.
                rc.SetLighting(false);
                paramsEnt.SetStatesFunc = ApplyPrimitiveStates;

                if (rc.ShadersSupported)
                    paramsEnt.DrawParams.ShaderParams.Lighting = false;
            }

            // The full list and the ForceGray flag are kept so that the simplified sub-draws below
            // can swap them and put them back.
            IList<Entity> tmpEntList = paramsEnt.entList;
            bool tmpForceGray = paramsEnt.DrawParams.ForceGray;
            //Draw normally unselected and unparent-selected entities:
            if ((drawPass & DrawPassFlags.DrawEntitiesWithNoTransparency) == DrawPassFlags.DrawEntitiesWithNoTransparency)
            {
                // Under simplification, solidEnts is drawn first, forced gray when inside block
                // parents. entList is then replaced by the entities of the block on top of
                // Parents, or by an empty list, before the regular draw below. Example: with no
                // block parent, the regular draw gets zero entities, so only solidEnts appears.
                if (SimplifyOnFastZPR(parameters) && solidEnts != null)
                {
                    if (HasBlockParents())
                        paramsEnt.DrawParams.ForceGray = true;
                    paramsEnt.entList = solidEnts;
                    // The jitter-removal calls bracket only the simplified draw; false marks the
                    // opaque step and true the transparent step.
                    PreRemoveJitteringForFastZPR(parameters, false);
                    DrawFlatEntities(paramsEnt);
                    PostRemoveJitteringForFastZPR(parameters.RenderContext);
                    paramsEnt.entList = tmpEntList;
                    if (HasBlockParents())
                    {
                        paramsEnt.DrawParams.ForceGray = tmpForceGray;
                        paramsEnt.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
                    }
                    else
                    {
                        paramsEnt.entList = new List<Entity>();
                    }
                }

                // When drawing separately, simpler state callbacks replace the per-primitive
                // delegate and the draw goes through DrawWithFrozenBuffers.
                if (ShouldDrawSeparately(parameters))
                {
                    if (Backface.ColorMethod == backfaceColorMethodType.Material)
                    {
                        paramsEnt.SetStatesFunc = SetStatesWireAndMaterial;
                    }
                    else
                    {
                        paramsEnt.SetStatesFunc = ApplyPrimitiveStatesSimple;
                    }

                    DrawWithFrozenBuffers(paramsEnt, DrawFlatEntities, false);
                }
                else
                {
                    DrawFlatEntities(paramsEnt);
                }

                // The full list is restored so that the transparent step still sees every entity.
                paramsEnt.entList = tmpEntList;
                parameters.transparencyFound |= paramsEnt.transparencyFound;
            }

            //Draw transparent entities:
            if ((drawPass & DrawPassFlags.DrawEntitiesWithTransparency) == DrawPassFlags.DrawEntitiesWithTransparency)
            {
                // During progressive drawing this lock also stops ShouldApplySsao and
                // ShouldDrawImageBasedSilhouettes from returning true.
                if (parameters.isProgressiveDrawing)
                    IsSelectionLocked = true;

                // The DrawTransparentEntity callback is used only on hardware-accelerated controls
                // with a non-SingleColor backface; every other case uses the Restore variant.
                if (glControl.isHardwareAccelerated && Backface.ColorMethod != backfaceColorMethodType.SingleColor)
                    paramsEnt.drawFastTransparencyEntityCallBack = DrawTransparentEntity;
                else
                    paramsEnt.drawFastTransparencyEntityCallBack = DrawTransparentEntityRestore;

                if (Backface.ColorMethod == backfaceColorMethodType.Material)
                    paramsEnt.SetStatesFunc = SetStatesWireAndMaterial;
                else
                {
                    // Non-Material backfaces draw transparent polygons with culling off and
                    // polygon offset on.
                    RasterizerState = rasterizerStateType.CCW_PolygonFill_NoCullFace_PolygonOffset;
                    paramsEnt.SetStatesFunc = ApplyPrimitiveStatesSimple;
                }

                // Same swap-and-restore simplified draw as in the opaque step, routed through
                // DrawTransparentEntities.
                if (SimplifyOnFastZPR(parameters) && solidEnts != null)
                {
                    if (HasBlockParents())
                        paramsEnt.DrawParams.ForceGray = true;
                    paramsEnt.entList = solidEnts;
                    PreRemoveJitteringForFastZPR(parameters, true);
                    DrawTransparentEntities(paramsEnt, DrawFastTransparentEntities);
                    PostRemoveJitteringForFastZPR(paramsEnt.DrawParams.RenderContext);
                    paramsEnt.entList = tmpEntList;
                    if (HasBlockParents())
                    {
                        paramsEnt.DrawParams.ForceGray = tmpForceGray;
                        paramsEnt.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
                    }
                    else
                    {
                        paramsEnt.entList = new List<Entity>();
                    }
                }

                DrawTransparentEntities(paramsEnt, DrawFastTransparentEntities);

                paramsEnt.entList = tmpEntList;
            }

            // Selection and wireframe findings are merged into the scene parameters for the passes
            // that follow.
            parameters.selectionFound |= paramsEnt.selectionFound;
            parameters.wireframeEntityFound |= paramsEnt.wireframeEntityFound;

            // Restores only what BeginBackfaceLighting saved in the Material branch.
            if (lightsStatus != null)
                RestoreLightStates(parameters.ShaderParams, lightsStatus);
        }

        /// <summary>
        /// Restores the scene ambient and the lights status saved by <see cref="BeginBackfaceLighting"/>.
        /// </summary>
        /// <param name="shaderParameters">The shader parameters.</param>
        /// <param name="lightsStatus">The saved lights status.</param>
        private void RestoreLightStates(ShaderParameters shaderParameters, bool[] lightsStatus)
        {
            // Ambient returns to AmbientLightColor before multicolor drawing ends. Each light gets
            // back its saved flag, both on the ActiveLights entry and in the context, so
            // lightsStatus must have at least ActiveLights.Length entries, as
            // BeginBackfaceLighting allocates.
            rc.SetSceneAmbient(devDept.Geometry.Utility.ColorToFloatArray(AmbientLightColor));
            rc.EndDrawMulticolorWithAmbientAndDiffuse(shaderParameters);
            for (int i = 0; i < rc.ActiveLights.Length; i++)
            {
                rc.ActiveLights[i].Active = lightsStatus[i];
                rc.SetLightStatus(i, lightsStatus[i]);
            }
        }

        /// <summary>
        /// This function is used to prepare the OpenGL context. In particular, the explicit multicolor shader and the
        /// fixed function pipeline for multicolor rendering require the ambient to be white and no light. Light is restored
        /// at the end of the rendering pass.
        /// </summary>
        /// <param name="shaderParameters">The shader parameters.</param>
        /// <param name="lightsStatus">The lights status. This function also fills this output parameter.</param>
        private void BeginBackfaceLighting(ShaderParameters shaderParameters, ref bool[] lightsStatus)
        {
            // Each light's Active flag is saved into a new array sized to ActiveLights, and the
            // light is then switched off, so that only the white scene ambient and the
            // Backface.Color back ambient color the geometry.
            rc.SetLighting(true);
            lightsStatus = new bool[rc.ActiveLights.Length];
            for (int i = 0; i < rc.ActiveLights.Length; i++)
            {
                lightsStatus[i] = rc.ActiveLights[i].Active;
                rc.ActiveLights[i].Active = false;
                rc.SetLightStatus(i, false);
            }
            rc.SetSceneAmbient(new float[] { 1, 1, 1, 1 });
            rc.SetMaterialBackAmbient(Backface.Color, false);

            rc.BeginDrawMulticolorWithAmbientAndDiffuse(shaderParameters);
            // With null shader parameters, only the fixed-function setup above is done.
            if (shaderParameters != null)
            {
                shaderParameters.Lighting = true;
                // Each of the two shaders is compiled on first use and then given the same
                // parameters before the shader is enabled and the per-frame buffer is updated.
                if (!((IShader)StandardShaders[shaderType.MulticolorAmbientDiffuse]).IsCompiled)
                    ((IShader)StandardShaders[shaderType.MulticolorAmbientDiffuse]).Compile(shaderParameters.RenderContext);
                ((IShader)StandardShaders[shaderType.MulticolorAmbientDiffuse]).SetParameters(shaderParameters);
                if (!((IShader)StandardShaders[shaderType.BlinnPhong]).IsCompiled)
                    ((IShader)StandardShaders[shaderType.BlinnPhong]).Compile(shaderParameters.RenderContext);
                ((IShader)StandardShaders[shaderType.BlinnPhong]).SetParameters(shaderParameters);
                rc.GetShaderAndEnable(shaderParameters);
                rc.UpdateConstantBufferPerFrame(shaderParameters);
            }
        }

        /// <summary>
        /// Multiplies R, G and B by the factor and keeps alpha, truncating each channel toward
        /// zero. Example: (255, 200, 150) at 0.8 gives (204, 160, 120). A factor that pushes a
        /// channel past 255 makes Color.FromArgb throw an ArgumentException.
        /// </summary>
        internal Color ScaleColorBrightness(Color color, double correctionFactor)
        {
            return Color.FromArgb(color.A, (int)(color.R * correctionFactor), (int)(color.G * correctionFactor), (int)(color.B * correctionFactor));
        }

        /// <summary>
        /// Draws transparent entities through drawCallback with transparency blending and the
        /// PostProcess depth state. Both states are pushed first and popped after the color draw.
        /// When the z-buffer or secondary pass is enabled, the callback runs a second time with
        /// color writes masked, so that only depth is written.
        /// </summary>
        internal void DrawTransparentEntities(DrawEntitiesParams e, WorkspaceDrawCallback drawCallback)
        {
            rc.PushDepthStencilState();
            rc.SetState(depthStencilStateType.PostProcess);

            rc.PushBlendState();
            rc.SetState(blendStateType.Transparency);

            rc.ProcessClippingPlanesVisibility(ClippingPlanes, true);

            // Back faces stay visible on hardware-accelerated controls or with SingleColor
            // backfaces; otherwise back faces are culled.
            if (glControl.isHardwareAccelerated || BackfaceOptions.ColorMethod == backfaceColorMethodType.SingleColor)
                rc.SetState(rasterizerStateType.CCW_PolygonFill_NoCullFace_PolygonOffset, false);
            else
                rc.SetState(rasterizerStateType.CCW_PolygonFill_CullFaceBack_PolygonOffset, false);

            // Stays null unless AccurateTransparency swaps the list, and it is put back only in
            // that same case.
            IList<Entity> savedEntities = null;

            //In this render mode it's faster to draw only BlockRef
            if (AccurateTransparency)
            {
                // With AccurateTransparency, the whole list is replaced by a one-element array
                // holding the ParentSceneBlockReference on top of the current block references
                // stack.
                savedEntities = e.entList;
                e.entList = new Entity[] { GetCurrentBlockReferencesData().Peek().ParentSceneBlockReference };
            }

            // Per-frame constants are refreshed after all state changes and just before the
            // callback draws.
            rc.UpdateConstantBufferPerFrame(null);

            drawCallback(e);

            if (AccurateTransparency)
                e.entList = savedEntities;

            // The rasterizer state is not pushed, so it is reset explicitly to back-face culling
            // with polygon offset.
            rc.SetState(rasterizerStateType.CCW_PolygonFill_CullFaceBack_PolygonOffset, false);
            rc.PopBlendState();

            rc.PopDepthStencilState();

            //Write to Z buffer only to support next rendering -- this write pass is needed, otherwise depth test will not work.
            if (IsZBufferPassEnabled() || IsSecondaryPassEnabled())
            {
                // With every color channel masked, the second callback writes only depth.
                rc.SetColorMask(colorMaskFlags.None);
                // drawZBufferOnly is set on e only for this depth-only draw and then put back to
                // its previous value.
                bool prevZBufferOnly = e.drawZBufferOnly;
                e.drawZBufferOnly = true;
                drawCallback(e);
                e.drawZBufferOnly = prevZBufferOnly;
                rc.SetColorMask(colorMaskFlags.All);
            }
        }

        /// <summary>
        /// The two pass switches are backed by IsWireframe and shouldDoImageBasedSilhouettes, so
        /// setting either one also changes those fields for all their other readers.
        /// </summary>
        internal bool IsZBufferPassEnabled() { return IsWireframe; }
        internal void SetZBufferPassEnabled(bool value) { IsWireframe = value; }
        internal bool IsSecondaryPassEnabled() { return shouldDoImageBasedSilhouettes; }
        internal void SetSecondaryPassEnabled(bool value) { shouldDoImageBasedSilhouettes = value; }

        /// <summary>
        /// Captures the display in the specific z-buffer texture. No Queries needed :-)
        /// </summary>
        /// <param name="parameters">The paramaters.</param>
        private void CopyAmbientOcclusionDepth(DrawSceneParams parameters)
        {
            // When drawing separately, the depth to capture is in the FinalStitch target, which is
            // bound for the copy and then released with RestoreBuffers.
            if (ShouldDrawSeparately(parameters))
            {
                parameters.RenderContext.ProgDrawCompositingBase.BindTarget(ProgDrawCompositingBase.progDrawFrameBuffer.FinalStitch);
                parameters.RenderContext.aoCompositing.CopyDepthFromCurrentTarget();
                parameters.RenderContext.ProgDrawCompositingBase.RestoreBuffers();
            }
            else
            {
                parameters.RenderContext.aoCompositing.CopyDepthFromCurrentTarget();
            }
        }

        /// <summary>
        /// Updates the ssao parameters.
        /// </summary>
        /// <param name="parameters">The paramaters.</param>
        private void UpdateAmbientOcclusionData(DrawSceneParams parameters)
        {
            // The occlusion radius is converted to pixels by the viewport height. Example: Radius
            // 0.05 on an 800-pixel-high viewport gives 40. The camera near and far distances are
            // narrowed to float.
            parameters.RenderContext.aoCompositing.UpdateAoData(parameters.Viewport.Camera.ProjectionMatrix, 1e-3f, 1f, (float)parameters.Viewport.Camera.Near, (float)parameters.Viewport.Camera.Far,
                AmbientOcclusionSettings.Samples, AmbientOcclusionSettings.JitterTileSize, AmbientOcclusion.Radius * parameters.Viewport.Size.Height, AmbientOcclusion.Strength);
        }

        /// <summary>
        /// Captures the display in the specific z-buffer texture needed by silho algorithms. No Queries needed :-)
        /// </summary>
        /// <param name="parameters">The paramaters.</param>
        private void CopySilhouetteDepth(DrawSceneParams parameters)
        {
            // Same target handling as CopyAmbientOcclusionDepth, but the depth goes to the
            // silhouette compositor.
            if (ShouldDrawSeparately(parameters))
            {
                parameters.RenderContext.ProgDrawCompositingBase.BindTarget(ProgDrawCompositingBase.progDrawFrameBuffer.FinalStitch);
                parameters.RenderContext.silhoCompositing.CopyDepthFromCurrentTarget();
                parameters.RenderContext.ProgDrawCompositingBase.RestoreBuffers();
            }
            else
            {
                parameters.RenderContext.silhoCompositing.CopyDepthFromCurrentTarget();
            }
        }

        /// <summary>
        /// Updates the silho parameters.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        private void UpdateSilhouetteData(DrawSceneParams parameters)
        {
            // Thickness is truncated to int, and the edge color is darkened to 80 percent.
            // Example: EdgeColor (100, 150, 255) becomes (80, 120, 204).
            DisplayModeSettings s = GetDisplayModeSettings(parameters.Viewport.DisplayMode);
            parameters.RenderContext.silhoCompositing.UpdateSilhoData((int)s.SilhouetteThickness, ScaleColorBrightness(s.EdgeColor, 0.8), parameters.Viewport.Camera.ProjectionMatrix, 1e-3f, 1f,
                (float)parameters.Viewport.Camera.Near, (float)parameters.Viewport.Camera.Far);
        }

        /// <summary>
        /// Draws the screen space occlusion.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        private void DrawCompositingOnTop(DrawSceneParams parameters)
        {
            // The viewport is cast through object to Viewport, so a viewport of any other type
            // throws InvalidCastException here.
            parameters.RenderContext.aoCompositing.DrawOnTopOfCurrentTarget(((Viewport)(object)parameters.Viewport).GetCameraMatrix(), ClippingPlanes);
        }

        /// <summary>
        /// Determines whether a transparency pass is needed.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <returns>True if transparent entities have to be drawn.</returns>
        private bool NeedsTransparencyPass(DrawEntitiesParams parameters)
        {
            // True only when transparency was found and no depth-only draw is running, and then
            // only if AccurateTransparency is off or a block reference is current. In the
            // hidden-lines path, AccurateTransparency is handled by DrawTransparentScene instead.
            return ((!AccurateTransparency || this.CurrentBlockReference != null) && parameters.transparencyFound && !parameters.Workspace.RenderContext.IsDrawingForDepth);
        }

        /// <summary>
        /// Same rule as the DrawEntitiesParams overload, but read from the scene parameters and
        /// their render context.
        /// </summary>
        private bool NeedsTransparencyPass(DrawSceneParams parameters)
        {
            return ((!AccurateTransparency || this.CurrentBlockReference != null) && parameters.transparencyFound && !parameters.RenderContext.IsDrawingForDepth);
        }

        private bool ShouldDrawSelection(DrawSceneParams parameters)
        {
            // The selection pass runs only when something selected was met, every selection status
            // is being drawn, and neither planar reflections nor depth-only drawing is in
            // progress.
            return parameters.selectionFound && parameters.SelectionStatus == selectionStatusType.All && !parameters.PlanarReflections && !parameters.RenderContext.IsDrawingForDepth;
        }

        private bool ShouldApplySsao(DrawSceneParams parameters)
        {
            // Applies only in Rendered mode. During progressive drawing it also requires that the
            // transparent step of DrawSceneEntities has not locked selection.
            return !parameters.SkipSsao && parameters.Viewport.DisplayMode == displayType.Rendered && !parameters.PlanarReflections && !parameters.RenderContext.IsDrawingForDepth && (!parameters.isProgressiveDrawing || !IsSelectionLocked);
        }

        private bool ShouldDrawImageBasedSilhouettes(DrawSceneParams parameters)
        {
            // Needs ImageBased silhouettes and a Rendered, Shaded or Flat display; every other
            // combination returns false. The object-manipulator preview is excluded as well.
            if (GetDisplayModeSettings(parameters.Viewport.DisplayMode).SilhouettesDrawingMode == silhouettesDrawingType.ImageBased)
                if (parameters.Viewport.DisplayMode == displayType.Rendered || parameters.Viewport.DisplayMode == displayType.Shaded ||
                    parameters.Viewport.DisplayMode == displayType.Flat)
                {
                    return !parameters.SkipImageBasedSilho && !parameters.PlanarReflections && !parameters.RenderContext.IsDrawingForDepth && !parameters.ObjectManipulatorDrawPreview && (!parameters.isProgressiveDrawing || !IsSelectionLocked);
                }
            return false;
        }

        /// <summary>
        /// Renders the entities of the display mode hidden lines.
        /// </summary>
        /// <param name="parameters">Draw Scene Parameters.</param>
        /// <param name="drawPass">Draw pass flags.</param>
        /// <param name="displaySettings">Display Mode Settings.</param>
        /// <param name="ents">Entities to display.</param>
        private void DrawHiddenLines(DrawSceneParams parameters, DrawPassFlags drawPass, DisplayModeSettings displaySettings, IList<Entity> ents)
        {
            // The three callbacks set matrix and color for polygons, wires and texts. They are
            // chosen by whether hidden-lines lighting is on, then by the backface and hidden-lines
            // color methods, and are stored on the DrawEntitiesParams for DrawHiddenLinesPass.
            WorkspaceSetMatrixAndColorFunc SetMatrixAndColorForPolygons = null;
            WorkspaceSetMatrixAndColorFunc SetMatrixAndColorForHiddenLinesWire = null;
            WorkspaceSetMatrixAndColorFunc SetMatrixAndColorForHiddenLinesTexts = null;

            GfxAttributesHDLWiresSingleColor entitiesAttrib = GetHdLwSingleColorAttributes();

            // Defaults to unlit polygons; only the Material-backface branch and the transparency
            // step switch it to Standard.
            hiddenLinesPolygonShader = shaderType.NoLights;

            DrawEntitiesParams.SetHiddenLinesAttributesFunc SetMatrixAndColorForHiddenLinesAttributes = SetHiddenLinesAttributesWireframe;

            // With lighting on, SingleColor and Material both give shaded-material polygons, while
            // Entity gives shaded entity colors; wires and texts use the shaded color in every
            // case.
            if (HiddenLinesConfig.Lighting)
            {
                switch (HiddenLines.ColorMethod)
                {
                    case hiddenLinesColorMethodType.SingleColor:
                    case hiddenLinesColorMethodType.Material:
                        SetMatrixAndColorForPolygons = SetShadedMaterial;
                        SetMatrixAndColorForHiddenLinesWire = SetShadedColor;
                        break;
                    case hiddenLinesColorMethodType.Entity:
                        SetMatrixAndColorForPolygons = SetShadedColor;
                        SetMatrixAndColorForHiddenLinesWire = SetShadedColor;
                        break;
                }
                SetMatrixAndColorForHiddenLinesTexts = SetMatrixAndColorForHiddenLinesWire;
            }
            else if (Backface.ColorMethod == backfaceColorMethodType.Material)
            {
                // Without lighting but with Material backfaces, polygons use the entity color as
                // front ambient, which the white scene ambient from BeginBackfaceLighting displays
                // unchanged.
                if (HiddenLines.ColorMethod == hiddenLinesColorMethodType.Material)
                {
                    SetMatrixAndColorForPolygons = ApplyTexturedMaterialColor;
                }
                else
                {
                    // A selected parent keeps the entity alpha with the selection RGB. When drawn
                    // inside the selected parent, both colors are recorded and the color mode
                    // switches to ByEntityInside.
                    SetMatrixAndColorForPolygons = (shaderParams, dp, nature, entityColor, material, parentSelected, selectionColor, insideParentSelected) =>
                    {
                        SetCameraProjection(dp.Viewport.Camera, parentSelected);
                        Color color = parentSelected ? Color.FromArgb(entityColor.A, selectionColor) : entityColor;
                        rc.SetMaterialFrontAmbient(color, false);
                        if (parentSelected && insideParentSelected)
                        {
                            dp.InsideColor = entityColor;
                            dp.InsideSelectionColor = color;
                            dp.ColorMode = colorType.ByEntityInside;
                        }
                    };
                }
                SetMatrixAndColorForHiddenLinesTexts = SetMatrixAndColorForPolygons;

                // Polygons use the Standard shader in this branch, while wires stay unlit and
                // attributes use the rendered single-color setter.
                hiddenLinesPolygonShader = shaderType.Standard;
                SetMatrixAndColorForHiddenLinesWire = ApplyUnlitColor;
                SetMatrixAndColorForHiddenLinesAttributes = SetHiddenLinesAttributesRenderedSingleColor;
            }
            else
            {
                if (HiddenLines.ColorMethod == hiddenLinesColorMethodType.Material)
                {
                    // An unselected entity with a texture gets a texture shader, with the
                    // alpha-map variant when an alpha map exists. The color comes from the
                    // material diffuse, or from the selection color with the diffuse alpha, and is
                    // applied unlit as the wireframe color.
                    SetMatrixAndColorForPolygons = (shaderParams, dp, nature, entityColor, material, parentSelected, selectionColor, insideParentSelected) =>
                    {
                        SetCameraProjection(dp.Viewport.Camera, parentSelected);
                        if (!parentSelected && material.TextureImage != null)
                        {
                            rc.SetShader(material.AlphaMapImage != null ? shaderType.TextureAlphaMapNoLights : shaderType.TextureNoLights, shaderParams, false);
                            material.SetTexture(rc);
                        }
                        Color color = parentSelected ? Color.FromArgb(material.Diffuse.A, selectionColor) : material.Diffuse;
                        if (parentSelected && insideParentSelected)
                        {
                            dp.InsideColor = material.Diffuse;
                            dp.InsideSelectionColor = color;
                            dp.ColorMode = colorType.ByLayer;
                        }
                        dp.RenderContext.SetLighting(false);
                        dp.RenderContext.SetColorWireframe(color, false);
                    };
                }
                else
                {
                    SetMatrixAndColorForPolygons = ApplyUnlitColor;
                }
                SetMatrixAndColorForHiddenLinesWire = SetShadedColor;
                SetMatrixAndColorForHiddenLinesTexts = SetMatrixAndColorForHiddenLinesWire;
            }

            // Color tracking is reset for hidden lines; the flag tells it whether SingleColor is
            // in use.
            rc.InitializePreviousColorsHiddenLines(HiddenLinesConfig.ColorMethod == hiddenLinesColorMethodType.SingleColor);
            rc.SetState(depthStencilStateType.HiddenLines);

            // The Standard shader is chosen when lighting is on or backfaces use Material, because
            // BeginBackfaceLighting relies on lit shading for its white-ambient coloring.
            rc.SetLighting(HiddenLinesConfig.Lighting);
            if (HiddenLinesConfig.Lighting || Backface.ColorMethod == backfaceColorMethodType.Material)
            {
                currentHiddenLinesSettingShader = shaderType.Standard;
                if (parameters.ShaderParams != null)
                    parameters.ShaderParams.Lighting = true;
            }
            else
            {
                currentHiddenLinesSettingShader = shaderType.NoLights;
                if (parameters.ShaderParams != null)
                    parameters.ShaderParams.Lighting = false;
            }

            SetRasterizerStateForDisplay(displaySettings, true);

            // The line weight factor is applied here. Example: WireThickness 2 with factor 1.5
            // gives 3 for both point and line size, while paramsRC carries a factor of 1.0.
            float localLineWeight = HiddenLinesConfig.WireThickness * parameters.LineWeightFactor;
            parameters.RenderContext.SetPointSize(localLineWeight, false, false);
            parameters.RenderContext.SetLineSize(localLineWeight, false, false);

            RenderParams paramsRC = new RenderParams(parameters.Viewport, parameters.Blocks, parameters.ShaderParams);
            paramsRC.LineWeightFactor = 1.0f;
            paramsRC.Attributes = entitiesAttrib;
            paramsRC.ParentSelected = false;
            paramsRC.SelectionStatus = parameters.SelectionStatus;
            paramsRC.PlanarReflections = parameters.PlanarReflections;

            DrawEntitiesParams paramsEnt = new DrawEntitiesParams(this, ents, paramsRC, parameters.SmallParams, parameters.Simplify);
            paramsEnt.SetMatrixAndColorForPolygons = SetMatrixAndColorForPolygons;
            paramsEnt.SetMatrixAndColorForText = SetMatrixAndColorForHiddenLinesTexts;
            paramsEnt.SetMatrixAndColorForWire = SetMatrixAndColorForHiddenLinesWire;
            paramsEnt.ShaderParams = parameters.ShaderParams;
            paramsEnt.SetAttributesFunc = SetMatrixAndColorForHiddenLinesAttributes;
            paramsEnt.UseMaterial = HiddenLines.ColorMethod == hiddenLinesColorMethodType.Material;

            // Lights are saved and switched off only for Material backfaces without hidden-lines
            // lighting, the same condition checked again before the transparency step.
            bool[] lightsStatus = null;
            if (Backface.ColorMethod == backfaceColorMethodType.Material && HiddenLinesConfig.Lighting == false)
            {
                BeginBackfaceLighting(parameters.ShaderParams, ref lightsStatus);
            }

            //Draw normally unselected and unparent-selected entities:
            {
                // Same swap-and-restore handling as in DrawSceneEntities: the full list and
                // ForceGray are kept so the simplified draw can put them back.
                IList<Entity> full = paramsEnt.entList;
                bool oldForceGray = paramsEnt.DrawParams.ForceGray;
                if (SimplifyOnFastZPR(parameters) && solidEnts != null)
                {
                    if (HasBlockParents())
                        paramsEnt.DrawParams.ForceGray = true;
                    paramsEnt.entList = solidEnts;
                    PreRemoveJitteringForFastZPR(parameters, false);
                    DrawHiddenLinesPass(paramsEnt);
                    PostRemoveJitteringForFastZPR(parameters.RenderContext);
                    paramsEnt.entList = full;
                    if (HasBlockParents())
                    {
                        paramsEnt.DrawParams.ForceGray = oldForceGray;
                        paramsEnt.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
                    }
                    else
                    {
                        paramsEnt.entList = new List<Entity>();
                    }
                }
                DrawHiddenLinesPass(paramsEnt);
                paramsEnt.entList = full;
                // Depth-only drawing stops after the opaque hidden-lines pass; transparency,
                // selection propagation and dashed lines are skipped.
                if (!this.rc.IsDrawingForDepth)
                {
                    if (NeedsTransparencyPass(paramsEnt))
                    {
                        if (glControl.isHardwareAccelerated && Backface.ColorMethod != backfaceColorMethodType.SingleColor)
                            paramsEnt.drawFastTransparencyEntityCallBack = DrawHiddenLinesTransparentEntity;
                        else
                            paramsEnt.drawFastTransparencyEntityCallBack = DrawHiddenLinesTransparentEntityRestore;

                        // restore lighting
                        if (Backface.ColorMethod == backfaceColorMethodType.Material && HiddenLinesConfig.Lighting == false)
                        {
                            // For transparency, Material backfaces switch to lit flat or material
                            // colors and the Standard shader. This replaces the unlit callbacks
                            // used for the opaque pass.
                            rc.SetLighting(true);

                            if (HiddenLines.ColorMethod == hiddenLinesColorMethodType.Material)
                                SetMatrixAndColorForPolygons = ApplyMaterialColors;
                            else
                                SetMatrixAndColorForPolygons = ApplyFlatColor;

                            hiddenLinesPolygonShader = shaderType.Standard;

                            SetMatrixAndColorForHiddenLinesWire = ApplyFlatColor;
                        }

                        // The callbacks are reassigned because paramsEnt still holds the delegates
                        // chosen before the transparency branch changed the locals.
                        paramsEnt.SetMatrixAndColorForPolygons = SetMatrixAndColorForPolygons;
                        paramsEnt.SetMatrixAndColorForWire = SetMatrixAndColorForHiddenLinesWire;

                        // Same simplified solid-entity swap as the opaque pass, routed through
                        // DrawTransparentEntities with the hidden-lines step.
                        if (SimplifyOnFastZPR(parameters) && solidEnts != null)
                        {
                            if (HasBlockParents())
                                paramsEnt.DrawParams.ForceGray = true;
                            paramsEnt.entList = solidEnts;
                            PreRemoveJitteringForFastZPR(parameters, true);
                            DrawTransparentEntities(paramsEnt, DrawEntitiesHiddenLinesStep);
                            PostRemoveJitteringForFastZPR(parameters.RenderContext);
                            paramsEnt.entList = full;
                            if (HasBlockParents())
                            {
                                paramsEnt.DrawParams.ForceGray = oldForceGray;
                                paramsEnt.entList = new List<Entity>(Blocks[Parents.Peek().BlockName].Entities);
                            }
                            else
                            {
                                paramsEnt.entList = new List<Entity>();
                            }
                        }

                        DrawTransparentEntities(paramsEnt, DrawEntitiesHiddenLinesStep);
                        paramsEnt.entList = full;
                    }
                    parameters.selectionFound |= paramsEnt.selectionFound;

                    // With AccurateTransparency, the transparent scene is drawn as a whole unless
                    // the color method is SingleColor, with lighting re-enabled under the same
                    // condition as the polygon shader.
                    if (AccurateTransparency && HiddenLinesConfig.ColorMethod != hiddenLinesColorMethodType.SingleColor)
                    {
                        if (HiddenLinesConfig.Lighting || Backface.ColorMethod == backfaceColorMethodType.Material)
                        {
                            rc.SetLighting(true);
                        }

                        DrawTransparentScene(parameters, paramsEnt.DrawParams.SelectionColor);
                    }

                    //Dashed hidden lines:
                    if (HiddenLinesConfig.DashedHiddenLines)
                    {
                        // Without AccurateTransparency, entities are first redrawn depth-only with
                        // opaque blending so that the dash tests below compare against their
                        // depth; blending returns to AlphaBlend afterward.
                        if (AccurateTransparency == false)
                        {
                            rc.SetState(blendStateType.Opaque);
                            paramsEnt.drawFastTransparencyEntityCallBack = DrawHiddenLinesTransparentEntityRestore;
                            paramsEnt.DrawParams.LineWeightFactor = parameters.LineWeightFactor;
                            paramsEnt.DrawParams.SelectionLineWeightScaleFactor = Selection.LineWeightScaleFactor;
                            paramsEnt.drawZBufferOnly = true;
                            paramsEnt.SetMatrixAndColorForPolygons = SetMatrixAndColorForPolygons;
                            paramsEnt.SetMatrixAndColorForWire = SetMatrixAndColorForHiddenLinesWire;
                            DrawEntitiesHiddenLinesStep(paramsEnt);
                            rc.SetState(blendStateType.AlphaBlend);
                        }

                        rc.SetLighting(false);
                        rc.SetState(depthStencilStateType.HiddenLinesDash);

                        //Gather information if we should rely on things set up by code responsible for regular silhouettes, some cutoffs may be bypassed if so, for performance boost.
                        bool hasCandidates = ShouldDrawSilhouetteEdges(displaySettings, parameters.Simplify);

                        // The dashed draw runs in two steps. Entities and optional dynamic
                        // silhouettes are drawn stippled under HiddenLinesDash, then drawn again
                        // unstippled under HiddenLinesDashOnlyZ with the flag false.
                        rc.SetLineStipple(3, HiddenLinesConfig.DashedHiddenLinesPattern, parameters.Viewport.Camera);
                        rc.EnableLineStipple(true);
                        DrawEntities(parameters, displaySettings, true);
                        if (hasCandidates)
                        {
                            // Dynamic silhouettes are added only when hasCandidates holds and no
                            // simplified drawing is active.
                            if (!SimplifyOnFastZPR(parameters)) DrawDynamicSilhouettes(parameters, displaySettings, true);
                        }
                        rc.EnableLineStipple(false);
                        rc.SetState(depthStencilStateType.HiddenLinesDashOnlyZ);
                        DrawEntities(parameters, displaySettings, false);
                        if (hasCandidates)
                        {
                            if (!SimplifyOnFastZPR(parameters))
                            {
                                // The silhouette depth pass uses back-face culling without polygon
                                // offset.
                                rc.SetState(rasterizerStateType.CCW_PolygonFill_CullFaceBack_NoPolygonOffset, false);
                                DrawDynamicSilhouettes(parameters, displaySettings, false);
                            }
                        }
                        rc.EnableLineStipple(false);
                        rc.SetState(depthStencilStateType.HiddenLines);
                    }
                }
            }

            // The saved lights are restored before the rasterizer returns to back-face culling
            // without polygon offset for the passes that follow.
            if (lightsStatus != null)
                RestoreLightStates(parameters.ShaderParams, lightsStatus);
            rc.SetState(rasterizerStateType.CCW_PolygonFill_CullFaceBack_NoPolygonOffset, false);
        }

        /// <summary>
        /// Returns false for None and ImageBased modes. Any other mode needs either no
        /// simplification or OutlineBased. Example: OutlineBased with isSimplify true returns true,
        /// while another mode with isSimplify true returns false.
        /// </summary>
        private bool ShouldDrawSilhouetteEdges(DisplayModeSettings displaySettings, bool isSimplify)
        {
            bool notNull = displaySettings.SilhouettesDrawingMode != silhouettesDrawingType.None;
            if (notNull)
            {
                bool notImageBased = displaySettings.SilhouettesDrawingMode != silhouettesDrawingType.ImageBased;
                if (notImageBased)
                {
                    bool simplifyCondition = isSimplify == false;
                    bool isOutlineBased = displaySettings.SilhouettesDrawingMode == silhouettesDrawingType.OutlineBased;

                    bool hasCandidates = simplifyCondition || isOutlineBased;

                    return hasCandidates;
                }
            }

            return false;
        }

        /// <summary>
        /// Computes, for the given viewport, whether each entity is visible and inside the frustum of the viewport camera.
        /// </summary>
        /// <remarks>This function doesn't have a virtual equivalent.</remarks>
        internal void ComputeEntitiesVisibility(ComputeEntitiesVisibilityParams parameters, bool adjustPickingRange, BlockKeyedCollection blocks, bool forceVisibility, bool fromSelection)
        {
            // The frustum comes from the camera of the viewport at viewportIndex;
            // adjustPickingRange is passed to GetFrustumCamera.
            FrustumParams frustumParams = new FrustumParams(Viewports2[parameters.viewportIndex].GetFrustumCamera(adjustPickingRange), this, blocks);
            ComputeEntitiesVisibility(parameters, frustumParams, forceVisibility, fromSelection);
        }

        /// <summary>
        /// Computes whether each entity is visible and inside the frustum. When forced and hidden entities are present,
        /// only the frustum test is applied.
        /// </summary>
        /// <remarks>This function doesn't have a virtual equivalent.</remarks>
        internal void ComputeEntitiesVisibility(ComputeEntitiesVisibilityParams parameters, FrustumParams frustumParams, bool forceVisibility, bool fromSelection)
        {
            // When UpdateFrustumCulling returns false, no entity flag is changed.
            if (!UpdateFrustumCulling(parameters, frustumParams)) return;

            // When visibility is forced or comes from selection, and hidden entities exist, layer
            // visibility is ignored and only the frustum test decides.
            if ((forceVisibility || fromSelection) && HiddenEntities != null)
            {
                UpdateFrustumVisibility(parameters, frustumParams);
                return;
            }

            int numOfEntities = parameters.entities.Count;

            Entity ent;
            for (int i = 0; i < numOfEntities; i++)
            {
                ent = parameters.entities[i];
                // An entity counts only if it is visible on its layer in this viewport, and then
                // passes when animating, when there is no frustum, or when it lies inside the
                // frustum. Example: while animating, only layer visibility matters.
                ent.visibleAndInFrustum = ent.IsVisible(parameters.viewportIndex, Layers) && (parameters.animating || frustumParams.Frustum == null || ent.IsInFrustum(frustumParams));
            }
        }

        /// <summary>
        /// This function ignores the entities visibility and marks as visibleAndInFrustum the entities inside the frustum, or all of them when there is no frustum.
        /// </summary>
        /// <remarks>This function doesn't have a virtual equivalent.</remarks>
        private void UpdateFrustumVisibility(ComputeEntitiesVisibilityParams parameters, FrustumParams frustumParams)
        {
            // With no frustum, every entity is marked visible.
            if (frustumParams.Frustum != null)
            {
                foreach (Entity ii in parameters.entities)
                    ii.visibleAndInFrustum = ii.IsInFrustum(frustumParams);
            }
            else
            {
                foreach (Entity ii in parameters.entities)
                    ii.visibleAndInFrustum = true;
            }
        }

        /// <summary>
        /// This method has been added for the support of Block Reference which have been disabled from viewport culling
        /// </summary>
        /// <param name="entity"></param>
        private void MarkBlockReferenceEntitiesVisible(Entity entity)
        {
            // Only a BlockReference that is itself visibleAndInFrustum is expanded. Every entity
            // returned by GetEntities is marked visible with no frustum test of its own, and other
            // entity types are left unchanged.
            if (entity.visibleAndInFrustum)
            {
                if (entity is BlockReference blockReference)
                {
                    foreach (Entity e in blockReference.GetEntities(Blocks, null))
                    {
                        e.visibleAndInFrustum = true;
                    }
                }
            }
        }
    }
}
