using System;
using System.Collections.Generic;
using devDept.Geometry;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using System.Linq;
using System.Runtime.Serialization;
using devDept.Serialization;


namespace devDept.Eyeshot
{
    /// <summary>A pattern line used to build pattern hatches</summary>
    [Serializable]
    public class HatchPatternLine
    {
        private readonly float length;

        /// <summary>Constructor for pattern hatch line</summary>
        /// <param name="angle">Angle of the line in radians</param>
        /// <param name="origin">
        /// This specifies a point through which the line passes and can be thought as the base
        /// point for the line placement as determined by spacing, and applied repeatedly until the area of the
        /// hatch is filled. This point will generally not be coincident with the line, as long as non-zero
        /// values are provided for the spacing, as the line will be moved perpendicular some distance in each direction in
        /// order to fill a region of the hatch boundary.
        /// </param>
        /// <param name="deltaX">
        /// The X component of the shift to apply in order to generate the next line for a multi-segment
        /// dash-dot line pattern. This would be the line s ength measured along the direction of the line and the
        /// (prior) dash shift.
        /// </param>
        /// <param name="deltaY">
        /// Offset in the given direction to apply in order to generate the next line in
        /// parallel.
        /// </param>
        /// <param name="pattern">
        /// Pattern of successive pen-down and pen-up segments. The pattern must
        /// contains positive values for the pen-down (dash) segments, negative values for the pen-up (space) segments,
        /// and zero for dots.
        /// </param>
        public HatchPatternLine(double angle, Point2D origin, double deltaX, double deltaY, float[] pattern)
        {
            Angle = angle;
            Origin = origin;
            DeltaX = deltaX;
            DeltaY = deltaY;

            // The total pattern length is computed here once and reused by copies and
            // serialization rather than recomputed.
            LinePattern.CheckPattern(pattern, true, out length);
            Pattern = pattern;
        }


        /// <summary>Copy constructor</summary>
        protected HatchPatternLine(HatchPatternLine another)
        {
            Angle = another.Angle;
            Origin = (Point2D) another.Origin.Clone();
            DeltaX = another.DeltaX;
            DeltaY = another.DeltaY;

            if (another.Pattern != null)
            {
                Pattern = new float[another.Pattern.Length];
                Array.Copy(another.Pattern, Pattern, another.Pattern.Length);
            }

            // The stored length is copied rather than recomputed from the copied pattern, so a
            // copy keeps whatever length the source held.
            length = another.GetLineLength();
        }


        /// <summary>Special constructor for binary deserialization.</summary>
        protected internal HatchPatternLine(HatchPatternLineSurrogate surrogate) : this(surrogate.Angle, surrogate.Origin, surrogate.DeltaX, surrogate.DeltaY,surrogate.Pattern) {}


        /// <summary>Special constructor for binary deserialization.</summary>
        protected HatchPatternLine(SerializationInfo info, StreamingContext context)
        {
            Angle = info.GetDouble("ang");
            Origin = (Point2D) info.GetValue("orig", typeof(Point2D));
            DeltaX = info.GetDouble("dx");
            DeltaY = info.GetDouble("dy");
            Pattern = (float[]) info.GetValue("pat", typeof(float[]));
            // The length is read back from the stream instead of being recomputed from the
            // pattern, so it must stay consistent with the stored pattern.
            length = (float) info.GetValue("len", typeof(float));
        }

        #region Neutral Properties
        /// <summary>Angle of the line in radians</summary>
        public double Angle { get; }


        /// <summary>
        /// This specifies a point through which the line passes and can be thought as the base point for the line
        /// placement as determined by spacing, and applied repeatedly until the area of the hatch is filled. This
        /// point will generally not be coincident with the line, as long as non-zero values are provided for the
        /// spacing, as the line will be moved perpendicular some distance in each direction in order to fill a region
        /// of the hatch boundary.
        /// </summary>
        public Point2D Origin { get; }


        /// <summary>
        /// The X component of the shift to apply in order to generate the next line for a multi-segment dash-dot line
        /// pattern. This would be the line length measured along the direction of the line and the (prior) dash shift.
        /// </summary>
        public double DeltaX { get; }


        /// <summary>Offset in the given direction to apply in order to generate the next line in parallel.</summary>
        public double DeltaY { get; }


        /// <summary>
        /// Pattern of successive pen-down and pen-up segments. The pattern must contains positive values for the
        /// pen-down (dash) segments, negative values for the pen-up (space) segments, and zero for dots.
        /// </summary>
        public float[] Pattern { get; }

