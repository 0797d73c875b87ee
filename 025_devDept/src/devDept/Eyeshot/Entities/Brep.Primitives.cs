/*
 * Builds Brep solids for primitive shapes (cylinder, cone, sphere, torus) by filling vertex, edge,
 * oriented-edge loop and face arrays by hand, and builds extruded and revolved Breps from profile
 * curves. In these arrays an edge names its end vertices by position in the point array, an
 * oriented edge names an edge by position plus a direction flag, and a face pairs a surface with a
 * loop and a sense flag. The extrude and revolve entry points unpack a profile into an outer curve
 * plus voids and hand off to the OnPlane workers. Those workers build each contour's items through
 * a helper, appending them to shared running lists, then may close the solid with two planar caps
 * through AddPlanarFacePair. Each method replaces a tolerance of 0 with 0.001 before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    #region Brep

	/// <summary>
	/// Topological and Geometric definition of a Boundary Representation.
	/// </summary>
    public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
    {
        #region Primitives

        /// <summary>
        /// Create a Cylinder Brep.
        /// </summary>
        /// <param name="radius">Radius of the Cylinder.</param>
        /// <param name="height">Height of the Cylinder.</param>
        /// <param name="tolerance">Tolerance used in B-REP creation.</param>
        /// <returns></returns>
        public static Brep CreateCylinder(double radius, double height, double tolerance = 0)
        {
            // A tolerance of exactly 0 means "use the default", 0.001.
            if (tolerance == 0)
                tolerance = 0.001;

            // Points

            Point3D[] points = new Point3D[2];
            // Vertex 0 starts the bottom circle at angle 0 and vertex 1 sits straight above it on
            // the top circle, so the seam line joins them.
            points[0] = new Vertex(radius, 0, 0);
            points[1] = new Vertex(radius, 0, height);

            // Edges
            Edge[] edges = new Edge[3];

            Circle c0 = new Circle(Plane.XY, radius);
            // The bottom circle is a closed edge that starts and ends at vertex 0; the top circle
            // at edge index 1 does the same at vertex 1.
            edges[0] = new Edge(c0, 0, 0);

            Circle c1 = new Circle(Plane.XY, radius);
            c1.Translate(0, 0, height);
            edges[1] = new Edge(c1, 1, 1);

            // The seam line gets clones of the two vertices as endpoints rather than the same
            // objects held in the point array.
            Line l0 = new Line((Point3D)points[0].Clone(), (Point3D)points[1].Clone());
            edges[2] = new Edge(l0, 0, 1);

            // Loops
            OrientedEdge[] lCylinderLoop1 = new OrientedEdge[1];
            // The bottom cap loop runs edge 0 backwards and the top cap loop runs edge 1 forwards,
            // so the two caps traverse their circles in opposite directions.
            lCylinderLoop1[0] = new OrientedEdge(0, false);

            OrientedEdge[] lCylinderLoop2 = new OrientedEdge[1];
            lCylinderLoop2[0] = new OrientedEdge(1, true);

            // The side face boundary goes out along the bottom circle, up the seam, back along the
            // top circle and down the seam. This closes the lateral surface as if unrolled into a
            // rectangle; each circle is used once and the seam twice, once in each direction.
            OrientedEdge[] lCylinderLoop = new OrientedEdge[4];
            lCylinderLoop[0] = new OrientedEdge(0, true);
            lCylinderLoop[1] = new OrientedEdge(2, true);
            lCylinderLoop[2] = new OrientedEdge(1, false);
            lCylinderLoop[3] = new OrientedEdge(2, false);

            // Faces
            Face[] faces = new Face[3];

            // Both caps are planes with normal +Z. The face built on the bottom one passes false
            // as its last argument and the other two pass true, since +Z at the bottom cap points
            // into the solid.
            PlanarSurf sub1 = new PlanarSurf(points[1], Vector3D.AxisZ, Vector3D.AxisX, 0);
            CylindricalSurf cyl = new CylindricalSurf(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisX, radius, 1);
            PlanarSurf sub2 = new PlanarSurf(points[0], Vector3D.AxisZ, Vector3D.AxisX, 2);

            faces[0] = new Face(sub2, new Loop(lCylinderLoop1), false);
            faces[1] = new Face(cyl, new Loop(lCylinderLoop), true);
            faces[2] = new Face(sub1, new Loop(lCylinderLoop2), true);

            return new Brep(points, edges, faces, null, tolerance);
        }

        /// <summary>
        /// Create a Cone Brep
        /// </summary>
        /// <param name="baseRadius">Radius at the base of the cone.</param>
        /// <param name="height">Height of the Cone.</param>
        /// <returns>A Cone Brep.</returns>
        public static Brep CreateCone(double baseRadius, double height)
        {
            // Two-argument form: a topRadius of 0 gives a pointed cone with its apex on the Z
            // axis.
            return CreateCone(baseRadius, 0, height);
        }

        /// <summary>
        /// Create a Cone Brep
        /// </summary>
        /// <param name="baseRadius">Radius at the base of the cone.</param>
        /// <param name="topRadius">Radius at the top of the cone.</param>
        /// <param name="height">Height of the Cone.</param>
        /// <param name="tolerance">Tolerance used in B-REP creation.</param>
        /// <returns>A Cone Brep.</returns>
        public static Brep CreateCone(double baseRadius, double topRadius, double height, double tolerance = 0)
        {
            if (tolerance == 0)
                tolerance = 0.001;

            // A base radius or height below Utility.CosineTolerance is rejected with an
            // EyeshotException.
            if (baseRadius < Utility.CosineTolerance || height < Utility.CosineTolerance)
                throw new EyeshotException(StringLookup.GetString(1159801624));

            // Radii equal within 1e-12 give a zero cone angle, so a cylinder is built instead.
            if (Math.Abs(baseRadius - topRadius) < 1e-12)
                return CreateCylinder(baseRadius, height, tolerance);

            // These empty arrays are placeholders; each branch below replaces them with arrays
            // sized for its own topology.
            Edge[] edges = new Edge[0];
            Face[] faces = new Face[0];
            Point3D[] points = new Point3D[2];
            // Vertex 0 is on the base circle at +X; vertex 1 is at the top radius above it. When
            // topRadius is 0 that point is the apex (0, 0, height).
            points[0] = new Vertex(baseRadius, 0, 0);
            points[1] = new Vertex(topRadius, 0, height);

            // Edges

            Line l0 = new Line((Point3D)points[0].Clone(), (Point3D)points[1].Clone());
            Circle c0 = new Circle(Plane.XY, baseRadius);

            OrientedEdge[] lConeLoop1 = new OrientedEdge[1];
            // The base cap loop uses edge 0 backwards in both branches, because edge 0 is the base
            // circle either way.
            lConeLoop1[0] = new OrientedEdge(0, false);

            // The cone angle is the negative arctangent of radius loss over height. For example,
            // base 2, top 1, height 1 gives atan(1) = π/4, so ang = -π/4; a cone that widens
            // upward gets a positive angle.
            double ang = -Math.Atan((baseRadius - topRadius) / height);

            ConicalSurf cone = new ConicalSurf(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisX, baseRadius, ang, 0);
            PlanarSurf planarSurface = new PlanarSurf(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisX, 1);

            // With a non-zero top radius the topology matches the cylinder: three edges (two
            // circles and a seam) and three faces (base, lateral, top).
            if (topRadius > 0)
            {
                edges = new Edge[3];
                faces = new Face[3];

                Circle c1 = new Circle(Plane.XY, topRadius);
                c1.Translate(0, 0, height);

                edges[0] = new Edge(c0, 0, 0);
                edges[1] = new Edge(c1, 1, 1);
                edges[2] = new Edge(l0, 0, 1);

                OrientedEdge[] lConeLoop2 = new OrientedEdge[1];
                lConeLoop2[0] = new OrientedEdge(1, true);

                OrientedEdge[] lConeLoop = new OrientedEdge[4];
                lConeLoop[0] = new OrientedEdge(0, true);
                lConeLoop[1] = new OrientedEdge(2, true);
                lConeLoop[2] = new OrientedEdge(1, false);
                lConeLoop[3] = new OrientedEdge(2, false);

                // The top cap plane is placed at the cone height, while planarSurface is the base
                // cap at the origin.
                PlanarSurf sub2 = new PlanarSurf(new Point3D(0, 0, height), Vector3D.AxisZ, Vector3D.AxisX, 2);

                faces[0] = new Face(planarSurface, new Loop(lConeLoop1), false);
                faces[1] = new Face(cone, new Loop(lConeLoop), true);
                faces[2] = new Face(sub2, new Loop(lConeLoop2), true);
            }
            else
            {
                // A pointed cone has no top circle. There are only two edges, the base circle and
                // the seam line up to the apex vertex, and two faces.
                edges = new Edge[2];
                faces = new Face[2];

                // edges
                edges[0] = new Edge(c0, 0, 0);
                edges[1] = new Edge(l0, 0, 1);

                // The lateral loop goes down the seam, around the base circle and back up the
                // seam. The apex is the degenerate corner where both seam uses meet.
                OrientedEdge[] lConeLoop = new OrientedEdge[3];
                lConeLoop[0] = new OrientedEdge(1, false);
                lConeLoop[1] = new OrientedEdge(0, true);
                lConeLoop[2] = new OrientedEdge(1, true);

                faces[0] = new Face(planarSurface, new Loop(lConeLoop1), false);
                faces[1] = new Face(cone, new Loop(lConeLoop), true);
            }

            return new Brep(points, edges, faces, null, tolerance);
        }

        /// <summary>
        /// Create a Cone Brep
        /// </summary>
        /// <param name="baseRadius">Radius at the base of the cone.</param>
        /// <param name="baseInnerRadius">Radius at the inner base of the cone.</param>
        /// <param name="topRadius">Radius at the top of the cone.</param>
        /// <param name="topInnerRadius">Radius at the inner top of the cone.</param>
        /// <param name="height">Height of the Cone.</param>
        /// <param name="distance">Distance between centers of the two circles.</param>
        /// <param name="tolerance">Tolerance used in B-REP creation.</param>
        /// <returns>A Cone Brep.</returns>
        public static Brep CreateCone(double baseRadius, double baseInnerRadius, double topRadius, double topInnerRadius,
            double height, double distance = 0, double tolerance = 0)
        {
            // A tolerance of exactly 0 means "use the default", 0.001.
            if (tolerance == 0)
                tolerance = 0.001;

            // A base radius or height below Utility.CosineTolerance is rejected with an
            // EyeshotException.
            if (baseRadius < Utility.CosineTolerance || height < Utility.CosineTolerance)
                throw new EyeshotException(StringLookup.GetString(1159801624));

            // This is the wall thickness at the base. It equals baseRadius when baseInnerRadius is
            // 0, which marks a solid rather than a hollow cone.
            double thickness = baseRadius - baseInnerRadius;

            // Rejected inputs: an inner radius larger than its outer radius; a hollow base with a
            // solid top or the reverse, when a top exists; and a base wall thinner than
            // CosineTolerance.
            if (topRadius < topInnerRadius || baseRadius < baseInnerRadius || (topRadius != 0 && (baseInnerRadius == 0 != (topInnerRadius == 0))) || thickness < Utility.CosineTolerance)
                throw new EyeshotException(StringLookup.GetString(1159801633));

            List<Face> ruledFaces;

            // With a non-zero top radius the result is a ruled solid between a base region and a
            // top region. The top region is shifted by distance along X and height along Z, so a
            // non-zero distance gives an oblique cone.
            if (topRadius > 0)
            {
                Circle bottomOuterCircle = new Circle(Plane.XY, baseRadius);
                Circle topOuterCircle = new Circle(Plane.XY, topRadius);
                topOuterCircle.Translate(distance, 0, height);

                Surface bottomRegion;
                Surface topRegion;

                // Because thickness differs from baseRadius the cone is hollow, so both regions
                // are rings bounded by an outer and an inner circle.
                if (thickness != baseRadius)
                {
                    Circle bottomInnerCircle = new Circle(Plane.XY, baseInnerRadius);

                    Circle topInnerCircle = new Circle(Plane.XY, topInnerRadius);
                    topInnerCircle.Translate(distance, 0, height);

                    bottomRegion = new Region(new List<ICurve>() { bottomOuterCircle, bottomInnerCircle }).ConvertToSurface();
                    topRegion = new Region(new List<ICurve>() { topOuterCircle, topInnerCircle }).ConvertToSurface();
                }
                else
                {
                    bottomRegion = new Region(bottomOuterCircle).ConvertToSurface();
                    topRegion = new Region(topOuterCircle).ConvertToSurface();
                }

                // Brep.Ruled builds the lateral faces between the two planar regions using the
                // given tolerance.
                var res = Brep.Ruled(bottomRegion, topRegion, tolerance);

                return res;
            }
            else
            {
                // full cone, not cylindrical

                Circle baseCircle = new Circle(Plane.XY, baseRadius);
                // The apex is offset by distance along X, so the pointed cone may be oblique.
                Point3D apexPoint = new Point3D(distance, 0, height);

                ICurve[] baseWire;
                ICurve[] apexWire;
                ICurve[][] innerWires;
                ICurve[][] innerApexes;
                Point3D[] apexPoints;
                List<Edge> allEdges;
                List<Face> allFaces;
                Brep.Loop[] faceLoops;
                Brep.Loop[] innerFaceLoops;

                if (thickness == baseRadius)
                {
                    // full interior
                    // NOT truncated cone

                    baseWire = new ICurve[] { baseCircle };

                    // The apex wire is a single Point curve, so BuildRuledLoftTopology lofts the
                    // base circle into a point.
                    apexWire = new ICurve[] { new Point(apexPoint) };

                    innerWires = new ICurve[0][];

                    innerApexes = new ICurve[0][];

                    // BuildRuledLoftTopology returns the vertices, edges, lateral faces and the
                    // loops that bound the base, through its out parameters.
                    BuildRuledLoftTopology(baseWire, innerWires, apexWire, innerApexes, out apexPoints, out allEdges, out allFaces, out faceLoops, out innerFaceLoops, new Dictionary<int, int>());

                    var arr = new Region(baseCircle).ConvertToSurface().ToAnalyticSurf();

                    // The base cap's surface index is the position its face takes when appended
                    // next.
                    arr.Index = allFaces.Count;

                    // The base cap is closed with the loops returned by the loft and is added with
                    // a false sense.
                    allFaces.Add(new Face(arr, faceLoops, false));

                    return new Brep(apexPoints, allEdges.ToArray(), allFaces.ToArray(), null, tolerance);
                }
                else
                {
                    // truncated cone, with hole

                    Circle innerCircle = new Circle(Plane.XY, baseInnerRadius);

                    // The inner circle is reversed so that, as a hole, it runs opposite to the
                    // outer base circle.
                    innerCircle.Reverse();

                    // The inner apex lies back from the outer apex along the unit direction from
                    // the base centre to the apex, by the wall thickness. For example, distance 0,
                    // height 4 and thickness 1 give toApex (0, 0, 1) and an inner apex at (0, 0,
                    // 3). Only X and Z are used because the apex has Y = 0.
                    Vector3D toApex = new Vector3D(baseCircle.Center, apexPoint);

                    toApex.Normalize();

                    Point3D apexInnerPoint = new Point3D(distance - toApex.X * thickness, 0, height - toApex.Z * thickness);

                    baseWire = new ICurve[] { baseCircle };

                    apexWire = new ICurve[] { new Point(apexPoint) };

                    innerWires = new ICurve[1][] { new ICurve[] { innerCircle } };

                    innerApexes = new ICurve[1][] { new ICurve[] { new Point(apexInnerPoint) } };

                    BuildRuledLoftTopology(baseWire, innerWires, apexWire, innerApexes, out apexPoints, out allEdges, out ruledFaces, out faceLoops, out innerFaceLoops, new Dictionary<int, int>());

                    // The annular base cap is the region between the outer circle and the reversed
                    // inner circle.
                    var plSurf = new Region(new List<ICurve>() { baseCircle, innerCircle }).ConvertToSurface().ToAnalyticSurf();

                    plSurf.Index = ruledFaces.Count;

                    ruledFaces.Add(new Face(plSurf, faceLoops, false));

                    return new Brep(apexPoints, allEdges.ToArray(), ruledFaces.ToArray(), null, tolerance);
                }
            }
        }

        /// <summary>
        /// Create a Sphere Brep
        /// </summary>
        /// <param name="radius">Radius of the Sphere</param>
        /// <param name="tolerance">Tolerance used in B-REP creation.</param>
        /// <returns>A Sphere Brep.</returns>
        public static Brep CreateSphere(double radius, double tolerance = 0)
        {
            // A tolerance of exactly 0 means "use the default", 0.001.
            if (tolerance == 0)
                tolerance = 0.001;

            // A radius below Utility.CosineTolerance is rejected with an EyeshotException.
            if (radius < Utility.CosineTolerance)
                throw new EyeshotException(StringLookup.GetString(1159801624));

            // Vertex 0 is the south pole and vertex 1 is the north pole.
            Point3D[] vertices = new Point3D[] { new Vertex(0, 0, -radius), new Vertex(0, 0, radius) };

            OrientedEdge[] oEdges;

            Edge[] edges = new Edge[1];

            // Arc
            Arc a = new Arc(new Plane(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisZ), Point3D.Origin, radius, 1.5 * Math.PI, 2.5 * Math.PI);
            // The arc lies in the XZ plane from 1.5π to 2.5π, so it runs from (0, 0, -r) through
            // (r, 0, 0) to (0, 0, r). It is the single seam meridian joining vertex 0 to vertex 1.
            edges[0] = new Edge(a, 0, 1);

            // loop
            oEdges = new OrientedEdge[2];
            // The sphere's one face is bounded by the seam traversed up and then back down; the
            // poles are the degenerate corners.
            oEdges[0] = new OrientedEdge(0, true);
            oEdges[1] = new OrientedEdge(0, false);

            // Face
            SphericalSurf surf = new SphericalSurf(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisX, radius, 0);
            Face[] faces = new Face[1];
            faces[0] = new Face(surf, new Loop(oEdges), true);

            return new Brep(vertices, edges, faces, null, tolerance);
        }

        /// <summary>
        /// Create a Torus Brep.
        /// </summary>
        /// <param name="majorRadius">Major Radius of the Torus.</param>
        /// <param name="minorRadius">Minor Radius of the Torus.</param>
        /// <param name="tolerance">Tolerance used in B-REP creation.</param>
        /// <returns></returns>
        public static Brep CreateTorus(double majorRadius, double minorRadius, double tolerance = 0)
        {
            // A tolerance of exactly 0 means "use the default", 0.001.
            if (tolerance == 0)
                tolerance = 0.001;

            // Either radius below Utility.CosineTolerance is rejected with an EyeshotException.
            if (majorRadius < Utility.CosineTolerance || minorRadius < Utility.CosineTolerance)
                throw new EyeshotException(StringLookup.GetString(1159801624));

            // The single vertex is the outermost equator point, the only point shared by the
            // equator circle and the meridian circle.
            Point3D[] vertices = new Point3D[]
            {
                            new Vertex(majorRadius + minorRadius, 0, 0)
            };

            // edges
            Edge[] edges = new Edge[2];

            // Edge 0 is the outer equator, of radius major plus minor, closed at vertex 0.
            Circle c0 = new Circle(Plane.XY, majorRadius + minorRadius);
            edges[0] = new Edge(c0, 0, 0);

            // Edge 1 is the tube cross-section in the XZ plane, centred at (majorRadius, 0, 0). It
            // passes through (majorRadius + minorRadius, 0, 0) and is also closed at vertex 0.
            Circle c1 = new Circle(new Plane(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisZ), new Point3D(majorRadius, 0, 0), minorRadius);
            edges[1] = new Edge(c1, 0, 0);

            // loop
            OrientedEdge[] lTorusLoop = new OrientedEdge[4];
            // The single toroidal face is bounded by equator, meridian, equator reversed and
            // meridian reversed, the torus unrolled into a rectangle.
            lTorusLoop[0] = new OrientedEdge(0, true);
            lTorusLoop[1] = new OrientedEdge(1, true);
            lTorusLoop[2] = new OrientedEdge(0, false);
            lTorusLoop[3] = new OrientedEdge(1, false);

            ToroidalSurf surf = new ToroidalSurf(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisX, majorRadius, minorRadius, 0);
            Face[] faces = new Face[1];
            faces[0] = new Face(surf, new Loop(lTorusLoop), true);

            return new Brep(vertices, edges, faces, null, tolerance);
        }

        #endregion

        #region Extrude

        internal static Brep ExtrudeRegion(Region region, Vector3D extrusion, bool toFaces, bool toSolid, double tolerance)
        {
            // The region is split into its outer contour and its voids. A clone of the region
            // plane is passed, so the caps use it instead of a fitted plane.
            region.DeconstructProfile(out ICurve outerProfile, out IList<ICurve> voids);
            return ExtrudeCurveOnPlane(outerProfile, voids, extrusion, toFaces, true, (Plane)region.Plane.Clone(), tolerance);
        }

        internal static Brep ExtrudeCurve(ICurve outerProfile, IList<ICurve> voids, Vector3D extrusion, bool toFaces, bool toSolid, double tolerance)
        {
            // With no plane given, ExtrudeCurveOnPlane fits one from the outer profile when it
            // builds caps.
            return ExtrudeCurveOnPlane(outerProfile, voids, extrusion, toFaces, toSolid, null, tolerance);
        }

        internal static Brep ExtrudeCurveOnPlane(ICurve outerProfile, IList<ICurve> voids, Vector3D extrusion, bool toFaces, bool toSolid, Plane plane, double tolerance)
        {
            // A tolerance of exactly 0 means "use the default", 0.001.
            if (tolerance == 0)
                tolerance = 0.001;

            // first build a list which joint outer profile and all openings
            var curves = new List<ICurve>() { (ICurve)outerProfile.Clone() };
            // The outer profile and every void are cloned, so the caller's curves are never
            // modified. The outer profile is always curves[0].
            if (voids != null)
            {
                for (int i = 0; i < voids.Count; ++i)
                {
                    var tempCrv = (ICurve)voids[i].Clone();
                    curves.Add(tempCrv);
                }
            }

            // This only sizes the initial capacity of the lists below, based on how many segments
            // the outer profile has.
            int edgeNumber = curves[0].GetIndividualCurves().Length + (toSolid ? 0 : 1);
            int numLoops = curves.Count;

            //creating the lists with an initial capacities - this will help a lot if there is a lot of curves
            var pts = new List<Point3D>(edgeNumber * 2);
            var edges = new List<Edge>(edgeNumber * 3);
            var faces = new List<Face>(edgeNumber);

            // These arrays are indexed like curves and are filled by ExtrudeCurveToBrep through
            // out parameters.
            var outerLoops = new Loop[numLoops];
            var innerLoops = new Loop[numLoops];

            //now let's start the extruding process
            for (int i = 0; i < curves.Count; ++i)
            {
                var tempCrv = curves[i];
                //fist extrude all faces
                Point3D[] extrPts;
                Edge[] extrEdges;
                Face[] extrFaces;

                //create all items and get a loop in the return
                ExtrudeCurveToBrep(tempCrv, extrusion, pts.Count, edges.Count, toFaces, out extrPts, out extrEdges, out extrFaces, out outerLoops[i], out innerLoops[i]);

                //add all faces to arrays
                pts.AddRange(extrPts);
                edges.AddRange(extrEdges);
                faces.AddRange(extrFaces);
            }

            if (toSolid)
            {
                // The planarity tolerance scales with the profile's fitted-plane diagonal. For
                // example, a diagonal of 100 with tolerance 0.001 gives 0.1.
                double diag = Surface.FitPlane(new ICurve[] { curves[0] }).Diagonal * tolerance;

                // A plane is fitted from the outer profile only when the caller supplied none.
                if (plane == null)
                    curves[0].IsPlanar(diag, out plane);

                // The far cap's origin is the first vertex moved by the extrusion vector.
                Point3D pt = (Point3D)pts[0].Clone();
                pt.TransformBy(new Translation(extrusion));

                // two equal plane face surfaces
                var innerPlaneSurf = new PlanarSurf(
                    (Point3D)pts[0].Clone(),
                    (Vector3D)plane.AxisZ.Clone(),
                    (Vector3D)plane.AxisX.Clone(),
                    faces.Count);

                var outerPlaneSurf = new PlanarSurf(
                    pt,
                    (Vector3D)plane.AxisZ.Clone(),
                    (Vector3D)plane.AxisX.Clone(),
                    faces.Count + 1);
                AddPlanarFacePair(faces, innerPlaneSurf, outerPlaneSurf, outerLoops, innerLoops, toFaces);
            }

            return new Brep(pts.ToArray(), edges.ToArray(), faces.ToArray(), null, tolerance);
        }

        #region Revolve

        internal static Brep RevolveRegion(Region region, double minAngle, double maxAngle, Vector3D axis, Point3D axisPoint, double tolerance)
        {
            if (tolerance == 0)
                tolerance = 0.001;

            // ContourList[0] is treated as the outer contour and any further contours as voids;
            // all are cloned.
            ICurve outer = (ICurve)region.ContourList[0].Clone();
            IList<ICurve> voids = null;

            if (region.ContourList.Count > 1)
            {
                voids = new List<ICurve>();
                for (int i = 1; i < region.ContourList.Count; i++)
                    voids.Add((ICurve)region.ContourList[i].Clone());
            }

            var axisZ = (Vector3D)axis.Clone();

            // A negative sweep negates this axis copy, which is used only for the orientation test
            // below. The original axis is what gets passed on.
            if (maxAngle < 0)
                axisZ.Negate();

            // When the test reports the profile reversed relative to the sweep, the outer contour,
            // every void and the plane are all flipped together so they stay consistent.
            bool reversed = Utility.GetCurveOrientation(region.ContourList[0], region.Plane.AxisZ, axisZ, axisPoint);

            var plane = (Plane) region.Plane.Clone();
                
            if (reversed)
            {
                outer.Reverse();
                for (int i = 0; voids != null && i < voids.Count; i++)
                    voids[i].Reverse();

                plane.Flip();
            }

            // Region revolves always request a solid.
            return RevolveCurveOnPlane(outer, voids, minAngle, maxAngle, axis, axisPoint, true, plane, tolerance);
        }

        internal static Brep RevolveCurve(ICurve outerProfile, IList<ICurve> voids, double minAngle, double maxAngle,
            Vector3D axis, Point3D axisPoint, bool toSolid, double tolerance)
        {
            return RevolveCurveOnPlane(outerProfile, voids, minAngle, maxAngle, axis, axisPoint, toSolid, null, tolerance);
        }

        internal static Brep RevolveCurveOnPlane(ICurve outerProfile, IList<ICurve> voids, double minAngle, double maxAngle,
            Vector3D axis, Point3D axisPoint, bool toSolid, Plane plane, double tolerance)
        {
            // A tolerance of exactly 0 means "use the default", 0.001.
            if (tolerance == 0)
                tolerance = 0.001;

            // A whole-turn revolution is detected when maxAngle is a multiple of 2π within
            // ZeroTolerance times tolerance. For example, maxAngle = 2π leaves a remainder of
            // about 0, so it counts as a whole turn.
            bool toSolid360 = Math.Abs(maxAngle % (2 * Math.PI)) < Utility.ZeroTolerance * tolerance;

            double angleInRadians;

            var axisN = (Vector3D) axis.Clone();
            axisN.Normalize();

            // The start angle is normalised by FixRevAngle, and the profile is rotated there
            // before anything is built.
            minAngle = Utility.FixRevAngle(minAngle, maxAngle).t0;

            // Only the sweep's magnitude is used to build geometry; a negative sign is handled
            // later by inverting face and loop senses.
            angleInRadians = Math.Abs(maxAngle);

            // first build a list which joint outer profile and all openings
            var curves = new ICurve[1 + (voids != null ? voids.Count : 0)][];

            var localOuterProfile = (Entity)outerProfile.Clone();
            localOuterProfile.Rotate(minAngle, axis, axisPoint);

            // The rotated outer profile is broken into individual segment curves, one per lateral
            // face to generate.
            Utility.GetIndividualCurves((ICurve)localOuterProfile, tolerance, false, out ICurve[] firstCurve, false);
            var pointCuts = firstCurve.ToList();
            var boxPoints = new List<Point3D>(firstCurve.Length * 2);

            bool secondFound = false;

            // For whole turns and open shells, segments lying on the axis are removed, because
            // they would sweep into nothing. secondFound records whether any were removed.
            if (toSolid360 || !toSolid)
            {
                secondFound = CheckAxialEdges(outerProfile, axisPoint, tolerance, firstCurve, boxPoints, axisN, pointCuts);
            }

            curves[0] = pointCuts.ToArray();

            // This counts segments rather than loops, and only sizes the list capacities.
            var numLoops = curves[0].Length;

            if (voids != null)
            {
                for (int i = 0; i < voids.Count; ++i)
                {
                    var localVoid = (Entity)voids[i].Clone();
                    localVoid.Rotate(minAngle, axis, axisPoint);
                    Utility.GetIndividualCurves((ICurve)localVoid, tolerance, false, out ICurve[] subCurve, false);
                    curves[i + 1] = subCurve;
                    numLoops += subCurve.Length;
                }
            }

            //creating the lists with an initial capacities - this will help a lot if there is a lot of curves
            var pts = new List<Point3D>(numLoops * 2);
            var edges = new List<Edge>(numLoops * 3);
            var allFaces = new List<Face>(numLoops);
            var wireFaces = new List<Face[]>();

            var outerLoops = new Loop[curves.Length];
            var innerLoops = new Loop[curves.Length];

            for (int i = 0; i < curves.Length; ++i)
            {
                var faces = new List<Face>(numLoops);

                // our vertex count to this moment
                int initialVertexCount = pts.Count;
                // our edge count to this moment
                int initialEdgeCount = edges.Count;

                // is closed wire?
                bool closedWire;
                // The outer wire is treated as open once an axial segment has been removed, even
                // when the profile itself is closed.
                if (i == 0)
                    // first curve can reckon of closed condition "external" of the wire
                    closedWire = !secondFound && outerProfile.IsClosed;
                else
                    // voids
                    closedWire = (voids[i - 1]).IsClosed;

                // array to store loops
                var outerLoop = new OrientedEdge[curves[i].Length];
                var innerLoop = new OrientedEdge[curves[i].Length];

                for (var j = 0; j < curves[i].Length; ++j)
                {
                    // get curve indexed "j" and set it
                    var geometricCurve = curves[i][j];
                    // Each segment adds its swept surface, edges and vertices to the shared lists,
                    // and fills slot j of this wire's outer and inner loop arrays.
                    AppendRevolutionTopology(geometricCurve, closedWire, 
                        j,
                        curves[i].Length,
                        angleInRadians, axisN, axisPoint,
                        initialVertexCount, initialEdgeCount,
                        ref pts, ref edges, ref faces, ref outerLoop, ref innerLoop);
                }

                // inflect faces if angle is negative
                if (maxAngle < 0)
                {
                    for (var j = 0; j < faces.Count; j++)
                    {
                        faces[j].Sense = !faces[j].Sense;
                        faces[j].Loops[0].Sense = !faces[j].Loops[0].Sense;
                    }
                }

                // In a whole-turn revolution the void wires' faces are kept apart in wireFaces and
                // passed as the Brep's fourth argument; other faces go straight into allFaces.
                if (toSolid360 && i > 0)
                {
                    // for 360 faces with voids we must use holey faces to obtain solid
                    wireFaces.Add(faces.ToArray());
                }
                else
                {
                    // in all other cases simply add to collection
                    allFaces.AddRange(faces);
                }

                // for reverse angles, we must invert senses in each wire
                if (maxAngle < 0)
                {
                    outerLoops[i] = new Loop(outerLoop.ToArray(), false);
                    innerLoops[i] = new Loop(innerLoop.ToArray());
                }
                else
                {
                    outerLoops[i] = new Loop(outerLoop.ToArray());
                    innerLoops[i] = new Loop(innerLoop.ToArray(), false);
                }
            }

            // End caps are needed only for a partial revolution that should be solid; a whole turn
            // closes on itself.
            if (toSolid && !toSolid360)
            {
                double diag = Surface.FitPlane(new ICurve[] { (ICurve)localOuterProfile }).Diagonal * tolerance;

                // A supplied plane is rotated to the start angle to match the profile; otherwise
                // one is fitted from the already rotated profile.
                if (plane == null)
                    ((ICurve)localOuterProfile).IsPlanar(diag, out plane);
                else
                    plane.Rotate(minAngle, axis, axisPoint);

                // The profile is turned on by the sweep, so its start point can anchor the end cap
                // surface.
                localOuterProfile.Rotate(angleInRadians, axis, axisPoint);

                var planeRev = (Plane)plane.Clone();

                planeRev.Rotate(angleInRadians, axis, axisPoint);

                var pSurfStart = new PlanarSurf(
                    (Point3D)pts[0].Clone(),
                    (Vector3D)plane.AxisZ.Clone(),
                    (Vector3D)plane.AxisX.Clone(),
                    allFaces.Count);

                // The end cap uses the start plane rotated by the sweep, and the cap surface
                // indices follow the existing faces.
                var pSurfEnd = new PlanarSurf(
                    ((ICurve)localOuterProfile).StartPoint,
                    (Vector3D)planeRev.AxisZ.Clone(),
                    (Vector3D)planeRev.AxisX.Clone(),
                    allFaces.Count + 1);

                // The last argument is false for negative sweeps, matching the loop senses swapped
                // above.
                AddPlanarFacePair(allFaces, pSurfStart, pSurfEnd, outerLoops, innerLoops, maxAngle >= 0);
            }

            return new Brep(pts.ToArray(), edges.ToArray(), allFaces.ToArray(), wireFaces.ToArray(), tolerance);
        }

        /// <summary>
        /// Collects bounding-box points of every segment into pts and removes from pointCuts each
        /// line lying on the axis. It returns whether any line was removed.
        /// </summary>
        private static bool CheckAxialEdges(ICurve outerProfile, Point3D axisPoint, double tolerance, ICurve[] firstCurve, List<Point3D> pts,
            Vector3D axisN, List<ICurve> pointCuts)
        {
            int clearedCount = 0;

            for (int i = 0; i < firstCurve.Length; i++)
            {
                var curve = firstCurve[i];
                // Each segment's estimated bounding box is added, so the tolerance below scales
                // with the whole profile.
                pts.AddRange(((Entity)curve).EstimateBoundingBox(null, null));

                if (Utility.IsLine(curve))
                {
                    var l1 = curve.StartPoint.ProjectTo(new Segment3D(axisPoint, axisPoint + axisN));
                    var l2 = curve.EndPoint.ProjectTo(new Segment3D(axisPoint, axisPoint + axisN));

                    // A line lies on the axis when projecting both of its endpoints onto the axis
                    // segment leaves them unchanged.
                    if (l1.Equals(curve.StartPoint) && l2.Equals(curve.EndPoint))
                    {
                        pointCuts.Remove(curve);
                        clearedCount++;
                    }

                    // A second axial line raises an EyeshotException as soon as it is found.
                    if (clearedCount > 1)
                        throw new EyeshotException(StringLookup.GetString(1159801665));
                }
            }

            Utility.ComputeBoundingBox(pts, out Point3D box1, out Point3D box2);

            // The ordering tolerance is the profile's bounding-box diagonal times ZeroTolerance
            // times tolerance.
            var diag = new Size3D(box1, box2).Diagonal * Utility.ZeroTolerance * tolerance;

            // Removing a segment from a closed profile breaks its chain, so the remaining segments
            // are re-sorted and re-oriented.
            if (outerProfile.IsClosed && clearedCount > 0)
                Utility.SortAndOrient(pointCuts, diag);

            return clearedCount > 0;
        }

        #endregion

        #endregion
    }
    #endregion
}
