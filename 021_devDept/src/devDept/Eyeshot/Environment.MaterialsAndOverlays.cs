/*
 * Works out each entity's display attributes (color, diffuse color, material, line pattern, line
 * weight) from its own settings, its parent or its layer. It then sets the render context's
 * lighting, material and shader parameters for polygon and wire natures. DrawScene3 runs the
 * interface pass after the scene in a fixed order: viewport widgets, the viewport overlay, overlay
 * elements and the magnifier, the stencil state, and finally a background blend. Helpers draw
 * temporary entities, digit strips from texture mosaics, vertex indices, border bitmaps and a
 * locked-state overlay with axis guides. Most render-state changes are bracketed by Push/Pop pairs
 * or explicit resets so that later drawing finds the earlier state.
 */
using devDept.Eyeshot.Triangulation;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using devDept.Eyeshot.Entities;
using devDept.Diagnostic;

namespace devDept.Eyeshot
{
    public abstract partial class Environment : EnvironmentBase
    {
        private void ApplySelectionColors(ShaderParameters lightingParams, DrawParams rParams, entityNatureType natureType, Color entityColor, Material entityMaterial, bool isPickListEntity, Color selectionColor, bool hasWireframeForInside)
        {
            SetCameraSelection(rParams.Viewport.Camera, isPickListEntity);
            // Pick-list entities keep their own alpha but take the selection color's RGB. For
            // example, entity alpha 128 with a red selection color gives a half-transparent red
            // wire. Other entities use their own color unchanged.
            var wColor = isPickListEntity ? Color.FromArgb(entityColor.A, selectionColor) : entityColor;
            renderContext.SetColorWireframe(wColor, false);
            // On highlighted entities the wireframe (when drawn only for inside), shall use the entity color as inside color, not the inverted one
            if (isPickListEntity && hasWireframeForInside)
            {
                rParams.InsideColor = entityColor;
                // Both inside colors are set together: the plain entity color and the tinted
                // selection color from the line above.
                rParams.InsideSelectionColor = wColor;
                rParams.ColorMode = colorType.Wireframe;
            }
        }

        internal static void SetEntityLighting(RenderContextBase renderContext, entityNatureType natureType, Color entityColor, bool useLighting, BackfaceSettings backfaceSettings)
        {
            // Environment mapping and texturing are closed first, so a map or texture bound for an
            // earlier entity is not applied to this one.
            renderContext.CloseEnvironment();
            renderContext.CloseTexture(false);
            switch (natureType)
            {
                case entityNatureType.Polygon:
                case entityNatureType.RichPolygon:
                {
                    // Polygon natures get lighting, with a diffuse color and a backface color
                    // derived through ResolveBackfaceColor.
                    renderContext.SetLighting(true);
                    var backfaceColor = ResolveBackfaceColor(entityColor, backfaceSettings, useLighting);
                    renderContext.SetColorDiffuse(entityColor, backfaceColor, false);
                    return;
                }

                default:
                {
                    // Only natures that sort before Polygon in the enum get unlit wire color.
                    // Natures after RichPolygon fall through here without any lighting or color
                    // change beyond the closes above.
                    if (natureType < entityNatureType.Polygon)
                    {
                        renderContext.SetLighting(false);
                        renderContext.SetColorWireframe(entityColor, false);
                    }
                    return;
                }
            }
        }

        internal static Color ResolveBackfaceColor(Color backColor, BackfaceSettings backfaceSettings, bool useLighting)
        {
            // The color is replaced only when lighting is off and the backface method is
            // SingleColor; otherwise it is returned unchanged. A translucent input keeps its
            // alpha: alpha 100 gives FromArgb(100, settings color). An opaque input takes the
            // settings color as is, including that color's own alpha.
            if (!useLighting && backfaceSettings.ColorMethod == backfaceColorMethodType.SingleColor)
                backColor = backColor.A < 255 ? Color.FromArgb(backColor.A, backfaceSettings.Color) : backfaceSettings.Color;
            return backColor;
        }

        internal static Color ResolveDimensionTextColor(Dimension dim, Stack<BlockReference> parentStack, LayerKeyedCollection layers, Environment myEnvironment)
        {
            // The dimension's own color is resolved through its ColorMethod, the parent stack and
            // the default color. It is returned for any text color method other than byEntity and
            // byLayer.
            var parentColor = ResolveEntityColor(dim, parentStack, layers, myEnvironment);

            switch (dim.TextColorMethod)
            {
                case colorMethodType.byEntity: return dim.TextColor;
                case colorMethodType.byLayer: return layers[dim.LayerName].Color;
                default: return parentColor;
            }
        }

        private static Color ResolveEntityColor(Entity entity, Stack<BlockReference> parentStack, LayerKeyedCollection layers, Environment myEnvironment)
        {
            // The layer color is the starting value and stays the result for byLayer and any
            // method not handled below.
            var color = layers[entity.LayerName].Color;

            switch (entity.ColorMethod)
            {
                case colorMethodType.byEntity:
                    color = entity.Color;
                    break;
                case colorMethodType.byParent:
                    if (parentStack != null && parentStack.Count > 0)
                    {
                        // The top block reference is popped, its color is resolved against the
                        // rest of the stack, and it is pushed back, so the caller's stack ends
                        // unchanged. Example: an entity set to byParent inside reference A
                        // (byParent), which sits inside B (byEntity red), pops A, then B, gets
                        // red, and restores B and then A.
                        var popped = parentStack.Pop();
                        color = ResolveEntityColor(popped, parentStack, layers, myEnvironment);
                        parentStack.Push(popped);
                    }
                    else
                        if (myEnvironment != null)
                            color = myEnvironment.GetDefaultColor();
                    
                    break;
            }

            return color;
        }

