using System;
using System.Drawing;

namespace devDept.Graphics
{
	public abstract partial class RenderContextBase
	{
		/// <summary>
		/// Off-screen targets of the selection halo of the temporary (dynamic) selection, made by
		/// <see cref="InitDynamicSelectionCompositing"/>.
		/// </summary>
		public HaloSelectionCompositingBase dynamicSelectionCompositing;

		/// <summary>
		/// Off-screen targets of the selection halo of the permanent (static) selection, made by
		/// <see cref="InitStaticSelectionCompositing"/>.
		/// </summary>
		public HaloSelectionCompositingBase staticSelectionCompositing;

		/// <summary>
		/// Off-screen targets of the screen-space ambient occlusion, made by <see cref="InitAoCompositing"/>.
		/// </summary>
		public AoCompositingBase aoCompositing;

		/// <summary>
		/// Off-screen targets of the silhouettes, made by <see cref="InitSilhoCompositing"/>.
		/// </summary>
		public SilhoCompositingBase silhoCompositing;

		/// <summary>
		/// Multisampled target the user interface elements are drawn into, made by
		/// <see cref="InitSmoothUICompositing"/>.
		/// </summary>
		public SmoothUICompositingBase smoothUICompositing;

		/// <summary>
		/// Set to all ones to have the availability of every compositing checked again.
		/// </summary>
		public int compositingAvailabilityFlags;

		/// <summary>
		/// Resizes the targets of every compositing made so far to <paramref name="size"/>.
		/// </summary>
		public void ResizeCompositingObjects(Size size)
		{
			dynamicSelectionCompositing?.Resize(size);
			staticSelectionCompositing?.Resize(size);
			aoCompositing?.Resize(size);
			silhoCompositing?.Resize(size);
			smoothUICompositing?.Resize(size);
		}

		/// <summary>
		/// Releases the targets of every compositing; the Init methods make them again.
		/// </summary>
		public void FreeCompositingObjects()
		{
			dynamicSelectionCompositing?.Dispose();
			dynamicSelectionCompositing = null;
			staticSelectionCompositing?.Dispose();
			staticSelectionCompositing = null;
			aoCompositing?.Dispose();
			aoCompositing = null;
			silhoCompositing?.Dispose();
			silhoCompositing = null;
			smoothUICompositing?.Dispose();
			smoothUICompositing = null;
		}

		// Each renderer supplies its own targets, as for the progressive drawing.
		public abstract void InitDynamicSelectionCompositing();

		public abstract void InitStaticSelectionCompositing();

		public abstract void InitAoCompositing(bool hbao);

		public abstract void InitSilhoCompositing();

		public abstract void InitSmoothUICompositing();
	}

	/// <summary>
	/// Off-screen targets drawn into and then merged over the current target. Every renderer
	/// supplies its own.
	/// </summary>
	public abstract class CompositingBase : IDisposable
	{
		protected CompositingBase(RenderContextBase parentRenderContext)
		{
			ParentRenderContext = parentRenderContext;
		}

		protected RenderContextBase ParentRenderContext { get; }

		/// <summary>
		/// Size of the targets.
		/// </summary>
		public Size Size { get; private set; }

		/// <summary>
		/// Makes the targets for <paramref name="size"/>; the renderer's override allocates them.
		/// </summary>
		protected virtual bool InitTargets(Size size)
		{
			Size = size;
			return true;
		}

		internal void Resize(Size size)
		{
			if (size != Size)
				InitTargets(size);
		}

		/// <summary>
		/// False when the renderer could not make the targets or their shaders.
		/// </summary>
		public abstract bool IsAvailable();

		/// <summary>
		/// Draws into the back buffer again.
		/// </summary>
		protected internal abstract void ResetTarget();

		/// <summary>
		/// Merges the targets over the current target, inside the viewport rectangle.
		/// </summary>
		public abstract void DrawOnTopOfCurrentTarget(Rectangle viewport, ClippingPlaneBase[] clippingPlanes);

		/// <summary>
		/// Merges the targets over the current target, where it is not the background colour.
		/// </summary>
		public abstract void DrawOnTopOfCurrentTarget(Color background, ClippingPlaneBase[] clippingPlanes);

		public abstract void Dispose();
	}

	/// <summary>
	/// Targets the selected entities are drawn into to be outlined with a halo.
	/// </summary>
	public abstract class HaloSelectionCompositingBase : CompositingBase
	{
		protected HaloSelectionCompositingBase(RenderContextBase parentRenderContext) : base(parentRenderContext)
		{
		}

		public Color InnerColor { get; private set; }

		public Color OuterColor { get; private set; }

		public Color FrontColor { get; private set; }

		public Color BackColor { get; private set; }

		public int PolygonWidth { get; private set; }

		public int WireWidth { get; private set; }

		/// <summary>
		/// Keeps the halo colours and widths the next merge uses.
		/// </summary>
		protected internal virtual void Update(Color innerColor, Color outerColor, Color frontColor, Color backColor, int polygonWidth, int wireWidth)
		{
			InnerColor = innerColor;
			OuterColor = outerColor;
			FrontColor = frontColor;
			BackColor = backColor;
			PolygonWidth = polygonWidth;
			WireWidth = wireWidth;
		}

		/// <summary>
		/// Makes the halo targets the ones drawn into, until <see cref="CompositingBase.ResetTarget"/>.
		/// </summary>
		protected internal abstract void SetTarget();

		/// <summary>
		/// Clears the halo targets.
		/// </summary>
		public abstract void Clear(Color background, ClippingPlaneBase[] clippingPlanes);

		public abstract void Clear(Rectangle viewport, ClippingPlaneBase[] clippingPlanes);
	}

	/// <summary>
	/// Targets of the screen-space ambient occlusion, computed from the depth of the scene.
	/// </summary>
	public abstract class AoCompositingBase : CompositingBase
	{
		protected AoCompositingBase(RenderContextBase parentRenderContext) : base(parentRenderContext)
		{
		}

		public abstract void CopyDepthFromCurrentTarget();

		public abstract void UpdateAoData(double[] projection, double depthBias, double depthScale, double near, double far, double contrast, double intensity, double radius, double strength);
	}

	/// <summary>
	/// Targets of the silhouettes, found from the depth of the scene.
	/// </summary>
	public abstract class SilhoCompositingBase : CompositingBase
	{
		public enum silhoTargetType
		{
			CleanDepth,
			Sil0,
			Sil1
		}

		protected SilhoCompositingBase(RenderContextBase parentRenderContext) : base(parentRenderContext)
		{
		}

		protected internal abstract void SetTarget(silhoTargetType item);

		public abstract void CopyDepthFromCurrentTarget();

		public abstract void UpdateSilhoData(int thickness, Color color, double[] projection, double depthBias, double depthScale, double near, double far);
	}

	/// <summary>
	/// Multisampled target the user interface elements are drawn into for smooth edges.
	/// </summary>
	public abstract class SmoothUICompositingBase : CompositingBase
	{
		protected SmoothUICompositingBase(RenderContextBase parentRenderContext) : base(parentRenderContext)
		{
		}

		public abstract void Clear();

		/// <summary>
		/// Makes the multisampled target the one drawn into, until <see cref="CompositingBase.ResetTarget"/>.
		/// </summary>
		public abstract void SetMSTarget();
	}
}
