using System;
using System.Collections.Generic;
using devDept.Eyeshot;

namespace devDept.Graphics
{
	/// <summary>
	/// Per-frame steps the workspace runs on the render context: shader constants, the camera's
	/// model view, the material state and the freeing of a set of shaders.
	/// </summary>
	public abstract partial class RenderContextBase
	{
		/// <summary>
		/// Sends the per-frame values of <paramref name="shaderParams"/> (lights, camera,
		/// clipping) to the shaders.
		/// </summary>
		public void UpdateShaders(ShaderParameters shaderParams)
		{
			UpdateConstantBufferPerFrame(shaderParams);
		}

		/// <summary>
		/// Marks every technique of <paramref name="shaders"/> as not yet updated in this frame, so
		/// that each takes the per-frame values of <paramref name="shaderParams"/> when next used.
		/// </summary>
		public static void UpdateShaders(Dictionary<shaderType, IShaderTechnique> shaders, ShaderParameters shaderParams)
		{
			if (shaders == null)
				return;

			foreach (IShaderTechnique technique in shaders.Values)
				technique.UpdatedInFrame = false;
		}

		/// <summary>
		/// Sets the model view matrix of <paramref name="camera"/>.
		/// </summary>
		public void SetModelView(Camera camera)
		{
			if (camera.ModelViewMatrix == null)
				camera.UpdateMatrices();

			SetModelViewMatrix(camera.ModelViewMatrix);
		}

		/// <summary>
		/// Forgets the material colors last set, so the next material is sent whole after the
		/// lights and the scene ambient changed.
		/// </summary>
		public void ProcessMaterial()
		{
			InitializePreviousColors();
		}

		/// <summary>
		/// Frees the shader techniques of <paramref name="shaders"/> and clears the reference.
		/// </summary>
		public void CleanUpShaders(ref Dictionary<shaderType, IShaderTechnique> shaders)
		{
			if (shaders == null)
				return;

			foreach (IShaderTechnique technique in shaders.Values)
				(technique as IDisposable)?.Dispose();

			shaders.Clear();
			shaders = null;
		}
	}
}