        internal static Color ResolveEntityColorWithParent(Entity entity, Entity parent, LayerKeyedCollection layers, Environment myEnvironment)
        {
            var color = layers[entity.LayerName].Color;

            switch (entity.ColorMethod)
            {
                case colorMethodType.byEntity:
                    color = entity.Color;
                    break;
                case colorMethodType.byParent:
                    // Only one level is followed: the parent is resolved with a null parent and a
                    // null environment. A parent that is itself byParent therefore ends on its own
                    // layer color, not on the default color.
                    if (parent != null)
                        color = ResolveEntityColorWithParent(parent, null, layers, null);
                    else
                        if (myEnvironment != null)
                            color = myEnvironment.GetDefaultColor();
                    break;
            }

            return color;
        }

        internal static Color ResolveEntityDiffuseColor(Entity entity, Entity parent, LayerKeyedCollection layers, MaterialKeyedCollection materials)
        {
            switch (entity.ColorMethod)
            {
                case colorMethodType.byEntity:
                    // A byEntity entity with a material name takes that material's diffuse color,
                    // otherwise its own Color.
                    if (string.IsNullOrEmpty(entity.MaterialName))
                        return entity.Color;
                    else
                        return materials.rdz(entity.MaterialName).Diffuse;
                case colorMethodType.byParent:
                    // The parent is resolved with a null parent, so a byParent parent falls back
                    // to its layer's diffuse color. Without a parent, the entity's own layer is
                    // used.
                    if (parent != null)
                        return ResolveEntityDiffuseColor(parent, null, layers, materials);
                    else
                        return ResolveLayerDiffuseColor(layers.rdz(entity.LayerName), materials);
                default:
                    // byLayer and any other method use the layer's diffuse color, as
                    // ResolveLayerDiffuseColor gives it.
                    return ResolveLayerDiffuseColor(layers.rdz(entity.LayerName), materials);
            }
        }

        internal static Material ResolveEntityMaterial(Entity entity, Entity parent, LayerKeyedCollection layers, MaterialKeyedCollection materials)
        {
            switch (entity.ColorMethod)
            {
                case colorMethodType.byEntity:
                    // A null result means the applicable material name (the entity's for byEntity,
                    // the layer's otherwise) is null or empty.
                    if (string.IsNullOrEmpty(entity.MaterialName))
                        return null;
                    else
                        return materials[entity.MaterialName];

                case colorMethodType.byParent:
                    // The parent is resolved one level only, exactly as in
                    // ResolveEntityDiffuseColor, so the material and the diffuse color follow the
                    // same branch.
                    if (parent != null)
                        return ResolveEntityMaterial(parent, null, layers, materials);
                    else
                    {
                        var layerMaterial = layers.rdz(entity.LayerName);

                        if (string.IsNullOrEmpty(layerMaterial.MaterialName))
                            return null;
                        else
                            return materials[layerMaterial.MaterialName];
                    }

                default:
                    var layerMaterial2 = layers.rdz(entity.LayerName);

                    if (string.IsNullOrEmpty(layerMaterial2.MaterialName))
                        return null;
                    else
                        return materials[layerMaterial2.MaterialName];
            }
        }

        internal static Color ResolveEntityDiffuseColorWithMaterial(Entity entity, Entity parent, LayerKeyedCollection layers, Material material)
        {
            // Builds a one-item collection so the diffuse lookup finds the given material by name;
            // when no material is given the collection stays empty.
            var pMaterials = new MaterialKeyedCollection();
            if (material != null)
                pMaterials.Add(material);
            // The layers collection is still consulted for the byParent case without a parent and
            // for the layer branches, so only material-name lookups are limited to the given
            // material.
            return ResolveEntityDiffuseColor(entity, parent, layers, pMaterials);
        }

        private static Color ResolveLayerDiffuseColor(Layer layer, MaterialKeyedCollection materials)
        {
            // A layer with no material name uses its plain color; otherwise the diffuse color of
            // the named material is used.
            if (string.IsNullOrEmpty(layer.MaterialName))
                return layer.Color;
            else
                return materials[layer.MaterialName].Diffuse;
        }

        /// <summary>
        /// Gets the pattern line to be used for the entity.
        /// </summary>
        /// <returns>null if entity is not ICurve or if all names are null or empty.</returns>
        public static LinePattern GetEntityPattern(Entity ent, LineTypeKeyedCollection lineTypes, string parentTypeName, LayerKeyedCollection layers)
        {
            var c = ent as ICurve;
            // Entities that are not ICurve get no pattern, before any layer or line-type lookup.
            if (c == null)
                return null;

            // The layer's line type is the default, kept for byLayer and unhandled methods.
            var typeName = layers[ent.LayerName].LineTypeName;

            switch (ent.LineTypeMethod)
            {
                case colorMethodType.byEntity:
                    // Unlike color, a byEntity entity whose line-type name is empty falls back to
                    // the layer's line type.
                    if (!string.IsNullOrEmpty(ent.LineTypeName))
                        typeName = ent.LineTypeName;
                    break;
                case colorMethodType.byParent:
                    // The parent name is taken as given. A null or empty parent name makes the
                    // method return null, even if the layer has a line type.
                    typeName = parentTypeName;
                    break;
            }

            // A null or empty name means no pattern, so the lineTypes lookup is skipped.
            if (string.IsNullOrEmpty(typeName))
                return null;

            return lineTypes[typeName];
        }

        protected static Single GetEntityLineWeight(Entity ent, Entity parent, LayerKeyedCollection layers)
        {
            // The layer weight is the default; byParent without a parent keeps it, since no
            // environment default exists for weights.
            var lineWeight = layers[ent.LayerName].LineWeight;

            switch (ent.LineWeightMethod)
            {
                case colorMethodType.byEntity:
                    lineWeight = ent.LineWeight;
                    break;
                case colorMethodType.byParent:
                    if (parent != null)
                        lineWeight = GetEntityLineWeight(parent, null, layers);
                    break;
            }

            return lineWeight;
        }

