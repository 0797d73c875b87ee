extern alias Writer;
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentOpenXML;
using Xunit;
using Sheet = DocumentFormat.OpenXml.Spreadsheet;

namespace OfficeOpenXML.Tests
{
    public class OfficeFileTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "openxml-" + Guid.NewGuid().ToString("N"));

        public OfficeFileTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void WordFileHoldsItsTextTableAndHeader()
        {
            // GenerateFile takes the folder from the last backslash, as on the program's own host.
            string name = folder + "\\report.docx";
            var doc = new DocumentOpenXMLImpl();
            Assert.True(doc.GenerateFile(name));
            doc.SetDocumentProperties(21, 29, false, 2, 2, 2, 2);
            doc.AddStyle("titulo", (int)TextStyle.TITULO_1, "Arial", 16, true, false, false);
            doc.AddStyle("corpo", (int)TextStyle.CORPO_TEXTO, "Arial", 10, false, false, false);
            doc.AddStyle("tabela", (int)TextStyle.TEXTO_TABELA, "Arial", 9, false, false, false);
            // A header takes its content through a table: plain text always goes to the table or body.
            doc.CreateHeader();
            doc.CreateTable(10, (int)Alignment.CENTER);
            doc.AddTableRow();
            doc.AddTableCell(5);
            doc.SetCurrentTableCell(0, 0);
            doc.AddText("Header line", (int)Alignment.RIGHT, (int)TextStyle.CORPO_TEXTO);
            doc.EndTable();
            doc.EndHeader();
            doc.SetDocumentTitle("Title");
            doc.AddText("Body text", (int)Alignment.LEFT, (int)TextStyle.CORPO_TEXTO);
            doc.CreateTable(10, (int)Alignment.CENTER);
            doc.CreateColumn(5);
            doc.CreateColumn(5);
            doc.AddTableRow();
            doc.AddTableCell(5);
            doc.AddTableCell(5);
            doc.SetCurrentTableCell(0, 0);
            doc.AddText("a1", (int)Alignment.LEFT, (int)TextStyle.TEXTO_TABELA);
            doc.SetCurrentTableCell(0, 1);
            doc.AddText("b1", (int)Alignment.LEFT, (int)TextStyle.TEXTO_TABELA);
            doc.EndTable();
            Assert.True(doc.CloseFile());

            using (var word = WordprocessingDocument.Open(name, false))
            {
                Body body = word.MainDocumentPart.Document.Body;
                Assert.Contains("Title", body.Elements<Paragraph>().Select(p => p.InnerText));
                Assert.Contains("Body text", body.Elements<Paragraph>().Select(p => p.InnerText));
                Table table = body.Elements<Table>().Single();
                Assert.Equal(new[] { "a1", "b1" }, table.Descendants<TableCell>().Select(c => c.InnerText));
                Assert.Equal("Header line", word.MainDocumentPart.HeaderParts.Single().Header.InnerText);
            }
        }

        [Fact]
        public void WordFileWithHeaderAndAnyAlignmentIsValid()
        {
            string name = folder + "\\header.docx";
            var doc = new DocumentOpenXMLImpl();
            Assert.True(doc.GenerateFile(name));
            doc.AddStyle("corpo", (int)TextStyle.CORPO_TEXTO, "Arial", 10, false, false, false);
            doc.CreateHeader();
            doc.CreateTable(10, (int)Alignment.CENTER);
            doc.AddTableRow();
            doc.AddTableCell(5);
            doc.SetCurrentTableCell(0, 0);
            doc.AddText("Header line", (int)Alignment.RIGHT, (int)TextStyle.CORPO_TEXTO);
            doc.EndTable();
            doc.EndHeader();
            // Codes 4 (inherited) and -1 (unknown) set no justification of their own.
            doc.AddText("Inherited", (int)Alignment.INHERETED, (int)TextStyle.CORPO_TEXTO);
            doc.AddText("Unknown", (int)Alignment.UNKNOWN, (int)TextStyle.CORPO_TEXTO);
            // The section properties close the body, so the page is set up last.
            doc.SetDocumentProperties(21, 29, false, 2, 2, 2, 2);
            Assert.True(doc.CloseFile());

            using (var word = WordprocessingDocument.Open(name, false))
            {
                Assert.Empty(new OpenXmlValidator().Validate(word).Select(e => e.Description));
                Assert.Equal(new[] { "Inherited", "Unknown" }, word.MainDocumentPart.Document.Body.Elements<Paragraph>()
                    .Where(p => p.ParagraphProperties?.ParagraphStyleId != null).Select(p => p.InnerText));
            }
        }

        [Fact]
        public void SheetWrittenBy010IsReadBackBy013()
        {
            string name = Path.Combine(folder, "sheet.xlsx");
            var writer = new Writer::SpreadSheetImpl();
            writer.AddCustomStyle("plain", "Arial", 10, 0, "255,255,255", "0,0,0", 0, 0, 0, 0, 0, 0, 0, 0, 2);
            writer.AddCellTextByIndex(1, 1, "name", "plain");
            writer.AddCellNumberByIndex(1, 2, 1.5, "plain");
            writer.AddCellTextByIndex(2, 2, "last", "plain");
            Assert.True(writer.GenerateFile(name, "Data"));

            var sheet = new SpreadSheetImpl().Read(name);
            var cells = sheet.pages.Single().cells.Select(c => (c.row, c.col, c.text)).ToList();
            // The reader counts from zero and skips empty cells.
            Assert.Equal(new[] { (0, 0, "name"), (0, 1, "1.5"), (1, 1, "last") }, cells);
        }

        [Fact]
        public void ReaderTakesTheFormulaResultAndTheStoredColumn()
        {
            string name = Path.Combine(folder, "formula.xlsx");
            using (var document = SpreadsheetDocument.Create(name, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                var workbook = document.AddWorkbookPart();
                workbook.Workbook = new Sheet.Workbook();
                var worksheet = workbook.AddNewPart<WorksheetPart>();
                var row = new Sheet.Row { RowIndex = 1 };
                row.Append(new Sheet.Cell(new Sheet.CellFormula("1+1"), new Sheet.CellValue("2")) { CellReference = "A1" });
                row.Append(new Sheet.Cell(new Sheet.CellValue("7")) { CellReference = "C1" });
                worksheet.Worksheet = new Sheet.Worksheet(new Sheet.SheetData(row));
                workbook.Workbook.AppendChild(new Sheet.Sheets(new Sheet.Sheet { Id = workbook.GetIdOfPart(worksheet), SheetId = 1, Name = "Data" }));
            }

            var cells = new SpreadSheetImpl().Read(name).pages.Single().cells.Select(c => (c.row, c.col, c.text)).ToList();
            Assert.Equal(new[] { (0, 0, "2"), (0, 2, "7") }, cells);
        }

        [Fact]
        public void FormatedBorderReachesEveryCellOfItsRange()
        {
            string name = Path.Combine(folder, "borders.xlsx");
            var writer = new Writer::SpreadSheetImpl();
            writer.AddCustomStyle("plain", "Arial", 10, 0, "255,255,255", "0,0,0", 0, 0, 0, 0, 0, 0, 0, 0, 2);
            writer.AddCellTextByIndex(1, 1, "a1", "plain");
            writer.AddCellTextByIndex(2, 2, "b2", "plain");
            writer.AddFormatedBorder(1, 1, 2, 2);
            Assert.True(writer.GenerateFile(name, "Data"));

            using (var sheet = SpreadsheetDocument.Open(name, false))
            {
                var styles = sheet.WorkbookPart.WorkbookStylesPart.Stylesheet;
                var formats = styles.CellFormats.Elements<Sheet.CellFormat>().ToList();
                var borders = styles.Borders.Elements<Sheet.Border>().ToList();
                Assert.All(formats, f => Assert.InRange((int)f.BorderId.Value, 0, borders.Count - 1));
                foreach (var cell in sheet.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Sheet.Cell>())
                {
                    Assert.InRange((int)cell.StyleIndex.Value, 0, formats.Count - 1);
                    var border = borders[(int)formats[(int)cell.StyleIndex.Value].BorderId.Value];
                    Assert.Equal(Sheet.BorderStyleValues.Thin, border.BottomBorder.Style.Value);
                }
            }
        }
    }
}
