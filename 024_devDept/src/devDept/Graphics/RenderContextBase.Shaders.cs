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
	}
}
