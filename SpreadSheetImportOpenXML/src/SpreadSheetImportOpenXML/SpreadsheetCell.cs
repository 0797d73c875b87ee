/*
 * Holds one non-empty cell's text with its zero-based row and column on the page. The copy
 * constructor copies each of the three fields.
 */
namespace SpreadSheetImportOpenXML
{
    public class SpreadsheetCell
    {
        public int row { get; set; }
        public int col { get; set; }
        public string text { get; set; }

        public SpreadsheetCell(int _row, int _col, string _text)
        {
            this.row = _row;
            this.col = _col;
            this.text = _text;
        }

        public SpreadsheetCell(SpreadsheetCell spreadsheetCell)
        {
            this.row = spreadsheetCell.row;
            this.col = spreadsheetCell.col;
            this.text = spreadsheetCell.text;
        }
    }
}