        internal static void ApplyPolygonMaterial(RenderContextBase renderContext, entityNatureType natureType, Material entityMaterial, bool useLighting, RenderParams rParams)
        {
            // Only Polygon and RichPolygon natures change state here; every other nature leaves
            // the render context untouched.
            if (natureType == entityNatureType.Polygon ||
                natureType == entityNatureType.RichPolygon)
            {
                renderContext.SetLighting(true);
                ApplyMaterialShaderParams(renderContext, entityMaterial, useLighting, rParams);
            }
        }

        internal static void ApplyMaterialShaderParams(RenderContextBase renderContext, Material entityMaterial, bool useLighting, RenderParams rParams)
        {
            // entityMaterial must be non-null here, since it is dereferenced below and in
            // SetMaterialForContext. The returned flag is what marks a bound 2D texture for the
            // shader.
            bool hasTexture2D = SetMaterialForContext(renderContext, entityMaterial, useLighting, rParams);
            // Shader flags are set only when shader parameters exist. They are filled before
            // ApplyEnvironmentMapping passes the same ShaderParams to SetEnvironment.
            if (rParams.ShaderParams != null)
            {
                rParams.ShaderParams.Lighting = true;
                rParams.ShaderParams.Texture2D = hasTexture2D;
                rParams.ShaderParams.AlphaMap = entityMaterial.AlphaMap != null;
                rParams.ShaderParams.TextureOverExposure = entityMaterial.TextureImageOverExposure;
            }
            ApplyEnvironmentMapping(entityMaterial, rParams);
        }

        internal static void ApplyEnvironmentMapping(Material entityMaterial, RenderParams rParams)
        {
            // Nothing happens unless the high-quality render data enables environment mapping.
            if (rParams.hqrData.EnvironmentMapping)
                rParams.RenderContext.SetEnvironment(rParams.hqrData.EnvironmentMap, entityMaterial, rParams.ShaderParams);
        }

        internal static bool SetMaterialForContext(RenderContextBase renderContext, Material entityMaterial, bool useLighting, DrawParams rParams)
        {
            // The backface color comes from the material's diffuse color through the viewport's
            // backface settings. The boolean from SetMaterial is returned to
            // ApplyMaterialShaderParams as its texture flag.
            return renderContext.SetMaterial(entityMaterial, ResolveBackfaceColor(entityMaterial.Diffuse, rParams.Viewport.uoe.Backface, useLighting), useLighting);
        }

