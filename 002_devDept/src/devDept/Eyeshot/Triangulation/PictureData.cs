/*
 * Holds a fixed rows-by-columns grid of value-type cells together with its dimensions.
 */
using System.Diagnostics;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Eyeshot.Triangulation
{
    public class PictureData<T> where T : struct
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private T[,] pixels;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int rows;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int columns;

        public PictureData(int rows, int columns)
        {
            this.rows = rows;
            this.columns = columns;
            // Indexed as [row, column] with every cell starting at default(T); Pixels returns this
            // same array, so writes through it change the stored data.
            pixels = new T[rows, columns];
        }

        public T[,] Pixels
        {
            get { return pixels; }
        }

        public int Rows
        {
            get { return rows; }
        }

        public int Columns
        {
            get { return columns; }
        }
    }
}
