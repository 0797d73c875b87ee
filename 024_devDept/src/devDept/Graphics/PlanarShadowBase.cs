using System;
using System.Drawing;
using devDept.Geometry;

namespace devDept.Graphics
{
	/// <summary>
	/// Base of the planar shadow renderers: the subclass draws the entities, seen from above the
	/// shadow plane, between <see cref="PreCreatePlanarShadows"/> and <see cref="PostCreatePlanarShadows"/>;
	/// the image drawn is kept as a texture, and <see cref="Draw"/> lays it on the plane, centred at
	/// <see cref="center2D"/> with side <see cref="inflatedBestSize"/>.
	/// </summary>
	public abstract class PlanarShadowBase : IDisposable
	{
		/// <summary>
		/// Side in pixels of the square the shadow is drawn into.
		/// </summary>
		private const int ShadowSize = 128;

		protected bool hwAccPresent, fastEnough;

		/// <summary>
		/// Larger side of the scene box projected on the plane, and the same with its margin: the
		/// side of the square the shadow covers on the plane.
		/// </summary>
		protected double bestSize, inflatedBestSize;

		/// <summary>
		/// Centre of the shadow in the coordinates of the plane.
		/// </summary>
		protected Point2D center2D;

		private TextureBase shadowTexture;

		/// <summary>
		/// Set between <see cref="PreCreatePlanarShadows"/> and <see cref="EndDraw"/>, while the matrices the pass replaced are pushed.
		/// </summary>
		private bool matricesPushed;

		/// <summary>
		/// Gives the subclass the square of the current target to draw the shadow into, with a cleared depth.
		/// </summary>
		protected void PreCreatePlanarShadows(RenderContextBase renderContext)
		{
			renderContext.PushProjection();
			renderContext.PushModelView();
			matricesPushed = true;
			renderContext.SetViewport(new int[] { 0, 0, ShadowSize, ShadowSize }, 0, 1);
			renderContext.ClearDepthStencil(true);
		}

		/// <summary>
		/// Keeps the square drawn as the shadow texture. Where no triangle was drawn the square holds the
		/// transparent clear colour, so only the shadow shows when it is laid on the plane.
		/// </summary>
		protected void PostCreatePlanarShadows(RenderContextBase renderContext, orientationType orientation)
		{
			using (Bitmap bitmap = new Bitmap(ShadowSize, ShadowSize))
			{
				// Rows are read bottom-up, as the target stores them.
				for (int y = 0; y < ShadowSize; y++)
					for (int x = 0; x < ShadowSize; x++)
						bitmap.SetPixel(x, ShadowSize - 1 - y, renderContext.GetPixel(x, y));

				shadowTexture?.Dispose();
				shadowTexture = renderContext.CreateTexture2D(bitmap);
			}
		}

		/// <summary>
		/// Gives back the projection and model view the shadow pass replaced.
		/// </summary>
		protected void EndDraw(RenderContextBase renderContext)
		{
			if (!matricesPushed)
				return;

			renderContext.PopModelView();
			renderContext.PopProjection();
			matricesPushed = false;
		}

		/// <summary>
		/// Lays the shadow texture on <paramref name="plane"/>, blended over what is drawn; nothing when
		/// no shadow was made.
		/// </summary>
		protected void Draw(RenderContextBase renderContext, double boundingBoxWidth, Plane plane, Transformation localTransf, Point3D boundingBoxMin, Point3D boundingBoxMax)
		{
			if (shadowTexture == null || inflatedBestSize <= 0)
				return;

			double half = inflatedBestSize / 2;
			Point3D[] corners =
			{
				plane.PointAt(center2D.X - half, center2D.Y - half),
				plane.PointAt(center2D.X + half, center2D.Y - half),
				plane.PointAt(center2D.X + half, center2D.Y + half),
				plane.PointAt(center2D.X - half, center2D.Y + half)
			};
			if (localTransf != null)
				for (int i = 0; i < corners.Length; i++)
					corners[i] = localTransf * corners[i];

			PointF[] texCoords = { new PointF(0, 0), new PointF(1, 0), new PointF(1, 1), new PointF(0, 1) };
			Vector3D[] normals = { plane.AxisZ, plane.AxisZ, plane.AxisZ };

			renderContext.PushBlendState();
			renderContext.SetState(blendStateType.Blend);
			shadowTexture.SetTexture(renderContext, TextureBase.textureUnitType.unit0);
			renderContext.DrawTrianglesPartialWithTexture(new[] { corners[0], corners[1], corners[2] }, normals, new[] { texCoords[0], texCoords[1], texCoords[2] }, false);
			renderContext.DrawTrianglesPartialWithTexture(new[] { corners[0], corners[2], corners[3] }, normals, new[] { texCoords[0], texCoords[2], texCoords[3] }, true);
			renderContext.CloseTexture(false);
			renderContext.PopBlendState();
		}

		/// <summary>
		/// Height of the shadow plane along the up axis of <paramref name="orientation"/>: the lowest
		/// corner of the box, less <paramref name="boundingBoxWidth"/> so the shadow lies just under the
		/// scene. NaN when the box is empty.
		/// </summary>
		protected double GetZPos(orientationType orientation, Transformation localTransf, Point3D boundingBoxMin, Point3D boundingBoxMax, double boundingBoxWidth)
		{
			Point3D a = localTransf != null ? localTransf * boundingBoxMin : boundingBoxMin;
			Point3D b = localTransf != null ? localTransf * boundingBoxMax : boundingBoxMax;

			double low = orientation == orientationType.UpAxisZ ? Math.Min(a.Z, b.Z) : Math.Min(a.Y, b.Y);
			if (double.IsInfinity(low) || double.IsNaN(low) || Math.Abs(low) == double.MaxValue)
				return double.NaN;

			return low - boundingBoxWidth;
		}

		public void Dispose()
		{
			shadowTexture?.Dispose();
			shadowTexture = null;
		}
	}
}
