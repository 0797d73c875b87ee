using System.Collections.Generic;

namespace devDept.Graphics
{
	/// <summary>
	/// The shader techniques a render context has built, by shader type.
	/// </summary>
	public abstract partial class RenderContextBase
	{
		/// <summary>
		/// Gets the shader techniques built so far, null until the context has shaders.
		/// </summary>
		public Dictionary<shaderType, IShaderTechnique> Shaders { get; protected set; }

		/// <summary>
		/// Gets the technique of <see cref="CurrentShader"/>, null when it has none.
		/// </summary>
		public IShaderTechnique CurrentShaderTechnique
		{
			get { return Shaders != null && Shaders.TryGetValue(CurrentShader, out IShaderTechnique technique) ? technique : null; }
		}

		/// <summary>
		/// Builds the standard shader techniques for the given shadow quality and lights into <paramref name="shaders"/>.
		/// </summary>
		public abstract void InitStandardShaders(realisticShadowQualityType shadowQuality, ref Dictionary<shaderType, IShaderTechnique> shaders, devDept.Eyeshot.LightSettings[] lights);

		/// <summary>
		/// Builds the shader used to blur shadows and effects.
		/// </summary>
		public abstract void InitBlurShader();

		/// <summary>
		/// Resizes the shadow maps to the control size and quality; <paramref name="resized"/> tells whether they were rebuilt.
		/// </summary>
		public abstract void ResizeShadowMaps(System.Drawing.Size size, realisticShadowQualityType shadowQuality, ref bool resized);

		/// <summary>
		/// Builds the environment map of <paramref name="image"/>, null when there is no image.
		/// </summary>
		public abstract IEnvironment CompileEnvironment(System.Drawing.Image image);
	}
}
