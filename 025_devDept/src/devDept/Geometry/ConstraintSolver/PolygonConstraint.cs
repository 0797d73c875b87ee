/*
 * Builds a sketch-solver constraint that holds a set of line segments as a closed chain of
 * equal-turn sides around a center point. Construction records the side count, stores each side's
 * two endpoints in a flat vertex array and, if no center is given, creates one at the mean of
 * those endpoints. GetResidualEquations turns that array into expressions for the solver, first
 * rebuilding the array from the constraint's entities when it is null or empty, as it is after
 * deserialization. Cloning copies the vertices and center, while serialization carries only the
 * center.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace devDept.Geometry.ConstraintSolver
{
    [Serializable]
    public class PolygonConstraint : Constraint
    {
        public SketchPoint Center;

        /// <summary>
        /// Flat endpoint array: side k's start sits at 2k and its end at 2k+1, so its length is
        /// twice _sidesLen.
        /// </summary>
        internal SketchPoint[] vertices;

        internal int _sidesLen;

        internal PolygonConstraint(SketchInternal sketch)
            : base(sketch)
        {
        }

        internal PolygonConstraint(SketchInternal sketch, SketchLine[] sides, SketchPoint center = null)
            : base(sketch)
        {
            // Must be set before InitializeVertices, because VertexCount reads it to size the
            // array.
            _sidesLen = sides.Length;
            InitializeVertices(sides, center);
        }

        protected PolygonConstraint(PolygonConstraint another)
            : base((Constraint)another)
        {
            vertices = new SketchPoint[another.vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = (SketchPoint)another.vertices[i].Clone();
            }

            Center = another.Center.Clone() as SketchPoint;
            _sidesLen = another._sidesLen;
        }

        protected PolygonConstraint(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // Only the center is read back; vertices stays null until GetResidualEquations
            // rebuilds it from the entities.
            Center = (SketchPoint)info.GetValue("Center", typeof(SketchPoint));
        }

        private void InitializeVertices(SketchLine[] sides, SketchPoint center)
        {
            vertices = new SketchPoint[VertexCount()];
            for (int i = 0; i < _sidesLen; i++)
            {
                SketchLine side = sides[i];
                this.amwq<SketchLine>(side);
                vertices[2 * i] = side.StartPoint;
                vertices[2 * i + 1] = side.EndPoint;
            }

            // A supplied center is used as is; otherwise a new point is placed at the mean of the
            // endpoints.
            if (center == null)
            {
                center = ComputeCentroid();
            }

            Center = center;
        }

        /// <summary>
        /// Adds every entry of vertices into a fresh point's coordinates, then divides by the entry
        /// count, 2n. When sides share endpoints, each corner appears twice, so this equals the
        /// corner mean.
        /// </summary>
        private SketchPoint ComputeCentroid()
        {
            SketchPoint center = new SketchPoint(base.SketchInternal);
            SketchPoint[] array = vertices;
            foreach (SketchPoint vertex in array)
            {
                Param x = center.x;
                x.andi(x.andh() + vertex.x.andh());
                Param y = center.y;
                y.andi(y.andh() + vertex.y.andh());
            }

            Param x2 = center.x;
            x2.andi(x2.andh() / (double)vertices.Length);
            Param y2 = center.y;
            y2.andi(y2.andh() / (double)vertices.Length);
            return center;
        }

        private int VertexCount()
        {
            return 2 * _sidesLen;
        }

        internal override IEnumerable<Exp> GetResidualEquations()
        {
            // Restores _sidesLen and the vertex array from the constraint's entities, with a
            // computed center.
            if (vertices == null || vertices.Length == 0)
            {
                _sidesLen = amwv();
                InitializeVertices(Enumerable.ToArray(Enumerable.Cast<SketchLine>((System.Collections.IEnumerable)GetEntities())), null);
            }

            // Closure: each side's end (odd index) must meet the next side's start, and the last
            // side wraps to index 0. With 3 sides, i=1,3,5 pairs with 2,4,0.
            for (int i = 1; i < VertexCount(); i += 2)
            {
                int num = ((i < VertexCount() - 1) ? (i + 1) : 0);
                yield return vertices[i].anmm().x - vertices[num].anmm().x;
                yield return vertices[i].anmm().y - vertices[num].anmm().y;
            }

            ExpVector expVector = (vertices[1].anmm() - vertices[0].anmm()).anbe();
            // Ties the anbe of sides 1 through n-3 to that of side 0. With 5 sides, i takes 2 and
            // 4; with 3 sides, the loop yields nothing.
            for (int i = 2; i < VertexCount() - 4; i += 2)
            {
                yield return (vertices[i + 1].anmm() - vertices[i].anmm()).anbe() - expVector;
            }

            // Target angle between consecutive sides is 2π/n, for example π/3 for a hexagon.
            double angleStart = Math.PI * 2.0 / (double)_sidesLen;
            // Compares each side with the next, giving n-1 pairs; is3d picks the 2D or the 3D
            // angle expression.
            for (int i = 0; i < VertexCount() - 2; i += 2)
            {
                ExpVector side1 = vertices[i + 1].anmm() - vertices[i].anmm();
                ExpVector side2 = vertices[i + 3].anmm() - vertices[i + 2].anmm();
                Exp exp = ((!SketchInternal.is3d) ? ConstraintExpressions.aarl(side1, side2, false) : ConstraintExpressions.aarm(side1, side2));
                yield return exp - angleStart;
            }

            // Center is held at the mean of the n side start points, on x and y only.
            ExpVector expVector2 = new ExpVector(0.0, 0.0, 0.0);
            for (int j = 0; j < _sidesLen; j++)
            {
                SketchPoint sketchPoint = vertices[j * 2];
                expVector2 += sketchPoint.anmm();
            }

            expVector2 /= (double)_sidesLen;
            yield return expVector2.x - Center.x;
            yield return expVector2.y - Center.y;
        }

        public override devDept.Serialization.SketchItemSurrogate ConvertToSurrogate()
        {
            return new devDept.Serialization.PolygonConstraintSurrogate(this);
        }

        public override object Clone()
        {
            return new PolygonConstraint(this);
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Uses the same key that the serialization constructor reads.
            info.AddValue("Center", Center);
        }
    }
}
