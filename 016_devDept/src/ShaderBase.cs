/// <summary>
/// Keeps a snapshot of render settings: light count, lighting, multicolor, shadow mode, texture and
/// background options. ApplyParameters fills it from a ShaderParameters, and SetParameters uses it
/// to upload uniform values to the GL program. SetParameters enables the shader on the context
/// first, then writes backface and per-light uniforms, and shadow uniforms when lighting is
/// combined with shadow mapping, handing the per-split texture matrices to SetParametersForShadow.
/// The uniform branches read the stored state, so ApplyParameters must run before SetParameters for
/// the uniforms to match the current frame. Uniform locations come from GetUniformLocation with
/// names from ResourceStrings, and the grayscale location is looked up once and then cached.
/// </summary>
internal class ShaderBase : devDept.Graphics.GLShader
{
  #region Private Settings

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private int lightCount;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private bool colorsModulatedByIntensity;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private bool lighting;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private bool multicolor;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private devDept.Graphics.shadowType shadowMode;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private bool alphaMap;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private devDept.Graphics.textureEnvironmentType textureEnvironment;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private bool textureOverExposure;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private devDept.Graphics.backgroundStyleType backgroundStyle;
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  private System.Nullable<int> textureGrayscaleLocation;

  #endregion

  #region Constructors

  public ShaderBase()
  {
  }

  #endregion

  #region Protected internal Methods

  /// <summary>
  /// The setters are private, so a derived shader can take another instance's shader sources and
  /// settings only through this method.
  /// </summary>
  protected void CopyStateFrom(ShaderBase a)
  {
    vertexCode = a.vertexCode;
    fragmentCode = a.fragmentCode;
    SetLightCount(a.GetLightCount());
    SetColorsModulatedByIntensity(a.GetColorsModulatedByIntensity());
    SetLighting(a.GetLighting());
    SetMulticolor(a.GetMulticolor());
    SetShadowMode(a.GetShadowMode());
    SetTextureEnvironment(a.GetTextureEnvironment());
    SetTextureOverExposure(a.GetTextureOverExposure());
    SetBackgroundStyle(a.GetBackgroundStyle());
  }

  #endregion

  #region Protected internal Properties

  /// <summary>
  /// Each getter is protected internal while its setter is private, so this state changes only
  /// through ApplyParameters or CopyStateFrom.
  /// </summary>
  protected internal int GetLightCount()
  {
    return lightCount;
  }

  private void SetLightCount(int a)
  {
    lightCount = a;
  }

  protected internal bool GetColorsModulatedByIntensity()
  {
    return colorsModulatedByIntensity;
  }

  private void SetColorsModulatedByIntensity(bool a)
  {
    colorsModulatedByIntensity = a;
  }

  protected internal bool GetLighting()
  {
    return lighting;
  }

  private void SetLighting(bool a)
  {
    lighting = a;
  }

  protected internal bool GetMulticolor()
  {
    return multicolor;
  }

  private void SetMulticolor(bool a)
  {
    multicolor = a;
  }

  /// <summary>
  /// True only for ShadowMapping. Every other shadowType value takes the non-shadow branches in
  /// SetParameters.
  /// </summary>
  protected internal bool UsesShadowMapping()
  {
    return GetShadowMode() == devDept.Graphics.shadowType.ShadowMapping;
  }

  protected internal devDept.Graphics.shadowType GetShadowMode()
  {
    return shadowMode;
  }

  private void SetShadowMode(devDept.Graphics.shadowType a)
  {
    shadowMode = a;
  }

  protected internal bool GetAlphaMap()
  {
    return alphaMap;
  }

  private void SetAlphaMap(bool a)
  {
    alphaMap = a;
  }

  protected internal devDept.Graphics.textureEnvironmentType GetTextureEnvironment()
  {
    return textureEnvironment;
  }

  private void SetTextureEnvironment(devDept.Graphics.textureEnvironmentType a)
  {
    textureEnvironment = a;
  }

  protected internal bool GetTextureOverExposure()
  {
    return textureOverExposure;
  }

  private void SetTextureOverExposure(bool a)
  {
    textureOverExposure = a;
  }

  protected internal devDept.Graphics.backgroundStyleType GetBackgroundStyle()
  {
    return backgroundStyle;
  }

  private void SetBackgroundStyle(devDept.Graphics.backgroundStyleType a)
  {
    backgroundStyle = a;
  }

  #endregion

  #region Public Methods

