/*
 * Holds the pages produced by the reader in sheet order. The copy constructor reuses the source's
 * list, so both objects share the same pages.
 */
using System.Collections.Generic;

namespace SpreadSheetImportOpenXML
{
    public class Spreadsheet
    {
        public List<SpreadsheetPage> pages { get; set; }

        public Spreadsheet()
        {
            this.pages = new List<SpreadsheetPage>();
        }

        public Spreadsheet(Spreadsheet spreadsheet)
        {
            this.pages = spreadsheet.pages;
        }

        public int PagesCount()
        {
            return this.pages.Count;
        }
    }
}
