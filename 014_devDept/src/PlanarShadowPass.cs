/*
 * Renders planar shadows for a list of entities inside the box from spt to ept. DrawShadows checks
 * the box and the context, then projects the box onto the reflection plane to size the shadow
 * view. It wraps RenderPlanarShadow between the base class's PreCreatePlanarShadows and
 * PostCreatePlanarShadows calls and ends with EndDraw. RenderPlanarShadow sets the camera and
 * render states and passes the entities to DrawShadowEntities, which filters them. The last two
 * methods forward to base class helpers.
 */
using System;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

#pragma warning disable 1591
sealed class PlanarShadowPass : PlanarShadowBase
{
	public PlanarShadowPass()
	{
	}

	internal void DrawShadows(Version version, System.Collections.Generic.IList<Entity> entities, Point3D spt, Point3D ept, devDept.Eyeshot.Environment ad)
	{
		// A box whose end X is below its start X counts as empty, so the method returns before the
		// context is made current.
		if (ept.X < spt.X)
			return;

		// Only the OpenGL path has these checks: with no rendering context, or on version 1.1, no
		// shadows are drawn.
		if (!ad.renderContext.IsDirect3D)
		{
			if (ad.renderContext.RenderingContext() == IntPtr.Zero)
				return;

			if (version.Major == 1 && version.Minor == 1)
				return;
		}

		int j;
		Plane plane;
		RenderContextBase rc;

		rc = ad.renderContext;
		rc.MakeCurrent();

		// RenderPlanarShadow reads these base fields to pick its clear color, so they must be set
		// before it runs.
		hwAccPresent = true;
		fastEnough = hwAccPresent;

		plane = ad.ComputeReflectionPlane();

		Point2D minPt, maxPt;
		// The eight box corners are projected into 2D plane coordinates, and their min and max
		// give the box's extent on the plane.
		Point3D[] bboxCorners = devDept.Geometry.Utility.GetBoundingBoxCorners(spt, ept);
		Point2D[] projectedPoints = new Point2D[8];
		for (j = 0; j < bboxCorners.Length; j++)
			projectedPoints[j] = plane.Project(bboxCorners[j]);

		minPt = Point2D.MaxValue;
		maxPt = Point2D.MinValue;
		devDept.Geometry.Utility.UpdateMinMax<Point2D>(null, projectedPoints, 8, minPt, maxPt);

		Point3D sptMove = spt;
		Point3D eptMove = ept;

		double dSpt = plane.DistanceTo(sptMove);
		double dEpt = plane.DistanceTo(eptMove);
		// Z is the depth span of the box along the plane, taken as the difference of the two
		// corners' distances to it.
		Vector3D bboxSize = new Vector3D(maxPt.X - minPt.X, maxPt.Y - minPt.Y, dEpt - dSpt);

		if (fastEnough && hwAccPresent)
		{
			PreCreatePlanarShadows(rc);
			RenderPlanarShadow(entities, sptMove, eptMove, ad, plane, bboxSize);
			PostCreatePlanarShadows(rc, ad.GetOrientation());
		}

		// EndDraw runs even when the render block above is skipped.
		EndDraw(ad.renderContext);
	}