        #endregion


        private float GetLineLength()
        {
            return length;
        }


        #region Methods for serialization

        /// <summary>Returns a surrogate serialization class.</summary>
        /// <returns>Surrogate serialization class.</returns>
        public virtual HatchPatternLineSurrogate ConvertToSurrogate()
        {
            return new HatchPatternLineSurrogate(this);
        }


        /// <summary>Populates a System.Runtime.Serialization.SerializationInfo with the data needed to serialize the target object.</summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo to populate with data.</param>
        /// <param name="context">The destination (see System.Runtime.Serialization.StreamingContext) for this serialization.</param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ang", Angle);
            info.AddValue("orig", Origin);
            info.AddValue("dx", DeltaX);
            info.AddValue("dy", DeltaY);
            info.AddValue("pat", Pattern);
            // Stored under "len" so the deserialization constructor can restore it without
            // validating the pattern again.
            info.AddValue("len", GetLineLength());
        }

        #endregion

        /// <summary>
        /// This method projects a hatch internal line along its axis; each pen-down (dash) segment in the pattern (and
        /// hence in the line), when extruded perpendicularly, forms a rectangle, using the pen-down/pen-up lengths in
        /// the pattern as its x. This called method determines where these segments in the line overlap the hatch
        /// polygons and wrote this segments lines overlapped only.
        /// </summary>
        /// <param name="h">Hatch entity to be tessellated.</param>
        /// <param name="cp">Cutting plane defining hatch used to move generated 2D segments back to 3D space.</param>
        /// <param name="regions">Polygon regions defining hatch.</param>
        /// <param name="boxMin">Lower corner of the rectangular area to be filled.</param>
        /// <param name="boxMax">Upper corner of the rectangular area to be filled.</param>
        /// <param name="maxPointsToGenerate">Maximum number of points that will be generated from this line.</param>
        /// <param name="line3DList">Resulting Segment3D connected by points list.</param>
        /// <param name="pointsList">Resulting Points list.</param>
        /// <returns>True if segments list were correctly generated, false if maxPointsToGenerate is achieved.</returns>
        internal bool TryBuildHatchPoints(Entities.Hatch h, Plane cp, Polygon2D[] regions, Point2D boxMin, Point2D boxMax, 
            int maxPointsToGenerate, out List<Point3D> line3DList, out List<Point3D> pointsList)
        {
            line3DList = pointsList = null;
          
            List<Segment3D> hatch2DLinesList = new List<Segment3D>();

            // A zero spacing would never advance to the next parallel line and would divide by
            // zero when counting line steps.
            if (DeltaY == 0) return false;

            Vector2D originalLineDirection = new Vector2D(Math.Cos(Angle), Math.Sin(Angle));
            Vector2D originalLineNormal = new Vector2D(-Math.Sin(Angle), Math.Cos(Angle));

            Point3D oldOrigin = new Point3D(h.PatternOrigin.X,h.PatternOrigin.Y);
                    
            Rotation rot = new Rotation(h.PatternAngle,Vector3D.AxisZ,oldOrigin);
            // User-defined patterns ignore the hatch scale and always use 1.
            float scale = h.IsUserDefinedPattern ? 1 : h.PatternScale;
            
            Scaling scaling = new Scaling(oldOrigin, scale);

            originalLineDirection.TransformBy(rot);
            originalLineNormal.TransformBy(rot);

            // The pattern origin is offset by the hatch origin before rotating about that same
            // hatch origin, so the rotation and scaling keep the hatch origin fixed.
            Point2D origin2D = Origin + h.PatternOrigin;
            origin2D.TransformBy(rot);
            origin2D.TransformBy(scaling);

            double hatchAngle = originalLineDirection.Angle; // in radians

            // The angle is brought into the range 0 to 2π before choosing which box edges to
            // sweep.
            if (hatchAngle < 0)
                hatchAngle += 2 * Math.PI;

            List<Tuple<Segment2D, Point2D>> initialLinesList;

            if (!ComputeInitialLines(boxMin: boxMin,
                    boxMax: boxMax,
                    angle: hatchAngle,
                    origin: origin2D,
                    lineDirection: originalLineDirection,
                    lineNormal: originalLineNormal,
                    lineScale: scale,
                    maxPointsToGenerate: maxPointsToGenerate,
                    out initialLinesList))
                return false;
            
            foreach ((Segment2D segment2D, Point2D point2D) in initialLinesList)
            {
                // Recover initial segments
                var originalSegmentLine2D = segment2D;

                // Recover the initial point of the current segment
                var originPoint2D = point2D;
      
                if (!TessellateSegment(originalSegmentLine2D, regions, scale, originPoint2D, originalLineDirection,
                                        maxPointsToGenerate: maxPointsToGenerate - hatch2DLinesList.Count,
                                        out List<Segment3D> hatch3DLinesList))
                {
                    return false;
                }
           
                hatch2DLinesList.AddRange(hatch3DLinesList);
            }

            pointsList = new List<Point3D>(hatch2DLinesList.Count);

            // Line points are added in pairs, P0 then P1, one pair per dash.
            line3DList = new List<Point3D>();

            foreach (Segment3D line2DSegment in hatch2DLinesList)
            {
                // Zero-length segments are dots from zero entries in the pattern; they are emitted
                // as tangent points carrying the line direction instead of as degenerate line
                // pairs.
                if (line2DSegment.LengthSquared > 0)
                {
                    line3DList.Add(cp.PointAt((Point2D) line2DSegment.P0));
                    line3DList.Add(cp.PointAt((Point2D) line2DSegment.P1));
                    continue;
                }

                // Points belonging to a Segment that are coincident
                // can't be defined as 3D-Points => (as in the 2D case) we will define them as 3D-Points-Tangent
                Point3D point3Dtangent = cp.PointAt((Point2D) line2DSegment.P0);
                pointsList.Add(new PointTangent(point3Dtangent.X, point3Dtangent.Y, point3Dtangent.Z, originalLineDirection.X, originalLineDirection.Y, 0));
            }

            return true;
        }

