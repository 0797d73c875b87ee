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

        private readonly string[,] textStrings;

        private readonly double[,] textHeights;

        private readonly double[,] lineSpaceDistances;

        private readonly Text.alignmentType[,] alignments;

        /// <summary>The merged ranges of cells: first row, first column, last row, last column.</summary>
        private readonly System.Collections.Generic.List<int[]> mergedRanges = new System.Collections.Generic.List<int[]>();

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
            textStrings = new string[rows, columns];
            textHeights = new double[rows, columns];
            lineSpaceDistances = new double[rows, columns];
            alignments = new Text.alignmentType[rows, columns];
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
            textStrings = (string[,])another.textStrings.Clone();
            textHeights = (double[,])another.textHeights.Clone();
            lineSpaceDistances = (double[,])another.lineSpaceDistances.Clone();
            alignments = (Text.alignmentType[,])another.alignments.Clone();
            mergedRanges.AddRange(another.mergedRanges);
            HorzCellMargin = another.HorzCellMargin;
            VertCellMargin = another.VertCellMargin;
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

        /// <summary>Gets or sets the space between the text and the left and right sides of a cell.</summary>
        public double HorzCellMargin { get; set; }

        /// <summary>Gets or sets the space between the text and the top and bottom sides of a cell.</summary>
        public double VertCellMargin { get; set; }

        /// <summary>Gets the text of a cell; null when the cell has none.</summary>
        public string GetTextString(int row, int column)
        {
            return textStrings[row, column];
        }

        /// <summary>Sets the text of a cell.</summary>
        public void SetTextString(int row, int column, string text)
        {
            textStrings[row, column] = text;
        }

        /// <summary>Gets the text height of a cell.</summary>
        public double GetTextHeight(int row, int column)
        {
            return textHeights[row, column];
        }

        /// <summary>Sets the text height of a cell.</summary>
        public void SetTextHeight(int row, int column, double height)
        {
            textHeights[row, column] = height;
        }

        /// <summary>Gets the distance between the lines of text of a cell.</summary>
        public double GetLineSpaceDistance(int row, int column)
        {
            return lineSpaceDistances[row, column];
        }

        /// <summary>Sets the distance between the lines of text of a cell.</summary>
        public void SetLineSpaceDistance(int row, int column, double distance)
        {
            lineSpaceDistances[row, column] = distance;
        }

        /// <summary>Gets the alignment of the text of a cell.</summary>
        public Text.alignmentType GetAlignment(int row, int column)
        {
            return alignments[row, column];
        }

        /// <summary>Sets the alignment of the text of a cell.</summary>
        public void SetAlignment(int row, int column, Text.alignmentType alignment)
        {
            alignments[row, column] = alignment;
        }

        /// <summary>
        /// Merges the cells from (<paramref name="firstRow"/>, <paramref name="firstColumn"/>) to
        /// (<paramref name="lastRow"/>, <paramref name="lastColumn"/>) into one.
        /// </summary>
        public void MergeCells(int firstRow, int firstColumn, int lastRow, int lastColumn)
        {
            mergedRanges.Add(new[] { Math.Min(firstRow, lastRow), Math.Min(firstColumn, lastColumn), Math.Max(firstRow, lastRow), Math.Max(firstColumn, lastColumn) });
        }

        /// <summary>Tells whether a cell is part of merged cells.</summary>
        public bool IsMerged(int row, int column)
        {
            return FindMergedRange(row, column) != null;
        }

        /// <summary>
        /// Gives the range of the merged cells a cell is part of; a cell that is not merged gives
        /// itself.
        /// </summary>
        public void MergeRange(int row, int column, out int firstRow, out int firstColumn, out int lastRow, out int lastColumn)
        {
            int[] range = FindMergedRange(row, column) ?? new[] { row, column, row, column };
            firstRow = range[0];
            firstColumn = range[1];
            lastRow = range[2];
            lastColumn = range[3];
        }

        private int[] FindMergedRange(int row, int column)
        {
            foreach (int[] range in mergedRanges)
            {
                if (row >= range[0] && row <= range[2] && column >= range[1] && column <= range[3])
                    return range;
            }
            return null;
        }

        public override object Clone()
        {
            return new Table(this);
        }
    }
}
