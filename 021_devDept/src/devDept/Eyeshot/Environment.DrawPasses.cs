using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;

#if FORMS
using System.Windows.Forms;
#elif WPF
using System.Windows;
#endif

namespace devDept.Eyeshot
{
    /// <summary>
    /// Common environment class.
    /// </summary>
    public abstract partial class Environment : EnvironmentBase
    {
        #region Methods

        internal virtual void DrawScene4(DrawSceneParams myParams)
        {
            Viewport viewport = myParams.Viewport;

            DrawDirectionEntitiesParams gfxParams;
            bool colorChanged;
            Color contrastColor;
            GfxAttributes convertedAttr;
            bool simple = myParams.Simplify;

            renderContext.SetLighting(false);
            renderContext.SetShader(shaderType.DefaultColored_Instanced, null);
            renderContext.SetState(depthStencilStateType.WriteNone);
            renderContext.SetColorWireframe(Color.Black);

            colorChanged = IsVertexSelectionDraw(myParams);

            // draws vertices
            if (viewport.showVertices || colorChanged)
                DrawSelectionOverlay(viewport, myParams.Entities, colorChanged, selectionStatusType.Permanent);

            if (DrawContrastWireframe)
            {
                contrastColor = GetActiveViewport().Background.GetContrastColor();
                renderContext.SetLineSize(1.0f);
                renderContext.SetColorWireframe(contrastColor);
                DrawEntitiesParams normalsParams = new DrawEntitiesParams(this, viewport, 1.0f, 1.0f, myParams.Entities, new DrawParams(Parents), new GfxAttributes(contrastColor), false, false, null, false, new Identity(), myParams.SelectionStatus, false);
                DrawNormalsEntities(normalsParams);
            }

            if (isBoundingBoxDirty)
            {
                if (viewport.currentDisplayMode == displayType.HiddenLines &&
        HiddenLines2.ColorMethod == HiddenLinesSettings.colorMethodType.userSelected)
                {
                    convertedAttr = new GfxAttributes(HiddenLines2.WireColor);
                }
                else
                {
                    convertedAttr = new GfxAttributesColor(GetDefaultColor(), Layers);
                }

                gfxParams = new DrawDirectionEntitiesParams(this, viewport, 1.0f, SelectionLineWeightScaleFactor, myParams.Entities, convertedAttr, false, simple, myParams.ShaderParams, false, new Identity(), myParams.SelectionStatus, false);

                DrawDirectionParams temp = (DrawDirectionParams)gfxParams.GfxParams;

                temp.Viewport = viewport;
                temp.Height = GetHeight();
                temp.Blocks = gfxParams.GfxParams.Blocks;
                temp.Layers = gfxParams.GfxParams.Layers;
                temp.FontDefs = gfxParams.GfxParams.FontDefs;
                temp.TextStyles = gfxParams.GfxParams.TextStyles;

                renderContext.SetShader(shaderType.DefaultColored_Instanced, null);

                IsDrawingDirections = true;

                DrawDirectionEntities(gfxParams);

                IsDrawingDirections = false;
            }
        }

        private void DrawSelectionOverlay(Viewport viewport, IList<Entities.Entity> entList, bool parentSelected, selectionStatusType selStatus)
        {
            PrepareVertexDrawing(viewport);

            GfxAttributes convertedAttr = new GfxAttributes(GetActiveViewport().Background.GetContrastColor());
            DrawEntitiesParams myParams = new DrawEntitiesParams(this, viewport, 1.0f, 1.0f, entList, new DrawParams(Parents), convertedAttr, false, false, null, false, new Identity(), parentSelected ? selStatus : selectionStatusType.None, false);
            myParams.GfxParams.ColorMode = colorType.Wireframe; 
            myParams.GfxParams.InsideSelectionColor = myParams.GfxParams.SelectionColor = selStatus == selectionStatusType.Temporary ? SelectionColorDynamic : SelectionColor;

            DrawVertices(myParams);

            renderContext.SetShader(shaderType.DefaultColored_Instanced, null);
        }

        private void PrepareVertexDrawing(Viewport viewport)
        {
            renderContext.SetShader(shaderType.VertexNormalColored, null);
            renderContext.SetPointSize(viewport.vertexNormalLineSize * Utility.GetScalingLevel().Height);
            renderContext.SetState(rasterizerStateType.VertexNormalColored);
        }