        /// <summary>
        /// Creates a set of lines passing through a specified orientation and position of the first segment.
        /// </summary>
        /// <param name="boxMin">Lower corner of the rectangular border surrounding the hatch lines.</param>
        /// <param name="boxMax">Upper corner of the rectangular border surrounding the hatch lines.</param>
        /// <param name="angle">The slope angle of the line segments (in radians)</param>
        /// <param name="origin">The point of origin for the first line of segments.</param>
        /// <param name="lineDirection">The unit vector  representing the direction of the line segment.</param>
        /// <param name="lineNormal">The normal to the unit vector direction.</param>
        /// <param name="lineScale">The scale.</param>
        /// <param name="maxPointsToGenerate">Maximum number of points that will be generated from this line.</param>
        /// <param name="initialLinesList">The set of line segments projected from the top to the bottom.</param>
        /// <returns>True if line segments were correctly generated, false if maxPointsToGenerate is achieved.</returns>
        private bool ComputeInitialLines(Point2D boxMin,
                                    Point2D boxMax,
                                    double angle,
                                    Point2D origin,
                                    Vector2D lineDirection,
                                    Vector2D lineNormal,
                                    double lineScale,
                                    int maxPointsToGenerate,
                                    out List<Tuple<Segment2D, Point2D>> initialLinesList)
        {
            initialLinesList = new List<Tuple<Segment2D, Point2D>>();

            Segment2D topLineFromHatch, bottomLineFromHatch; // Lines defining the border

            double cosQuarterPI = Math.Sqrt(0.5);
            Segment2D topLineToIntersectionPoint;
            Segment2D bottomLineToIntersectionPoint;

            // For lines closer to vertical than 45 degrees the horizontal box edges are swept;
            // otherwise the vertical edges are, so successive lines always cross the chosen edge
            // at a usable angle.
            if ((Math.Cos(angle) >= -cosQuarterPI) && (Math.Cos(angle) <= cosQuarterPI ))
            {
                topLineFromHatch = new Segment2D(boxMin.X, boxMin.Y, boxMax.X, boxMin.Y);   // Top
                bottomLineFromHatch = new Segment2D(boxMin.X, boxMax.Y, boxMax.X, boxMax.Y); // Bottom
            }
            else
            {
                topLineFromHatch = new Segment2D(boxMin.X, boxMin.Y, boxMin.X, boxMax.Y); // Left
                bottomLineFromHatch = new Segment2D(boxMax.X, boxMin.Y, boxMax.X, boxMax.Y); // Right
            }

            // Get the top part of the border
            if (Math.Tan(angle) >= 0)
            {
                topLineToIntersectionPoint = new Segment2D(bottomLineFromHatch.P0, bottomLineFromHatch.P0 + lineDirection);
                Segment2D.IntersectionLine(topLineFromHatch, topLineToIntersectionPoint, out Point2D topStart);
                topLineFromHatch.P0 = topStart;
            }
            else
            {
                bottomLineToIntersectionPoint = new Segment2D(bottomLineFromHatch.P1, bottomLineFromHatch.P1 + lineDirection);
                Segment2D.IntersectionLine(topLineFromHatch, bottomLineToIntersectionPoint, out Point2D topEnd);
                topLineFromHatch.P1 = topEnd;
            }
            
            // Get vector to move by
            Vector2D moveTo = DeltaY * lineNormal;

            // If the line pattern is null or empty then move by no distance in the x-space
            Vector2D moveBy = Pattern == null || Pattern.Length == 0 ? new Vector2D(0, 0) : DeltaX > GetLineLength() ? DeltaX % GetLineLength() * lineDirection : DeltaX * lineDirection;
            
            moveTo *= lineScale;
            moveBy *= lineScale;

            Segment2D topLineToIntersectionPointHatch = new Segment2D(topLineFromHatch.P0, topLineFromHatch.P0 + lineDirection);
            
            Vector2D vect12 = new Vector2D(origin, origin.ProjectTo(topLineToIntersectionPointHatch));
            // Number of whole line spacings between the origin and the line through the start of
            // the border edge; the origin is jumped by that many steps so the sweep starts near
            // the box instead of iterating from a distant origin.
            double numOfMoves = Math.Truncate(vect12.Length / (DeltaY * lineScale));
            
            vect12.Normalize();

            // Move initial line by the specified distances
            if (Vector2D.AreOpposite(lineNormal, vect12))
            {
                moveTo.Negate();
                moveBy.Negate();
            }

            origin += moveTo * numOfMoves;
            origin += moveBy * numOfMoves;

            Segment2D currentLine = new Segment2D((Point2D) origin.Clone(), origin + lineDirection);
            Segment2D firstLineMoved = (Segment2D) currentLine.Clone();

            Segment2D.IntersectionLine(currentLine, topLineFromHatch, out Point2D originTopSegment);

            double lineParam = topLineFromHatch.Project(originTopSegment);

            currentLine = firstLineMoved;

            Segment2D.IntersectionLine(new Segment2D(firstLineMoved.P0 + moveTo, firstLineMoved.P1 + moveTo),
                                       topLineFromHatch, 
                                       out Point2D originSecondTopSegment);

            double lineParam2 = topLineFromHatch.Project(originSecondTopSegment);

            // Give up if the lines needed to cover the border exceed maxPointsToGenerate
            if ((1 / Math.Abs(lineParam2 - lineParam) > maxPointsToGenerate ))
            {
                return false;
            }

            // The sweep walks the edge parameter upward to 1, so the step direction is reversed
            // when one spacing moves the parameter downward.
            if (lineParam2 < lineParam)
            {
                moveTo.Negate();
                moveBy.Negate();
            }

            int moveByCounter = 0;

            // Lines whose edge intersection falls before the start of the edge are skipped but
            // still advance the counter, so the along-line shift stays tied to the line index.
            while (lineParam <= 1.0)
            {
                if (lineParam >= 0.0)  // Line is inside border
                {
                    Segment2D.IntersectionLine(currentLine, bottomLineFromHatch, out Point2D originBorderPoint);
                    currentLine = new Segment2D(originTopSegment, originBorderPoint);
                    // Each line keeps its own pattern start point, the jumped origin shifted by
                    // DeltaX once per line step, so dashes on successive lines are staggered.
                    initialLinesList.Add(new Tuple<Segment2D, Point2D>((Segment2D) currentLine.Clone(), origin + moveBy * moveByCounter));
                }

                currentLine.P0 += moveTo;
                currentLine.P1 += moveTo;

                moveByCounter++;
                
                Segment2D.IntersectionLine(currentLine, topLineFromHatch, out originTopSegment);
                
                lineParam = topLineFromHatch.Project(originTopSegment);
            }

            return true;
        }

