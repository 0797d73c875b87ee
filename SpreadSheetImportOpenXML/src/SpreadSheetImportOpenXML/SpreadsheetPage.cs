/*
 * Holds the non-empty cells read from one sheet's data. CellsCount counts stored cells, not the
 * grid size, and the copy constructor shares the source's list.
 */
using System.Collections.Generic;

namespace SpreadSheetImportOpenXML
{
    public class SpreadsheetPage
    {
        public List<SpreadsheetCell> cells { get; set; }

        public SpreadsheetPage()
        {
            this.cells = new List<SpreadsheetCell>();
        }

        public SpreadsheetPage(SpreadsheetPage spreadsheetPage)
        {
            this.cells = spreadsheetPage.cells;
        }

        public int CellsCount()
        {
            return this.cells.Count;
        }
    }
}
