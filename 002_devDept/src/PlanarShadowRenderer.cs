/*
 * Draws a shadow of a set of entities onto the environment's shadow plane. RenderShadow returns
 * early on an inverted box or an unusable context. Otherwise it makes the context current and
 * projects the box corners onto the plane. It then runs RenderShadowPass between the base class's
 * pre- and post-shadow calls and finishes with EndDraw. RenderShadowPass sets an orthographic
 * top-down view over the footprint, and its state changes include the planar shadow shader and
 * lighting off. DrawShadowEntities draws each visible entity through DrawForShadow.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;
using System;
using System.Collections.Generic;
using System.Drawing;
using Environment = devDept.Eyeshot.Environment;

internal sealed class PlanarShadowRenderer : PlanarShadowBase
{
    public PlanarShadowRenderer() { }

    internal void RenderShadow(Version version, IList<Entity> myEntities, Point3D bbMin, Point3D bbMax, Environment env)
    {
        // A box whose max X is below its min X is treated as empty, and the method returns before
        // the context is made current.
        if (bbMax.X < bbMin.X)
            return;//bad bounding box

        // Outside Direct3D, a missing native rendering context or a version of exactly 1.1 stops
        // before any drawing.
        if (!env.renderContext.IsDirect3D)
        {
            if (env.renderContext.RenderingContext() == IntPtr.Zero)
                return;

            if (version.Major == 1 && version.Minor == 1)
                return;
        }

        var rcBase = env.renderContext;
        rcBase.MakeCurrent();

        hwAccPresent = true;
        fastEnough = this.hwAccPresent;

        Plane shadowPlane = env.GetShadowPlane();

        // pts2D holds eight points, one per box corner, and each is projected onto the shadow
        // plane.
        Point3D[] pts = Utility.GetBoundingBoxCorners(bbMin, bbMax);
        Point2D[] pts2D = new Point2D[8];

        for (int i = 0; i < pts.Length; i++)
            pts2D[i] = shadowPlane.Project(pts[i]);

        Point2D min2D = Point2D.MaxValue;
        Point2D max2D = Point2D.MinValue;
        Utility.UpdateMinMax(null, pts2D, pts2D.Length, min2D, max2D);

        Point3D bbMin3D = bbMin;
        Point3D bbMax3D = bbMax;
        shadowPlane.DistanceTo(bbMin3D);
        shadowPlane.DistanceTo(bbMax3D);

        Vector2D dimAB = Vector2D.Subtract(max2D, min2D);

        // The pre and post calls bracket the shadow pass, and EndDraw runs whether or not this
        // block executes.
        if (fastEnough && this.hwAccPresent)
        {
            base.PreCreatePlanarShadows(rcBase);
            RenderShadowPass(myEntities, bbMin3D, bbMax3D, env, shadowPlane, dimAB);
            base.PostCreatePlanarShadows(rcBase, env.actualShadingMode);
        }

        base.EndDraw(env.renderContext);
    }


    private void RenderShadowPass(IList<Entity> myEntities, Point3D bbMin3D, Point3D bbMax3D, Environment env, Plane shadowPlane, Vector2D dimAB)
    {
        Color color;
        // Color.FromArgb takes alpha first: transparent black when hardware acceleration is
        // flagged, otherwise opaque green.
        if (hwAccPresent)
        {
            color = Color.FromArgb(0, 0, 0, 0);
        }
        else
        {
            color = Color.FromArgb(255, 0, 255, 0);
        }

        env.renderContext.ClearColor(color);

        env.renderContext.SetProjectionMatrix(null);

        double[] newMvMatrix = null;
        // The eye height is the plane's distance to the box's max corner.
        double height = shadowPlane.DistanceTo(bbMax3D);

        bestSize = Math.Max(dimAB.X, dimAB.Y);
        center2D = shadowPlane.Project(Point3D.MidPoint(bbMin3D, bbMax3D));

        // Widens the window by 7%; a 10-unit footprint gives 10.7, spanning -5.35 to 5.35 on each
        // axis.
        var borderScale = 1.07;
        inflatedBestSize = borderScale * bestSize;

        var rc = env.renderContext;

        // A footprint without positive size skips drawing, leaving only the clear.
        if (inflatedBestSize > 0)
        {
            // The ±1e6 near and far values keep geometry within a million units along the view
            // axis inside the depth range.
            double[] orthoMatrix = CameraBase.myOrtho(env.renderContext, -inflatedBestSize / 2, inflatedBestSize / 2, -inflatedBestSize / 2, inflatedBestSize / 2, -1e+06, 1e+06);
            {
                newMvMatrix = null;
                Point3D origin = shadowPlane.PointAt(center2D);
                // Looks along the plane normal from origin + height·AxisZ down to the footprint
                // centre, with the plane's Y axis as up.
                newMvMatrix = Camera.GetLookAtMatrix(origin + height * shadowPlane.AxisZ, origin, shadowPlane.AxisY);

                // The depth-stencil state is pushed here and popped after drawing, so the
                // no-Z-write setting does not outlast the pass.
                rc.PushDepthStencilState();

                rc.SetState(depthStencilStateType.LessEqualNoZWrite);
                rc.SetState(rasterizerStateType.CullFaceDisabled);
                env.renderContext.SetState(blendStateType.DisabledAdditive);

                env.renderContext.SetLighting(false);
                rc.SetColorWireframe(Color.Black, false);
                rc.SetShader(shaderType.PlanarShadow, null, false);

                var activeViewport = env.GetActiveViewport();
                var renderParams = new RenderParams(env, activeViewport);

                // Falls back to an identity when no current transformation is set, matching the
                // model-view multiply below, which is skipped in that case.
                renderParams.ShaderParams = new ShaderParameters(env.renderContext, activeViewport.GetViewFrame(), activeViewport.Camera, env.internalRenderData.ShadowMode, env.internalRenderData.RealisticShadowQuality, activeViewport.Background, env.ssaoCorrectionOnOff, env.internalRenderData.EnvironmentMapping, env.CurrentTransformation ?? new Identity());

                rc.SetMatrices(orthoMatrix, newMvMatrix);

                if (env.CurrentTransformation != null)
                {
                    rc.MultMatrixModelView(env.CurrentTransformation);
                }

                DrawShadowEntities(renderParams, myEntities);

                rc.PopDepthStencilState();
            }
        }
    }


    internal static void DrawShadowEntities(RenderParams renderParams, IList<Entity> myEntities)
    {
        for (int i = 0; i < myEntities.Count; i++)
        {
            var ent = myEntities[i];
            // renderParams.Layers is indexed by the entity's layer name, and an entity is drawn
            // only if that layer and the entity itself are visible.
            if (renderParams.Layers[ent.LayerName].Visible && ent.GetVisibility(renderParams.Parents) && !ent.ignoreInFastBoundingBoxComputation)
            {
                ent.DrawForShadow(renderParams);
            }
        }
    }

    /// <summary>
    /// The icon argument is not passed on; the base draw receives only the size, plane,
    /// transformation and box.
    /// </summary>
    internal void DrawPlanarShadow(RenderContextBase rcb, orientationType icon, double iconSize, Plane environmentShadowPlane, Transformation transformation, Point3D min, Point3D max)
    {
        base.Draw(rcb, iconSize, environmentShadowPlane, transformation, min, max);
    }

    internal double ComputeZPosition(orientationType icon, Transformation transformation, Point3D bbMin, Point3D bbMax, double iconSize)
    {
        return base.GetZPos(icon, transformation, bbMin, bbMax, iconSize);
    }
}
