/*
 * Holds a fixed grid of value-type cells, allocated once in the constructor and exposed with its
 * dimensions; callers read and write cells directly through the returned array.
 */
using System.Diagnostics;

namespace devDept.Eyeshot.Triangulation
{
    public class PictureData<T> where T : struct
    {
        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        T[,] pixels;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int rows;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int columns;

        #endregion

        #region Constructor

        public PictureData(int rows, int columns)
        {
            this.rows = rows;
            this.columns = columns;

            // Every cell starts at default(T). The field is set only here, so Rows and Columns
            // always match the array bounds.
            pixels = new T[rows, columns];
        }

        #endregion

        #region Properties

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

        #endregion
    }
}