        /// <summary>
        /// Multi-step drawing of the scene.
        /// </summary>
        internal void DrawScene3(DrawSceneParams data)
        {
            #region STEP 1: viewport dependent elements (icons, navigation cube, overlay texture, selection box, stats)
            var viewport = data.Viewport;
            // Without a viewport nothing is drawn and no state is changed.
            if (viewport == null)
                return;
            // Shader parameters are created lazily and only when shaders are supported. Otherwise
            // they stay null, and the steps that check ShaderParams skip their shader work.
            if (data.ShaderParams == null)
                if (renderContext.ShadersSupported)
                    data.ShaderParams = CreateShaderParams(data);

            // Focus gates the manipulator, the view cube, the selection box, the stats images and
            // the toolbars below.
            var hasFocus = data.IsCurrentViewport();
            viewport.uqr(true, hasFocus, 0, 0.001f);

            // Widgets start from a known state: line size 1 and antialiased lines, with both cull
            // flags set in the rasterizer state.
            data.RenderContext.SetLineSize(1, false, false);
            data.RenderContext.SetState(rasterizerStateType.AntialiasedLineRasterization | rasterizerStateType.CullClockwise | rasterizerStateType.CullCounterClockwise);
            // While a zoom rectangle is active, the manipulator and the view cube are skipped
            // unless DrawAllUIElements asks for them.
            var zoomWindow = !data.ZoomRect.IsEmpty;

            #region OriginSymbol and Manipulator

            if ((viewport.OriginSymbols != null) || Manipulator.Visible || pop.AddedItems.Count > 0)
            {
                // The centered camera is set up once before origin symbols and the manipulator are
                // drawn.
                SetupCamera(viewport, false, data.ZoomRect, CameraEyePosType.Center, true);
                RenderSelectedItems(viewport);

                foreach (var os in viewport.OriginSymbols)
                {
                    if (os.Visible)
                    {
                        // The eye position is reset to Center before each symbol's draw.
                        data.CameraEyePos = CameraEyePosType.Center;
                        os.DrawInternal(data);
                    }
                }

                if (Manipulator.Visible)
                {
                    if (!zoomWindow || data.DrawAllUIElements)
                    {
                        if (Manipulator.__n775e9145ade785966631dbee(hasFocus, this.hasFocus))
                        {
                            // The manipulator gets fresh shader parameters; these replace
                            // data.ShaderParams for every later step of this call.
                            data.ShaderParams = CreateShaderParams(data);
                            DrawStereoPasses(new DrawSceneDelegate(Manipulator.DrawWithPreview), data);
                        }
                    }
                }
            }

            #endregion

            #region Navigation cube

            if ((viewport.ViewCubeIcon != null) && (viewport.ViewCubeIcon.Visible))
            {
                // The view cube needs to be non-null and visible, to pass its focus test, and to
                // be outside a zoom window unless all elements are drawn.
                if (viewport.ViewCubeIcon.__n775e9145ade785966631dbee(hasFocus, this.hasFocus))
                {
                    if (!zoomWindow || data.DrawAllUIElements)
                    {
                        viewport.uqr(true, hasFocus, 0, 0.001f);
                        viewport.ViewCubeIcon.DrawInternal(data);
                    }
                }
            }

            #endregion

            #region Home zoom symbol

            if (viewport.uph != null &&
                viewport.uph.Visible)
            {
                viewport.uqr(true, hasFocus, 0, 0.001f);
                viewport.uph.DrawInternal(data);
            }

            #endregion

            viewport.uqn(GetHeight(), data.ZoomRect);

            #region Overlay texture

            // The overlay texture is drawn only on the active viewport, while rotating with the
            // mouse moving or when shortcuts are enabled. The texture is created once and then
            // reused.
            if (viewport == GetActiveViewport())
            {
                if (currentAction == actionType.Rotate && Moving ||
                    isShortcutsEnabled)
                {
                    if (selectionTexture == null)
                        CreateOverlayTexture();

                    viewport.uvw(renderContext, data.ShaderParams, selectionTexture);
                }
            }

            #endregion

            #region Selection box

            // The selection box is drawn as unlit 2D geometry with depth testing off, so scene
            // depth does not hide it.
            renderContext.SetLighting(false);
            renderContext.SetShader(shaderType.NoLights, null, false);
            renderContext.SetState(depthStencilStateType.DepthTestOff);

            // The box is drawn only when picking is enabled and this viewport has focus.
            if (isPickEnabled && hasFocus)
                viewport.utp(renderContext, viewport, SelectionBoxColors, viewport.Size.Height, currentAction, lastMousePoint, mouseDownPoint);

            renderContext.SetState(depthStencilStateType.DepthTestOff);

            #endregion

            #region stats / fps

            renderContext.SetShader(shaderType.Texture2DNoLights, null, false);

            // Stats appear only in the transparent pass and on the focused viewport. The
            // diagnostic image wins when diagnostic info is displayed and either tracing or
            // backbuffer capture is on; the fps image is drawn only when isFitToViewport is set.
            if (data.DrawTransparent)
            {
                if (hasFocus)
                {
                    if (Logger.Instance.DisplayDiagnosticInfo &&
                        (Logger.Instance.TraceLevel != TraceLevel.Off || Logger.Instance.CaptureBackbufferImages))
                        DrawSecondaryPreviewImage(data);
                    else if (isFitToViewport)
                        DrawPreviewImage(data);
                }
            }

            // The shader is reset before the viewport overlay draws, so the overlay does not
            // inherit the texture shader.
            renderContext.SetShader(shaderType.None, null, false);
            #endregion

            #endregion

            #region STEP 2: Viewport overlay
            viewport.DrawOverlay(data);
            #endregion

            #region STEP 3: Overlay elements and magnifying glass
            DrawOverlayElements(data, hasFocus);
            MagnifyingGlass.sbe(this, data);
            #endregion

            #region STEP 4: Stencil test
            // With more than one viewport, the depth+stencil test state is set before the final
            // step.
            if (HasMultipleViewports())
                renderContext.SetState(depthStencilStateType.DepthTestOnStencilTest);
            #endregion

            #region STEP 5: Blend with black
            if (UsesNativeRenderer())
            {
                // On a light background the native renderer blends a black quad over the whole
                // viewport. The blend state is pushed and popped around it, and the depth test is
                // set back to On whether or not the quad was drawn.
                if (!data.HasDarkBackground())
                {
                    renderContext.PushBlendState();
                    renderContext.SetState(blendStateType.BlendBackground);
                    renderContext.SetShader(shaderType.NoLights, null, false);
                    renderContext.SetState(depthStencilStateType.DepthTestOff);
                    renderContext.SetColorWireframe(Color.Black, false);
                    renderContext.DrawQuad(new RectangleF(0, 0, viewport.Size.Width, viewport.Size.Height));
                    renderContext.PopBlendState();
                }
                renderContext.SetState(depthStencilStateType.DepthTestOn);
            }
            #endregion
        }

        private void CreateOverlayTexture()
        {
            // Nearest filtering for both minification and magnification keeps the bitmap's texels
            // crisp instead of blurred.
            selectionTexture = renderContext.CreateTexture2D(ImageResources3.GetBitmap03(), textureFilteringFunctionType.Nearest, textureFilteringFunctionType.Nearest, true, false, true, true);
        }

        private void DrawPreviewImage(DrawSceneParams data)
        {
            // Without the mosaic, a warning is logged and nothing is drawn.
            if (primaryMosaic == null)
            {
                Logger.Instance.Warn(InstanceId, StringResolver.Lookup(965888636), null, new object[0]);
                return;
            }

            const float OutOffset = 10;
            var winSize = data.Viewport.Size;
            // The anchor is 10 px from the left edge and 10 px below the viewport height.
            // AlignTextPosition converts it, using the first tile's size and top-left alignment,
            // into the actual drawing position.
            var lLocation = new PointF(OutOffset, winSize.Height - 10);
            AlignTextPosition(renderContext, lLocation.X, lLocation.Y, (int)primaryMosaic.imagesSize[0].Width, (int)primaryMosaic.imagesSize[0].Height, ContentAlignment.TopLeft, out float x, out float y);
            lLocation = new PointF(x, y);

            // XOR texturing is on only for the mosaic draw and is turned off right after.
            renderContext.EnableXORForTexture(true, data.ShaderParams);

            // Tile 0 leads, then each value from Entity.oqy for the fps shifted by 2, then tile 1
            // closes. For example, values 5 and 7 give indices 0, 7, 9, 1.
            var indices = new List<int>(12);
            indices.Add(0);
            const int digitOffset = 2;
            int[] digits = Entity.oqy((int)fps);
            for (int j = 0; j < digits.Length; j++)
            {
                digits[j] += digitOffset;
            }
            indices.AddRange(digits);
            indices.Add(digitOffset - 1);

            // The location is passed by reference, so Draw may move it as tiles are placed.
            primaryMosaic.Draw(renderContext, indices.ToArray(), ref lLocation, false);

            renderContext.EnableXORForTexture(false, data.ShaderParams);
        }