        private void PrepareHighlightVertexDrawing(Viewport viewport)
        {
            renderContext.SetShader(shaderType.VertexNormalColoredForUI, null);
            renderContext.SetPointSize(viewport.vertexNormalLineSize * Utility.GetScalingLevel().Height);
            renderContext.SetState(rasterizerStateType.VertexNormalColored);
        }

        private void DrawDirectionEntities(DrawDirectionEntitiesParams myParams)
        {
            DrawParams gfxParams = myParams.GfxParams;
            GfxAttributes gfxAttrClone = (GfxAttributes)gfxParams.Attributes.Clone();

            renderContext.SetLighting(false);

            Stack<Entities.BlockReference> parentsVisible = GetFullParents(gfxParams);
            for (int i = 0; i < myParams.entList.Count; i++)
            {
                Entities.Entity ent = myParams.entList[i];
                if (IsEntityVisible(myParams.simplify, ent, parentsVisible, myParams.smallParams) && ApplyAttributesAndDrawBlock(myParams, ent, gfxAttrClone, DrawDirectionEntities))
                {
                    SetWireframeSelection(gfxParams, gfxParams.Attributes.GetColor(), IsEntitySelected(gfxParams.ParentSelected, gfxParams, ent));
                    renderContext.SetLineSize(GetEntityLineWeight(ent, null, Layers), true);
                    gfxParams.RenderContext = renderContext;
                    ent.DrawDirection((DrawDirectionParams)gfxParams);
                }
            }
        }

        private bool IsEntityVisible(bool simplify, Entities.Entity ent, Stack<Entities.BlockReference> parentsVisible, IsSmallParams smallParams)
        {
            if (!simplify && smallParams != null && ent.IsSmall(smallParams))
                return false;

            if (!simplify || EntityCache == null || ent is Entities.AttributeReferenceData || CurrentBlockReference != null)
                return ent.IsVisibleAndInFrustum(parentsVisible, Layers, AttributeReferenceVisibilityMode);

            return ent.visibleCache;
        }

        internal bool IsEntitySelected<T>(bool parentSelected, T myParams, Entities.Entity ent) where T : DrawParams
        {
            return !myParams.ForceGray && (parentSelected || ent.IsSelectedWithParents(myParams.Parents, myParams.SelectionStatus));
        }

        private void SetupDisplayMode(DrawSceneParams myParams, DisplayModeSettings settings, bool isFlat)
        {
            renderContext.InitializePreviousColors();

            SetRasterizerState(settings, isFlat);

            if (renderContext.ShadersSupported)
            {
                renderContext.GetShaderAndEnable(myParams.ShaderParams);
                renderContext.UpdateConstantBufferPerFrame(myParams.ShaderParams);
            }
            else
            {
                renderContext.SetShader(shaderType.VertexColored_Instanced, null);
            }
        }

        private void SetRasterizerState(DisplayModeSettings settings, bool isFlat)
        {
            if (BackfaceOptions.ColorMethod == backfaceColorMethodType.allSame)
            {
                if ((settings != null && (settings.ShowEdges || settings.ShowInternalWires)) || isFlat)
                {
                    RasterizerState = rasterizerStateType.FrontBackfillWireframe;
                }
                else
                {
                    RasterizerState = rasterizerStateType.FrontBackfill;
                }
            }
            else
            {
                if ((settings != null && (settings.ShowEdges || settings.ShowInternalWires)) || isFlat)
                {
                    RasterizerState = rasterizerStateType.ShadedWireframe;
                }
                else
                {
                    RasterizerState = rasterizerStateType.Shaded;
                }
            }

            renderContext.SetState(RasterizerState);
        }

        protected void PostRemoveJitteringForFastZPR(RenderContextBase renderContext)
        {
            renderContext.PopModelView();
        }

        protected void PreRemoveJitteringForFastZPR(DrawSceneParams myParams, bool removeSceneTransformation = false)
        {
            myParams.RenderContext.PushModelView();

            if (removeSceneTransformation)
                myParams.Viewport.Camera.RemoveSceneTransformation();

            Point3D center = OpenBlock.Entities.blockCenter;

            if (center != null)
                myParams.RenderContext.MultMatrixModelView(new Translation(center.X, center.Y, center.Z));
        }

