using System;
using System.IO;
using System.Linq;
using System.Reflection;

/// <summary>
/// Turns a content stream into a Content object by walking its tokens. Each recognised operator,
/// together with the token just before it, goes to one of six shared static sub-parsers that write
/// into a ByteSink. A name operand of "/Rg" is resolved by loading an embedded resource from this
/// assembly and parsing it with the same method, so resources can nest. The sub-parsers are static
/// readonly fields, so every ContentParser instance uses the same ones.
/// </summary>
internal sealed class ContentParser
{
    private static readonly InlineParserType inlineParser = new InlineParserType();
    private static readonly FontParserType fontParser = new FontParserType();
    private static readonly SegmentReader segmentReader = new SegmentReader();
    private static readonly ImageParserType imageParser = new ImageParserType();
    private static readonly ShadingParserType shadingParser = new ShadingParserType();
    private static readonly PatternParserType patternParser = new PatternParserType();

    public ContentParser()
    {
    }

    public Content ParseContent(IStreamReader reader)
    {
        ContentStreamParser parser = new ContentStreamParser(reader, ParseMode.Default);
        ByteSink sink = new ByteSink();
        // Only the single token right before an operator serves as its operand. It starts as null,
        // so an operator at the very start of the stream fails its type check and throws.
        Expression2 previous = null;

        while (parser.IsValid())
        {
            Expression2 current = parser.GetHolder();

            if (current is OperatorToken token)
            {
                switch (token.GetItem())
                {
                    case "/Rg":
                        if (previous is PdfName resourceName && this.TryLoadEmbeddedResource(resourceName.GetItem(), out Content content))
                        {
                            sink.jum(content);
                        }
                        else
                        {
                            // Reached both when the operand is not a PdfName and when
                            // TryLoadEmbeddedResource returns false.
                            throw new InvalidOperationException("Operand for 'Rg' operator must be a 'COSName'. Is:" + previous);
                        }

                        break;
                    case "/RG":
                        if (previous is ArgumentNode shadingArgs)
                        {
                            shadingParser.__nadd827942c71f5675d061b4d(shadingArgs, parser, sink);
                        }
                        else
                        {
                            throw new InvalidOperationException("Operand for 'RG' operator must be a 'COSArray'. Is:" + previous);
                        }

                        break;
                    case "/cs":
                        if (previous is ArgumentNode fontArgs)
                        {
                            fontParser.__nadd827942c71f5675d061b4d(fontArgs, parser, sink);
                        }
                        else
                        {
                            throw new InvalidOperationException("Operand for 'cs' operator must be a 'COSArray'. Is:" + previous);
                        }

                        break;
                    case "/CS":
                        if (previous is ArgumentNode inlineArgs)
                        {
                            inlineParser.__nadd827942c71f5675d061b4d(inlineArgs, parser, sink);
                        }
                        else
                        {
                            throw new InvalidOperationException("Operand for 'CS' operator must be a 'COSArray'. Is:" + previous);
                        }

                        break;
                    case "/sc":
                        if (previous is ArgumentNode patternArgs)
                        {
                            patternParser.__nadd827942c71f5675d061b4d(patternArgs, parser, sink);
                        }
                        else
                        {
                            throw new InvalidOperationException("Operand for 'sc' operator must be a 'COSArray'. Is:" + previous);
                        }

                        break;
                    case "/SC":
                        if (previous is ArgumentNode segmentArgs)
                        {
                            segmentReader.__nadd827942c71f5675d061b4d(segmentArgs, parser, sink);
                        }
                        else
                        {
                            throw new InvalidOperationException("Operand for 'SC' operator must be a 'COSArray'. Is:" + previous);
                        }

                        break;
                }
            }
            else if (current is PdfName imageName)
            {
                imageParser.__nadd827942c71f5675d061b4d(imageName, parser, sink);
            }

            // Set after every token, operators included, so an operand placed before one operator
            // is never seen by the next.
            previous = current;
        }

        return sink.juk();
    }

    /// <summary>
    /// Takes the first name from ResourceNames.GetResourceNames that ends in "/" plus name,
    /// ignoring case. It returns false if none matches or the stream cannot be opened. Otherwise it
    /// copies the whole resource into memory and parses it with ParseContent, which may load
    /// further resources in turn.
    /// </summary>
    public bool TryLoadEmbeddedResource(string name, out Content content)
    {
        content = null;
        string resourceName = ResourceNames.GetResourceNames(typeof(ContentParser).Assembly).FirstOrDefault(candidate => candidate.EndsWith("/" + name, StringComparison.InvariantCultureIgnoreCase));
        if (resourceName == null)
        {
            return false;
        }

        using (Stream stream = typeof(ContentParser).Assembly.GetManifestResourceStream(resourceName))
        {
            if (stream == null)
            {
                return false;
            }
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                byte[] data = buffer.ToArray();
                content = this.ParseContent(new MemoryReader(data));
                return true;
            }
        }
    }
}
