/*
 * A record that links a CoordinateFrame entity with a scale, an offset and an inverted flag. The
 * entity-table constructor parses it from text through ResolveState. The TEXTVERSION step reads a
 * part id, two doubles and a flag word, then moves to IDENTIFIED. The IDENTIFIED step looks up the
 * id and moves to PROCESSED only when it finds a CoordinateFrame. The other constructor builds the
 * record directly from a frame. PrintEntry writes it back out through ModelExporter, writing the
 * linked frame first to obtain its index.
 */
using System;
using System.Collections;
using System.Globalization;
using devDept.Geometry;

internal sealed class ReferenceRecord : Element2
{
    private int partID;
    internal double Scale;
    internal double Offset;
    internal bool IsInverted;
    internal CoordinateFrame LinkedTarget;

    internal ReferenceRecord(int keyIndex, string usage, string extension, Hashtable entityTable)
        : base(keyIndex, usage, extension, entityTable)
    {
        partID = -1;
        Scale = 0.0;
        Offset = 0.0;
        LinkedTarget = null;
        IsInverted = false;
        ResolveState();
    }

    internal ReferenceRecord(CoordinateFrame linkedTarget, double scale, double offset, bool isInverted)
    {
        this.LinkedTarget = linkedTarget;
        this.Scale = scale;
        this.Offset = offset;
        this.IsInverted = isInverted;
    }

    internal override void ResolveState()
    {
        bInitialized = false;

        if (state == ParseState.TEXTVERSION)
        {
            string tmp, key;
            int indx;

            string str = strText;
            indx = str.IndexOf(StringResolver.Lookup(966134208));
            // Removes one character from the front each time while the opening delimiter still
            // occurs anywhere. This strips everything up to and including its last occurrence. The
            // next loop then deletes every closing delimiter wherever it appears.
            while (indx > -1)
            {
                str = str.Remove(0, 1);
                indx = str.IndexOf(StringResolver.Lookup(966134208));
            }
            indx = str.IndexOf(StringResolver.Lookup(966134232));
            while (indx > -1)
            {
                str = str.Remove(indx, 1);
                indx = str.IndexOf(StringResolver.Lookup(966134232));
            }
            key = string.Empty;
            // The first field is trimmed and loses its first character before parsing. If the rest
            // is not an integer, partID becomes -1, which the lookup step then cannot resolve to a
            // frame.
            ValueTextHelper.SplitTopLevelComma(ref str, ref key);
            key = key.Trim();
            key = key.Remove(0, 1);
            int _ID;
            if (int.TryParse(key, out _ID))
                partID = _ID;
            else
                partID = -1;

            tmp = string.Empty;
            // The next two top-level comma fields are Scale and then Offset, in that order.
            ValueTextHelper.SplitTopLevelComma(ref str, ref tmp);
            tmp = tmp.Trim();
            Scale = Utility.DoubleParse(tmp);

            tmp = string.Empty;
            ValueTextHelper.SplitTopLevelComma(ref str, ref tmp);
            tmp = tmp.Trim();
            Offset = Utility.DoubleParse(tmp);

            // The fourth field sets IsInverted only when it equals the looked-up word exactly,
            // after trimming. Any other text, including an empty field, gives false.
            ValueTextHelper.SplitTopLevelComma(ref str, ref key);
            key = key.Trim();
            if (key == StringResolver.Lookup(966188656))
            {
                IsInverted = true;
            }
            else
            {
                IsInverted = false;
            }

            bInitialized = false;
            state = ParseState.IDENTIFIED;
            return;
        }

        if (state == ParseState.IDENTIFIED)
        {
            // An id that is missing or belongs to another entity type leaves LinkedTarget null.
            // The record then stays IDENTIFIED with bInitialized false.
            LinkedTarget = _GetItem(partID, entityTable) as CoordinateFrame;
            if (LinkedTarget != null)
            {
                bInitialized = true;
                state = ParseState.PROCESSED;
                return;
            }
            return;
        }

        if (state == ParseState.PROCESSED)
        {
            bInitialized = true;
            return;
        }
    }

    internal int PrintEntry()
    {
        int r = 0;
        if (this != null)
        {
            string _face;

            // The inverted word matches the one the parser tests for, so a written record reads
            // back with the same IsInverted value.
            if (IsInverted)
            {
                _face = StringResolver.Lookup(966188656);
            }
            else
            {
                _face = StringResolver.Lookup(966188646);
            }

            string str = string.Empty;
            // BeginRecord supplies the return value r and fills str. The entity text is appended
            // to str before the single WriteLine.
            r = ModelExporter.BeginRecord(StringResolver.Lookup(966212704), ref str);

            // The linked frame is written first so its index can go into this record. A null
            // LinkedTarget throws here.
            int targetIndex = LinkedTarget.WriteFrame();
            string sEntity = string.Format(StringResolver.Lookup(966212678), new object[] {
                targetIndex,
                Scale.ToString(StringResolver.Lookup(966133613), CultureInfo.InvariantCulture.NumberFormat),
                Offset.ToString(StringResolver.Lookup(966133613), CultureInfo.InvariantCulture.NumberFormat),
                _face });
            str = str + sEntity;
            ModelExporter.GetOutput().WriteLine(str);
        }
        return r;
    }
}
