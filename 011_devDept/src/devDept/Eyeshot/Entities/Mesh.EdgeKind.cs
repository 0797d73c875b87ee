namespace devDept.Eyeshot.Entities
{
    public partial class Mesh : Entity
    {
        /// <summary>
        /// How an edge record relates to a cutting plane or to its chain: None (the default) marks
        /// a record no owner has claimed.
        /// </summary>
        internal enum EdgeKind
        {
            None,
            Start,
            End,
            Unknown,
            Intersection,
            P0OnPlane,
            P1OnPlane,
            Parallel
        }
    }
}
