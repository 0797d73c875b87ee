/*
 * Builds the stylesheet parts of a spreadsheet (number formats, fonts, fills, borders and cell
 * formats) from a list of style records. Each record gets one custom font, fill, border and cell
 * format. GenerateFonts, GenerateFills and GenerateBorders each add their fixed default entries
 * first, then one entry per record in list order, and write that entry's index back into the
 * record's customFontId, customFillId or customBorderId. CreateCellStyleFormat reads those ids, so
 * it must run after all three on the same list, left unchanged in between. GenerateNumberFormats
 * takes no input and builds the fixed table that customFormatId points into. The record at list
 * position i becomes cell format i + 1, behind the default format at index 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SpreadSheetOpenXML
{
    /// <summary>
    /// Holds no state of its own. The only thing passed from one call to the next is the ids
    /// written onto the shared style records.
    /// </summary>
    internal class SpreadSheetStyles
    {
        /// <summary>
        /// Returns the cell format list: the default format at index 0, then one format per record
        /// in list order, so the record at position 2 becomes cell format 3. The font, fill and
        /// border ids come from the record as the Generate methods left them. A record that never
        /// went through those methods carries whatever ids it already had. A negative id makes
        /// Convert.ToUInt32 throw OverflowException.
        /// </summary>
        public DocumentFormat.OpenXml.Spreadsheet.CellFormats CreateCellStyleFormat(List<SpreadSheetCustomStyles> list)
        {
            // create default cell format style first with id = 0
            DocumentFormat.OpenXml.Spreadsheet.CellFormats spCellFormats = new DocumentFormat.OpenXml.Spreadsheet.CellFormats();
            // The default format at index 0 references id 0 in the font, fill and border parts and
            // id 164 in number formats. These are the default font, the none-pattern fill, the
            // all-None border and the text number format "@".
            DocumentFormat.OpenXml.Spreadsheet.CellFormat spCellFormatDefault = new DocumentFormat.OpenXml.Spreadsheet.CellFormat()
            {
                NumberFormatId = 164,
                FontId = 0,
                FillId = 0,
                BorderId = 0,
                ApplyFont = true,
                ApplyBorder = true,
                ApplyAlignment = true,
                ApplyFill = true,
            };
            spCellFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { spCellFormatDefault });


            // An empty list gives a cell format list that holds only the default format.
            foreach (var customStyle in list)
            {
                // A new Alignment is built for each record and then handed to that record's cell
                // format as its child.
                DocumentFormat.OpenXml.Spreadsheet.Alignment cellAlignment = GetCellAlignment(customStyle.horizontalAlignment, customStyle.verticalAlignment);
                // Only a wrapLine of exactly 1 turns wrapping on. A value of 0, 2 or any other
                // number leaves it off.
                cellAlignment.WrapText = (customStyle.wrapLine == 1) ? true : false;

                // NumberFormatId shifts the record's format code into the 164-178 range defined by
                // GenerateNumberFormats. For example, code 3 becomes id 167, which is "#,##0.00".
                DocumentFormat.OpenXml.Spreadsheet.CellFormat spCellFormat = new DocumentFormat.OpenXml.Spreadsheet.CellFormat()
                {
                    NumberFormatId = Convert.ToUInt32(customStyle.customFormatId + 164),
                    FontId = Convert.ToUInt32(customStyle.customFontId),
                    FillId = Convert.ToUInt32(customStyle.customFillId),
                    BorderId = Convert.ToUInt32(customStyle.customBorderId),
                    ApplyFont = true,
                    ApplyBorder = true,
                    ApplyAlignment = true,
                    ApplyFill = true,
                };
                spCellFormat.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { cellAlignment });
                // This replaces the ApplyFill = true set in the initializer, so the fill is
                // applied only when applyFill is 1. The fill entry still exists in the fill list,
                // and FillId still points at it either way.
                spCellFormat.ApplyFill = (customStyle.applyFill == 1) ? true : false;
                // Appending in list order is what makes the record at position i land at cell
                // format i + 1.
                spCellFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { spCellFormat });
            }

            return spCellFormats;

        }

        /// <summary>
        /// Returns the border list: an all-None default at index 0, then one border per record in
        /// list order. Each record's index is stored in customBorderId, so the first record gets 1
        /// and the second gets 2. This must run before CreateCellStyleFormat reads those ids.
        /// </summary>
        public DocumentFormat.OpenXml.Spreadsheet.Borders GenerateBorders(List<SpreadSheetCustomStyles> list)
        {
            // set this 1 if default=0 and add more id by 1 for each new style
            int borderId = 1;

            DocumentFormat.OpenXml.Spreadsheet.Borders borders = new DocumentFormat.OpenXml.Spreadsheet.Borders();

            // create default border first with id = 0
            DocumentFormat.OpenXml.Spreadsheet.Border defaultBorder = new DocumentFormat.OpenXml.Spreadsheet.Border()
            {
                DiagonalUp = false,
                DiagonalDown = false
            };
            DocumentFormat.OpenXml.Spreadsheet.LeftBorder leftBorder = new DocumentFormat.OpenXml.Spreadsheet.LeftBorder()
            {
                Style = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None,
            };
            DocumentFormat.OpenXml.Spreadsheet.RightBorder rightBorder = new DocumentFormat.OpenXml.Spreadsheet.RightBorder()
            {
                Style = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None,
            };
            DocumentFormat.OpenXml.Spreadsheet.TopBorder topBorder = new DocumentFormat.OpenXml.Spreadsheet.TopBorder()
            {
                Style = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None,
            };
            DocumentFormat.OpenXml.Spreadsheet.BottomBorder bottomBorder = new DocumentFormat.OpenXml.Spreadsheet.BottomBorder()
            {
                Style = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None,
            };
            DocumentFormat.OpenXml.Spreadsheet.DiagonalBorder diagonalBorder = new DocumentFormat.OpenXml.Spreadsheet.DiagonalBorder()
            {
                Style = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.None,
            };

            // Sides are appended left, right, top, bottom, diagonal, which is the sequence the
            // spreadsheet schema gives for a border element's children.
            defaultBorder.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { leftBorder });
            defaultBorder.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { rightBorder });
            defaultBorder.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { topBorder });
            defaultBorder.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { bottomBorder });
            defaultBorder.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { diagonalBorder });
            borders.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { defaultBorder });

            // create custom border for each style
            foreach (var customStyle in list)
            {
                // The arguments go in left, top, bottom, right order to match GetCellBorders'
                // parameter list, not the order in which the sides are written out.
                DocumentFormat.OpenXml.Spreadsheet.Border customBorder = GetCellBorders(customStyle.cellLeftBorder, customStyle.cellTopBorder, customStyle.cellBottomBorder, customStyle.cellRightBorder);
                borders.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { customBorder });
                // The counter rises once per appended border, so the stored id always equals the
                // border's position in the list.
                customStyle.customBorderId = borderId; borderId++;
            }

            return borders;
        }

        /// <summary>
        /// Returns the fill list: fill 0 with pattern None and fill 1 with Gray125, then one solid
        /// fill per record. Each record's index is stored in customFillId, starting at 2 for the
        /// first record. A fill is created for every record, even one whose applyFill is not 1.
        /// </summary>
        public DocumentFormat.OpenXml.Spreadsheet.Fills GenerateFills(List<SpreadSheetCustomStyles> list)
        {
            DocumentFormat.OpenXml.Spreadsheet.Fills spFills = new DocumentFormat.OpenXml.Spreadsheet.Fills();
            DocumentFormat.OpenXml.Spreadsheet.Fill spFill1 = new DocumentFormat.OpenXml.Spreadsheet.Fill();
            DocumentFormat.OpenXml.Spreadsheet.PatternFill patternFill1 = new DocumentFormat.OpenXml.Spreadsheet.PatternFill() { PatternType = DocumentFormat.OpenXml.Spreadsheet.PatternValues.None };

            // the two default fills take ids 0 and 1, custom fills start at 2
            int fillId = 2;

            // create default fill first with id = 0
            spFill1.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { patternFill1 });
            spFills.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { spFill1 });
            DocumentFormat.OpenXml.Spreadsheet.Fill spFill2 = new DocumentFormat.OpenXml.Spreadsheet.Fill();
            DocumentFormat.OpenXml.Spreadsheet.PatternFill patternFill2 = new DocumentFormat.OpenXml.Spreadsheet.PatternFill() { PatternType = DocumentFormat.OpenXml.Spreadsheet.PatternValues.Gray125 };
            spFill2.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { patternFill2 });
            spFills.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { spFill2 });
            // create new fill for each style
            foreach (var customStyle in list)
            {
                // Colours are comma-separated decimal red, green, blue strings such as
                // "255,128,0", and only the first three parts are read. Convert.ToInt32 accepts
                // spaces around a number. Fewer than three parts make ElementAt throw, and a part
                // that is not a number throws FormatException. A value outside 0-255 makes
                // Color.FromArgb throw ArgumentException.
                var fontRGB = customStyle.fontColor.Split(',').ToList();
                Color fontColor = Color.FromArgb(Convert.ToInt32(fontRGB.ElementAt(0)), Convert.ToInt32(fontRGB.ElementAt(1)), Convert.ToInt32(fontRGB.ElementAt(2)));

                var cellRGB = customStyle.backgroundColor.Split(',').ToList();
                Color cellColor = Color.FromArgb(Convert.ToInt32(cellRGB.ElementAt(0)), Convert.ToInt32(cellRGB.ElementAt(1)), Convert.ToInt32(cellRGB.ElementAt(2)));

                DocumentFormat.OpenXml.Spreadsheet.Fill spFillx = new DocumentFormat.OpenXml.Spreadsheet.Fill();
                DocumentFormat.OpenXml.Spreadsheet.PatternFill patternFillx = new DocumentFormat.OpenXml.Spreadsheet.PatternFill() { PatternType = DocumentFormat.OpenXml.Spreadsheet.PatternValues.Solid };
                // For a colour made with FromArgb, Color.Name gives its ARGB value in lowercase
                // hex with alpha ff, so "255,128,0" becomes "ffff8000". That is the eight-digit
                // form the rgb attribute takes. A solid pattern paints its foreground colour, so
                // the cell background colour goes into fgColor.
                DocumentFormat.OpenXml.Spreadsheet.ForegroundColor foregroundColor = new DocumentFormat.OpenXml.Spreadsheet.ForegroundColor() { Rgb = DocumentFormat.OpenXml.HexBinaryValue.FromString(cellColor.Name) };
                // The record's font colour is written as the pattern's bgColor, which a solid
                // pattern does not paint. The text colour itself comes from the font built in
                // GenerateFonts.
                DocumentFormat.OpenXml.Spreadsheet.BackgroundColor backgroundColor = new DocumentFormat.OpenXml.Spreadsheet.BackgroundColor() { Rgb = DocumentFormat.OpenXml.HexBinaryValue.FromString(fontColor.Name) };
                patternFillx.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { foregroundColor });
                patternFillx.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { backgroundColor });
                spFillx.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { patternFillx });
                spFills.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { spFillx });
                // The first record gets fill 2, the second gets fill 3, and so on, following the
                // two default fills.
                customStyle.customFillId = fillId; fillId++;
            }

            return spFills;
        }

        /// <summary>
        /// Returns the font list, with an empty default font at index 0 followed by one font per
        /// record. Each record's index is stored in customFontId for CreateCellStyleFormat to read.
        /// </summary>
        public DocumentFormat.OpenXml.Spreadsheet.Fonts GenerateFonts(List<SpreadSheetCustomStyles> list)
        {
            DocumentFormat.OpenXml.Spreadsheet.Fonts fonts = new DocumentFormat.OpenXml.Spreadsheet.Fonts()
            {
                KnownFonts = true,
            };

            // Like borders, fonts get a default entry with id 0, so the first record's font
            // takes id 1. The default cell format points at FontId 0.
            fonts.Append(new DocumentFormat.OpenXml.Spreadsheet.Font());
            int fontId = 1;

            foreach (var customStyle in list)
            {
                DocumentFormat.OpenXml.Spreadsheet.Font font = new DocumentFormat.OpenXml.Spreadsheet.Font();

                // Parses the colour the same way as GenerateFills, with the same exceptions for
                // malformed input. This call parses the string a second time rather than reusing
                // the fill's result.
                var rgb = customStyle.fontColor.Split(',').ToList();
                Color color = Color.FromArgb(Convert.ToInt32(rgb.ElementAt(0)), Convert.ToInt32(rgb.ElementAt(1)), Convert.ToInt32(rgb.ElementAt(2)));
                // Bold, italic and underline children go in first, followed by size, family,
                // colour and name.
                ResolveFontStyle(customStyle.fontStyle, ref font);

                DocumentFormat.OpenXml.Spreadsheet.FontSize size = new DocumentFormat.OpenXml.Spreadsheet.FontSize() { Val = customStyle.fontSize };
                font.Append(size);

                // The same family number, 2, is written for every font, whatever fontName says.
                DocumentFormat.OpenXml.Spreadsheet.FontFamilyNumbering fontFamilyNumbering = new DocumentFormat.OpenXml.Spreadsheet.FontFamilyNumbering() { Val = 2 };
                font.Append(fontFamilyNumbering);

                // Uses the same eight-digit hex conversion as the fills, so "0,0,255" becomes
                // "ff0000ff".
                DocumentFormat.OpenXml.Spreadsheet.Color fontColor = new DocumentFormat.OpenXml.Spreadsheet.Color() { Rgb = DocumentFormat.OpenXml.HexBinaryValue.FromString(color.Name) };
                font.Append(fontColor);

                DocumentFormat.OpenXml.Spreadsheet.FontName fontName = new DocumentFormat.OpenXml.Spreadsheet.FontName() { Val = customStyle.fontName };
                font.Append(fontName);

                // The id follows the position in the list: the fifth record gets font 5.
                // Reordering or filtering the list between this call and CreateCellStyleFormat
                // makes the ids point at the wrong fonts.
                customStyle.customFontId = fontId++;
                fonts.Append(font);
            }
            return fonts;
        }

        /// <summary>
        /// Returns a fixed table of 15 custom number formats with ids 164-178, and reads no
        /// records. The ids start at 164 because lower ids belong to the spreadsheet's built-in
        /// formats. Both the default cell format and CreateCellStyleFormat's offset depend on id
        /// 164 being the text format.
        /// </summary>
        public DocumentFormat.OpenXml.Spreadsheet.NumberingFormats GenerateNumberFormats()
        {
            DocumentFormat.OpenXml.Spreadsheet.NumberingFormats numberingFormats = new DocumentFormat.OpenXml.Spreadsheet.NumberingFormats();

            // A record's customFormatId may only be 0-14, and code n is written as id 164 + n.
            // Code 0 is text ("@"), codes 1-7 are thousands-separated with 0 to 6 decimals, and
            // codes 8-14 are percentages with 0 to 6 decimals.
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 164, FormatCode = "@" } });
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 165, FormatCode = "#,##0" } });
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 166, FormatCode = "#,##0.0" } });
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 167, FormatCode = "#,##0.00" } });
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 168, FormatCode = "#,##0.000" } });
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 169, FormatCode = "#,##0.0000" } });
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 170, FormatCode = "#,##0.00000" } });
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 171, FormatCode = "#,##0.000000" } });
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 172, FormatCode = "0%" } });
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 173, FormatCode = "0.0%" } });
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 174, FormatCode = "0.00%" } });
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 175, FormatCode = "0.000%" } });
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 176, FormatCode = "0.0000%" } });
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 177, FormatCode = "0.00000%" } });
            numberingFormats.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.NumberingFormat() { NumberFormatId = 178, FormatCode = "0.000000%" } });

            return numberingFormats;
        }

        /// <summary>
        /// Combines the horizontal and vertical code mappings into one Alignment element.
        /// CreateCellStyleFormat sets WrapText on the result afterwards.
        /// </summary>
        private DocumentFormat.OpenXml.Spreadsheet.Alignment GetCellAlignment(int horizontalAlignment, int verticalAlignment)
        {
            DocumentFormat.OpenXml.Spreadsheet.Alignment cellAlignment = new DocumentFormat.OpenXml.Spreadsheet.Alignment()
            {
                Horizontal = GetHorizontalAlignment(horizontalAlignment),
                Vertical = GetVerticalAlignment(verticalAlignment),
            };
            return cellAlignment;
        }

        /// <summary>
        /// Codes follow the member numbers of QiHorizontalAlignmentValues: 0 is Left, 1 Center, 2
        /// Right, 3 Fill and 4 Justify. Any other number, such as -1 or 5, falls back to Center,
        /// the same as code 1.
        /// </summary>
        private DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues GetHorizontalAlignment(int horizontalAlignment)
        {
            switch (horizontalAlignment)
            {
                case (int)QiHorizontalAlignmentValues.Left:
                    return DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Left;

                case (int)QiHorizontalAlignmentValues.Center:
                    return DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Center;

                case (int)QiHorizontalAlignmentValues.Right:
                    return DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Right;

                case (int)QiHorizontalAlignmentValues.Fill:
                    return DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Fill;

                case (int)QiHorizontalAlignmentValues.Justify:
                    return DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Justify;

                default:
                    return DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Center;
            }
        }

        /// <summary>
        /// Codes run from 0 (Top) to 3 (Justify), and any other number falls back to Center.
        /// </summary>
        private DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues GetVerticalAlignment(int verticalAlignment)
        {
            switch (verticalAlignment)
            {
                case (int)QiVerticalAlignmentValues.Top:
                    return DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues.Top;

                case (int)QiVerticalAlignmentValues.Center:
                    return DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues.Center;

                case (int)QiVerticalAlignmentValues.Bottom:
                    return DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues.Bottom;

                case (int)QiVerticalAlignmentValues.Justify:
                    return DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues.Justify;

                default:
                    return DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues.Center;
            }
        }

        /// <summary>
        /// Builds one border from four style codes. Each code becomes a BorderStyleValues by a
        /// direct cast, so a code means whichever member has that underlying value. Unlike the
        /// default border in GenerateBorders, no diagonal child is added.
        /// </summary>
        public DocumentFormat.OpenXml.Spreadsheet.Border GetCellBorders(int leftBorder, int topBorder, int bottomBorder, int rightBorder)
        {
            DocumentFormat.OpenXml.Spreadsheet.Border customBorder = new DocumentFormat.OpenXml.Spreadsheet.Border()
            {
                DiagonalUp = false,
                DiagonalDown = false
            };
            DocumentFormat.OpenXml.Spreadsheet.LeftBorder _leftBorder = new DocumentFormat.OpenXml.Spreadsheet.LeftBorder()
            {
                Style = (DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues)leftBorder,
            };
            DocumentFormat.OpenXml.Spreadsheet.RightBorder _rightBorder = new DocumentFormat.OpenXml.Spreadsheet.RightBorder()
            {
                Style = (DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues)rightBorder
            };
            DocumentFormat.OpenXml.Spreadsheet.TopBorder _topBorder = new DocumentFormat.OpenXml.Spreadsheet.TopBorder()
            {
                Style = (DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues)topBorder
            };
            DocumentFormat.OpenXml.Spreadsheet.BottomBorder _bottomBorder = new DocumentFormat.OpenXml.Spreadsheet.BottomBorder()
            {
                Style = (DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues)bottomBorder
            };
            // Sides are appended left, right, top, bottom, regardless of the parameter order
            // above.
            customBorder.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { _leftBorder });
            customBorder.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { _rightBorder });
            customBorder.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { _topBorder });
            customBorder.Append(new DocumentFormat.OpenXml.OpenXmlElement[] { _bottomBorder });
            return customBorder;
        }

        /// <summary>
        /// Members are numbered 0 (Normal) to 7 (All_Styles). ResolveFontStyle casts the record's
        /// int straight to this type, so records store these numbers rather than the names, and
        /// reordering the members would change what stored codes mean.
        /// </summary>
        private enum QiFontStyle
        {
            Normal,
            Bold,
            Italic,
            Italic_bold,
            Underline,
            Bold_Underline,
            Italic_Underline,
            All_Styles
        }

        /// <summary>
        /// Members are numbered 0-4 in declaration order. GetHorizontalAlignment compares record
        /// codes against these numbers, so reordering them changes what existing codes select.
        /// </summary>
        private enum QiHorizontalAlignmentValues
        {
            Left,
            Center,
            Right,
            Fill,
            Justify
        }

        /// <summary>
        /// Members are numbered 0-3 in declaration order and are matched against the record's
        /// verticalAlignment code in GetVerticalAlignment.
        /// </summary>
        private enum QiVerticalAlignmentValues
        {
            Top,
            Center,
            Bottom,
            Justify
        }

        /// <summary>
        /// Adds bold, italic and underline children to the font according to the style code. For
        /// example, code 5 (Bold_Underline) appends underline, then bold, and code 7 appends all
        /// three. The font is changed in place.
        /// </summary>
        private void ResolveFontStyle(int fontStyle, ref DocumentFormat.OpenXml.Spreadsheet.Font font)
        {
            // New elements are created on every call, so no bold, italic or underline element is
            // ever shared between two fonts.
            DocumentFormat.OpenXml.Spreadsheet.Bold bold = new DocumentFormat.OpenXml.Spreadsheet.Bold();
            DocumentFormat.OpenXml.Spreadsheet.Italic italic = new DocumentFormat.OpenXml.Spreadsheet.Italic();
            DocumentFormat.OpenXml.Spreadsheet.Underline underline = new DocumentFormat.OpenXml.Spreadsheet.Underline();

            switch ((QiFontStyle)fontStyle)
            {
                case QiFontStyle.Bold:
                    font.Append(bold);
                    break;

                case QiFontStyle.Italic:
                    font.Append(italic);
                    break;

                case QiFontStyle.Underline:
                    font.Append(underline);
                    break;

                case QiFontStyle.Italic_bold:
                    font.Append(bold);
                    font.Append(italic);
                    break;

                case QiFontStyle.Bold_Underline:
                    font.Append(underline);
                    font.Append(bold);
                    break;

                case QiFontStyle.Italic_Underline:
                    font.Append(underline);
                    font.Append(italic);
                    break;

                case QiFontStyle.All_Styles:
                    font.Append(bold);
                    font.Append(underline);
                    font.Append(italic);
                    break;

                // Code 0 (Normal) and any number outside 0-7 end up here, adding nothing and
                // leaving a plain font.
                default:

                    break;
            }
        }
    }
}
