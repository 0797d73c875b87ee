/*
 * Holds a signed solid-angle computation for three points seen from an origin in a Geometry2, plus
 * a one-member settings enum.
 */
#nullable enable
internal class ConfigHost : ElementBase
{
    public ConfigHost()
    {
    }

    public static double ComputeSolidAngle(uint origin, uint first, uint second, uint third, Geometry2 geometry)
    {
        double[] u = new double[3];
        double[] v = new double[3];
        double[] w = new double[3];
        VectorKernels.DiffTriple(first, geometry, origin, geometry, 0U, u);
        VectorKernels.DiffTriple(second, geometry, origin, geometry, 0U, v);
        VectorKernels.DiffTriple(third, geometry, origin, geometry, 0U, w);
        VectorMath.Normalize(u);
        VectorMath.Normalize(v);
        VectorMath.Normalize(w);
        // Vectors from the origin to each point are normalized first; the triple product's sign
        // gives the orientation, and Atan2 keeps the full angle range for the final doubling.
        double triple = VectorKernels.TripleProduct(0U, u, 0U, v, 0U, w);
        VectorKernels.CopyWhole(v, w);
        VectorKernels.CopyWhole(u, v);
        double dot = VectorKernels.DotAll(v, w);
        return 2.0 * System.Math.Atan2(triple, dot);
    }

    public enum DimensionSettings
    {
        REFERENCE_DIM = 3
    }
}
