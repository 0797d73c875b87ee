/*
 * Builds OpenGL shader programs by starting a ShaderBuilder from embedded byte resources, adding
 * named defines and options, and returning the finished GLShader. The constructor used decides
 * what the factory can build. Only the five-argument constructor sets the render context, lights,
 * shadow quality, background and environment flag, which the lit, material, composite and wrapping
 * methods read. The bool and int constructors set only the overlay lighting flag or the sample
 * count. The private helpers turn the stored lights, shadow quality and background style into
 * define lists that several shaders share.
 */
using System;
using System.Globalization;
using devDept;
using devDept.Eyeshot;
using devDept.Graphics;

#region ShaderFactory

internal sealed class ShaderFactory
{
    #region Constructors

    /// <summary>
    /// Leaves every field at its default: no render context, no lights, no environment, zero
    /// samples and lightingBlinnPhong true.
    /// </summary>
    public ShaderFactory() { }

    /// <summary>
    /// Only CreateOverlayShader reads this flag.
    /// </summary>
    public ShaderFactory(bool lighting) { lightingBlinnPhong = lighting; }

    /// <summary>
    /// samples is read only by CreateSampledShader and CreateSamplerShader.
    /// </summary>
    public ShaderFactory(int samples) { this.samples = samples; }

    public ShaderFactory(OglRenderContext rc, bool environment, LightSettings[] lights, realisticShadowQualityType? shadowQuality, IBackgroundSettings background)
    {
        this.rc = rc;
        this.environment = environment;
        this.lights = lights;
        // A null shadowQuality leaves the field at the enum's default value instead of throwing.
        if (shadowQuality != null) this.shadowQuality = shadowQuality.Value;
        this.background = background;
    }

    #endregion


    #region Methods

    /// <summary>
    /// Maps the stored quality to an extra define name: High and Medium each have one, and every
    /// other value yields null.
    /// </summary>
    private string CreateShadowType()
    {
        switch (shadowQuality)
        {
            case realisticShadowQualityType.High:
                return ResourceStrings.GetString(-539437);
            case realisticShadowQualityType.Medium:
                return ResourceStrings.GetString(-539450);
            default:
                return null;
        }
    }

    /// <summary>
    /// Builds the light-count defines. For 1 to 8 lights it returns the first n entries of a fixed
    /// sequence followed by one closing entry shared by every case, so 3 lights give four strings.
    /// Zero lights give an empty array and more than eight throw EyeshotException. lights is read
    /// without a null check, and only the five-argument constructor assigns it.
    /// </summary>
    private string[] CreateLights()
    {
        switch (lights.Length)
        {
            case 8:
                return new string[] { ResourceStrings.GetString(-539415), ResourceStrings.GetString(-539877), ResourceStrings.GetString(-539883),
                    ResourceStrings.GetString(-539897), ResourceStrings.GetString(-539855), ResourceStrings.GetString(-539869),
                    ResourceStrings.GetString(-539811), ResourceStrings.GetString(-539825), ResourceStrings.GetString(-539783) };
            case 7:
                return new string[] { ResourceStrings.GetString(-539415), ResourceStrings.GetString(-539877), ResourceStrings.GetString(-539883),
                    ResourceStrings.GetString(-539897), ResourceStrings.GetString(-539855), ResourceStrings.GetString(-539869),
                    ResourceStrings.GetString(-539811), ResourceStrings.GetString(-539783) };
            case 6:
                return new string[] { ResourceStrings.GetString(-539415), ResourceStrings.GetString(-539877), ResourceStrings.GetString(-539883),
                    ResourceStrings.GetString(-539897), ResourceStrings.GetString(-539855), ResourceStrings.GetString(-539869),
                    ResourceStrings.GetString(-539783) };
            case 5:
                return new string[] { ResourceStrings.GetString(-539415), ResourceStrings.GetString(-539877), ResourceStrings.GetString(-539883),
                    ResourceStrings.GetString(-539897), ResourceStrings.GetString(-539855), ResourceStrings.GetString(-539783) };
            case 4:
                return new string[] { ResourceStrings.GetString(-539415), ResourceStrings.GetString(-539877), ResourceStrings.GetString(-539883),
                    ResourceStrings.GetString(-539897), ResourceStrings.GetString(-539783) };
            case 3:
                return new string[] { ResourceStrings.GetString(-539415), ResourceStrings.GetString(-539877), ResourceStrings.GetString(-539883),
                    ResourceStrings.GetString(-539783) };
            case 2:
                return new string[] { ResourceStrings.GetString(-539415), ResourceStrings.GetString(-539877), ResourceStrings.GetString(-539783) };
            case 1:
                return new string[] { ResourceStrings.GetString(-539415), ResourceStrings.GetString(-539783) };
            case 0:
                return Array.Empty<string>();
            default:
                throw new EyeshotException(ResourceStrings.GetString(-539808));
        }
    }

