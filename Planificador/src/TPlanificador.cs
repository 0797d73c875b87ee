/*
 * Builds an in-memory Eyeshot model from triangle lists supplied by callers, then runs a
 * hidden-line pass to turn it into 2D line segments, each tagged with the id of the object it came
 * from. Callers add meshes with AdicionaMalha, then call one Planifica overload. The level
 * overload centres the model, cuts it with two horizontal planes and looks from the top; the
 * direction overload only turns the camera. Both overloads use the shared modelo field and dispose
 * it before returning, so each instance serves one Planifica call.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using System.Collections.Generic;
using System;

public class TPlanificador
{
    Design modelo;
    public TPlanificador()
    {
        devDept.LicenseManager.Unlock(typeof(devDept.Eyeshot.Control.Workspace), "EYESHOT-LICENSE-KEY-1");
        devDept.LicenseManager.Unlock(typeof(devDept.Eyeshot.Control.Workspace), "EYESHOT-LICENSE-KEY-2");
        CriaModelo();
    }

    public void AdicionaMalha(float[] vertices, int idObjeto3D)
    {
        List<Point3D> vs = new List<Point3D>();
        List<IndexTriangle> ts = new List<IndexTriangle>();
        int indiceVertice = 0;
        // Reads 9 floats per triangle and gives each triangle three new vertex indices, so 18
        // floats give 6 points and the triangles (0,1,2) and (3,4,5). A length that is not a
        // multiple of 9 throws IndexOutOfRangeException on the last partial group.
        for (int i = 0; i < vertices.Length; i += 9)
        {
            vs.Add(new Point3D(vertices[i], vertices[i + 1], vertices[i + 2]));
            vs.Add(new Point3D(vertices[i + 3], vertices[i + 4], vertices[i + 5]));
            vs.Add(new Point3D(vertices[i + 6], vertices[i + 7], vertices[i + 8]));
            ts.Add(new IndexTriangle(indiceVertice++, indiceVertice++, indiceVertice++));
        }
        Mesh mesh = new Mesh(vs, ts);
        // Merges vertices that lie within 0.01 of each other, so triangles that shared a corner in
        // the input share one vertex.
        mesh.Weld(0.01);
        // If no triangles remain, for example from an empty array, nothing is added to the model.
        if (mesh.Triangles.Length == 0) return;
        // Stores the object id on the mesh; PreencheLinhas reads it back to tag each output
        // segment.
        mesh.EntityData = idObjeto3D;
        modelo.Entities.Add(mesh);
    }

    public Tuple<int, float[]>[] Planifica(double nivelInferior, double nivelSuperior)
    {
        modelo.SetView(viewType.Top);
        var centroModelo = CalculaCentroModelo();
        AjustaCoordenadasModelo(centroModelo);
        // Converts absolute levels into the centred frame: a level of 3.0 with a centre Z of 1.0
        // puts the plane at 2.0 in the moved model.
        AplicaCorteInferior( nivelInferior - centroModelo.Z);
        AplicaCorteSuperior(nivelSuperior - centroModelo.Z);


        var hdl = CriaHdlView();
        // The array is sized to the sum of the three curve counts, so the three fills below use
        // every slot exactly once.
        int num_linhas = hdl.Edges.Length + hdl.Silhouettes.Length + hdl.Wires.Length;
        var linhas = new Tuple<int, float[]>[num_linhas];
        int indiceLinhas = 0;
        // Passing the centre shifts the segments back into the model's original XY coordinates.
        PreencheLinhas(hdl.Wires, ref linhas, ref indiceLinhas, centroModelo);
        PreencheLinhas(hdl.Edges, ref linhas, ref indiceLinhas, centroModelo);
        PreencheLinhas(hdl.Silhouettes, ref linhas, ref indiceLinhas, centroModelo);
        modelo.Dispose();
        return linhas;
    }

    public Tuple<int,float[]>[] Planifica(double direcaoCameraX, double direcaoCameraY, double direcaoCameraZ)
    {
        Vector3D v = new Vector3D(direcaoCameraX, direcaoCameraY, direcaoCameraZ);
        bool keepCurrentTarget = false;
        bool keepCurrentUpVector = false;
        modelo.SetView(v, keepCurrentTarget, keepCurrentUpVector, 10, false);
        var hdl = CriaHdlView();
        int num_linhas = hdl.Edges.Length + hdl.Silhouettes.Length + hdl.Wires.Length;
        var linhas = new Tuple<int, float[]>[num_linhas];
        int indiceLinhas = 0;
        // No centre is passed here, so the segments stay in the coordinates the hidden-line pass
        // produced.
        PreencheLinhas(hdl.Wires, ref linhas, ref indiceLinhas);
        PreencheLinhas(hdl.Edges, ref linhas, ref indiceLinhas);
        PreencheLinhas(hdl.Silhouettes, ref linhas, ref indiceLinhas);
        modelo.Dispose();
        return linhas;
    }
    private void CriaModelo()
    {
        Viewport viewport = new Viewport();
        viewport.Camera.ProjectionMode = devDept.Eyeshot.projectionType.Orthographic;
        viewport.Camera.ZoomFactor = 1;
        modelo = new Design();
        modelo.CreateControl();
        modelo.Viewports.Add(viewport);
    }
    private void AplicaCorteSuperior(double nivel)
    {
        Plane planoCorteSuperior = new Plane(
            new Point3D(0, 0, nivel),
            new Vector3D(0, 0, 1)
        );
        AplicaCorte(planoCorteSuperior);
    }

    private void AplicaCorteInferior(double nivel)
    {
        // This normal points down, while the one in AplicaCorteSuperior points up.
        Plane planoCorteInferior = new Plane(
            new Point3D(0, 0, nivel),
            new Vector3D(0, 0, -1)
        );
        AplicaCorte(planoCorteInferior);
    }

    /// <summary>
    /// A mesh survives only when the plane cuts it (CutBy returns something other than NotIntersecting); meshes whose cut
    /// throws are dropped from the model.
    /// </summary>
    private void AplicaCorte(Plane planoDeCorte)
    {
            // Meshes are copied to a new list and the model's entity list is rebuilt afterwards,
            // so the collection is not changed while it is being looped over.
            List<Entity> ePersistidos = new List<Entity>(modelo.Entities.Count);
            foreach (Mesh mesh in modelo.Entities)
            {
                try
                {
                    if (mesh.CutBy(planoDeCorte) != devDept.Eyeshot.booleanFailureType.NotIntersecting)
                    {
                        ePersistidos.Add(mesh);
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }

            modelo.Entities.Clear();
            modelo.Entities.AddRange(ePersistidos);
    }

    private HiddenLinesView CriaHdlView()
    {
        var vp = modelo.ActiveViewport;
        vp.Camera.Move(100, 100, 0);
        HiddenLinesViewSettings settings = new HiddenLinesViewSettings(vp, modelo);
        HiddenLinesView hdl = new HiddenLinesView(settings);
        // Runs the hidden-line pass on the active viewport's camera and fills the Wires, Edges and
        // Silhouettes arrays that the callers read.
        modelo.DoWork(hdl);
        return hdl;
    }

    private Point3D CalculaCentroModelo()
    {
        modelo.Entities.UpdateBoundingBox();
        // Uses the midpoint of the bounding box: a minimum of (0,0,0) and a maximum of (10,4,2)
        // give a centre of (5,2,1).
        return (modelo.Entities.BoxMin + modelo.Entities.BoxMax)*0.5;
    }

    private void AjustaCoordenadasModelo(Point3D centroModelo)
    {
        Translation translacao = new Translation(-centroModelo.X, -centroModelo.Y, -centroModelo.Z);
        foreach (Mesh mesh in modelo.Entities)
        {
            mesh.TransformBy(translacao);
        }
    }
    private void PreencheLinhas(HiddenLinesView.HdlCurve[] objetosHdl, ref Tuple<int, float[]>[] linhas, ref int indiceLinhas, Point2D centroModelo = null)
    {
        foreach (HiddenLinesView.HdlCurve objetoHdl in objetosHdl)
        {
            // Only the first two vertices of each path are read, so each curve becomes one segment
            // stored as {x1, y1, x2, y2}.
            var curva = (HiddenLinesView.HdlLinearPath)objetoHdl;
            var p1 = curva.Vertices[0];
            var p2 = curva.Vertices[1];
            if(centroModelo != null)
            {
                p1 += centroModelo;
                p2 += centroModelo;
            }
            float[] seg = new float[] { (float)p1.X, (float)p1.Y, (float)p2.X, (float)p2.Y };
            linhas[indiceLinhas++] = Tuple.Create((int)curva.Entity.EntityData, seg);
        }
    }
}
