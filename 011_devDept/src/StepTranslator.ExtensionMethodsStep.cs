using System.Globalization;

namespace StepTranslator
{
    /// <summary>
    /// Number formatting for exchange-file output: invariant culture, shortest round-trip digits,
    /// and always a decimal point in the mantissa (1 is written 1., 1E-05 is written 1.E-05), as
    /// real values in these files require.
    /// </summary>
    internal static class ExtensionMethodsStep
    {
        public static string ToStringStep(this double value)
        {
            string text = value.ToString("R", CultureInfo.InvariantCulture);
            if (text.IndexOf('.') >= 0 || double.IsNaN(value) || double.IsInfinity(value))
            {
                return text;
            }
            int exponent = text.IndexOf('E');
            return exponent < 0 ? text + "." : text.Insert(exponent, ".");
        }
    }
}
