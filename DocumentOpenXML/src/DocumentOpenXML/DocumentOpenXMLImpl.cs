/**
 * A implementação da interface que controla a criação de documentos no formato openXML.
 * Esta utilizando a openxml sdk 2.5.
 */

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using System.IO;
using System.Collections.Generic;
using DrawingWP = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using System;

namespace DocumentOpenXML
{
    /// <summary>
    /// Builds one WordprocessingML package step by step. GenerateFile must run first to create the
    /// package, the body and the base styles. The Add*, Create* and Set* calls then append content,
    /// and CloseFile writes the header and footer references and closes the package. The fields
    /// header, footer and table act as a cursor: while one of them is open, images and new tables
    /// go into it instead of the body.
    /// </summary>
    public class DocumentOpenXMLImpl
    {
        /// <summary>
        /// Maps each TextStyle to the style id registered by AddStyle. SetTextStyle reads it with
        /// the indexer, so any style used by AddText or SetDocumentTitle must be registered first,
        /// or the lookup throws KeyNotFoundException.
        /// </summary>
        protected Dictionary<TextStyle, string> mapStylesId;
        /// <summary>
        /// Stack of open tables, innermost last. CreateTable pushes onto it, and EndTable pops it
        /// and restores the previous entry as current.
        /// </summary>
        protected List<DocumentOpenXMLTable> listTables;
        protected string lastModifiedDocument;
        /// <summary>
        /// Folder of the output file, without the trailing backslash. AddImage resolves image names
        /// against it.
        /// </summary>
        protected string documentPath;

        protected WordprocessingDocument document = null;
        protected SectionProperties documentProperties = null;
        protected Run run = null;
        protected Body body = null;
        /// <summary>
        /// Open header element. It is non-null only between CreateHeader and EndHeader, and while
        /// it is set it receives images and new tables.
        /// </summary>
        protected Header header = null;
        /// <summary>
        /// Stays set after EndHeader, so CloseFile still knows that a header part with relationship
        /// id "HeaderId" exists.
        /// </summary>
        protected HeaderPart headerPart = null;
        /// <summary>
        /// Open footer element. It is non-null only between CreateFooter and EndFooter, and it
        /// takes images and tables when no header is open.
        /// </summary>
        protected Footer footer = null;
        /// <summary>
        /// Stays set after EndFooter, so CloseFile still adds the "FooterId" reference.
        /// </summary>
        protected FooterPart footerPart = null;
        /// <summary>
        /// Counter shared by BookmarkStart and BookmarkEnd, so each pair gets one id. Ids start at
        /// 1 and grow by one per bookmark.
        /// </summary>
        protected int bookmarkId;
        /// <summary>
        /// Suffix for image relationship ids, giving "imagemId1", "imagemId2" and so on.
        /// </summary>
        protected int imageId;
        /// <summary>
        /// Next DocProperties id for inline drawings. Each image takes the current value and
        /// advances it by one.
        /// </summary>
        protected UInt32Value docPropId;
        /// <summary>
        /// Innermost open table, or null when text goes to the body. While a table is open, this is
        /// the last entry of listTables.
        /// </summary>
        protected DocumentOpenXMLTable table = null;

        /// <summary>
        /// Starts all three counters at 1 and creates an empty style map and an empty table stack.
        /// No package exists until GenerateFile runs.
        /// </summary>
        public DocumentOpenXMLImpl()
        {
           mapStylesId = new Dictionary<TextStyle, string>();
            listTables = new List<DocumentOpenXMLTable>();
            bookmarkId = 1;
            imageId = 1;
            docPropId = 1;
            
        }
        /**
         * Criando um documento do word.
         * Modo: retorna false caso exista um documento aberto
         */
        public bool GenerateFile(string documentName)
        {
            // Keeps everything before the last backslash, so "C:\\docs\\out.docx" gives
            // "C:\\docs". A name with no backslash makes LastIndexOf return -1, and Remove then
            // throws ArgumentOutOfRangeException.
            documentPath = documentName.Remove(documentName.LastIndexOf("\\"));
            // Returns false when another handle holds the file exclusively. In that case document
            // and body stay as they were, so no content method should be called until a later call
            // succeeds.
            if (IsFileLocked(new FileInfo(documentName)))
                return false;

            // The body is appended to the new Document before any content, and every later append
            // targets this same body instance.
            document = WordprocessingDocument.Create(documentName, WordprocessingDocumentType.Document);
            MainDocumentPart mainPart = document.AddMainDocumentPart();
            mainPart.Document = new Document();
            body = new Body();
            document.MainDocumentPart.Document.Append(body);

                // A freshly created package has no style part, so this branch runs here. The
                // Generate*Style calls below need that part to exist.
                if (document.MainDocumentPart.StyleDefinitionsPart == null)
                {
                    AddStylesPartToPackage(document);
                }
            

            // Adds fixed styles: "Normal", "Hyperlink" (used by AddHyperlink and AddIndex), the
            // header pair and the two table styles. User text styles come later through AddStyle.
            GeneratePrimaryStyle();
            GenerateHyperlinkStyle();
            GenerateHeaderStyle();
            GenerateTableStyle();
            return true;
        }

        /**
         * Finaliza a criação do arquivo.
         * 
         */
        public bool CloseFile()
        {
            // The references use the same relationship ids given to the parts in CreateHeader and
            // CreateFooter, which ties the section to those parts. documentProperties is set only
            // by SetDocumentProperties, so that method must have run before this point whenever a
            // header or footer was created.
            if (headerPart != null)
            {
                var newHeader = new HeaderReference()
                {
                    Type = HeaderFooterValues.Default,
                    Id = "HeaderId"
                };
                // PrependChild places the reference before the PageSize and PageMargin already in
                // the section. When both exist, the footer reference is prepended last and so
                // comes first.
                documentProperties.PrependChild(newHeader);
            }

            if (footerPart != null)
            {
                var newFooter = new FooterReference()
                {
                    Type = HeaderFooterValues.Default,
                    Id = "FooterId"
                };
                documentProperties.PrependChild(newFooter);
            }

            // Close saves and closes the package at the path given to GenerateFile. The method
            // returns true whenever it gets past this line.
            document.Close();
            return true;
        }

        /**
         * Verifica se o arquivo esta aberto no momento.
         * @param file arquivo a ser analisado.
         */
        private bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            // A file that does not exist yet cannot be held by any process, so it counts as
            // unlocked and Create will make it.
            if (!File.Exists(file.FullName))
                return false;

            try
            {
                // Requesting FileShare.None cannot be granted while any other handle has the file
                // open, and the resulting IOException serves as the lock signal.
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                // Only IOException counts as locked. Other errors, such as
                // UnauthorizedAccessException, propagate to the caller of GenerateFile.
                return true;
            }
            finally
            {
                // The probe handle is released on every path, so the check itself never leaves the
                // file locked.
                if (stream != null)
                    stream.Close();
            }

