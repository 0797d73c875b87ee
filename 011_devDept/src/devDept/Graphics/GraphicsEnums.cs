/*
 * Declares enumerations for rendering settings: antialiasing, backface and background colouring,
 * blending, colour material, depth test, lights, orientation, primitives, rasterizer state,
 * shaders, shadows, stencil and texture modes. Many of these enums give extra names to an existing
 * value. Such names compare equal, cannot both label cases in one switch, and Enum.ToString on the
 * shared value may return any of them. Each enum except antialiasingSamplesNumberType has a member
 * valued 0, and that member is what an unassigned field of the type holds.
 */
namespace devDept.Graphics
{
    public enum antialiasingSamplesNumberType : int
    {
        /// <summary>
        /// Each value equals its sample count, so casting to int yields the count, and FourSamples
        /// is a second name for x4. No member is 0, so the default value of this type has no name.
        /// </summary>
        x2 = 2,
        x4 = 4,
        x8 = 8,
        x16 = 16,
        FourSamples = x4,
    }

    public enum backfaceColorMethodType : int
    {
        /// <summary>
        /// Members run from 0 to 12 with no aliases. Lower-case names are distinct values from
        /// their capitalized look-alikes, for example useEntityColor at 12 versus EntityColor at 1.
        /// </summary>
        Cull = 0,
        EntityColor = 1,
        SingleColor = 2,
        UseMaterial = 3,
        UseSameColor = 4,
        useMulticolor = 5,
        UseForeColor = 6,
        useNormalColor = 7,
        UseBackColor = 8,
        UseDiffusePaint = 9,
        UseFrontColor = 10,
        UseObjectMaterial = 11,
        useEntityColor = 12,
    }

    public enum backgroundStyleType : int
    {
        None = 0,
        Solid = 1,
        LinearGradient = 2,
        CubicGradient = 3,
        Image = 4,
        /// <summary>
        /// SingleColor reuses Solid's 1, so the values 0 to 4 are the only distinct styles.
        /// </summary>
        SingleColor = Solid,
    }

    public enum blendStateBlendFactorType : int
    {
        Zero = 0,
        One = 1,
        SrcAlpha = 2,
        OneMinusSrcAlpha = 3,
        DstColor = 4,
        InverseDestinationColor = 5,
    }

    public enum blendStateType : int
    {
        /// <summary>
        /// Blend's value is shared by eight later names, from EnableDisableBlend to
        /// AlphaBlendKeepStencil, so changing this number changes all of them.
        /// </summary>
        Blend = 19775,
        Blend_SrcAlphaOne_DstAlphaOneMinusSrcAlpha = 23871,
        /// <summary>
        /// NoBlend is also the value of Default, SolidCustom and ColorWriteAll.
        /// </summary>
        NoBlend = 15,
        Blend_DstZero = 19983,
        ColorMaskOff = 0,
        Blend_SrcOne_DstZero = 19599,
        Blend_SrcOne_DstOneMinusSrcAlpha = 19647,
        Blend_SrcOne_DstOne = 19615,
        Blend_Mask_RA = 19769,
        NoBlend_Mask_RA = 9,
        Blend_DstZero_Mask_RA = 19977,
        Blend_SrcOne_DstZero_Mask_RA = 19593,
        Blend_SrcOne_DstOne_Mask_RA = 19609,
        Blend_Mask_GBA = 19774,
        NoBlend_Mask_GBA = 14,
        Blend_DstZero_Mask_GBA = 19982,
        Blend_SrcOne_DstZero_Mask_GBA = 19598,
        Blend_SrcOne_DstOne_Mask_GBA = 19614,
        Blend_Mask_RGB = 19767,
        NoBlend_Mask_RGB = 7,
        Blend_DstZero_Mask_RGB = 19975,
        Blend_SrcOne_DstZero_Mask_RGB = 19591,
        Blend_SrcOne_DstOne_Mask_RGB = 19607,
        Blend_Mask_A = 19768,
        NoBlend_Mask_A = 8,
        Blend_DstZero_Mask_A = 19976,
        Blend_SrcOne_DstZero_Mask_A = 19592,
        Blend_SrcOne_DstOne_Mask_A = 19608,
        Blend_SrcZero_DstSrcAlpha_Mask_RGB = 19495,
        XOR = 20111,
        /// <summary>
        /// From here on every member is an alias of a value above and adds no new number.
        /// Premultiplied maps to Blend_SrcOne_DstOneMinusSrcAlpha, and NoBlendColor maps to
        /// ColorMaskOff.
        /// </summary>
        Default = NoBlend,
        EnableDisableBlend = Blend,
        Standard = Blend,
        BlendTransparent = Blend,
        EnableTransparency = Blend,
        Font2d = Blend,
        Overlay = Blend,
        Overlap = Blend,
        Premultiplied = Blend_SrcOne_DstOneMinusSrcAlpha,
        AlphaBlendKeepStencil = Blend,
        SolidCustom = NoBlend,
        ColorWriteAll = NoBlend,
        NoBlendColor = ColorMaskOff,
    }

