extern alias Writer;
using System;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentOpenXML;
using Xunit;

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
    }
}
