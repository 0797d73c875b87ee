/*
 * Solves the symmetric system [a00 a01; a01 a11]·(x, y) = (rhs0, rhs1) by Cramer's rule with a
 * supplied inverse determinant, then refines from the residual for at most iterations rounds.
 */
using System;

internal sealed class NewtonSolver
{
    public static void Refine(double a00, double a01, double a11, double invDet, double rhs0, double rhs1, ref double x, ref double y, uint iterations)
    {
        x = (a11 * rhs0 - a01 * rhs1) * invDet;
        y = (a00 * rhs1 - a01 * rhs0) * invDet;
        while (iterations-- != 0)
        {
            double residual0 = rhs0 - (a00 * x + a01 * y);
            double residual1 = rhs1 - (a01 * x + a11 * y);
            double deltaX = (a11 * residual0 - a01 * residual1) * invDet;
            double deltaY = (a00 * residual1 - a01 * residual0) * invDet;
            x += deltaX;
            y += deltaY;
            // Stops early once both corrections fall within 1e-12 of their component's size.
            if (Math.Abs(deltaX) <= 1E-12 * Math.Abs(x) && Math.Abs(deltaY) <= 1E-12 * Math.Abs(y))
            {
                break;
            }
        }
    }
}
