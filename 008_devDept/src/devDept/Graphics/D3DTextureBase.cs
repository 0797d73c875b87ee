/*
 * Holds a texture's Direct3D 11 resource, its shader resource view and its sampler-state index.
 * FreeResources releases the resource and view. EnableTexture binds the sampler and view to the
 * pixel-shader slot numbered by the texture unit. A texture counts as valid exactly when its
 * shader resource view exists.
 */
using System;
using System.Drawing;

namespace devDept.Graphics
{
	public abstract class D3DTextureBase : Texture, System.IDisposable
	{
		[System.CLSCompliant(false)]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal SharpDX.Direct3D11.Resource texture;
		[System.CLSCompliant(false)]
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal SharpDX.Direct3D11.ShaderResourceView shaderResourceView;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal int textureIndex;

		protected D3DTextureBase()
		{
		}

		protected D3DTextureBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		public override void FreeResources()
		{
			if (texture != null)
			{
				texture.Dispose(); texture = null;
			}

			if (shaderResourceView != null)
			{
				shaderResourceView.Dispose(); shaderResourceView = null;
			}

		}

		protected override void EnableTexture(RenderContextBase renderContext, TextureBase.textureUnitType textureUnit)
		{
			base.EnableTexture(renderContext, textureUnit);
			
			D3DRenderContext ctx = (D3DRenderContext)renderContext;

			// The unit's number is used directly as both the sampler slot and the resource slot.
			ctx.Context.PixelShader.SetSampler((int)textureUnit, ctx.textureSamplers[textureIndex]);
			ctx.Context.PixelShader.SetShaderResource((int)textureUnit, shaderResourceView);
		}

		public override bool IsValid()
		{
			return (shaderResourceView != null);
		}
	}
}