        private void DrawSecondaryPreviewImage(DrawSceneParams data)
        {
            // Without the mosaic, a warning is logged and nothing is drawn.
            if (secondaryMosaic == null)
            {
                Logger.Instance.Warn(InstanceId, StringResolver.Lookup(965888592), null, new object[0]);
                return;
            }

            const float OutOffset = 10;
            var winSize = data.Viewport.Size;
            var lLocation = new PointF(OutOffset, winSize.Height - 10);
            AlignTextPosition(renderContext, lLocation.X, lLocation.Y, (int)secondaryMosaic.imagesSize[0].Width, (int)secondaryMosaic.imagesSize[0].Height, ContentAlignment.TopLeft, out float x, out float y);
            lLocation = new PointF(x, y);
            
            renderContext.EnableXORForTexture(true, data.ShaderParams);

            // Per-frame constants are refreshed before the mosaic draw.
            renderContext.UpdateConstantBufferPerFrame(data.ShaderParams);

            // Tiles 0, 1 and 2 lead, then each value from Entity.oqy for the active viewport index
            // shifted by 3, with no closing tile. For example, a single value 1 gives indices 0,
            // 1, 2, 4.
            var indices = new List<int>(2);
            indices.Add(0);
            indices.Add(1);
            indices.Add(2);
            const int digitOffset = 3;
            int[] digits = Entity.oqy(GetActiveViewportIndex());
            for (int i = 0; i < digits.Length; i++)
            {
                digits[i] += digitOffset;
            }
            indices.AddRange(digits);

            secondaryMosaic.Draw(renderContext, indices.ToArray(), ref lLocation, false);

            renderContext.EnableXORForTexture(false, data.ShaderParams);
        }

        internal bool IsExcludedElement(IUserInterfaceElement element, object parent)
        {
            // Null elements, any Viewport, and an element that is the same reference as its parent
            // are excluded.
            return element == null || element is Viewport || parent == element;
        }