            return false;
        }

        /**
         * Realiza a converção de centimetros para Twips.
         * @param value valor em centimetros da medida a ser convertida.
         */
        private int CmToTwips(int value)
        {
            // Uses 567 twips per centimetre, which is 1440 per inch divided by 2.54 and rounded; 2
            // cm gives 1134. Only whole centimetres can be expressed.
            return value * 567;
        }

        /**
        * Realiza a converção de centimetros para Twips.
        * @param value valor em centimetros da medida a ser convertida.
        */
        private UInt32 CmToTwips(UInt32 value)
        {
            // Same factor for the unsigned fields of PageSize and PageMargin. The multiplication
            // is unchecked, so an extremely large input wraps instead of failing.
            return value * 567;
        }

        /**
         * Configura as propriedades do documento.
         */
        public void SetDocumentProperties(UInt32 width, UInt32 height, bool landscape, UInt32 left, UInt32 right, int top, int bottom)
        {
            // Sizes arrive in centimetres and are stored in twips.
            var property = new PageSize();
            // configurando a orientação do documento.
            if (landscape)
            {
               // Landscape swaps the two sides, so width 21 and height 30 give Width 17010 and
               // Height 11907 twips, with the landscape flag set.
               property.Orient = new EnumValue<PageOrientationValues>(PageOrientationValues.Landscape);
               property.Width = CmToTwips(height);
               property.Height = CmToTwips(width);
            }
            else
            {
               property.Width = CmToTwips(width);
               property.Height = CmToTwips(height);
            }

            // Top and bottom go through the int overload because PageMargin stores them signed;
            // left and right go through the UInt32 overload.
            documentProperties = new SectionProperties(
                property,
                new PageMargin()
                {
                Top = CmToTwips(top),
                Right = CmToTwips(right),
                Bottom = CmToTwips(bottom),
                Left = CmToTwips(left)
                }
                );

            // 720 twips is half an inch of space between columns.
            Columns column = new Columns() { Space = "720" };
            documentProperties.Append(column);
            // The section is appended at the moment of the call, so content added earlier sits
            // before it and later content after it. CloseFile later prepends the header and footer
            // references into this same element.
            body.Append(documentProperties);
        }

        /**
         * Configura a propriedades de um texto.
         * @param run texto que terá as configurações aplicadas.
         * @param textProperty informações adicionais de estilos que serão refletidas no texto.
         */
        private void SetRunTextProperty(Run run, DocumentOpenXMLTextProperty textProperty )
        {
            // A new RunProperties is placed first in the run. FontSize and RunFonts are set on it,
            // while Bold, Italic and Underline are appended to the run itself.
            RunProperties runProperties = run.PrependChild(new RunProperties());

            if(textProperty.bold )
            {
                run.AppendChild(new Bold());
            }

            if (textProperty.italic)
            {
                run.AppendChild(new Italic());
            }

            if (textProperty.underline)
            {
               run.AppendChild(new Underline() {
            Val =UnderlineValues.Single
              });

            }

            // A font height of zero keeps the inherited size. Any other value is written as given,
            // without the half-point doubling that GenerateStyle applies.
            if(textProperty.fontHeight != 0)
            {
             runProperties.FontSize = new FontSize
             { Val = textProperty.fontHeight.ToString() };

            }

            // An empty font name leaves the font unchanged. fontName must not be null, or Length
            // throws.
            if(textProperty.fontName.Length > 0)
            {                
            runProperties.RunFonts = new RunFonts
            {
            Ascii = textProperty.fontName
            };               
            }
        }

        /**
         * Altera o alinhamento do paragrafo seguindo os parametros adaptados.
         * @param paragraph
         * @param align Alinhamento que será definido.
         */
        private void AlignParagraph(Paragraph paragraph, Alignment align)
        {
            // UNKNOWN leaves the paragraph untouched, including any properties it already has.
            if (align != Alignment.UNKNOWN)
            {
                // Any other value installs a fresh ParagraphProperties that replaces the existing
                // one. This is why AddText calls this method before SetTextStyle: the reverse
                // order would lose the style id.
                var paragraphProperty = new ParagraphProperties();

                var justify = new Justification();
                
                // LEFT, CENTER and RIGHT map directly, and JUSTIFY is written as Distribute rather
                // than Both.
                if (align == Alignment.LEFT)
                    justify.Val = JustificationValues.Left;

                else if (align == Alignment.CENTER)
                    justify.Val = JustificationValues.Center;

                else if (align == Alignment.RIGHT)
                    justify.Val = JustificationValues.Right;

                else if (align == Alignment.JUSTIFY)
                    justify.Val = JustificationValues.Distribute;


                // INHERETED matches none of the four branches, so Val stays null and the paragraph
                // gets empty properties with no justification.
                if (justify.Val != null)
                    paragraphProperty.Justification = justify;
                paragraph.ParagraphProperties = paragraphProperty;
            }
        }

        /// <summary>
        /// Reads the image from the output folder, sizes it, stores its bytes as a part and wraps
        /// it in a paragraph. Alignment uses the same 0 to 4 codes as AddText. The method returns
        /// true once it completes; a missing file throws from FileStream.
        /// </summary>
        public bool AddImage(string imageName, int alignment)
        {
            // imageName is relative to documentPath, so GenerateFile must have run.
            string imagePath = documentPath + "\\" + imageName;
            long imageWidth;
            long imageHeight;


            // Sizes come back in EMUs, already capped to the maximum width.
            GetImageSize(imagePath, out imageWidth, out imageHeight);

            // AddImagePart runs first because the drawing in the paragraph refers to the
            // relationship id it returns.
            Paragraph paragraphImage = AddImageToParagraph(
            AddImagePart(imagePath), 
            AlignmentAdapter(alignment),
            imageWidth,
            imageHeight
            );

            // An open table takes the paragraph even when a header or footer is open. Otherwise
            // the paragraph goes to the header, then the footer, then the body. AddImagePart
            // attaches the bytes to the header or footer part whenever one is open.
            if (table == null)
            {
                if (header != null)
                    header.AppendChild(paragraphImage);
                else if (footer != null)
                    footer.AppendChild(paragraphImage);
                else
                    document.MainDocumentPart.Document.Body.AppendChild(paragraphImage);
            }
            else
            {                
                table.AddParagraph(paragraphImage);
            }

            return true;
        }

