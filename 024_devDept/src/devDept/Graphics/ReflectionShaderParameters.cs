using System.Drawing;
using devDept.Eyeshot;
using devDept.Geometry;

namespace devDept.Graphics
{
	/// <summary>
	/// The shader state of a planar reflections pass: the state of the scene pass with the color
	/// behind the scene, and the plane the scene is mirrored in, how strong the reflection is and
	/// how high above the plane the scene reaches.
	/// </summary>
	public class ReflectionShaderParameters : ShaderParameters
	{
		public ReflectionShaderParameters(RenderContextBase renderContext, int[] viewFrame, Camera camera, shadowType shadowMode, realisticShadowQualityType shadowQuality,
			BackgroundSettings background, BackfaceSettings backface, bool environmentMapping, float drawScale, RectangleF zoomRect, Color parentBackColor,
			float reflectionIntensity, Plane reflectionPlane, float reflectionMaxHeight, Transformation currentTransformation)
			: base(renderContext, viewFrame, camera, shadowMode, shadowQuality, background, backface, environmentMapping, drawScale, zoomRect, currentTransformation)
		{
			ParentBackColor = parentBackColor;
			ReflectionIntensity = reflectionIntensity;
			ReflectionPlane = reflectionPlane;
			ReflectionMaxHeight = reflectionMaxHeight;
		}

		/// <summary>
		/// The color behind the scene, where the background shows through.
		/// </summary>
		public Color ParentBackColor { get; set; }

		/// <summary>
		/// How strongly the mirrored scene shows, 0 to 1.
		/// </summary>
		public float ReflectionIntensity { get; set; }

		/// <summary>
		/// The plane the scene is mirrored in.
		/// </summary>
		public Plane ReflectionPlane { get; set; }

		/// <summary>
		/// The largest distance of the scene from the reflection plane.
		/// </summary>
		public float ReflectionMaxHeight { get; set; }

		/// <summary>
		/// The normal of <see cref="ReflectionPlane"/>.
		/// </summary>
		public Vector3D ReflectionPlaneNormal
		{
			get { return ReflectionPlane.AxisZ; }
		}
	}
}
