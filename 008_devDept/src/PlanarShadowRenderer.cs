/// <summary>
/// Renders a planar shadow of a list of entities onto the workspace's reflection plane.
/// RenderShadow vets the box and the rendering back end, then projects the eight corners of the box
/// c–d onto the plane to get a 2D extent. It wraps DrawShadowTriangles between the inherited
/// PreCreatePlanarShadows and PostCreatePlanarShadows calls, and finishes with EndDraw.
/// DrawShadowTriangles sets up an orthographic camera looking along the plane's Z axis over that
/// extent, then draws the entities' triangles with a black wireframe colour and depth and stencil
/// off.
/// </summary>
internal sealed class PlanarShadowRenderer : devDept.Graphics.PlanarShadowBase
{
    public PlanarShadowRenderer()
    {
    }

    internal void RenderShadow(System.Version a, System.Collections.Generic.IList<devDept.Eyeshot.Entities.Entity> b, devDept.Geometry.Point3D c, devDept.Geometry.Point3D d, devDept.Eyeshot.Control.Workspace e)
    {
        // A box whose d.X is below c.X renders nothing.
        if (d.X < c.X)
        {
            return;
        }

        // For a context that is not Direct3D, a zero rendering context or a version of exactly 1.1
        // ends the call before any state changes.
        if (!e.aplg.IsDirect3D)
        {
            if (e.aplg.RenderingContext() == System.IntPtr.Zero)
            {
                return;
            }

            if (a.Major == 1 && a.Minor == 1)
            {
                return;
            }
        }

        int f;
        devDept.Geometry.Plane g;
        devDept.Graphics.RenderContextBase i = e.aplg;
        i.MakeCurrent();
        hwAccPresent = true;
        fastEnough = hwAccPresent;
        g = e.GetReflectionPlane();
        devDept.Geometry.Point3D[] j = devDept.Geometry.Utility.GetBoundingBoxCorners(c, d);
        devDept.Geometry.Point2D[] l = new devDept.Geometry.Point2D[8];
        for (f = 0; f < j.Length; f++)
        {
            l[f] = g.Project(j[f]);
        }

        // r = n - m is the extent that DrawShadowTriangles sizes its view from.
        devDept.Geometry.Point2D m = devDept.Geometry.Point2D.MaxValue;
        devDept.Geometry.Point2D n = devDept.Geometry.Point2D.MinValue;
        devDept.Geometry.Utility.UpdateMinMax(null, l, 8, m, n);
        devDept.Geometry.Point3D p = c;
        devDept.Geometry.Point3D q = d;
        g.DistanceTo(p);
        g.DistanceTo(q);
        devDept.Geometry.Vector2D r = devDept.Geometry.Vector2D.Subtract(n, m);
        if (fastEnough && hwAccPresent)
        {
            PreCreatePlanarShadows(i);
            DrawShadowTriangles(b, p, q, e, g, r);
            PostCreatePlanarShadows(i, e.CoordinateSystemOrientation);
        }

        EndDraw(e.aplg);
    }
    void DrawShadowTriangles(System.Collections.Generic.IList<devDept.Eyeshot.Entities.Entity> a, devDept.Geometry.Point3D b, devDept.Geometry.Point3D c, devDept.Eyeshot.Control.Workspace d, devDept.Geometry.Plane e, devDept.Geometry.Vector2D f)
    {
        System.Drawing.Color j;
        if (hwAccPresent)
        {
            j = System.Drawing.Color.FromArgb(0, 0, 0, 0); // fully transparent black
        }
        else
        {
            j = System.Drawing.Color.FromArgb(255, 0, 255, 0); // green
        }

        // The target is cleared before the size check, so a zero extent still leaves a cleared
        // target with no triangles.
        d.aplg.ClearColor(j);
        d.aplg.SetProjectionMatrix(null);
        double[] l;
        devDept.Geometry.Point3D m;
        // The eye distance is the plane's distance to c, so the camera sits that far along the
        // plane's Z axis from the projected box centre.
        double n = e.DistanceTo(c);
        bestSize = System.Math.Max(f.X, f.Y);
        center2D = e.Project(devDept.Geometry.Point3D.MidPoint(b, c));
        // The view is square and 7% larger than the wider side of the extent. An extent of (10, 4)
        // gives bestSize 10 and inflatedBestSize 10.7, so the ortho window runs from -5.35 to 5.35
        // on both axes, with depth ±1e6.
        inflatedBestSize = 1.07 * bestSize;
        devDept.Graphics.RenderContextBase p = d.aplg;
        if (inflatedBestSize > 0)
        {
            double[] q = devDept.Eyeshot.Camera.myOrtho(d.aplg, -inflatedBestSize / 2, inflatedBestSize / 2, -inflatedBestSize / 2, inflatedBestSize / 2, -1e6, 1e6);
            l = null;
            m = e.PointAt(center2D);
            l = devDept.Eyeshot.Camera.LookAtInternal(m + (n * e.AxisZ), m, e.AxisY);
            // Only depth and stencil state is pushed and popped; the blend, lighting, colour and
            // shader settings made here stay in effect afterwards.
            p.PushDepthStencilState();
            p.SetState(devDept.Graphics.depthStencilStateType.DepthAndStencilOff);
            p.SetState(devDept.Graphics.rasterizerStateType.Default, false);
            d.aplg.SetState(devDept.Graphics.blendStateType.Blend0000);
            d.aplg.SetLighting(false);
            p.SetColorWireframe(System.Drawing.Color.Black, false);
            p.SetShader(devDept.Graphics.shaderType.DefaultWithoutLighting, null, false);
            devDept.Eyeshot.Viewport i = d.GetActiveViewport();
            devDept.Eyeshot.RenderParams r = new devDept.Eyeshot.RenderParams(i, d.GetMergedBlocks(), null);
            r.ShaderParams = new devDept.Graphics.ShaderParameters(d.aplg, i.GetViewFrame(), i.Camera, d.RenderedDisplaySettings.ShadowMode, d.RenderedDisplaySettings.RealisticShadowQuality, i.Background, d.Backface, d.RenderedDisplaySettings.EnvironmentMapping, d.CurrentTransformation ?? new devDept.Geometry.Identity());
            p.SetMatrices(q, l);
            // When set, the workspace's current transformation is applied to the model-view after
            // the matrices are loaded; the shader parameters use the same transformation, or an
            // identity when it is unset.
            if (d.CurrentTransformation != null)
            {
                p.MultMatrixModelView(d.CurrentTransformation);
            }

            devDept.Eyeshot.ShadowHelper.DrawTrianglesForPlanarShadow(r, a);
            p.PopDepthStencilState();
        }
    }

    internal void DrawShadowBase(devDept.Graphics.RenderContextBase a, devDept.Graphics.orientationType b, double c, devDept.Geometry.Plane d, devDept.Geometry.Transformation e, devDept.Geometry.Point3D f, devDept.Geometry.Point3D g)
    {
        Draw(a, c, d, e, f, g);
    }

    internal double GetShadowZPos(devDept.Graphics.orientationType a, devDept.Geometry.Transformation b, devDept.Geometry.Point3D c, devDept.Geometry.Point3D d, double e)
    {
        return GetZPos(a, b, c, d, e);
    }
}
