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
        /// <summary>The faces the mate binds, one on each component.</summary>
        internal ConstraintData Data1, Data2;

        /// <summary>Whether the mate binds the faces the opposite way (for instance antiparallel).</summary>
        public bool Flipped { get; private set; }

        /// <summary>The name, built from the kind of mate and the components' block names.</summary>
        protected string name;

        internal Mate(ConstraintData data1, ConstraintData data2, bool flipped)
        {
            Data1 = data1;
            Data2 = data2;
            Flipped = flipped;
        }

        protected internal Mate(devDept.Serialization.MateSurrogate surrogate)
        {
            Data1 = surrogate.Data1;
            Data2 = surrogate.Data2;
            Flipped = surrogate.Flipped;
        }

        /// <summary>The component of the first face.</summary>
        internal devDept.Eyeshot.Entities.BlockReference Component1 => Data1.Component;

        /// <summary>The component of the second face.</summary>
        internal devDept.Eyeshot.Entities.BlockReference Component2 => Data2.Component;

        /// <summary>The serializable copy of the mate.</summary>
        public abstract devDept.Serialization.MateSurrogate ConvertToSurrogate();

        /// <summary>Sets the name from the mate's data.</summary>
        protected abstract void UpdateName();

        /// <summary>
        /// Binds the faces the other way: the name is made again and the equations are built anew
        /// when the solver next asks for them.
        /// </summary>
        public virtual void Flip()
        {
            Flipped = !Flipped;
            UpdateName();
            VectorEquations = null;
            ScalarEquations = null;
            ParamDerivatives = null;
        }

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
