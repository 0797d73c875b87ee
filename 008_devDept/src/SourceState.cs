/*
 * Mutable holder of per-source rendering data. The constructor sizes Meshes to the given count and
 * allocates six Materials vectors, leaving every other field at its default value.
 */
using System.Drawing;

sealed class SourceState
{
	public MeshBindData[] Meshes;
	public SharpDX.Vector4[] Materials;
	public art Bounds;
	public Size ViewSize;
	public bool IsVisible;
	public bool IsDirty;
	public TransformData Camera;
	public LightColorBlock Lights;
	public ShaderStateBlock Shadows;
	public RenderState Skeleton;
	public MeshVertex Animations;
	public ParameterBlock Transform;
	public RenderHeader Textures;
	public SharpDX.Vector4 Overlay;
	public ObjectTransform Selection;
	public float Scale;

	public SourceState(int meshCount)
	{
		Meshes = new MeshBindData[meshCount];
		Materials = new SharpDX.Vector4[6];
	}
}
