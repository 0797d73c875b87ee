/*
 * Builds vertex and fragment shader source for a GLShader and then sends per-draw uniforms to the
 * built program. The base text comes from the string table and is rewritten by string replacements
 * chosen from the lighting, multicolor, texture, intensity and realistic-shadow flags.
 * ApplyParameters copies the flags from ShaderParameters and reloads the base text, and
 * ComposeStrings then edits vertexCode and fragmentCode in place, so the text must be reloaded
 * before each new composition, which Rebuild does before calling Create. ComposeStrings also
 * records the light count from the LightSettings array, and SetParameters and
 * SetParametersForShadow later use that count to size the per-light uniform arrays they upload.
 * SetParameters writes the shadow uniforms only when both lighting and realistic shadow are on.
 */
#nullable enable annotations
#nullable disable warnings

using System.Diagnostics;
using System.Globalization;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Graphics;

internal class BoolConverter : GLShader
{
    #region Fields

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int lightCount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected internal bool colorsModulatedByIntensity;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected internal bool lighting;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool multicolor;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected bool useShadow;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected internal bool alphaMap;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected internal bool texture1D;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected bool texture2D;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected internal textureEnvironmentType textureEnvironment;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    protected string shadowMapName = StringTable.GetString(873609711);

    #endregion

    public BoolConverter(ShaderParameters shaderParameters)
        : this()
    {
        // ApplyParameters also reloads the base source, so a shader built this way starts with
        // unedited text.
        ApplyParameters(shaderParameters);
    }

    public BoolConverter()
    {
    }

    public void Rebuild(realisticShadowQualityType realisticShadowQuality, BackgroundSettings backgroundSettings, LightSettings[] lightSettings)
    {
        // The base text is reloaded after Dispose because ComposeStrings rewrites vertexCode and
        // fragmentCode in place; reloading leaves unedited text in place for the Create call that
        // follows.
        Dispose();
        LoadSourceCode();
        Create(realisticShadowQuality, backgroundSettings, lightSettings);
    }

    public int GetLightCount()
    {
        return lightCount;
    }

    internal void SetLightCount(int a)
    {
        lightCount = a;
    }

    public virtual void ApplyParameters(ShaderParameters shaderParameters)
    {
        // Only these flags are copied here; texture2D and shadowMapName keep their current values.
        lighting = shaderParameters.Lighting;
        multicolor = shaderParameters.Multicolor;
        // Any shadow mode other than Realistic turns the shadow code off.
        useShadow = shaderParameters.ShadowMode == shadowType.Realistic;
        colorsModulatedByIntensity = shaderParameters.ColorsModulatedByIntensity;
        alphaMap = shaderParameters.AlphaMap;
        texture1D = shaderParameters.Texture1D;
        textureEnvironment = shaderParameters.TextureEnvironment;
        // Reloading discards the edits of an earlier composition, so the new flags apply to fresh
        // text.
        LoadSourceCode();
    }

    internal override bool __n10c6be1c6cedf83b20226be5()
    {
        // SetParameters checks this to decide whether to call ahtg and upload the block reference
        // transform matrix.
        return lighting && useShadow;
    }

    protected void LoadSourceCode()
    {
        // Both stages are overwritten together, discarding every replacement made since the last
        // load.
        vertexCode = StringTable.GetString(873610787);
        fragmentCode = StringTable.GetString(873611216);
    }

    public void SetShadowQuality(realisticShadowQualityType realisticShadowQuality)
    {
    }

    /// <summary>Replaces a substring with another substring.</summary>
    protected static void ReplaceCode(ref string a, string b, string c)
    {
        // string.Replace changes every occurrence of b; if b does not occur, the text is left as
        // it was.
        a = a.Replace(b, c);
    }

    /// <summary>Replaces a substring with another substring.</summary>
    protected static void ReplaceSource(ref string a, string b, string c)
    {
        // Behaves the same as ReplaceCode.
        a = a.Replace(b, c);
    }

