using System;
using System.Collections.Generic;

namespace devDept.Geometry.ConstraintSolver
{
    /// <summary>
    /// An assembly constraint between two components: it gives the solver vector and scalar
    /// equations, and the derivatives of its equations by the parameters where it knows them.
    /// </summary>
    public abstract class Mate
    {
        internal List<ExpVector> VectorEquations;

        internal List<Scalar> ScalarEquations;

        internal List<Dictionary<Param, Scalar>> ParamDerivatives;

        /// <summary>Builds the equations anew from the components as they are now.</summary>
        internal void BuildEquations()
        {
            VectorEquations = new List<ExpVector>();
            ScalarEquations = new List<Scalar>();
            ParamDerivatives = new List<Dictionary<Param, Scalar>>();
            UpdateEquationsInternal();
        }

        protected abstract void UpdateEquationsInternal();
    }
}
