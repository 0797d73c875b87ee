/*
 * Builds a reflection shader: it splices view setup, background shading and reflection code into
 * the vertex and fragment sources, then sets per-frame uniforms for the background and the
 * reflection plane. The background style used during composition is remembered, and SetParameters
 * recompiles whenever the incoming style differs, which keeps the compiled source in step with the
 * background. The background texture lives on texture unit 2, and Enable, Disable and the sampler
 * uniforms all work with that unit while leaving unit 0 active.
 */
using devDept.Eyeshot.Control;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using devDept.Eyeshot;
using OpenGL;
using devDept.Graphics;

internal class ReflectionShader : BoolConverter
{
    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="parameters">A collection of parameters that affect the reflection shader.</param>
    public ReflectionShader(ReflectionShaderParameters parameters) : base(parameters) {
    }
    public ReflectionShader()
    {
    }

    #endregion

    #region Properties

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected int TextureTarget;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private backgroundStyleType backgroundStyle;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string viewSetupCode;

    #endregion

    #region Methods

    /// <inheritdoc />
    public override void Initialize(ShaderParameters shaderParameters)
    {
        // viewSetupCode is assigned before base.Initialize so that it is already set if
        // composition runs during the base initialization; ComposeStrings splices it into
        // vertexCode.
        this.viewSetupCode = StringTable.lha(873616881);
        base.Initialize(shaderParameters);
    }

    /// <summary>
    /// Records the style in backgroundStyle, which SetParameters compares against to decide whether
    /// to recompile. It then returns the fragment template with its two placeholders replaced by
    /// the strings chosen for that style.
    /// </summary>
    private string ComposeBackgroundShading(backgroundStyleType style) {
        this.backgroundStyle = style;

        string fShading = StringTable.lha(873613845);

        string backgroundPlaceholder = string.Empty;
        string shadowImagePlaceholder = string.Empty;

        switch (style)
        {
            // None and Solid share one pair of replacements, and SetParameters likewise fills both
            // with a single color. Any style outside these cases leaves both replacements empty.
            case backgroundStyleType.None:
            case backgroundStyleType.Solid:
                shadowImagePlaceholder = StringTable.lha(873614002);
                backgroundPlaceholder = StringTable.lha(873613998);
                break;
            case backgroundStyleType.LinearGradient:
                shadowImagePlaceholder = StringTable.lha(873613967);
                backgroundPlaceholder = StringTable.lha(873614197);
                break;
            case backgroundStyleType.CubicGradient:
                shadowImagePlaceholder = StringTable.lha(873614232);
                backgroundPlaceholder = StringTable.lha(873613323);
                break;
            case backgroundStyleType.Image:
                shadowImagePlaceholder = StringTable.lha(873613485);
                backgroundPlaceholder = StringTable.lha(873613699);
                break;
        }

        fShading = fShading.Replace(StringTable.lha(873614973), backgroundPlaceholder);
        fShading = fShading.Replace(StringTable.lha(873614934), shadowImagePlaceholder);
        return fShading;
    }

    protected override void ComposeStrings(realisticShadowQualityType shadowQuality, BackgroundSettings background, LightSettings[] lights)
    {
        // The vertex source is edited through jnt by reference, each call getting a key and a
        // value, including the view setup that Initialize stored.
        jnt(ref vertexCode, StringTable.lha(873614923), StringTable.lha(873615018));
        jnt(ref vertexCode, StringTable.lha(873615046), this.viewSetupCode);
        jnt(ref vertexCode, StringTable.lha(873615915), this.jno);

        jnt(ref fragmentCode, StringTable.lha(873615140), ComposeBackgroundShading(background.StyleMode));
        // The non-translucent surface snippet is a local copy that is edited only when jnj is set,
        // then spliced into fragmentCode as a whole.
        var hasNonTranslucentSurfaces = StringTable.lha(873615116);
        if (this.jnj)
        {
            jnt(ref hasNonTranslucentSurfaces, StringTable.lha(873615318), StringTable.lha(873615308));
        }
        jnt(ref fragmentCode, StringTable.lha(873614923), hasNonTranslucentSurfaces);

        jnt(ref fragmentCode, StringTable.lha(873614358), StringTable.lha(873614349));

        // jnj picks one of two fragment variants for the same key; the same flag also gates
        // SetParametersForShadow.
        if (this.jnj)
        {
            jnt(ref fragmentCode, StringTable.lha(873617420), StringTable.lha(873614486));
        }
        else
        {
            jnt(ref fragmentCode, StringTable.lha(873617420), StringTable.lha(873614754));
        }

        // The base composition runs last, after these local edits to vertexCode and fragmentCode.
        base.ComposeStrings(shadowQuality, background, lights);
    }