    protected override void ComposeStrings(realisticShadowQualityType realisticShadowQuality, BackgroundSettings backgroundSettings, LightSettings[] lightSettings)
    {
        // The count is stored before any edit because the branches below and the later uniform
        // uploads read it through GetLightCount.
        SetLightCount(lightSettings.Length);

        // Both stages get the same text with the light count in the middle: with three lights the
        // inserted text is the first string, then "3", then the second string.
        ReplaceCode(ref fragmentCode,
            StringTable.GetString(873610744),
            StringTable.GetString(873610710) + GetLightCount() + StringTable.GetString(873607732));
        ReplaceCode(ref vertexCode,
            StringTable.GetString(873610744),
            StringTable.GetString(873610710) + GetLightCount() + StringTable.GetString(873607732));

        // Vertex-only edits; the second rewrites the same vertex marker that the lighting and
        // non-lighting branches below also replace, and it runs before them.
        if (colorsModulatedByIntensity)
        {
            ReplaceCode(ref vertexCode, StringTable.GetString(873607740), StringTable.GetString(873607680));
            ReplaceCode(ref vertexCode, StringTable.GetString(873607791), StringTable.GetString(873607757));
        }

        // This template is edited in the lighting branch and then inserted into the fragment code,
        // so all edits to it must come before that insertion.
        string realisticShadowReplacement = StringTable.GetString(873607815);
        if (lighting)
        {
            ReplaceCode(ref vertexCode, StringTable.GetString(873607557), StringTable.GetString(873607652));
            ReplaceCode(ref vertexCode, StringTable.GetString(873608823), StringTable.GetString(873608790));

            // One of two texts fills the same template marker, depending on realistic shadow.
            if (useShadow)
            {
                ReplaceCode(ref realisticShadowReplacement, StringTable.GetString(873608927), StringTable.GetString(873609023));
            }
            else
            {
                ReplaceCode(ref realisticShadowReplacement, StringTable.GetString(873608927), StringTable.GetString(873609037));
            }

            // These three template edits happen only when at least one light exists; with zero
            // lights those markers stay as loaded.
            if (GetLightCount() > 0)
            {
                ReplaceCode(ref realisticShadowReplacement, StringTable.GetString(873609118), StringTable.GetString(873609214));
                ReplaceCode(ref realisticShadowReplacement, StringTable.GetString(873608588), StringTable.GetString(873608687));
                ReplaceCode(ref realisticShadowReplacement, StringTable.GetString(873605686), StringTable.GetString(873605649));
            }

            // The finished template replaces a marker in the fragment code.
            ReplaceCode(ref fragmentCode, StringTable.GetString(873607791), realisticShadowReplacement);

            if (GetLightCount() > 0)
            {
                // A second template, filled first and then inserted into the fragment code.
                var substring = StringTable.GetString(873605965);
                ReplaceCode(ref substring, StringTable.GetString(873606659), StringTable.GetString(873606780));
                ReplaceCode(ref fragmentCode, StringTable.GetString(873603717), substring);

                // multicolor picks which of two texts fills this marker.
                ReplaceCode(ref fragmentCode, StringTable.GetString(873603814), multicolor ? StringTable.GetString(873603843) : StringTable.GetString(873603804));
            }

            // Same marker and text as the earlier vertex edit, now applied to the fragment stage.
            ReplaceCode(ref fragmentCode, StringTable.GetString(873607557), StringTable.GetString(873607652));
            ReplaceCode(ref fragmentCode, StringTable.GetString(873603984), multicolor ? StringTable.GetString(873603154) : StringTable.GetString(873604083));
            if (GetLightCount() > 0)
            {
                // Without realistic shadow, the per-light text is built by concatenation.
                if (!useShadow)
                {
                    ReplaceCode(ref fragmentCode, StringTable.GetString(873603452), StringTable.GetString(873603414));

                    // One piece is appended for each light up to eight: with three lights the
                    // first three pieces are joined in order, and counts above eight still stop at
                    // the eighth piece.
                    string value = string.Empty;
                    if (GetLightCount() > 0)
                    {
                        value = StringTable.GetString(873603499);
                    }

                    if (GetLightCount() > 1)
                    {
                        value += StringTable.GetString(873603532);
                    }

                    if (GetLightCount() > 2)
                    {
                        value += StringTable.GetString(873604717);
                    }

                    if (GetLightCount() > 3)
                    {
                        value += StringTable.GetString(873604850);
                    }

                    if (GetLightCount() > 4)
                    {
                        value += StringTable.GetString(873604883);
                    }

                    if (GetLightCount() > 5)
                    {
                        value += StringTable.GetString(873605040);
                    }

                    if (GetLightCount() > 6)
                    {
                        value += StringTable.GetString(873605073);
                    }

                    if (GetLightCount() > 7)
                    {
                        value += StringTable.GetString(873604214);
                    }

                    // ApplyRealisticShadow fills this same marker in the shadow branch, so exactly
                    // one of the two paths replaces it.
                    ReplaceCode(ref fragmentCode, StringTable.GetString(873604247), value);
                    // Both branches fill this marker, with different text for shadow and
                    // non-shadow.
                    ReplaceCode(ref fragmentCode, StringTable.GetString(873604238), StringTable.GetString(873604320));
                }
                else
                {
                    // With realistic shadow, split-dependent code goes in instead of the per-light
                    // list.
                    ApplyRealisticShadow(realisticShadowQuality, lightSettings);

                    ReplaceCode(ref fragmentCode, StringTable.GetString(873604238), StringTable.GetString(873604353));
                }
            }

            if (multicolor)
            {
                // Uses the same replacement as the vertex edit of the unlit branch.
                ReplaceCode(ref vertexCode, StringTable.GetString(873607791), StringTable.GetString(873617964));
            }

            // Precedence for this fragment marker is multicolor first, then either texture flag,
            // then the plain text.
            if (multicolor)
            {
                ReplaceCode(ref fragmentCode, StringTable.GetString(873618036), StringTable.GetString(873618028));
            }
            else if (texture2D || texture1D)
            {
                ReplaceCode(ref fragmentCode, StringTable.GetString(873618036), StringTable.GetString(873618153));
            }
            else
            {
                ReplaceCode(ref fragmentCode, StringTable.GetString(873618036), StringTable.GetString(873618237));
            }
        }
        else
        {
            // Without lighting, both stages fill this marker directly and skip all light and
            // shadow code.
            ReplaceCode(ref vertexCode, StringTable.GetString(873607791), StringTable.GetString(873617964));
            ReplaceCode(ref fragmentCode, StringTable.GetString(873607791), StringTable.GetString(873618288));
        }

        // texture1D takes precedence over texture2D; with neither set, the two texture markers
        // stay unchanged.
        if (texture1D)
        {
            ReplaceCode(ref vertexCode, StringTable.GetString(873618265), StringTable.GetString(873618363));
            ReplaceCode(ref vertexCode, StringTable.GetString(873618329), StringTable.GetString(873618424));
        }
        else if (texture2D)
        {
            ReplaceCode(ref vertexCode, StringTable.GetString(873618265), StringTable.GetString(873618369));
            ReplaceCode(ref vertexCode, StringTable.GetString(873618329), StringTable.GetString(873617446));
        }

        // Applied in every case, after all other edits.
        ReplaceCode(ref fragmentCode, StringTable.GetString(873617420), StringTable.GetString(873617513));
    }

