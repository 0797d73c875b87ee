using devDept.Eyeshot;
using devDept.Geometry;

namespace devDept.Graphics
{
	/// <summary>
	/// What the shadow map passes share: the state left behind by the lighting passes, and the
	/// scene data the shadow maps are built from.
	/// </summary>
	public class ShadowMapData
	{
		/// <summary>
		/// The scene data a shadow map is built from: the extents of the entities, the lights, the
		/// drawing context and the camera and view frame of the viewport.
		/// </summary>
		public class GfxShadowParams
		{
			public Point3D entMin;
			public Point3D entMax;
			public LightSettings[] activeLights;
			public bool shaders;
			public RenderContextBase renderContext;
			public Camera camera;
			public int[] viewFrame;
		}

		/// <summary>
		/// The lighting passes of a shadowed scene add up with blending. This turns blending off
		/// again once the last pass is drawn.
		/// </summary>
		public static void DisableBlending(RenderContextBase renderContext)
		{
			renderContext.SetState(blendStateType.NoBlend);
		}
	}
}
