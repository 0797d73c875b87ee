using System.Linq;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// The constraint sketch the sketch editor works on: it adds curves and constraints to the solver model
    /// underneath, where each new item registers itself.
    /// </summary>
    public partial class Sketch
    {
        /// <summary>The solver model that holds the curves and constraints of the sketch.</summary>
        internal SketchModel model = new SketchModel();

        /// <summary>An empty sketch on the given plane.</summary>
        public Sketch(Plane plane)
        {
            SketchPlane = plane;
        }

        /// <summary>The curves of the sketch.</summary>
        public SketchCurve[] Entities => model.GetCurves().ToArray();

        /// <summary>The constraints of the sketch.</summary>
        public Constraint[] Constraints => model.GetConstraints().ToArray();

        /// <summary>The plane the sketch coordinates are measured on.</summary>
        public Plane SketchPlane
        {
            get { return model.WorkPlane; }
            set { model.WorkPlane = value; }
        }
    }
}
