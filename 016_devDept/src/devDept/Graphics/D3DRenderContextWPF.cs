/*
 * Drives Direct3D 11 rendering into textures that WPF can display, by extending the base render
 * context with a shared texture, a WpfSharedSurface wrapper and a D3DWPFImageSource.
 * CreateDeviceResources builds the wrapper and image source from SharedTexture, and
 * InitResourceBuffers hands them the rebuilt buffers after each resize. Each frame, BeginDraw
 * locks a surface from the image source and binds it, and EndDraw unlocks it and keeps it as
 * ResultSurface for later reads. A flag shared by the selection and depth passes makes
 * SetRenderTarget ignore calls while those passes hold their own target.
 */
using System;
using System.Drawing;
using devDept.Diagnostic;
using devDept.Geometry;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D11;
using SharpDX.D3DCompiler;
using SharpDX.DXGI;
using SharpDX.Mathematics.Interop;
using Buffer = SharpDX.Direct3D11.Buffer;
using Device = SharpDX.Direct3D11.Device;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;

namespace devDept.Graphics
{
	public class D3DRenderContextWPF : D3DRenderContext
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal Texture2D SharedTexture;
		public D3DWPFImageSource wpfImageSource;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FrameBufferHandle CurrentSurface;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool overrideTargetToZBuffer;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal WpfSharedSurface WpfSharedHandle;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FrameBufferHandle ResultSurface;

		public D3DRenderContextWPF(Size size, ControlData data) :
			base(size, data)
		{
		}

		internal override Texture2D GetResultTexture()
		{
			return this.ResultSurface.TargetTexture;
		}

		public override bool InitProgDrawCompositing()
		{
			base.InitProgDrawCompositing();

			this.ProgDrawCompositingBase = new DualBufferCompositor();
			return this.ProgDrawCompositingBase.Init(this);
		}

		/// <summary>
		/// With backBuffer set and a frame open, ResultSurface is swapped to CurrentSurface so the
		/// base reads the frame being drawn, then swapped back. With antialiasing, nothing is read
		/// when the result texture is missing or disposed.
		/// </summary>
		public override void ReadSurface(Size controlSize, bool backBuffer, bool antialiasing)
		{
			FrameBufferHandle oldDrawbuffer = null;

			if (antialiasing)
				if (GetResultTexture() == null || GetResultTexture().IsDisposed)
					return;

			if (backBuffer && this.CurrentSurface != null)
			{
				oldDrawbuffer = this.ResultSurface;
				this.ResultSurface = this.CurrentSurface;
			}

			base.ReadSurface(controlSize, backBuffer, antialiasing);

			if (oldDrawbuffer != null)
				this.ResultSurface = oldDrawbuffer;
		}

		private protected override void CreateDeviceResources(Adapter adapter)
		{
			base.CreateDeviceResources(adapter);
			
			// Suffix is empty unless the device reports a removal reason, so healthy devices log
			// no extra text.
			var deviceRemovedReason = this.device.DeviceRemovedReason == SharpDX.Result.Ok ? string.Empty : ", Device removal reason: " + ResultCodeDecode(this.device.DeviceRemovedReason);
			try
			{
				Logger.Instance.Trace(this.ControlData.InstanceId, $"Create device and swap chain, feature level: {device.FeatureLevel}, flags: {device.CreationFlags}{deviceRemovedReason}{ResourceStrings.GetString(-572485)}", [ ]);

				this.WpfSharedHandle = new WpfSharedSurface(this.device, this.deviceContext, this.SharedTexture);
				// Reads SharedTexture's description, so SharedTexture must already exist when this
				// runs.
				var texDesc = this.SharedTexture.Description;
				Logger.Instance.Trace(this.ControlData.InstanceId, $"textureDesc format: {texDesc.Format}, bindflags: {texDesc.BindFlags}, flags: {texDesc.OptionFlags}{ResourceStrings.GetString(-572485)}", [ ]);

				this.wpfImageSource = new D3DWPFImageSource(this);
			}
			catch
			{
				// Disposes whatever was built before the failure and rethrows, so the caller still
				// sees the original exception.
				ResourceHelper.DisposeAndNull(ref this.WpfSharedHandle);
				ResourceHelper.DisposeAndNull(ref this.wpfImageSource);

				throw;
			}
		}

		internal override bool UsesSharedTexture()
		{
			return true;
		}

		private protected override void CreateRenderTargets(Texture2DDescription desc)
		{
			desc.OptionFlags = ResourceOptionFlags.Shared;

			this.frameBufferTexture = new Texture2D(this.device, desc);
			this.frameBufferTextureTarget = new RenderTargetView(this.device, this.frameBufferTexture);

			desc.OptionFlags = ResourceOptionFlags.Shared;
			this.SharedTexture = new Texture2D(this.device, desc);
		}