    public enum colorMaterialType : int
    {
        Disabled = 0,
        FrontFaceDiffuse = 1,
        FrontAndBackFaceDiffuse = 2,
        FrontFaceAmbient = 3,
        FrontAndBackFaceAmbient = 4,
        Diffuse = FrontFaceDiffuse,
        /// <summary>
        /// AmbientAndDiffuse is a new value, 5, even though it sits between the aliases Diffuse and
        /// None.
        /// </summary>
        AmbientAndDiffuse = 5,
        None = Disabled,
    }

    public enum depthFuncType : int
    {
        Less = 0,
        Equal = 1,
        LessEqual = 2,
        Greater = 3,
        Always = 4,
        Never = 5,
    }

    public enum lightType : int
    {
        Directional = 0,
        Point = 1,
        Spot = 2,
        /// <summary>A light that moves with the camera, which casts no shadows.</summary>
        Headlamp = 3,
    }

    public enum orientationType : int
    {
        UpAxisY = 0,
        UpAxisZ = 1,
        /// <summary>
        /// YAxisUp and ZAxisUp repeat UpAxisY and UpAxisZ, so Scientific is the only third distinct
        /// value.
        /// </summary>
        YAxisUp = UpAxisY,
        ZAxisUp = UpAxisZ,
        Scientific = 2,
    }

    public enum primitiveType : int
    {
        Undefined = 0,
        PointList = 1,
        LineList = 2,
        LineStrip = 3,
        TriangleList = 4,
        TriangleStrip = 5,
    }

    public enum rasterizerClockWiseType : int
    {
        CCW = 0,
        /// <summary>
        /// CW is 1 here, while in rasterizerStateType the clockwise choice is the 64 bit.
        /// </summary>
        CW = 1,
    }

    public enum rasterizerCullFaceType : int
    {
        None = 0,
        /// <summary>
        /// Back and Front times 8 give the 8 and 16 cull bits used in rasterizerStateType.
        /// </summary>
        Back = 1,
        Front = 2,
    }

    public enum rasterizerPolygonDrawingType : int
    {
        Line = 0,
        /// <summary>
        /// Solid is another name for Fill.
        /// </summary>
        Fill = 1,
        Solid = Fill,
    }

    public enum rasterizerPolygonOffsetType : int
    {
        Off = 0,
        F1_U1 = 1,
        F2_U2 = 2,
        FMinus3_UMinus2 = 3,
        /// <summary>
        /// These numbers are the low offset bits of rasterizerStateType; F05_U05, which is 4,
        /// appears in both 44 and 108.
        /// </summary>
        F05_U05 = 4,
        FMinus05_UMinus1 = 5,
    }

