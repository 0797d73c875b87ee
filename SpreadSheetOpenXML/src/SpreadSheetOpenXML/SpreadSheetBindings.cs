/*
 * Describes spreadsheet content and layout as plain objects whose constructors only copy their
 * arguments into public settable properties, with no checks. The cell kinds derive from
 * SpreadSheetCell and share a row, a column and a style name. Other types describe merged and
 * formatted ranges, column widths, row heights and named custom styles. The Open XML namespaces
 * and aliases are imported, but none of the types shown uses them.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Drawing = DocumentFormat.OpenXml.Drawing;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;
using A = DocumentFormat.OpenXml.Drawing;
using C = DocumentFormat.OpenXml.Drawing.Charts;
using C2010 = DocumentFormat.OpenXml.Office2010.Drawing.Charts;
using C2014 = DocumentFormat.OpenXml.Office2013.Drawing.Chart;

namespace SpreadSheetOpenXML
{
    /// <summary>
    /// Has no fields and only a constructor that does nothing, so creating one has no effect.
    /// </summary>
    public class SpreadSheetBindings
    {
        public SpreadSheetBindings()
        {
        }
    }

    //*********************************************************
    //TYPES OF SPREADSHEET CELLS

    public class SpreadSheetCell
    {
        /// <summary>
        /// Every cell kind forwards row, column and style here, and they are stored without range
        /// checks, so zero, negative or null values are kept as given.
        /// </summary>
        public SpreadSheetCell(int _row, int _col, string _style)
        {
            row = _row;
            col = _col;
            style = _style;
        }

        public int row { get; set; }
        public int col { get; set; }
        public string style { get; set; }
    }

    public class SpreadSheetCellText : SpreadSheetCell
    {
        /// <summary>
        /// The text is stored exactly as passed, including an empty or null string.
        /// </summary>
        public SpreadSheetCellText(int _row, int _col, string _text, string _style) : base(_row, _col, _style)
        {
            text = _text;
        }

        public string text { get; set; }
    }

    public class SpreadSheetCellNumber : SpreadSheetCell
    {
        public SpreadSheetCellNumber(int _row, int _col, double _number, string _style) : base(_row, _col, _style)
        {
            number = _number;
        }

        public double number { get; set; }
    }

    public class SpreadSheetCellCurrency : SpreadSheetCell
    {
        /// <summary>
        /// Has the same shape as SpreadSheetCellNumber, a double plus a style name, so only the
        /// runtime type tells a currency value apart from a plain number.
        /// </summary>
        public SpreadSheetCellCurrency(int _row, int _col, double _number, string _style) : base(_row, _col, _style)
        {
            number = _number;
        }

        public double number { get; set; }
    }

    public class SpreadSheetCellFormula : SpreadSheetCell
    {
        /// <summary>
        /// The formula string is kept verbatim; nothing here parses it or checks its syntax.
        /// </summary>
        public SpreadSheetCellFormula(int _row, int _col, string _formula, string _style) : base(_row, _col, _style)
        {
            formula = _formula;
        }

        public string formula { get; set; }
    }

    public class SpreadSheetCellImage : SpreadSheetCell
    {
        /// <summary>
        /// Passes an empty string as the base style, so the inherited style carries nothing for
        /// images; the path, offsets and maximum sizes are stored unchanged.
        /// </summary>
        public SpreadSheetCellImage(int _row, int _col, string _path, int _offsetX, int _offsetY, int _maxWidth, int _maxHeight) : base(_row, _col, "")
        {
            path = _path;
            offsetX = _offsetX;
            offsetY = _offsetY;
            maxWidth = _maxWidth;
            maxHeight = _maxHeight;
        }

        public string path { get; set; }
        public int offsetX { get; set; }
        public int offsetY { get; set; }
        public int maxWidth { get; set; }
        public int maxHeight { get; set; }
    }

    public class SpreadSheetCellChart : SpreadSheetCell
    {
        /// <summary>
        /// Also passes an empty base style and has its own titleStyle and legendStyle names
        /// instead. rows and cols are separate from the inherited row and col. The title and the
        /// start and end bounds for labels and values stay as strings, exactly as passed, with no
        /// parsing.
        /// </summary>
        public SpreadSheetCellChart(int _row, int _col, int _rows, int _cols, string _celTitle, string _celStartLabels, string _celEndLabels, string _celStartValues, string _celEndValues, string _titleStyle, string _legendStyle) : base(_row, _col, "")
        {
            rows = _rows;
            cols = _cols;
            celTitle = _celTitle;
            celStartLabels = _celStartLabels;
            celEndLabels = _celEndLabels;
            celStartValues = _celStartValues;
            celEndValues = _celEndValues;
            titleStyle = _titleStyle;
            legendStyle = _legendStyle;
        }

        public int rows { get; set; }
        public int cols { get; set; }
        public string celTitle { get; set; }
        public string celStartLabels { get; set; }
        public string celEndLabels { get; set; }
        public string celStartValues { get; set; }
        public string celEndValues { get; set; }
        public string titleStyle { get; set; }
        public string legendStyle { get; set; }
    }

    //************************************************
    //MERGED CELLS

    public class SpreadSheetMergedCell
    {
        /// <summary>
        /// Holds a reference pair and a target pair of row and column indexes; the constructor
        /// neither compares nor orders them, so a target before or equal to the reference is stored
        /// as is.
        /// </summary>
        public SpreadSheetMergedCell(int _cellRowRef, int _cellColRef, int _cellRowTarget, int _cellColTarget)
        {
            cellRowRef = _cellRowRef;
            cellColRef = _cellColRef;
            cellRowTarget = _cellRowTarget;
            cellColTarget = _cellColTarget;
        }

        public int cellRowRef { get; set; }
        public int cellColRef { get; set; }
        public int cellRowTarget { get; set; }
        public int cellColTarget { get; set; }
    }

    //************************************************
    //COLUMN WIDTH

    public class SpreadSheetColumnWidth
    {
        /// <summary>
        /// The width is a double, so a fractional value such as 12.5 is kept as is.
        /// </summary>
        public SpreadSheetColumnWidth(int _colIndex, double _width)
        {
            colIndex = _colIndex;
            width = _width;
        }

        public int colIndex { get; set; } //index of the column to be changed
        public double width { get; set; } //new column width
    }

    //************************************************
    //ROW HEIGHT

    public class SpreadSheetRowHeigth
    {
        /// <summary>
        /// The height is a double and is stored without any bounds check.
        /// </summary>
        public SpreadSheetRowHeigth(int _rowIndex, double _height)
        {
            rowIndex = _rowIndex;
            height = _height;
        }

        public int rowIndex { get; set; } //index of the row that will have the height changed
        public double height { get; set; } //new row height
    }

    //************************************************
    //FORMATED CELL

    public class SpreadSheetFormatedCell
    {
        /// <summary>
        /// Has the same four fields and constructor as SpreadSheetMergedCell, so only the type
        /// separates a formatted range from a merged one.
        /// </summary>
        public SpreadSheetFormatedCell(int _cellRowRef, int _cellColRef, int _cellRowTarget, int _cellColTarget)
        {
            cellRowRef = _cellRowRef;
            cellColRef = _cellColRef;
            cellRowTarget = _cellRowTarget;
            cellColTarget = _cellColTarget;
        }

        public int cellRowRef { get; set; }
        public int cellColRef { get; set; }
        public int cellRowTarget { get; set; }
        public int cellColTarget { get; set; }
    }


    //************************************************
    //CUSTOM STYLES 
    public class SpreadSheetCustomStyles
    {
        /// <summary>
        /// Font style, alignment, wrapping, fill and each border side arrive as integer codes, and
        /// the constructor copies them without checking their ranges.
        /// </summary>
        public SpreadSheetCustomStyles(string _styleName, string _fontName, int _fontSize, int _fontStyle, string _fontColor, string _backgroundColor,
            int _horizontalAlignment, int _verticalAlignment, int _wrapLine,
            int _applyFill, int _leftBorder, int _topBorder, int _bottomBorder, int _rightBorder,
            int _decimalPlaces)
        {
            styleName = _styleName;
            fontName = _fontName;
            fontSize = _fontSize;
            fontStyle = _fontStyle;
            fontColor = _fontColor;
            backgroundColor = _backgroundColor;
            horizontalAlignment = _horizontalAlignment;
            verticalAlignment = _verticalAlignment;
            // Assignment order differs from parameter order, but each border field takes its
            // matching argument, for example _leftBorder goes to cellLeftBorder.
            cellLeftBorder = _leftBorder;
            cellTopBorder = _topBorder;
            cellBottomBorder = _bottomBorder;
            cellRightBorder = _rightBorder;
            wrapLine = _wrapLine;
            applyFill = _applyFill;
            // The value passed as _decimalPlaces lands in customFormatId, so a call passing 2
            // leaves customFormatId at 2; there is no separate decimal places property.
            customFormatId = _decimalPlaces;
            // The fill, font and border ids come from no argument and always start at 0; they
            // change only through their setters.
            customFillId = 0;
            customFontId = 0;
            customBorderId = 0;
        }

        public string styleName { get; set; }
        public string fontName { get; set; }
        public int fontSize { get; set; }
        public int fontStyle { get; set; }
        public string fontColor { get; set; }
        public string backgroundColor { get; set; }
        public int horizontalAlignment { get; set; }
        public int verticalAlignment { get; set; }
        public int customFillId { get; set; }
        public int customFontId { get; set; }
        public int customBorderId { get; set; }
        public int cellLeftBorder { get; set; }
        public int cellTopBorder { get; set; }
        public int cellBottomBorder { get; set; }
        public int cellRightBorder { get; set; }
        public int wrapLine { get; set; }
        public int applyFill { get; set; }
        public int customFormatId { get; set; }
    }

}