		protected override void InitResourceBuffers(Size size)
		{
			base.InitResourceBuffers(size);

			// The image source is null until CreateDeviceResources has run, so early calls only
			// rebuild the base buffers.
			if (this.wpfImageSource != null)
			{
				// (re)assign texture to imageSource
				this.wpfImageSource.SetBackBuffer(this.WpfSharedHandle, size.Width, size.Height, this.SharedTexture, this.renderTargetView, 3);
				// Cleared so the next BeginDraw locks a surface from the new buffer.
				this.CurrentSurface = null;
			}
		}

		internal override Texture2DDescription BuildTextureDescription(int width, int height)
		{
			// Sample description is stored in mRasterSupportLevel and reused as the texture's
			// sampling.
			this.mRasterSupportLevel = GetSupportedSampleCount(Format.B8G8R8A8_UNorm);

			var desc = new Texture2DDescription
						{
							BindFlags = BindFlags.RenderTarget,
							Format = Format.B8G8R8A8_UNorm,

							Width = width,
							Height = height,
							MipLevels = 1,
							SampleDescription = this.mRasterSupportLevel,
							Usage = ResourceUsage.Default,
							OptionFlags = ResourceOptionFlags.None,
							CpuAccessFlags = CpuAccessFlags.None,
							ArraySize = 1
						};

			// ShaderResource is added above level 9_3 or when unsampled; for example level 9_3
			// with 4 samples gives a render-target-only texture.
			if (this.FeatureLevel > FeatureLevel.Level_9_3 || this.mRasterSupportLevel.Count == 1)
			{
				desc.BindFlags |= BindFlags.ShaderResource;
			}

			return desc;
		}

		protected internal override void ResetRenderTarget()
		{
			if (this.CurrentSurface != null)
				this.SetRenderTarget(new RenderTargetBinding(CurrentSurface.RenderTarget, this.depthTextureView));
		}

		internal override void SetRenderTarget(RenderTargetBinding target)
		{
			if (this.overrideTargetToZBuffer == true)
				return;

			base.SetRenderTarget(target);
		}

		public override void BeginDrawForSelection()
		{
			if (this.ControlData.isFsaaAvailable)
				this.EnableMultisample(false);

			// The target is bound before the flag is set, since once the flag is true this call
			// would be ignored.
			this.SetRenderTarget(new RenderTargetBinding(this.frameBufferTextureTarget, this.depthStencilView ?? this.depthTextureView));
			this.overrideTargetToZBuffer = true;
		}

		public override void EndDrawForSelection()
		{
			if (this.ControlData.isFsaaAvailable)
				this.EnableMultisample(true);

			// Cleared before ResetRenderTarget, otherwise the rebind to CurrentSurface would be
			// swallowed.
			this.overrideTargetToZBuffer = false;
			this.ResetRenderTarget();
			this.deviceContext.Flush();
		}

		protected override void ClearBuffers()
		{
			base.ClearBuffers();

			ResourceHelper.DisposeAndNull(ref this.SharedTexture);
		}
		
		public override void Dispose()
		{
			ResourceHelper.DisposeAndNull(ref this.WpfSharedHandle);
			ResourceHelper.DisposeAndNull(ref this.wpfImageSource);

			base.Dispose();
		}

		/// <summary>
		/// Requires CreateDeviceResources to have succeeded, since WpfSharedHandle is used without
		/// a null check.
		/// </summary>
		public void OnRendering()
        {
			this.WpfSharedHandle.PreRender(this, null);
		}

		public override void BeginDraw()
		{
			if (this.drawForBitmap)
				return;

			if (this.CurrentSurface != null)
				return;

			// Throws when the image source returns no surface, leaving CurrentSurface null so the
			// next call retries.
			this.CurrentSurface = this.wpfImageSource.Lock();
			if (this.CurrentSurface == null)
				throw new GraphicsException("Unable to lock RenderTarget buffer");

			SetRenderTarget(new RenderTargetBinding(this.CurrentSurface.RenderTarget, this.depthTextureView));
		}

		public override void EndDraw(bool swapBuffer)
		{
			try
			{
				if (this.CurrentSurface == null)
					return;

				this.wpfImageSource.Unlock(CurrentSurface, swapBuffer);

				this.ResultSurface = this.CurrentSurface;
				this.CurrentSurface = null;
			}
			catch (SharpDXException)
			{
				// Turns the SharpDX failure into a GraphicsException carrying the decoded device
				// removal reason.
				throw new GraphicsException(ResultCodeDecode(this.device.DeviceRemovedReason));
			}
		}

		public override void BeginDrawForDepth()
		{
			base.BeginDrawForDepth();

			// Set after the base call so the base can still bind its depth target.
			this.overrideTargetToZBuffer = true;
		}

		public override void EndDrawForDepth()
		{
			// Cleared before the base call so the base can restore the render target.
			this.overrideTargetToZBuffer = false;

			base.EndDrawForDepth();
		}

		public override void Resize(Size size)
		{
			base.Resize(size);

			// Sizes of 2 or less leave the buffers untouched, though base.Resize has already run.
			if (size.Width <= 2 || size.Height <= 2)
				return;

			ClearBuffers();
			InitResourceBuffers(size);
		}
	}
}
