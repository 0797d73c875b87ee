/*
 * Builds a WordprocessingML table in memory through a cursor-style API. The constructor creates
 * the table with its properties and an empty grid. CreateColumn fills the grid, AddRow starts a
 * row that AddCell appends to, and SetCurrentCell picks an existing cell by zero-based row and
 * column index for AddParagraph, AddTable, SetCellBorder and SetCellVerticalAlignment. The merge
 * methods mark spans of cells by index, and ValidateEmptyCells fills cells that have no paragraph
 * before output. The row and cell fields hold the shared position, so AddRow must come before
 * AddCell and SetCurrentCell before any per-cell change.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Linq;

/// <summary>
/// Para referência nas diretrizes de estilo do WORD
/// https://msdn.microsoft.com/en-us/library/bb448854(v=office.12).aspx
/// </summary>
public class DocumentOpenXMLTable
{
    /// <summary>
    /// Root element; its properties and grid are appended in the constructor, so every row added
    /// later comes after them, as the table schema order requires.
    /// </summary>
    public Table table;
    /// <summary>
    /// Row that AddCell appends to; it is null until AddRow runs, so calling AddCell before any
    /// AddRow fails on a null reference.
    /// </summary>
    public TableRow row;
    /// <summary>
    /// Target of the per-cell methods; it is assigned only by SetCurrentCell, and each per-cell
    /// method returns without effect while it is null.
    /// </summary>
    public TableCell cell;
    /// <summary>
    /// Kept as a field so CreateColumn can add columns after the constructor has already placed the
    /// grid inside the table.
    /// </summary>
    private TableGrid tableGrid; // necessário pois a marcação das células precisa estar contida na Grid para ser válida

    /// <summary>
    /// Inicializa a Tabela com suas definições
    /// </summary>
    /// <param name="width">largura da tabela</param>
    /// <param name="align">alinhamento</param>
    public DocumentOpenXMLTable(int width, int align)
    {
        table = new Table();
        tableGrid = new TableGrid(); // Necessário pois a marcação das células precisa estar contida na Grid para ser válida

        //table propertys
        TableProperties tableProp = new TableProperties();
        // Refers to a style by its id in the document's style definitions.
        TableStyle tableStyle = new TableStyle() { Val = "Tabelacomgrade" };
        // Auto type with width "0" lets the layout size the table from its columns and cells.
        TableWidth tableWidth = new TableWidth() { Width = "0", Type = TableWidthUnitValues.Auto };

        //setar a propriedade de Justification como uma tag TableJustification
        TableJustification justification = new TableJustification()
        {
            Val = (TableRowAlignmentValues)align // 0 = left, 1 = center, 2 = right
        };

        TableBorders tableBorders = InitTableBorders();
        // Appended in the order style, width, justification, borders, which follows the child
        // order the schema expects inside table properties.
        tableProp.Append(tableStyle);
        tableProp.Append(tableWidth);
        tableProp.Append(justification);
        tableProp.Append(tableBorders);

        //Append table elements in a document
        table.Append(tableProp);
        table.Append(tableGrid);
    }

    /// <summary>
    /// Builds the six table-level borders with identical settings: a single line of size 4,
    /// measured in eighths of a point, so half a point wide, with no spacing.
    /// </summary>
    private TableBorders InitTableBorders()
    {
        TableBorders tableBorders = new TableBorders();
        TopBorder topBorder = new TopBorder()
        {
            Val = BorderValues.Single,
            Color = "D9D9D9",
            ThemeColor = ThemeColorValues.Background1,
            ThemeShade = "D9",
            Size = 4,
            Space = 0
        };
        LeftBorder leftBorder = new LeftBorder()
        {
            Val = BorderValues.Single,
            Color = "D9D9D9",
            ThemeColor = ThemeColorValues.Background1,
            ThemeShade = "D9",
            Size = 4,
            Space = 0
        };
        BottomBorder bottomBorder = new BottomBorder()
        {
            Val = BorderValues.Single,
            Color = "D9D9D9",
            ThemeColor = ThemeColorValues.Background1,
            ThemeShade = "D9",
            Size = 4,
            Space = 0
        };
        RightBorder rightBorder = new RightBorder()
        {
            Val = BorderValues.Single,
            Color = "D9D9D9",
            ThemeColor = ThemeColorValues.Background1,
            ThemeShade = "D9",
            Size = 4,
            Space = 0
        };
        InsideHorizontalBorder insideHorizontalBorder = new InsideHorizontalBorder()
        {
            Val = BorderValues.Single,
            Color = "D9D9D9",
            ThemeColor = ThemeColorValues.Background1,
            ThemeShade = "D9",
            Size = 4,
            Space = 0
        };
        InsideVerticalBorder insideVerticalBorder = new InsideVerticalBorder()
        {
            Val = BorderValues.Single,
            Color = "D9D9D9",
            ThemeColor = ThemeColorValues.Background1,
            ThemeShade = "D9",
            Size = 4,
            Space = 0
        };

        // Order top, left, bottom, right, inside horizontal, inside vertical matches the schema
        // sequence for table borders.
        tableBorders.Append(topBorder);
        tableBorders.Append(leftBorder);
        tableBorders.Append(bottomBorder);
        tableBorders.Append(rightBorder);
        tableBorders.Append(insideHorizontalBorder);
        tableBorders.Append(insideVerticalBorder);

        return tableBorders;
    }

    /// <summary>
    /// Adiciona uma nova linha na tabela de suporte
    /// </summary>
    public void AddRow()
    {
        // The new row replaces the current one; earlier rows stay in the table but AddCell no
        // longer reaches them.
        row = new TableRow();
        table.Append(row);
    }

    /// <summary>
    /// Adiciona uma nova celula na linha atual da tabela de suporte
    /// </summary>
    /// <param name="size">largura da célula</param>
    public void AddCell(int size)
    {
        // This local hides the cell field, so adding a cell does not make it current;
        // SetCurrentCell must be called to edit it.
        TableCell cell = new TableCell();
        TableCellProperties tableCellProperties = new TableCellProperties();
        // A positive size is taken as twentieths of a point (Dxa), so 2880 gives a two-inch cell;
        // zero or negative falls back to automatic width.
        if (size > 0)
        {
            tableCellProperties.Append(new TableCellWidth()
            {
                Width = size.ToString(),
                Type = TableWidthUnitValues.Dxa
            });
        }
        else
        {
            tableCellProperties.Append(new TableCellWidth()
            {
                Width = "0",
                Type = TableWidthUnitValues.Auto
            });
        }
        // Properties go in before any content, so they are the cell's first child, and the merge,
        // border and alignment methods find them with First().
        cell.Append(tableCellProperties);
        row.Append(cell);
    }

    /// <summary>
    /// Adiciona um paragrafo na célula atual da tabela de suporte
    /// </summary>
    /// <param name="paragraph">paragrafo</param>
    public void AddParagraph(Paragraph paragraph)
    {
        if (cell != null)
        {
            cell.Append(paragraph);
        }
    }

    /// <summary>
    /// Nests a table in the current cell and stretches it to the cell's full width.
    /// </summary>
    public void AddTable(Table subTable)
    {
        if (cell == null)
        {
            return;
        }
        // Takes the first width element in document order, which for a table built by this class
        // is the one in its table properties; a table without any width element makes First()
        // throw.
        TableWidth width = subTable.Descendants<TableWidth>().First();
        // Pct units are fiftieths of a percent, so 5000 means 100% of the cell.
        width.Width = "5000";
        width.Type = TableWidthUnitValues.Pct;

        // A paragraph is placed after the nested table because a cell's content has to end with a
        // paragraph.
        Paragraph p = new Paragraph();
        ParagraphProperties paragraphProperties = new ParagraphProperties();
        ParagraphStyleId overrideStyleId = new ParagraphStyleId() { Val = "Cabecalho" };
        paragraphProperties.Append(overrideStyleId);
        p.Append(paragraphProperties);
        cell.Append(subTable);
        cell.Append(p);
    }

    /// <summary>
    /// Cria uma nova coluna na tabela de suporte, a ordem de criação importa na hora de inserir células nas colunas/linhas
    /// </summary>
    /// <param name="size">wide da coluna</param>
    public void CreateColumn(int size)
    {
        // Grid widths are also twentieths of a point, so 1440 is one inch; zero or negative sizes
        // are stored as "0". Columns are matched to cells by position.
        if (size > 0)
        {
            tableGrid.Append(new GridColumn()
            {
                Width = size.ToString()
            });
        }
        else
        {
            tableGrid.Append(new GridColumn()
            {
                Width = "0"
            });
        }
    }

    /// <summary>
    /// Seta a célula atual para as proximas modificações
    /// </summary>
    /// <param name="rowIndex">indice da linha</param>
    /// <param name="colIndex">indice da coluna</param>
    public void SetCurrentCell(int rowIndex, int colIndex)
    {
        cell = null; // limpa a célula anterior
        // Only direct child rows and cells are counted, so rows of nested tables are ignored. With
        // three rows, rowIndex 3 leaves the cell null.
        if (rowIndex < table.Elements<TableRow>().Count())
        {
            TableRow currentRow = table.Elements<TableRow>().ElementAt(rowIndex);
            if (colIndex < currentRow.Elements<TableCell>().Count())
            {
                cell = currentRow.Elements<TableCell>().ElementAt(colIndex); // seta a célula atual
            }
        }
    }

    /// <summary>
    /// Merges cells horizontally in one row. With colIndex 1 and cells 3, cell 1 gets Restart and
    /// cells 2 and 3 get Continue; indices past the row's last cell are skipped, and cells of zero
    /// or less marks nothing.
    /// </summary>
    public void MergeRowCells(int rowIndex, int colIndex, int cells)
    {
        TableRow row = table.Elements<TableRow>().ElementAt(rowIndex);
        for (int i = colIndex; i < (colIndex + cells); i++)
        {
            if (i < row.Elements<TableCell>().Count())
            {
                TableCell cell = row.Elements<TableCell>().ElementAt(i);
                // Relies on the properties element that AddCell puts in every cell.
                TableCellProperties tableCellProperties = cell.Elements<TableCellProperties>().First();
                if (tableCellProperties == null)
                {
                    tableCellProperties = new TableCellProperties();
                    cell.Append(tableCellProperties);
                }

                if (i == colIndex)
                {
                    tableCellProperties.Append(new HorizontalMerge()
                    {
                        Val = MergedCellValues.Restart
                    });
                }
                else
                {
                    tableCellProperties.Append(new HorizontalMerge()
                    {
                        Val = MergedCellValues.Continue
                    });
                }
            }
        }
    }

    /// <summary>
    /// Merges cells vertically in one column. Starting at rowIndex, the first row's cell gets
    /// Restart and the next cells-1 rows get Continue; rows beyond the table are skipped, but each
    /// row reached must have a cell at colIndex.
    /// </summary>
    public void MergeColumnCells(int rowIndex, int colIndex, int cells)
    {
        for (int i = rowIndex; i < (rowIndex + cells); i++)
        {
            if (i < table.Elements<TableRow>().Count())
            {
                TableRow row = table.Elements<TableRow>().ElementAt(i);
                TableCell cell = row.Elements<TableCell>().ElementAt(colIndex);
                TableCellProperties tableCellProperties = cell.Elements<TableCellProperties>().First();
                if (tableCellProperties == null)
                {
                    tableCellProperties = new TableCellProperties();
                    cell.Append(tableCellProperties);
                }

                if (i == rowIndex)
                {
                    tableCellProperties.Append(new VerticalMerge()
                    {
                        Val = MergedCellValues.Restart
                    });
                }
                else
                {
                    tableCellProperties.Append(new VerticalMerge()
                    {
                        Val = MergedCellValues.Continue
                    });
                }
            }
        }
    }

    /// <summary>
    /// Método para validar se não existe nenhuma célula vazia na tabela
    /// Caso exista, este método insere um paragrafo em branco para não dar erro ao gerar o documento
    /// </summary>
    public void ValidateEmptyCells()
    {
        // Should run after all content is added and before the document is saved; only direct
        // paragraph children count, so a cell holding only a nested table would also get one.
        foreach (var row in table.Elements<TableRow>())
        {
            foreach (var cell in row.Elements<TableCell>())
            {
                if (cell.Elements<Paragraph>().Count() == 0)
                {
                    cell.Append(new Paragraph());
                }
            }
        }
    }

    /// <summary>
    /// Método para adicionar bordas em uma célula específica da tabela de suporte
    /// </summary>
    public void SetCellBorder(bool left, bool right, bool top, bool bottom)
    {
        // Borders go only on the cell chosen by SetCurrentCell.
        if (cell == null)
        {
            return;
        }

        // Se sem bordas, não faz nada
        if (left || right || top || bottom)
        {
            // Only the requested sides are added, in left, right, top, bottom order; each is a
            // single line of size 4, half a point.
            TableCellBorders tableCellBorders = new TableCellBorders();
            if (left)
            {
                LeftBorder leftBorder = new LeftBorder()
                {
                    Val = BorderValues.Single,
                    Color = "FFFFFF",
                    ThemeColor = ThemeColorValues.Text1,
                    Size = 4,
                    Space = 0
                };
                tableCellBorders.Append(leftBorder);
            }
            if (right)
            {
                RightBorder rightBorder = new RightBorder()
                {
                    Val = BorderValues.Single,
                    Color = "FFFFFF",
                    ThemeColor = ThemeColorValues.Text1,
                    Size = 4,
                    Space = 0
                };
                tableCellBorders.Append(rightBorder);
            }
            if (top)
            {
                TopBorder topBorder = new TopBorder()
                {
                    Val = BorderValues.Single,
                    Color = "FFFFFF",
                    ThemeColor = ThemeColorValues.Text1,
                    Size = 4,
                    Space = 0
                };
                tableCellBorders.Append(topBorder);
            }
            if (bottom)
            {
                BottomBorder bottomBorder = new BottomBorder()
                {
                    Val = BorderValues.Single,
                    Color = "FFFFFF",
                    ThemeColor = ThemeColorValues.Text1,
                    Size = 4,
                    Space = 0
                };
                tableCellBorders.Append(bottomBorder);
            }
            // Each call appends another borders element to the cell's existing properties instead
            // of replacing an earlier one.
            TableCellProperties tableCellProperties = cell.Elements<TableCellProperties>().First();
            tableCellProperties.Append(tableCellBorders);
        }
    }

    /// <summary>
    /// Adds a vertical alignment to the current cell's properties; values other than TOP, CENTER
    /// and BOTTOM add nothing.
    /// </summary>
    public void SetCellVerticalAlignment(DocumentOpenXML.VerticalAlignment align)
    {
        if (cell == null)
        {
            return;
        }
        TableCellProperties tableCellProperties = cell.Elements<TableCellProperties>().First();
        if (align == DocumentOpenXML.VerticalAlignment.TOP)
        {
            tableCellProperties.Append(new TableCellVerticalAlignment()
            {
                Val = TableVerticalAlignmentValues.Top
            });
        }
        else if (align == DocumentOpenXML.VerticalAlignment.CENTER)
        {
            tableCellProperties.Append(new TableCellVerticalAlignment()
            {
                Val = TableVerticalAlignmentValues.Center
            });
        }
        else if (align == DocumentOpenXML.VerticalAlignment.BOTTOM)
        {
            tableCellProperties.Append(new TableCellVerticalAlignment()
            {
                Val = TableVerticalAlignmentValues.Bottom
            });
        }
    }

    // Método Privado que converte PIXELS para TWIPS(Medida para aSO MICROSOFT)
    private int PixelsToTwips(int value)
    {
        // Multiplies by 27, so 10 pixels become 270.
        return value * 27;
    }
}
