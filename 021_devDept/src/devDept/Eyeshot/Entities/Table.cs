using System;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities
{
    /// <summary>
    /// A table: a grid of cells laid on a plane, with the height of each row, the width of each
    /// column and the text style of each cell.
    /// </summary>
    [Serializable]
    public class Table : Entity
    {
        /// <summary>The way the rows follow each other.</summary>
        public enum flowDirection
        {
            /// <summary>Each row is below the previous one.</summary>
            Down,
            /// <summary>Each row is above the previous one.</summary>
            Up
        }

        private readonly string[,] styleNames;

        /// <summary>
        /// Creates a table of <paramref name="rows"/> by <paramref name="columns"/> cells on
        /// <paramref name="plane"/>; the cells have no text style of their own.
        /// </summary>
        public Table(Plane plane, int rows, int columns, double[] rowHeights, double[] columnWidths, double height, flowDirection direction)
        {
            Plane = plane;
            RowsHeights = rowHeights;
            ColumnsWidths = columnWidths;
            Height = height;
            Direction = direction;
            styleNames = new string[rows, columns];
        }

        /// <summary>Copy constructor.</summary>
        public Table(Table another) : base(another)
        {
            Plane = (Plane)another.Plane.Clone();
            RowsHeights = (double[])another.RowsHeights.Clone();
            ColumnsWidths = (double[])another.ColumnsWidths.Clone();
            Height = another.Height;
            Direction = another.Direction;
            styleNames = (string[,])another.styleNames.Clone();
        }

        public Plane Plane { get; set; }

        public double[] RowsHeights { get; }

        public double[] ColumnsWidths { get; }

        public double Height { get; set; }

        public flowDirection Direction { get; set; }

        /// <summary>Gets the number of rows.</summary>
        public int RowsNum
        {
            get { return styleNames.GetLength(0); }
        }

        /// <summary>Gets the number of columns.</summary>
        public int ColumnsNum
        {
            get { return styleNames.GetLength(1); }
        }

        /// <summary>Gets the name of the text style of a cell; null when the cell has none.</summary>
        public string GetStyleName(int row, int column)
        {
            return styleNames[row, column];
        }

        /// <summary>Sets the name of the text style of a cell.</summary>
        public void SetStyleName(int row, int column, string styleName)
        {
            styleNames[row, column] = styleName;
        }

        public override object Clone()
        {
            return new Table(this);
        }
    }
}
