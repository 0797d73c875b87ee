namespace devDept.Eyeshot.Entities {
    /// <summary>
    /// This shows a diameter value but is backed by a RadiusConstraint.
    /// </summary>
    public class DiameterVisualConstraint : devDept.Eyeshot.Entities.ValueVisualConstraint {

        internal DiameterVisualConstraint(devDept.Eyeshot.IViewportInternal viewport, Dimension dimension, devDept.Geometry.ConstraintSolver.RadiusConstraint constraint) : base(viewport, dimension, constraint) {
        }
    }
}