        /// <summary>
        /// Converts the pixel size to EMUs using the image's own DPI, at 914400 EMUs per inch. For
        /// example, 960 px at 96 DPI is 10 inches, or 9144000 EMUs.
        /// </summary>
        private void GetImageSize(string filePath, out long width, out long height)
        {
            // The stream is opened only to read the pixel dimensions and resolution.
            FileStream fileStream = new FileStream(filePath, FileMode.Open);
            System.Drawing.Image image = System.Drawing.Image.FromStream(fileStream);
            fileStream.Close();

            int widthPx = image.Width;
            int heightPx = image.Height;

            float resolutionX = image.HorizontalResolution;
            float resolutionY = image.VerticalResolution;

            long newWidth = (long)((widthPx / resolutionX) * 914400); // esse valor é variavel se config do monitor (96 Dpi)
            long newHeight = (long)((heightPx / resolutionY) * 914400);

            // 5943600 EMUs is 6.5 inches, the widest an image may be.
            long maxWidth = 5943600; // tamanho maximo: largura folha A4 - (margem esquerda e direita 3cm)

            // Scaling keeps the aspect ratio. For example, 960 by 480 px at 96 DPI gives 9144000
            // by 4572000 EMUs and a ratio of 0.5, so the result is 5943600 by 2971800. Only width
            // is capped, so a tall, narrow image keeps its full height.
            if (newWidth > maxWidth)
            {
                // The ratio is computed in decimal, and the height is truncated to long only after
                // the multiplication.
                decimal ratio = (decimal)newHeight * 1.0m / (decimal)newWidth;
                newWidth = maxWidth;
                newHeight = (long)((decimal)newWidth * ratio);

            }

            width = newWidth;
            height = newHeight;

        }

        /**
         * Adiciona uma imagem no documento.
         * 
         */
        private string AddImagePart(string imagePath)
        {
            // Post-increment means the first call returns "imagemId1", and ids do not repeat
            // within one instance.
            string relationshipId = "imagemId" + imageId++;
            ImagePartType imageType;

            // The type is chosen by the path's literal lowercase ending. Anything that ends
            // neither in "gif" nor in "bmp", png included, is registered as Jpeg.
            if (imagePath.EndsWith("gif"))
            {
            imageType = ImagePartType.Gif;
            }
            else if (imagePath.EndsWith("bmp"))
            {
            imageType = ImagePartType.Bmp;
            }
            else
            {
            imageType = ImagePartType.Jpeg;
            }

            // The file is opened before the try block, so a missing file throws before any part is
            // added to the package.
            FileStream fileStream = new FileStream(imagePath, FileMode.Open);

            try
            {


            ImagePart imagePart;

            // The part goes to the header part while a header is open, else to the footer part,
            // else to the main part. That is the part whose relationships should resolve the
            // drawing's Embed id.
            if(header != null)
                 imagePart = headerPart.AddImagePart(imageType, relationshipId);

            else if (footer != null)
                imagePart = footerPart.AddImagePart(imageType, relationshipId);

            else
                imagePart = document.MainDocumentPart.AddImagePart(imageType, relationshipId);



            // FeedData copies the file bytes into the part. The finally block disposes the stream
            // whether or not this succeeds.
            imagePart.FeedData(fileStream);
            }
            finally
            {
            if (fileStream != null)
            fileStream.Dispose();
            }

            return relationshipId;
        }

