/*
 * Renders planar shadows. DrawShadows checks that there is something to draw and a usable
 * rendering context. It then projects the scene bounding box onto the workspace's reflection plane
 * and draws the shadow triangles between PreCreatePlanarShadows and PostCreatePlanarShadows,
 * followed by EndDraw. DrawShadowTriangles renders entity triangles from an orthographic camera
 * placed above that plane. The two internal methods forward to Draw and GetZPos.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using Color = System.Drawing.Color;

/// <summary>
/// Class that inherits from PlanarShadowBase. Implements everything needed to draw planar shadows.
/// </summary>
internal sealed class PlanarShadowRenderer: PlanarShadowBase
{
    /// <summary>
    /// Draws the planar shadow
    /// </summary>
    public void DrawShadows(Version version, IList<Entity> entities, Point3D boxMin, Point3D boxMax, Workspace workspace)
    {
        if (boxMax.X < boxMin.X) return; //No entities in scene

        // On a non-Direct3D context, a missing native rendering context or version 1.1 ends the
        // call before any state is changed.
        if (!workspace.renderContext.IsDirect3D)
        {
	        if (workspace.renderContext.RenderingContext() == IntPtr.Zero)
		        return;
            
	        if (version.Major == 1 && version.Minor == 1)
		        return; //OpenGL 1.1 is the gdi
        }

        var renderContext = workspace.renderContext;
        renderContext.MakeCurrent();

        // Both flags are set to true here, so the shadow block below runs whenever execution
        // reaches this point.
        hwAccPresent = true;
        fastEnough = hwAccPresent;
        var pl = workspace.ComputePlanarReflectionPlane();

        // Projecting each box corner onto the plane and taking the 2D min and max gives the box's
        // extent on the plane, which sizes the shadow camera.
        var corners = Utility.GetBoundingBoxCorners(boxMin, boxMax);
        var res = new Point2D[corners.Length];
        for (var n = 0; n < corners.Length; n++)
	        res[n] = pl.Project(corners[n]);

        var min = Point2D.MaxValue;
        var max = Point2D.MinValue;
        Utility.UpdateMinMax(null, res, corners.Length, min, max);

        var boundingBoxMin = boxMin;
        var boundingBoxMax = boxMax;

        pl.DistanceTo(boundingBoxMin);
        pl.DistanceTo(boundingBoxMax);

        var boundingBoxOnPlane = Vector2D.Subtract(max, min);

        if (fastEnough && hwAccPresent)
        {
	        // The triangles are drawn between PreCreatePlanarShadows and PostCreatePlanarShadows.
	        // EndDraw follows on every path that gets past the early returns.
	        PreCreatePlanarShadows(renderContext);

	        DrawShadowTriangles(entities, boundingBoxMin, boundingBoxMax, workspace, pl, boundingBoxOnPlane);

	        PostCreatePlanarShadows(renderContext, workspace.OrientationMode2);
        }

        EndDraw(workspace.renderContext);
    }

    private void DrawShadowTriangles(IList<Entity> entities, Point3D boxMin, Point3D boxMax, Workspace workspace, Plane plane, Vector2D boxSizeOnPlane)
    {
        var rc = workspace.renderContext;

        Color clearColor;

        // Key for debugging: whenever the hwAccPresent is false, the clear color is green
        if (hwAccPresent)
	        clearColor = Color.FromArgb(0, 0, 0, 0);
        else
	        clearColor = Color.FromArgb(255, 0, 255, 0);

        // Don't want to clear the depth here, it is cleared in PreCreatePlanarShadows
        workspace.renderContext.ClearColor(clearColor);
        workspace.renderContext.SetProjectionMatrix(null);

        // The distance from the plane to boxMax becomes the camera's height above the plane.
        var width = plane.DistanceTo(boxMax);

        bestSize = Math.Max(boxSizeOnPlane.X, boxSizeOnPlane.Y);
        center2D = plane.Project(Point3D.MidPoint(boxMin, boxMax));

        // This adds a 7% margin around the larger extent. Extents of 10 by 4 give bestSize 10 and
        // a square orthographic view from -5.35 to 5.35; a box of zero size skips drawing.
        inflatedBestSize = 1.07 * bestSize;

        if (inflatedBestSize > 0)
        {
	        var proj = Camera.myOrtho(workspace.renderContext, -inflatedBestSize / 2, inflatedBestSize / 2, -inflatedBestSize / 2,
	                                  inflatedBestSize / 2, -1000000, 1000000);

	        var target = plane.PointAt(center2D);
	        var position = target + width * plane.AxisZ;

	        var view = Camera.LookAtInternal(position, target, plane.AxisY);

	        // Depth-stencil state is pushed here and popped after drawing so that the caller's
	        // state returns. The one-one blend adds overlapping triangles together.
	        rc.PushDepthStencilState();
	        rc.SetState(depthStencilStateType.Default);
	        rc.SetState(rasterizerStateType.CCW_PolygonFill_CullFaceBack_NoPolygonOffset);
	        workspace.renderContext.SetState(blendStateType.Blend_SrcOne_DstOne);
	        workspace.renderContext.SetLighting(false);
	        rc.SetColorWireframe(Color.Black);
	        rc.SetShader(shaderType.NoLights);

	        var viewport = workspace.GetActiveViewport();
	        var drawParams = new RenderParams(viewport, workspace.GetAllBlocks()) {
                ShaderParams = new ShaderParameters(workspace.renderContext, viewport.GetViewFrame(), viewport.Camera, workspace.RenderedDisplaySettings.ShadowMode, workspace.RenderedDisplaySettings.RealisticShadowQuality,
                                                    viewport.Background, workspace.BackfaceSettings, workspace.RenderedDisplaySettings.EnvironmentMapping, workspace.CurrentTransformation ?? new Identity())
	        };

	        rc.SetMatrices(proj, view);
	        // The current transformation is multiplied in after SetMatrices so that it combines
	        // with the shadow view just set.
	        if (workspace.CurrentTransformation != null)
		        rc.MultMatrixModelView(workspace.CurrentTransformation);

	        ShadowHelper.DrawTrianglesForPlanarShadow(drawParams, entities);

	        rc.PopDepthStencilState();
        }
    }

    internal void DrawPlanarShadow(RenderContextBase renderContext, orientationType oppositeOrientation, double boundingBoxWidth, Plane plane, Transformation localTransf, Point3D boundingBoxMin, Point3D boundingBoxMax)
    {
        // Forwards to Draw with the remaining arguments.
        Draw(renderContext, boundingBoxWidth, plane, localTransf, boundingBoxMin, boundingBoxMax);
    }

    internal double GetZPositionBase(orientationType ort, Transformation localTransf, Point3D bbMin, Point3D bbMax, double bbWidth)
    {
        return GetZPos(ort, localTransf, bbMin, bbMax, bbWidth);
    }
}