    public enum rasterizerStateType : int
    {
        /// <summary>
        /// The combined values follow a bit pattern visible in the named members. Bits 0 to 2 hold
        /// the offset, matching rasterizerPolygonOffsetType from F1_U1 at 1 to FMinus05_UMinus1 at
        /// 5. The value 8 marks back culling, 16 front culling, 32 FillSolid and 64 CullClockWise.
        /// For example, CW_PolygonFill_CullFaceBack_PolygonOffset_05_05 is 64+32+8+4 = 108.
        /// </summary>
        CCW_PolygonLine_CullFaceBack = 8,
        CCW_PolygonLine_CullFaceFront = 16,
        CCW_PolygonLine_NoCullFace = 0,
        CCW_PolygonLine_NoCullFace_PolygonOffset_1_1 = 1,
        CCW_PolygonFill_CullFaceBack_PolygonOffset_1_1 = 41,
        CCW_PolygonFill_CullFaceBack_NoPolygonOffset = 40,
        CCW_PolygonFill_CullFaceBack_PolygonOffset_Plus2Plus2 = 42,
        CCW_PolygonFill_CullFaceFront_PolygonOffset_1_1 = 49,
        CCW_PolygonFill_CullFaceFront_NoPolygonOffset = 48,
        CCW_PolygonFill_CullFaceFront_PolygonOffset_Plus2Plus2 = 50,
        CCW_PolygonFill_NoCullFace_PolygonOffset_1_1 = 33,
        CCW_PolygonFill_NoCullFace_NoPolygonOffset = 32,
        CCW_PolygonFill_NoCullFace_PolygonOffset_Plus2Plus2 = 34,
        CCW_PolygonFill_NoCullFace_PolygonOffset_Minus3Minus2 = 35,
        CCW_PolygonFill_CullFaceBack_PolygonOffset_05_05 = 44,
        CCW_PolygonFill_CullFaceBack_PolygonOffset_Minus_05_Minus1 = 45,
        CCW_PolygonFill_CullFaceFront_PolygonOffset_05_05 = 52,
        CCW_PolygonFill_CullFaceFront_PolygonOffset_Minus_05_Minus1 = 53,
        CCW_PolygonFill_NoCullFace_PolygonOffset_05_05 = 36,
        CCW_PolygonFill_NoCullFace_PolygonOffset_Minus_05_Minus1 = 37,
        CW_PolygonLine_CullFaceBack = 72,
        CW_PolygonLine_CullFace_Front = 80,
        CW_PolygonLine_NoCullFace = 64,
        CW_PolygonFill_CullFaceBack_PolygonOffset_1_1 = 105,
        CW_PolygonFill_CullFaceBack_NoPolygonOffset = 104,
        CW_PolygonFill_CullFaceBack_PolygonOffset_Plus2Plus2 = 106,
        CW_PolygonFill_CullFaceFront_PolygonOffset_1_1 = 113,
        CW_PolygonFill_CullFaceFront_NoPolygonOffset = 112,
        CW_PolygonFill_CullFaceFront_PolygonOffset_Plus2Plus2 = 114,
        CW_PolygonFill_NoCullFace_PolygonOffset_1_1 = 97,
        CW_PolygonFill_NoCullFace_NoPolygonOffset = 96,
        CW_PolygonFill_NoCullFace_PolygonOffset_Minus3Minus2 = 99,
        CW_PolygonFill_NoCullFace_PolygonOffset_Plus2Plus2 = 98,
        CW_PolygonFill_CullFaceBack_PolygonOffset_05_05 = 108,
        CW_PolygonFill_CullFaceBack_PolygonOffset_Minus_05_Minus1 = 109,
        CW_PolygonFill_CullFaceFront_PolygonOffset_05_05 = 116,
        CW_PolygonFill_CullFaceFront_PolygonOffset_Minus_05_Minus1 = 117,
        CW_PolygonFill_NoCullFace_PolygonOffset_05_05 = 100,
        CW_PolygonFill_NoCullFace_PolygonOffset_Minus_05_Minus1 = 101,
        /// <summary>
        /// DepthBiasEnabled and PolygonOffsetOn share 1 with
        /// CCW_PolygonLine_NoCullFace_PolygonOffset_1_1. FillSolid and CullClockWise repeat 32 and
        /// 64, so these flag names are also full state values.
        /// </summary>
        DepthBiasEnabled = 1,
        PolygonOffsetOn = 1,
        FillSolid = 32,
        CullClockWise = 64,
        /// <summary>
        /// PointSmoothEnabled, MultisampleEnabled, PolygonModeFillAndLine and CCW_PolygonPoint sit
        /// at 128 through 1024. They are above every combined value listed earlier, the highest of
        /// which is 117.
        /// </summary>
        PointSmoothEnabled = 128,
        MultisampleEnabled = 256,
        PolygonModeFillAndLine = 512,
        CCW_PolygonLine = CCW_PolygonLine_NoCullFace,
        CCW_PolygonPoint = 1024,
        CCW_PolygonFill_CullFaceBack = CCW_PolygonFill_CullFaceBack_NoPolygonOffset,
        CCW_PolygonFill_CullFaceBack_PolygonOffset = CCW_PolygonFill_CullFaceBack_PolygonOffset_1_1,
        CCW_PolygonFill_NoCullFace = CCW_PolygonFill_NoCullFace_NoPolygonOffset,
        CCW_PolygonFill_NoCullFace_PolygonOffset = CCW_PolygonFill_NoCullFace_PolygonOffset_1_1,
        /// <summary>
        /// SolidFill, CullNoneSolidFill, NoBackfaceCull and SolidPoints are all 32, so they cannot
        /// be told apart at run time.
        /// </summary>
        SolidFill = CCW_PolygonFill_NoCullFace_NoPolygonOffset,
        CullNoneSolidFill = CCW_PolygonFill_NoCullFace_NoPolygonOffset,
        NoBackfaceCull = CCW_PolygonFill_NoCullFace_NoPolygonOffset,
        SolidPoints = CCW_PolygonFill_NoCullFace_NoPolygonOffset,
        /// <summary>
        /// SolidBack, Quality and RenderSurface are 40, SolidFrontOnBack is 48, and
        /// RasterizerCullBackPntLineAA is 8.
        /// </summary>
        SolidBack = CCW_PolygonFill_CullFaceBack_NoPolygonOffset,
        SolidFrontOnBack = CCW_PolygonFill_CullFaceFront_NoPolygonOffset,
        SolidBackOnForeFrontOnBack = CCW_PolygonFill_CullFaceBack_PolygonOffset_1_1,
        SolidFrontOnBackBackOnFront = CCW_PolygonFill_CullFaceFront_PolygonOffset_1_1,
        Quality = CCW_PolygonFill_CullFaceBack_NoPolygonOffset,
        RenderSurface = CCW_PolygonFill_CullFaceBack_NoPolygonOffset,
        RasterizerCullBackPntLineAA = CCW_PolygonLine_CullFaceBack,
    }

