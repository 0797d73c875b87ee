using System;

namespace devDept.Graphics
{
	/// <summary>
	/// The OpenGL drawing contexts: besides the base capabilities they keep the shading language
	/// version and the extensions the driver reports when the context is created.
	/// </summary>
	public abstract class OglRenderContext : RenderContextBase
	{
		/// <summary>The shading language version the driver supports.</summary>
		public Version ShadingLanguageVersion { get; protected set; } = new Version();

		/// <summary>The space-separated names of the enabled OpenGL extensions.</summary>
		public string OpenglExtensions { get; protected set; } = string.Empty;

		/// <summary>
		/// Reads, once the context is created, what the driver of <paramref name="controlData"/>'s
		/// window supports: the shading language version and the extensions.
		/// </summary>
		public abstract void OpenglSetup(ControlData controlData);
	}
}