  /// <summary>
  /// Update parameters
  /// </summary>
  /// <param name="a">live parameters</param>
  public virtual void ApplyParameters(devDept.Graphics.ShaderParameters a)
  {
    // The light count is the length of the context's ActiveLights array at this moment. It later
    // sizes the per-light flag arrays, and it sets how many entries the array uniforms upload.
    SetLightCount(a.RenderContext.ActiveLights.Length);
    SetLighting(a.Lighting);
    SetMulticolor(a.Multicolor);
    SetShadowMode(a.ShadowMode);
    SetColorsModulatedByIntensity(a.ColorsModulatedByIntensity);
    SetAlphaMap(a.AlphaMap);
    SetTextureEnvironment(a.TextureEnvironment);
    SetTextureOverExposure(a.TextureOverExposure);

    // When Background is null, the previously stored background style is kept rather than reset.
    if (a.Background != null)
       SetBackgroundStyle(a.Background.StyleMode);
  }

  internal override bool IsLightingWithShadows()
  {
    return GetLighting() && UsesShadowMapping();
  }

  protected static int BoolToInt(bool a)
  {
    return a ? 1 : 0;
  }

  /// <summary>
  /// After base disabling, 1D and 2D texturing is switched off on the environment unit and then on
  /// the diffuse unit. Diffuse is left as the active texture unit.
  /// </summary>
  public override void Disable(devDept.Graphics.RenderContextBase a)
  {
    base.Disable(a);

    a.SetActiveTexture(devDept.Graphics.TextureBase.textureUnitType.Environment);
    OpenGL.gl.Disable(OpenGL.UInt32Constants.GL_TEXTURE_1D);
    OpenGL.gl.Disable(OpenGL.UInt32Constants.GL_TEXTURE_2D);

    a.SetActiveTexture(devDept.Graphics.TextureBase.textureUnitType.Diffuse);
    OpenGL.gl.Disable(OpenGL.UInt32Constants.GL_TEXTURE_1D);
    OpenGL.gl.Disable(OpenGL.UInt32Constants.GL_TEXTURE_2D);
  }

  public override void SetParameters(object a)
  {
    // The cast throws InvalidCastException if the object is not a ShaderParameters.
    devDept.Graphics.ShaderParameters parameters = (devDept.Graphics.ShaderParameters)a;
    
    devDept.Graphics.RenderContextBase context = parameters.RenderContext;
    // Enable comes before any uniform write because glUniform calls apply to the program currently
    // in use.
    Enable(context);

    // textureGrayscale
    if (GetTextureGrayscaleLocation() != -1)
    {
      // Resets grayscale to 1 on every call, which overrides any value set earlier through
      // SetTextureGrayscale.
      OpenGL.gl.Uniform1f(GetTextureGrayscaleLocation(), 1f);
    }

    // Backface
    if (GetLighting())
    {
      // Backface Color Method
      OpenGL.gl.Uniform1i(this.GetUniformLocation(ResourceStrings.GetString(-534909)), BoolToInt(parameters.Backface.ColorMethod == devDept.Graphics.backfaceColorMethodType.SingleColor));

      // The backface color is sent only with multicolor on and at least one light. The
      // ambient/diffuse flag is sent with multicolor on whatever the light count.
      if (GetMulticolor())
      {
        int count = GetLightCount();
        if (count > 0)
        {
          // Backface Color
          OpenGL.gl.Uniform4fv(this.GetUniformLocation(ResourceStrings.GetString(-534865)), 1, devDept.Geometry.Utility.ColorToFloatArray(parameters.Backface.Color));
        }

        // Backface Amb/Diff
        OpenGL.gl.Uniform1i(this.GetUniformLocation(ResourceStrings.GetString(-534829)), BoolToInt(parameters.UseColorForAmbientAndDiffuse));
      }
    }

    // Without shadow mapping, one active flag per light is uploaded. For example, three lights
    // with Active true, false, true give {1, 0, 1}, sent as 3 ints.
    if (GetLighting() && !UsesShadowMapping())
    {
      int lightsCount = GetLightCount();
      int[] lighting = new int[lightsCount];

      for (int i = 0; i < lightsCount; i++)
      {
        lighting[i] = BoolToInt(context.ActiveLights[i].Active);
      }

      OpenGL.gl.Uniform1iv(this.GetUniformLocation(ResourceStrings.GetString(-534800)), lightsCount, lighting);
    }

    // ivx() runs before the block reference transform is uploaded to location ivp as one
    // non-transposed 4x4 matrix.
    if(IsLightingWithShadows())
    {
      ivx();
      OpenGL.gl.UniformMatrix4fvARB(ivp, 1, false, parameters.BlockRefTansformMatrix);
    }

    #region Shadows
    if (UsesShadowMapping() && GetLighting())
    {
      int lightsCount = GetLightCount();
      int[] yieldShadow = new int[lightsCount];

      // The loop is bounded by both lengths, so a stored light count that differs from the current
      // ActiveLights length cannot index past either array. Slots beyond the current lights stay
      // 0.
      for (int i = 0; i < context.ActiveLights.Length && i < yieldShadow.Length; i++)
        yieldShadow[i] = BoolToInt(context.ActiveLights[i].YieldShadow);

      OpenGL.gl.Uniform1iv(this.GetUniformLocation(ResourceStrings.GetString(-534812)), lightsCount, yieldShadow);
      OpenGL.gl.Uniform1i(this.GetUniformLocation(ResourceStrings.GetString(-535286)), 3);

      SetParametersForShadow(parameters);

      // At least four split positions are read, and each is negated before upload. For example,
      // splits {1, 10, 50, 200} become (-1, -10, -50, -200).
      double[] splits = parameters.RenderContext.frustumData.SplitPositions;
      OpenGL.gl.Uniform4f(this.GetUniformLocation(ResourceStrings.GetString(-535238)), (float)-splits[0], (float)-splits[1], (float)-splits[2], (float)-splits[3]);

      OpenGL.gl.Uniform2fv(this.GetUniformLocation(ResourceStrings.GetString(-535256)), 1, parameters.ShadowTextureScale);

      float[] eyePlaneS = { 0f, 0.5f, 0.5f, 0f };
      float[] eyePlaneT = { 0f, 0f, 0.5f, 0.5f };
      OpenGL.gl.Uniform4fv(this.GetUniformLocation(ResourceStrings.GetString(-535209)), 1, eyePlaneS);
      OpenGL.gl.Uniform4fv(this.GetUniformLocation(ResourceStrings.GetString(-535183)), 1, eyePlaneT);

      OpenGL.gl.Uniform1f(this.GetUniformLocation(ResourceStrings.GetString(-535149)), parameters.ShadowAmbientFactor);
    }
    #endregion
  }

