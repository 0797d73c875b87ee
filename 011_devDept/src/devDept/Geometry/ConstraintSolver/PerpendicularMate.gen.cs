/*
 * Builds the perpendicular assembly mate between two components. Each supported pair of
 * cylindrical, toroidal, revolved or planar constraint data adds one scalar equation. That
 * equation is the dot product of the two axis directions after each component's transformation
 * variables are applied. Only the internal constructor builds the name, because UpdateName is
 * empty. ConvertToSurrogate and the surrogate constructor handle the serialization round trip.
 * Neither Flip nor the flipped argument changes the equations or the name.
 */
using System.ComponentModel;
namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// Assembly constraint of type Perpendicular
    /// </summary>
    public class PerpendicularMate : Mate
    {
        internal PerpendicularMate(ConstraintData data1, ConstraintData data2, bool flipped = false) : base(data1, data2, flipped)
        {
            // Example: blocks Shaft and Hub give Perpendicular_Shaft_Hub, whatever the flipped
            // argument is.
            name = $"Perpendicular_{Data1.Component.BlockName}_{Data2.Component.BlockName}";
        }

        /// <summary>
        /// UpdateName is empty, so this call does not rebuild the name from the restored data.
        /// </summary>
        protected internal PerpendicularMate(devDept.Serialization.PerpendicularMateSurrogate surrogate) : base(surrogate) { UpdateName(); }

        public override devDept.Serialization.MateSurrogate ConvertToSurrogate()
        {
            return new devDept.Serialization.PerpendicularMateSurrogate(this);
        }

        protected override void UpdateName()
        {
        }

        /// <summary>
        /// Nested switches choose the equation by the kinds of both data; a pair without a matching
        /// case adds no equation, as there is no default branch.
        /// </summary>
        protected override void UpdateEquationsInternal()
        {
            switch (Data1)
            {
                case CylindricalConstraintData data1:
                    switch (Data2)
                    {
                        case CylindricalConstraintData data2:
                            {
                                // Axes are mapped through Component1 and Component2, so each
                                // expression follows that component's solver unknowns.
                                ExpVector v1 = Component1.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = Component2.GetTransformationVariables().Transform(data2.AxisZ);

                                // Example: v1=(1,0,0) and v2=(0,1,0) give 0, so the mate holds;
                                // v2=(1,1,0)/√2 gives about 0.707. Negating either axis only flips
                                // the sign, so the zero condition is the same either way.
                                ScalarEquations.Add(ExpVector.Dot(v1, v2));

                                break;
                            }

                        case ToroidalConstraintData data2:
                            {
                                ExpVector v1 = Component1.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = Component2.GetTransformationVariables().Transform(data2.AxisZ);

                                ScalarEquations.Add(ExpVector.Dot(v1, v2));

                                break;
                            }

                        case RevolvedConstraintData data2:
                            {
                                ExpVector v1 = Component1.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = Component2.GetTransformationVariables().Transform(data2.AxisZ);

                                ScalarEquations.Add(ExpVector.Dot(v1, v2));

                                break;
                            }
                    }

                    break;

                // A toroidal first datum uses the same dot-product equation with each of the three
                // second kinds.
                case ToroidalConstraintData data1:
                    switch (Data2)
                    {
                        case CylindricalConstraintData data2:
                            {
                                ExpVector v1 = Component1.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = Component2.GetTransformationVariables().Transform(data2.AxisZ);

                                ScalarEquations.Add(ExpVector.Dot(v1, v2));

                                break;
                            }

                        case ToroidalConstraintData data2:
                            {
                                ExpVector v1 = Component1.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = Component2.GetTransformationVariables().Transform(data2.AxisZ);

                                ScalarEquations.Add(ExpVector.Dot(v1, v2));

                                break;
                            }

                        case RevolvedConstraintData data2:
                            {
                                ExpVector v1 = Component1.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = Component2.GetTransformationVariables().Transform(data2.AxisZ);

                                ScalarEquations.Add(ExpVector.Dot(v1, v2));

                                break;
                            }
                    }

                    break;
                // A revolved first datum is matched here, ahead of the planar case, with the same
                // dot-product equation.
                case RevolvedConstraintData data1:
                    switch (Data2)
                    {
                        case CylindricalConstraintData data2:
                            {
                                ExpVector v1 = Component1.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = Component2.GetTransformationVariables().Transform(data2.AxisZ);

                                ScalarEquations.Add(ExpVector.Dot(v1, v2));

                                break;
                            }

                        case ToroidalConstraintData data2:
                            {
                                ExpVector v1 = Component1.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = Component2.GetTransformationVariables().Transform(data2.AxisZ);

                                ScalarEquations.Add(ExpVector.Dot(v1, v2));

                                break;
                            }

                        case RevolvedConstraintData data2:
                            {
                                ExpVector v1 = Component1.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = Component2.GetTransformationVariables().Transform(data2.AxisZ);

                                ScalarEquations.Add(ExpVector.Dot(v1, v2));

                                break;
                            }
                    }

                    break;
                case PlanarConstraintData data1:
                    switch (Data2)
                    {
                        // The guard keeps a revolved second datum out of this pairing, so a planar
                        // datum with a revolved one adds nothing; plane normals (AxisZ) are
                        // compared.
                        case PlanarConstraintData data2 when !(data2 is RevolvedConstraintData):
                            {
                                ExpVector v1 = Component1.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = Component2.GetTransformationVariables().Transform(data2.AxisZ);

                                ScalarEquations.Add(ExpVector.Dot(v1, v2));

                                break;
                            }
                    }

                    break;
            }
        }

        /// <inheritdoc />
        public override void Flip()
        {
        }
    }
}