    public enum realisticShadowQualityType : int
    {
        Low = 0,
        Medium = 1,
        High = 2,
    }

    public enum shaderPrimitiveType : int
    {
        /// <summary>
        /// Line and Lines are separate values here, not aliases, and so are Point, Points and Pt;
        /// code that checks one of them does not match the others.
        /// </summary>
        Polygon = 0,
        Line = 1,
        Point = 2,
        Triangle = 3,
        TriangleStripWithAdj = 4,
        Vertex = 5,
        Lines = 6,
        Points = 7,
        Pt = 8,
    }

    public enum shaderType : int
    {
        /// <summary>
        /// Numbered from 0 to 105 in order, with no gaps and no aliases. Default at 65 and Defaults
        /// at 66 are distinct members. Lines at 93 and Points at 96 do not equal
        /// shaderPrimitiveType's Lines at 6 or Points at 7, so casting through int does not carry
        /// the name across.
        /// </summary>
        None = 0,
        CleanDepth = 1,
        ComputeSilho = 2,
        InflateSilho = 3,
        FXAA = 4,
        ViewZFromDepth = 5,
        NormalFromZ = 6,
        BilateralHor = 7,
        BilateralVert = 8,
        ComputeSsao = 9,
        BlendFrozenOverOpaque = 10,
        BlurVert = 11,
        BlurHor = 12,
        DrawActiveOpaque = 13,
        MinDepth = 14,
        NoLights = 15,
        NoLightsThickLines = 16,
        NoLightsThickPoints = 17,
        NoLightsThickLinesStipple = 18,
        NoLightsLinesStipple = 19,
        Outline = 20,
        Texture2DNoLights = 21,
        Texture2DNoLightsWithAlphaMap = 22,
        Texture2DNoLightsModulate = 23,
        Texture2DNoLightsModulateWithAlphaMap = 24,
        Texture2DNoLightsDecal = 25,
        Texture2DNoLightsDecalWithAlphaMap = 26,
        Texture1DNoLights = 27,
        Texture1DNoLightsThickLines = 28,
        Texture2DNoLightsDepth = 29,
        SingleColorModulatedByIntensity = 30,
        SingleColorModulatedByIntensityThickLines = 31,
        SingleColorModulatedByIntensityThickPoints = 32,
        MultiColorNoLights = 33,
        MultiColorNoLightsThickLines = 34,
        MultiColorNoLightsThickPoints = 35,
        MultiColorNoLightsWithNormals = 36,
        MultiColorNoLightsThickLinesPerVertex = 37,
        MultiColorNoLightsThickPointsPerVertex = 38,
        StandardThickLines = 39,
        StandardThickPoints = 40,
        Standard = 41,
        Environment = 42,
        EnvironmentTexture2D = 43,
        EnvironmentTexture2DWithAlphaMap = 44,
        Texture2D = 45,
        Texture2DWithAlphaMap = 46,
        Texture2DDecal = 47,
        Texture2DDecalWithAlphaMap = 48,
        MultiColor = 49,
        MultiColorSelected = 50,
        EnvironmentMulticolor = 51,
        Texture1D = 52,
        EnvironmentTexture1D = 53,
        StandardShadow = 54,
        EnvironmentShadow = 55,
        EnvironmentTexture2DShadow = 56,
        EnvironmentTexture2DShadowWithAlphaMap = 57,
        Texture2DShadow = 58,
        Texture2DShadowWithAlphaMap = 59,
        MultiColorShadow = 60,
        EnvironmentMulticolorShadow = 61,
        Texture1DShadow = 62,
        EnvironmentTexture1DShadow = 63,
        WriteDepth = 64,
        Default = 65,
        Defaults = 66,
        Basic = 67,
        BasicWireframe = 68,
        FlatColor = 69,
        FlatNoColor = 70,
        Diffuse = 71,
        DiffuseTexture1 = 72,
        DiffuseTexture2 = 73,
        DiffuseMap = 74,
        DiffuseMapAlpha = 75,
        DiffuseMapAlphaLighting = 76,
        DiffuseMapLighting = 77,
        AmbientPlusSpecularMulticolor = 78,
        PhongNoColor = 79,
        PhongMaterialsNoColor = 80,
        PhongNoEffects = 81,
        TextureMosaic = 82,
        UniformColorNoLightAndFinalColorID = 83,
        UniformColorDisjointLinesNoLightAndFinalColorID = 84,
        UniformColorLinesNoLightAndFinalColorID = 85,
        BasicTexture = 86,
        BasicTextureWithTransparency = 87,
        FragmentColor = 88,
        HallOfFame = 89,
        HardwareLight = 90,
        HardwareLightWithBasicTexture = 91,
        HardwareLightWithBasicTextureWithTransparency = 92,
        Lines = 93,
        NoShading = 94,
        PointCloudDefault = 95,
        Points = 96,
        RdrFontAntialiased = 97,
        SelectedFacesWithAdjacency = 98,
        TextureBrushShadows = 99,
        TextureDiffuseQuad = 100,
        UnshadedVertexColor = 101,
        VFragWireframe = 102,
        VectorWithQuadsVerticalGradient = 103,
        Vertices = 104,
        Simple = 105,
    }