    /// <summary>
    /// Always the same four names. The first is the define GetBackgroundDefines adds for every
    /// environment style, and the other three are its style-specific ones.
    /// </summary>
    private static string[] CreateClippingPlane()
    {
        return new string[] { ResourceStrings.GetString(-539715), ResourceStrings.GetString(-539732), ResourceStrings.GetString(-539692), ResourceStrings.GetString(-539708) };
    }

    /// <summary>
    /// Returns an empty array when environment is off or the style is not listed. Otherwise it
    /// returns the base environment define plus one for the style: LinearGradient yields two
    /// entries, while None and Solid yield only the base one. background is read only when
    /// environment is true, and the same constructor sets both.
    /// </summary>
    private string[] GetBackgroundDefines()
    {
        if (environment)
        {
            switch (background.StyleMode)
            {
                case backgroundStyleType.CubicGradient:
                    return new string[] { ResourceStrings.GetString(-539715), ResourceStrings.GetString(-539732) };
                case backgroundStyleType.Image:
                    return new string[] { ResourceStrings.GetString(-539715), ResourceStrings.GetString(-539692) };
                case backgroundStyleType.LinearGradient:
                    return new string[] { ResourceStrings.GetString(-539715), ResourceStrings.GetString(-539708) };
                case backgroundStyleType.None:
                case backgroundStyleType.Solid:
                    return new string[] { ResourceStrings.GetString(-539715) };
            }
        }
        return Array.Empty<string>();
    }

    /// <summary>
    /// The only reader of lightingBlinnPhong, which picks between two values for the same setting;
    /// secondPass adds the define that CreateSampledShader also uses.
    /// </summary>
    internal GLShader CreateOverlayShader(bool secondPass)
    {
        return new ShaderBuilder<OglRenderContext.sq>(null)
            .Begin(null, ControlResources.GetBytes01())
            .ApplyDefine(secondPass ? ResourceStrings.GetString(-539677) : null, false, true)
            .ApplySet(ResourceStrings.GetString(-540142), lightingBlinnPhong ? ResourceStrings.GetString(-558191) : ResourceStrings.GetString(-558151), false, true)
            .CreateShader();
    }

    internal GLShader CreateBackgroundShader()
    {
        return new ShaderBuilder<OglRenderContext.su>(null)
            .Begin(null, ControlResources.GetBytes07())
            .ApplyDefines(GetBackgroundDefines(), true, true)
            .CreateShader();
    }

    /// <summary>
    /// Differs from CreateSamplerShader only by the extra define before the sample setting; the
    /// count is formatted with the invariant culture, so 4 samples become "4".
    /// </summary>
    internal GLShader CreateSampledShader()
    {
        return new ShaderBuilder<OglRenderContext.sp>(null)
            .Begin(null, ControlResources.GetBytes08())
            .ApplyDefine(ResourceStrings.GetString(-539677), false, true)
            .ApplySet(ResourceStrings.GetString(-540154), samples.ToString(CultureInfo.InvariantCulture), false, true)
            .CreateShader();
    }

    internal GLShader CreateSamplerShader()
    {
        return new ShaderBuilder<OglRenderContext.sp>(null)
            .Begin(null, ControlResources.GetBytes08())
            .ApplySet(ResourceStrings.GetString(-540154), samples.ToString(CultureInfo.InvariantCulture), false, true)
            .CreateShader();
    }

