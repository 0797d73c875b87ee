using System.Collections.Generic;

/// <summary>
/// Undoes the JT int-coding predictors: the first four values are stored as they are, every later
/// value is its residual plus (or, for the Xor kinds, xor) the value predicted from the ones before.
/// </summary>
internal static class ChannelDecoder
{
    public static IList<int> ApplyPrediction(IList<int> residuals, ElementKind kind)
    {
        IList<int> result = new List<int>(residuals.Count);
        for (int i = 0; i < residuals.Count; i++)
        {
            if (kind == ElementKind.Null || i < 4)
            {
                result.Add(residuals[i]);
            }
            else if (kind == ElementKind.Xor1 || kind == ElementKind.Xor2)
            {
                result.Add(residuals[i] ^ Predict(result, i, kind));
            }
            else
            {
                result.Add(residuals[i] + Predict(result, i, kind));
            }
        }
        return result;
    }

    /// <summary>
    /// Stride1 carries the last step on: 3, 5 predict 7. StripIndex does the same two back while
    /// the step stays small, else it expects the next strip two on.
    /// </summary>
    private static int Predict(IList<int> values, int index, ElementKind kind)
    {
        int v1 = values[index - 1];
        int v2 = values[index - 2];
        int v4 = values[index - 4];
        switch (kind)
        {
            case ElementKind.Lag2:
            case ElementKind.Xor2:
                return v2;
            case ElementKind.Stride1:
                return v1 + (v1 - v2);
            case ElementKind.Stride2:
                return v2 + (v2 - v4);
            case ElementKind.StripIndex:
                if (v2 - v4 < 8 && v2 - v4 > -8)
                {
                    return v2 + (v2 - v4);
                }
                return v2 + 2;
            case ElementKind.Ramp:
                return index;
            default:
                return v1;
        }
    }
}