    public enum shadowType : int
    {
        None = 0,
        Planar = 1,
        Realistic = 2,
        /// <summary>
        /// GroundShadow and ShadowMap repeat Planar and Realistic, and Playback adds the value 3.
        /// </summary>
        GroundShadow = Planar,
        ShadowMap = Realistic,
        Playback = 3,
    }

    public enum stateEnableType : int
    {
        /// <summary>
        /// Off is 0 and On is 1, matching a bool converted to 0 or 1.
        /// </summary>
        Off = 0,
        On = 1,
    }

    public enum stencilFuncMaskType : int
    {
        Zero = 0,
        One = 1,
        /// <summary>
        /// FF holds the value 2, so casting it to int yields 2, not 255.
        /// </summary>
        FF = 2,
    }

    public enum stencilFuncType : int
    {
        Always = 0,
        Equal = 1,
        Never = 2,
        NotEqual = 3,
        Greater = 4,
        GreaterEqual = 5,
        Less = 6,
        LessEqual = 7,
    }

    public enum stencilOpActionType : int
    {
        Replace = 0,
        Keep = 1,
        Invert = 2,
        Zero = 3,
        Increment = 4,
        Decrement = 5,
    }

    public enum textureEnvironmentType : int
    {
        Modulate = 0,
        Replace = 1,
        Decal = 2,
    }

    /// <summary>
    /// This is the only byte-backed enum in the file. Disabled shares 0 with Nearest, so a disabled
    /// filter compares equal to Nearest.
    /// </summary>
    public enum textureFilteringFunctionType : byte
    {
        Nearest = 0,
        Linear = 1,
        NearestMipmapNearest = 2,
        LinearMipmapNearest = 3,
        NearestMipmapLinear = 4,
        LinearMipmapLinear = 5,
        Disabled = Nearest,
    }
}
