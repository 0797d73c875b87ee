/*
 * Collects cell values, formulas, images, pie charts, merges, border ranges, custom styles, column
 * widths and row heights in memory through the public queueing methods, then writes them all to
 * one .xlsx workbook through the Open XML SDK when GenerateFile runs. GenerateFile creates the
 * package and its stylesheet, then FillSpreadSheetValues adds a worksheet, builds a grid of empty
 * placeholder cells sized by the largest row and column queued, and overwrites those placeholders
 * from the queues. The queues and the table size are instance state read at generation time, so
 * everything must be queued before GenerateFile is called. Most lookups on the open document go to
 * its first worksheet part. Exceptions during writing are logged to a text file and reported as
 * false.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SpreadSheetOpenXML;

/// <summary>
/// Nothing touches a file until GenerateFile, and the queues are not cleared afterwards, so a
/// second call writes the same content again plus anything queued since.
/// </summary>
public class SpreadSheetImpl
{
	/// <summary>
	/// Set at the start of every GenerateFile call, before the lock check, so it holds the target
	/// path even when that call fails.
	/// </summary>
	protected string lastModifiedDocument;
	/// <summary>
	/// Reset to zero by GenerateFile on each run.
	/// </summary>
	protected int sheetCount;
	/// <summary>
	/// Only grows, through UpdateTableSize; it decides how many placeholder cells each row gets and
	/// how many Column entries UpdateColumnsWidth emits.
	/// </summary>
	int tableColumnCount = 0;		//Contador de numero de colunas da tabela
	/// <summary>
	/// Only grows, through UpdateTableSize; InitTable creates exactly this many rows, numbered from
	/// 1.
	/// </summary>
	int tableRowCount = 0;		//Contador de numero de linhas da tabela
	
	/// <summary>
	/// Every queued item, including images and charts, is applied in insertion order, so a later
	/// entry for the same cell overwrites an earlier one.
	/// </summary>
	private List<SpreadSheetCell> cellList; 
	/// <summary>
	/// Each entry becomes one MergeCell range such as "A1:C2" after the grid exists.
	/// </summary>
	private List<SpreadSheetMergedCell> cellListMergedCells;
	/// <summary>
	/// Each entry is a rectangle whose cells get a new border format in UpdateFormatedCells.
	/// </summary>
	private List<SpreadSheetFormatedCell> cellListFormatedCells;
	/// <summary>
	/// Looked up by 1-based column index; when an index appears twice, the last entry wins.
	/// </summary>
	private List<SpreadSheetColumnWidth> listColumnWidth;
	/// <summary>
	/// Applied last, by row position, once all rows exist.
	/// </summary>
	private List<SpreadSheetRowHeigth> listRowHeigth;
	/// <summary>
	/// List position matters: GetCellIndexStyle turns a style name into 1 plus its position here,
	/// and the stylesheet is built from this same list.
	/// </summary>
	private List<SpreadSheetCustomStyles> listCustomStyles;

	/// <summary>
	/// All queues start empty and the table size at zero, so generating right away yields a sheet
	/// with no rows and no Column entries.
	/// </summary>
	public SpreadSheetImpl()
	{
		this.cellList = new List<SpreadSheetCell>();
		this.cellListMergedCells = new List<SpreadSheetMergedCell>();
		this.cellListFormatedCells = new List<SpreadSheetFormatedCell>();
		this.listColumnWidth = new List<SpreadSheetColumnWidth>();
		this.listRowHeigth = new List<SpreadSheetRowHeigth>();
		this.listCustomStyles = new List<SpreadSheetCustomStyles>();
	}

	/// <summary>
	/// Converts a zero-based column index to letters: 0 -&gt; "A", 25 -&gt; "Z", 26 -&gt; "AA", 701
	/// -&gt; "ZZ". It produces at most two letters.
	/// </summary>
	string ColumnStringIndex(int index)
	{
		string ColString = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		string ret = "";
		int count = ColString.Length;

		// From 26 on a prefix letter is needed; index / 26 - 1 picks it, e.g. 27 / 26 - 1 = 0 ->
		// "A".
		if(index >= count)
		{
			ret += ColString[index / count - 1];
		}

		// The last letter is the remainder, e.g. 27 % 26 = 1 -> "B", so 27 gives "AB".
		ret += ColString[index % count];
		return ret;
	}

	//Metodo que gerencia todo o processo de inserção do conteúdo da planilha e a grava no arquivo
	public bool GenerateFile(string document, string spreadSheetName)
	{
		//Armazena o último nome do documento utilizado, para caso não haja sucesso em escrever, poder relatar qual foi o nome do arquivo
		lastModifiedDocument = document;

		//Zerar a contagem de guias da planilha
		sheetCount = 0;
		
		// A missing file counts as unlocked, so a new path goes straight to creation; this check
		// runs outside the try block, so anything other than an IOException from it reaches the
		// caller.
		if(IsFileLocked(new FileInfo(document)))
		{
			return false;
		}

		// Create replaces any existing file at the path, which is why the lock check runs first.
		try
		{
			// Create a spreadsheet document by supplying the filepath.
			// By default, AutoSave = true, Editable = true, and Type = xlsx.
			using (SpreadsheetDocument spreadsheetDocument = SpreadsheetDocument.Create(document, SpreadsheetDocumentType.Workbook))
			{

				//Adiciona a parte do workbook ao arquivo
				WorkbookPart workbookPart = spreadsheetDocument.AddWorkbookPart();
				// The Sheets element must exist before UpdateWorkSheetPart, which reads it with
				// GetFirstChild and appends the new Sheet to it.
				workbookPart.Workbook = new Workbook();
				workbookPart.Workbook.Append(new Sheets());

				//Cria Estilos de formatação para as células
				WorkbookStylesPart workbookStyles = workbookPart.AddNewPart<WorkbookStylesPart>();
				// Styles are built from listCustomStyles at this point, so AddCustomStyle calls
				// made after GenerateFile starts are not in this file.
				CreateStyles(workbookStyles);
				
				//Salva as informações no documento
				workbookPart.Workbook.Save();

				// Adds the worksheet and all queued content; it runs inside the using block so the
				// content is part of the package when it is disposed.
				FillSpreadSheetValues(spreadsheetDocument, spreadSheetName);

				// Returning inside the using block still disposes the document, and with AutoSave
				// on the package is written to disk at that point.
				return true;
			}
		}
		catch(Exception ex)
		{
			// The log goes to a relative path, so it lands in the process working directory and
			// each failure overwrites the previous log.
			File.WriteAllText("logOpenXML.txt", ex.ToString());
			return false;
		}
	}
   
	//Cria Estilos de formatação para as células
	private void CreateStyles(WorkbookStylesPart workbookStyles)
	{
		// Number formats, fonts, fills and borders come first because the cell formats refer to
		// them by position.
		Stylesheet stylesheet = new Stylesheet();
		SpreadSheetStyles styles = new SpreadSheetStyles();

		NumberingFormats numberingFormat  = styles.GenerateNumberFormats();
		Fonts fonts = styles.GenerateFonts(listCustomStyles);
		Fills fills = styles.GenerateFills(listCustomStyles);
		Borders borders = styles.GenerateBorders(listCustomStyles);
		CellFormats cellFormats = styles.CreateCellStyleFormat(listCustomStyles);
        
		// Appended in the child order the SpreadsheetML stylesheet schema requires: numFmts,
		// fonts, fills, borders, cellXfs.
		stylesheet.Append(numberingFormat);
		stylesheet.Append(fonts);
		stylesheet.Append(fills);
		stylesheet.Append(borders);
		stylesheet.Append(cellFormats);

		workbookStyles.Stylesheet = stylesheet;
	}

	/// <summary>
	/// Builds the single worksheet: Columns, an empty SheetData and an empty MergeCells block, then
	/// registers it in the workbook under _sheetName.
	/// </summary>
	private void UpdateWorkSheetPart(SpreadsheetDocument spreadsheetDocument, string _sheetName)
	{
        // Add a new worksheet part to the workbook.
		WorksheetPart newWorksheetPart = spreadsheetDocument.WorkbookPart.AddNewPart<WorksheetPart>();
		newWorksheetPart.Worksheet = new Worksheet();
		// Column widths are computed from tableColumnCount here, so every cell must already be
		// queued.
		Columns columns = UpdateColumnsWidth();

		SheetData sheetData = new SheetData();
		MergeCells mergeCells = new MergeCells();
        mergeCells.Count = 0;
        	
		// The append order Columns, SheetData, MergeCells follows the worksheet schema order; a
		// drawing reference added later by GetDrawingsPart lands after MergeCells.
		newWorksheetPart.Worksheet.Append(columns);
		newWorksheetPart.Worksheet.Append(sheetData);
		
		newWorksheetPart.Worksheet.Append(mergeCells);

		Sheets sheets = spreadsheetDocument.WorkbookPart.Workbook.GetFirstChild<Sheets>();
		string relationshipId = spreadsheetDocument.WorkbookPart.GetIdOfPart(newWorksheetPart);

		// Get a unique ID for the new sheet.
		uint sheetId = 1;
		// Sheet ids must be unique in a workbook; with no sheets yet the id is 1, otherwise one
		// more than the largest, e.g. ids 1 and 3 give 4.
		if (sheets.Elements<Sheet>().Count() > 0)
		{
			sheetId = sheets.Elements<Sheet>().Select(s => s.SheetId.Value).Max() + 1;
		}

		Sheet sheet = new Sheet() { Id = relationshipId, SheetId = sheetId, Name = _sheetName };
		sheets.Append(sheet);
	}

	/// <summary>
	/// Picks the row by position in SheetData, not by its RowIndex attribute; _RowIndex is 1-based,
	/// so 1 selects the first row and the row must already exist.
	/// </summary>
	public void SetRowHeight(SpreadsheetDocument spreadsheetDocument, int _RowIndex, double _Height)
	{
		SheetData sheetData = spreadsheetDocument.WorkbookPart.WorksheetParts.First().Worksheet.Elements<SheetData>().First();
		sheetData.Elements<Row>().ElementAt(_RowIndex - 1).Height = _Height;
	}

	/// <summary>
	/// Only queues the height; UpdateRowsHeigth applies it after the grid is built.
	/// </summary>
	public void SetRowHeightByIndex(int _RowIndex, double _Height)
	{
		SpreadSheetRowHeigth spreadSheetCellRowHeigth = new SpreadSheetRowHeigth(_RowIndex, _Height);
		listRowHeigth.Add(spreadSheetCellRowHeigth);
	}

	/// <summary>
	/// Only queues the width; UpdateColumnsWidth reads it when the worksheet is created.
	/// </summary>
	public void SetColumnWidthByIndex(int _ColumnIndex, double _Width)
	{
		SpreadSheetColumnWidth spreadSheetColumnWidth = new SpreadSheetColumnWidth(_ColumnIndex, _Width);
		listColumnWidth.Add(spreadSheetColumnWidth);
	}

	//Metodo inicial para criar a referencia da tabela a partir do qual será feito a modificação de determinadas celulas a serem populadas posteriormente
	public void InitTable(SpreadsheetDocument spreadsheetDocument, int _NRows, int _NCols)
	{
		// Always works on the first worksheet part, which UpdateWorkSheetPart has just created.
		SheetData sheetData = spreadsheetDocument.WorkbookPart.WorksheetParts.First().Worksheet.Elements<SheetData>().First();
		CreateRows(sheetData, _NRows, _NCols);
	}

	//Criar determinado numero de celulas em uma determinada linha
	void CreateRows(SheetData sheetData, int _NRows, int _NCols)
	{
		// Rows are appended in ascending order, which the position-based lookups in GetRow,
		// SetRowHeight and UpdateFormatedCells depend on.
		for (int j = 1; j <= _NRows; j++)
		{
			var newRow = new Row();
			// RowIndex is 1-based and matches the loop counter, so row j sits at position j - 1.
			newRow.RowIndex = Convert.ToUInt32(j);
			newRow.DyDescent = 0.2;

			// Every placeholder gets style index 0; cells that receive no queued value keep it.
			CreateCellsWithReference(newRow, _NCols, j, 0);
			sheetData.Append(newRow);
		}
	}

	//Criar celulas em uma determinada linha com referencia
	void CreateCellsWithReference(Row row, int _col, int _rowCount, int _CellType)
	{
		for (int i = 0; i < _col; i++)
		{
			// Each cell gets an empty CellValue so later writers can set CellValue.Text directly,
			// and a reference such as "C4" that GetCellByRef matches on.
			row.Append(new Cell(new CellValue()) { CellReference = ColumnStringIndex(i) + Convert.ToString(_rowCount), StyleIndex = Convert.ToUInt32(_CellType) });
		}
	}

	//Métodos que adcionam as células a lista de células a serem editadas posteriormente
	public void AddCellTextByIndex(int _row, int _col, string _text, string _CellStyle)
	{
		// Rows and columns are 1-based; the table grows to cover the cell, e.g. text at (5, 3)
		// makes the grid at least 5 rows by 3 columns.
		SpreadSheetCellText spreadSheetCellString = new SpreadSheetCellText(_row, _col, _text, _CellStyle);
		this.cellList.Add(spreadSheetCellString);

		//Atualizar referencia de numero de linhas e colunas da tabela
		UpdateTableSize(_row, _col);
	}


	/// <summary>
	/// Queued like text; AddCellNumber writes the value with invariant culture when the file is
	/// generated.
	/// </summary>
	public void AddCellNumberByIndex(int _row, int _col, double _number, string _CellStyle)
	{
		SpreadSheetCellNumber spreadSheetCellInteger = new SpreadSheetCellNumber(_row, _col, _number, _CellStyle);
		this.cellList.Add(spreadSheetCellInteger);
		//Atualizar referencia de numero de linhas e colunas da tabela
		UpdateTableSize(_row, _col);
	}

	/// <summary>
	/// Stored as a separate item type, but written exactly like a number; the named style supplies
	/// the display format.
	/// </summary>
	public void AddCellCurrencyByIndex(int _row, int _col, double _number, string _CellStyle)
	{
		SpreadSheetCellCurrency spreadSheetCellCurrency = new SpreadSheetCellCurrency(_row, _col, _number, _CellStyle);
		this.cellList.Add(spreadSheetCellCurrency);
		//Atualizar referencia de numero de linhas e colunas da tabela
		UpdateTableSize(_row, _col);
	}

	/// <summary>
	/// The formula text is stored as given and written into a CellFormula element later.
	/// </summary>
	public void AddCellFormulaByIndex(int _row, int _col, string _formula, string _cellStyle)
	{
		SpreadSheetCellFormula spreadSheetCellFormula = new SpreadSheetCellFormula(_row, _col, _formula, _cellStyle);
		this.cellList.Add(spreadSheetCellFormula);
		//Atualizar referencia de numero de linhas e colunas da tabela
		UpdateTableSize(_row, _col);
	}

	/// <summary>
	/// Only the anchor cell (row, col) counts toward the table size; the picture's extent does not.
	/// </summary>
	public void AddCellImageByIndex(int row, int col, string path, int offsetX, int offsetY, int maxWidth, int maxHeight)
	{				
		SpreadSheetCellImage spreadSheetCellImage = new SpreadSheetCellImage(row, col, path, offsetX, offsetY, maxWidth, maxHeight);
		this.cellList.Add(spreadSheetCellImage);
		//Atualizar referencia de numero de linhas e colunas da tabela
		UpdateTableSize(row, col);
	}

	/// <summary>
	/// Only the top-left cell counts toward the table size; the rows by cols area the chart covers
	/// does not enlarge the grid. The label, value and title arguments are cell references used in
	/// chart formulas.
	/// </summary>
	public void AddCellChartByIndex(int row, int col, int rows, int cols, string celTitle, string celStartLabels, string celEndLabels,
		string celStartValues, string celEndValues, string titleStyle, string legendStyle)
	{				
		SpreadSheetCellChart spreadSheetCellChart = new SpreadSheetCellChart(row, col, rows, cols, celTitle, celStartLabels, celEndLabels, 
		celStartValues, celEndValues, titleStyle, legendStyle);
		cellList.Add(spreadSheetCellChart);
		//Atualizar referencia de numero de linhas e colunas da tabela
		UpdateTableSize(row, col);
	}

	/// <summary>
	/// Styles are referenced by name later; GetCellIndexStyle and GetCellStyle take the first style
	/// with a given name, so a repeated name never wins.
	/// </summary>
	public void AddCustomStyle(string _StyleName, string _FontName, int _fontSize, int _fontStyle, 
								string _backgroundColor, string _fontColor, int _horizontalAlignement, int _verticalAlignement, 
								int _wrapLine, int _applyFill, int _leftBorder, int _topBorder, int _bottomBorder, int _rightBorder, int _decimalPlaces)
	{
		// Arguments are passed by position, so their order must match the constructor's parameter
		// list.
		SpreadSheetCustomStyles spreadSheetCustomStyle = new SpreadSheetCustomStyles(_StyleName, _FontName, 
																			_fontSize, _fontStyle, _fontColor,
																			_backgroundColor, _horizontalAlignement, _verticalAlignement, 
																			_wrapLine, _applyFill, _leftBorder, _topBorder, _bottomBorder, _rightBorder, _decimalPlaces);
		listCustomStyles.Add(spreadSheetCustomStyle);
	}

	/// <summary>
	/// Cells in the rectangle from (_cellRowRef, _cellColRef) to (_cellRowTarget, _cellColTarget),
	/// inclusive and 1-based, get new border formats in UpdateFormatedCells.
	/// </summary>
	public void AddFormatedBorder(int _cellRowRef, int _cellColRef, int _cellRowTarget, int _cellColTarget)
	{
		SpreadSheetFormatedCell spreadSheetFormatedCell = new SpreadSheetFormatedCell(_cellRowRef, _cellColRef, _cellRowTarget, _cellColTarget);
		cellListFormatedCells.Add(spreadSheetFormatedCell);
	}
	
	/// <summary>
	/// Overwrites a placeholder created by InitTable; GetCellByRef throws if the cell lies outside
	/// the grid.
	/// </summary>
	public void AddCellText(SpreadsheetDocument spreadsheetDocument, int row, int col, string _text, string _CellStyle)
	{
		Cell theCell = GetCellByRef(spreadsheetDocument, row, col);

		// The text goes into CellValue rather than a shared-string table, so no shared-string part
		// is needed.
		theCell.DataType = CellValues.String;
		theCell.CellValue.Text = _text;
		theCell.StyleIndex = Convert.ToUInt32(GetCellIndexStyle(_CellStyle));
	}

	/// <summary>
	/// Sets the style before the value; the order of these assignments does not matter for the
	/// output.
	/// </summary>
	public void AddCellNumber(SpreadsheetDocument spreadsheetDocument, int row, int col, double _number, string _CellStyle)
	{
		Cell theCell = GetCellByRef(spreadsheetDocument, row, col);

		theCell.StyleIndex = Convert.ToUInt32(GetCellIndexStyle(_CellStyle));
		theCell.DataType = CellValues.Number;
		// Invariant culture keeps the dot as decimal separator, e.g. 1234.5 becomes "1234.5" and
		// not "1234,5" under a comma-decimal culture.
		theCell.CellValue.Text = _number.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Same output as AddCellNumber; only the style passed in differs.
	/// </summary>
	public void AddCellCurrency(SpreadsheetDocument spreadsheetDocument, int row, int col, double _number, string _CellStyle)
	{
		Cell theCell = GetCellByRef(spreadsheetDocument, row, col);

		theCell.StyleIndex = Convert.ToUInt32(GetCellIndexStyle(_CellStyle));
		theCell.DataType = CellValues.Number; 
		theCell.CellValue.Text = _number.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	public void AddCellFormula(SpreadsheetDocument spreadsheetDocument, int _row, int _col, string _formula, string _cellStyle)
	{
		Cell theCell = GetCellByRef(spreadsheetDocument, _row, _col);

		//Remove o Valor existente da celula
		theCell.Elements<CellValue>().First().Remove();
		// A fresh empty value is appended after the formula because the cell schema puts the
		// formula element before the value element.
		CellValue cellValue = new CellValue();
		cellValue.Text = "";

		theCell.StyleIndex = Convert.ToUInt32(GetCellIndexStyle(_cellStyle));
		theCell.DataType = CellValues.Number;

		// Leaving AlwaysCalculateArray false keeps the formula an ordinary one rather than an
		// array formula.
		CellFormula cellFormula = new CellFormula();
		cellFormula.AlwaysCalculateArray = false;
		cellFormula.Text = _formula;
		// Formula first, value second, matching the required child order of a cell.
		theCell.Append(cellFormula);
		theCell.Append(cellValue);
	}

	/// <summary>
	/// Replaces the placeholder's text so a missing image is visible in the sheet instead of being
	/// skipped silently.
	/// </summary>
	void AddImageNotFoundMessage(SpreadsheetDocument spreadsheetDocument, int row, int col, string imagePath)
	{
		Cell cell = GetCellByRef(spreadsheetDocument, row, col);
		cell.CellValue.Text = "Image not found: '" + imagePath + "'";
	}
	
	/// <summary>
	/// Drawing object ids within one drawing part must be unique; this returns one more than the
	/// highest existing id, or 1 when the drawing is empty, e.g. ids 1 and 2 give 3.
	/// </summary>
	DocumentFormat.OpenXml.UInt32Value ImageId(DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing worksheetDrawing)
	{
		var descendants = worksheetDrawing.Descendants<DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualDrawingProperties>();
		return descendants.Count() > 0 ? descendants.Max(p => p.Id.Value) + 1 : 1;
	}

	/// <summary>
	/// Adds an image part to the drawing part and copies the file's bytes into it; the stream is
	/// closed as soon as the copy ends.
	/// </summary>
	ImagePart LoadImage(DrawingsPart drawingsPart, string path)
	{
		ImagePart imagePart = drawingsPart.AddImagePart(ImagePartType.Bmp);

		using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
		{
			imagePart.FeedData(stream);
		}

		return imagePart;
	}

	/// <summary>
	/// Picks one uniform scale factor from the requested pixel limits; a value of 0 or less means
	/// no limit on that side.
	/// </summary>
	float MinReductionFactor(System.Drawing.Bitmap bmp, int customWidthInPixels, int customHeightInPixels)
	{
		float factor = 1.0f;

		if (customWidthInPixels > 0)
		{
			// A width limit alone can shrink or enlarge, e.g. a 200 px wide image with limit 400
			// gives 2.0.
			factor = customWidthInPixels / (float)bmp.Width;
		}

		if (customHeightInPixels > 0)
		{
			float factor2 = customHeightInPixels / (float)bmp.Height;

			// A height limit only replaces the factor when it is smaller, so with both limits the
			// tighter wins: a 200x100 image with limits 100x100 gives min(0.5, 1.0) = 0.5; with
			// only a height limit the factor never exceeds 1.
			if (factor2 < factor)
			{
				factor = factor2;
			}
		}

		return factor;
	}

	/// <summary>
	/// Results come back through the ref parameters in EMU, already scaled, so the aspect ratio is
	/// kept.
	/// </summary>
	void CalcImageSize(ref long widthInEmu, ref long heightInEmu, int customWidthInPixels, int customHeightInPixels, string path)
	{
		// The bitmap is opened only to read pixel size and DPI, then disposed.
		System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(path);
		float factor = MinReductionFactor(bmp, customWidthInPixels, customHeightInPixels);

		widthInEmu = (long)(PixelToEmu(bmp.Width, bmp.HorizontalResolution) * factor);
		heightInEmu = (long)(PixelToEmu(bmp.Height, bmp.VerticalResolution) * factor);

		bmp.Dispose();
	}

	/// <summary>
	/// Example: 100 px at 96 DPI gives 100 * 9525 = 952500 EMU, i.e. about 1.04 inch.
	/// </summary>
	private long PixelToEmu(int value, float resolution)
	{
		// 1 inch = 914400 EMU
		// 1 pixel = 914400 / resolution (dots per inch)
		return (long)(value * (914400.0f / resolution));
	}

	/// <summary>
	/// Builds a picture anchored to one cell with a fixed size; the marker is zero-based, so row 1,
	/// col 1 anchors at A1, and the offsets in EMU shift the picture inside that cell.
	/// </summary>
	private DocumentFormat.OpenXml.Drawing.Spreadsheet.OneCellAnchor DrawsImage(string imagePath, int row, int col, long offsetX, long offsetY, long extentsCx, long extentsCy,
		DocumentFormat.OpenXml.UInt32Value imageId, ImagePart imagePart, DrawingsPart drawingsPart)
	{
		DocumentFormat.OpenXml.Drawing.Spreadsheet.OneCellAnchor oneCellAnchor = new DocumentFormat.OpenXml.Drawing.Spreadsheet.OneCellAnchor(
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.FromMarker()
			{
				ColumnId = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnId((col - 1).ToString()),
				RowId = new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowId((row - 1).ToString()),
				ColumnOffset = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnOffset(offsetX.ToString()),
				RowOffset = new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowOffset(offsetY.ToString())
			},
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.Extent() { Cx = extentsCx, Cy = extentsCy },

			new DocumentFormat.OpenXml.Drawing.Spreadsheet.Picture
			{
				NonVisualPictureProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureProperties(
				new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualDrawingProperties { Id = imageId, Name = "Picture " + imageId, Description = imagePath },
				new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureDrawingProperties(new DocumentFormat.OpenXml.Drawing.PictureLocks { NoChangeAspect = true })),
				BlipFill = new DocumentFormat.OpenXml.Drawing.Spreadsheet.BlipFill(new DocumentFormat.OpenXml.Drawing.Blip() { Embed = drawingsPart.GetIdOfPart(imagePart), CompressionState = DocumentFormat.OpenXml.Drawing.BlipCompressionValues.Print }, new DocumentFormat.OpenXml.Drawing.Stretch(new DocumentFormat.OpenXml.Drawing.FillRectangle())),
				ShapeProperties = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ShapeProperties(new DocumentFormat.OpenXml.Drawing.Transform2D(new DocumentFormat.OpenXml.Drawing.Offset() { X = 0, Y = 0 }, new DocumentFormat.OpenXml.Drawing.Extents() { Cx = extentsCx, Cy = extentsCy }), new DocumentFormat.OpenXml.Drawing.PresetGeometry { Preset = DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Rectangle })
			},

			new DocumentFormat.OpenXml.Drawing.Spreadsheet.ClientData()
		);

		return oneCellAnchor;
	}

	/// <summary>
	/// Series order 0: the chart has a single series.
	/// </summary>
	DocumentFormat.OpenXml.Drawing.Charts.Order GenerateOrder()
	{
		DocumentFormat.OpenXml.Drawing.Charts.Order order = new DocumentFormat.OpenXml.Drawing.Charts.Order()
		{
			Val = new UInt32Value((uint)0)
		};

		return order;
	}

	/// <summary>
	/// Series index 0, matching the order of the single series.
	/// </summary>
	DocumentFormat.OpenXml.Drawing.Charts.Index GenerateIndex()
	{
		DocumentFormat.OpenXml.Drawing.Charts.Index index = new DocumentFormat.OpenXml.Drawing.Charts.Index()
		{
			Val = new UInt32Value((uint)0)
		};

		return index;
	}

	/// <summary>
	/// Series name taken from one cell; the sheet name is quoted so names with spaces still form a
	/// valid reference.
	/// </summary>
	DocumentFormat.OpenXml.Drawing.Charts.SeriesText GenerateTitle(string spreadsheetName, string celTitle)
	{
		DocumentFormat.OpenXml.Drawing.Charts.Formula formula = new DocumentFormat.OpenXml.Drawing.Charts.Formula();
		// Example: sheet "Sales" and cell "$B$1" give 'Sales'!$B$1.
		formula.Text = "'" + spreadsheetName + "'!" + celTitle;

		DocumentFormat.OpenXml.Drawing.Charts.StringCache stringCache = new DocumentFormat.OpenXml.Drawing.Charts.StringCache();

		DocumentFormat.OpenXml.Drawing.Charts.PointCount pointCount = new DocumentFormat.OpenXml.Drawing.Charts.PointCount()
		{
			Val = (uint)1
		};

		stringCache.Append(pointCount);

		DocumentFormat.OpenXml.Drawing.Charts.StringReference stringReference = new DocumentFormat.OpenXml.Drawing.Charts.StringReference();
		stringReference.Append(formula);
		stringReference.Append(stringCache);

		DocumentFormat.OpenXml.Drawing.Charts.SeriesText seriesText = new DocumentFormat.OpenXml.Drawing.Charts.SeriesText();
		seriesText.Append(stringReference);

		return seriesText;
	}

	/// <summary>
	/// Category labels come from a cell range such as 'Sales'!A2:A4.
	/// </summary>
	private DocumentFormat.OpenXml.Drawing.Charts.CategoryAxisData GenerateLabels(string spreadsheetName, string celStartLabels, string celEndLabels)
	{
		DocumentFormat.OpenXml.Drawing.Charts.Formula formula = new DocumentFormat.OpenXml.Drawing.Charts.Formula();
		formula.Text = "'" + spreadsheetName + "'!" + celStartLabels + ":" + celEndLabels;

		DocumentFormat.OpenXml.Drawing.Charts.StringCache stringCache = new DocumentFormat.OpenXml.Drawing.Charts.StringCache();

		// The string cache declares a count of 3 whatever the range spans, and holds no cached
		// points.
		DocumentFormat.OpenXml.Drawing.Charts.PointCount pointCount = new DocumentFormat.OpenXml.Drawing.Charts.PointCount()
		{
			Val = (uint)3
		};

		stringCache.Append(pointCount);

		DocumentFormat.OpenXml.Drawing.Charts.StringReference stringReference = new DocumentFormat.OpenXml.Drawing.Charts.StringReference();
		stringReference.Append(formula);
		stringReference.Append(stringCache);

		DocumentFormat.OpenXml.Drawing.Charts.CategoryAxisData categoryAxisData = new DocumentFormat.OpenXml.Drawing.Charts.CategoryAxisData();
		categoryAxisData.Append(stringReference);
		return categoryAxisData;
	}

	/// <summary>
	/// Numeric values come from a cell range such as 'Sales'!B2:B4; the number cache, like the
	/// labels, declares 3 points and holds none.
	/// </summary>
	private DocumentFormat.OpenXml.Drawing.Charts.Values GenerateValues(string spreadsheetName, string celStartValues, string celEndValues)
	{
		DocumentFormat.OpenXml.Drawing.Charts.Formula formula = new DocumentFormat.OpenXml.Drawing.Charts.Formula();
		formula.Text = "'" + spreadsheetName + "'!" + celStartValues + ":" + celEndValues;

		DocumentFormat.OpenXml.Drawing.Charts.NumberingCache numberingCache = new DocumentFormat.OpenXml.Drawing.Charts.NumberingCache();

		DocumentFormat.OpenXml.Drawing.Charts.PointCount pointCount = new DocumentFormat.OpenXml.Drawing.Charts.PointCount()
		{
			Val = (uint)3
		};

		numberingCache.Append(pointCount);

		DocumentFormat.OpenXml.Drawing.Charts.NumberReference numberReference = new DocumentFormat.OpenXml.Drawing.Charts.NumberReference();
		numberReference.Append(formula);
		numberReference.Append(numberingCache);

		DocumentFormat.OpenXml.Drawing.Charts.Values values = new DocumentFormat.OpenXml.Drawing.Charts.Values();
		values.Append(numberReference);
		return values;
	}

	/// <summary>
	/// Only overwrites the ref values when the style name is found; otherwise the caller's defaults
	/// stay.
	/// </summary>
	void GetStyleProperties(string styleName, ref string fontName, ref int fontSize, ref bool fontIsBold, ref bool fontIsItalic)
	{
		SpreadSheetCustomStyles cellStyle = GetCellStyle(styleName);

		if (cellStyle != null)
		{
			fontName = cellStyle.fontName;
			// DrawingML font size is in hundredths of a point, so a style size of 12 becomes 1200.
			fontSize = cellStyle.fontSize * 100;
			// For fontStyle values 0 to 7 these lists are the numbers with bit 1 set (bold) and
			// bit 2 set (italic): 3 is bold and italic, 4 is neither.
			fontIsBold = cellStyle.fontStyle == 1 || cellStyle.fontStyle == 3 || cellStyle.fontStyle == 5 || cellStyle.fontStyle == 7;
			fontIsItalic = cellStyle.fontStyle == 2 || cellStyle.fontStyle == 3 || cellStyle.fontStyle == 6 || cellStyle.fontStyle == 7;
		}
	}

	/// <summary>
	/// Builds a legend on the right that overlays the plot area, with text in the named style or
	/// Arial 10 pt.
	/// </summary>
	DocumentFormat.OpenXml.Drawing.Charts.Legend FormatLegend(string legendStyle)
	{
		// set default font
		string fontName = "Arial";
		// set default size
		int fontSize = 1000;
		bool fontIsBold = false;
		bool fontIsItalic = false;
		// The defaults above survive when legendStyle matches no queued style.
		GetStyleProperties(legendStyle, ref fontName, ref fontSize, ref fontIsBold, ref fontIsItalic);

		DocumentFormat.OpenXml.Drawing.DefaultRunProperties defaultRunProperties = new DocumentFormat.OpenXml.Drawing.DefaultRunProperties() { FontSize = fontSize, Bold = fontIsBold, Italic = fontIsItalic };
		DocumentFormat.OpenXml.Drawing.LatinFont latinFont = new DocumentFormat.OpenXml.Drawing.LatinFont() { Typeface = fontName };
		defaultRunProperties.Append(latinFont);

		DocumentFormat.OpenXml.Drawing.ParagraphProperties paragraphProperties = new DocumentFormat.OpenXml.Drawing.ParagraphProperties();
		paragraphProperties.Append(defaultRunProperties);

		// The end-of-paragraph language only tags the text; it does not change the font.
		DocumentFormat.OpenXml.Drawing.EndParagraphRunProperties endParagraphRunProperties = new DocumentFormat.OpenXml.Drawing.EndParagraphRunProperties() { Language = "pt-BR" };

		DocumentFormat.OpenXml.Drawing.Paragraph paragraph = new DocumentFormat.OpenXml.Drawing.Paragraph();
		paragraph.Append(paragraphProperties);
		paragraph.Append(endParagraphRunProperties);

		DocumentFormat.OpenXml.Drawing.Charts.TextProperties textProperties = new DocumentFormat.OpenXml.Drawing.Charts.TextProperties();
		DocumentFormat.OpenXml.Drawing.BodyProperties bodyProperties = new DocumentFormat.OpenXml.Drawing.BodyProperties();
		DocumentFormat.OpenXml.Drawing.ListStyle listStyle = new DocumentFormat.OpenXml.Drawing.ListStyle();
		textProperties.Append(bodyProperties);
		textProperties.Append(listStyle);
		textProperties.Append(paragraph);

		DocumentFormat.OpenXml.Drawing.Charts.Legend legend = new DocumentFormat.OpenXml.Drawing.Charts.Legend();

		DocumentFormat.OpenXml.Drawing.Charts.LegendPosition legendPosition = new DocumentFormat.OpenXml.Drawing.Charts.LegendPosition()
		{ Val = DocumentFormat.OpenXml.Drawing.Charts.LegendPositionValues.Right };

		DocumentFormat.OpenXml.Drawing.Charts.Overlay overlay = new DocumentFormat.OpenXml.Drawing.Charts.Overlay() { Val = true };

		legend.Append(legendPosition);
		legend.Append(overlay);
		legend.Append(textProperties);

		return legend;
	}

	/// <summary>
	/// Builds the chart title formatting, in the named style or Arial 14 pt; the title does not
	/// overlap the plot area.
	/// </summary>
	DocumentFormat.OpenXml.Drawing.Charts.Title FormatTitle(string titleStyle)
	{
		// set default font
		string fontName = "Arial";
		// set default size
		int fontSize = 1400;
		bool fontIsBold = false;
		bool fontIsItalic = false;
		GetStyleProperties(titleStyle, ref fontName, ref fontSize, ref fontIsBold, ref fontIsItalic);

		DocumentFormat.OpenXml.Drawing.DefaultRunProperties defaultRunProperties = new DocumentFormat.OpenXml.Drawing.DefaultRunProperties() { FontSize = fontSize, Bold = fontIsBold, Italic = fontIsItalic };
		DocumentFormat.OpenXml.Drawing.LatinFont latinFont = new DocumentFormat.OpenXml.Drawing.LatinFont() { Typeface = fontName };
		defaultRunProperties.Append(latinFont);

		DocumentFormat.OpenXml.Drawing.ParagraphProperties paragraphProperties = new DocumentFormat.OpenXml.Drawing.ParagraphProperties();
		paragraphProperties.Append(defaultRunProperties);

		DocumentFormat.OpenXml.Drawing.EndParagraphRunProperties endParagraphRunProperties = new DocumentFormat.OpenXml.Drawing.EndParagraphRunProperties() { Language = "pt-BR" };

		DocumentFormat.OpenXml.Drawing.Paragraph paragraph = new DocumentFormat.OpenXml.Drawing.Paragraph();
		paragraph.Append(paragraphProperties);
		paragraph.Append(endParagraphRunProperties);

		DocumentFormat.OpenXml.Drawing.Charts.TextProperties textProperties = new DocumentFormat.OpenXml.Drawing.Charts.TextProperties();
		DocumentFormat.OpenXml.Drawing.BodyProperties bodyProperties = new DocumentFormat.OpenXml.Drawing.BodyProperties();
		DocumentFormat.OpenXml.Drawing.ListStyle listStyle = new DocumentFormat.OpenXml.Drawing.ListStyle();
		textProperties.Append(bodyProperties);
		textProperties.Append(listStyle);
		textProperties.Append(paragraph);

		DocumentFormat.OpenXml.Drawing.Charts.Title title = new DocumentFormat.OpenXml.Drawing.Charts.Title();

		DocumentFormat.OpenXml.Drawing.Charts.Overlay overlay = new DocumentFormat.OpenXml.Drawing.Charts.Overlay() { Val = false };
		title.Append(overlay);
		title.Append(textProperties);
		return title;
	}

	/// <summary>
	/// Draws a solid outline around the chart area in the theme's Text1 color.
	/// </summary>
	DocumentFormat.OpenXml.Drawing.Charts.ShapeProperties GenerateBorderProperties()
	{
		DocumentFormat.OpenXml.Drawing.Charts.ShapeProperties shapeProperties1 = new DocumentFormat.OpenXml.Drawing.Charts.ShapeProperties();
		DocumentFormat.OpenXml.Drawing.Outline outline1 = new DocumentFormat.OpenXml.Drawing.Outline();

		DocumentFormat.OpenXml.Drawing.SolidFill solidFill1 = new DocumentFormat.OpenXml.Drawing.SolidFill();
		DocumentFormat.OpenXml.Drawing.SchemeColor schemeColor1 = new DocumentFormat.OpenXml.Drawing.SchemeColor() { Val = DocumentFormat.OpenXml.Drawing.SchemeColorValues.Text1 };

		solidFill1.Append(schemeColor1);
		outline1.Append(solidFill1);

		shapeProperties1.Append(outline1);
		return shapeProperties1;
	}


	/// <summary>
	/// Anchors the chart between two cell corners so it stretches with the cells; row and column
	/// arguments are zero-based marker values.
	/// </summary>
	void AddChartInSpreadsheet(DrawingsPart drawingsPart, ChartPart chartPart, int startRow, int startColumn, int endRow, int endColumn)
	{

		// The drawing root is created on first use, since charts and images share one drawing part
		// per worksheet.
		if (drawingsPart.WorksheetDrawing == null)
		{
			drawingsPart.WorksheetDrawing = new DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing();
		}

		DocumentFormat.OpenXml.Drawing.Spreadsheet.TwoCellAnchor twoCellAnchor1 =
			drawingsPart.WorksheetDrawing.AppendChild<DocumentFormat.OpenXml.Drawing.Spreadsheet.TwoCellAnchor>(
		new DocumentFormat.OpenXml.Drawing.Spreadsheet.TwoCellAnchor());

		// FromMarker and ToMarker must be the first children of the anchor, before the graphic
		// frame.
		twoCellAnchor1.Append(new DocumentFormat.OpenXml.Drawing.Spreadsheet.FromMarker(
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnId(startColumn.ToString()),
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnOffset("0"),
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowId(startRow.ToString()),
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowOffset("0")));

		twoCellAnchor1.Append(new DocumentFormat.OpenXml.Drawing.Spreadsheet.ToMarker(
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnId(endColumn.ToString()),
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.ColumnOffset("0"),
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowId(endRow.ToString()),
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.RowOffset("0")));

		DocumentFormat.OpenXml.Drawing.Spreadsheet.GraphicFrame graphicFrame1 =
			twoCellAnchor1.AppendChild<DocumentFormat.OpenXml.Drawing.Spreadsheet.GraphicFrame>(
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.GraphicFrame());

		graphicFrame1.Macro = "";

		// The drawing id is taken from the start row, so it is unique only as long as drawings
		// start on different rows.
		graphicFrame1.Append(
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualGraphicFrameProperties(
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualDrawingProperties
			{
				Id =
					new DocumentFormat.OpenXml.UInt32Value((uint)startRow),
				Name = "Chart"
			},
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualGraphicFrameDrawingProperties()
			));

		graphicFrame1.Append(
			new DocumentFormat.OpenXml.Drawing.Spreadsheet.Transform(
			new DocumentFormat.OpenXml.Drawing.Offset() { X = 0, Y = 0 },
			new DocumentFormat.OpenXml.Drawing.Extents() { Cx = 0, Cy = 0 }));

		// The URI marks the graphic data as a chart, and the Id links it to the chart part through
		// the drawing part's relationship.
		graphicFrame1.Append(
			new DocumentFormat.OpenXml.Drawing.Graphic(
				new DocumentFormat.OpenXml.Drawing.GraphicData(
					new DocumentFormat.OpenXml.Drawing.Charts.ChartReference()
					{ Id = drawingsPart.GetIdOfPart(chartPart) }
					) { Uri = "http://schemas.openxmlformats.org/drawingml/2006/chart" }));

		twoCellAnchor1.Append(new DocumentFormat.OpenXml.Drawing.Spreadsheet.ClientData());
	}

	/// <summary>
	/// Returns the worksheet's drawing part, creating it and its &lt;drawing&gt; reference in the
	/// sheet on first use, so images and charts reuse one part.
	/// </summary>
	DocumentFormat.OpenXml.Packaging.DrawingsPart GetDrawingsPart(DocumentFormat.OpenXml.Packaging.WorksheetPart worksheetPart)
	{
		DocumentFormat.OpenXml.Packaging.DrawingsPart drawingsPart = worksheetPart.DrawingsPart;

		if (drawingsPart == null)
		{
			drawingsPart = worksheetPart.AddNewPart<DocumentFormat.OpenXml.Packaging.DrawingsPart>();

			DocumentFormat.OpenXml.Spreadsheet.Worksheet worksheet = worksheetPart.Worksheet;
			worksheet.Append(
			new DocumentFormat.OpenXml.Spreadsheet.Drawing { Id = worksheetPart.GetIdOfPart(drawingsPart) });
		}

		return drawingsPart;
	}

	/// <summary>
	/// Builds a pie chart with one series whose name, labels and values are formulas on the named
	/// sheet, then returns the chart part for anchoring.
	/// </summary>
	DocumentFormat.OpenXml.Packaging.ChartPart CreateChart(DrawingsPart drawingsPart, string spreadsheetName, string celTitle, string celStartLabels, string celEndLabels, string celStartValues, string celEndValues, 
		string titleStyle, string legendStyle)
	{
		DocumentFormat.OpenXml.Packaging.ChartPart chartPart = drawingsPart.AddNewPart<DocumentFormat.OpenXml.Packaging.ChartPart>();

		chartPart.ChartSpace = new DocumentFormat.OpenXml.Drawing.Charts.ChartSpace();
		chartPart.ChartSpace.Append(
		new DocumentFormat.OpenXml.Drawing.Charts.EditingLanguage()
		{ Val = new DocumentFormat.OpenXml.StringValue("pt-BR") });

		DocumentFormat.OpenXml.Drawing.Charts.Chart chart = new DocumentFormat.OpenXml.Drawing.Charts.Chart();
		chartPart.ChartSpace.Append(chart);
		chartPart.ChartSpace.Append(GenerateBorderProperties());
		DocumentFormat.OpenXml.Drawing.Charts.RoundedCorners roundedCorners1 = new DocumentFormat.OpenXml.Drawing.Charts.RoundedCorners() { Val = false };
		chartPart.ChartSpace.Append(roundedCorners1);
		chart.Append(FormatTitle(titleStyle));
		chart.Append(new DocumentFormat.OpenXml.Drawing.Charts.AutoTitleDeleted() { Val = false });

		DocumentFormat.OpenXml.Drawing.Charts.PlotArea plotArea = chart.AppendChild<DocumentFormat.OpenXml.Drawing.Charts.PlotArea>(
		new DocumentFormat.OpenXml.Drawing.Charts.PlotArea());

		DocumentFormat.OpenXml.Drawing.Charts.Layout layout = plotArea.AppendChild<DocumentFormat.OpenXml.Drawing.Charts.Layout>(
		new DocumentFormat.OpenXml.Drawing.Charts.Layout());

		DocumentFormat.OpenXml.Drawing.Charts.PieChart pieChart = plotArea.AppendChild<DocumentFormat.OpenXml.Drawing.Charts.PieChart>(
		new DocumentFormat.OpenXml.Drawing.Charts.PieChart());

		DocumentFormat.OpenXml.Drawing.Charts.PieChartSeries pieChartSeries = new DocumentFormat.OpenXml.Drawing.Charts.PieChartSeries();
		pieChartSeries.Append(GenerateIndex());
		pieChartSeries.Append(GenerateOrder());
		pieChartSeries.Append(GenerateTitle(spreadsheetName, celTitle));
		pieChartSeries.Append(GenerateLabels(spreadsheetName, celStartLabels, celEndLabels));
		pieChartSeries.Append(GenerateValues(spreadsheetName, celStartValues, celEndValues));

		pieChart.Append(pieChartSeries);
		chart.Append(FormatLegend(legendStyle));

		chart.Append(
		new DocumentFormat.OpenXml.Drawing.Charts.PlotVisibleOnly()
		{ Val = new DocumentFormat.OpenXml.BooleanValue(true) });

		return chartPart;
	}

	/// <summary>
	/// Adds the chart to the sheet whose name matches spreadsheetName, found through its
	/// relationship id.
	/// </summary>
	void AddCellChart(DocumentFormat.OpenXml.Packaging.SpreadsheetDocument spreadsheetDocument, string spreadsheetName,
		int row, int col, int rows, int cols, string celTitle, string celStartLabels, string celEndLabels,
		string celStartValues, string celEndValues, string titleStyle, string legendStyle)
	{

		IEnumerable<DocumentFormat.OpenXml.Spreadsheet.Sheet> sheets =
			spreadsheetDocument.WorkbookPart.Workbook.Descendants<DocumentFormat.OpenXml.Spreadsheet.Sheet>().
			Where(s => (string)s.Name == spreadsheetName);
		// When no sheet has that name the chart is dropped without any message.
		if (sheets.Count() <= 0)
		{
			return;
		}

		DocumentFormat.OpenXml.Packaging.WorksheetPart worksheetPart = (DocumentFormat.OpenXml.Packaging.WorksheetPart)
			(spreadsheetDocument.WorkbookPart.GetPartById((string)sheets.First().Id));

		DocumentFormat.OpenXml.Packaging.DrawingsPart drawingsPart = GetDrawingsPart(worksheetPart);

		DocumentFormat.OpenXml.Packaging.ChartPart chartPart = 
		CreateChart(drawingsPart, spreadsheetName, celTitle, celStartLabels, celEndLabels, celStartValues, celEndValues,
		titleStyle, legendStyle);

		// Converts 1-based cell coordinates to zero-based markers: row 2, col 3 with 10 rows and 5
		// cols gives a chart from column 2, row 1 to column 7, row 11.
		AddChartInSpreadsheet(drawingsPart, chartPart, row - 1, col - 1, row - 1 + rows, col - 1 + cols);
	}

	/// <summary>
	/// Places an image on the first worksheet, scaled to fit maxWidth by maxHeight pixels and
	/// shifted by the pixel offsets.
	/// </summary>
	private void AddCellImage(DocumentFormat.OpenXml.Packaging.SpreadsheetDocument spreadsheetDocument, 
		int row, int col, string path, int offsetXInPixels, int offsetYInPixels,
		int maxWidthInPixels, int maxHeightInPixels)
	{
		// A missing file writes a message into the anchor cell instead of failing the whole
		// generation.
		if (!File.Exists(path))
		{
			AddImageNotFoundMessage(spreadsheetDocument, row, col, path);
			return;
		}

		WorksheetPart worksheetPart = spreadsheetDocument.WorkbookPart.WorksheetParts.First();
		DrawingsPart drawingsPart = GetDrawingsPart(worksheetPart);

		if (drawingsPart.WorksheetDrawing == null)
		{
			drawingsPart.WorksheetDrawing = new DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing();
		}

		// This bitmap is opened only to read its resolution for the offsets; CalcImageSize opens
		// the file again for the size.
		System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(path);

		long offsetX = PixelToEmu(offsetXInPixels, bmp.VerticalResolution);
		long offsetY = PixelToEmu(offsetYInPixels, bmp.HorizontalResolution);

		bmp.Dispose();

		long extentsCx = 0;
		long extentsCy = 0;
		// Both extents start at 0 and are always overwritten through the ref parameters.
		CalcImageSize(ref extentsCx, ref extentsCy, maxWidthInPixels, maxHeightInPixels, path);

		DocumentFormat.OpenXml.Drawing.Spreadsheet.WorksheetDrawing worksheetDrawing = drawingsPart.WorksheetDrawing;
		// The id must be computed before the new anchor is appended, otherwise the new picture
		// would count itself.
		DocumentFormat.OpenXml.UInt32Value imageId = ImageId(worksheetDrawing);
		ImagePart imagePart = LoadImage(drawingsPart, path);

		DocumentFormat.OpenXml.Drawing.Spreadsheet.OneCellAnchor oneCellAnchor = DrawsImage(path, row, col, offsetX, offsetY, extentsCx, extentsCy, imageId, imagePart, drawingsPart);

		worksheetDrawing.Append(oneCellAnchor);
	}
	
	/// <summary>
	/// Reads the first character as the column letter and the rest as the row, so "C7" selects the
	/// seventh row; references must have a one-letter column.
	/// </summary>
	public Cell GetCellByRef(SpreadsheetDocument _doc, String _ref)
	{
		string columnName = _ref.Substring(1, _ref.Length - 1);

		// The row number becomes a zero-based position for GetRow, e.g. "7" -> 6.
		uint rowIndex = Convert.ToUInt32(columnName) - 1;
		Row row = GetRow(_doc.WorkbookPart.WorksheetParts.First().Worksheet, rowIndex);
		return row.Elements<Cell>().Where(c => String.Compare
			   (c.CellReference.Value, _ref, true) == 0).First();
	}

	/// <summary>
	/// Both row and col are 1-based: (3, 2) looks in the third row for the cell "B3", compared
	/// case-insensitively; First throws when the cell is not in the grid.
	/// </summary>
	public Cell GetCellByRef(SpreadsheetDocument _doc, int row, int col)
	{
		//Linha que se deseja atualizar
		uint actualRow = Convert.ToUInt32(row);
		Row newRow = GetRow(_doc.WorkbookPart.WorksheetParts.First().Worksheet, actualRow - 1);
		return newRow.Elements<Cell>().Where(c => String.Compare(c.CellReference.Value, ColumnStringIndex(col - 1) + Convert.ToString(row), true) == 0).First();
	}

	//Junta celulas na tabela
	public void MergeCells(int _cellRowRef, int _cellColRef, int _cellRowTarget, int _cellColTarget, string _Style)
	{
		// Fills every cell of the rectangle except the top-left one with an empty text cell in
		// _Style, so the whole merged area carries the style and the grid grows to cover it; (1,1)
		// to (2,3) queues 5 fillers.
		SpreadSheetMergedCell spreadSheetMergedCell = new SpreadSheetMergedCell(_cellRowRef, _cellColRef, _cellRowTarget, _cellColTarget);
		// The fillers are queued now, so text queued earlier for a non-anchor cell in the range is
		// overwritten by "" when the values are applied.
		for (int i = _cellRowRef; i <= _cellRowTarget; i++)
        {
            for (int j = _cellColRef; j <= _cellColTarget; j++)
            if (!(i == _cellRowRef && j == _cellColRef))
                     AddCellTextByIndex(i, j, "", _Style);
        }
		this.cellListMergedCells.Add(spreadSheetMergedCell);
	}

	/// <summary>
	/// Appends one range, such as "A1:C2", to the MergeCells block that UpdateWorkSheetPart
	/// created.
	/// </summary>
	public void MergeCells(SpreadsheetDocument spreadsheetDocument, string celules)
	{
		MergeCells mergeCells = spreadsheetDocument.WorkbookPart.WorksheetParts.First().Worksheet.Elements<MergeCells>().First();
		MergeCell mergeCell = new MergeCell() { Reference = celules };
		mergeCells.Append(mergeCell);
	}

	/// <summary>
	/// Selects by position among the SheetData rows, not by RowIndex, and throws when the position
	/// is past the last row.
	/// </summary>
	private static Row GetRow(Worksheet worksheet, UInt32 rowIndex)
	{
		return worksheet.GetFirstChild<SheetData>().Elements<Row>().ElementAt((int)rowIndex);
	}

	/// <summary>
	/// Both indexes are zero-based positions within the sheet data.
	/// </summary>
	private static Cell GetCell(Worksheet worksheet, UInt32 colIndex, UInt32 rowIndex)
	{
		Row row = GetRow(worksheet, rowIndex);
		if (row == null)
			return null;
		return row.Elements<Cell>().ElementAt((int)colIndex);
	}

	//Atualiza geometria da tabela
	void UpdateTableSize(int _row, int _col)
	{
		// Keeps the maximum row and column seen, so queue order does not affect the final grid
		// size.
		if (_row > tableRowCount)
			tableRowCount = _row;
		if (_col > tableColumnCount)
			tableColumnCount = _col;
	}

	//Cria referencia de string de alcance de celulas mescladas
	string CreateReferenceCelules(int _cellRowRef, int _cellColRef, int _cellRowTarget, int _cellColTarget)
	{
		// Both corners are 1-based: (1,1) to (2,3) gives "A1:C2".
		string celStart = ColumnStringIndex(_cellColRef - 1) + Convert.ToString(_cellRowRef);
		string celEnd = ColumnStringIndex(_cellColTarget - 1) + Convert.ToString(_cellRowTarget);
		return (celStart + ":" + celEnd);
	}

	//Cria referencia de string da celula
	string CreateStringReferenceCell(int _row, int _col)
	{
		// Example: row 3, column 2 gives "B3".
		return (ColumnStringIndex(_col - 1) + Convert.ToString(_row));
	}

	/// <summary>
	/// Runs before cell values are written, but the ranges only refer to cell references, so the
	/// order of merge and value does not change the result.
	/// </summary>
	void UpdateMergedCells(SpreadsheetDocument spreadsheetDocument)
	{
		for (int i = 0; i < cellListMergedCells.Count; i++)
		{
			string mergedCells = CreateReferenceCelules(cellListMergedCells.ElementAt(i).cellRowRef,
				cellListMergedCells.ElementAt(i).cellColRef, cellListMergedCells.ElementAt(i).cellRowTarget,
				cellListMergedCells.ElementAt(i).cellColTarget);
			MergeCells(spreadsheetDocument, mergedCells);
		}
	}

	/// <summary>
	/// Dispatches on the runtime type of the queued item; an item of a type not listed here is
	/// ignored.
	/// </summary>
	void UpdateCellValues(DocumentFormat.OpenXml.Packaging.SpreadsheetDocument spreadsheetDocument, SpreadSheetCell item,
		string spreadsheetName)
	{
		SpreadSheetCellText cellText = item as SpreadSheetCellText;
		if (cellText != null)
		{
			AddCellText(spreadsheetDocument, cellText.row, cellText.col, cellText.text, cellText.style);
			return;
		}

		SpreadSheetCellNumber cellNumber = item as SpreadSheetCellNumber;
		if (cellNumber != null)
		{
			AddCellNumber(spreadsheetDocument, cellNumber.row, cellNumber.col, cellNumber.number, cellNumber.style);
			return;
		}

		SpreadSheetCellCurrency cellCurrency = item as SpreadSheetCellCurrency;
		if (cellCurrency != null)
		{
			AddCellCurrency(spreadsheetDocument, cellCurrency.row, cellCurrency.col, cellCurrency.number, cellCurrency.style);
			return;
		}

		SpreadSheetCellFormula cellFormula = item as SpreadSheetCellFormula;
		if (cellFormula != null)
		{
			AddCellFormula(spreadsheetDocument, cellFormula.row, cellFormula.col, cellFormula.formula, cellFormula.style);
			return;
		}

		SpreadSheetCellImage cellImg = item as SpreadSheetCellImage;
		if (cellImg != null)
		{
			AddCellImage(spreadsheetDocument, 
				cellImg.row, cellImg.col, cellImg.path, cellImg.offsetX, cellImg.offsetY, 
				cellImg.maxWidth, cellImg.maxHeight);
			return;
		}

		SpreadSheetCellChart cellChart = item as SpreadSheetCellChart;
		if (cellChart != null)
		{
			// The sheet name is passed along because chart formulas and the sheet lookup in
			// AddCellChart both need it.
			AddCellChart(spreadsheetDocument, spreadsheetName, cellChart.row, cellChart.col, cellChart.rows, cellChart.cols, 
				cellChart.celTitle, cellChart.celStartLabels, cellChart.celEndLabels, 
				cellChart.celStartValues, cellChart.celEndValues, cellChart.titleStyle, cellChart.legendStyle);
			return;
		}
	}

	/// <summary>
	/// For every queued rectangle, walks all cells and gives each cell inside it a new border and a
	/// new cell format that points at that border.
	/// </summary>
	void UpdateFormatedCells(SpreadsheetDocument spreadsheetDocument)
	{
		foreach (SpreadSheetFormatedCell formatedCell in cellListFormatedCells)
		{
			// Counters are 1-based positions of the row and of the cell within it, so they match
			// the queued coordinates only because InitTable lays out full rows in order.
			SheetData sheetData = spreadsheetDocument.WorkbookPart.WorksheetParts.First().Worksheet.Elements<SheetData>().First();
			int rowCount = 0;
            int colCount = 0;
            SpreadSheetStyles styles = new SpreadSheetStyles();
			foreach (Row row in sheetData.Elements<Row>())
			{
                rowCount++;
                colCount = 0;

				foreach (Cell cell in row.Elements<Cell>())
				{
					colCount++;

                    if (rowCount >= formatedCell.cellRowRef &&
					    colCount >= formatedCell.cellColRef &&
					    rowCount <= formatedCell.cellRowTarget &&
					    colCount <= formatedCell.cellColTarget)
					{
						// StyleIndex is always set on placeholder cells, so Value can be read
						// here; the number picks the cell's current format.
						int styleIndex = Convert.ToInt32(cell.StyleIndex.Value);
						CellFormat cellFormat = (CellFormat)spreadsheetDocument.WorkbookPart.WorkbookStylesPart.Stylesheet.CellFormats.ElementAt(styleIndex);
						
						Borders borders = spreadsheetDocument.WorkbookPart.WorkbookStylesPart.Stylesheet.Borders;
						Border cellBorders = null;
						string cellReference = cell.CellReference.Value;
						// Strips the row digits to get the column letters, e.g. "AB12" with
						// rowCount 12 loses 2 characters and leaves "AB".
						cellReference = cellReference.Remove((cellReference.Length - rowCount.ToString().Length));

						// colCount is 1-based while ColumnStringIndex is zero-based, so this
						// yields the letter after the cell's own: for the first column "A" is
						// compared with "B".
						string stringRef = ColumnStringIndex(colCount);
						// With cells in order, the same-length comparison usually lands in the
						// third branch ("A" < "B"); at the jump from one letter to two, "Z"
						// against "AA", the shorter-length branch applies.
						if (cellReference.Length > stringRef.Length ||
							(cellReference.Length == stringRef.Length &&
							string.Compare(cellReference, stringRef, true) > 0))
						{
							cellBorders = styles.GetCellBorders(1, 1, 0, 0);
						}
						else if (cellReference.Length < stringRef.Length)
						{
							cellBorders = styles.GetCellBorders(0, 1, 0, 0);
						}
						else if (string.Compare(cellReference, stringRef, true) < 0)
						{
							cellBorders = styles.GetCellBorders(0, 0, 1, 1);
						}

						// A new Border is added for every matching cell, so the border list grows
						// by one per cell in every rectangle.
						borders.Append(cellBorders);

						// The new format copies the font, fill and format ids of the cell's
						// current format and points at the border just appended, which is last in
						// the list.
						spreadsheetDocument.WorkbookPart.WorkbookStylesPart.Stylesheet.CellFormats.Append(new CellFormat()
						{
							FormatId = cellFormat.FormatId,
							FontId = cellFormat.FontId,
							BorderId = Convert.ToUInt32(borders.Count() - 1),
							FillId = cellFormat.FillId,
							ApplyFill = true
						});
						
						// The new format is the last one in CellFormats, so its position is the
						// count minus one.
						styleIndex = spreadsheetDocument.WorkbookPart.WorkbookStylesPart.Stylesheet.CellFormats.Count() - 1;
						cell.StyleIndex = Convert.ToUInt32(styleIndex);
					}
				}
			}
		}
	}

	/// <summary>
	/// Applies queued heights in queue order; a row listed twice ends with the later height.
	/// </summary>
	void UpdateRowsHeigth(SpreadsheetDocument spreadsheetDocument)
	{
		for (int i = 0; i < listRowHeigth.Count; i++)
		{
			SetRowHeight(spreadsheetDocument, listRowHeigth.ElementAt(i).rowIndex, listRowHeigth.ElementAt(i).height);
		}
	}

	/// <summary>
	/// Emits one Column entry per column 1..tableColumnCount, using a queued width when one exists
	/// and width 10 otherwise.
	/// </summary>
	Columns UpdateColumnsWidth()
	{
		Columns columns = new Columns();
		for (int i = 1; i <= tableColumnCount; i++)
		{
			Column column = null;
			if (listColumnWidth.Count > 0)
			{
				bool flagInserted = false;

				for (int j = 0; j < listColumnWidth.Count; j++)
				{
					// The inner loop does not stop at a match, so the last queued width for a
					// column wins, e.g. widths 15 then 20 for column 2 give 20.
					if (listColumnWidth.ElementAt(j).colIndex == i)
					{
						column = new Column()
						{
							Min = Convert.ToUInt32(i),
							Max = Convert.ToUInt32(i),
							Width = listColumnWidth.ElementAt(j).width,
							Style = 0,
							Hidden = false,
							Collapsed = false
						};

						flagInserted = true;
					}
				}

				if (!flagInserted)
					column = new Column()
					{
						Min = Convert.ToUInt32(i),
						Max = Convert.ToUInt32(i),
						Width = 10,
						Style = 0,
						Hidden = false,
						Collapsed = false
					};
			}
			else
				column = new Column()
				{
					Min = Convert.ToUInt32(i),
					Max = Convert.ToUInt32(i),
					Width = 10,
					Style = 0,
					Hidden = false,
					Collapsed = false
				};

			columns.Append(column);
		}

		return columns;
	}

	/// <summary>
	/// Returns 1 plus the position of the first style with this name: with styles a, b, c, the name
	/// "b" gives 2 and an unknown name gives 4, one past the last.
	/// </summary>
	int GetCellIndexStyle(string styleName)
	{
		int index = 1; //Estilo padrão 
		foreach (SpreadSheetCustomStyles customStyle in listCustomStyles)
		{
			if (customStyle.styleName == styleName)
			{
				break;
			}

			index++;
		}
		return index;
	}

	/// <summary>
	/// Returns null when the name is not found, which GetStyleProperties treats as keeping the
	/// defaults.
	/// </summary>
	SpreadSheetCustomStyles GetCellStyle(string styleName)
	{
		foreach (SpreadSheetCustomStyles customStyle in listCustomStyles)
		{
			if (customStyle.styleName == styleName)
				return customStyle;
		}

		return null;
	}

	
	/// <summary>
	/// Tries to open the existing file with no sharing; an IOException means another handle has it
	/// open, and the file counts as locked.
	/// </summary>
	bool IsFileLocked(FileInfo file)
	{
	   FileStream stream = null;

	   if(!File.Exists(file.FullName))
	   {
			return false;
	   }
	 
	   try
	   {
		 stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
	   }
	   catch (IOException)
	   {
		 //the file is unavailable because it is:
		 //still being written to
		 //or being processed by another thread
		 //or does not exist (has already been processed)
		 return true;
	   }
	   finally
	   {
		  // The probe stream is closed in every case so the check itself does not keep the file
		  // locked.
		  if (stream != null)
			 stream.Close();
	   }
	 
	   return false;
	}

	/// <summary>
	/// Order matters. The sheet and its columns come first, then all rows and cells. Merges run
	/// before values, the values then replace the placeholder cells, and borders follow them. Row heights
	/// come last, since they need the rows to exist.
	/// </summary>
	void FillSpreadSheetValues(SpreadsheetDocument spreadsheetDocument, string spreadSheetName)
	{
        //Atualiza workSheetPart
        UpdateWorkSheetPart(spreadsheetDocument, spreadSheetName);
		//Inicializa tabela
		InitTable(spreadsheetDocument, tableRowCount, tableColumnCount);

		// Merge ranges only need the grid's references, so they can be written before any values.
		UpdateMergedCells(spreadsheetDocument);

		int count = cellList.Count;
		// Items are applied in the order they were queued; a later value for the same cell
		// overwrites an earlier one.
		for (int i = 0; i < count; i++)
		{
			UpdateCellValues(spreadsheetDocument, cellList.ElementAt(i), spreadSheetName);
		}

		// Reads each cell's style index, so it must run after the values have set their styles, or
		// those styles would replace the border formats.
		UpdateFormatedCells(spreadsheetDocument);

		// Heights are set on rows found by position, which requires InitTable to have built every
		// row.
		UpdateRowsHeigth(spreadsheetDocument);
	}
}
