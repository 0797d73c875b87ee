/*
 * Reads a name token when the lead byte is a slash (0x2F). It gathers the following bytes up to a
 * stop byte and wraps them in a PdfName; for any other lead byte it returns false with a null
 * result.
 */
using System.Text;

sealed class SlashPathParser : IVisibilityTester
{
    readonly bool canEdit = true;

    public SlashPathParser()
    {
    }

    public bool CanEdit() => canEdit;

    public bool TryGetEntry(byte a, IStreamReader b, out Expression2 c)
    {
        c = null;

        if (a != 0x2F)
            return false;

        var d = new StringBuilder();

        // Stops at end of input, at bytes CharUtil.IsWhitespace accepts, or at '{', '<', '/', '[' or '('.
        while (b.CanSeek())
        {
            var e = b.ReadByte();
            // The stop byte has already been read when the loop breaks, so it is not part of the
            // name. A slash followed directly by a stop byte yields an empty name.
            if (CharUtil.IsWhitespace(e) || e == 0x7B || e == 0x3C || e == 0x2F || e == 0x5B || e == 0x28)
                break;

            // Each byte is cast straight to a char, with no decoding of escape sequences.
            d.Append((char) e);
        }

        c = PdfName.Create(d.ToString());

        return true;
    }
}
