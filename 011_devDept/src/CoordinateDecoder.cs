using System;
using devDept.Geometry;

/// <summary>
/// Decodes JT's Deering-coded unit normals: the octant gives the signs, the sextant which of the
/// six orderings of |x|, |y|, |z| applies, and theta and psi (numBits each) the direction inside
/// that sixth of the octant, looked up in a table of 2^8 + 1 steps.
/// </summary>
internal sealed class CoordinateDecoder
{
    private const int TableBits = 8;
    private const double PsiMax = 0.615479709;
    private static readonly double[] cosTheta, sinTheta, cosPsi, sinPsi;
    private readonly int numBits;

    static CoordinateDecoder()
    {
        int size = 1 << TableBits;
        cosTheta = new double[size + 1];
        sinTheta = new double[size + 1];
        cosPsi = new double[size + 1];
        sinPsi = new double[size + 1];
        for (int i = 0; i <= size; i++)
        {
            double theta = Math.Asin(Math.Tan(PsiMax * (size - i) / size));
            double psi = PsiMax * i / size;
            cosTheta[i] = Math.Cos(theta);
            sinTheta[i] = Math.Sin(theta);
            cosPsi[i] = Math.Cos(psi);
            sinPsi[i] = Math.Sin(psi);
        }
    }

    public CoordinateDecoder(int numBits)
    {
        this.numBits = numBits;
    }

    public Point3D ToPoint(int sextant, int octant, int theta, int psi)
    {
        // Codes of numBits are scaled to the table's 8 bits: with 6 bits, theta 5 is entry 20.
        int shift = TableBits - numBits;
        int t = shift >= 0 ? theta << shift : theta >> -shift;
        int p = shift >= 0 ? psi << shift : psi >> -shift;
        double xx = cosTheta[t] * cosPsi[p];
        double yy = sinPsi[p];
        double zz = sinTheta[t] * cosPsi[p];
        double x, y, z;
        switch (sextant)
        {
            case 1: x = zz; y = yy; z = xx; break;
            case 2: x = yy; y = xx; z = zz; break;
            case 3: x = yy; y = zz; z = xx; break;
            case 4: x = zz; y = xx; z = yy; break;
            case 5: x = xx; y = zz; z = yy; break;
            default: x = xx; y = yy; z = zz; break;
        }
        if ((octant & 4) == 0) x = -x;
        if ((octant & 2) == 0) y = -y;
        if ((octant & 1) == 0) z = -z;
        return new Point3D(x, y, z);
    }
}