    internal GLShader CreateFlatShader()
    {
        return new ShaderBuilder<OglRenderContext.sl>(null)
            .Begin(null, ControlResources.GetBytes09())
            .CreateShader();
    }

    internal GLShader CreateEdgeShader()
    {
        return new ShaderBuilder<OglRenderContext.sj>(null)
            .Begin(null, ControlResources.GetBytes10())
            .CreateShader();
    }

    internal GLShader CreatePointShader()
    {
        return new ShaderBuilder<OglRenderContext.sv>(null)
            .Begin(null, ControlResources.GetBytes03())
            .CreateShader();
    }

    internal GLShader CreateGradientShader()
    {
        return new ShaderBuilder<OglRenderContext.sm>(null)
            .Begin(null, ControlResources.GetBytes13())
            .ApplyDefines(GetBackgroundDefines(), true, true)
            .CreateShader();
    }

    /// <summary>
    /// Starts from the shared two-resource program with the base, background and light defines,
    /// then adds optional parts in a fixed order: lighting, environment background, shadows,
    /// per-vertex color and second pass. It always calls CreateLights and passes rc, so it needs an
    /// instance built with the five-argument constructor.
    /// </summary>
    internal GLShader CreateRealisticShader<T>(bool lighting, bool receiveShadows, bool attributeColor, bool blockAttributeColor, bool renderSecondPass, bool gamma) where T : ShaderBase, new()
    {
        ShaderBuilder<T> builder = new ShaderBuilder<T>(rc);
        builder.Begin(ControlResources.GetBytes20(), ControlResources.GetBytes19())
            .ApplyDefine(ResourceStrings.GetString(-540108), false, true)
            .ApplyDefine(ResourceStrings.GetString(-540067), true, true)
            .ApplyDefine(ResourceStrings.GetString(-540093), true, true)
            .ApplyDefines(GetBackgroundDefines(), true, true)
            .ApplyDefines(CreateLights(), true, true)
            .ApplyLights(true)
            .ApplyTexture(textureEnvironmentType.Normal)
            .ApplySRGB(gamma);

        if (lighting)
            builder.ApplyDefine(lighting ? ResourceStrings.GetString(-540036) : null, true, true)
                .ApplyLighting(true);

        if (environment)
            builder.ApplyDefine(ResourceStrings.GetString(-539715), true, true)
                .ApplyBackground(background);

        // Shadows add a base define, the quality define from CreateShadowType and dual-pass shadow
        // mapping.
        if (receiveShadows)
            builder.ApplyDefine(ResourceStrings.GetString(-540061), true, true)
                .ApplyDefine(CreateShadowType(), true, true)
                .ApplyShadowMapping(shadowType.DualPass);

        // attributeColor takes precedence: when both flags are set, only the attribute-color
        // define is added.
        if (attributeColor)
            builder.ApplyDefine(ResourceStrings.GetString(-540002), false, true)
                .ApplyDefine(ResourceStrings.GetString(-540024), true, true);
        else if (blockAttributeColor)
            builder.ApplyDefine(ResourceStrings.GetString(-540002), false, true)
                .ApplyDefine(ResourceStrings.GetString(-539969), true, true);

        if (renderSecondPass)
            builder.ApplyDefine(ResourceStrings.GetString(-539986), false, true)
                .ApplySecondPass(true);

        return builder.CreateShader();
    }

    internal GLShader CreateSilhouetteShader()
    {
        return new ShaderBuilder<OglRenderContext.sz>(null)
            .Begin(null, ControlResources.GetBytes14())
            .CreateShader();
    }

    internal GLShader CreateDepthShader()
    {
        return new ShaderBuilder<OglRenderContext.si>(null)
            .Begin(null, ControlResources.GetBytes15())
            .CreateShader();
    }

    internal GLShader CreateReflectionShader()
    {
        return new ShaderBuilder<OglRenderContext.sr>(null)
            .Begin(null, ControlResources.GetBytes17())
            .ApplyDefines(GetBackgroundDefines(), true, true)
            .CreateShader();
    }

