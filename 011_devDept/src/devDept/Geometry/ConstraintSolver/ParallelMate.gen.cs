/*
 * Builds the parallel assembly mate between two components. Each supported pair of cylindrical,
 * toroidal, revolved or planar constraint data adds one vector equation. That equation compares
 * the two axis directions after each component's transformation variables are applied. The
 * constructor and UpdateName both build a readable name from the two block names, with a suffix
 * when flipped. ConvertToSurrogate and the surrogate constructor carry the mate through
 * serialization, and the surrogate constructor rebuilds the name from the restored data. The
 * Flipped flag decides whether the axes must point the same way or opposite ways.
 */
using System.ComponentModel;
namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// Assembly constraint of type Parallel
    /// </summary>
    public class ParallelMate : Mate
    {
        internal ParallelMate(ConstraintData data1, ConstraintData data2, bool flipped = false) : base(data1, data2, flipped)
        {
            // Example: block names Shaft and Hub give Parallel_Shaft_Hub, or
            // Parallel_Shaft_Hub_Flipped when Flipped is true.
            name = $"Parallel_{Data1.Component.BlockName}_{Data2.Component.BlockName}";
            if (Flipped)
                name += "_Flipped";
        }

        /// <summary>
        /// UpdateName runs after the base has restored the data, so the name comes from the
        /// restored components and flag.
        /// </summary>
        protected internal ParallelMate(devDept.Serialization.ParallelMateSurrogate surrogate) : base(surrogate) { UpdateName(); }

        public override devDept.Serialization.MateSurrogate ConvertToSurrogate()
        {
            return new devDept.Serialization.ParallelMateSurrogate(this);
        }

        /// <summary>
        /// Uses the same rule as the constructor; keep the two in step if the format changes, or
        /// names built at creation and after loading will differ.
        /// </summary>
        protected override void UpdateName()
        {
            name = $"Parallel_{Data1.Component.BlockName}_{Data2.Component.BlockName}";
            if (Flipped)
                name += "_Flipped";
        }

        /// <summary>
        /// Nested switches pick the equation by the kinds of both data; a pair with no matching
        /// case adds no equation, since neither switch has a default branch.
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
                                // Each axis is mapped through its own component's transformation
                                // variables, so the result is an expression in that component's
                                // unknowns rather than a fixed vector.
                                ExpVector v1 = data1.Component.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = data2.Component.GetTransformationVariables().Transform(data2.AxisZ);

                                // With v1=(0,0,1) and v2=(0,0,-1), v1 - v2 is (0,0,2) but v1 + v2
                                // is zero, so opposite axes satisfy only the flipped form; equal
                                // axes make only the unflipped form zero.
                                if (Flipped)
                                    VectorEquations.Add(v1 + v2);
                                else
                                    VectorEquations.Add(v1 - v2);

                                break;
                            }

                        // Same axis equation as the cylindrical pair; only the kind of the second
                        // datum differs.
                        case ToroidalConstraintData data2:
                            ExpVector v1_1 = data1.Component.GetTransformationVariables().Transform(data1.AxisZ);
                            ExpVector v2_1 = data2.Component.GetTransformationVariables().Transform(data2.AxisZ);

                            if (Flipped)
                                VectorEquations.Add(v1_1 + v2_1);
                            else
                                VectorEquations.Add(v1_1 - v2_1);

                            break;

                        // A revolved second datum uses the same AxisZ comparison and flipped rule.
                        case RevolvedConstraintData data2:
                            ExpVector v1_2 = data1.Component.GetTransformationVariables().Transform(data1.AxisZ);
                            ExpVector v2_2 = data2.Component.GetTransformationVariables().Transform(data2.AxisZ);

                            if (Flipped)
                                VectorEquations.Add(v1_2 + v2_2);
                            else
                                VectorEquations.Add(v1_2 - v2_2);

                            break;
                    }

                    break;

                // A toroidal first datum pairs with the same three kinds, each producing the same
                // axis equation.
                case ToroidalConstraintData data1:
                    switch (Data2)
                    {
                        case CylindricalConstraintData data2:
                            {
                                ExpVector v1 = data1.Component.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = data2.Component.GetTransformationVariables().Transform(data2.AxisZ);

                                if (Flipped)
                                    VectorEquations.Add(v1 + v2);
                                else
                                    VectorEquations.Add(v1 - v2);

                                break;
                            }

                        case ToroidalConstraintData data2:
                            {
                                ExpVector v1 = data1.Component.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = data2.Component.GetTransformationVariables().Transform(data2.AxisZ);

                                if (Flipped)
                                    VectorEquations.Add(v1 + v2);
                                else
                                    VectorEquations.Add(v1 - v2);
                            }
                            break;

                        case RevolvedConstraintData data2:
                            {
                                ExpVector v1 = data1.Component.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = data2.Component.GetTransformationVariables().Transform(data2.AxisZ);

                                if (Flipped)
                                    VectorEquations.Add(v1 + v2);
                                else
                                    VectorEquations.Add(v1 - v2);

                                break;
                            }
                    }

                    break;
                // A revolved first datum is matched here, ahead of the planar case, and pairs with
                // the same three kinds.
                case RevolvedConstraintData data1:
                    switch (Data2)
                    {
                        case CylindricalConstraintData data2:
                            {
                                ExpVector v1 = data1.Component.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = data2.Component.GetTransformationVariables().Transform(data2.AxisZ);

                                if (Flipped)
                                    VectorEquations.Add(v1 + v2);
                                else
                                    VectorEquations.Add(v1 - v2);

                                break;
                            }

                        case ToroidalConstraintData data2:
                            {
                                ExpVector v1 = data1.Component.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = data2.Component.GetTransformationVariables().Transform(data2.AxisZ);

                                if (Flipped)
                                    VectorEquations.Add(v1 + v2);
                                else
                                    VectorEquations.Add(v1 - v2);

                                break;
                            }

                        case RevolvedConstraintData data2:
                            {
                                ExpVector v1 = data1.Component.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = data2.Component.GetTransformationVariables().Transform(data2.AxisZ);

                                if (Flipped)
                                    VectorEquations.Add(v1 + v2);
                                else
                                    VectorEquations.Add(v1 - v2);

                                break;
                            }
                    }

                    break;
                // Planar data are compared by their AxisZ normals, with the same flipped rule as
                // above.
                case PlanarConstraintData data1:
                    switch (Data2)
                    {
                        // The guard keeps a revolved second datum out of this pairing, so a planar
                        // datum with a revolved one adds no equation here.
                        case PlanarConstraintData data2 when !(data2 is RevolvedConstraintData):
                            {
                                ExpVector v1 = data1.Component.GetTransformationVariables().Transform(data1.AxisZ);
                                ExpVector v2 = data2.Component.GetTransformationVariables().Transform(data2.AxisZ);

                                if (Flipped)
                                    VectorEquations.Add(v1 + v2);
                                else
                                    VectorEquations.Add(v1 - v2);

                                break;
                            }
                    }

                    break;
            }
        }
    }
}