    /// <summary>
    /// Inserts realistic-shadow code whose variant depends on the split count from
    /// ShadowMapData.GetNumberOfSplits.
    /// </summary>
    private void ApplyRealisticShadow(realisticShadowQualityType realisticRealisticShadowQuality, LightSettings[] arg1)
    {
        int numberOfSplits = ShadowMapData.GetNumberOfSplits(realisticRealisticShadowQuality, arg1);

        string replacement;
        // One split and two splits each get their own text; every other count, including zero,
        // gets the default text.
        switch (numberOfSplits)
        {
            case 1:
                replacement = StringTable.GetString(873617574);
                break;

            case 2:
                replacement = StringTable.GetString(873617648);
                break;

            default:
                replacement = StringTable.GetString(873617673);
                break;
        }

        // The chosen text fills a template, which then replaces a fragment marker.
        var realisticPcfShadow = StringTable.GetString(873617909);
        ReplaceCode(ref realisticPcfShadow, StringTable.GetString(873618633), replacement);
        ReplaceCode(ref fragmentCode, StringTable.GetString(873618735), realisticPcfShadow);
        // Fills the marker that the non-shadow path fills with the per-light list.
        ReplaceCode(ref fragmentCode, StringTable.GetString(873604247), StringTable.GetString(873618688));

        if (lighting)
        {
            ReplaceCode(ref vertexCode, StringTable.GetString(873615915), shadowMapName);

            // Nested templates: the split count goes into the inner one, the inner one into the
            // outer, and the outer into the vertex code; the inner one is also inserted into the
            // fragment code directly.
            var realisticPcfShadowTransformReplacement = StringTable.GetString(873615877);
            // Invariant culture keeps the number in plain digits whatever the current culture,
            // e.g. 4 becomes "4".
            ReplaceSource(ref realisticPcfShadowTransformReplacement, StringTable.GetString(873615964), numberOfSplits.ToString(CultureInfo.InvariantCulture));
            var realisticTransformReplacement = StringTable.GetString(873616051);
            ReplaceCode(ref realisticTransformReplacement, StringTable.GetString(873616323), realisticPcfShadowTransformReplacement);

            ReplaceCode(ref vertexCode, StringTable.GetString(873615422), realisticTransformReplacement);
            ReplaceCode(ref vertexCode, StringTable.GetString(873615387), StringTable.GetString(873615477));

            ReplaceCode(ref fragmentCode, StringTable.GetString(873615422), StringTable.GetString(873615768));
            ReplaceCode(ref fragmentCode, StringTable.GetString(873616323), realisticPcfShadowTransformReplacement);
            ReplaceCode(ref fragmentCode, StringTable.GetString(873617035), StringTable.GetString(873617123));
        }
    }

