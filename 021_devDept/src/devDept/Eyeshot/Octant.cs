/*
 * Represents one axis-aligned box node of a triangle-mesh octree. createChildren splits the box
 * into eight equal sub-boxes, and IsElemInsideNode tells whether a mesh triangle lies wholly
 * inside a node. The owning Octree calls createChildren during subdivision, then tests each
 * triangle against the new children in array order. So the child ordering and the inclusive point
 * test decide where a triangle ends up. Every child gets the same Octree root, through which the
 * mesh's triangles and vertices are read.
 */
using devDept.Eyeshot.Entities;
using devDept.Graphics;
using devDept.Geometry;

namespace devDept.Eyeshot
{
    #region Octant

    public class Octant : QuadEntityDataNode
    {

        #region constructors

        public Octant(Point3D boxMin, Point3D boxMax, Octree root) : base(boxMin, boxMax, root)
        {
        }

        public Octant(Point3D boxMin, Point3D boxMax, Octree root, int elementCount) : base(boxMin, boxMax, root, elementCount)
        {
        }

        #endregion

        protected internal override void createChildren() 
        {
            var conta = this;

                conta.children = new  Octant[8];

                    // Decoding minimum and maximum of the node.
                    Point3D handler = (Point3D)localMin;
                    // localMin and localMax are cast to Point3D so that their Z coordinate can be
                    // read.
                    Point3D otherHandler = (Point3D)localMax;

                    /* Values of the new tree node's. */
                    Point3D a1;

                    Point3D r1;

                    double x;
                    double y;
                    double z;

                    r1 = handler;
                    // Children 0 to 3 fill the lower Z half in the order low X/low Y, high X/low
                    // Y, high X/high Y, low X/high Y; children 4 to 7 repeat the same order in the
                    // upper Z half.
                    a1 = Point3D.MidPoint(handler,otherHandler);
 
                        /* Children 1. */        
                        children[0] = new Octant(r1, a1, (Octree)root);

                    // Half extents on each axis, so every child spans half the parent in X, Y and
                    // Z; for a box (0,0,0)-(4,2,2) this gives x=2, y=1, z=1, and children[1] spans
                    // (2,0,0)-(4,1,1).
                    x = (otherHandler.X - handler.X) / 2;
                    y = (otherHandler.Y - handler.Y) / 2;
                    z = (otherHandler.Z - handler.Z) / 2;
  
                    r1 = new Point3D(handler.X + x, handler.Y, handler.Z);
                    a1 = new Point3D(otherHandler.X, handler.Y + y, handler.Z + z);
             

                        /* Children 2. */
                        children[1] = new Octant(r1, a1, (Octree)root);

                    r1 = new Point3D(handler.X + x, handler.Y + y, handler.Z);
                    a1 = new Point3D(otherHandler.X, otherHandler.Y, handler.Z + z);
              
                        /* Children 3. */
                        children[2] = new Octant(r1, a1, (Octree)root);

                    r1 = new Point3D(handler.X, handler.Y + y, handler.Z);
                    a1 = new Point3D(handler.X + x, otherHandler.Y, handler.Z + z);

                        /* Children 4. */
                        children[3] = new Octant(r1, a1, (Octree)root);
                    
                   
                    r1 = new Point3D(handler.X, handler.Y, handler.Z + z);
                    a1 = new Point3D(handler.X + x, handler.Y + y, otherHandler.Z);

                        /* Children 5. */
                        children[4] = new Octant(r1, a1, (Octree)root);

                    r1 = new Point3D(handler.X + x, handler.Y, handler.Z + z);
                    a1 = new Point3D(otherHandler.X, handler.Y + y, otherHandler.Z);
                
                        /* Children 6. */
                        children[5] = new Octant(r1, a1, (Octree)root);

                    // The midpoint-to-max child is the upper, high-X, high-Y corner.
                    r1 = Point3D.MidPoint(handler,otherHandler);
                    a1 = otherHandler;
                
                        /* Children 7. */
                        children[6] = new Octant(r1, a1, (Octree)root);

                    r1 = new Point3D(handler.X, handler.Y + y, handler.Z + z);
                    a1 = new Point3D(handler.X + x, otherHandler.Y, otherHandler.Z);

                        /* Children 8. */
                        children[7] = new Octant(r1, a1, (Octree)root);
        }

        protected internal override bool IsElemInsideNode(int elemIndex)
        {
            // A triangle belongs to a node only when all three vertices are inside its box, so a
            // triangle crossing a child boundary fits none of the children and stays with the
            // parent.
            IndexTriangle[] tri = ((Mesh)(root.entity)).Triangles;

            return IsPointInside(root.entity.Vertices[tri[elemIndex].V1]) && IsPointInside(root.entity.Vertices[tri[elemIndex].V2]) && IsPointInside(root.entity.Vertices[tri[elemIndex].V3]);
        }

        public bool IsPointInside(Point3D point)
        {
            // Bounds are inclusive on both ends, so a point on a face shared by two siblings
            // counts as inside both; the Octree then keeps the triangle in whichever sibling comes
            // first in children order.
            if ((point.X >= localMin.X &&
                point.X <= localMax.X) &&
                (point.Y >= localMin.Y &&
                point.Y <= localMax.Y) &&
                (point.Z >= ((Point3D)localMin).Z &&
                point.Z <= ((Point3D)localMax).Z)) return true;
            return false;
        }
    }

    #endregion
}
