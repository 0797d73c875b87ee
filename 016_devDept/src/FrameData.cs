/*
 * Groups rendering state as public fields that callers fill in and read directly; nothing here
 * validates them.
 */
using System.Drawing;
using SharpDX;

// Per-frame or per-graphics-item data
internal sealed class FrameData
{
    public ShaderLightData[] Entities;
    public Vector4[] ClipPlanes;

    public Scene Scene;
    public Size ViewSize;

    public bool UseFbo;
    public bool ShadowsEnabled;
    public VertexData Lighting;

    public Vector4Palette SilhoPass;
    public PassthroughBlock ShadowPass;
    public SpriteLayoutData EdgePass;
    public ShadowTransformData ReflectionPass;
    public ViewportBlock OutlinePass;
    public RawBounds TransparencyPass;
    public Vector4 Background;
    public ShaderConstants Material;
    public float Opacity;

    /// <summary>
    /// Only the two arrays are allocated: Entities gets one slot per shader in the given count and
    /// ClipPlanes gets six. Every other field keeps its default until assigned.
    /// </summary>
    public FrameData(int shaders)
    {
        Entities = new ShaderLightData[shaders];
        ClipPlanes = new Vector4[6];
    }
}