        internal virtual void DrawTempEntities(DrawSceneParams mySceneParams)
        {
            Viewport viewport = mySceneParams.Viewport;
            viewport.uqr(true, true, 0, 0.001f);

            // Wire color, line width and point size are saved. Width and size are restored after
            // each entity and the color after the loop; blend state is pushed here and popped at
            // the end.
            Color current = mySceneParams.RenderContext.CurrentWireColor;
            float lineWidth = mySceneParams.RenderContext.CurrentLineWidth;
            float pointSize = mySceneParams.RenderContext.CurrentPointSize;
            mySceneParams.RenderContext.PushBlendState();
            mySceneParams.RenderContext.SetState(blendStateType.Blend);

            // The arrays are indexed by entity: meshes for faces and text, vertex arrays per mesh
            // or per polyline, and a flag for the triangulated kinds.
            Mesh[][] meshesF = new Mesh[TempEntities.Count][];
            Point3D[][][] vertices = new Point3D[TempEntities.Count][][];
            bool[] triangularOrLinear = new bool[TempEntities.Count];

            for (int n = 0; n < TempEntities.Count; n++)
            {
                Entity ent = TempEntities[n];

                mySceneParams.RenderContext.SetColorWireframe(ent.Color, false);
                triangularOrLinear[n] = false;

                // Faces, dimensions and text are marked triangulated. Curves become a single
                // polyline of their Vertices, and any other entity kind is skipped with no
                // drawing.
                if (ent is IFace)
                {
                    triangularOrLinear[n] = true;
                    meshesF[n] = ((IFace)ent).GetPolygonMeshes();
                    vertices[n] = new Point3D[meshesF[n].Length][];
                }
                else if (ent is Dimension)
                {
                    triangularOrLinear[n] = true;
                    Dimension dim = (Dimension)ent;
                    Point3D[][] pts1 = dim.__n951f2cdd902270cd74b55109(0.01, this);
                    // One slot more than the arrays returned by the first call is allocated. The
                    // second call fills that last slot, which the edge branch later draws as a
                    // polyline.
                    vertices[n] = new Point3D[pts1.Length + 1][];

                    for (int i = 0; i < pts1.Length; i++)
                    {
                        vertices[n][i] = new Point3D[pts1[i].Length];
                        Array.Copy(pts1[i], vertices[n][i], pts1[i].Length);
                    }

                    dim.__naea2900eeac2cbdc7f975ac8(0.01, this, true, out vertices[n][pts1.Length], out _);
                }
                else if (ent is Text)
                {
                    triangularOrLinear[n] = true;
                    Text text = (Text)ent;
                    meshesF[n] = text.ConvertToMesh(mySceneParams.Env, true);
                    vertices[n] = new Point3D[meshesF[n].Length][];
                }
                else if (ent is ICurve)
                {
                    vertices[n] = new Point3D[1][] { ent.Vertices };
                }
                else
                    continue;

                if (meshesF[n] != null)
                {
                    for (int i = 0; i < meshesF[n].Length; i++)
                    {
                        var mesh = meshesF[n][i];

                        if (vertices[n] == null)
                            vertices[n][i] = new Point3D[mesh.Vertices.Length];

                        // The slot references the mesh's own vertex array rather than a copy, so
                        // drawing reads the mesh data directly.
                        vertices[n][i] = mesh.Vertices;
                    }
                }

                #region Display temp entities for IFace
                
                if (meshesF[n] != null)
                {
                    // Normals are computed only when missing. Each mesh is drawn planar using just
                    // its first normal.
                    for (int i = 0; i < meshesF[n].Length; i++)
                    {
                        Mesh mCurr = meshesF[n][i];
                        if (mCurr.Normals == null)
                            mCurr.UpdateNormals();

                        mySceneParams.RenderContext.DrawTrianglesPlanar(vertices[n][i], mCurr.Triangles, mCurr.Normals[0]);
                    }
                }
                else if (triangularOrLinear[n])
                {
                    // Dimensions have no meshes, so each of their vertex arrays, including the
                    // extra last one, is drawn as triangles.
                    for (int m = 0; m < vertices[n].GetLength(0); m++)
                    {
                        mySceneParams.RenderContext.DrawTriangles(vertices[n][m]);
                    }
                }

                #endregion

                #region Display temp entities for curved entities and collision/intersection points

                // Edges and curves use the entity's LineWeight as line size, restored from the
                // saved width after the entity.
                mySceneParams.RenderContext.SetLineSize(ent.LineWeight, true, false);

                if (triangularOrLinear[n])
                {
                    if (meshesF[n] != null)
                    {
                        for (int i = 0; i < meshesF[n].Length; i++)
                        {
                            var meshESource = meshesF[n][i];
                            // Mesh edges are computed when missing and drawn as lines between each
                            // edge's two vertex indices.
                            if (meshESource.Edges == null)
                                meshESource.ComputeEdges();

                            if (meshESource.Edges != null)
                            {
                                foreach (IndexLine indexLine in meshESource.Edges)
                                {
                                    mySceneParams.RenderContext.DrawLine(vertices[n][i][indexLine.V1], vertices[n][i][indexLine.V2]);
                                }
                            }
                        }
                    }
                    else
                    {
                        // For dimensions, only the last array (the one from the second call) is
                        // drawn as consecutive segments.
                        int m = vertices[n].GetLength(0) - 1;
                        for (int i = 0; i < vertices[n][m].Length - 1; i++)
                        {
                            mySceneParams.RenderContext.DrawLine(vertices[n][m][i], vertices[n][m][i + 1]);
                        }
                    }
                }
                else
                {
                    // A curve with exactly one vertex is drawn as a point sized by LineWeight.
                    // Direct3D draws it as a colored point through the Standard shader, with the
                    // shader pushed and popped around it.
                    if (vertices[n].GetLength(0) == 1 && vertices[n][0].Length == 1)
                    {
                        mySceneParams.RenderContext.SetPointSize(ent.LineWeight, false, false);
                        if (mySceneParams.RenderContext.IsDirect3D)
                        {
                            mySceneParams.RenderContext.PushShader();
                            mySceneParams.RenderContext.SetShader(shaderType.Standard, null, false);
                            mySceneParams.RenderContext.DrawPointsRGB(new PointRGB[] { new PointRGB(vertices[n][0][0].X, vertices[n][0][0].Y, vertices[n][0][0].Z, ent.Color) });
                            mySceneParams.RenderContext.PopShader();
                        }
                        else mySceneParams.RenderContext.DrawBufferedPoint(vertices[n][0][0]);
                    }
                    else
                    {
                        // Other curves are drawn as segments between consecutive vertices.
                        for (int m = 0; m < vertices[n].GetLength(0); m++)
                        {
                            for (int i = 0; i < vertices[n][0].Length - 1; i++)
                            {
                                mySceneParams.RenderContext.DrawLine(vertices[n][m][i], vertices[n][m][i + 1]);
                            }
                        }
                    }
                }

                mySceneParams.RenderContext.SetLineSize(lineWidth, true, false);
                mySceneParams.RenderContext.SetPointSize(pointSize, false, false);

                #endregion
            }

            mySceneParams.RenderContext.SetColorWireframe(current, false);
            mySceneParams.RenderContext.PopBlendState();
        }

        /// <summary>
        /// Empty by default; a derived class can override it to add its own overlay drawing.
        /// </summary>
        protected virtual void DrawOverlay(DrawSceneParams data) { }
        #region Environment -> 2D
        /// <summary>
        ///Converts a 3D point in a 2D point to be used in 2D entities Drawing.
        /// </summary>
        private Point2D ToPoint2D(Point3D a)
        {
            // Z is dropped, so points are projected onto the XY plane.
            return new Point2D(a.X, a.Y);
        }

        /// <summary>
        /// Converts an array of 3D points in an array of 2D points to be used in 2D entities Drawing.
        /// </summary>
        private Point2D[] ToPoint2DArray(Point3D[] a)
        {
            // The output has the same length as the input, with Z dropped per point. An empty
            // input gives an empty array.
            Point2D[] ptOut = new Point2D[a.Length];
            for (int i = 0; i < a.Length; i++)
            {
                ptOut[i] = new Point2D(a[i].X, a[i].Y);
            }
            return ptOut;
        }

        #endregion
        #region Stencil
        private void DrawStencilQuad(System.Drawing.Rectangle a)
        {
            // The quad is drawn with depth testing off, so it marks the stencil regardless of
            // depth. Then stencil comparison is enabled, so later drawing is tested against those
            // marks.
            renderContext.PrepareStencilForDrawing();
            renderContext.SetState(depthStencilStateType.DepthTestOff);
            renderContext.DrawQuad(a);
            renderContext.SetState(depthStencilStateType.DepthTestOnStencilTest);
            renderContext.EnableStencilCompare();
        }
        #endregion
                
        private void DrawLockedOverlay(DrawParams prm, int w, int h)
        {
            // By C# precedence this reads: (not loaded and entities not dirty) or (loaded and not
            // unlocked at design time).
            if (!isLoaded && !isEntitiesDirty || isLoaded && !IsUnlockedAtDesignTime)
            {
                renderContext.PushBlendState();

                // Blend and depth-stencil states are pushed and popped in reverse order around the
                // guides and frame marks.
                renderContext.PushDepthStencilState();
                renderContext.SetState(blendStateType.Blend);
                renderContext.SetState(depthStencilStateType.DepthTestOff);

                DrawAxisGuides(prm, w, h);
                DrawFrameMarks(w, h);

                renderContext.PopDepthStencilState();

                renderContext.PopBlendState();
            }
        }