	void RenderPlanarShadow(System.Collections.Generic.IList<Entity> entities, Point3D spt, Point3D ept, devDept.Eyeshot.Environment ad, Plane plane, Vector3D bboxSize)
	{
		System.Drawing.Color backgroundColor;
		if (hwAccPresent)
			backgroundColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
		else
			backgroundColor = System.Drawing.Color.FromArgb(255, 0, 255, 0);

		ad.renderContext.ClearColor(backgroundColor);
		ad.renderContext.SetProjectionMatrix();

		double dEpt = plane.DistanceTo(ept);

		// The square view side is the larger extent on the plane plus a 7 percent margin; for
		// extents of 10 by 6, bestSize is 10 and the view spans -5.35 to 5.35 on both axes.
		bestSize = Math.Max(bboxSize.X, bboxSize.Y);
		center2D = plane.Project((spt + ept) / 2.0);
		inflatedBestSize = 1.07 * bestSize;

		RenderContextBase rc = ad.renderContext;

		// A zero-size box leaves only the cleared target.
		if (inflatedBestSize > 0)
		{
			#region == PLANAR_SHADOW_OPT ==
			// Near and far are set to minus and plus 1000000, so depth clipping is effectively off
			// for this pass.
			double[] proj = CameraBase.myOrtho(ad.renderContext, -inflatedBestSize / 2.0, inflatedBestSize / 2.0, -inflatedBestSize / 2.0, inflatedBestSize / 2.0, -1000000, 1000000);

			double[] modelView = null;
			Point3D orbitCenter = plane.PointAt(center2D);
			// Camera.iyo receives an eye point dEpt along the plane normal from the projected
			// center, the center itself, and the plane's Y axis.
			modelView = Camera.iyo(orbitCenter + dEpt * plane.AxisZ, orbitCenter, plane.AxisY);

			// Only the depth-stencil state is pushed, and it is restored after drawing; the
			// raster, blend, lighting and shader changes below are not restored here.
			rc.PushDepthStencilState();
			rc.SetState(depthStencilStateType.DepthEnableDisableStencil);
			rc.SetState(rasterizerStateType.CullNoneWireframe);
			ad.renderContext.SetState(blendStateType.RGBA);
			ad.renderContext.SetLighting(false);
			rc.SetColorWireframe(System.Drawing.Color.Black);
			rc.SetShader(shaderType.OpenGL);

			Viewport viewport = ad.GetViewports()[ad.GetActiveViewportIndex()];

			//Create Render Params, Set Viewport and Specification Data
			RenderParams rp = new RenderParams(ad, viewport);
			rp.ShaderParams = new ShaderParameters(ad.renderContext,
				viewport.GetViewFrame(),
				(CameraBase)viewport.Camera, 
				ad.GetRenderedDisplayModeSettings().ShadowMode, ad.GetRenderedDisplayModeSettings().RealisticShadowQuality, viewport.Background, 
				ad.GetBackfaceSettings(), ad.GetRenderedDisplayModeSettings().EnvironmentMapping,
				ad.Entities.CurrentTransformation ?? new Identity());

			// The matrices must be set before the optional scene transformation is multiplied onto
			// the model-view.
			rc.SetMatrices(proj, modelView);
			
			// camera projection and modelview with the current transformation if any
			if (ad.Entities.CurrentTransformation != null)
				rc.MultMatrixModelView(ad.Entities.CurrentTransformation);

			DrawShadowEntities(rp, entities);

			rc.PopDepthStencilState();
			#endregion == PLANAR_SHADOW_OPT ==
		}
	}

	internal static void DrawShadowEntities(RenderParams renderParams, System.Collections.Generic.IList<Entity> entities)
	{
		for (int i = 0; i < entities.Count; i++)
		{
			var entity = entities[i];
			// An entity is drawn only if its layer is visible, it is visible under the render's
			// parents, and its jwd value is Default.
			if (renderParams.Layers[entity.LayerName].Visible && entity.GetVisibility(renderParams.Parents) && entity.jwd == BlockReferenceRenderMode.Default)
				entity.DrawForShadow(renderParams);
		}
	}

	internal void DrawPlanarShadow(RenderContextBase renderContext, orientationType orientation, double dEpt, Plane plane, Transformation objOrigin, Point3D spt, Point3D ept)
	{
		// Forwards to the base Draw with the same plane, origin and box.
		Draw(renderContext, dEpt, plane, objOrigin, spt, ept);
	}

	internal double ComputeZPosition(orientationType orientation, Transformation objOrigin, Point3D corner, Point3D direction, double movY)
	{
		// Returns the base GetZPos result unchanged.
		return GetZPos(orientation, objOrigin, corner, direction, movY);
	}
}
#pragma warning restore 1591
