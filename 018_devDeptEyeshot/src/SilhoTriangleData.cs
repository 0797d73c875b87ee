/*
 * Holds arrays of silhouette triangles, edges, skip flags and screen areas.
 */
using devDept.Geometry;

namespace devDept.Eyeshot
{
    public class SilhoTriangleData
    {
        public SilhoTriangle[] Triangles;
        public SilhoEdge[] Edges;
        public bool[] ToSkip;
        public double[] ScreenAreas;

        public SilhoTriangleData()
        {
        }

        /// <summary>
        /// Shares the same Triangles and Edges arrays with copy; ToSkip and ScreenAreas stay null.
        /// </summary>
        public SilhoTriangleData(SilhoTriangleData copy)
        {
            Triangles = copy.Triangles;
            Edges = copy.Edges;
        }
    }
}
