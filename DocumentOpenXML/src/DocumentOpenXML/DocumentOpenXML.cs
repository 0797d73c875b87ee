/*
 * Declares the shared formatting vocabulary for building Word documents with the Open XML SDK: a
 * set of named text styles, a mutable text-property holder with constructor defaults, and enums
 * for horizontal and vertical alignment.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using A = DocumentFormat.OpenXml.Drawing;
using DW = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using WP = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using Pic = DocumentFormat.OpenXml.Drawing.Pictures;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.CustomProperties;
using Pic_ = DocumentFormat.OpenXml.Drawing.Pictures;

namespace DocumentOpenXML
{
    /// <summary>
    /// Numbering starts at 1, so default(TextStyle) is 0, which matches no named member.
    /// </summary>
    public enum TextStyle
    {
        TITULO_1 = 1,
        TITULO_2 = 2,
        CORPO_TEXTO = 3,
        TITULO_TABELA = 4,
        TEXTO_TABELA = 5,
        TEXTO_AVISO = 6
    }
    public class DocumentOpenXMLTextProperty
    {
        public bool bold;
        public bool italic;
        public bool underline;
        public string fontName;
        public int fontHeight;
        /// <summary>
        /// The constructor never sets this field, so it stays 0 (no named style) until assigned.
        /// </summary>
        public TextStyle textStyle;

        /// <summary>
        /// With no arguments this gives plain, non-bold, non-italic, non-underlined Times New Roman
        /// at height 10.
        /// </summary>
        public DocumentOpenXMLTextProperty(bool _bold = false, bool _italic = false, bool _underline = false, string _fontName = "Times New Roman", int _fontHeight = 10)
        {
            this.bold = _bold;
            this.italic = _italic;
            this.underline = _underline;
            this.fontName = _fontName;
            this.fontHeight = _fontHeight;
        }
    }
    public enum Alignment
    {
        UNKNOWN = -1,
        /// <summary>
        /// LEFT is 0, so an unassigned Alignment reads as LEFT rather than UNKNOWN.
        /// </summary>
        LEFT = 0,
        CENTER = 1,
        RIGHT = 2,
        JUSTIFY = 3,
        INHERETED = 4
    }
    public enum VerticalAlignment
    {
        /// <summary>
        /// TOP is 0, so an unassigned VerticalAlignment reads as TOP.
        /// </summary>
        TOP = 0,
        CENTER = 1,
        BOTTOM = 2
    }
}
