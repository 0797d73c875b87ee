/*
 * Subdivides an axis-aligned box into eight equal child boxes for the octree, and tests whether
 * mesh points and triangles lie inside a box. Octree calls createChildren when it splits a node
 * and then uses IsElemInsideNode to place each triangle in a child.
 */
#region Usings


using devDept.Geometry;
using devDept.Eyeshot.Entities;

#endregion

namespace devDept.Eyeshot
{
    /// <summary>
    /// Octant is a node of the octree data structure. It knows its bounding box corners and
    /// optionaly can contain indexes of triangles which are inside its box.
    /// </summary>
    public class Octant : QuadEntityDataNode
    {
        public Octant(Point3D boxMin, Point3D boxMax, Octree root)
            : base(boxMin, boxMax, root) { }


        public Octant(Point3D boxMin, Point3D boxMax, Octree root, int elementCount)
            : base(boxMin, boxMax, root, elementCount) { }


        /// <summary>
        /// Creates the eight children of this octant.
        /// </summary>
        protected internal override void createChildren()
        {
            // Children 0 to 3 cover the lower Z half and children 4 to 7 the upper Z half. Within
            // each half they run lower X/lower Y, upper X/lower Y, upper X/upper Y, lower X/upper
            // Y. For a box from (0,0,0) to (2,2,2), child 1 spans (1,0,0) to (2,1,1) and child 6
            // spans (1,1,1) to (2,2,2).
            this.children = new Octant[8];

            Point3D min = localMin as Point3D;
            Point3D max = localMax as Point3D;

            Point3D newBoxMin = min;
            Point3D newBoxMax = (min + max) / 2;
            children[0] = new Octant(newBoxMin, newBoxMax, (Octree)root);

            newBoxMin = new Point3D(min.X + (max.X - min.X) / 2, min.Y, min.Z);
            newBoxMax = new Point3D(max.X, min.Y + (max.Y - min.Y) / 2, min.Z + (max.Z - min.Z) / 2);
            children[1] = new Octant(newBoxMin, newBoxMax, (Octree)root);

            newBoxMin = new Point3D(min.X + (max.X - min.X) / 2, min.Y + (max.Y - min.Y) / 2, min.Z);
            newBoxMax = new Point3D(max.X, max.Y, min.Z + (max.Z - min.Z) / 2);
            children[2] = new Octant(newBoxMin, newBoxMax, (Octree)root);

            newBoxMin = new Point3D(min.X, min.Y + (max.Y - min.Y) / 2, min.Z);
            newBoxMax = new Point3D(min.X + (max.X - min.X) / 2, max.Y, min.Z + (max.Z - min.Z) / 2);
            children[3] = new Octant(newBoxMin, newBoxMax, (Octree)root);

            newBoxMin = new Point3D(min.X, min.Y, min.Z + (max.Z - min.Z) / 2);
            newBoxMax = new Point3D(min.X + (max.X - min.X) / 2, min.Y + (max.Y - min.Y) / 2, max.Z);
            children[4] = new Octant(newBoxMin, newBoxMax, (Octree)root);

            newBoxMin = new Point3D(min.X + (max.X - min.X) / 2, min.Y, min.Z + (max.Z - min.Z) / 2);
            newBoxMax = new Point3D(max.X, min.Y + (max.Y - min.Y) / 2, max.Z);
            children[5] = new Octant(newBoxMin, newBoxMax, (Octree)root);

            newBoxMin = (min + max) / 2;
            newBoxMax = max;
            children[6] = new Octant(newBoxMin, newBoxMax, (Octree)root);

            newBoxMin = new Point3D(min.X, min.Y + (max.Y - min.Y) / 2, min.Z + (max.Z - min.Z) / 2);
            newBoxMax = new Point3D(min.X + (max.X - min.X) / 2, max.Y, max.Z);
            children[7] = new Octant(newBoxMin, newBoxMax, (Octree)root);
        }


        /// <summary>
        /// Checks whether all the vertices of the triangle are inside this octant.
        /// </summary>
        protected internal override bool IsElemInsideNode(int elemIndex)
        {
            // The triangle counts as inside only if all three of its vertices are inside, so a
            // triangle that crosses a child boundary fits none of the children. Because the box
            // test is inclusive, a triangle lying on a shared face can fit two children.
            IndexTriangle[] tris = ((Mesh)root.nxt).Triangles;

            return ( IsPointInside(((Mesh)root.nxt).Vertices[tris[elemIndex].V1]) &&
                IsPointInside(((Mesh)root.nxt).Vertices[tris[elemIndex].V2]) &&
                IsPointInside(((Mesh)root.nxt).Vertices[tris[elemIndex].V3]) );
        }


        /// <summary>
        /// Bounds are inclusive on every axis. For the box (0,0,0) to (2,2,2), the point (2,1,0) is
        /// inside, and so are points on the faces shared by neighboring octants.
        /// </summary>
        public bool IsPointInside(Point3D point)
        {
            return (point.X >= localMin.X && point.X <= localMax.X &&
            point.Y >= localMin.Y && point.Y <= localMax.Y &&
            point.Z >= ((Point3D)localMin).Z && point.Z <= ((Point3D)localMax).Z);
        }
    }
}
