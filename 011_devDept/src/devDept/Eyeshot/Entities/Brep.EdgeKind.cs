namespace devDept.Eyeshot.Entities
{
    public partial class Brep : Entity
    {
        /// <summary>
        /// What a boolean operation or a topology check made of an edge.
        /// </summary>
        internal enum EdgeKind
        {
            None,
            Unaffected,
            Split,
            StartLeftOver,
            EndLeftOver,
            Coincident,
            OnIntersection,
            OnBoundary,
            Manifold,
            NonManifold,
            Degenerate
        }
    }
}