  /// <summary>
  /// Only shadow-related
  /// </summary>
  public override void SetParametersForShadow(object a)
  {
    // Returns at once without shadow mapping, so callers may invoke it unconditionally.
    if (!UsesShadowMapping()) return;

    devDept.Graphics.ShaderParameters parameters = (devDept.Graphics.ShaderParameters)a;

    // Each split takes 16 floats at offset i*16. A null matrix leaves its 16 slots at zero, so
    // later splits stay aligned. For example, 4 splits give 64 floats, and split 2 starts at index
    // 32.
    float[] textureMatrixAll = new float[parameters.NumberOfSplits * 16];

    int l = 0;

    // Only the slot at LightWithShadow is set to 1. With a negative LightWithShadow the matrices
    // are not uploaded, but the all-zero flags still are.
    int[] lightArray = new int[8];

    float[] shadowTextureScale = new float[2];

    if (parameters.LightWithShadow >= 0)
    {
      lightArray[parameters.LightWithShadow] = 1;
      for (int i = 0; i < parameters.NumberOfSplits; i++)
      {
        float[] textureMatrix = parameters.ShadowMapData.textureMatrix[i];
        if (textureMatrix != null)
        {
          for (int k = 0; k < 16; k++)
            textureMatrixAll[l++] = textureMatrix[k];
        }
        else
          l += 16;
      }

      OpenGL.gl.UniformMatrix4fvARB(this.GetUniformLocation(ResourceStrings.GetString(-535111)), parameters.NumberOfSplits, false, textureMatrixAll);

      shadowTextureScale[0] = shadowTextureScale[1] = 0.0f;
    }

    // The number of entries uploaded here is the light count stored by the last ApplyParameters,
    // not the length of LightsEnabled.
    OpenGL.gl.Uniform1iv(this.GetUniformLocation(ResourceStrings.GetString(-534800)), GetLightCount(), parameters.LightsEnabled);
    OpenGL.gl.Uniform1iv(this.GetUniformLocation(ResourceStrings.GetString(-534812)), GetLightCount(), lightArray);
    OpenGL.gl.Uniform1i(this.GetUniformLocation(ResourceStrings.GetString(-535123)), parameters.FirstPass ? 1 : 0);
  }

  /// <summary>
  /// The grayscale uniform starts at 1 as soon as the program is enabled.
  /// </summary>
  protected override void InitializeUniforms(devDept.Graphics.RenderContextBase a)
  {
    Enable(a);
    SetTextureGrayscale(1f);
  }
  #endregion

  #region Private Methods
  /// <summary>
  /// The location is looked up only on the first call. A -1 result is cached like any other value,
  /// and callers skip the write when they see -1.
  /// </summary>
  private int GetTextureGrayscaleLocation()
  {
    if (!textureGrayscaleLocation.HasValue)
    {
      textureGrayscaleLocation = this.GetUniformLocation(ResourceStrings.GetString(-535075));
    }
    return textureGrayscaleLocation.Value;
  }

  /// <summary>
  /// Writes the value only when the grayscale uniform exists in the program.
  /// </summary>
  public override void SetTextureGrayscale(float a)
  {
    if (GetTextureGrayscaleLocation() != -1)
      OpenGL.gl.Uniform1f(GetTextureGrayscaleLocation(), a);
  }
  #endregion
}
