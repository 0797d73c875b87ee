using System.Drawing;
using devDept.Eyeshot;
using devDept.Geometry;

namespace devDept.Graphics
{
	/// <summary>
	/// The state the shaders of a pass are set up from: drawing context, view, camera, shadows,
	/// background, back faces and what the current primitive carries (lighting, colors, textures).
	/// </summary>
	public class ShaderParameters
	{
		/// <summary>
		/// Drawing context of the pass, also reachable through <see cref="RenderContext"/>.
		/// </summary>
		internal RenderContextBase renderContext;

		/// <summary>
		/// Whether the current primitive sends normals, also reachable through <see cref="WithNormals"/>.
		/// </summary>
		internal bool withNormals;

		private Transformation blockRefTransform;

		public ShaderParameters()
		{
			NumberOfPasses = 1;
			LightWithShadow = -1;
			TextureOverExposure = 1;
			ShadowTextureScale = new float[] { 1, 1 };
			BlockRefTransform = Transformation.CreateIdentity();
		}

		public ShaderParameters(RenderContextBase renderContext) : this()
		{
			this.renderContext = renderContext;
		}

		public ShaderParameters(RenderContextBase renderContext, int[] viewFrame, Camera camera, shadowType shadowMode, realisticShadowQualityType shadowQuality,
			BackgroundSettings background, BackfaceSettings backface, bool environmentMapping, Transformation currentTransformation)
			: this(renderContext, viewFrame, camera, shadowMode, shadowQuality, background, backface, environmentMapping, 1, RectangleF.Empty, currentTransformation)
		{
		}

		public ShaderParameters(RenderContextBase renderContext, int[] viewFrame, Camera camera, shadowType shadowMode, realisticShadowQualityType shadowQuality,
			BackgroundSettings background, BackfaceSettings backface, bool environmentMapping, float drawScale, RectangleF zoomRect, Transformation currentTransformation)
			: this(renderContext)
		{
			ViewFrame = viewFrame;
			Camera = camera;
			ShadowMode = shadowMode;
			ShadowQuality = shadowQuality;
			Background = background;
			Backface = backface;
			EnvironmentMapping = environmentMapping;
			DrawScale = drawScale;
			ZoomRect = zoomRect;
			BlockRefTransform = currentTransformation;
		}

		public RenderContextBase RenderContext
		{
			get { return renderContext; }
		}

		public int[] ViewFrame { get; set; }

		public Camera Camera { get; set; }

		public shadowType ShadowMode { get; set; }

		public realisticShadowQualityType ShadowQuality { get; set; }

		public BackgroundSettings Background { get; set; }

		public BackfaceSettings Backface { get; set; }

		/// <summary>
		/// Gets or sets whether surfaces reflect the environment map.
		/// </summary>
		public bool EnvironmentMapping { get; set; }

		/// <summary>
		/// Gets or sets the scale of the drawing against the screen (above 1 when drawing a larger image).
		/// </summary>
		public float DrawScale { get; set; }

		/// <summary>
		/// Gets or sets the part of the viewport being drawn; empty for all of it.
		/// </summary>
		public RectangleF ZoomRect { get; set; }

		/// <summary>
		/// Gets or sets the transformation of the block reference being drawn.
		/// </summary>
		public Transformation BlockRefTransform
		{
			get { return blockRefTransform; }
			set
			{
				blockRefTransform = value;
				BlockRefTansformMatrix = ToColumnMajor(value);
			}
		}

		/// <summary>
		/// Gets <see cref="BlockRefTransform"/> as a column-major 4x4 matrix for the shaders.
		/// </summary>
		public float[] BlockRefTansformMatrix { get; private set; }

		/// <summary>
		/// Gets or sets the kind of primitive being drawn.
		/// </summary>
		public shaderPrimitiveType PrimitiveType { get; set; }

		public bool Lighting { get; set; }

		public bool WithNormals
		{
			get { return withNormals; }
			set { withNormals = value; }
		}

		/// <summary>
		/// Gets or sets whether the primitive carries one color per vertex.
		/// </summary>
		public bool Multicolor { get; set; }

		/// <summary>
		/// Gets or sets whether per-vertex colors are drawn unlit although normals are sent.
		/// </summary>
		public bool MulticolorNoLightsWithNormals { get; set; }

		public bool UseColorForAmbientAndDiffuse { get; set; }

		public bool ColorsModulatedByIntensity { get; set; }

		public bool Selected { get; set; }

		public bool Texture1D { get; set; }

		public bool Texture2D { get; set; }

		public bool AlphaMap { get; set; }

		/// <summary>
		/// Gets or sets whether texture colors are combined with the environment map.
		/// </summary>
		public bool TextureEnvironment { get; set; }

		/// <summary>
		/// Gets or sets the factor texture colors are multiplied by.
		/// </summary>
		public float TextureOverExposure { get; set; }

		public bool DoShadows { get; set; }

		/// <summary>
		/// Gets or sets the index of the light that casts shadows; -1 for none.
		/// </summary>
		public int LightWithShadow { get; set; }

		public int NumberOfSplits { get; set; }

		public float ShadowAmbientFactor { get; set; }

		public float[] ShadowTextureScale { get; set; }

		public bool FirstPass { get; set; }

		public int NumberOfPasses { get; set; }

		/// <summary>
		/// Sets up for shaded surfaces, lit, reflecting <paramref name="environment"/> when it is not null.
		/// </summary>
		public void PrepareForRender(RenderContextBase renderContext, IEnvironment environment)
		{
			this.renderContext = renderContext;
			Lighting = true;
			WithNormals = true;
			Multicolor = false;
			Texture2D = false;
			AlphaMap = false;
			EnvironmentMapping = environment != null;
			FirstPass = true;
		}

		/// <summary>
		/// Sets up for the second pass of transparent surfaces, after the opaque ones.
		/// </summary>
		public void PrepareForTransparency(RenderContextBase renderContext, IEnvironment environment)
		{
			PrepareForRender(renderContext, environment);
			FirstPass = false;
		}

		/// <summary>
		/// Sets up for unlit, untextured lines.
		/// </summary>
		public void PrepareForWireframe()
		{
			Lighting = false;
			WithNormals = false;
			Multicolor = false;
			Texture1D = false;
			Texture2D = false;
			AlphaMap = false;
			EnvironmentMapping = false;
			PrimitiveType = shaderPrimitiveType.Line;
		}

		private static float[] ToColumnMajor(Transformation t)
		{
			if (t == null)
				return null;

			float[] m = new float[16];
			for (int row = 0; row < 4; row++)
				for (int col = 0; col < 4; col++)
					m[col * 4 + row] = (float)t[row, col];
			return m;
		}
	}
}
