using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    /// <summary>
    /// Drawing parameters of a silhouette pass: the silhouette thickness, whether hidden segments
    /// are kept and border edges skipped, and the frustum the silhouettes are clipped to.
    /// </summary>
    public class DrawSilhouettesParams : DrawParams
    {
        public DrawSilhouettesParams(Stack<BlockReference> parents) : base(parents)
        {
        }

        public float SilhoThickness { get; set; }

        public bool KeepHiddenSegments { get; set; }

        public bool SkipBorderEdges { get; set; }

        public FrustumParams FrustumParams { get; set; }
    }
}
