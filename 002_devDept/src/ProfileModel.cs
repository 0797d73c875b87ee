/*
 * A cached node that links a CoordinateSet to a PlaneDefinition by id and exports the pair.
 * Resolve advances one stage per call, from body text to two ids to the looked-up objects, and
 * must be called again until both objects are found. RunSolver then either hands the stored points
 * to a DimensionConstraint or writes a line holding the looked-up indices.
 */
using System;
using System.Collections;

internal sealed class ProfileModel : CachedNode
{
    private int firstId;
    private int secondId;
    internal CoordinateSet Geometry;
    internal PlaneDefinition Evaluator;
    private double[] basePoint;
    private double[] normalPoint;

    internal ProfileModel(int num, string nam, string desc, Hashtable param) : base(num, nam, desc, param)
    {
        firstId = -1;
        secondId = -1;

        Resolve();
    }

    public ProfileModel(double[] p, double[] n)
    {
        this.basePoint = p;
        this.normalPoint = n;
    }

    internal ProfileModel(double[] n, double d, double[] p)
    {
        this.Geometry = new CoordinateSet(n);
        this.Evaluator = new PlaneDefinition(ref d, ref p);
    }

    /// <summary>
    /// Only reaching Resolved sets IsActive. A Parsed node whose ids are missing from the Registry
    /// stays Parsed and is retried on the next call.
    /// </summary>
    internal override void Resolve()
    {
        IsActive = false;
        switch (Kind)
        {
            case ParseState2.Unparsed:
                string comparison = Body;

                int idx = comparison.IndexOf(Strings.GeneralMapping_COMMA1);

                // Drops characters from the front while COMMA1 still occurs anywhere, discarding
                // the text up to its last occurrence.
                while (idx > -1)
                {
                    comparison = comparison.Remove(0, 1);
                    idx = comparison.IndexOf(Strings.GeneralMapping_COMMA1);
                }

                idx = comparison.IndexOf(Strings.GeneralMapping_COMMA2);

                // Removes the character at each COMMA2 position.
                while (idx > -1)
                {
                    comparison = comparison.Remove(idx, 1);
                    idx = comparison.IndexOf(Strings.GeneralMapping_COMMA2);
                }

                string stringItem = string.Empty;

                ArgumentText.SplitFirstField(ref comparison, ref stringItem);

                stringItem = stringItem.Trim();
                // Each field loses its first character before parsing, so an empty field throws
                // ArgumentOutOfRangeException and a non-numeric one gives id -1.
                stringItem = stringItem.Remove(0, 1);

                int intItem;

                if (int.TryParse(stringItem, out intItem))
                {
                    firstId = intItem;
                }
                else
                {
                    firstId = -1;
                }

                ArgumentText.SplitFirstField(ref comparison, ref stringItem);

                stringItem = stringItem.Trim();
                stringItem = stringItem.Remove(0, 1);

                if (int.TryParse(stringItem, out intItem))
                {
                    secondId = intItem;
                }
                else
                {
                    secondId = -1;
                }

                IsActive = false;

                Kind = ParseState2.Parsed;

                break;

            case ParseState2.Parsed:

                this.Geometry = FindById(firstId, this.Registry) as CoordinateSet;
                this.Evaluator = FindById(secondId, this.Registry) as PlaneDefinition;

                if (this.Geometry != null && this.Evaluator != null)
                {
                    IsActive = true;
                    Kind = ParseState2.Resolved;
                }

                break;

            case ParseState2.Resolved:
                IsActive = true;
                break;

            default:
                break;
        }
    }

    internal void SetPoints(double[] point, double[] normal)
    {
        basePoint = point;
        normalPoint = normal;
    }

    internal int RunSolver(bool reverse)
    {
        int status = -1;

        if (reverse == true)
        {
            DimensionConstraint translator = new DimensionConstraint(new ConstraintContext(this), basePoint, normalPoint, true);
            translator.isReversed = true;
            status = translator.Emit();
        }
        else
        {
            string message;

            int index = -1;
            double[] n = new double[3];
            // The direction is normalPoint minus basePoint, so both must first be set by a
            // constructor or by SetPoints.
            ComputeDirection(basePoint, normalPoint, ref n);
            PlaneDefinition.FindIndex(n, ref index);

            int coordIndex = CoordinateSet.FindIndex(basePoint);

            message = string.Empty;

            status = GeometryExporter.WriteLabel(Strings.GeneralMappping_CLASSNAME, ref message);

            string text = string.Format(Strings.GeneralMapping_INDICIES, coordIndex, index);
            message += text;

            GeometryExporter.GetWriter().WriteLine(message);
        }

        return status;
    }

    private void ComputeDirection(double[] p1, double[] p2, ref double[] normal)
    {

        // The difference is not normalized: (1, 2, 3) to (4, 6, 3), for example, gives (3, 4, 0).
        double x = p2[0] - p1[0];
        double y = p2[1] - p1[1];
        double z = p2[2] - p1[2];

        normal[0] = x;
        normal[1] = y;
        normal[2] = z;
    }
}
