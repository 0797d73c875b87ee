using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Eyeshot.Translators;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep
    {
        internal ModelWriter CreateTranslationData(Color faceColor)
        {
            var entity = new ModelWriter();
            if (TranslationID is object && !string.IsNullOrEmpty(TranslationID.Name))
                entity.Tag = WriteSTEP.SanitizeName(TranslationID.Name);

            // Each vertex's position in Vertices becomes its index, and edges refer to those
            // indices through StartPointIndex and EndPointIndex.
            for (int i = 0; i < Vertices.Length; i++)
            {
                var point = Vertices[i];
                entity.Entities.Add(new HomogeneousPoint(point.X, point.Y, point.Z, 1.0, i));
            }

            for (int i = 0; i < Edges.Length; i++)
            {
                var edge = Edges[i];
                var newEdge = new GeometryEntry(TrimCurve.CreateFrom(edge.Curve).Target, i, edge.StartPointIndex, edge.EndPointIndex);
                if (edge.TranslationID is object && !string.IsNullOrEmpty(edge.TranslationID.Name))
                    newEdge.SetLabel(WriteSTEP.SanitizeName(edge.TranslationID.Name));

                entity.Edges.Add(newEdge);
            }

            // faceIndex runs on through the outer faces and then each inner array, so exported
            // faces are numbered once across the whole solid.
            int faceIndex = 0;
            var brepLoopCollect = BuildFaceEntities(Faces, entity, ref faceIndex);
            entity.RootNode.AddItems(brepLoopCollect);

            entity.Nodes = new List<FaceData>();
            foreach (var faces in Inners)
            {
                brepLoopCollect = BuildFaceEntities(faces, entity, ref faceIndex);
                var brepLoopIn = new FaceData();
                brepLoopIn.AddItems(brepLoopCollect);
                entity.Nodes.Add(brepLoopIn);
            }

            entity.Coordinates = Geometry.Utility.ColorToDoubleArray(faceColor);

            return entity;
        }

        internal override Element2[] GetTranslationEntities(Color color, Dictionary<string, List<Element2>> translatedHatches, linearUnitsType linearUnits)
        {
            ModelBuilder stepEntities = new ModelBuilder();
            stepEntities.SetName(StringResources.GetString(923179190));
            stepEntities.LinearUnits = linearUnits;

            stepEntities.GetBodies().Add(CreateTranslationData(color));

            AddTranslationAttributes(stepEntities, color, translatedHatches);

            return new Element2[] { stepEntities };
        }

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

        private List<ModelWrapper> BuildFaceEntities(Brep.Face[] faces, ModelWriter stepFile, ref int startIndex)
        {

            List<ModelWrapper> iFaces = new List<ModelWrapper>();
            for (int i = 0; i < faces.Length; i++)
            {
                Brep.Face face = faces[i];

                BoundaryProvider[] bounds = new BoundaryProvider[face.Loops.Length];

                bool[] faceBounds = new bool[face.Loops.Length];
                for (int j = 0; j < face.Loops.Length; j++)
                {
                    Brep.Loop loop = face.Loops[j];

                    int[] tempOrij = new int[loop.Segments.Length];
                    for (int k = 0; k < loop.Segments.Length; k++)
                    {
                        Brep.OrientedEdge orientedEdge = loop.Segments[k];

                        stepFile.Attributes.Add(new SectionRecord(startIndex, orientedEdge.CurveIndex, orientedEdge.Sense));
                        // Every oriented edge gets the next running index, and startIndex is
                        // advanced for the caller through ref.
                        tempOrij[k] = startIndex;

                        startIndex++;
                    }

                    bounds[j] = new BoundaryProvider(tempOrij);
                    faceBounds[j] = loop.Sense;
                }

                // Add surface
                ModelWrapper surface = CreateSurfaceFromAnalytic(face.Surface, null, face.Sense);

                ModelWrapper tempAI = new ModelWrapper(surface.Model, surface.GetOutputFlag(), bounds, faceBounds);

                if (face.Color.HasValue)
                {
                    tempAI.Coordinates = Utility.ColorToDoubleArray(face.Color.Value);
                }

                if (face.FaceData != null)
                {
                    // Face data is written as a label only when it is a string.
                    string str = face.FaceData as string;
                    if (str != null)
                    {
                        tempAI.label = WriteSTEP.SanitizeName(str);
                    }
                }

                iFaces.Add(tempAI);
            }

            return iFaces;
        }

    /// <summary>
    /// Builds the trimmed-surface wrapper for one analytic surface. Sense is the face orientation,
    /// and some cone cases flip it. Trim curves are attached after the base surface is set. A
    /// surface type not listed here throws.
    /// </summary>
    private static ModelWrapper CreateSurfaceFromAnalytic(AnalyticSurf surface, ICurve[] trimCurves, bool sense)
    {
      // Warning: don't change the plane inside this method.
      ModelWrapper holeList = new ModelWrapper();

      Plane plane;
      if (surface is NurbsSurf nurbsSurf)
      {
        var controlPoints = new List<List<HomogeneousPoint>>();
        int rows = nurbsSurf.ControlPoints.GetLength(0);
        int columns = nurbsSurf.ControlPoints.GetLength(1);

        for (int i = 0; i < rows; i++)
        {
          var row = new List<HomogeneousPoint>();
          for (int j = 0; j < columns; j++)
          {
            Point4D ctrlPoint = nurbsSurf.ControlPoints[i, j];
            // Control points are stored weighted. The stored X, Y and Z are divided by W to get
            // Cartesian coordinates, with W kept as the weight. W must be non-zero.
            row.Add(new HomogeneousPoint(ctrlPoint.X / ctrlPoint.W, ctrlPoint.Y / ctrlPoint.W, ctrlPoint.Z / ctrlPoint.W, ctrlPoint.W));
          }
          controlPoints.Add(row);
        }

        // The knot vectors are copied into new lists, so the wrapper does not hold the surface's
        // arrays.
        holeList.SetSolidMesh(nurbsSurf.DegreeU, nurbsSurf.DegreeV, new List<double>(nurbsSurf.KnotVectorU), new List<double>(nurbsSurf.KnotVectorV), controlPoints);

        holeList.AssignOutputFlag(sense);

        Surface.AddTrimCurves(trimCurves, holeList);
      }
      else if (surface is ConicalSurf conicalSurf)
      {
        plane = conicalSurf.Plane;
        // A half angle within EpsilonAngleRad of PI/2 gives an almost flat cone. When trim curves
        // exist, it is rebuilt as a revolution of its first V isocurve around the same plane.
        if (Math.PI/2 - Math.Abs(conicalSurf.HalfAngle) < Utility.EpsilonAngleRad && trimCurves != null)
        {
          // The NURBS form is used only to pull out the generatrix. Its U domain start is the
          // angle where that isocurve is taken.
          conicalSurf.ToNurbs(trimCurves, out var nSrf);

          var srfInterval = nSrf.DomainU;
          var generatrix = nSrf.IsocurveV(srfInterval.Low);

          holeList = CreateRevolvedSurface(plane, generatrix, trimCurves, sense);
        }
        else
        {
          // The two adjustments below bring the half angle into (0, PI/2]. Each one also flips
          // sense, so orientation is kept. For example, -0.3 becomes PI-0.3, then PI-(PI-0.3) =
          // 0.3 with the axis negated. Sense is flipped twice here.
          double hAngle = conicalSurf.HalfAngle;
          // The axis is cloned because it may be negated below. Negating plane.AxisZ directly
          // would change the surface's own plane.
          Vector3D zDir = (Vector3D)plane.AxisZ.Clone();
          if (hAngle < 0)
          {
            hAngle = Math.PI + hAngle;
            sense = !sense;
          }

          // A half angle above PI/2 describes the same cone opening the other way. So the angle is
          // mirrored and the axis is reversed.
          if (hAngle > Math.PI / 2)
          {
            hAngle = Math.PI - hAngle;
            zDir.Negate();
            sense = !sense;
          }

          holeList.SetFrame(plane.Origin.ToArray(), zDir.ToArray(),
          plane.AxisX.ToArray(),
          conicalSurf.Radius, hAngle);

          holeList.AssignOutputFlag(sense);

          Surface.AddTrimCurves(trimCurves, holeList);
        }
      }
      else if (surface is SphericalSurf sphericalSurf)
      {
        plane = sphericalSurf.Plane;

        holeList.SetSpring(plane.Origin.ToArray(), sphericalSurf.Radius,
                            plane.AxisZ.ToArray(), plane.AxisX.ToArray());

        holeList.AssignOutputFlag(sense);

        Surface.AddTrimCurves(trimCurves, holeList);
      }
      else if (surface is CylindricalSurf cylindricalSurf)
      {
        plane = cylindricalSurf.Plane;

        holeList.SetCable(plane.Origin.ToArray(), plane.AxisZ.ToArray(),
                              plane.AxisX.ToArray(), cylindricalSurf.Radius);

        holeList.AssignOutputFlag(sense);

        Surface.AddTrimCurves(trimCurves, holeList);
      }
      else if (surface is RevolvedSurf revolvedSurf)
        holeList = CreateRevolvedSurface(revolvedSurf.Plane, revolvedSurf.Generatrix, trimCurves, sense);
      else if (surface is ToroidalSurf toroidalSurf)
      {
        // Lemon tori, as classified from the two radii, take a dedicated setup. All other torus
        // types use the plain one.
        var type = ToroidalSurface.IdentifyType(toroidalSurf.MajorRadius, toroidalSurf.MinorRadius);

        plane = toroidalSurf.Plane;
        if (type == torusType.Lemon)
        {
          holeList.SetHingedBeam(plane.Origin.ToArray(), toroidalSurf.MajorRadius, toroidalSurf.MinorRadius, plane.AxisZ.ToArray(), plane.AxisX.ToArray(), true);
        }
        else
        {
          holeList.SetBeam(plane.Origin.ToArray(), toroidalSurf.MajorRadius, toroidalSurf.MinorRadius, plane.AxisZ.ToArray(), plane.AxisX.ToArray());
        }

        holeList.AssignOutputFlag(sense);

        Surface.AddTrimCurves(trimCurves, holeList);
      }
      else if (surface is PlanarSurf planarSurface)
      {
        plane = planarSurface.Plane;

        holeList.SetTruss(plane.Origin.ToArray(), plane.AxisZ.ToArray(), plane.AxisX.ToArray());

        holeList.AssignOutputFlag(sense);

        Surface.AddTrimCurves(trimCurves, holeList);
      }
      else if (surface is TabulatedSurf tabulatedSurface)
      {
        var baseCurveParams = TrimCurve.GetCurveParams(tabulatedSurface.Directrix);

        // The generatrix vector gives both the extrusion height (its length) and the unit
        // direction.
        double height = tabulatedSurface.Generatrix.Length;
        var dir = (Vector3D)tabulatedSurface.Generatrix.Clone();
        dir.Normalize();
        var dirArray = dir.ToArray();
        holeList.SetPointLoad(ref baseCurveParams, ref height, ref dirArray);

        holeList.AssignOutputFlag(sense);

        Surface.AddTrimCurves(trimCurves, holeList);
      }
      else
        throw new ArgumentOutOfRangeException("Surface type not found.");

      return holeList;
    }

    /// <summary>
    /// Shared by revolved surfaces and by near-flat cones.
    /// </summary>
    private static ModelWrapper CreateRevolvedSurface(Plane plane, ICurve generatrix, ICurve[] trimCurves, bool sense)
    {
      ModelWrapper holeList = RevolvedSurface.SetAsContinuousSurface(generatrix, plane.Origin, plane.AxisZ, sense);

      Surface.AddTrimCurves(trimCurves, holeList);

      return holeList;
    }
    }
}
