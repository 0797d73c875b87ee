/*
 * Direct3D 11 render context for a WPF host, where each frame's render target is borrowed from
 * D3DWPFImageSource and handed back when the frame ends. BeginDraw takes a surface into
 * currentSurface and binds it, ResetRenderTarget binds it again, and EndDraw unlocks it and keeps
 * it in windowsRTView, which GetCurrentSurface and ReadSurface read as the last finished frame.
 * Selection and depth passes set inDrawForSelection, and while it is set SetRenderTargetInternal
 * ignores target changes. InitializeRenderSurface builds renderHost and wpfImageSource, and Resize
 * rebuilds the shared buffers and passes them back to the image source.
 */
using System.Drawing;
using System.Linq;
using System.Text;

namespace devDept.Graphics
{
	public class D3DRenderContextWPF : D3DRenderContext
	{
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal SharpDX.Direct3D11.Texture2D sharedBackBuffer;
		/// <summary>
		/// Null until InitializeRenderSurface succeeds, and InitResourceBuffers skips it while
		/// null.
		/// </summary>
		public D3DWPFImageSource wpfImageSource;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal RenderHost2 currentSurface;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		private bool inDrawForSelection = false;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal RenderHost renderHost;
		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		internal RenderHost2 windowsRTView;

		public D3DRenderContextWPF(Size size, ControlData data) : base(size, data)
		{
		}

		/// <summary>
		/// Returns the last finished frame rather than the open one, because currentSurface is null
		/// between EndDraw and the next BeginDraw.
		/// </summary>
		internal override SharpDX.Direct3D11.Texture2D GetCurrentSurface() { return windowsRTView.Session; }

		public override bool InitProgDrawCompositing()
		{
			base.InitProgDrawCompositing();
			// The base setup runs first, then the compositing helper is replaced by a
			// SwapBufferRenderContext, and its Init result is returned.
			ProgDrawCompositingBase = new SwapBufferRenderContext();
			return ProgDrawCompositingBase.Init(this);
		}

		public override void ReadSurface(Size controlSize, bool backBuffer, bool antialiasing)
		{
			RenderHost2 old = null;

			// When the back buffer is read while a frame is open, windowsRTView points at that
			// frame's surface during the base read and is restored afterwards.
			if (backBuffer && currentSurface != null)
			{
				old = windowsRTView;
				windowsRTView = currentSurface;
			}

			base.ReadSurface(controlSize, backBuffer, antialiasing);

			if (old != null)
			{
				windowsRTView = old;
			}
		}

		private protected override void InitializeRenderSurface(SharpDX.DXGI.Adapter collection)
		{
			base.InitializeRenderSurface(collection);

			var log = devDept.Diagnostic.Logger.Instance;

			// The device-removed text is added only when the device reports a non-default reason;
			// otherwise the trace gets an empty string.
			string sdkStr = dev.DeviceRemovedReason == default(SharpDX.Result) ? string.Empty : ResourceStrings.GetString(984980528) + GetDescriptionText(dev.DeviceRemovedReason);

			try
			{
				log.Trace(ControlData.InstanceId, string.Format(ResourceStrings.GetString(984980696), dev.GetAdapterName(), dev.GetDriverType(), sdkStr));

				// sharedBackBuffer must already exist here, because its Description is read next.
				renderHost = new RenderHost(dev, Context, sharedBackBuffer);

				SharpDX.Direct3D11.Texture2DDescription surfDesc = sharedBackBuffer.Description;
				log.Trace(ControlData.InstanceId, string.Format(ResourceStrings.GetString(984980612),
					surfDesc.Format, surfDesc.BindFlags, surfDesc.OptionFlags));

				wpfImageSource = new D3DWPFImageSource(this);
			}
			catch
			{
				// On failure both objects built here are disposed and nulled before the rethrow,
				// so a null wpfImageSource makes InitResourceBuffers skip it.
				ObjectDisposer.DisposeAndClear(ref renderHost);
				ObjectDisposer.DisposeAndClear(ref wpfImageSource);
				throw;
			}
		}

		internal override bool IsBgraSupported()
		{
			// Always true, so render-target textures in AllocateMemory use B8G8R8A8_UNorm.
			return true;
		}

		private protected override void CreateBackBuffers(SharpDX.Direct3D11.Texture2DDescription desc)
		{
			// Both textures come from the same description with the Shared flag, so they match in
			// size and format.
			desc.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.Shared;
			backBufferTexture = new SharpDX.Direct3D11.Texture2D(dev, desc);
			backBufferView = new SharpDX.Direct3D11.RenderTargetView(dev, backBufferTexture);

			desc.OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.Shared;
			sharedBackBuffer = new SharpDX.Direct3D11.Texture2D(dev, desc);
		}

		protected override void InitResourceBuffers(Size size)
		{
			base.InitResourceBuffers(size);

			if (wpfImageSource != null)
			{
				// currentSurface is cleared because a surface taken before the rebuild no longer
				// matches the new buffers, and the next BeginDraw takes a fresh one.
				wpfImageSource.SetBackBuffer(renderHost, size.Width, size.Height, sharedBackBuffer, backBufferDesc, 3);
				currentSurface = null;
			}
		}

