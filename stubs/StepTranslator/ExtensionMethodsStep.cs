// Stand-in for the STEP translator toolkit: writes a real number the way a STEP (ISO 10303-21) file spells it.
using System.Globalization;

namespace StepTranslator
{
    public static class ExtensionMethodsStep
    {
        /// <summary>
        /// Spells a number as a STEP REAL: invariant digits that always hold a decimal point, so 1 is
        /// "1." and 1E-05 is "1.E-05".
        /// </summary>
        public static string ToStringStep(this double value)
        {
            string text = value.ToString("R", CultureInfo.InvariantCulture);
            if (text.IndexOf('.') >= 0 || double.IsNaN(value) || double.IsInfinity(value))
                return text;
            int exponent = text.IndexOfAny(new[] { 'E', 'e' });
            return exponent < 0 ? text + "." : text.Insert(exponent, ".");
        }
    }
}