        private void DrawLabelsAndLegends(DrawSceneParams data, bool hasFocus)
        {
            var viewport = data.Viewport;
            viewport.uqm(0f, 0.001f);

            // The bounding box is updated with the model-view-projection matrix and the view frame
            // before its visibility decides whether its label is drawn.
            GetBoundingBox().noh(renderContext, viewport.Camera.GetModelViewProjectionMatrix(false), data.ViewFrame);
            viewport.uvh(data.ViewFrame);

            if (GetBoundingBox().Visible)
                GetBoundingBox().DrawLabel(data);
                        
            // When FSAA is available and antialiasing is on, multisampling is turned off only
            // while the labels draw and is re-enabled afterwards.
            if (ControlData.isFsaaAvailable && AntiAliasing)
                renderContext.EnableMultisample(false);

            renderContext.SetLineSize(1, false, false);
            viewport.DrawLabels(renderContext);

            if (ControlData.isFsaaAvailable && AntiAliasing)
                renderContext.EnableMultisample(true);

            // Each legend is drawn only if it passes its focus test and is visible.
            foreach (var legend in viewport.Legends)
                if (legend.__n775e9145ade785966631dbee(hasFocus, this.hasFocus) &&
                    legend.Visible)
                    legend.Draw(this, viewport);

            if (viewport.uox)
            {
                // Entities are assigned first because DrawVertexIndices iterates data.Entities.
                data.Entities = this.Entities;
                DrawVertexIndices(data);
            }
        }

        protected virtual void DrawVertexIndices(DrawSceneParams mySceneParams)
        {
            // The digit mosaic is built on first use and then reused.
            if (overlayMosaic == null)
                CreateDigitMosaic();
            renderContext.SetShader(shaderType.Texture2DNoLights, null, false);
            renderContext.EnableXORForTexture(true, mySceneParams.ShaderParams);
            renderContext.PushDepthStencilState();
            renderContext.SetState(depthStencilStateType.DepthTestOn);

            var VFHP = mySceneParams.ViewFrame;
            // Wireframe display needs no depth values. Other displays read the depth buffer once
            // for the whole view frame and pass it on, together with a margin rectangle.
            if (mySceneParams.Viewport.uot == displayType.Wireframe)
            {
                var myDrawOnScreenParams = new DrawOnScreenParams(renderContext,
               mySceneParams.Viewport.Camera, null, 0, VFHP, overlayMosaic, 0, 0, 0, 0);

                for (Int32 i = 0; i < mySceneParams.Entities.Count; i++)
                {
                    var entity = mySceneParams.Entities[i];

                    if (entity.oqv((GetActiveViewportIndex()), (mySceneParams.Env.Layers)))
                    {
                        entity.DrawOnScreenWireframe(myDrawOnScreenParams);
                    }
                }
            }
            else
            {
                var depthValues = renderContext.ReadDepthValues(VFHP, out int depthLength);
                // The margin is half of Viewport.upp rounded up. For example, a value of 5 gives
                // 3, so for an 800-wide frame x runs from 3 to 797.
                var offset = (Int32)Math.Ceiling(Viewport.upp / 2.0);
                var xmin = offset;
                var xmax = VFHP[2] - offset;
                var ymin = offset;
                var ymax = VFHP[3] - offset;
                var myDrawOnScreenParams = new DrawOnScreenParams(renderContext, mySceneParams.Viewport.Camera, depthValues, depthLength, VFHP, overlayMosaic, xmin, xmax, ymin, ymax);
                
                for (Int32 i = 0; i < mySceneParams.Entities.Count; i++)
                {
                    var entity = mySceneParams.Entities[i];

                    // Only entities that pass the per-viewport and layer test are drawn.
                    if (entity.oqv((GetActiveViewportIndex()), (mySceneParams.Env.Layers)))
                    {
                        entity.DrawOnScreen(myDrawOnScreenParams);
                    }
                }
            }
            // Buffered drawing is flushed before the depth state is popped and XOR texturing is
            // turned off.
            renderContext.DrawCurrentBuffer();
            
            renderContext.PopDepthStencilState();

            renderContext.EnableXORForTexture(false, mySceneParams.ShaderParams);
        }

        private void CreateDigitMosaic()
        {
            // Tile j holds the digit j, for j from 0 to 9, cropped to a transparent black
            // background.
            const int npot = 10;
            Bitmap[] npotile = new Bitmap[npot];
            Font fvs = new Font(StringResolver.Lookup(966175045), 8.25f);
            try
            {
                for (int j = 0; j < npot; j++)
                {
                    npotile[j] = CreateTextBitmap(j.ToString(), fvs, Color.White, Color.Empty, IntPtr.Zero, RotateFlipType.Rotate180FlipX, true, false, default(Color));
                    CropTextImage(ref npotile[j], Color.FromArgb(0, Color.Black));
                }
            }
            finally
            {
                fvs.Dispose();
            }
            // The tiles are laid out 2 by 5, and the source bitmaps are disposed once the mosaic
            // is built.
            overlayMosaic = new TextureMosaic(renderContext, 2, 5, npotile);

            for (int i = 0; i < npot; i++)
            {
                npotile[i].Dispose();
            }
        }

