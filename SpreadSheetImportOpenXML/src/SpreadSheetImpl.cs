/*
 * Reads an Excel OpenXML workbook into a Spreadsheet object. Each SheetData that has children
 * becomes one page, and each cell with non-empty text is stored with a zero-based row and column.
 * The position fields are instance state that ReadSpreadsheet resets for every SheetData and that
 * ReadPage and ReadCell then advance. On any failure, Read logs the exception and returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

public class SpreadSheetImpl
{
    /// <summary>
    /// currentRow counts Row elements in the order they are read, not their row numbers, so rows
    /// missing from the XML do not leave gaps.
    /// </summary>
    int currentRow = 0;
    int currentCol = 0;

    public SpreadSheetImportOpenXML.Spreadsheet Read(string filePath)
    {
        var spreadsheet = new SpreadSheetImportOpenXML.Spreadsheet();

        try
        {
            // FileShare.ReadWrite lets the file open even while another process has it open for
            // writing.
            using (FileStream openStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(openStream, false))
            {
                spreadsheet = new SpreadSheetImportOpenXML.Spreadsheet();

                ReadSpreadsheet(document, spreadsheet);
            }
        }
        catch (Exception exception)
        {
            // Any exception, such as a missing file or a bad shared-string index, overwrites
            // logOpenXML.txt in the working directory.
            File.WriteAllText("logOpenXML.txt", exception.ToString());
            spreadsheet = null;
        }

        return spreadsheet;
    }

    private void ReadSpreadsheet(SpreadsheetDocument document, SpreadSheetImportOpenXML.Spreadsheet spreadsheet)
    {
        IEnumerable<Sheet> sheets = document.WorkbookPart.Workbook.Descendants<Sheet>();

        // This is null when the workbook has no shared-string part.
        var sharedStringTable = document.WorkbookPart.SharedStringTablePart?.SharedStringTable;

        foreach (var sheet in sheets)
        {
            WorksheetPart worksheetPart = (WorksheetPart)document.WorkbookPart.GetPartById(sheet.Id);

            foreach (var page in worksheetPart.Worksheet.Elements<SheetData>())
            {
                // Coordinates restart at zero for each page.
                currentRow = 0;
                currentCol = 0;

                ReadPage(page, sharedStringTable, spreadsheet);
            }
        }
    }

    private void ReadPage(SheetData page, SharedStringTable sharedStringTable, SpreadSheetImportOpenXML.Spreadsheet spreadsheet)
    {
        if (page.HasChildren)
        {
            var spreadsheetPage = new SpreadSheetImportOpenXML.SpreadsheetPage();

            foreach (Row row in page.Elements<Row>())
            {
                foreach (Cell cell in row.Elements<Cell>())
                {
                    ReadCell(cell, sharedStringTable, spreadsheetPage);
                }

                currentRow++;
                currentCol = 0;
            }

            spreadsheet.pages.Add(spreadsheetPage);
        }
    }

    private void ReadCell(Cell cell, SharedStringTable sharedStringTable, SpreadSheetImportOpenXML.SpreadsheetPage spreadsheetPage)
    {
        // Uses the stored value first, then the inline string text, then an empty string.
        string text = cell.CellValue?.InnerText ?? cell.InlineString?.InnerText ?? "";

        if (cell.CellReference != null && cell.CellReference.HasValue)
        {
            // For example, "C5" sets the column to 2, while a cell with no reference takes the
            // previous column plus one.
            currentCol = ColumnIndex(cell.CellReference.Value);
        }

        if (cell.DataType != null)
        {
            if (cell.DataType == CellValues.SharedString) {
                // A shared-string value is a zero-based index, so "3" picks the fourth table item.
                text = sharedStringTable.ElementAt(int.Parse(text)).InnerText;
            }
        }

        // Empty cells are skipped, so a page holds only non-empty cells.
        if (text != "") {
            var spreadsheetCell = new SpreadSheetImportOpenXML.SpreadsheetCell(currentRow, currentCol, text);

            spreadsheetPage.cells.Add(spreadsheetCell);
        }

        currentCol++;
    }

    private static int ColumnIndex(string reference)
    {
        int col = 0;
        foreach (char c in reference)
        {
            if (!char.IsLetter(c)) break;
            // Letters are read as base-26 digits with no zero: "AB" gives 1, then 1*26+2=28, and
            // the return yields 27. The first digit ends the loop.
            col = col * 26 + (char.ToUpperInvariant(c) - 'A' + 1);
        }
        return col - 1;
    }
}