    /// <summary>
    /// Converts a flag to the 1 or 0 that the integer uniform calls take.
    /// </summary>
    protected static int BoolToInt(bool value)
    {
        return value ? 1 : 0;
    }

    public override void Disable(RenderContextBase renderContext)
    {
        // After the base cleanup, texture units 1 and 0 each get the same two targets disabled;
        // unit 0 is selected last, so it stays the active unit.
        base.Disable(renderContext);

        renderContext.SetActiveTexture(TextureBase.textureUnitType.unit1);
        OpenGL.gl.Disable(3552);
        OpenGL.gl.Disable(3553);

        renderContext.SetActiveTexture(TextureBase.textureUnitType.unit0);
        OpenGL.gl.Disable(3552);
        OpenGL.gl.Disable(3553);
    }

    public override void SetParameters(object tSetterParameter)
    {
        // The argument must be a ShaderParameters, or the cast throws InvalidCastException.
        var shaderSetterParameters = (ShaderParameters)tSetterParameter;
        var renderContextSetterParameters = shaderSetterParameters.RenderContext;
        // Enable comes before the uniform calls, which in OpenGL write to the program currently in
        // use.
        Enable(renderContextSetterParameters);

        if (lighting)
        {
            // Set to 1 only when the backface color method is SingleColor.
            OpenGL.gl.Uniform1i(GetUniformLocation(StringTable.GetString(873616551)), BoolToInt(shaderSetterParameters.Backface.ColorMethod == backfaceColorMethodType.SingleColor));
            if (multicolor)
            {
                // The backface color is uploaded only when at least one light exists.
                if (GetLightCount() > 0)
                {
                    OpenGL.gl.Uniform4fv(GetUniformLocation(StringTable.GetString(873616515)), 1, devDept.Geometry.Utility.ColorToFloatArray(shaderSetterParameters.Backface.Color));
                }

                OpenGL.gl.Uniform1i(GetUniformLocation(StringTable.GetString(873616631)), BoolToInt(shaderSetterParameters.UseColorForAmbientAndDiffuse));
            }
        }

        // Without shadow, each light's Active flag is uploaded; ActiveLights must hold at least
        // GetLightCount() entries or the loop throws IndexOutOfRangeException.
        if (lighting && !useShadow)
        {
            // Regular lights
            var active_lights = new int[GetLightCount()];
            for (var i = 0; i < GetLightCount(); i++)
            {
                active_lights[i] = BoolToInt(renderContextSetterParameters.ActiveLights[i].Active);
            }

            OpenGL.gl.Uniform1iv(GetUniformLocation(StringTable.GetString(873616602)), GetLightCount(), active_lights);
        }

        // Both lighting and realistic shadow are on here; ahtg runs before ahsy is used for the
        // matrix upload.
        if (__n10c6be1c6cedf83b20226be5())
        {
            ahtg();
            OpenGL.gl.UniformMatrix4fvARB(ahsy, 1, false, shaderSetterParameters.BlockRefTansformMatrix);
        }

        if (useShadow && lighting)
        {
            var active_lights = new int[GetLightCount()];
            var activeLights = renderContextSetterParameters.ActiveLights;
            // The loop is bounded by both lengths, so missing entries in ActiveLights stay 0 and
            // extra ones are ignored.
            for (var i = 0; i < activeLights.Length && i < active_lights.Length; i++)
            {
                active_lights[i] = BoolToInt(activeLights[i].YieldShadow);
            }

            OpenGL.gl.Uniform1iv(GetUniformLocation(StringTable.GetString(873616590)), GetLightCount(), active_lights);

            OpenGL.gl.Uniform1i(GetUniformLocation(StringTable.GetString(873616700)), 3);

            // SetParametersForShadow uploads the same shadow-light uniform again, so its values
            // are the ones in effect after this call.
            SetParametersForShadow(shaderSetterParameters);

            var frustumSplitPositions = shaderSetterParameters.RenderContext.frustumData.SplitPositions;
            // The first four split positions are negated and narrowed to float, e.g. 10.0 becomes
            // -10f; SplitPositions must hold at least four values.
            OpenGL.gl.Uniform4f(GetUniformLocation(StringTable.GetString(873616684)), (float)-frustumSplitPositions[0], (float)-frustumSplitPositions[1], (float)-frustumSplitPositions[2], (float)-frustumSplitPositions[3]);

            OpenGL.gl.Uniform2fv(GetUniformLocation(StringTable.GetString(873616642)), 1, shaderSetterParameters.ShadowTextureScale);

            var genSAndT1 = new float[] { 0.0f, 0.5f, 0.5f, 0.0f };
            var genSAndT2 = new float[] { 0.0f, 0.0f, 0.5f, 0.5f };
            OpenGL.gl.Uniform4fv(GetUniformLocation(StringTable.GetString(873616763)), 1, genSAndT1);
            OpenGL.gl.Uniform4fv(GetUniformLocation(StringTable.GetString(873616725)), 1, genSAndT2);

            OpenGL.gl.Uniform1f(GetUniformLocation(StringTable.GetString(873616823)), shaderSetterParameters.ShadowAmbientFactor);
        }
    }

