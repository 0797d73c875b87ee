/*
 * Computes the eigen decomposition of the symmetric 2x2 matrix [[a, b], [b, c]]. left gets the
 * eigenvalue of larger magnitude, right gets the other, and (cs, sn) is a unit eigenvector for
 * left. The instance holds no state. Example: a = 2, b = 0, c = 1 gives left 2, right 1 and (cs,
 * sn) = (-1, 0).
 */
using System;

internal sealed class SymmetricRotationSolver
{
    public SymmetricRotationSolver()
    {
    }
    public void ComputeGivensRotation(double a, double b, double c, ref double left, ref double right, ref double cs, ref double sn)
    {
        double absTwoB = 0.0;
        int sign1 = 0;
        double smallerAbs = 0.0;
        double largerAbs = 0.0;
        double absDifference = 0.0;
        double cotangent = 0.0;
        double root = 0.0;
        double difference = 0.0;
        double sum = 0.0;
        double temp = 0.0;
        double tangent = 0.0;
        double twoB = 0.0;
        sum = a + c;
        difference = a - c;
        absDifference = Math.Abs(difference);
        twoB = b + b;
        absTwoB = Math.Abs(twoB);
        if (Math.Abs(a) > Math.Abs(c))
        {
            largerAbs = a;
            smallerAbs = c;
        }
        else
        {
            largerAbs = c;
            smallerAbs = a;
        }
        // root is sqrt(difference² + (2b)²), factored by the larger term so that squaring cannot
        // overflow.
        if (absDifference > absTwoB)
        {
            root = absDifference * Math.Sqrt(1.0 + Math.Pow(absTwoB / absDifference, 2.0));
        }
        else if (absDifference < absTwoB)
        {
            root = absTwoB * Math.Sqrt(1.0 + Math.Pow(absDifference / absTwoB, 2.0));
        }
        else
        {
            root = absTwoB * Math.Sqrt(2.0);
        }
        // The larger-magnitude eigenvalue takes root with the sign of the trace. right then comes
        // from the determinant divided by left, which avoids subtracting nearly equal numbers. A
        // zero trace gives plus and minus root/2.
        if (sum < 0.0)
        {
            left = 0.5 * (sum - root);
            sign1 = -1;
            right = largerAbs / left * smallerAbs - b / left * b;
        }
        else if (sum > 0.0)
        {
            left = 0.5 * (sum + root);
            sign1 = 1;
            right = largerAbs / left * smallerAbs - b / left * b;
        }
        else
        {
            left = 0.5 * root;
            right = -0.5 * root;
            sign1 = 1;
        }
        int sign2;
        if (difference >= 0.0)
        {
            temp = difference + root;
            sign2 = 1;
        }
        else
        {
            temp = difference - root;
            sign2 = -1;
        }
        // Choosing between cotangent and tangent keeps the divided ratio at most 1 in magnitude; b
        // = 0 yields the identity rotation.
        if (Math.Abs(temp) > absTwoB)
        {
            cotangent = -twoB / temp;
            sn = 1.0 / Math.Sqrt(1.0 + cotangent * cotangent);
            cs = cotangent * sn;
        }
        else if (absTwoB == 0.0)
        {
            cs = 1.0;
            sn = 0.0;
        }
        else
        {
            tangent = -temp / twoB;
            cs = 1.0 / Math.Sqrt(1.0 + tangent * tangent);
            sn = tangent * cs;
        }
        // Equal signs mean the vector found belongs to the other eigenvalue, so it is turned by 90
        // degrees.
        if (sign1 == sign2)
        {
            tangent = cs;
            cs = -sn;
            sn = tangent;
        }
    }
}
