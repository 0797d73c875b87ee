/*
 * Finds a parameter along a line built from an edge of a context, then writes the point at that
 * parameter into tmp. ProjectedModel fills a 3x3 matrix from the edge's three entries, derives an
 * origin and a direction from it, and scores a parameter u through Objective. EstimateParameters
 * computes two starting values from MomentMath results and hands the model to two Optimizer calls
 * that update y by reference. PointAt then turns y into the output point.
 */
using System;

internal sealed class ParameterEstimator
{
    public void EstimateParameters(Context2 solid, CellKey edge, double[] tmp, double FTOL, double XTOL)
    {
        double num3 = 0.0;
        double num5 = 0.0;
        double num2 = 0.0;
        double y = 0.0;
        ProjectedModel delegateobj = new ProjectedModel(solid, edge);
        CellKey.vsw(solid, 0, edge.wme(), ref num2, ref num3, ref num5);
        double x = MomentMath.jlp(num2, num3, num5);
        double z = MomentMath.jlo(num2, num3, num5);
        // Starting values, for example x = 6 gives sqrt(4) = 2 and z = 9 gives 3; they replace
        // num2 and num5 before the optimizer calls.
        num2 = Math.Sqrt(0.66666666666666663 * x);
        num5 = Math.Sqrt(z);
        Optimizer.acgf(ref num2, ref y, ref num5, delegateobj, 10U, ref FTOL);
        // Uses num2 and num5 as the first call left them, since both are passed by reference, so
        // the two calls must stay in this order.
        Optimizer.acgh(ref num2, ref y, ref num5, delegateobj, -XTOL, XTOL * (num5 - num2), ref FTOL);
        // The output point is origin + y times direction, with y as the optimizer calls left it.
        delegateobj.PointAt(y, 0, tmp);
    }

    internal sealed class ProjectedModel : ScoreHelper.ModelBase
    {
        // Fields
        private Matrix matrix = new Matrix(3U, 3U);
        private double[] origin = new double[3];
        private double[] direction = new double[3];
        private CellKey indices = new CellKey();

        // Methods
        public ProjectedModel(Context2 solid, CellKey edge)
        {
            for (uint num = 0; num < 3; num++)
            {
                ContourOps.lll(solid.aenl(edge.vsa(num)), solid, this.matrix.owe(num), this.matrix);
            }
            this.indices = new CellKey(0U, 1U, 2U);
            this.indices.vsr(this.matrix, this.origin);
            this.indices.vsk(this.matrix, ref this.direction);
            this.indices.vsg();
        }

        public void PointAt(double u, uint offset, double[] Px)
        {
            for (uint num = 0; num < 3; num++)
            {
                // Px must hold at least three entries; e.g. origin (1,0,0), direction (0,2,0) and
                // u = 3 give (1,6,0).
                Px[(int)num] = this.origin[(int)num] + u * this.direction[(int)num];
            }
        }

        public override double Objective(double u)
        {
            // A new array for each evaluation keeps calls from sharing a scratch point.
            double[] pX = new double[3];
            this.PointAt(u, 0, pX);
            return CellTemplate.__n901a05faac7e5b760c96923a(this.matrix, 0, this.indices.wme(), 0, pX);
        }
    }
}
