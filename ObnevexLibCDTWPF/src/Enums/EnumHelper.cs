/*
 * Returns every value of an enum type as a typed array.
 */
using System.Linq;

namespace Obnevex.LibCDT.WPF.Enums
{
    public static class EnumHelper
    {
        public static T[] GetValues<T>() where T : System.Enum
        {
            // Enum.GetValues returns an untyped Array, so Cast converts each element to T.
            return System.Enum.GetValues(typeof(T)).Cast<T>().ToArray();
        }
    }
}
