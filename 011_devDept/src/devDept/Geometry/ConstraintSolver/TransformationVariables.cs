namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// The rotation of an assembly component as solver variables: the angles Rx, Ry and Rz about the
    /// assembly X, Y and Z axes, applied in this order to where the component is. They start at
    /// zero, so the component starts as it is placed.
    /// </summary>
    internal sealed class TransformationVariables
    {
        public readonly Param Rx;

        public readonly Param Ry;

        public readonly Param Rz;

        public TransformationVariables(string name)
        {
            Rx = new Param(name + ".Rx", 0.0);
            Ry = new Param(name + ".Ry", 0.0);
            Rz = new Param(name + ".Rz", 0.0);
        }

        /// <summary>
        /// A direction in assembly space turned with the component, as expressions of the angles:
        /// Rz * Ry * Rx * v.
        /// </summary>
        public ExpVector Transform(Vector3D v)
        {
            Scalar cx = Scalar.Cos(Rx), sx = Scalar.Sin(Rx);
            Scalar cy = Scalar.Cos(Ry), sy = Scalar.Sin(Ry);
            Scalar cz = Scalar.Cos(Rz), sz = Scalar.Sin(Rz);

            // About X.
            Scalar x1 = v.X;
            Scalar y1 = cx * v.Y - sx * v.Z;
            Scalar z1 = sx * v.Y + cx * v.Z;

            // About Y.
            Scalar x2 = cy * x1 + sy * z1;
            Scalar z2 = cy * z1 - sy * x1;

            // About Z.
            return new ExpVector(cz * x2 - sz * y1, sz * x2 + cz * y1, z2);
        }
    }
}