    /// <summary>
    /// Same base as CreateRealisticShader, but always lit and without the environment, color or
    /// second-pass options; here the light defines are applied with false as the second argument
    /// instead of true.
    /// </summary>
    internal GLShader CreateShadowedShader<T>(bool receiveShadows) where T : ShaderBase, new()
    {
        ShaderBuilder<T> builder = new ShaderBuilder<T>(rc)
            .Begin(ControlResources.GetBytes20(), ControlResources.GetBytes19())
            .ApplyDefine(ResourceStrings.GetString(-540108), false, true)
            .ApplyDefine(ResourceStrings.GetString(-540036), true, true)
            .ApplyDefine(ResourceStrings.GetString(-540093), true, true)
            .ApplyDefines(GetBackgroundDefines(), true, true)
            .ApplyDefines(CreateLights(), false, true)
            .ApplyLights(true)
            .ApplyLighting(true)
            .ApplyTexture(textureEnvironmentType.Normal);

        if (receiveShadows)
            builder.ApplyDefine(ResourceStrings.GetString(-540061), true, true)
                .ApplyDefine(CreateShadowType(), true, true)
                .ApplyShadowMapping(shadowType.DualPass);

        return builder.CreateShader();
    }

    /// <summary>
    /// Never reads the lights, so it depends only on rc, environment and background.
    /// </summary>
    internal GLShader CreateUnlitShader<T>() where T : ShaderBase, new()
    {
        ShaderBuilder<T> builder = new ShaderBuilder<T>(rc)
            .Begin(ControlResources.GetBytes20(), ControlResources.GetBytes19())
            .ApplyDefine(ResourceStrings.GetString(-540108), false, true)
            .ApplyTexture(textureEnvironmentType.Normal);

        if (environment)
            builder.ApplyDefine(ResourceStrings.GetString(-539715), true, true)
                .ApplyBackground(background);

        return builder.CreateShader();
    }

    internal GLShader CreateWireShader()
    {
        return new ShaderBuilder<OglRenderContext.sx>(null)
            .Begin(null, ControlResources.GetBytes05())
            .ApplyDefine(ResourceStrings.GetString(-540108), false, true)
            .CreateShader();
    }

    internal GLShader CreateVolumeShader()
    {
        return new ShaderBuilder<OglRenderContext.ta>(null)
            .Begin(null, ControlResources.GetBytes18())
            .CreateShader();
    }

    /// <summary>
    /// A fixed texturing program on the GL1 texture environment with no options; like the unlit
    /// shader, it never reads the lights.
    /// </summary>
    internal GLShader CreateTexturedShader<T>() where T : ShaderBase, new()
    {
        return new ShaderBuilder<T>(rc)
            .Begin(ControlResources.GetBytes20(), ControlResources.GetBytes19())
            .ApplyDefine(ResourceStrings.GetString(-539938), false, true)
            .ApplyDefine(ResourceStrings.GetString(-539968), true, false)
            .ApplyDefines(GetBackgroundDefines(), true, true)
            .ApplyTexturing(true)
            .ApplyTexture(textureEnvironmentType.GL1)
            .CreateShader();
    }

    /// <summary>
    /// Like CreateShadowedShader, but without the lighting define and the ApplyLighting call, and
    /// with the light defines applied before the background defines.
    /// </summary>
    internal GLShader CreateMaterialShader<T>(bool receiveShadows) where T : ShaderBase, new()
    {
        ShaderBuilder<T> builder = new ShaderBuilder<T>(rc)
            .Begin(ControlResources.GetBytes20(), ControlResources.GetBytes19())
            .ApplyDefine(ResourceStrings.GetString(-540108), false, true)
            .ApplyDefine(ResourceStrings.GetString(-540093), true, true)
            .ApplyDefines(CreateLights(), true, true)
            .ApplyDefines(GetBackgroundDefines(), true, true)
            .ApplyLights(true)
            .ApplyTexture(textureEnvironmentType.Normal);

        if (receiveShadows)
            builder.ApplyDefine(ResourceStrings.GetString(-540061), true, true)
                .ApplyDefine(CreateShadowType(), true, true)
                .ApplyShadowMapping(shadowType.DualPass);

        return builder.CreateShader();
    }

