using System.Collections.Generic;

namespace devDept.Eyeshot.Entities
{
    public abstract partial class Entity
    {
        /// <summary>
        /// The decimal digits of a number that is not negative, most significant first: 60 gives
        /// { 6, 0 } and 0 gives { 0 }. The workspace draws counters with them, one image per digit.
        /// </summary>
        internal static int[] GetDigits(int number)
        {
            var digits = new List<int>();

            do
            {
                digits.Insert(0, number % 10);
                number /= 10;
            }
            while (number != 0);

            return digits.ToArray();
        }
    }
}