        private void DrawOverlayElements(DrawSceneParams data, bool hasFocus)
        {
            // Blending is turned on for the whole method and turned off at its end.
            renderContext.SetState(blendStateType.Blend);
            var viewport = data.Viewport;

            // Labels, legends, origin symbols and the coordinate system icon are skipped while a
            // zoom rectangle is active.
            if (data.ZoomRect.IsEmpty)
            {
                DrawLabelsAndLegends(data, hasFocus);

                renderContext.SetShader(shaderType.Texture2DNoLights, null, false);
                // draw CoordinateSystemIcon
                foreach (var ucs in viewport.OriginSymbols)
                    if (ucs.Visible)
                    {
                        ucs.__n472e9a17ff0939b1e4be14c5(data);
                        ucs.sry(data.RenderContext);
                    }

                if (viewport.CoordinateSystemIcon != null && viewport.CoordinateSystemIcon.Visible)
                {
                    viewport.CoordinateSystemIcon.nzf(data);
                    viewport.CoordinateSystemIcon.DrawLabels(data);
                }
            }

            // The progress bar and toolbars are drawn only in transparent, shadow or all-element
            // passes. Toolbars also need visibility and their focus test.
            if (data.DrawTransparent || data.DrawShadowPass || data.DrawAllUIElements)
            {
                if (progressBar.sul())
                    progressBar.Draw(data);

                // draw Toolbars
                foreach (var toolBar in viewport.ToolBars)
                    if (toolBar.Visible && toolBar.__n775e9145ade785966631dbee(hasFocus, this.hasFocus))
                        toolBar.Draw(data);
            }

            renderContext.SetState(blendStateType.NoBlend);
        }

        private void DrawBorder(System.Drawing.Graphics g)
        {
            int borderRad = borderOptions.CornerRadius;
            if (borderOptions.Visible)
            {
                using (var myPen = new Pen(RenderContextUtility.ConvertColor(GetViewportBorder().Color)))
                {
                    // The rectangle spans width-1 by height-1, so its right and bottom edges stay
                    // inside the control.
                    g.DrawRectangle(myPen, 0, 0, GetWidth() - 1, GetHeight() - 1);
                }
            }
            // Four bitmaps sit in the corners, offset by the radius: top-left, top-right,
            // bottom-right and bottom-left. With width 400 and radius 8, the top-right one starts
            // at x 392.
            if (borderRad > 0)
            {
                if (frontBufferBitmap != null)
                    g.DrawImage(frontBufferBitmap, 0, 0);
                if (snapshotBitmap != null)
                    g.DrawImage(snapshotBitmap, GetWidth() - borderRad, 0);
                if (thumbnailBitmap != null)
                    g.DrawImage(thumbnailBitmap, GetWidth() - borderRad, GetHeight() - borderRad);
                if (overlayBitmap != null)
                    g.DrawImage(overlayBitmap, 0, GetHeight() - borderRad);
            }
        }

        private void DrawAxisGuides(DrawParams data, int w, int h)
        {
            renderContext.PushRasterizerState();
            renderContext.SetState(rasterizerStateType.NoCullFace);
            renderContext.EnableXORForTexture(true, data.ShaderParams);

            var scale = Utility.GetScalingLevel();

            const float iconsWidth = 16f;
            // For slot 0, Y works out to h/2, because the minus and plus half-icon terms cancel;
            // with h 600 and scale 1, Y is 300. Integer w/2 and h/2 drop the half pixel on odd
            // sizes.
            float panWheelX = w / 2 - 204f * scale.Width / 2f;
            float panWheelY = h / 2 - iconsWidth * scale.Height / 2f + (iconsWidth / 2f) * scale.Height;

            var shader = data.ShaderParams;
            if (shader != null)
            {
                renderContext.SetShader(shaderType.Texture2DNoLights, null, false);
                renderContext.UpdateConstantBufferPerFrame(shader);
            }

            RenderTexture(renderContext, textureSlots[0], (int)panWheelX, (int)panWheelY, ContentAlignment.BottomLeft, false, false, out Rectangle bounds);

            // The result picks slot 2 or slot 1. Both are placed 20 scaled px below the middle,
            // centered by their own widths of 265 and 140.
            if (projectionCache.wix())
            {
                panWheelX = w / 2 - 265f * scale.Width / 2f;
                panWheelY = h / 2 - iconsWidth * scale.Height / 2f - 20f * scale.Height;

                RenderTexture(renderContext, textureSlots[2], (int)panWheelX, (int)panWheelY, ContentAlignment.BottomLeft, false, false, out bounds);
            }
            else
            {
                panWheelX = w / 2 - 140f * scale.Width / 2f;
                panWheelY = h / 2 - iconsWidth * scale.Height / 2f - 20f * scale.Height;

                RenderTexture(renderContext, textureSlots[1], (int)panWheelX, (int)panWheelY, ContentAlignment.BottomLeft, false, false, out bounds);
            }
            
            renderContext.EnableXORForTexture(false, data.ShaderParams);

            // XOR mode is on only for the guide lines.
            renderContext.EnableXOR(true);
            renderContext.SetShader(shaderType.NoLights, null, false);
            renderContext.SetLineSize(1f, true, false);
            // There are two horizontal segments, from w/12 to a centered gap and from the gap to w
            // - w/12, and likewise two vertical ones. With w 1200 and scale 1, the horizontal
            // segments run from 100 to 460 and from 740 to 1100. The vertical gap is 30 px times
            // the width scale on each side.
            renderContext.DrawLines(new float[] {
                w / 12, h / 2, 0f,
                w / 2 - 280f * scale.Width / 2f, h / 2, 0f,
                w / 2 + 280f * scale.Width / 2f, h / 2, 0f,
                w - w / 12, h / 2, 0f,
                w / 2, h / 12, 0f,
                w / 2, h / 2 - 30f * scale.Width, 0f,
                w / 2, h / 2 + 30f * scale.Width, 0f,
                w / 2, h - h / 12, 0f
            });
            renderContext.EnableXOR(false);
        }
    }
}