        /// <summary>
        /// For a given line, composed of dash, and free-space/dot segments, projects a copy of the pattern onto each
        /// of the initial lines (Those coinciding or beginning near the upper bound of the hatch), then determines
        /// which of these pattern instances appear within the closed region of the plot boundary.
        /// </summary>
        /// <param name="segment2D">Segment of a pattern.</param>
        /// <param name="regions">Polygons to be filled with a hatch.</param>
        /// <param name="lineScale">Scale of the pattern.</param>
        /// <param name="origin">Staring point of the current pattern segment</param>
        /// <param name="lineDirection">Pattern orientation.</param>
        /// <param name="maxPointsToGenerate">Maximum number of points that will be generated for this pattern.</param>
        /// <param name="hatch3DLinesList">The set of generated line segments.</param>
        /// <returns>True if segments list were correctly generated, false if maxPointsToGenerate is achieved.</returns>
        private bool TessellateSegment(Segment2D segment2D, IList<Polygon2D> regions, float lineScale, Point2D origin, 
            Vector2D lineDirection, int maxPointsToGenerate,out List<Segment3D> hatch3DLinesList)
        {
            Vector2D projected2DDirection = new Vector2D(segment2D.P0, segment2D.P1);
            projected2DDirection.Normalize();
            
            // The inside segments must run along the pattern direction, otherwise the pattern
            // phase computed from the origin would be read from the wrong end.
            if (Vector2D.AreOpposite(projected2DDirection, lineDirection))
            {
                // Reverse line
                segment2D = new Segment2D(segment2D.P1, segment2D.P0);
            }
            
            // Final collection of segments that fill the hatch
            hatch3DLinesList = new List<Segment3D>();

            Segment3D line2DSegment;

            // Perform the intersection
            var segmentsInsideHatch = SegmentSplitter.GetInsideSegments(segment2D, regions);

            // Each inside piece yields at least one output, so more pieces than the remaining
            // budget already means the cap is exceeded.
            if (segmentsInsideHatch.Length > maxPointsToGenerate)
            {
                return false;
            }

            foreach (Segment2D segment in segmentsInsideHatch)
            {
                line2DSegment = new Segment3D(segment.P0.X, segment.P0.Y, 0, segment.P1.X, segment.P1.Y, 0);

                // If there is no pattern then defaults to a solid line
                if (Pattern == null || Pattern.Length == 0)
                {
                    hatch3DLinesList.Add(line2DSegment);
                    continue;
                }

                // Generate the number of approximate segments that we can generate for this element of the hatch 
                // pattern (Assuming that the element is a single line) => line length / hatchpatternline length

                // Multiply the number of segments by the number of pen-down segments in the pattern
                // (we want all the segments that make up the pattern, not just the start of the pattern)
                int numberOfDashsInsideSegment2D = Pattern.Count(pattern => pattern > 0) * (int)(line2DSegment.Length / (GetLineLength() * lineScale));
                  
                // The check includes what earlier segments already produced, so the budget passed
                // in is shared by all pieces of this line.
                if (hatch3DLinesList.Count + numberOfDashsInsideSegment2D > maxPointsToGenerate)
                {
                    return false;
                }

                // Compute the line param (t-plane) where the origin point is located => =(hatch point origin - p0)/(p1 - p0)
                // The origin point it is supposed to be coinciding with the initial line segment of the hatch => param = 0
                double initialLineParam = line2DSegment.Project(new Point3D(origin.X, origin.Y));
                // TPL is one pattern period expressed as a fraction of this segment's length.
                // Example: pattern length 2, scale 0.5, segment length 4 gives 0.25.
                double TPL = GetLineLength() * lineScale / line2DSegment.Length;
                        
                // The start parameter is the origin's parameter folded into one pattern period,
                // then shifted to zero or below so the pattern phase begins at or before P0.
                // Example: origin at t=0.7 with TPL=0.25 gives 0.2, shifted to -0.05.
                double startSegmentParam = initialLineParam % TPL;
                if (startSegmentParam > 0) startSegmentParam -= TPL;
                        
                // Advance the pattern up to the start of the segment
                Segment3D remainingInvisible =
                    new Segment3D(line2DSegment.PointAt(startSegmentParam), line2DSegment.P0);

                // The pen index and position are shared by both GetPenDowns calls, so the second
                // call resumes the pattern exactly where walking the invisible lead-in stopped;
                // resetting them between the calls would misalign dashes across adjacent segments.
                int ipen2 = 0;
                double parametersPos2 = 0;

                // Segments produced for the lead-in are discarded; this call only advances the
                // pattern state up to P0.
                LinePattern.GetPenDowns(remainingInvisible, 
                    this.Pattern, 
                    lineScale, 
                    out Segment3D[] _, 
                    ref ipen2,
                    ref parametersPos2);

                LinePattern.GetPenDowns(line2DSegment, 
                    this.Pattern, 
                    lineScale, 
                    out Segment3D[] orgLinesSegments,
                    ref ipen2, 
                    ref parametersPos2);

                hatch3DLinesList.AddRange(orgLinesSegments);
            }
            return true;
        }


        /// <summary>Deep copy of the current object.</summary>
        public virtual object Clone()
        {
            return new HatchPatternLine(this);
        }
    }
}