        private Paragraph AddImageToParagraph(string relationshipId, Alignment alignment, long width, long height)
        {
            // Takes the current docPropId and advances it, so successive drawings get
            // DocProperties ids 1, 2, 3 and so on.
            UInt32Value pictureId = docPropId;
            docPropId = pictureId.Value + 1;

            // Extent and the Transform2D Extents both carry the EMU size from GetImageSize. Zero
            // effect extents and zero wrap distances keep the inline picture flush with its line.
            var element =
                     new DocumentFormat.OpenXml.Wordprocessing.Drawing(
                         new DrawingWP.Inline(
                             new DrawingWP.Extent()
                             {
                                 Cx = width,
                                 Cy = height
                             },
                             new DrawingWP.EffectExtent()
                             {
                                 LeftEdge = 0L,
                                 TopEdge = 0L,
                                 RightEdge = 0L,
                                 BottomEdge = 0L
                             },
                             new DrawingWP.DocProperties()
                             {
                                 Id = pictureId,
                                 Name = "Picture 1"
                             },
                             new NonVisualGraphicFrameDrawingProperties(
                                 new DocumentFormat.OpenXml.Drawing.GraphicFrameLocks() { NoChangeAspect = true }),
                             new DocumentFormat.OpenXml.Drawing.Graphic(
                                 new DocumentFormat.OpenXml.Drawing.GraphicData(
                                     new DocumentFormat.OpenXml.Drawing.Pictures.Picture(
                                         new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureProperties(
                                             new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties()
                                             {
                                                 Id = 0U,
                                                 Name = "New Bitmap Image.jpg"
                                             },
                                             new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureDrawingProperties()),
                                         new DocumentFormat.OpenXml.Drawing.Pictures.BlipFill(
                                             new DocumentFormat.OpenXml.Drawing.Blip(
                                                 new DocumentFormat.OpenXml.Drawing.BlipExtensionList(
                                                     new DocumentFormat.OpenXml.Drawing.BlipExtension()
                                                     {
                                                         Uri = "{28A0092B-C50C-407E-A947-70E740481C1C}"
                                                     }
                                                 )
                                             )
                                             {
                                                 // Embed ties the picture to its image part through
                                                 // the relationship id from AddImagePart.
                                                 Embed = relationshipId,
                                                 CompressionState = DocumentFormat.OpenXml.Drawing.BlipCompressionValues.Print
                                             },
                                             new DocumentFormat.OpenXml.Drawing.Stretch(
                                                 new DocumentFormat.OpenXml.Drawing.FillRectangle())),
                                         new DocumentFormat.OpenXml.Drawing.Pictures.ShapeProperties(
                                             new DocumentFormat.OpenXml.Drawing.Transform2D(
                                                 new DocumentFormat.OpenXml.Drawing.Offset() { X = 0L, Y = 0L },
                                                 new DocumentFormat.OpenXml.Drawing.Extents() { Cx = width, Cy = height }),
                                             new DocumentFormat.OpenXml.Drawing.PresetGeometry(
                                                 new DocumentFormat.OpenXml.Drawing.AdjustValueList()
                                             )
                                             { Preset = DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Rectangle }))
                                 )
                                 { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" })
                         )
                         {
                             DistanceFromTop = 0U,
                             DistanceFromBottom = 0U,
                             DistanceFromLeft = 0U,
                             DistanceFromRight = 0U,
                         });

            // The drawing sits in a single run in its own paragraph, so each image starts a new
            // line and is aligned on its own.
            var paragraph = new Paragraph(
                            new DocumentFormat.OpenXml.Wordprocessing.Run(element)
                        );

            // The alignment code from the caller has already gone through AlignmentAdapter, and
            // UNKNOWN leaves the paragraph unaligned.
            AlignParagraph(paragraph, alignment);

            return paragraph;
        }

        public bool AddPageBreak()
        {
            // The break is appended to the body even while a header, footer or table is open.
            body.AppendChild(new DocumentFormat.OpenXml.Wordprocessing.Paragraph
            (
            new Run(
                new Break() { Type = BreakValues.Page })
            ));

            return true;
        }

        //Adicionar referencia (hyperlink) no documento.
        public bool AddHyperlink(string urlLabel, string url, int alignment)
        {
            // The Uri(string) constructor throws UriFormatException for a relative or malformed
            // URL, before anything is added to the package.
            Uri uri = new Uri(url);
            // Passing true marks the relationship as external. Its generated id is what links the
            // Hyperlink element to the target.
            var relationship = document.MainDocumentPart.AddHyperlinkRelationship(uri, true);

            string relationshipId = relationship.Id;


            // Create the hyperlink's display text.
            Run hyperlinkRun = new Run(
            new RunProperties(
            new RunStyle() { Val = "Hyperlink" }
            ),
            new Text(urlLabel));

            // Create the hyperlink, passing in the hyperlinkRun instance and
            // the relationship created previously for the hyperlink's URI.
            var hyperlink = new Hyperlink(hyperlinkRun);
            hyperlink.History = OnOffValue.FromBoolean(true);
            // The Hyperlink element holds only the relationship id; the URL itself lives in the
            // relationship created above.
            hyperlink.Id = relationshipId;

            // The run uses the "Hyperlink" character style that GenerateFile created. The
            // paragraph always goes to the body, never into an open table or header.
            Paragraph paragraph = new Paragraph(
            hyperlink);

            Alignment align = AlignmentAdapter(alignment);
            AlignParagraph(paragraph, align);

            // Add the hyperlink to the end of the document body.
            body.AppendChild(paragraph);
            return true;
        }

        /**
         * Adiciona uma marcação.
         * Modo: Esta marcação pode ser utilizada para definir referencias internas
         * @param reference nome da referencia.
         */
        public void AddBookmark(string reference)
        {
            // Builds an empty paragraph holding a start marker, an empty run and an end marker.
            // AddIndex entries point here by using the same name as their Anchor and in their
            // PAGEREF code.
            Paragraph paragraph = new Paragraph();

            // Create a BookmarkStart and BookmarkEnd instance and give it an Id.
            BookmarkStart bookmarkStart = new BookmarkStart()
            {
                Name = reference.ToString(),
                Id = bookmarkId.ToString()
            };

            // The end marker must carry the same Id as the start marker to close this bookmark.
            BookmarkEnd bookmarkEnd = new BookmarkEnd()
            {
                Id = bookmarkId.ToString()
            };

            paragraph.Append(bookmarkStart);

            paragraph.Append(new Run(
                new Text("")));

            paragraph.Append(bookmarkEnd);

            // Bookmarks always go to the body, even while a table is open.
            body.Append(paragraph);

            // The counter advances only after both markers are built, so they share one value.
            bookmarkId++;
        }

        /**
         * Adapta os alinhamentos utilizado pelo sistema.
         */
        public Alignment AlignmentAdapter(int alignment)
        {
            Alignment align;
            // Codes 0 to 4 map to LEFT, CENTER, RIGHT, JUSTIFY and INHERETED. Any other value,
            // such as 5 or -1, becomes UNKNOWN, which AlignParagraph ignores.
            switch (alignment)
            {
                case 0:
                    align = Alignment.LEFT;
                    break;
                case 1:
                    align = Alignment.CENTER;
                    break;
                case 2:
                    align = Alignment.RIGHT;
                    break;
                case 3:
                    align = Alignment.JUSTIFY;
                    break;
                case 4:
                    align = Alignment.INHERETED;
                    break;
                default:
                    align = Alignment.UNKNOWN;
                    break;
            }

            return align;
        }

        /**
         * Adapta os estilos de texto utilizado pelo sistema.
         */
        public TextStyle TextStyleAdapter(int style)
        {
            TextStyle textStyle;
            // Codes 1 to 6 map to the six text styles. Zero, 7 and any other value fall back to
            // TITULO_1 rather than failing, so those codes also need TITULO_1 to be registered.
            switch (style)
            {
                case 1:
                    textStyle = TextStyle.TITULO_1;
                    break;
                case 2:
                    textStyle = TextStyle.TITULO_2;
                    break;
                case 3:
                    textStyle = TextStyle.CORPO_TEXTO;
                    break;
                case 4:
                    textStyle = TextStyle.TITULO_TABELA;
                    break;
                case 5:
                    textStyle = TextStyle.TEXTO_TABELA;
                    break;
                case 6:
                    textStyle = TextStyle.TEXTO_AVISO;    
                    break;
                default:
                    textStyle = TextStyle.TITULO_1;
                    break;
            }

            return textStyle;
        }

        /**
         * Adiciona um texto.
         * @param text texto a ser adicionado.
         */
        public bool AddText(string text,int align, int style)
        {
            // The whole string goes into one run inside one new paragraph.
            var paragraph = new Paragraph( new Run( new Text(text)));
            // Alignment is applied before the style because AlignParagraph may replace the
            // properties that SetTextStyle then fills.
            AlignParagraph(paragraph, AlignmentAdapter(align));
            SetTextStyle(paragraph, TextStyleAdapter(style));

            // Text goes into the innermost open table if there is one, else to the body. An open
            // header or footer is not checked, so text reaches one only through a table created
            // while it was open.
            if (table == null)
            {
                // Add the text to the body
                body.Append(paragraph);
            }
            else
            {
                table.AddParagraph(paragraph);
            }

            return true;
        
        }

        /**
         * Aplica o estilo em um paragrafo.
         * @param paragraph paragrafo.
         * @param textStyle estilo do texto que será aplicado
         */
        public void SetTextStyle(Paragraph paragraph, TextStyle textStyle)
        {
            // Reuses existing properties so that alignment set earlier survives, and creates new
            // properties when there are none.
            ParagraphProperties property = paragraph.ParagraphProperties ?? (paragraph.ParagraphProperties = new ParagraphProperties());

            // The id comes from mapStylesId, so this throws KeyNotFoundException unless AddStyle
            // registered this TextStyle.
            property.ParagraphStyleId = new ParagraphStyleId()
            {
                Val = mapStylesId[textStyle]
            };
        }

        /**
         * Define o estilo do primeiro texto o documento, servira como título.
         * @param title texto que representa titulo será utilizado.
         */
        public bool SetDocumentTitle(string title)
        {
            // The title is always centred, styled TITULO_1 and appended to the body, whatever
            // table is open. TITULO_1 must already be registered through AddStyle.
            var paragraph = new Paragraph(new Run(new Text(title)));
            AlignParagraph(paragraph, Alignment.CENTER);
            SetTextStyle(paragraph, TextStyle.TITULO_1);
           // Add the text to the body
            body.Append(paragraph);
            return true;
        }

        /**
         * Gera estilo padrão do texto.
         */
        public void GeneratePrimaryStyle()
        {
            // Adds the default paragraph style "Normal", which the "Cabecalho" style is based on.
            // Like every Generate*Style method, it needs the style part that GenerateFile adds.
            StyleDefinitionsPart styles = document.MainDocumentPart.StyleDefinitionsPart;
            Style style = new Style()
            {
                Type = StyleValues.Paragraph, 
                StyleId = "Normal", 
                Default = true 
            };
            
            StyleName styleName = new StyleName(){ Val = "Normal" };
            PrimaryStyle primaryStyle = new PrimaryStyle();
            style.Append(styleName);
            style.Append(primaryStyle);
            styles.Styles.Append(style);
        }

        /**
         * Gera estilo de texto para Hyperlink.
         */
        public void GenerateHyperlinkStyle()
        {
            StyleDefinitionsPart styles = document.MainDocumentPart.StyleDefinitionsPart;
            // Character style whose id, "Hyperlink", is the value AddHyperlink and AddIndex write
            // into their RunStyle.
            Style style = new Style()
            {
                Type = StyleValues.Character,
                StyleId = "Hyperlink"
                
            };
            
            StyleName styleName = new StyleName(){ Val = "Hyperlink" };
            BasedOn basedOn = new BasedOn(){ Val = "Fontepargpadro" };
            UIPriority uIPriority = new UIPriority() { Val = 99 };
            UnhideWhenUsed unhideWhenUsed = new UnhideWhenUsed();
            Rsid rsid = new Rsid() { Val = "00384F58" };
            
            StyleRunProperties styleRunProperties = new StyleRunProperties();
            // Color carries both a fixed hex value and the theme hyperlink colour, and the style
            // adds a single underline.
            Color color = new Color() { Val = "0563C1", ThemeColor = ThemeColorValues.Hyperlink };
            Underline underline = new Underline() { Val = UnderlineValues.Single };
            styleRunProperties.Append(color);
            styleRunProperties.Append(underline);
            
            style.Append(styleName);
            style.Append(basedOn);
            style.Append(uIPriority);
            style.Append(unhideWhenUsed);
            style.Append(rsid);
            style.Append(styleRunProperties);

            styles.Styles.Append(style);

        }

        /**
         * Gera estilo de texto para Cabeçalho.
         */
        public void GenerateHeaderStyle()
        {
            StyleDefinitionsPart styles = document.MainDocumentPart.StyleDefinitionsPart;
            // Paragraph style "Cabecalho", linked to the character style "CabecalhoChar" built
            // below, which links back to it.
            Style style = new Style()
            {
                Type = StyleValues.Paragraph,
                StyleId = "Cabecalho"

            };

            StyleName styleName = new StyleName() { Val = "header" };
            BasedOn basedOn = new BasedOn() { Val = "Normal" };
            LinkedStyle linkedStyle = new LinkedStyle() { Val = "CabecalhoChar" };
            UIPriority uIPriority = new UIPriority() { Val = 99 };
            UnhideWhenUsed unhideWhenUsed = new UnhideWhenUsed();
            Rsid rsid = new Rsid() { Val = "00703DDB" };
            StyleParagraphProperties styleParagraphProperties = new StyleParagraphProperties();
            

            Tabs tabs = new Tabs();
            // The centre tab sits at 4252 twips (7.5 cm) and the right tab at 8504 (about 15 cm),
            // so the centre tab lies midway to the right tab.
            TabStop tabStop = new TabStop() { Val = TabStopValues.Center, Position = 4252 };
            TabStop tabStop2 = new TabStop() { Val = TabStopValues.Right, Position = 8504 };
            tabs.Append(tabStop);
            tabs.Append(tabStop2);
            // After "0" with Line "240" and the Auto rule gives single spacing with no gap after
            // the paragraph.
            SpacingBetweenLines spacingBetweenLines = new SpacingBetweenLines() { After = "0", Line = "240", LineRule = LineSpacingRuleValues.Auto };

            styleParagraphProperties.Append(tabs);
            styleParagraphProperties.Append(spacingBetweenLines);

            style.Append(styleName);
            style.Append(basedOn);
            style.Append(linkedStyle);
            style.Append(uIPriority);
            style.Append(unhideWhenUsed);
            style.Append(rsid);
            style.Append(styleParagraphProperties);

            

            Style style2 = new Style()
            {
                Type = StyleValues.Character,
                StyleId = "CabecalhoChar",
                CustomStyle = true

            };
            StyleName styleName2 = new StyleName() { Val = "Cabeçalho Char" };
            BasedOn basedOn2 = new BasedOn() { Val = "Fontepargpadro" };
            LinkedStyle linkedStyle2 = new LinkedStyle() { Val = "Cabecalho" };
            UIPriority uIPriority2 = new UIPriority() { Val = 99 };
            Rsid rsid2 = new Rsid() { Val = "00703DDB" };

            style2.Append(styleName2);
            style2.Append(basedOn2);
            style2.Append(linkedStyle2);
            style2.Append(uIPriority2);
            style2.Append(rsid2); 

            // Both halves of the linked pair are appended together, so neither refers to a style
            // that is absent.
            styles.Styles.Append(style);
            styles.Styles.Append(style2);
        }


        /**
         * Gera estilo de texto para Tabela.
         */
        public void GenerateTableStyle()
        {

            StyleDefinitionsPart styles = document.MainDocumentPart.StyleDefinitionsPart;
            // "Tabelanormal" is marked Default, so it is the default table style.
            Style style = new Style()
            {
                Type = StyleValues.Table,
                StyleId = "Tabelanormal",
                Default = true
            };
            StyleName styleName = new StyleName() { Val = "Normal Table" };
            UIPriority uIPriority = new UIPriority() { Val = 99 };
            SemiHidden semiHidden = new SemiHidden();
            UnhideWhenUsed unhideWhenUsed = new UnhideWhenUsed();

            StyleTableProperties styleTableProperties = new StyleTableProperties();
            TableIndentation tableIndentation = new TableIndentation() { Width = 0, Type = TableWidthUnitValues.Dxa };
            TableCellMarginDefault tableCellMarginDefault = new TableCellMarginDefault();
            TopMargin topMargin = new TopMargin() { Width = "0", Type = TableWidthUnitValues.Dxa };
            // Left and right cell padding is 108 twips, about 0.19 cm, while top and bottom are
            // zero.
            TableCellLeftMargin tableCellLeftMargin = new TableCellLeftMargin() { Width = (short)108, Type = TableWidthValues.Dxa };
            BottomMargin bottomMargin = new BottomMargin() { Width = "0", Type = TableWidthUnitValues.Dxa };
            TableCellRightMargin tableCellRightMargin = new TableCellRightMargin() { Width = (short)108, Type = TableWidthValues.Dxa };

            tableCellMarginDefault.Append(topMargin);
            tableCellMarginDefault.Append(tableCellLeftMargin);
            tableCellMarginDefault.Append(bottomMargin);
            tableCellMarginDefault.Append(tableCellRightMargin);

            styleTableProperties.Append(tableIndentation);
            styleTableProperties.Append(tableCellMarginDefault);

            style.Append(styleName);
            style.Append(uIPriority);
            style.Append(semiHidden);
            style.Append(unhideWhenUsed);
            style.Append(styleTableProperties);


            // "Tabelacomgrade" inherits these margins through BasedOn and adds borders plus single
            // spacing.
            Style style2 = new Style()
            {
                Type = StyleValues.Table,
                StyleId = "Tabelacomgrade"
            };
           StyleName styleName2 = new StyleName() { Val = "Table Grid" };
           BasedOn basedOn2 = new BasedOn() { Val = "Tabelanormal" };
           UIPriority uIPriority2 = new UIPriority() { Val = 39 };
            Rsid rsid2 = new Rsid() { Val = "005A4145" };


            
            StyleParagraphProperties styleParagraphProperties = new StyleParagraphProperties();
            SpacingBetweenLines spacingBetweenLines1 = new SpacingBetweenLines() { After = "0", Line = "240", LineRule = LineSpacingRuleValues.Auto };

            styleParagraphProperties.Append(spacingBetweenLines1);

            StyleTableProperties styleTableProperties1 = new StyleTableProperties();

            TableBorders tableBorders = new TableBorders();
            // Size is in eighths of a point, so 4 gives half-point single lines on all four edges
            // and between rows and columns.
            TopBorder topBorder = new TopBorder() { Val = BorderValues.Single, Color = "auto", Size = 4U, Space = 0U };
            LeftBorder leftBorder = new LeftBorder() { Val = BorderValues.Single, Color = "auto", Size = 4U, Space = 0U };
            BottomBorder bottomBorder = new BottomBorder() { Val = BorderValues.Single, Color = "auto", Size = 4U, Space = 0U };
            RightBorder rightBorder = new RightBorder() { Val = BorderValues.Single, Color = "auto", Size = 4U, Space = 0U };
            InsideHorizontalBorder insideHorizontalBorder = new InsideHorizontalBorder() { Val = BorderValues.Single, Color = "auto", Size = 4U, Space = 0U };
            InsideVerticalBorder insideVerticalBorder = new InsideVerticalBorder() { Val = BorderValues.Single, Color = "auto", Size = 4U, Space = 0U };

            tableBorders.Append(topBorder);
            tableBorders.Append(leftBorder);
            tableBorders.Append(bottomBorder);
            tableBorders.Append(rightBorder);
            tableBorders.Append(insideHorizontalBorder);
            tableBorders.Append(insideVerticalBorder);

            styleTableProperties1.Append(tableBorders);

            style2.Append(styleName2);
            style2.Append(basedOn2);
            style2.Append(uIPriority2);
            style2.Append(rsid2);
            style2.Append(styleParagraphProperties);
            style2.Append(styleTableProperties1);

            // The base style is appended before the style derived from it.
            styles.Styles.Append(style);
            styles.Styles.Append(style2);

        }

        /**
         * Adiciona estilo de texto ao conjunto disponivel.
         * @param styleid ID do estilo de texto.
         * @param styletype tipo do estilo de texto.
         * @param fontname nome da fonte.
         * @param fontsize tamanho da fonte.
         * @param bold negrito.
         * @param italic italico. 
         * @param underline sublinhado.
         */
        public void AddStyle(string styleid, int styletype, string fontname, int fontsize, bool bold, bool italic, bool underline)
        {
            // The integer goes through TextStyleAdapter, so an unknown code registers under
            // TITULO_1.
            TextStyle style = TextStyleAdapter(styletype);

            // Registers only when neither the id nor the TextStyle is already mapped. A repeated
            // id or style is ignored silently, and the first font settings stay.
            if (!mapStylesId.ContainsValue(styleid) && !mapStylesId.ContainsKey(style))
            {
                mapStylesId.Add(style, styleid);
                // The display name comes from GetTextStyleName, and the first-line indentation is
                // 0.
                GenerateStyle(styleid, GetTextStyleName(style), fontname, fontsize, bold, italic, underline,0);
            }
        }

        /*
         * adiciona os estilos para o indice.
         */
        public void AddTableOfContentStyle(string fontname, int fontsize, bool bold, bool italic, bool underline)
        {
            // Adds three fixed ids with first-line indents of 0, 100 and 200 twips through
            // GenerateStyle. AddIndex uses only the first two.
            GenerateStyle("analitico1" , "Analítico 1", fontname, fontsize, bold, italic, underline,0);
            GenerateStyle("analitico2", "Analítico 2", fontname, fontsize, bold, italic, underline, 1);
            GenerateStyle("analitico3", "Analítico 3", fontname, fontsize, bold, italic, underline, 2);

        }

        /**
         * Gera um novo tipo de estilo para textos.
         * @param styleid ID do estilo de texto.
         * @param stylename nome do estilo de texto.
         * @param fontname nome da fonte.
         * @param fontsize tamanho da fonte.
         * @param bold negrito.
         * @param italic italico. 
         * @param underline sublinhado.
         * @param indentation endentação.
         */
        public void GenerateStyle(string styleid, string stylename, string fontname, int fontsize, bool bold, bool italic, bool underline, int indentation)
        {
            // Writes a new Style on every call without checking whether the id already exists.
            StyleDefinitionsPart styles = document.MainDocumentPart.StyleDefinitionsPart;
            Styles s =  styles.Styles;
            Style style = new Style()
             {
                 Type = StyleValues.Paragraph,
                 StyleId = styleid,
                 CustomStyle = true
             };

             StyleName styleName = new StyleName() { Val = stylename };
             Rsid rsid = new Rsid() { Val = "00115ACE" };
             
             // The indent is indentation times 100 twips, so 2 gives FirstLine "200".
             StyleParagraphProperties styleParagraphProperties = new StyleParagraphProperties(
                new Indentation() { FirstLine = (indentation*100).ToString() }
                );

            // The same font name applies to ASCII, high ANSI and complex script text, while East
            // Asian text takes the theme's major font.
            StyleRunProperties styleRunProperties = new StyleRunProperties(
            new RunFonts()
            {
                Ascii = fontname,
                HighAnsi = fontname,
                ComplexScript = fontname,
                EastAsiaTheme = ThemeFontValues.MajorEastAsia
            }
            );
            
            if (bold)
            {
                Bold bold1 = new Bold();
                styleRunProperties.Append(bold1);
            }

            if (italic)
            {
                Italic italic1 = new Italic();
                styleRunProperties.Append(italic1);
            }

            // FontSize is measured in half-points, so a size of 12 is written as "24".
            int size2 = fontsize * 2;
            FontSize fontSize = new FontSize() { Val = size2.ToString() };
            styleRunProperties.Append(fontSize);

            if (underline)
            {
                Underline underline2 = new Underline() { Val = UnderlineValues.Single };
                styleRunProperties.Append(underline2);
            }
            
            // Children are appended in this order: name, rsid, paragraph properties, run
            // properties.
            style.Append(styleName);
            style.Append(rsid);
            style.Append(styleParagraphProperties);
            style.Append(styleRunProperties);
            s.Append(style);
        }

        /**
         * Adiciona um estilo ao documento.
         * @param doc Documento a ser manipulado.
         */
        public static StyleDefinitionsPart AddStylesPartToPackage(WordprocessingDocument doc)
        {
            // Creates the part and saves an empty Styles root into it, so the Generate*Style
            // methods can append to styles.Styles.
            StyleDefinitionsPart part = doc.MainDocumentPart.AddNewPart<StyleDefinitionsPart>();
            Styles root = new Styles();
            root.Save(part);
            return part;
        }

        /*
         * Conversão do estilo para o formato em texto.
         */
        public string GetTextStyleName(TextStyle style)
        {
            // Any value not listed below returns the empty string.
            string styleText= "";
            switch (style)
            {
                    case TextStyle.TITULO_1:
                    styleText = "Título 1";
                    break;

                    case TextStyle.TITULO_2:
                    styleText = "Título 2";
                    break;

                    case TextStyle.CORPO_TEXTO:
                    styleText = "Corpo do texto";
                    break;

                    case TextStyle.TITULO_TABELA:
                    styleText = "Título de tabela";
                    break;

                    case TextStyle.TEXTO_TABELA:
                    styleText = "Conteúdo da tabela";
                    break;

                    case TextStyle.TEXTO_AVISO:
                    styleText = "Texto de aviso";
                    break;
            }

            return styleText;

        }
        /*
         * Adiciona um sumario.
         */
        public void AddIndex(string text, string reference, int indentation)
        {
            // An indentation of 0 selects "analitico1". Every other value, including 2, selects
            // "analitico2", so this method never uses "analitico3".
            string index = indentation == 0 ? "analitico1" : "analitico2";

            Paragraph para = new Paragraph();

            ParagraphProperties paraProperty = new ParagraphProperties();
            ParagraphStyleId paraStyleId = new ParagraphStyleId() { Val = index };

            Tabs tabs = new Tabs();
            // A right tab at 8494 twips with a dot leader draws the row of dots between the entry
            // text and its page number.
            TabStop tabStop = new TabStop() { Val = TabStopValues.Right, Leader = TabStopLeaderCharValues.Dot, Position = 8494 };
            tabs.Append(tabStop);

            ParagraphMarkRunProperties paragraphMarkRunProperties = new ParagraphMarkRunProperties();
            NoProof noProof = new NoProof();
            paragraphMarkRunProperties.Append(noProof);

            paraProperty.Append(paraStyleId);
            paraProperty.Append(tabs);
            paraProperty.Append(paragraphMarkRunProperties);


            // Runs 1 to 3 open a TOC field with a begin marker, the field code and a separate
            // marker. The matching end marker is in para2 below.
            Run run1 = new Run();
            FieldChar fieldChar = new FieldChar() { FieldCharType = FieldCharValues.Begin };
            run1.Append(fieldChar);

            Run run2 = new Run();
            FieldCode fieldCode = new FieldCode() { Space = SpaceProcessingModeValues.Preserve };
            fieldCode.Text = " TOC \\o \"1-3\" \\h \\z \\u ";
            run2.Append(fieldCode);

            Run run3 = new Run();
            FieldChar fieldChar1 = new FieldChar() { FieldCharType = FieldCharValues.Separate };
            run3.Append(fieldChar1);


            // Anchor is a bookmark name from AddBookmark, so following the entry jumps to that
            // bookmark.
            Hyperlink hyperlink = new Hyperlink() { History = true, Anchor = reference };

            // The visible label uses the "Hyperlink" character style.
            Run run4 = new Run();
            RunProperties runProperties = new RunProperties();
            RunStyle runStyle = new RunStyle() { Val = "Hyperlink" };
            NoProof noProof1 = new NoProof();
            runProperties.Append(runStyle);
            runProperties.Append(noProof1);

            Text text2 = new Text();
            text2.Text = text;
            run4.Append(runProperties);
            run4.Append(text2);

            // The tab character moves to the dotted right tab. This run and the runs after it are
            // WebHidden.
            Run run5 = new Run();
            RunProperties runProperties1 = new RunProperties();
            NoProof noProof2 = new NoProof();
            WebHidden webHidden1 = new WebHidden();
            runProperties1.Append(noProof2);
            runProperties1.Append(webHidden1);
            TabChar tabChar1 = new TabChar();
            run5.Append(runProperties1);
            run5.Append(tabChar1);

            // Runs 6, 7, 9, 10 and 11 form a nested PAGEREF field: begin marker, code, separate
            // marker, result and end marker. The stored result text is empty, so the file holds no
            // page number until the field is updated.
            Run run6 = new Run();
            RunProperties runProperties2 = new RunProperties();
            NoProof noProof3 = new NoProof();
            WebHidden webHidden2 = new WebHidden();
            runProperties2.Append(noProof3);
            runProperties2.Append(webHidden2);
            FieldChar fieldChar2 = new FieldChar() { FieldCharType = FieldCharValues.Begin };
            run6.Append(runProperties2);
            run6.Append(fieldChar2);

            Run run7 = new Run();
            RunProperties runProperties3 = new RunProperties();
            NoProof noProof4 = new NoProof();
            WebHidden webHidden3 = new WebHidden();
            runProperties3.Append(noProof4);
            runProperties3.Append(webHidden3);

            FieldCode fieldCode1 = new FieldCode() { Space = SpaceProcessingModeValues.Preserve };
            // Refers to the same bookmark name as the Anchor above, so the label and the page
            // number point to one target.
            fieldCode1.Text = " PAGEREF " + reference + " \\h ";
            run7.Append(runProperties3);
            run7.Append(fieldCode1);

            Run run8 = new Run();
            RunProperties runProperties5 = new RunProperties();
            NoProof noProof6 = new NoProof();
            WebHidden webHidden3_ = new WebHidden();
            runProperties5.Append(noProof6);
            runProperties5.Append(webHidden3_);
            run8.Append(runProperties5);

            Run run9 = new Run();
            RunProperties runProperties6 = new RunProperties();
            NoProof noProof7 = new NoProof();
            WebHidden webHidden4 = new WebHidden();
            runProperties6.Append(noProof7);
            runProperties6.Append(webHidden4);
            FieldChar fieldChar3 = new FieldChar() { FieldCharType = FieldCharValues.Separate };
            run9.Append(runProperties6);
            run9.Append(fieldChar3);

            Run run10 = new Run();
            RunProperties runProperties7 = new RunProperties();
            NoProof noProof8 = new NoProof();
            WebHidden webHidden5 = new WebHidden();
            Text text3 = new Text();
            text3.Text = "";
            runProperties7.Append(noProof8);
            runProperties7.Append(webHidden5);
            run10.Append(runProperties7);
            run10.Append(text3);

            Run run11 = new Run();
            RunProperties runProperties8 = new RunProperties();
            NoProof noProof9 = new NoProof();
            WebHidden webHidden6 = new WebHidden();
            runProperties8.Append(noProof9);
            runProperties8.Append(webHidden6);
            FieldChar fieldChar4 = new FieldChar() { FieldCharType = FieldCharValues.End };
            run11.Append(runProperties8);
            run11.Append(fieldChar4);

            hyperlink.Append(run4);
            hyperlink.Append(run5);
            hyperlink.Append(run6);
            hyperlink.Append(run7);
            hyperlink.Append(run8);
            hyperlink.Append(run9);
            hyperlink.Append(run10);
            hyperlink.Append(run11);

            para.Append(paraProperty);
            para.Append(run1);
            para.Append(run2);
            para.Append(run3);
            para.Append(hyperlink);

            // The second paragraph carries only the end marker that closes the TOC field opened in
            // para. Each AddIndex call therefore wraps a single entry in its own TOC field.
            Paragraph para2 = new Paragraph();

            Run run12 = new Run();
            RunProperties runProperties9 = new RunProperties();
            Bold bold = new Bold();
            BoldComplexScript boldComplexScript = new BoldComplexScript();
            runProperties9.Append(bold);
            runProperties9.Append(boldComplexScript);

            FieldChar fieldChar5 = new FieldChar() { FieldCharType = FieldCharValues.End };
            run12.Append(runProperties9);
            run12.Append(fieldChar5);

            para2.Append(run12);
            // Both paragraphs always go to the body, in this order.
            body.Append(para);
            body.Append(para2);
        }

        /**
         * Cria cabeçalho da página.
         */
        public void CreateHeader()
        {
            // From here until EndHeader, AddImage and CreateTable target this header. The fixed id
            // "HeaderId" is what CloseFile's HeaderReference points to.
            header = new Header();
            headerPart = document.MainDocumentPart.AddNewPart<HeaderPart>("HeaderId");
            headerPart.Header = header;
        }

        /**
         * Finaliza cabeçalho da página.
         */
        public void EndHeader()
        {
            // Only the header element is dropped. headerPart stays set, so CloseFile still adds
            // the reference.
            header = null;
        }

        /**
       * Cria rodapé da página.
       */
        public void CreateFooter()
        {
            // From here until EndFooter, images and tables go to this footer when no header is
            // open. The fixed id "FooterId" matches CloseFile.
            footer = new Footer();
            footerPart = document.MainDocumentPart.AddNewPart<FooterPart>("FooterId");
            footerPart.Footer = footer;

        }

        /**
         * Finaliza rodapé da página.
         */
        public void EndFooter()
        {
            // Only the footer element is dropped. footerPart stays set, so CloseFile still adds
            // the reference.
            footer = null;
        }

        /**
         * Cria uma tabela a ser montada.
         * @param width largura da tabela.
         * @param align alinhamento da tabela.
         */
        public void CreateTable(int  width, int align)
        {
            // Width and alignment are passed to the table unchanged.
            var newTable = new DocumentOpenXMLTable(width, align);
            // The table is pushed before it is attached, so EndTable can return to the table that
            // was current before it.
            listTables.Add(newTable);

            // Placement order is header, footer, current table, then body. While a header is open,
            // a nested CreateTable also goes straight into the header, not into the open table.
            if (header != null)
            {
                header.Append(newTable.table);
            }
            else if (footer != null)
            {
                footer.Append(newTable.table);
            }
            else if (table != null)
            {
                table.AddTable(newTable.table);
            }
            else
            {
                body.Append(newTable.table);
            }

            // The new table becomes the target for AddText, AddImage and the cell methods below.
            table = newTable;
        }

        /**
         * Finaliza montagem de tabela atual.
         */
        public void EndTable()
        {
            // A table must be open; with none, table is null and this call throws
            // NullReferenceException. ValidateEmptyCells runs on the current table before it stops
            // being current.
            table.ValidateEmptyCells();

            // Example: opening A and then B gives [A, B]. EndTable leaves [A] with A current, and
            // a second EndTable empties the list and sets table to null.
            if (listTables.Count > 1)
            {
                listTables.RemoveAt(listTables.Count - 1);
                table = listTables[listTables.Count - 1];
            }
            else
            {
                listTables.Clear();
                table = null;
            }

        }

        /**
         * Adiona uma nova linha à tabela.
         */
        public void AddTableRow()
        {
            // This and the table methods below act on the innermost open table and need
            // CreateTable to have been called first.
            table.AddRow();
        }

        /**
         * Adiciona uma nova célula a linha da tabela atual.
         * Atençao : Não confundir coluna com célula, células podem ser mescladas ou expandidas.
         * @param size tamanho da célula.
         */
        public void AddTableCell(int size)
        {
            // Adds a cell to the current row of the innermost open table, so AddTableRow is
            // expected to come first.
            table.AddCell(size);
        }

        /**
        * Cria uma nova coluna que define o tamanho máximo da tabela.
        * @param size tamanho da coluna.
        */
        public void CreateColumn(int size)
        {
            table.CreateColumn(size);
        }

        /**
         * Define a célula atual.
         * @param row índice da linha a ser selecionada.
         * @param col índice da coluna a ser selecionada.
         */
        public void SetCurrentTableCell(int row, int col)
        {
            // Row and column are handed through unchanged to the current table.
            table.SetCurrentCell(row, col);
        }

        /**
         * Mescla as células do mesmo linha.
         * @param rowIndex índice da linha.
         * @param colIndex índice da coluna.
         * @param cells quantidade de células a serem mescladas.
         */
        public void MergeRowCells(int rowIndex, int colIndex, int cells)
        {
            // The row index, column index and cell count are forwarded unchanged, and the merge
            // affects only the innermost open table.
            table.MergeRowCells(rowIndex, colIndex, cells);
        }

        /**
         * Mescla as células da mesma coluna.
         * @param rowIndex índice da linha.
         * @param colIndex índice da coluna.
         * @param cells quantidade de células a serem mescladas.
         */
        public void MergeColumnCells(int rowIndex, int colIndex, int cells)
        {
            // Forwards the same three arguments for a vertical merge within one column of the
            // innermost open table.
            table.MergeColumnCells(rowIndex, colIndex, cells);
        }

        /**
         * Define a borda da célula.
         * @param left lado esquerdo.
         * @param right lado direito.
         * @param top lado superior.
         * @param bottom lado inferior.
         */
        public void SetTableCellBorder(bool left, bool right, bool top, bool bottom)
        {
            // The four flags are passed straight through to the current table's SetCellBorder.
            table.SetCellBorder(left, right, top, bottom);
        }

        /**
         * Define o alinhamento vertical do texto na célula.
         * @param align alinhamento a ser usado.
         */
        public void SetTableCellVerticalAlignment(int align)
        {
            // The int is cast straight to VerticalAlignment with no adapter, so callers must pass
            // that enum's numeric values.
            table.SetCellVerticalAlignment((VerticalAlignment)align);
        }
    }

}
