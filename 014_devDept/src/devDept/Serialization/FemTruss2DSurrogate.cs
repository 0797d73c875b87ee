/*
 * Stands in for a two-node Truss element during serialization. It adds the section area to the
 * data kept by the base element surrogate and passes it back into the Truss constructor when the
 * element is rebuilt.
 */
using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;
namespace devDept.Serialization
{
    public class FemTruss2DSurrogate:FemElementSurrogate
    {

        private double m_secArea;




        public double SecArea
        {
            get
            {
                return m_secArea;

            }
            set
            {
                m_secArea = value;

            }
        }

        public FemTruss2DSurrogate(Truss truss2D):base(truss2D)
        {
        }

        protected override Element ConvertToObject()
        {
            // The first two entries of Connection become the truss end nodes, so Connection must
            // hold at least two entries.
            Truss truss2D = new Truss(Connection[0], Connection[1], Material, SecArea);
            CopyDataToObject(truss2D);
            return truss2D;

        }

        protected override void CopyDataFromObject(Element element)
        {
            Truss truss2D = element as Truss;
            // The section area is captured first, then the base class records the shared element
            // data.
            SecArea = truss2D.secArea;
            base.CopyDataFromObject(element);
        }


    }

}
