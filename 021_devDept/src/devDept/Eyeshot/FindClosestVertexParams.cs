using System;
using System.Collections.Generic;
using System.Drawing;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using Point = System.Drawing.Point;

namespace devDept.Eyeshot
{
    /// <summary>
    /// What a search for the vertex closest to the mouse carries: the camera and view frame the
    /// vertices are projected with, the mouse position and the largest squared distance in pixels,
    /// and the closest vertex found so far.
    /// </summary>
    public class FindClosestVertexParams
    {
        public FindClosestVertexParams(Transformation transformation, object owner, Type entityType, Point mousePosition, double squareDistance,
            int width, int height, Camera camera, int[] viewFrame)
        {
            Transformation = transformation;
            EntityType = entityType;
            MousePosition = mousePosition;
            SquareDistance = squareDistance;
            Width = width;
            Height = height;
            Camera = camera;
            ViewFrame = viewFrame;
            Parents = new Stack<BlockReference>();
        }

        /// <summary>Transformation applied to the vertices before projecting them; null for none.</summary>
        public Transformation Transformation { get; set; }

        public Type EntityType { get; set; }

        /// <summary>Mouse position in control pixels, from the top left corner.</summary>
        public Point MousePosition { get; set; }

        /// <summary>The squared pixel distance within which a vertex is found; narrowed to the closest one so far.</summary>
        public double SquareDistance { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public Camera Camera { get; set; }

        /// <summary>X, Y, width and height of the viewport.</summary>
        public int[] ViewFrame { get; set; }

        /// <summary>Block references entered, the innermost on top.</summary>
        public Stack<BlockReference> Parents { get; set; }

        /// <summary>The closest vertex found; null while none is.</summary>
        public HitVertex ClosestVertex { get; set; }

        private double[] modelViewProjection;

        /// <summary>Squared pixel distance of the vertex from the mouse, or a negative value when it is behind the camera.</summary>
        internal double SquareDistanceOf(Point3D vertex)
        {
            if (Transformation != null)
                vertex = Transformation * vertex;

            double[] m = modelViewProjection ?? (modelViewProjection = Camera.GetModelViewProjectionMatrix(false));
            double cx = m[0] * vertex.X + m[4] * vertex.Y + m[8] * vertex.Z + m[12];
            double cy = m[1] * vertex.X + m[5] * vertex.Y + m[9] * vertex.Z + m[13];
            double cw = m[3] * vertex.X + m[7] * vertex.Y + m[11] * vertex.Z + m[15];

            if (cw <= 0)
                return -1;

            // Control pixels: the view frame's Y goes up from the bottom, the mouse's down from the top.
            double x = ViewFrame[0] + (cx / cw + 1) / 2 * ViewFrame[2];
            double y = Height - (ViewFrame[1] + (cy / cw + 1) / 2 * ViewFrame[3]);
            double dx = x - MousePosition.X;
            double dy = y - MousePosition.Y;

            return dx * dx + dy * dy;
        }

        /// <summary>Takes the vertex when it is closer than any found so far; returns whether it was taken.</summary>
        internal virtual bool Check(Point3D vertex, int vertexIndex, int entityIndex)
        {
            double d = SquareDistanceOf(vertex);
            if (d < 0 || d > SquareDistance)
                return false;

            SquareDistance = d;
            ClosestVertex = NewHit(vertex, vertexIndex, entityIndex);
            return true;
        }

        protected HitVertex NewHit(Point3D vertex, int vertexIndex, int entityIndex)
        {
            return new HitVertex
            {
                Vertex = vertex,
                VertexIndex = vertexIndex,
                EntityIndex = entityIndex,
                Parents = Parents.Count > 0 ? new List<BlockReference>(Parents) : null
            };
        }
    }

    /// <summary>
    /// What a search for every vertex near the mouse carries: as <see cref="FindClosestVertexParams"/>,
    /// with all the vertices within the distance collected instead of the closest one.
    /// </summary>
    public class FindClosestVerticesParams : FindClosestVertexParams
    {
        public FindClosestVerticesParams(Transformation transformation, object owner, Type entityType, Point mousePosition, double squareDistance,
            int width, int height, Camera camera, int[] viewFrame)
            : base(transformation, owner, entityType, mousePosition, squareDistance, width, height, camera, viewFrame)
        {
        }

        public List<HitVertex> ClosestVertices { get; } = new List<HitVertex>();

        /// <summary>Collects the vertex when it lies within the distance; the distance is not narrowed.</summary>
        internal override bool Check(Point3D vertex, int vertexIndex, int entityIndex)
        {
            double d = SquareDistanceOf(vertex);
            if (d < 0 || d > SquareDistance)
                return false;

            ClosestVertices.Add(NewHit(vertex, vertexIndex, entityIndex));
            return true;
        }
    }
}
