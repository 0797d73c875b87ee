/*
 * Builds boundary-representation solids in two ways: the primitives (cone, hollow or oblique cone,
 * sphere, torus) fill vertex, edge and face arrays directly around analytic surfaces, while
 * extrusion and revolution sweep curves into side faces and may then add planar caps. Faces reach
 * their edges by index through OrientedEdge loops, and edges reach their vertices by index, so
 * every builder must keep these arrays and offsets consistent before calling the Brep constructor.
 * The extrusion entry points funnel into ExtrudeCurvesOnPlane and the revolution entry points into
 * RevolveCurvesOnPlane; both use a given cap plane or fit one to the curve. The main builders
 * replace a zero tolerance with 0.001.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    public partial class Brep : Entity, IFace, ICloneable, ISelectableSubItems, IFaceSelectable
    {
        #region Primitives

        #region CreateCone

        /// <summary>
        /// Creates a cone, the base and the top are planar cycles.
        /// </summary>
        /// <param name="baseRadius">Base radius, the circle is on the XY Plane(positive Z).</param>
        /// <param name="topRadius">Top radius, the circle is parallel to the XY Plane at the height of <paramref name="height"/>.</param>
        /// <param name="height">Height, the height between the base and the top of the cone.</param>
        /// <param name="tolerance">Default 0.001.</param>
        /// <returns></returns>
        public static Brep CreateCone(double baseRadius, double topRadius, double height, double tolerance = 0)
        {
            // A zero tolerance means the default was kept, so 0.001 is substituted before it
            // reaches the Brep constructor.
            if (tolerance == 0) tolerance = 0.001;

            // Only the base radius and the height are checked here; a zero top radius is allowed
            // and produces an apex below.
            if (baseRadius < Utility.ZeroTolerance || height < Utility.ZeroTolerance)
                throw (new EyeshotException("A radius or height is too small. The dimensions of the primitive must be bigger than " + Utility.ZeroTolerance));

            // Radii that differ by less than 1e-12 would give a zero slope angle, so the cylinder
            // builder is used instead, with the same tolerance.
            if (Math.Abs(baseRadius-topRadius)<1e-12)
                return CreateCylinder(baseRadius, height, tolerance);

            // Vertex 0 lies on the base circle and vertex 1 on the top circle directly above it.
            // The base circle uses vertex 0, the top circle uses vertex 1, and the seam line joins
            // vertex 0 to vertex 1.
            Point3D[] vertices = new Point3D[] {new Vertex(baseRadius, 0, 0), new Vertex(topRadius, 0, height) };
            Edge[] edges = new Edge[0];
            OrientedEdge[] oEdges;
            Face[] faces = new Face[0];

            Line baseLine = new Line((Point3D)vertices[0].Clone(), (Point3D)vertices[1].Clone());
            Circle be = new Circle(Plane.XY, baseRadius);

            // Both branches bound the base face with the base circle (edge 0) reversed.
            OrientedEdge[] baseOEdges = new OrientedEdge[] {new OrientedEdge(0, false) };
            // alpha is the signed angle of the side measured from the Z axis, negative when the
            // cone narrows upward. Example: base 10, top 5, height 5 gives -atan(5/5) = -π/4; a
            // top wider than the base gives a positive angle.
            double alpha = -Math.Atan((baseRadius - topRadius) / height);
            ConicalSurf conicalSurface = new ConicalSurf(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisX, baseRadius, alpha, 0);
            PlanarSurf basePlane = new PlanarSurf(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisX, 1);

            if (topRadius > 0) // complete cone
            {
                // Edge 0 is the base circle (vertex 0 to itself), edge 1 is the top circle (vertex
                // 1 to itself) and edge 2 is the seam.
                edges = new Edge[3];
                faces = new Face[3];

                // The top circle is made on XY and then lifted to the height, so it passes through
                // vertex 1.
                Circle tc = new Circle(Plane.XY, topRadius);
                tc.Translate(0,0,height);

                edges[0] = new Edge(be, 0, 0);
                edges[1] = new Edge(tc, 1, 1);
                edges[2] = new Edge(baseLine, 0, 1);

                OrientedEdge[] topOEdges = new OrientedEdge[] { new OrientedEdge(1, true) };
                // The side loop runs around the base forward, up the seam, around the top backward
                // and down the seam. The seam therefore appears twice with opposite senses, which
                // closes the unrolled side.
                oEdges = new OrientedEdge[]
			        {
                        new OrientedEdge(0, true),
				        new OrientedEdge(2, true),
                        new OrientedEdge(1, false),
                        new OrientedEdge(2, false)
                    };

                PlanarSurf topPlane = new PlanarSurf(new Point3D(0, 0, height), Vector3D.AxisZ, Vector3D.AxisX, 2);
               
                // The base face passes false for its sense, unlike the top face; both planes use
                // +Z, but they bound the solid from opposite sides.
                faces[0] = new Face(basePlane, new Loop(baseOEdges), false);
                faces[1] = new Face(conicalSurface, new Loop(oEdges));
                faces[2] = new Face(topPlane, new Loop(topOEdges));
            }
            else // cone with closed top
            {
                // A top radius that is not positive collapses the top to vertex 1 as an apex, so
                // there is no top circle and no top face: edge 0 is the base circle and edge 1 is
                // the seam.
                edges = new Edge[2];
                faces = new Face[2];

                edges[0] = new Edge(be, 0, 0);
                edges[1] = new Edge(baseLine, 0, 1);

                // The side loop goes down the seam, around the base and back up the seam; the apex
                // needs no edge of its own.
                oEdges = new OrientedEdge[]
			    {
				    new OrientedEdge(1, false),
				    new OrientedEdge(0, true),
				    new OrientedEdge(1, true)
			    };

                faces[0] = new Face(basePlane, new Loop(baseOEdges), false);
                faces[1] = new Face(conicalSurface, new Loop(oEdges));
            }

            // The null argument leaves out the extra face groups that RevolveCurvesOnPlane
            // supplies in the same position.
            return new Brep(vertices, edges, faces, null, tolerance);
        }
        #endregion

        #region CreateCone

        /// <summary>
        /// Creates a cone, the base and the top are planar cycles.
        /// </summary>
        /// <param name="baseRadius">Base radius, the circle is on the XY Plane(positive Z).</param>
        /// <param name="baseInnerRadius">Base inner radius.</param>
        /// <param name="topRadius">Top radius, the circle is parallel to the XY Plane at the height of <paramref name="height"/>.</param>
        /// <param name="topInnerRadius">Top inner radius, the circle is parallel to the XY Plane at the height of <paramref name="height"/>.</param>
        /// <param name="height">Height, the height between the base and the top of the cone.</param>
        /// <param name="tolerance">Default 0.001.</param>
        /// <param name="distance">Translation from the base center on X.</param>
        /// <returns></returns>
        public static Brep CreateCone(double baseRadius, double baseInnerRadius, double topRadius, double topInnerRadius, double height, double distance = 0, double tolerance = 0)
        {
            if (tolerance == 0) tolerance = 0.001;

            if (baseRadius < Utility.ZeroTolerance || height < Utility.ZeroTolerance)
                throw (new EyeshotException("A radius or height is too small. The dimensions of the primitive must be bigger than " + Utility.ZeroTolerance));

            // deltaRadius is the wall thickness at the base. It equals baseRadius when
            // baseInnerRadius is zero, and the branches below use this to tell solid cones from
            // hollow ones.
            double deltaRadius = baseRadius - baseInnerRadius;
                // The call throws when an inner radius exceeds its outer radius, when a non-zero
                // top has a hole at only one end, or when the base wall is thinner than
                // Utility.ZeroTolerance. Example: base 5 with inner 5 gives delta 0 and throws;
                // base 5, inner 0, top 3, top inner 1 throws because the holes do not match.
                if (topRadius < topInnerRadius || baseRadius < baseInnerRadius ||
                (topRadius != 0 && (baseInnerRadius == 0) != (topInnerRadius == 0)) ||
                deltaRadius < Utility.ZeroTolerance)
                throw (new EyeshotException("One of the radii is not passed correctly"));

            ICurve[] boundaries;
            if (topRadius > 0) // complete hollow cone
            {
                Circle baseCircle = new Circle(Plane.XY, baseRadius);
                Circle topCircle = new Circle(Plane.XY, topRadius);
                // distance shifts the top along X while the base stays centred at the origin, so
                // any non-zero value gives an oblique cone.
                topCircle.Translate(distance, 0, height);

                Surface baseRegion, topRegion;
                // This branch runs when baseInnerRadius is non-zero, and the radius check above
                // then also requires a non-zero top inner radius, so both annular regions can be
                // built.
                if (deltaRadius != baseRadius) // complete cone with inner surface
                {
                    Circle baseInnerCircle = new Circle(Plane.XY, baseInnerRadius);
                    Circle topInnerCircle = new Circle(Plane.XY, topInnerRadius);
                    topInnerCircle.Translate(distance, 0, height);
                    baseRegion = new Region(new List<ICurve>() { baseCircle, baseInnerCircle }).ConvertToSurface();
                    topRegion = new Region(new List<ICurve>() { topCircle, topInnerCircle }).ConvertToSurface();
                }
                else // complete cone
                {
                    baseRegion = new Region(baseCircle).ConvertToSurface();
                    topRegion = new Region(topCircle).ConvertToSurface();
                }

                // Ruled joins the base region to the top region, so no vertex or edge arrays are
                // assembled by hand in this branch.
                return Ruled(baseRegion, topRegion, tolerance);
            }
            else // cone with closed top
            {
                Circle baseCircle = new Circle(Plane.XY, baseRadius);
                // The outer side converges to this apex, which is shifted by distance along X.
                Point3D end = new Point3D(distance, 0, height);

                #region CompleteConeBrep

                if (deltaRadius == baseRadius)
                {
                    boundaries = new Circle[] { baseCircle };
                    // The apex is passed as a Point curve, so BuildRuledTopology rules the base
                    // circle to a single point instead of to a second circle.
                    ICurve[] continuousCurves = new Point[] { new Point(end) };

                    ICurve[][] inners = new ICurve[0][];
                    ICurve[][] continuousCurvesInners = new ICurve[0][];

                    Point3D[] vertices;
                    List<Edge> edges;
                    List<Face> faces;
                    Loop[] loopsBoundaries;
                    Loop[] loopsHoles;
                    BuildRuledTopology(
                    boundaries, inners, continuousCurves, continuousCurvesInners, out vertices, out edges, out faces, out loopsBoundaries, out loopsHoles, new Dictionary<int, int>());

                    //internal bottom
                    var surface = new Region(baseCircle).ConvertToSurface().ToAnalyticSurf();
                    // The bottom face is appended after the ruled faces, using the boundary loops
                    // returned by BuildRuledTopology and sense false, as for the base of the first
                    // CreateCone.
                    faces.Add(new Face(surface, loopsBoundaries, false));

                    return new Brep(vertices, edges.ToArray(), faces.ToArray(), null, tolerance);
                }
                #endregion CompleteConeBrep
                #region CompleteConeWithInnerSurface

                else
                {
                    Circle baseInnerCircle = new Circle(Plane.XY, baseInnerRadius);
                    // The inner circle is reversed so it runs against the outer boundary. It
                    // serves both as the hole of the base region and as the bottom curve of the
                    // inner wall.
                    baseInnerCircle.Reverse();
                    Vector3D innerDir = new Vector3D(baseCircle.Center, end);
                    innerDir.Normalize();
                    // The inner apex is the outer apex moved back toward the base centre by the
                    // wall thickness. Example: distance 0, height 10, base radius 5, inner radius
                    // 3 give innerDir (0,0,1), delta 2 and an inner apex at (0,0,8).
                    Point3D endInner = new Point3D(distance - innerDir.X * deltaRadius, 0, height - innerDir.Z * deltaRadius);

                    boundaries = new Circle[] { baseCircle };
                    ICurve[] continuousCurves = new Point[] { new Point(end) };

                    // There is one inner group, holding the reversed inner circle. It is ruled to
                    // the inner apex held at the same index of continuousCurvesInners.
                    ICurve[][] inners = new ICurve[1][] { new ICurve[] { baseInnerCircle } };
                    ICurve[][] continuousCurvesInners = new ICurve[1][] { new ICurve[] { new Point(endInner) } };

                    Point3D[] vertices;
                    List<Edge> edges;
                    List<Face> faces;
                    Loop[] loopsBoundaries;
                    Loop[] loopsHoles;
                    BuildRuledTopology(
                    boundaries, inners, continuousCurves, continuousCurvesInners, out vertices, out edges, out faces, out loopsBoundaries, out loopsHoles, new Dictionary<int, int>());

                    //internal bottom
                    var surface = new Region(new List<ICurve>(){baseCircle, baseInnerCircle}).ConvertToSurface().ToAnalyticSurf();
                    faces.Add(new Face(surface, loopsBoundaries, false));

                    return new Brep(vertices, edges.ToArray(), faces.ToArray(), null, tolerance);
                }
                #endregion CompleteConeWithInnerSurface
            }
        }
        #endregion

        #region CreateSphere
        /// <summary>
        /// Creates a sphere.
        /// </summary>
        /// <param name="radius">Sphere radius</param>
        /// <param name="tolerance">Default 0.001.</param>
        /// <returns>The Brep sphere.</returns>
        public static Brep CreateSphere(double radius, double tolerance = 0)
        {
            if (tolerance == 0) tolerance = 0.001;

            if (radius < Utility.ZeroTolerance)
                throw (new EyeshotException("A radius or height is too small. The dimensions of the primitive must be bigger than " + Utility.ZeroTolerance));

            // Vertex 0 is the south pole and vertex 1 the north pole.
            Point3D[] vertices = new Point3D[] { new Vertex(0, 0, -radius), new Vertex(0, 0, radius) };

            Edge[] edges = new Edge[1];
            OrientedEdge[] oEdges;
            Face[] faces;

            // The arc plane has world X as its X axis and world Z as its Y axis. Sweeping from
            // 1.5π to 2.5π traces (0,0,-r), then (r,0,0), then (0,0,r), so the half meridian joins
            // the two poles.
            Arc beh = new Arc(new Plane(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisZ), Point3D.Origin, radius, Math.PI * 1.5, Math.PI * 2.5);
            edges[0] = new Edge(beh, 0, 1);

            // The single loop crosses the meridian forward and then backward, so one face bounded
            // only by its seam covers the whole sphere.
            oEdges = new OrientedEdge[]
			{
                new OrientedEdge(0, true),
				new OrientedEdge(0, false)
            };

            SphericalSurf sphericalSurface = new SphericalSurf(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisX, radius, 0);
            faces = new Face[1];
            // TextureOffsetV is -πr/2, half the meridian length πr; for example, r = 2 gives -π.
            faces[0] = new Face(sphericalSurface, new Loop(oEdges)) { TextureOffsetV = (float)(-radius/2.0 * Math.PI) };

            return new Brep(vertices, edges, faces, null, tolerance);
        }
        #endregion

        #region CreateToroid

        /// <summary>
        /// Creates a toroid.
        /// </summary>
        /// <param name="majorRadius">Distance from the center of the hole to the center of the tube.</param>
        /// <param name="minorRadius">Radius of the tube.</param>
        /// <param name="tolerance">Default 0.001.</param>
        /// <returns>The Brep toroid.</returns>
        public static Brep CreateTorus(double majorRadius, double minorRadius, double tolerance = 0)
        {
            if (tolerance == 0) tolerance = 0.001;

            if (majorRadius < Utility.ZeroTolerance || minorRadius < Utility.ZeroTolerance)
                throw (new EyeshotException("A radius or height is too small. The dimensions of the primitive must be bigger than " + Utility.ZeroTolerance));

            // The only vertex is the outermost point on the X axis, which lies on both the outer
            // equator and the tube section used below.
            Point3D[] vertices = new Point3D[] { new Vertex(majorRadius + minorRadius, 0, 0) };

            Edge[] edges = new Edge[2];
            OrientedEdge[] oEdges;
            Face[] faces;

            // Edge 0 is the outer equator of radius majorRadius + minorRadius on XY. Edge 1 is a
            // tube section in the XZ plane centred at (majorRadius,0,0). Example: R 10 and r 2
            // give an equator of radius 12 and a section circle through (12,0,0). Both edges start
            // and end at vertex 0.
            Circle bm = new Circle(Plane.XY, majorRadius + minorRadius);
            edges[0] = new Edge(bm, 0, 0);
            Circle bp = new Circle(new Plane(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisZ), new Point3D(majorRadius, 0, 0), minorRadius);
            edges[1] = new Edge(bp, 0, 0);

            // The loop crosses both seams forward and then both backward, forming the square
            // boundary of a surface that wraps in two directions, so one face covers the torus.
            oEdges = new OrientedEdge[]
			{
				new OrientedEdge(0, true), new OrientedEdge(1, true),
				new OrientedEdge(0, false), new OrientedEdge(1, false)
			};

            ToroidalSurf toroidalSurface = new ToroidalSurf(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisX, majorRadius, minorRadius, 0);
            faces = new Face[1];
            faces[0] = new Face(toroidalSurface, new Loop(oEdges));

            return new Brep(vertices, edges, faces, null, tolerance);
        }
        #endregion
        #endregion Primitives


        #region Extrusion

        /// <summary>
        /// Splits the region into its outer contour and its holes. It forwards true in the
        /// variableOffset position, so the cap branch runs, and passes a clone of the region plane
        /// so the caps follow the region plane instead of a fitted one.
        /// </summary>
        internal static Brep ExtrudeRegion(Region region, Vector3D direction, bool closeVolume, bool variableOffset, double tolerance)
        {
            ICurve outer;
            IList<ICurve> inners;
            region.Compact(out outer, out inners);
            return ExtrudeCurvesOnPlane(outer,inners,direction, closeVolume,true, (Plane)region.Plane.Clone(), tolerance);
        }

        /// <summary>
        /// Creates an extruded brep
        /// </summary>
        /// <remarks>
        /// The intersection between the curve and its normal projection must be empty.
        /// No redundant control is made.
        /// </remarks>
        internal static Brep ExtrudeCurves(ICurve curve, IList<ICurve> inners, Vector3D direction, bool closeVolume, bool variableOffset, double tolerance)
        {
            // A null plane makes ExtrudeCurvesOnPlane fit a plane to the outer curve when caps are
            // built.
            return ExtrudeCurvesOnPlane(curve, inners, direction, closeVolume, variableOffset, null, tolerance);
        }

        internal static Brep ExtrudeCurvesOnPlane(ICurve curve, IList<ICurve> inners, Vector3D direction, bool closeVolume, bool variableOffset, Plane curvePlane, double tolerance)
        {
            if (tolerance == 0) tolerance = 0.001;
		
		    // The outer curve is element 0 of curveList and the inner curves follow in their given
		    // order; loopsOuter and loopsInner use the same indexing.
		    var curveCopy = (Entity)curve.Clone();
		    var curveList = new List<ICurve>() {(ICurve)curveCopy};
		    if (inners != null)
            {
                for (int i = 0; i < inners.Count; i++)
                {
                    var innerCopy = (Entity) inners[i].Clone();
                    curveList.Add((ICurve)innerCopy);
                }
		    }

		    // indiciSize only sizes the lists. Example: a rectangle of four lines with
		    // variableOffset true gives 4*2 = 8, so the capacities are 8 vertices, 12 edges and 4
		    // faces, which matches a box before its caps.
		    int indiciSize = (curveList[0].GetIndividualCurves().Length + (!variableOffset ? 1 : 0)) * 2;
            var vertices = new List<Point3D>(indiciSize);
            var edges = new List<Edge>(indiciSize*3/2);
            var facesList = new List<Face>(indiciSize/2);
		    var loopsInner = new Loop[curveList.Count];
		    var loopsOuter = new Loop[curveList.Count];

            for (int k = 0; k < curveList.Count; k++)
            {
                Point3D[] ver;
                Edge[] eds;
                Face[] fcs;
                // The current vertex and edge counts are passed as offsets, so the indices in each
                // contour's edges and loops point into the combined lists. Each contour also
                // returns its two end loops, which later bound the caps.
                BuildExtrudedSurfaces(curveList[k], direction, vertices.Count, edges.Count, closeVolume, out ver, out eds, out fcs, out loopsOuter[k], out loopsInner[k]);

                vertices.AddRange(ver);
                edges.AddRange(eds);
                facesList.AddRange(fcs);
            }
	
		    // create the last closing face at the end of the extrude operation
		    if (variableOffset)
		    {
		        // The tolerance for fitting a plane scales with the curve: its bounding-box
		        // diagonal times tolerance.
		        double diagonal = Surface.GetBoundingBoxSize(new ICurve[] { (ICurve)curveCopy }).Diagonal*tolerance;
                if (curvePlane == null) ((ICurve)curveCopy).IsPlanar(diagonal, out curvePlane);
		        // The top cap origin is the first vertex moved by the extrusion vector; both caps
		        // take their Z and X axes from the curve plane.
		        var vertex = (Point3D)vertices[0].Clone();
		        vertex.TransformBy(new Translation(direction));
                PlanarSurf botPlane = new PlanarSurf((Point3D)vertices[0].Clone(), (Vector3D)curvePlane.AxisZ.Clone(), (Vector3D)curvePlane.AxisX.Clone(), facesList.Count);
                PlanarSurf topPlane = new PlanarSurf(vertex, (Vector3D)curvePlane.AxisZ.Clone(), (Vector3D)curvePlane.AxisX.Clone(), facesList.Count + 1);
			    // The caps are appended after all side faces, and closeVolume is passed through to
			    // AddPlanarCapFaces.
			    AddPlanarCapFaces(facesList,botPlane,topPlane,loopsOuter,loopsInner, closeVolume);
		    }
		
            return new Brep(vertices.ToArray(), edges.ToArray(), facesList.ToArray(), null, tolerance);
        }

        /// <summary>
        /// Extrudes a revolved cycle to create a brep.
        /// </summary>
        /// <param name="regionToRevolve"></param>
        /// <param name="revInterval">The interval on which the cycle is revolved.</param>
        /// <param name="revAxis">The direction of the revolve axis.</param>
        /// <param name="revCenter">The center of the revolution.</param>
        /// <param name="tolerance"></param>
        /// <returns>The brep solid</returns>
        /// <remarks>
        /// The intersection between the curve and its normal projection must be empty.
        /// No redundant control is made.
        /// </remarks>
        internal static Brep Revolve(Region regionToRevolve, Interval revInterval, Vector3D revAxis, Point3D revCenter, double tolerance)
        {
            // Converts the interval into a start angle and a signed sweep length.
            return Revolve(regionToRevolve, revInterval.Low, revInterval.Length, revAxis, revCenter, tolerance);
        }

        internal static Brep RevolveCurves(ICurve curve, IList<ICurve> inners, Interval revInterval, Vector3D revAxis, Point3D revCenter, bool flip, double tolerance)
        {
            // Converts the interval the same way; flip is forwarded in the closeVolume position.
            return RevolveCurves(curve, inners, revInterval.Low, revInterval.Length, revAxis, revCenter, flip, tolerance);
        }

        internal static Brep Revolve(Region regionToRevolve, double revStart, double revAngle, Vector3D revAxis, Point3D revCenter, double tolerance)
        {
            if (tolerance == 0) tolerance = 0.001;

            // Contour 0 becomes the curve to revolve and contours 1 onward become inners, each
            // taken through Clone before the reversals below.
            ICurve curveToRevolve = regionToRevolve.ContourList[0].Clone() as ICurve;
            IList<ICurve> inners = null;

            if (regionToRevolve.ContourList.Count > 1)
            {
                inners = new List<ICurve>();

                for (int i = 1; i < regionToRevolve.ContourList.Count; i++)
                {
                    inners.Add(regionToRevolve.ContourList[i].Clone() as ICurve);
                }
            }

            // The axis copy is negated for a negative sweep only for the winding test, so winding
            // is judged in the real turning direction; the original revAxis is still passed on.
            var axis = (Vector3D)revAxis.Clone();
            if (revAngle < 0)
                axis.Negate();
            var curveIsClockwise = Utility.IsClockwise(regionToRevolve.ContourList[0],regionToRevolve.Plane.AxisZ,axis,revCenter);

            var plane = (Plane)regionToRevolve.Plane.Clone();
            // A clockwise outer contour causes all contours to be reversed and the plane copy to
            // be flipped. The curves then reach RevolveCurvesOnPlane with one winding relative to
            // the sweep, and the cap plane agrees with them.
            if (curveIsClockwise)
            {
                curveToRevolve.Reverse();
                for (int i = 0; (inners != null) && i < inners.Count; i++)
                {
                    inners[i].Reverse();
                }

                plane.Flip();
            }

            // A region revolve always asks for caps by passing closeVolume as true.
            return RevolveCurvesOnPlane(curveToRevolve, inners, revStart, revAngle, revAxis, revCenter, true, plane, tolerance);
        }

        internal static Brep RevolveCurves(ICurve curve, IList<ICurve> inners, double revStart, double revAngle, Vector3D revAxis, Point3D revCenter, bool closeVolume, double tolerance)
        {
            // A null plane makes RevolveCurvesOnPlane fit one to the rotated curve if caps are
            // needed.
            return RevolveCurvesOnPlane(curve, inners, revStart, revAngle, revAxis, revCenter, closeVolume, null, tolerance);
        }

        internal static Brep RevolveCurvesOnPlane(ICurve curve, IList<ICurve> inners, double revStart, double revAngle, Vector3D revAxis, Point3D revCenter, bool closeVolume, Plane curvePlane, double tolerance)
        {
            if (tolerance == 0) tolerance = 0.001;

            // A sweep that is a whole multiple of 2π, within AngleTol times tolerance, counts as
            // complete, such as 2π or -4π. A zero angle also passes this test, while π does not.
            bool completeRevolution = (Math.Abs(revAngle % (Math.PI * 2)) < Utility.AngleTol*tolerance);

            double revEnd = revAngle;

            var revAxisV = (Vector3D)revAxis.Clone();
            revAxisV.Normalize();

	        //modifico l'asse dello start angle in modo da non avere angoli negativi
	        //ma intervalli di ampiezze negativa
            revStart = Utility.FixRevAngle(revStart, revAngle).t0;
            // From here revEnd holds the unsigned sweep; its sign survives only in revAngle, which
            // later decides face and loop senses.
            revEnd = Math.Abs(revAngle);	

            ICurve[][] inners2D = new ICurve[1+(inners!=null ? inners.Count : 0)][];

            Entity translAndRotatedCurve = (Entity) curve.Clone();
            // The profile is first turned to the start angle, so every sector and the first cap
            // begin at revStart.
            translAndRotatedCurve.Rotate(revStart, revAxis, revCenter);

            ICurve[] discretizedCurve;
            // The profile is replaced by chord-height segments, and each segment later becomes one
            // revolution sector.
            Utility.DiscretizeByChordHeight((ICurve)translAndRotatedCurve, tolerance, false, out discretizedCurve, false);
            var discretizedCurveList = discretizedCurve.ToList();

            var vertices = new List<Point3D>(discretizedCurve.Length * 2);
            bool oneRemainingLine = false;
            // Segments lying on the axis are removed only for complete or uncapped revolutions; a
            // capped partial sweep keeps them. vertices is filled only inside this call, for its
            // bounding box.
            if (completeRevolution || !closeVolume)
                oneRemainingLine = RemoveSeamLines(curve, revCenter, tolerance, discretizedCurve, vertices, revAxisV, discretizedCurveList);

            inners2D[0] = discretizedCurveList.ToArray();
            // tot counts the segments of all contours and is used only to size the lists.
            int tot = discretizedCurveList.Count;

	        if ((inners != null) && inners.Count> 0)
	        {
                for (int j = 0; j < inners.Count; j++)
                {
                    Entity innTrRo = (Entity) inners[j].Clone();
                    innTrRo.Rotate(revStart, revAxis, revCenter);

                    ICurve[] cs;
                    Utility.DiscretizeByChordHeight((ICurve)innTrRo, tolerance, false, out cs, false);
                    inners2D[j + 1] = cs;
                    tot += cs.Length;
                }
	        }

            var vertices3D = new List<Point3D>(tot*2);
            var edges = new List<Edge>(tot*3);
            var facesList = new List<Face>(tot);
            var faces = new List<Face[]>(); // only used in case of complete revolution

            var loopsOuter = new Loop[inners2D.Length];
            var loopsInner = new Loop[inners2D.Length];

            for (int k = 0; k < inners2D.Length; k++)
            {
                var tmpFaces = new List<Face>(tot);
                // These offsets keep each contour's vertex and edge indices pointing into the
                // shared lists.
                int startIndexV = vertices3D.Count;
                int startIndexE = edges.Count;

                bool curveIsClosed;
                // A profile that lost an axis segment is treated as open even if the original
                // curve was closed, because its chain now ends on the axis.
                if (k == 0)
                    curveIsClosed = (!oneRemainingLine) && curve.IsClosed;
                else
                    curveIsClosed = inners[k - 1].IsClosed;

                var boEdgesLoop = new OrientedEdge[inners2D[k].Length];
                var boEdgesLoopInners = new OrientedEdge[inners2D[k].Length];

                // Each segment i is swept by revEnd, adding its faces and filling slot i of
                // boEdgesLoop and boEdgesLoopInners.
                for (int i = 0; i < inners2D[k].Length; i++)
                    AddRevolutionSector(inners2D[k][i], curveIsClosed, i, inners2D[k].Length, revEnd, revAxisV, revCenter, startIndexV, startIndexE,
                        ref vertices3D, ref edges, ref tmpFaces, ref boEdgesLoop, ref boEdgesLoopInners);

                // If direction of revolution is set to inverse direction, inverting directions to the lines
                if (revAngle < 0)
                {
                    for (int i = 0; i < tmpFaces.Count; i++)
                    {
                        tmpFaces[i].Sense = !tmpFaces[i].Sense;
                        foreach (Loop l in tmpFaces[i].Loops)
                            l.Sense = !l.Sense;
                    }
                }

                // The following if statement determines whether to create a solid (single-level list)
                // from the current operation or another brep.

                if (completeRevolution && k > 0)
                {
                    // With a complete revolution, each inner contour's faces form a separate group
                    // passed as the fourth Brep argument, while the outer contour's faces stay in
                    // facesList.
                    faces.Add(tmpFaces.ToArray());
                }
                else
                {
                    facesList.AddRange(tmpFaces);
                }

                // The loop senses follow the sweep sign, so the end loops agree with the faces
                // flipped above.
                if (revAngle < 0)
                {
                    loopsOuter[k] = new Loop(boEdgesLoop.ToArray(), false);
                    loopsInner[k] = new Loop(boEdgesLoopInners.ToArray());
                }
                else
                {
                    loopsOuter[k] = new Loop(boEdgesLoop.ToArray());
                    loopsInner[k] = new Loop(boEdgesLoopInners.ToArray(), false);
                }
            }


            if(closeVolume && !completeRevolution)
            {
                // create the last closing face at the end of the extrude operation
                double diagonal = Surface.GetBoundingBoxSize(new ICurve[] { (ICurve)translAndRotatedCurve }).Diagonal * tolerance;
                // A supplied plane is rotated in place to the start angle; a fitted plane already
                // comes from the rotated curve.
                if (curvePlane == null) ((ICurve)translAndRotatedCurve).IsPlanar(diagonal, out curvePlane);
                else curvePlane.Rotate(revStart, revAxis, revCenter);

                // The curve and a copy of the plane are turned by the unsigned sweep to the end
                // position, where the second cap goes.
                translAndRotatedCurve.Rotate(revEnd, revAxis, revCenter);

                Plane curvePlane2 = (Plane) curvePlane.Clone();
                curvePlane2.Rotate(revEnd, revAxis, revCenter);

                // The first cap is anchored at the first vertex in vertices3D and the second at
                // the rotated curve's start point; revAngle >= 0 is passed to AddPlanarCapFaces to
                // set cap orientation.
                PlanarSurf botPlane = new PlanarSurf((Point3D)vertices3D[0].Clone(), (Vector3D)curvePlane.AxisZ.Clone(), (Vector3D)curvePlane.AxisX.Clone(), facesList.Count);
                PlanarSurf topPlane = new PlanarSurf(((ICurve)translAndRotatedCurve).StartPoint, (Vector3D)curvePlane2.AxisZ.Clone(), (Vector3D)curvePlane2.AxisX.Clone(), facesList.Count + 1);
                AddPlanarCapFaces(facesList, botPlane, topPlane, loopsOuter, loopsInner, revAngle >= 0);
            }

            return new Brep(vertices3D.ToArray(), edges.ToArray(), facesList.ToArray(), faces.ToArray(), tolerance);
        }

        /// <summary>
        /// Removes discretized lines whose two ends both lie on the revolution axis and returns
        /// whether any were removed. Along the way it gathers bounding-box points of every segment
        /// into vertices. For a closed curve it then re-sorts the remaining segments.
        /// </summary>
        private static bool RemoveSeamLines(ICurve curve, Point3D revCenter, double tolerance, ICurve[] discretizedCurve, List<Point3D> vertices, Vector3D revAxisV, List<ICurve> discretizedCurveList)
        {
            int linesOnRevoluteAxis = 0;
            for (var i = 0; i < discretizedCurve.Length; i++)
            {
                var segment = discretizedCurve[i];

                // These points feed the reorder distance computed after the loop.
                vertices.AddRange(((Entity) segment).EstimateBoundingBox(null, null));

                if (UtilityEx.IsLine(segment))
                {
                    // Projecting both ends onto the axis line and comparing them with the
                    // originals tests whether the whole line lies on the axis.
                    var p1 = segment.StartPoint.ProjectTo(new Segment3D(revCenter, revCenter + revAxisV));
                    var p2 = segment.EndPoint.ProjectTo(new Segment3D(revCenter, revCenter + revAxisV));

                    if (p1.Equals(segment.StartPoint) && p2.Equals(segment.EndPoint))
                    {
                        discretizedCurveList.Remove(segment);
                        linesOnRevoluteAxis += 1;
                    }

                    // A second line on the axis throws immediately, so at most one line is ever
                    // removed.
                    if (linesOnRevoluteAxis > 1)
                        throw (new EyeshotException("Extruding one line parallel to revolution axis is supported."));
                }
            }


            Utility.ComputeBoundingBox(vertices, out var min, out var max);
            // The reorder distance is the bounding-box diagonal times AngleTol times tolerance.
            double distance = new Size3D(min, max).Diagonal * Utility.AngleTol * tolerance;

            // Removing a line from a closed profile leaves an open chain whose list may start in
            // the middle, so SortAndOrient rearranges the remaining segments within that distance.
            if (curve.IsClosed && linesOnRevoluteAxis > 0)
            {
                UtilityEx.SortAndOrient(discretizedCurveList, distance);
            }

            return (linesOnRevoluteAxis > 0);
        }
        #endregion Extrusion
    }
}