        internal DisplayModeSettings GetDisplayModeSettings(displayType displayMode)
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
            }
            return ShadedSettings;
        }

        protected virtual void DrawVertices(DrawEntitiesParams myParams)
        {
            if (myParams.GfxParams.SelectionStatus != selectionStatusType.None)
            {
                DrawSelectedVertexEntities(myParams);
                return;
            }

            GfxAttributes gfxAttrClone = (GfxAttributes)myParams.GfxParams.Attributes.Clone();
            Stack<Entities.BlockReference> parentsVisible = GetFullParents(myParams.GfxParams);
            for (int i = 0; i < myParams.entList.Count; i++)
            {
                Entities.Entity ent = myParams.entList[i];
                if (ent.IsVisibleAndInFrustum(parentsVisible, Layers, AttributeReferenceVisibilityMode) && ApplyAttributesAndDrawBlock(myParams, ent, gfxAttrClone, DrawVertices))
                {
                    // Entity color as RGB.
                    Color entColor = myParams.GfxParams.Attributes.GetColor(myParams.GfxParams.ForceGray, this, ent);
                    SetWireSelectionColors(myParams.GfxParams, entColor, myParams.GfxParams.SelectionColor, IsEntitySelected(myParams.GfxParams.ParentSelected, myParams.GfxParams, ent));
                    ent.DrawVertices(myParams.GfxParams);
                }
            }
        }

        private void DrawSelectedVertexEntities(DrawEntitiesParams myParams)
        {
            GfxAttributes gfxAttrClone = (GfxAttributes)myParams.GfxParams.Attributes.Clone();
            Stack<Entities.BlockReference> parentsVisible = GetFullParents(myParams.GfxParams);
            for (int i = 0; i < myParams.entList.Count; i++)
            {
                Entities.Entity ent = myParams.entList[i];
                if (ent.IsVisibleAndInFrustum(parentsVisible, Layers, AttributeReferenceVisibilityMode) && ApplyAttributesAndDrawBlock(myParams, ent, gfxAttrClone, DrawSelectedVertexEntities))
                {
                    Color entColor = myParams.GfxParams.Attributes.GetColor(myParams.GfxParams.ForceGray, this, ent);
                    SetWireSelectionColors(myParams.GfxParams, entColor, myParams.GfxParams.SelectionColor, IsEntitySelected(myParams.GfxParams.ParentSelected, myParams.GfxParams, ent));
                    ent.DrawSelectedVertices(myParams.GfxParams);
                }
            }
        }

        private void DrawNormalsEntities(DrawEntitiesParams myParams)
        {
            Stack<Entities.BlockReference> parentsVisible = GetFullParents(myParams.GfxParams);
            for (int i = 0; i < myParams.entList.Count; i++)
            {
                Entities.Entity ent = myParams.entList[i];
                if (ent.IsVisibleAndInFrustum(parentsVisible, Layers, AttributeReferenceVisibilityMode))
                {
                    if (ent is Entities.BlockReference)
                        ((Entities.BlockReference)ent).Draw<DrawEntitiesParams>(myParams, DrawNormalsEntities);
                    ent.DrawNormals(myParams.GfxParams);
                }
            }
        }

        private bool IsPolygonNature(Entities.Entity ent)
        {
            return ent.entityNature == Entities.entityNatureType.TriangleMesh ||
                ent.entityNature == Entities.entityNatureType.Polygon ||
                ent.entityNature == Entities.entityNatureType.RichPolygon;
        }

        internal static void DrawSelectionEntity(Entities.Entity entity, GfxDrawForSelectionParams myParams)
        {
            entity.DrawForSelection(myParams);
        }

        internal static void DrawSelectionFacesEntity(Entities.Entity entity, GfxDrawForSelectionParams myParams)
        {
            entity.DrawForSelectionFaces(myParams);
        }

        internal static void DrawSelectionEdgesEntity(Entities.Entity entity, GfxDrawForSelectionParams myParams)
        {
            entity.DrawForSelectionEdges(myParams);
        }

        internal static void DrawSelectionVerticesEntity(Entities.Entity entity, GfxDrawForSelectionParams myParams)
        {
            entity.DrawForSelectionVertices(myParams);
        }

        internal static void DrawSelectionWireframeEntity(Entities.Entity entity, GfxDrawForSelectionParams myParams)
        {
            entity.DrawForSelectionWireframe(myParams);
        }

        private void DrawWireframeWithTransparency(DrawWireframeParams myParams)
        {
            GfxAttributesWire gfxAttrClone = (GfxAttributesWire)myParams.GfxParams.Attributes.Clone();
            int entCount = myParams.entList.Count;
            bool entitySelected = false;
            Stack<Entities.BlockReference> parentsVisible = GetFullParents(myParams.GfxParams);
            for (int i = 0; i < entCount; i++)
            {
                Entities.Entity ent = myParams.entList[i];
                if (IsEntityVisible(myParams.simplify, ent, parentsVisible, myParams.smallParams) && PrepareWireframeEntity(myParams, gfxAttrClone, ref ent, ref entitySelected, DrawWireframeWithTransparency))
                {
                    Color entColor = myParams.GfxParams.Attributes.GetColor(myParams.GfxParams.ForceGray, this, ent);
                    if (entColor.A != 255 && !AccurateTransparency)
                        myParams.transparencyFound = true;
                    else
                        DrawWireframeEntity(myParams, entitySelected, ent, entColor);
                }
            }

            EndWireframeBuffer();
        }

        private void DrawFlatEntities(DrawFlatParams myParams)
        {
            GfxAttributesWire gfxAttrClone = (GfxAttributesWire)myParams.GfxParams.Attributes.Clone();
            int entCount = myParams.entList.Count;
            bool entitySelected = false;
            Stack<Entities.BlockReference> parentsVisible = GetFullParents(myParams.GfxParams);
            for (int i = GetVectorViewStartIndex<Entities.Entity>(myParams); i < entCount; i++)
            {
                Entities.Entity ent = myParams.entList[i];
                if (IsEntityVisible(myParams.simplify, ent, parentsVisible, myParams.smallParams) && PrepareWireframeEntity(myParams, gfxAttrClone, ref ent, ref entitySelected, DrawFlatEntities) && ShouldDrawFlatEntity(myParams, entitySelected, ent, true))
                {
                    if (entitySelected || myParams.GfxParams.ForceGray)
                        ent.DrawFlatSelected(myParams.GfxParams);
                    else
                        ent.DrawFlat(myParams.GfxParams);
                }
            }

            EndWireframeBuffer();
        }

        private void DrawFlatWithCallback(DrawFlatParams myParams)
        {
            GfxAttributesWire gfxAttrClone = (GfxAttributesWire)myParams.GfxParams.Attributes.Clone();
            int entCount = myParams.entList.Count;
            bool entitySelected = false;
            Stack<Entities.BlockReference> parentsVisible = GetFullParents(myParams.GfxParams);
            for (int i = GetVectorViewStartIndex<Entities.Entity>(myParams); i < entCount; i++)
            {
                Entities.Entity ent = myParams.entList[i];
                if (ent.IsVisibleAndInFrustum(parentsVisible, Layers, AttributeReferenceVisibilityMode) && PrepareWireframeEntity(myParams, gfxAttrClone, ref ent, ref entitySelected, DrawFlatWithCallback) && ShouldDrawFlatEntity(myParams, entitySelected, ent, false))
                    myParams.LabelPass(myParams.GfxParams, ent, (GfxAttributesWire)myParams.GfxParams.Attributes);
            }

            EndWireframeBuffer();
        }

        private bool ShouldDrawFlatEntity(DrawFlatParams myParams, bool entitySelected, Entities.Entity ent, bool checkTransparency)
        {
            string materialName;

            Color entColor = myParams.GfxParams.Attributes.GetColor(myParams.GfxParams.ForceGray, this, ent);
            materialName = myParams.GfxParams.Attributes.MaterialName;
            bool isTransparent = entColor.A != 255 || (!string.IsNullOrEmpty(materialName) && Materials2[myParams.GfxParams.Attributes.MaterialName].IsTransparent());

            if (checkTransparency)
            {
                if (isTransparent && (!AccurateTransparency || ent.TransparencyMustBeComputed()))
                {
                    myParams.transparencyFound = true;
                    return false;
                }
            }
            else
            {
                if (!isTransparent)
                    return false;
            }

            bool isForUi = myParams.Environment is Drawings && myParams.GfxParams.Parents.Count > 0 && myParams.GfxParams.Parents.Peek() is Entities.VectorView;
            entitySelected = myParams.GfxParams.Selected = !isForUi && IsEntitySelected(myParams.GfxParams.ParentSelected, myParams.GfxParams, ent);

            Color specularColor = (entitySelected && ent.TransparencyMustBeComputed()) ? myParams.GfxParams.SelectionColor : myParams.GfxParams.WireSelectionColor;

            var t = ent.GetPrimitiveType();
            if (renderContext.ShadersSupported)
            {
                myParams.GfxParams.ShaderParams.PrimitiveType = t;
            }

            myParams.PrimitiveDrawer(t, myParams.GfxParams, entColor, materialName, specularColor, entitySelected, ent.SelectedInternal());
            return true;
        }

        private void ApplyWireframePrimitive(shaderPrimitiveType primitiveType, DrawParams myParams, Color entColor, string materialName, Color specularColor, bool entitySelected, bool internalSelected)
        {
            switch (primitiveType)
            {
                case shaderPrimitiveType.Triangle:
                    renderContext.SetState(RasterizerState);
                    SetMaterialShader(materialName, false, entitySelected);
                    break;
                case shaderPrimitiveType.Line:
                    renderContext.EnableThickLines();
                    break;
                case shaderPrimitiveType.Point:
                    renderContext.EnableThickPoints();
                    break;
            }

            SetWireSelectionColors(myParams, entColor, specularColor, entitySelected);
        }

        private void ApplyFlatPrimitive(shaderPrimitiveType primitiveType, DrawParams myParams, Color entColor, string materialName, Color specularColor, bool entitySelected, bool internalSelected)
        {
            switch (primitiveType)
            {
                case shaderPrimitiveType.Triangle:
                    renderContext.SetState(RasterizerState);
                    SetMaterialShader(materialName, false, entitySelected);
                    break;
                case shaderPrimitiveType.Line:
                    renderContext.EnableThickLines();
                    break;
                case shaderPrimitiveType.Point:
                    renderContext.EnableThickPoints();
                    break;
            }

            SetWireSelectionAlpha(myParams, entColor, specularColor, entitySelected);
        }

        private void SetMaterialShader(string materialName, bool lighted, bool noTexture)
        {
            if (!(string.IsNullOrEmpty(materialName) || noTexture))
            {
                Material m = Materials2[materialName];
                if (m.TextureImage != null)
                {
                    m.SetTexture(renderContext);
                    if (m.AlphaMapImage != null)
                    {
                        renderContext.SetShader(lighted ? shaderType.VertexColored_Instanced_AlphaMap : shaderType.DefaultColored_Instanced_AlphaMap, null);
                        return;
                    }
                    renderContext.SetShader(lighted ? shaderType.VertexColoredWithTexture_Instanced : shaderType.DefaultColoredWithTexture_Instanced, null);
                    return;
                }
            }

            renderContext.SetShader(lighted ? shaderType.VertexColored_Instanced : shaderType.DefaultColored_Instanced, null);
        }

        private void ApplyShadedPrimitive(shaderPrimitiveType primitiveType, DrawParams myParams, Color entColor, string materialName, Color specularColor, bool entitySelected, bool internalSelected)
        {
            switch (primitiveType)
            {
                case shaderPrimitiveType.Triangle:
                    {
                        if (entitySelected && !internalSelected)
                        {
                            renderContext.SetLighting(false);
                            renderContext.SetShader(shaderType.DefaultColored_Instanced, null);
                            SetWireSelectionColors(myParams, entColor, specularColor, entitySelected);
                        }
                        else
                        {
                            renderContext.SetLighting(true);
                            SetFaceSelectionColors(myParams, entColor, specularColor, entitySelected);
                            SetMaterialShader(materialName, true, entitySelected);
                        }
                        break;
                    }
                case shaderPrimitiveType.Line:
                    {
                        renderContext.SetLighting(false);
                        renderContext.EnableThickLines();
                        SetWireSelectionColors(myParams, entColor, specularColor, entitySelected);
                        break;
                    }
                case shaderPrimitiveType.Point:
                    {
                        renderContext.SetLighting(false);
                        renderContext.EnableThickPoints();
                        SetWireSelectionColors(myParams, entColor, specularColor, entitySelected);
                        break;
                    }
            }
        }

        private void ApplyTwoSidedPrimitive(shaderPrimitiveType primitiveType, DrawParams myParams, Color entColor, string materialName, Color specularColor, bool entitySelected, bool internalSelected)
        {
            switch (primitiveType)
            {
                case shaderPrimitiveType.Triangle:
                    {
                        if (entitySelected && !internalSelected)
                        {
                            renderContext.SetLighting(false);
                            renderContext.SetShader(shaderType.DefaultColored_Instanced, null);
                            SetWireSelectionAlpha(myParams, entColor, specularColor, entitySelected);
                        }
                        else
                        {
                            renderContext.SetLighting(true);
                            SetShadedSelectionColors(myParams, entColor, specularColor, entitySelected);
                            SetMaterialShader(materialName, true, entitySelected);
                            renderContext.SetMaterialBackDiffuse(entColor);
                        }
                        break;
                    }
                case shaderPrimitiveType.Line:
                    {
                        renderContext.SetLighting(false);
                        renderContext.EnableThickLines();
                        SetWireSelectionAlpha(myParams, entColor, specularColor, entitySelected);
                        break;
                    }
                case shaderPrimitiveType.Point:
                    {
                        renderContext.SetLighting(false);
                        renderContext.EnableThickPoints();
                        SetWireSelectionAlpha(myParams, entColor, specularColor, entitySelected);
                        break;
                    }
            }
        }

        private void DrawEntityMaybeSelected(DrawParams myParams, Entities.Entity ent, bool selected, GfxAttributesWire gfxAttr)
        {
            if (selected)
            {
                ent.DrawSelected(myParams);
                return;
            }

            ent.Draw(myParams);
        }

        private void DrawWireframeOpaque(DrawWireframeParams myParams)
        {
            GfxAttributesWire gfxAttrClone = (GfxAttributesWire)myParams.GfxParams.Attributes.Clone();
            int entCount = myParams.entList.Count;
            bool entitySelected = false;
            Stack<Entities.BlockReference> parentsVisible = GetFullParents(myParams.GfxParams);
            for (int i = 0; i < entCount; i++)
            {
                Entities.Entity ent = myParams.entList[i];
                if (ent.IsVisibleAndInFrustum(parentsVisible, Layers, AttributeReferenceVisibilityMode) && PrepareWireframeEntity(myParams, gfxAttrClone, ref ent, ref entitySelected, DrawWireframeOpaque))
                {
                    Color entColor = myParams.GfxParams.Attributes.GetColor(myParams.GfxParams.ForceGray, this, ent);
                    if (entColor.A != 255)
                        DrawWireframeEntity(myParams, entitySelected, ent, entColor);
                }
            }

            EndWireframeBuffer();
        }

        private void EndWireframeBuffer()
        {
            renderContext.EndDrawBufferedLines();
        }

        private void DrawWireframeEntity(DrawWireframeParams myParams, bool entitySelected, Entities.Entity ent, Color entColor)
        {
            Color specularColor = myParams.GfxParams.WireSelectionColor;
            if (entitySelected && ent.TransparencyMustBeComputed())
                specularColor = myParams.GfxParams.SelectionColor;

            SetWireSelectionColors(myParams.GfxParams, entColor, specularColor, entitySelected);

            if (renderContext.ShadersSupported)
            {
                myParams.GfxParams.ShaderParams.PrimitiveType = ent.GetPrimitiveTypeForDisplayMode();

                switch (myParams.GfxParams.ShaderParams.PrimitiveType)
                {
                    case shaderPrimitiveType.Triangle:
                        renderContext.SetShader(shaderType.DefaultColored_Instanced, null);
                        renderContext.SetState(rasterizerStateType.Default);
                        break;
                    case shaderPrimitiveType.Line:
                        renderContext.EnableThickLinesInPolygonLineMode();
                        break;
                    case shaderPrimitiveType.Point:
                        renderContext.EnableThickPointsInPolygonLineMode();
                        break;
                }
            }

            if (entitySelected || myParams.GfxParams.ForceGray)
                ent.DrawWireframeSelected(myParams.GfxParams);
            else
                ent.DrawWireframe(myParams.GfxParams);
        }

        private bool PrepareWireframeEntity<T>(T myParams, GfxAttributesWire gfxAttrClone, ref Entities.Entity ent, ref bool entitySelected, drawCallback<T> callback) where T : DrawWireframeParams
        {
            if (!ApplyAttributesAndDrawBlockCopy(myParams, ent, gfxAttrClone, callback))
                return false;

            DrawParams gfxParams = myParams.GfxParams;
            gfxParams.Selected = entitySelected = IsEntitySelected(gfxParams.ParentSelected, gfxParams, ent);

            GfxAttributesWire gfxParamsAttributes = (GfxAttributesWire)gfxParams.Attributes;
            ent.SetLineWeight(renderContext, (entitySelected ? SelectionLineWeightScaleFactor * gfxParamsAttributes.LineWeight : gfxParamsAttributes.LineWeight) * gfxParams.LineWeightFactor);

            return true;
        }

        protected internal virtual Color ComputeNonCurrentEntityColor(Entities.Entity entity, Color color, bool edge = false)
        {
            if (entity is Entities.ICurve || entity is Entities.PointCloud || entity is Entities.FastPointCloud || entity is Entities.Table)
                return Color.FromArgb(color.A / 4, Color.Black);

            return Color.FromArgb(color.A / 20, Color.Black);
        }

        private void DrawShadedWithTransparency(DrawEntitiesSelectionParams myParams)
        {
            GfxAttributesWire gfxAttrClone = (GfxAttributesWire)myParams.GfxParams.Attributes.Clone();
            int entCount = myParams.entList.Count;
            Stack<Entities.BlockReference> parentsVisible = GetFullParents(myParams.GfxParams);
            for (int i = 0; i < entCount; i++)
            {
                Entities.Entity ent = myParams.entList[i];
                if (IsEntityVisible(myParams.simplify, ent, parentsVisible, myParams.smallParams) && ApplyWireAttributesAndDraw(myParams, ent, gfxAttrClone, DrawShadedWithTransparency))
                {
                    Color entColor = myParams.GfxParams.Attributes.GetColor(myParams.GfxParams.ForceGray, this, ent);
                    if (entColor.A != 255)
                    {
                        if (!AccurateTransparency || ent.TransparencyMustBeComputed())
                        {
                            myParams.transparencyFound = true;
                            continue;
                        }
                    }
                    var e = SetupEntityShading(myParams, ent, out var entitySelected);

                    if (e)
                    {
                        if (entitySelected || myParams.GfxParams.ForceGray)
                        {
                            ent.DrawSelected(myParams.GfxParams);
                        }
                        else
                        {
                            ent.Draw(myParams.GfxParams);
                        }
                    }
                }
            }

            EndWireframeBuffer();
        }

        private bool SetupEntityShading(DrawEntitiesSelectionParams myParams, Entities.Entity entity, out bool entitySelected)
        {
            var gfxParams = myParams.GfxParams;
            var entityAttributes = (GfxAttributesWire)gfxParams.Attributes;
            gfxParams.Selected = entitySelected = IsEntitySelected(gfxParams.ParentSelected, gfxParams, entity);

            entity.SetLineWeight(renderContext, (entitySelected ? SelectionLineWeightScaleFactor * entityAttributes.LineWeight : entityAttributes.LineWeight) * gfxParams.LineWeightFactor);

            // Entity color as RGB.
            Color entColor = entityAttributes.GetColor(gfxParams.ForceGray, this, entity);

            if (renderContext.ShadersSupported)
            {
                if (UtilityEx.IsBlockLike(entity))
                {
                    gfxParams.ShaderParams.Lighting = true;
                    gfxParams.ShaderParams.PrimitiveType = shaderPrimitiveType.Triangle;
                }
                else
                {
                    gfxParams.ShaderParams.Lighting = false;
                    gfxParams.ShaderParams.PrimitiveType = entity.GetPrimitiveTypeForDisplayMode();
                }
            }

            if (!AccurateTransparency)
                SetShadedSelectionInside(gfxParams, entity.entityNature, entColor, entitySelected, myParams.GfxParams.SelectionColor);
            else
                SetShadedColor(null, gfxParams, entity.entityNature, entColor, null, entitySelected, myParams.GfxParams.SelectionColor, entity.SelectedInternal());

            if (renderContext.ShadersSupported)
                entity.SetShader(gfxParams);

            return true;
        }

        private void DrawOpaqueShaded(DrawEntitiesSelectionParams myParams)
        {
            GfxAttributesWire gfxAttrClone = (GfxAttributesWire)myParams.GfxParams.Attributes.Clone();
            int entCount = myParams.entList.Count;
            Stack<Entities.BlockReference> parentsVisible = GetFullParents(myParams.GfxParams);
            for (int i = 0; i < entCount; i++)
            {
                Entities.Entity ent = myParams.entList[i];
                if (ent.IsVisibleAndInFrustum(parentsVisible, Layers, AttributeReferenceVisibilityMode) && ApplyWireAttributesAndDraw(myParams, ent, gfxAttrClone, DrawOpaqueShaded))
                {
                    // Entity color as RGB.
                    Color entColor = myParams.GfxParams.Attributes.GetColor(myParams.GfxParams.ForceGray, this, ent);
                    if (entColor.A != 255)
                    {
                        if (myParams.drawZBufferOnly)
                        {
                            ent.DrawSelected(myParams.GfxParams);
                        }
                        else
                        {
                            bool c;
                            if (SetupEntityShading(myParams, ent, out c))
                            {
                                myParams.DrawState(myParams.GfxParams, ent, (GfxAttributesWire)myParams.GfxParams.Attributes);
                            }
                        }
                    }
                }
            }

            EndWireframeBuffer();
        }

        private void DrawFlatFastEntity(DrawParams myParams, Entities.Entity ent, GfxAttributesWire gfxAttr)
        {
            ent.DrawFlatFast(myParams);
        }

        private void DrawFlatEntity(DrawParams myParams, Entities.Entity ent, GfxAttributesWire gfxAttr)
        {
            ent.DrawFlat(myParams);
        }

        private void DrawPlainEntity(DrawParams myParams, Entities.Entity ent, GfxAttributesWire gfxAttr)
        {
            ent.Draw(myParams);
        }

        private void DrawRenderedEntities(DrawEntitiesRenderedParams myParams)
        {
            GfxAttributesRendered gfxAttrClone = (GfxAttributesRendered)myParams.GfxParams.Attributes.Clone();
            int entCount = myParams.entList.Count;
            bool entitySelected = false;
            bool abort = false;
            for (int i = 0; i < entCount; i++)
            {
                Entities.Entity ent = myParams.entList[i];
                // current entity should not be rendered at all in some cases, see below
                if (PrepareRenderedEntity(myParams, gfxAttrClone, DrawRenderedEntities, ref ent, ref entitySelected, ref abort))
                {
                    if (abort) 
                        break;
                    else
                        continue;
                }

                if (entitySelected || myParams.GfxParams.ForceGray)
                    ent.DrawSelected(myParams.GfxParams);
                else
                    ent.Render((RenderParams)myParams.GfxParams);
            }

            EndWireframeBuffer();
        }

        private void DrawRenderedSelectableEntities(DrawEntitiesRenderedParams myParams)
        {
            GfxAttributesRendered gfxAttrClone = (GfxAttributesRendered)myParams.GfxParams.Attributes.Clone();
            int entCount = myParams.entList.Count;
            bool entitySelected = false;
            bool abort = false;
            for (int i = 0; i < entCount; i++)
            {
                Entities.Entity ent = myParams.entList[i];
                // current entity should not be rendered at all in some cases, see below
                if (PrepareRenderedEntity(myParams, gfxAttrClone, DrawRenderedSelectableEntities, ref ent, ref entitySelected, ref abort))
                {
                    if (abort)
                        break;
                    else
                        continue;
                }

                if (ent.TransparencyMustBeComputed())
                {
                    if (entitySelected || myParams.GfxParams.ForceGray)
                        ent.DrawSelected(myParams.GfxParams);
                    else
                        ent.Render((RenderParams)myParams.GfxParams);
                }
            }

            EndWireframeBuffer();
        }

        private bool PrepareRenderedEntity(DrawEntitiesRenderedParams myParams, GfxAttributesRendered gfxAttrClone, drawCallback<DrawEntitiesRenderedParams> cb, ref Entities.Entity ent, ref bool entitySelected, ref bool abort)
        {
            if (!IsEntityVisible(myParams.simplify, ent, GetFullParents(myParams.GfxParams), myParams.smallParams))
            {
                abort = false;
                return true;
            }

            bool passFlag, isTransparent;
            if (!ResolveEntityTransparency(myParams, gfxAttrClone, ent, cb, out passFlag, out isTransparent))
                return true;

            if (isTransparent)
            {
                if (!AccurateTransparency || ent.TransparencyMustBeComputed())
                {
                    myParams.transparencyFound = true; //transparency
                    return true;
                }
            }

            if (!RenderEntityPass(myParams, passFlag, out entitySelected, ref ent))
                return true;

            if (myParams.GfxParams.RenderContext.ShadersSupported)
                ent.SetShader(myParams.GfxParams);

            return false;
        }

        #endregion
    }
}