    /// <summary>
    /// Chooses exactly one texture path: cubeMap wins over standardMaterial, and with neither the
    /// GL1 path is used. A color define is always present, chosen by attributeColor. CreateLights
    /// runs only when multipleLights is set, so a factory without lights can still build this
    /// shader with multipleLights false.
    /// </summary>
    internal GLShader CreateCompositeShader<T>(bool multipleLights, bool attributeColor, bool receiveShadows, bool cubeMap, bool standardMaterial, bool renderSecondPass, bool gamma) where T : ShaderBase, new()
    {
        ShaderBuilder<T> builder = new ShaderBuilder<T>(rc)
            .Begin(ControlResources.GetBytes20(), ControlResources.GetBytes19())
            .ApplyDefine(ResourceStrings.GetString(-540002), false, true)
            .ApplyDefine(attributeColor ? ResourceStrings.GetString(-540024) : ResourceStrings.GetString(-539969), true, true)
            .ApplyDefines(GetBackgroundDefines(), true, true)
            .ApplySRGB(gamma);

        if (cubeMap)
            builder.ApplyDefine(ResourceStrings.GetString(-539930), false, true)
                .ApplyTexture(textureEnvironmentType.Cube);
        else if (standardMaterial)
            builder.ApplyDefine(ResourceStrings.GetString(-540108), false, true)
                .ApplyTexture(textureEnvironmentType.Normal);
        else
            builder.ApplyDefine(ResourceStrings.GetString(-539938), false, true)
                .ApplyTexture(textureEnvironmentType.GL1);

        if (multipleLights)
            builder.ApplyDefine(ResourceStrings.GetString(-540093), true, true)
                .ApplyDefines(CreateLights(), false, true)
                .ApplyLights(true);

        if (receiveShadows)
            builder.ApplyDefine(ResourceStrings.GetString(-540061), false, true)
                .ApplyDefine(CreateShadowType(), true, true)
                .ApplyShadowMapping(shadowType.DualPass);

        if (renderSecondPass)
            builder.ApplyDefine(ResourceStrings.GetString(-539986), false, true)
                .ApplySecondPass(true);

        return builder.CreateShader();
    }

    internal GLShader CreateLineShader()
    {
        return new ShaderBuilder<OglRenderContext.so>(null)
            .Begin(null, ControlResources.GetBytes06())
            .ApplyDefine(ResourceStrings.GetString(-540108), false, true)
            .CreateShader();
    }

    /// <summary>
    /// Adds clipping-plane and background defines to an existing shader. The type checks run in
    /// order and the first match wins, so a derived type must be tested before its base; any other
    /// shader type throws EyeshotException.
    /// </summary>
    internal GLShader WrapShader(GLShader shader)
    {
        if (shader is PlainShader)
            return Wrap<PlainShader>();
        if (shader is TexturedShader)
            return Wrap<TexturedShader>();
        if (shader is LitShader)
            return Wrap<LitShader>();
        if (shader is ReflectionShader)
            return Wrap<ReflectionShader>();

        throw new EyeshotException(ResourceStrings.GetString(-540406));

        // The local function captures shader and hands it to a new builder as its base. Its
        // constraint means every wrapped type is ReflectionShader or derives from it.
        GLShader Wrap<T>() where T : ReflectionShader, new()
        {
            return new ShaderBuilder<T>(rc, (ShaderBase)shader)
                .ApplyClippingDefines(CreateClippingPlane(), true, true)
                .ApplyDefines(GetBackgroundDefines(), true, true)
                .ApplyBackground(background)
                .CreateShader();
        }
    }

    #endregion


    #region Fields

    /// <summary>
    /// Only the five-argument constructor sets rc, lights, shadowQuality, background and
    /// environment; the other constructors leave them null, default or false.
    /// </summary>
    private readonly OglRenderContext rc;
    private readonly LightSettings[] lights;
    private readonly realisticShadowQualityType shadowQuality;
    private readonly IBackgroundSettings background;
    private readonly bool environment;
    /// <summary>
    /// Zero unless set by the int constructor.
    /// </summary>
    private readonly int samples;
    /// <summary>
    /// Defaults to true; only the bool constructor changes it.
    /// </summary>
    private readonly bool lightingBlinnPhong = true;

    #endregion
}

#endregion ShaderFactory
