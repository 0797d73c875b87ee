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

        /// <summary>
        /// Gives the exported element the colour (red, green and blue from 0 to 1) and adds it to
        /// the elements of the solid's layer; a layer not in the dictionary gets nothing (as
        /// Curve's export does).
        /// </summary>
        private void AddTranslationAttributes(Element2 element, Color color, Dictionary<string, List<Element2>> elementsByLayer)
        {
            element.Coordinates = new double[3] { color.R / 255.0, color.G / 255.0, color.B / 255.0 };
            if (elementsByLayer.TryGetValue(LayerName, out List<Element2> elements))
                elements.Add(element);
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
