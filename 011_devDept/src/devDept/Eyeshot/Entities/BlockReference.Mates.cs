using devDept.Geometry.ConstraintSolver;

namespace devDept.Eyeshot.Entities
{
    public partial class BlockReference
    {
        /// <summary>The solver variables of the block reference as an assembly component; made when first asked for.</summary>
        [System.NonSerialized]
        private TransformationVariables transformationVariables;

        /// <summary>The rotation of the block reference as solver variables, the same object each time.</summary>
        internal TransformationVariables GetTransformationVariables()
        {
            if (transformationVariables == null)
                transformationVariables = new TransformationVariables(BlockName);
            return transformationVariables;
        }
    }
}
