using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Eyeshot.Translators;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep
    {
        internal override Entity2[] CreateEntities()
        {
            PointCloudRecord aiBrep;
            CompositeEntity aiEdges;
            FaceEntity2[][] aiFaces;
            SplitEntityParts(out aiBrep, out aiEdges, out aiFaces);
            return new Entity2[] { new BrepEntityRecord(aiBrep, aiEdges, aiFaces, ColorMethod == colorMethodType.byEntity, LayerName, Color) };
        }

        private void SplitEntityParts(out PointCloudRecord aiBrep, out CompositeEntity aiEdges, out FaceEntity2[][] analyticFaces)
        {
            aiBrep = new PointCloudRecord(Vertices, LayerName);

            aiEdges = CreateEdgeBlock();

            analyticFaces = BuildInnerFaceRecords();
        }

        private CompositeEntity CreateEdgeBlock()
        {
            SlotQuintet[] edgeAis = new SlotQuintet[Edges.Length];
            Entity2[] curveAis = new Entity2[Edges.Length];
            for (int i = 0; i < Edges.Length; i++)
            {
                Brep.Edge edge = Edges[i];
                // Vertex indices are written one-based, so a start index of 0 is written as 1.
                edgeAis[i] = new SlotQuintet { Slot0 = 0, Slot4 = edge.EndPointIndex + 1, Slot2 = edge.StartPointIndex + 1 };
                curveAis[i] = ((Entity)edge.Curve).CreateEntities()[0];
            }

            return new CompositeEntity(edgeAis, curveAis, LayerName);
        }

        private FaceEntity2[][] BuildInnerFaceRecords()
        {
            FaceEntity2[][] iFacesAi;

            // Slot 0 holds the outer faces and slot sh + 1 holds inner shell sh.
            iFacesAi = new FaceEntity2[Inners.Length + 1][];

            iFacesAi[0] = BuildFaceRecords(Faces);
            
            for (int sh = 0; sh < Inners.Length; sh++)
            {
                iFacesAi[sh + 1] = BuildFaceRecords(Inners[sh]);
            }

            return iFacesAi;
        }

        private FaceEntity2[] BuildFaceRecords(Brep.Face[] faces)
        {
            int numFaces = faces.Length;

            FaceEntity2[] facesAi = new FaceEntity2[numFaces];
            for (int j = 0; j < numFaces; j++)
            {
                Brep.Face face = faces[j];

                // Add surface
                Entity2 ais = CreateSurfaceEntity(face);

                // Add loops with internal edges
                LoopRecord[] aiLoops = new LoopRecord[face.Loops.Length];
                for (int k = 0; k < face.Loops.Length; k++)
                {
                    Brep.Loop loop = face.Loops[k];
                    SegmentRecord3[] aiSegments = new SegmentRecord3[loop.Segments.Length];
                    for (int l = 0; l < loop.Segments.Length; l++)
                    {
                        Brep.OrientedEdge orientedEdge = loop.Segments[l];

                        // Curve indices are written one-based, following the same rule as the edge
                        // records.
                        aiSegments[l] = new SegmentRecord3(0, 0, orientedEdge.CurveIndex + 1, orientedEdge.Sense);
                    }
                    aiLoops[k] = new LoopRecord(aiSegments, loop.Sense, LayerName);
                }

                // A face with no colour is written with Color.Empty.
                facesAi[j] = new FaceEntity2(ais, aiLoops, face.Sense, LayerName, face.Color ?? System.Drawing.Color.Empty);
            }

            return facesAi;
        }

        private Entity2 CreateSurfaceEntity(Brep.Face face)
        {
            Entity2 ais;

            AnalyticSurf s = face.Surface;

            // A surface type not listed below leaves the record null.
            ais = null;
            if (s is SphericalSurf sph)
            {
                ais = new SphereEntity(sph.Plane, sph.Radius, LayerName);
            }
            else if (s is ToroidalSurf tor)
            {
                ais = new TorusEntity(tor.Plane, tor.MajorRadius, tor.MinorRadius, LayerName);
            }
            else if (s is ConicalSurf con)
            {
                ais = new ConeEntity(con.Plane, con.Radius, con.HalfAngle, LayerName);
            }
            else if (s is CylindricalSurf cyl)
            {
                ais = new CylinderEntity(cyl.Plane, cyl.Radius, LayerName);
            }
            else if (s is TabulatedSurf lin)
            {
                // The record pairs the directrix with the point reached by moving its start point
                // along the generatrix.
                ais = new LocatedElement(((Entity)lin.Directrix).CreateEntities()[0], lin.Directrix.StartPoint + lin.Generatrix, LayerName);
            }
            else if (s is RevolvedSurf rev)
            {
                ais = new DimensionAnnotation(new SegmentRecord(rev.Plane.Origin, rev.Plane.Origin + rev.Plane.AxisZ, false, StringResources.GetString(923200425), Color.Black, false), ((Entity)rev.Generatrix).CreateEntities()[0], LayerName);
            }
            else if (s is PlanarSurf pla)
            {
                ais = new PlaneSectionNode(pla.Plane, LayerName);
            }
            else if (s is NurbsSurf spl)
            {
                ais = new NurbsEntity(spl.DegreeU, spl.KnotVectorU, spl.DegreeV, spl.KnotVectorV, spl.ControlPoints, LayerName);
            }

            return ais;
        }
    }
}
