/*
 * Sets up an environment texture that is blended over the base texture on texture unit 1 through
 * sphere-map coordinates. Loading, whether from the image constructor or the Load overrides, fills
 * the texture through the base class and then configures unit 1's coordinate generation, combiner
 * and texture matrix. Enable binds the texture to unit 1 and sets the blend intensity, either as
 * the combiner's constant alpha or through the current shader. Every method that switches to unit
 * 1 makes unit 0 active again before it returns.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using OpenGL;
using System.Runtime.Serialization;

namespace devDept.Graphics
{
	[Serializable]
	public class OGLEnvironment : OGLTexture, IEnvironment
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Shader shader;

		public OGLEnvironment()
		{
		}

		public OGLEnvironment(RenderContextBase renderContext, Image environmentImage) : this()
		{
			// The image is uploaded and filtered before the environment setup, because that setup
			// binds this texture's Name on unit 1.
			LoadBitmap(environmentImage, false);
			this.Load(renderContext, textureFilteringFunctionType.Linear, textureFilteringFunctionType.Linear);
			EnableEnvMapTextureCoordinates(renderContext);
		}

		protected OGLEnvironment(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Does nothing without multitexturing. Unit 1 generates sphere-map coordinates and blends
		/// the environment texture with the result of unit 0. Unit 0 is made active again for later
		/// calls.
		/// </summary>
		private void EnableEnvMapTextureCoordinates(RenderContextBase context)
		{
			if (!context.MultitexturingSupported)
				return;

			context.SetActiveTexture(textureUnitType.unit1);

			// Sphere-map generation derives the S and T coordinates on unit 1 from the eye-space
			// normals, so the geometry needs no texture coordinates for the reflection.
			gl.TexGeni(gl.S, gl.TEXTURE_GEN_MODE, gl.SPHERE_MAP);
			gl.TexGeni(gl.T, gl.TEXTURE_GEN_MODE, gl.SPHERE_MAP);
			gl.Enable(gl.TEXTURE_GEN_S);
			gl.Enable(gl.TEXTURE_GEN_T);

			gl.BindTexture(gl.TEXTURE_2D, this.Name);
			gl.TexEnvf(gl.TEXTURE_ENV, gl.TEXTURE_ENV_MODE, gl.COMBINE);
			// INTERPOLATE computes Arg0*Arg2 + Arg1*(1-Arg2), with Arg0 the environment texel,
			// Arg1 the result of unit 0 and Arg2 the constant colour's alpha. For example, an
			// alpha of 0.25 gives 25% reflection and 75% base colour.
			gl.TexEnvf(gl.TEXTURE_ENV, gl.COMBINE_RGB, gl.INTERPOLATE);

			gl.TexEnvf(gl.TEXTURE_ENV, gl.SOURCE0_RGB, gl.TEXTURE);
			gl.TexEnvf(gl.TEXTURE_ENV, gl.OPERAND0_RGB, gl.SRC_COLOR);
			gl.TexEnvf(gl.TEXTURE_ENV, gl.SOURCE1_RGB, gl.PREVIOUS);
			gl.TexEnvf(gl.TEXTURE_ENV, gl.OPERAND1_RGB, gl.SRC_COLOR);
			gl.TexEnvf(gl.TEXTURE_ENV, gl.SOURCE2_RGB, gl.CONSTANT);
			gl.TexEnvf(gl.TEXTURE_ENV, gl.OPERAND2_RGB, gl.SRC_ALPHA);
			EnvMapInvertm(new float[] { 1.0f, -1.0f, 1.0f });

			context.SetActiveTexture(textureUnitType.unit0);
		}

		private void EnvMapInvertm(float[] v)
		{
			// Loading the identity first discards any rotation that RotateTexture has accumulated,
			// so the unit-1 matrix becomes only the scale, which here negates T.
			gl.MatrixMode(gl.TEXTURE);
			gl.LoadIdentity();
			gl.Scalef(v[0], v[1], v[2]);
			// The matrix mode goes back to MODELVIEW, because later matrix calls elsewhere expect
			// it.
			gl.MatrixMode(gl.MODELVIEW);
		}

		internal void RotateTexture(RenderContextBase context, double angle)
		{
			context.SetActiveTexture(textureUnitType.unit1);
			gl.MatrixMode(gl.TEXTURE);
			// The texture matrix is multiplied, not replaced, so each call adds its angle to the
			// earlier ones. The translations move the pivot to the texture centre (0.5, 0.5).
			gl.Translatef(0.5f, 0.5f, 0);
			gl.Rotated(angle, 0, 0, 1);
			gl.Translatef(-0.5f, -0.5f, 0);
			gl.MatrixMode(gl.MODELVIEW);
			context.SetActiveTexture(textureUnitType.unit0);
		}

		internal void FlipTextureMatrix(RenderContextBase context)
		{
			context.SetActiveTexture(textureUnitType.unit1);
			// Resets the unit-1 texture matrix to the T flip, which removes every rotation made so
			// far.
			EnvMapInvertm(new float[] { 1f, -1f, 1f });
			context.SetActiveTexture(textureUnitType.unit0);
		}

		public void Enable(RenderContextBase context, float intensity)
		{
			SetTextureInternal(context, textureUnitType.unit1);

			if (!context.ShadersSupported)
			{
				context.SetActiveTexture(textureUnitType.unit1);

				gl.Enable(gl.TEXTURE_GEN_S);
				gl.Enable(gl.TEXTURE_GEN_T);
				gl.TexGeni(gl.S, gl.TEXTURE_GEN_MODE, gl.SPHERE_MAP);
				gl.TexGeni(gl.T, gl.TEXTURE_GEN_MODE, gl.SPHERE_MAP);

				// On the fixed-function path only the alpha of this constant colour matters,
				// because it is the interpolation weight (operand SRC_ALPHA) set up when the
				// texture was loaded.
				float[] cl = { 0.0f, 0.0f, 0.0f, intensity };
				gl.TexEnvfv(gl.TEXTURE_ENV, gl.TEXTURE_ENV_COLOR, cl);

				context.SetActiveTexture(textureUnitType.unit0);
			}
			else
			{
				((IShader)context.CurrentShaderTechnique).SetEnvironmentIntensity(intensity);
			}
		}

		public void Disable(RenderContextBase context)
		{
			context.CloseTexture(this, false);
		}

		bool IsCubeMapHandle()
		{
			// A missing Bitmap is what marks this texture as a cube-map handle.
			return this.Bitmap == null;
		}

		public override void Load(RenderContextBase renderContext, byte[] bitmap, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc = textureFilteringFunctionType.Linear, bool anisotropicFiltering = true, bool repeatX = true, bool repeatY = true, bool checkPowerOfTwo = true, bool enlargeIfSizeNotSupported = false)
		{
			base.Load(renderContext, bitmap, minFunc, magFunc, anisotropicFiltering, repeatX, repeatY, checkPowerOfTwo, enlargeIfSizeNotSupported);
			EnableEnvMapTextureCoordinates(renderContext);
		}

		public override void Load(RenderContextBase renderContext, Bitmap bitmap, textureFilteringFunctionType minFunc, textureFilteringFunctionType magFunc = textureFilteringFunctionType.Linear, bool anisotropicFiltering = true, bool repeatX = true, bool repeatY = true, bool checkPowerOfTwo = true, bool enlargeIfSizeNotSupported = false)
		{
			base.Load(renderContext, bitmap, minFunc, magFunc, anisotropicFiltering, repeatX, repeatY, checkPowerOfTwo, enlargeIfSizeNotSupported);
			EnableEnvMapTextureCoordinates(renderContext);
		}

		internal bool IsDifferentFrom(OGLEnvironment environment)
		{
			// Two environments that both lack a Bitmap count as equal, whatever their texture
			// names.
			if (IsCubeMapHandle() && environment.IsCubeMapHandle())
				return false;

			// Otherwise the result depends only on whether the two Bitmap values differ under !=.
			if (Bitmap != environment.Bitmap)
				return true;

			return false;
		}
	}
}
