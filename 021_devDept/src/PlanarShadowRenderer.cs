using System;
using System.Collections.Generic;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Graphics;

/// <summary>
/// Renders entities into a planar shadow mask on the environment's reflection plane. DrawShadow
/// checks the bounding box and the render context, makes the context current, and projects the
/// eight box corners onto the plane to get the shadow's extent. It then runs RenderShadowMask
/// between PreCreatePlanarShadows and PostCreatePlanarShadows, and calls EndDraw. RenderShadowMask
/// sets up an orthographic camera square over that extent, looking along the plane normal, sets the
/// draw states and renders the visible entities with DrawShadowEntities. The hwAccPresent,
/// fastEnough, bestSize, center2D and inflatedBestSize fields from the base class are set along the
/// way. RenderPlanar and ComputeZPos only forward to base methods.
/// </summary>
internal sealed class PlanarShadowRenderer : PlanarShadowBase
{
    public PlanarShadowRenderer()
    {
    }

    internal void DrawShadow(Version a, IList<Entity> b, Point3D c, Point3D d, devDept.Eyeshot.Environment e)
    {
        // c is taken as the minimum corner and d as the maximum; when d.X is less than c.X nothing
        // is drawn and the context is not touched.
        if (d.X < c.X) { return; }

        // For a non-Direct3D context, a zero native rendering context or version 1.1 also returns
        // early.
        if (!e.renderContext.IsDirect3D && e.renderContext.RenderingContext() == System.IntPtr.Zero) { return; }
        if (!e.renderContext.IsDirect3D && a.Major == 1 && a.Minor == 1) { return; }

        var g = e.renderContext;
        g.MakeCurrent();

        // Both flags are set true here, so the check below always passes on this path.
        hwAccPresent = true;
        fastEnough = hwAccPresent;
        Plane h = e.GetReflectionPlane();
        // get bbox corners projected on the plane
        Point3D[] i = devDept.Geometry.Utility.GetBoundingBoxCorners(c, d);
        Point2D[] j = new Point2D[8];
        for (int k = 0; k < i.Length; k++)
        {
            j[k] = h.Project(i[k]);
        }

        // find bbox min/max corner on the plane and its dimension
        Point2D m = Point2D.MaxValue, n = Point2D.MinValue;
        devDept.Geometry.Utility.UpdateMinMax(null, j, 8, m, n);
        Point3D o = c, p = d;
        // t is the width and height of the box's projection on the plane.
        Vector2D t = Vector2D.Subtract(n, m);
        if (fastEnough && hwAccPresent)
        {
            PreCreatePlanarShadows(g);
            RenderShadowMask(b, o, p, e, h, t);
            PostCreatePlanarShadows(g, e.CoordinateSystemOrientation);
        }
        // EndDraw runs whether or not the mask was drawn.
        EndDraw(e.renderContext);
    }

    private void RenderShadowMask(IList<Entity> a, Point3D b, Point3D c, devDept.Eyeshot.Environment d, Plane e, Vector2D f)
    {
        RenderContextBase g = d.renderContext;

        // clear shadow render area
        System.Drawing.Color h;
        // With hwAccPresent the area is cleared to transparent black, otherwise to opaque green.
        if (hwAccPresent) { h = System.Drawing.Color.FromArgb(0, 0, 0, 0); }
        else { h = System.Drawing.Color.FromArgb(255, 0, 255, 0); }

        d.renderContext.ClearColor(h);

        double[] i = null;
        d.renderContext.SetProjectionMatrix(i);

        double j = e.DistanceTo(c);
        // square shadow area to contain whole render area
        bestSize = Math.Max(f.X, f.Y);
        center2D = e.Project(Point3D.MidPoint(b, c));

        inflatedBestSize = 1.07 * bestSize;
        // A zero-size extent skips all mask drawing.
        if (inflatedBestSize > 0)
        {
            // set up shadow camera
            double[] k = CameraBase.myOrtho(d.renderContext, -inflatedBestSize / 2, inflatedBestSize / 2, -inflatedBestSize / 2, inflatedBestSize / 2, -1e6, 1e6);

            double[] l = null;
            Point3D m = e.PointAt(center2D);
            // Camera.nra receives the plane point under the box centre raised by j along the plane
            // normal, that point itself, and the plane's Y axis.
            l = Camera.nra(m + (j * e.AxisZ), m, e.AxisY);
            // Only the depth-stencil state is pushed here and popped at the end; the rasterizer,
            // blend, lighting and shader settings below are not restored by that pop.
            g.PushDepthStencilState();

            g.SetState(depthStencilStateType.ZW_TEST_LESS);

            g.SetState(rasterizerStateType.CULL_NONE);

            d.renderContext.SetState(blendStateType.NO_DITHERING | blendStateType.RGBA_WRITE);
            d.renderContext.SetLighting(false);

            g.SetColorWireframe(System.Drawing.Color.Black, false);

            g.SetShader(shaderType.Plain, null, false);

            // prepare params
            Viewport n = d.GetActiveViewport();
            RenderParams o = new RenderParams(d, n);
            o.ShaderParams = new ShaderParameters(d.renderContext, n.GetViewFrame(), n.Camera, d.RenderedSettings2.ShadowMode, d.RenderedSettings2.RealisticShadowQuality, n.Background, d.Backface, d.RenderedSettings2.EnvironmentMapping, d.CurrentTransformation ?? new Identity());

            // set nested-level visibility things
            RenderParams p = o;
            // p and o are the same object; small-size culling parameters are attached only when
            // StillFramesSmallSize is above zero.
            if (d.GetActiveViewport().StillFramesSmallSize > 0)
            {
                IsSmallParams q = new IsSmallParams()
                {
                    RenderContext = d.renderContext,
                    ModelViewProj = d.GetCamera().GetModelViewProjectionMatrix(false),
                    SmallSize = n.StillFramesSmallSize,
                    Transformation = new Identity(),
                    ViewFrame = n.GetViewFrame()
                };
                p.SmallParams = q;
            }

            // setup alternative projection/view matrix on context
            g.SetMatrices(k, l);

            // setup alternative model transformation matrix on context
            if (d.CurrentTransformation != null)
                g.MultMatrixModelView(d.CurrentTransformation);

            // render entities into shadow mask
            DrawShadowEntities(p, a);

            // restore context states
            g.PopDepthStencilState();
        }
    }

    internal static void DrawShadowEntities(RenderParams a, IList<Entity> b)
    {
        for (int c = 0; c < b.Count; c++)
        {
            // skip entities out
            Entity d = b[c];
            // An entity is skipped when its layer is hidden, when it is not visible under
            // a.Parents, or when opb is nonzero.
            if (!a.Layers[d.LayerName].Visible
                || !d.GetVisibility(a.Parents)
                || d.opb != 0
            )
            {
                continue;
            }

            // evaluate small
            if (!a.Simplify && a.SmallParams != null && d.IsSmall(a.SmallParams))
                continue;

            // render shadow
            d.DrawForShadow(a);
        }
    }

    /// <summary>
    /// Forwards to base.Draw; the orientation argument b is not passed on.
    /// </summary>
    internal void RenderPlanar(RenderContextBase a, orientationType b, double c, Plane d, Transformation e, Point3D f, Point3D g)
    {
        base.Draw(a, c, d, e, f, g);
    }

    /// <summary>
    /// Forwards to base.GetZPos with the same arguments.
    /// </summary>
    internal double ComputeZPos(orientationType a, Transformation b, Point3D c, Point3D d, double e)
    {
        return base.GetZPos(a, b, c, d, e);
    }
}
