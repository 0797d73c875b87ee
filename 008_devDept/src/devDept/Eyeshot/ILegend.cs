using System.Drawing;

namespace devDept.Eyeshot
{
    /// <summary>
    /// A legend as the plots that color entities by value see it: the colors of its table.
    /// </summary>
    public interface ILegend
    {
        /// <summary>
        /// Gets the colors of the legend, from the one of the lowest value to the one of the highest.
        /// </summary>
        Color[] GetColorTable();
    }
}