		internal override SharpDX.Direct3D11.Texture2DDescription CreateRenderTargetDescription(int width, int height)
		{
			// The sample description is also stored on the context, and AllocateMemory copies it
			// into multisampled textures.
			sampleDescription = GetSampleDescription(SharpDX.DXGI.Format.B8G8R8A8_UNorm);

			var texDesc = new SharpDX.Direct3D11.Texture2DDescription
			{
				BindFlags = SharpDX.Direct3D11.BindFlags.RenderTarget,
				Format = SharpDX.DXGI.Format.B8G8R8A8_UNorm,
				Width = width,
				Height = height,
				MipLevels = 1,
				SampleDescription = sampleDescription,
				Usage = SharpDX.Direct3D11.ResourceUsage.Default,
				OptionFlags = SharpDX.Direct3D11.ResourceOptionFlags.None,
				CpuAccessFlags = SharpDX.Direct3D11.CpuAccessFlags.None,
				ArraySize = 1
			};

			// Shader-resource binding is added above feature level 9_3, or at any level when Count
			// is 1; a multisampled target at 9_3 or below is render-target only.
			if (featureLevel > SharpDX.Direct3D.FeatureLevel.Level_9_3 || sampleDescription.Count == 1)
			{
				texDesc.BindFlags |= SharpDX.Direct3D11.BindFlags.ShaderResource;
			}

			return texDesc;
		}

		protected internal override void ResetRenderTarget()
		{
			// With no open frame there is nothing to bind, so the call does nothing.
			if (currentSurface != null)
			{
				SetRenderTargetInternal(new RenderTargetPair(currentSurface.Buffers, depthStencilView));
			}
		}

		internal override void SetRenderTargetInternal(RenderTargetPair data)
		{
			// During a selection or depth pass, requests are dropped so the pass keeps its own
			// target.
			if (inDrawForSelection) return;

			base.SetRenderTargetInternal(data);
		}

		public override void BeginDrawForSelection()
		{
			if (ControlData.isFsaaAvailable)
			{
				EnableMultisample(false);
			}

			// This binding is done before the flag is set, because afterwards
			// SetRenderTargetInternal would ignore it; the selection depth view is used when
			// present.
			SetRenderTargetInternal(new RenderTargetPair(backBufferView, selectionDepthStencilView ?? depthStencilView));

			inDrawForSelection = true;
		}

		public override void EndDrawForSelection()
		{
			if (ControlData.isFsaaAvailable)
			{
				EnableMultisample(true);
			}

			// Cleared before ResetRenderTarget so that its binding of the frame surface is
			// applied.
			inDrawForSelection = false;

			ResetRenderTarget();

			Context.ClearState();
		}

		protected override void ClearBuffers()
		{
			base.ClearBuffers();

			// Only the shared buffer is released here; the base call handles the rest.
			ObjectDisposer.DisposeAndClear(ref sharedBackBuffer);
		}

		public override void Dispose()
		{
			ObjectDisposer.DisposeAndClear(ref renderHost);
			ObjectDisposer.DisposeAndClear(ref wpfImageSource);

			base.Dispose();
		}

		public void OnRendering()
		{
			// Needs renderHost, which InitializeRenderSurface creates.
			renderHost.OnRendering(this, null);
		}

		/// <summary>
		/// Sets the resource views.
		/// </summary>
		public override void BeginDraw()
		{
			// Drawing into a bitmap needs no WPF surface, and an already open frame keeps its
			// surface, so repeated calls reuse it.
			if (drawForBitmap) return;
            if (currentSurface != null) return;
            //NOTE: this cannot be done at the beginning of the program, because the source is changed at each frame, to allow read from it
            currentSurface = wpfImageSource.GetBackRenderTargetView();

			if (currentSurface == null)
			{
				throw new GraphicsException(ResourceStrings.GetString(984980842));
			}

			SetRenderTargetInternal(new RenderTargetPair(currentSurface.Buffers, depthStencilView));
		}

		public override void EndDraw(bool swapBuffer)
		{
			try
			{
                // Calling EndDraw with no open frame does nothing.
                if (currentSurface == null)
                {
                    return;
                }

                wpfImageSource.UnlockBackBuffer(currentSurface, swapBuffer);

				//We don't know when the back buffer can be modified, so we keep the pointer 
				//into another one
				windowsRTView = currentSurface;
				// Cleared so that the next BeginDraw takes a new surface from the image source.
				currentSurface = null;
			}
			catch (SharpDX.SharpDXException)
			{
				// A SharpDX failure while unlocking becomes a GraphicsException carrying the
				// device-removed reason.
				throw new GraphicsException(GetDescriptionText(dev.DeviceRemovedReason));
			}
		}

		public override void BeginDrawForDepth()
		{
			base.BeginDrawForDepth();

			// Set after the base setup, so any target binding done there is not blocked.
			inDrawForSelection = true;
		}

		public override void EndDrawForDepth()
		{
			// Cleared before the base call, so target changes made there take effect.
			inDrawForSelection = false;

			base.EndDrawForDepth();
		}

		public override void Resize(Size size)
		{
			base.Resize(size);

			// If either side is 2 pixels or less, only the base resize runs and the old buffers
			// stay; for example, a 2×300 resize keeps them.
			if (size.Width <= 2 || size.Height <= 2) return;

			ClearBuffers();

			//Recreate buffers
			InitResourceBuffers(size);
		}

	}
}