    public override void SetParametersForShadow(object tSetterParameter)
    {
        // Without realistic shadow, nothing is uploaded.
        if (!useShadow)
        {
            return;
        }

        var shaderSetterParameters = (ShaderParameters)tSetterParameter;

        // Texture Matrices
        var i = 0;
        // Room for NumberOfSplits 4x4 matrices laid out one after another, 16 floats each.
        var texMatrix = new float[shaderSetterParameters.NumberOfSplits * 16];
        // One slot per light, fixed at eight; LightWithShadow must be below 8 or the write throws.
        var resultSplitCurrentLight = new int[8];
        var splitPositions = new float[2];

        // A negative LightWithShadow skips the matrices and leaves every shadow-light flag at 0.
        if (shaderSetterParameters.LightWithShadow >= 0)
        {
            resultSplitCurrentLight[shaderSetterParameters.LightWithShadow] = 1;

            for (var j = 0; j < shaderSetterParameters.NumberOfSplits; j++)
            {
                var textureMatrix = shaderSetterParameters.ShadowMapData.textureMatrix[j];
                if (textureMatrix != null)
                {
                    for (var k = 0; k < 16; k++)
                    {
                        texMatrix[i++] = textureMatrix[k];
                    }
                }
                else
                {
                    // A missing matrix still advances the index so later matrices keep their
                    // slots: with three splits and the middle one null, floats 16 to 31 stay zero.
                    i += 16;
                }
            }

            OpenGL.gl.UniformMatrix4fvARB(GetUniformLocation(StringTable.GetString(873616813)), shaderSetterParameters.NumberOfSplits, false, texMatrix);
            splitPositions[0] = splitPositions[1] = 0.0f;
        }

        // Regular lights
        OpenGL.gl.Uniform1iv(GetUniformLocation(StringTable.GetString(873616602)), GetLightCount(), shaderSetterParameters.LightsEnabled);

        // Shadow Lights
        OpenGL.gl.Uniform1iv(GetUniformLocation(StringTable.GetString(873616590)), GetLightCount(), resultSplitCurrentLight);

        // The flag is 1 only when FirstPass is true.
        OpenGL.gl.Uniform1i(GetUniformLocation(StringTable.GetString(873616769)), shaderSetterParameters.FirstPass == true ? 1 : 0);
    }
}
