namespace devDept.Eyeshot.Entities
{
    public partial class Attribute
    {
        /// <summary>
        /// An attribute definition shows only in its block itself: drawn through a block
        /// reference (<paramref name="parents"/> not empty) the reference's values show instead.
        /// </summary>
        internal bool IsHidden(System.Collections.Generic.Stack<BlockReference> parents, Control.Workspace workspace)
        {
            return parents != null && parents.Count > 0;
        }
    }
}
