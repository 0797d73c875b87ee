/*
 * Hands Direct3D 11 frames to WPF D3DImage surfaces. The constructor keeps the caller's device,
 * device context and render target, and it builds a NativeWrapper and a TextFactory set up for
 * windowed, immediate presentation on the desktop window. QueueSurface adds pending surfaces under
 * a lock on the list, and OnRendering drains that list at most about sixty times a second,
 * presenting each surface and resetting its target's state. Dispose shuts down every target still
 * pending before it releases the wrapper objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using devDept.Graphics;

internal sealed class RenderHost : IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal NativeWrapper device;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal TextFactory renderer;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal SharpDX.Direct3D11.Device context;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Stopwatch frameTimer;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SharpDX.Direct3D11.DeviceContext renderBuffer;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SharpDX.Direct3D11.Texture2D renderBufferTarget;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal readonly List<RenderHost.PendingSurface> pendingSurfaces = new List<RenderHost.PendingSurface>();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal ImageSurface swapChain;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal NativeSurface2 surfaceHost;

    [DllImport("user32.dll", EntryPoint = "GetDesktopWindow")]
    private static extern IntPtr GetDesktopWindow();

    public RenderHost(SharpDX.Direct3D11.Device driver, SharpDX.Direct3D11.DeviceContext renderBuffer, SharpDX.Direct3D11.Texture2D renderBufferTarget)
    {
        if (driver == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984977338));
        }
        this.context = driver;
        this.renderBuffer = renderBuffer;
        this.renderBufferTarget = renderBufferTarget;
        this.device = new NativeWrapper();
        BackBufferSettings parameters = new BackBufferSettings
        {
            Windowed = true,
            MultiSample = cvl.NonMaskable,
            WindowHandle = GetDesktopWindow(),
            PresentInterval = aez.Immediate
        };
        // The flags request hardware vertex processing, multithreaded access and preservation of
        // FPU state.
        this.renderer = new TextFactory(this.device, 0, ContextHandle2.Hardware, IntPtr.Zero, bqv.HardwareVertexProcessing | bqv.Multithreaded | bqv.FpuPreserve, parameters);
    }

    public bool HasSwapChain()
    {
        return this.swapChain != null;
    }

    public void Dispose()
    {
        foreach (RenderHost.PendingSurface item in this.pendingSurfaces)
        {
            item.target.Shutdown();
        }
        // Pending surfaces are shut down rather than presented, then removed from the list.
        pendingSurfaces.Clear();
        TextFactory rendererRef = this.renderer;
        // Each reference is passed by ref to StringMarshaller.abuc, and the field takes back
        // whatever reference the call leaves.
        StringMarshaller.abuc<TextFactory>(ref rendererRef);
        this.renderer = rendererRef;
        NativeWrapper deviceRef = this.device;
        StringMarshaller.abuc<NativeWrapper>(ref deviceRef);
        this.device = deviceRef;
        this.swapChain?.Dispose();
        this.surfaceHost?.Dispose();
    }

    internal void OnRendering(object sender, EventArgs e)
    {
        // The first call only creates the stopwatch and then goes on to present; later calls
        // within 1000/60 ≈ 16.7 ms of the last present return at once.
        if (this.frameTimer == null)
        {
            this.frameTimer = new Stopwatch();
        }
        else if (this.frameTimer.Elapsed.TotalMilliseconds < 1000.0 / 60.0)
        {
            return;
        }
        this.frameTimer.Restart();
        // DisableProcessing stops the dispatcher from processing other work on this thread until
        // the block ends, so nothing reentrant runs while the surfaces are written.
        using (System.Windows.Threading.Dispatcher.CurrentDispatcher.DisableProcessing())
        {
            // This is the same lock QueueSurface takes, so surfaces queued from another thread
            // wait until this batch has been presented and cleared.
            lock (this.pendingSurfaces)
            {
                foreach (RenderHost.PendingSurface item in this.pendingSurfaces)
                {
                    item.Present(this.context, this.renderBuffer, this.renderBufferTarget, this.surfaceHost.wtp());
                    item.target.State = HostState.Null;
                }
                pendingSurfaces.Clear();
            }
        }
    }

    internal void QueueSurface(D3DWPFImageSource d3ds, RenderHost2 acceleratedScene, int imageWidth, int imageHeight)
    {
        if (d3ds == null)
        {
            throw new ArgumentNullException(ResourceStrings.GetString(984973387));
        }
        lock (this.pendingSurfaces)
        {
            pendingSurfaces.Add(new RenderHost.PendingSurface(d3ds, acceleratedScene, imageWidth, imageHeight));
        }
    }

    internal readonly struct PendingSurface
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly D3DImage image;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public readonly RenderHost2 target;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int width;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int height;

        public PendingSurface(System.Windows.Interop.D3DImage image, RenderHost2 target, int width, int height)
        {
            this.image = image;
            this.target = target;
            this.width = width;
            this.height = height;
        }

        public void Present(SharpDX.Direct3D11.Device session, SharpDX.Direct3D11.DeviceContext device, SharpDX.Direct3D11.Texture2D renderTarget, IntPtr sharedHandle)
        {
            // Resolves the target's Session texture into the render target in that texture's own
            // format; D3D11 uses this step to turn a multisampled resource into a single-sample
            // one.
            device.ResolveSubresource(target.Session, 0, renderTarget, 0, target.Session.Description.Format);
            session.ImmediateContext.End(target.Renderer);
            session.ImmediateContext.Flush();
            // End marks the target's Renderer object and Flush submits the work; this loop spins
            // until the GPU reports that point reached, so the shared surface is complete before
            // WPF reads it.
            do
            {
            }
            while (!session.ImmediateContext.IsDataAvailable(target.Renderer));
            // Lock, SetBackBuffer, AddDirtyRect and Unlock must run in this order, and the dirty
            // rectangle covers the whole width × height so that WPF redraws the full image.
            image.Lock();
            image.SetBackBuffer(D3DResourceType.IDirect3DSurface9, sharedHandle, true);
            image.AddDirtyRect(new Int32Rect(0, 0, width, height));
            image.Unlock();
        }
    }
}
