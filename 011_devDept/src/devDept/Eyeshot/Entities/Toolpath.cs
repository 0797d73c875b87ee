using System;
using System.Collections.Generic;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// The moves of a machine tool: linear and circular motions, drawn as the polyline through the
    /// points of all of them.
    /// </summary>
    [Serializable]
    public class Toolpath : Entity
    {
        /// <summary>
        /// Constructor requiring the motions and the number of the tool that runs them.
        /// </summary>
        public Toolpath(IList<Motion> motions, int toolNumber) : base(entityNatureType.Wire)
        {
            MotionList = new List<Motion>(motions);
            ToolNumber = toolNumber;
            Regen(0);
        }

        /// <summary>
        /// Copy constructor: the motions are copied too.
        /// </summary>
        public Toolpath(Toolpath another) : base(another)
        {
            MotionList = new List<Motion>(another.MotionList.Count);
            foreach (Motion m in another.MotionList)
                MotionList.Add((Motion)m.Clone());
            ToolNumber = another.ToolNumber;
            Regen(0);
        }

        /// <summary>
        /// The motions, in machine order.
        /// </summary>
        public List<Motion> MotionList { get; private set; }

        /// <summary>
        /// The number of the tool.
        /// </summary>
        public int ToolNumber { get; set; }

        /// <summary>
        /// The points of all the motions, in order, each shared end point once, as last regenerated.
        /// </summary>
        internal Point3D[] allVertices = new Point3D[0];

        /// <summary>
        /// Regenerates <see cref="allVertices"/> (and the vertices drawn): circular motions are
        /// divided so that no chord strays more than the deviation (or a tenth of the radius when
        /// the deviation is not positive) from the arc.
        /// </summary>
        public override void Regen(RegenParams data)
        {
            List<Point3D> points = new List<Point3D>();
            foreach (Motion m in MotionList)
            {
                Point3D[] pts = m.GetPoints(data.Deviation);
                for (int i = 0; i < pts.Length; i++)
                {
                    // a motion starting where the previous one ended adds its start point once
                    if (i == 0 && points.Count > 0 && points[points.Count - 1].Equals(pts[0]))
                        continue;
                    points.Add(pts[i]);
                }
            }
            allVertices = points.ToArray();
            Vertices = allVertices;
            UpdateBoundingBox();
        }

        /// <summary>
        /// Transforms the motions, then regenerates.
        /// </summary>
        public override void TransformBy(Transformation xform)
        {
            foreach (Motion m in MotionList)
                m.TransformBy(xform);
            Regen(0);
        }

        public override object Clone()
        {
            return new Toolpath(this);
        }

        /// <summary>
        /// One move of the tool.
        /// </summary>
        [Serializable]
        public abstract class Motion : ICloneable
        {
            protected Motion(motionType type, double spindleSpeed, double feedRate, string text)
            {
                Type = type;
                SpindleSpeed = spindleSpeed;
                FeedRate = feedRate;
                Text = text;
            }

            /// <summary>G-code kind of the move.</summary>
            public motionType Type { get; set; }

            public double SpindleSpeed { get; set; }

            public double FeedRate { get; set; }

            /// <summary>Text of the block the move was read from, if any.</summary>
            public string Text { get; set; }

            /// <summary>Whether the move is part of an approach (a lead or a ramp).</summary>
            public approachType Approach { get; set; }

            public abstract Point3D StartPoint { get; }

            public abstract Point3D EndPoint { get; }

            /// <summary>
            /// The points of the move from start to end; a circular one divided within the deviation.
            /// </summary>
            public abstract Point3D[] GetPoints(double deviation);

            public abstract void TransformBy(Transformation xform);

            /// <summary>
            /// The direction in the XY plane in which the move starts.
            /// </summary>
            public abstract Vector2D GetStartDirection();

            /// <summary>
            /// Takes the kind, speeds, text and approach of another move.
            /// </summary>
            public void CopyFrom(Motion other)
            {
                Type = other.Type;
                SpindleSpeed = other.SpindleSpeed;
                FeedRate = other.FeedRate;
                Text = other.Text;
                Approach = other.Approach;
            }

            public abstract object Clone();
        }

        /// <summary>
        /// A straight move.
        /// </summary>
        [Serializable]
        public class LinearMotion : Motion
        {
            private Point3D start;
            private Point3D end;

            public LinearMotion(Point3D start, Point3D end, motionType type, double spindleSpeed, double feedRate, string text)
                : base(type, spindleSpeed, feedRate, text)
            {
                this.start = start;
                this.end = end;
            }

            public override Point3D StartPoint => start;

            public override Point3D EndPoint => end;

            public override Point3D[] GetPoints(double deviation)
            {
                return new[] { start, end };
            }

            public override void TransformBy(Transformation xform)
            {
                start = xform * start;
                end = xform * end;
            }

            public override Vector2D GetStartDirection()
            {
                Vector2D v = new Vector2D(start, end);
                v.Normalize();
                return v;
            }

            public override object Clone()
            {
                LinearMotion m = new LinearMotion((Point3D)start.Clone(), (Point3D)end.Clone(), Type, SpindleSpeed, FeedRate, Text);
                m.Approach = Approach;
                return m;
            }
        }

        /// <summary>
        /// A move along an arc of the plane, from the start to the end angle of the domain, about the
        /// plane origin; <see cref="Depth"/> is the travel along the plane axis meanwhile (a helix).
        /// </summary>
        [Serializable]
        public class CircularMotion : Motion
        {
            private Plane plane;

            public CircularMotion(Plane plane, double radius, Interval domain, motionType type, double spindleSpeed, double feedRate, string text)
                : base(type, spindleSpeed, feedRate, text)
            {
                this.plane = plane;
                Radius = radius;
                Domain = domain;
            }

            public Plane Plane => plane;

            public double Radius { get; private set; }

            public Interval Domain { get; private set; }

            /// <summary>Travel along the plane axis from start to end.</summary>
            public double Depth { get; set; }

            public Point3D PointAt(double angle)
            {
                double t = Domain.Length == 0 ? 0 : (angle - Domain.t0) / Domain.Length;
                Point3D p = plane.PointAt(Radius * Math.Cos(angle), Radius * Math.Sin(angle));
                return p + t * Depth * plane.AxisZ;
            }

            public override Point3D StartPoint => PointAt(Domain.t0);

            public override Point3D EndPoint => PointAt(Domain.t1);

            public override Point3D[] GetPoints(double deviation)
            {
                double sweep = Math.Abs(Domain.Length);
                double dev = deviation > 0 && deviation < Radius ? deviation : Radius / 10;
                // the chord of angle a strays r(1 - cos(a/2)) from the arc
                double step = 2 * Math.Acos(1 - dev / Radius);
                int n = Math.Max(1, (int)Math.Ceiling(sweep / step));
                Point3D[] pts = new Point3D[n + 1];
                for (int i = 0; i <= n; i++)
                    pts[i] = PointAt(Domain.t0 + Domain.Length * i / n);
                return pts;
            }

            public override void TransformBy(Transformation xform)
            {
                plane.TransformBy(xform);
            }

            public override Vector2D GetStartDirection()
            {
                // the tangent at the start, turning the way the domain runs
                double a = Domain.t0;
                double sign = Domain.t1 >= Domain.t0 ? 1 : -1;
                Vector3D t = sign * (-Math.Sin(a) * plane.AxisX + Math.Cos(a) * plane.AxisY);
                Vector2D v = new Vector2D(t.X, t.Y);
                v.Normalize();
                return v;
            }

            public override object Clone()
            {
                CircularMotion m = new CircularMotion((Plane)plane.Clone(), Radius, (Interval)Domain.Clone(), Type, SpindleSpeed, FeedRate, Text);
                m.Depth = Depth;
                m.Approach = Approach;
                return m;
            }
        }
    }
}
