using devDept.Geometry;
using devDept.Eyeshot;
using devDept.Graphics;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Fem;
namespace devDept.Serialization
{
    public class FemTruss2DSurrogate:FemElement2DSurrogate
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

        public FemTruss2DSurrogate(Truss2D truss2D):base(truss2D)
        {
        }

        protected override Element ConvertToObject()
        {
            // Only Connection[0] and Connection[1] are used, so Connection needs at least two
            // entries. Section area is a constructor argument.
            Truss2D truss2D = new Truss2D(Connection[0], Connection[1], Material, SecArea);
            CopyDataToObject(truss2D);
            return truss2D;

        }

        protected override void CopyDataFromObject(Element element)
        {
            Truss2D truss2D = element as Truss2D;
            // The as-cast expects a Truss2D; any other element makes truss2D null here.
            SecArea = truss2D.secArea;
            base.CopyDataFromObject(element);
        }


    }

}
