/*
 * Moves vertices, degree and the adkd array between a NurbsBase entity and its serialized form.
 * CopyDataFromObject reads Vertices from any Entity and, for a NurbsBase, its degree and adkd into
 * p and U. CopyDataToObject writes them back the same way, and both then hand off to
 * EntitySurrogate.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
    public abstract class NurbsBaseSurrogate : EntitySurrogate
    {
        public NurbsBaseSurrogate(NurbsBase nurbsBase):base(nurbsBase)
        {
        }

        private Point3D[] vertices;
        public Point3D[] Vertices
        {
            get { return vertices; }
            set { vertices = value; }
        }

        private int degree;

        public int p
        {
            get { return degree; }
            set { degree = value; }
        }

        private double[] u;
        public double[] U
        {
            get { return u; }
            set { u = value; }
        }

        protected override void CopyDataToObject(Entity entity)
        {
            entity.Vertices = Vertices;
            NurbsBase nurbsBase = entity as NurbsBase;

            // Vertices are copied for any Entity, but p and U are applied only when the entity is
            // a NurbsBase and are otherwise ignored.
            if (nurbsBase != null)
            {
                nurbsBase.degree = p;
                nurbsBase.adkd = U;
            }
            base.CopyDataToObject(entity);
        }

        protected override void CopyDataFromObject(Entity entity)
        {
            Vertices = entity.Vertices;
            NurbsBase nurbsBase = entity as NurbsBase;

            if (nurbsBase != null)
            {
                p = nurbsBase.degree;
                U = nurbsBase.adkd;
            }
            base.CopyDataFromObject(entity);
        }
    }
}