    // Viewport and background setup
    public override void SetParameters(object parameters)
    {
        // The cast throws InvalidCastException for any object that is not
        // ReflectionShaderParameters.
        ReflectionShaderParameters sp = (ReflectionShaderParameters)parameters;

        int[] vf = sp.ViewFrame;
        BackgroundSettings background = (BackgroundSettings)sp.Background;
        // A style change since the last composition triggers jnp and Compile before
        // base.SetParameters, so the base parameters and the uniform calls below run after the
        // recompile.
        if (this.backgroundStyle != background.StyleMode)
        {
            // the background style changed, so a new shader is compiled in response.
            jnp(sp.ShadowQuality, background, sp.RenderContext.ActiveLights);
            Compile(sp.RenderContext);
        }

        base.SetParameters(sp);

        // Binds the background texture to unit 2, the same sampler index that the CubicGradient
        // and Image cases set to 2.
        sp.Background.SetTexture(sp.RenderContext, TextureBase.textureUnitType.Texture2);

        Color color;
        float[] bottomcolor, topcolor;
        // Colors become 0–1 floats by dividing each byte by 255, e.g. R 255 gives 1.0 and R 51
        // gives 0.2.
        color = RenderContextUtility.ConvertColor(background.BottomColor);
        bottomcolor = new float[4] { (float)color.R / 255, (float)color.G / 255, (float)color.B / 255, (float)color.A / 255 };
        color = RenderContextUtility.ConvertColor(background.TopColor);
        topcolor = new float[4] { (float)color.R / 255, (float)color.G / 255, (float)color.B / 255, (float)color.A / 255 };

        switch (background.StyleMode)
        {
            case backgroundStyleType.None:
                // None takes the parent's back color and Solid takes the top color, and both go
                // into the same uniform.
                color = sp.ParentBackColor;
                gl.Uniform4f(GetUniformLocation(StringTable.lha(873611864)), (float)color.R / 255, (float)color.G / 255, (float)color.B / 255, (float)color.A / 255);
                break;
            case backgroundStyleType.Solid:
                gl.Uniform4f(GetUniformLocation(StringTable.lha(873611864)), topcolor[0], topcolor[1], topcolor[2], topcolor[3]);
                break;
            // The gradient receives the viewport height scaled by DrawScale, the frame's y origin,
            // and the zoom rectangle's Y divided by the viewport height.
            case backgroundStyleType.LinearGradient:

                gl.Uniform4f(GetUniformLocation(StringTable.lha(873611851)), bottomcolor[0], bottomcolor[1], bottomcolor[2], bottomcolor[3]);
                gl.Uniform4f(GetUniformLocation(StringTable.lha(873611864)), topcolor[0], topcolor[1], topcolor[2], topcolor[3]);

                gl.Uniform1f(GetUniformLocation(StringTable.lha(873611961)), vf[3] * sp.DrawScale);
                gl.Uniform1f(GetUniformLocation(StringTable.lha(873611922)), vf[1]);
                gl.Uniform1f(GetUniformLocation(StringTable.lha(873611929)), sp.ZoomRect.Y / vf[3]);

                break;

            case backgroundStyleType.CubicGradient:

                gl.Uniform1i(GetUniformLocation(StringTable.lha(873612019)), 2);
                this.TextureTarget = (int)gl.TEXTURE_2D;

                gl.Uniform1f(GetUniformLocation(StringTable.lha(873611961)), vf[3] * sp.DrawScale);
                gl.Uniform1f(GetUniformLocation(StringTable.lha(873611922)), vf[1]);
                gl.Uniform1f(GetUniformLocation(StringTable.lha(873611929)), sp.ZoomRect.Y / vf[3]);

                break;
            case backgroundStyleType.Image:
                {
                    gl.Uniform1i(GetUniformLocation(StringTable.lha(873612019)), 2);
                    this.TextureTarget = (int)gl.TEXTURE_2D;

                    // GetImageScale reports the bitmap's scaled size through out parameters. Each
                    // ratio divides the viewport size by the scaled size times the scale, e.g.
                    // width 800, scaled width 400, scale 1 gives ratioScaleX 2.
                    float scale = background.GetImageScale(vf[2], vf[3], out float bitmapScaledWidth, out float bitmapScaledHeight);
                    var ratioScaleX = vf[2] / (bitmapScaledWidth * scale);
                    var ratioScaleY = vf[3] / (bitmapScaledHeight * scale);
                    // The offsets divide the zoom rectangle's origin by the viewport width and
                    // height.
                    float imageOffsetX = sp.ZoomRect.X / vf[2];
                    float imageOffsetY = sp.ZoomRect.Y / vf[3];

                    var viewFrameX = vf[0];
                    var viewFrameY = vf[1];

                    gl.Uniform1f(GetUniformLocation(StringTable.lha(873612009)), ratioScaleX);
                    gl.Uniform1f(GetUniformLocation(StringTable.lha(873611979)), ratioScaleY);

                    gl.Uniform1f(GetUniformLocation(StringTable.lha(873612069)), vf[2]);
                    gl.Uniform1f(GetUniformLocation(StringTable.lha(873611961)), vf[3]);
                    gl.Uniform1f(GetUniformLocation(StringTable.lha(873612057)), viewFrameX);
                    gl.Uniform1f(GetUniformLocation(StringTable.lha(873611922)), viewFrameY);
                    gl.Uniform1f(GetUniformLocation(StringTable.lha(873612036)), imageOffsetX);
                    gl.Uniform1f(GetUniformLocation(StringTable.lha(873611929)), imageOffsetY);
                    gl.Uniform1f(GetUniformLocation(StringTable.lha(873612158)), (float)sp.DrawScale);
                }
                break;
            default:
                // Any other style clears TextureTarget, while the CubicGradient and Image cases
                // set it to TEXTURE_2D.
                this.TextureTarget = 0;
                break;
        }

        gl.Uniform1f(GetUniformLocation(StringTable.lha(873612138)), sp.ReflectionIntensity);

        // The plane's D term is negated and narrowed to float, and the maximum height is scaled to
        // 80%, e.g. 10 gives 8. The normal is sent with w set to 0.
        float distanceFromOriginToPlane = (float)-sp.ReflectionPlane.Equation.D;
        gl.Uniform1f(GetUniformLocation(StringTable.lha(873612096)), sp.ReflectionMaxHeight * 0.8f);
        gl.Uniform1f(GetUniformLocation(StringTable.lha(873612219)), distanceFromOriginToPlane);
        gl.Uniform4f(GetUniformLocation(StringTable.lha(873612207)), (float)sp.ReflectionPlaneNormal.X, (float)sp.ReflectionPlaneNormal.Y, (float)sp.ReflectionPlaneNormal.Z, 0f);

    }
    public override void SetParametersForShadow(object parameters)
    {
        // Without jnj neither the base shadow parameters nor the pass count are set, so the call
        // does nothing.
        if(this.jnj)
        {
            base.SetParametersForShadow(parameters);
            ShaderParameters sp = (ShaderParameters)parameters;
            gl.Uniform1i(GetUniformLocation(StringTable.lha(873612189)), sp.NumberOfPasses);
        }
    }

    #endregion

    public override bool Enable(RenderContextBase renderContext)
    {
        if (!base.Enable(renderContext)) return false;
        // After a successful base enable, unit 2 is activated and then unit 0, which leaves unit 0
        // active. A failed base enable returns false before any unit is touched.
        renderContext.SetActiveTexture(TextureBase.textureUnitType.Texture2);
        renderContext.SetActiveTexture(TextureBase.textureUnitType.Texture0);
        return true;

    }

    public override void Disable(RenderContextBase renderContext)
    {
        base.Disable(renderContext);
        // gl.Disable on texture targets affects the active unit, so unit 2 is selected first to
        // turn off 1D and 2D texturing there, and unit 0 is then restored.
        renderContext.SetActiveTexture(TextureBase.textureUnitType.Texture2);
        gl.Disable(gl.TEXTURE_1D);
        gl.Disable(gl.TEXTURE_2D);
        renderContext.SetActiveTexture(TextureBase.textureUnitType.Texture0);
    }

    #region Data
    [SpecialName]
    internal override bool __n10c6be1c6cedf83b20226be5()
    {
        return true;
    }

    public override string ToString()
    {
        return StringTable.lha(873640664) + base.ToString();
    }
    #endregion
}
