/*
 * Decodes one member, named by memberName, from a token stream into a target object by matching it
 * against a list of field layouts. The item at batch.Items[batch.Count] is the current token. Its
 * kind (dje_z6FR5S9VG_ejd), together with the matched field's type name, selects a reader, and the
 * value read is stored through NativeTypeResolver.SetFieldValue. batch.Count is the cursor shared
 * with every reader and with recursive calls: handlers move it forward, and callers move it one
 * more step whenever a nested call returns 0. Table-typed fields recurse into DecodeArgument for
 * each entry, using the entry type's own field list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal sealed partial class ArgumentDecoder
{
    /// <summary>
    /// Returns a bit set. It is 2048 when a root-level repetition or name list is met under a
    /// matching parent prefix, and 8 when a table row does not start with a dje_z48G35Q0Z_ejd
    /// token. The ushort-list early exit returns 0. Otherwise it returns the bits gathered from
    /// ExecuteBlock and ReadStringTable, ORed with 1 depending on the last field examined. An empty
    /// fields array makes the loop do nothing, and the result is 0.
    /// </summary>
    public static int DecodeArgument(WriteContext context, ObjectRecord block, ItemBatch batch, object target, string parentName, string memberName, NativeTypeResolver.FieldLayout[] fields, Dictionary<string, NativeTypeResolver.CacheEntry> typeCache)
    {
        // field is declared outside the loop because the final return inspects the last layout the
        // loop stopped on.
        NativeTypeResolver.FieldLayout field;
        SizedRecord current;
        FontFile font;
        int count;
        string typeName;
        int position;
        int typeSize;
        int row;
        int itemCount;
        NativeTypeResolver.FieldLayout found;
        string listTypeName;
        string listEntry;
        // The block's owner is handed to every SetFieldValue call and supplies the CharMap setting
        // used when fixed-size text is padded.
        font = block.Owner;
        field = null;
        // Snapshot of the current token. Most branches keep using this snapshot even after readers
        // move batch.Count. Only the name-list overflow path and the table row loop reload it.
        current = batch.Items[(int)batch.Count];
        // Collects result bits from ExecuteBlock and ReadStringTable; they are ORed into every
        // normal return.
        int flags = 0;


        #region Para bloques y nodos

        // Looks for the one layout whose name equals memberName. A named layout that matches
        // always leaves the loop through break or return, so at most one named field is decoded
        // per call. Named layouts that do not match are passed over with continue.
        for (int fieldIndex = 0; fieldIndex < fields.Length; fieldIndex++)
        {
            field = fields[fieldIndex];

            // Only named layouts take this path. Every path inside it ends in continue, break or
            // return. So the reference and vector code after this block runs only for layouts
            // whose name is null or empty.
            if ((field.Name != null) && (field.Name != string.Empty))
            {
                #region Autodiagnostico - Comparar valor actual - SCL

                // Each candidate comparison is logged, and yaj(batch) is called, before the name
                // check. Both happen whether or not the name matches.
                Log2.LogWriter5.Write(StringResources.GetString(922947199),
                            parentName, field.Name, field.TypeName);
                yaj(batch);
                if (!TextUtilities.IsEqual(field.Name, memberName))
                {
                    continue;
                }
                // TypeNames is indexed by the numeric value of the token kind, so that value must
                // lie inside the table.
                Log2.LogWriter5.Write(StringResources.GetString(922947177),
                        field.Name, field.TypeName, TypeNames[(int)current.dje_z6FR5S9VG_ejd]);
                #endregion

                #region Real
                // Numeric tokens whose field type is one of these three names are read as double.
                // This check comes before the prefix skip below, so a member with that prefix but
                // one of these types is still decoded.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_z49FI97P6_ejd)
                {
                    if (TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922894092)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927708)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927592)))
                    {
                        double realValue;
                        // ReadDouble reads at the shared cursor; yaj(batch) follows before the
                        // value is stored.
                        realValue = ReadDouble(context, batch);
                        yaj(batch);
                        Log2.LogWriter3.Write(StringResources.GetString(922947149),
                                memberName, realValue, field.TypeName);

                        NativeTypeResolver.SetFieldValue(font, target, field, realValue, false, memberName);

                        break;
                    }
                }
                #endregion

                // A numeric token whose member name starts with this prefix is not stored. The
                // cursor steps past it, and only the span between dje_zB56UR68B_ejd and
                // dje_zZYN5WRTX_ejd is logged. Because this check precedes the integer block, such
                // members are never read as integers.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_z49FI97P6_ejd &&
                    TextUtilities.HasPrefix(memberName, StringResources.GetString(922947127)))
                {
                    batch.Count++;
                    yaj(batch);
                    Log2.LogWriter3.Write(StringResources.GetString(922947116),
                            memberName, current.dje_zZYN5WRTX_ejd - current.dje_zB56UR68B_ejd, context.vwe[current.dje_zB56UR68B_ejd].ToString());
                    break;
                }

                #region Integer
                // Same token kind as the real block, but these twelve type names are read through
                // ReadInt64 and stored as ulong. A negative value wraps, so -1 is stored as
                // 18446744073709551615.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_z49FI97P6_ejd)
                {
                    if (TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922894083)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(923160805)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922928128)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922893993)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922894110)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922893828)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922894101)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922893643)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927718)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922961493)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922928138)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927730)))
                    {
                        ulong intValue;
                        intValue = (ulong)ReadInt64(context, batch);
                        yaj(batch);
                        Log2.LogWriter3.Write(StringResources.GetString(922947149),
                                memberName, intValue, field.TypeName);

                        NativeTypeResolver.SetFieldValue(font, target, field, intValue, false, memberName);

                        break;
                    }
                }
                #endregion

                #region String
                // Text tokens for four type names. Which of three storage rules applies depends on
                // field.Index and on whether the type is the fixed-size text type checked further
                // down.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zD3UG5CDL_ejd)
                {
                    if (TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927671)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(923160620)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927653)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927662)))
                    {
                        string text;
                        text = ReadName(context, batch);
                        // count is the raw text length. It is reused below as the hex-digit count,
                        // the padding start and the stored length.
                        count = TextUtilities.GetLength(text);
                        yaj(batch);
                        // Layout index 310 holds text written as hex pairs, and each pair becomes
                        // one char. Text "4142" (count 4) gives charCount 2 and the chars 'A' and
                        // 'B'. An odd trailing digit is ignored: count 5 still gives charCount 2.
                        if (field.Index == 310)
                        {
                            uint charCount;
                            charCount = (uint)count / 2;
                            // One extra slot holds a terminating NUL, and new string keeps it, so
                            // "4142" is stored as a three-char string ending in a NUL. Empty text
                            // leaves decoded null, and new string on a null array yields an empty
                            // string.
                            char[] decoded = (count != 0) ? new char[charCount + 1] : null;

                            string hex;
                            hex = text;
                            position = 0;
                            int code = 0;
                            for (uint charIndex = 0; charIndex < charCount; charIndex++)
                            {
                                code = int.Parse(hex.Substring(position, 2), NumberStyles.HexNumber);
                                position += 2;
                                decoded[charIndex] = (char)code;
                            }
                            if (decoded != null)
                            {
                                decoded[charCount] = '\0';
                                Log2.LogWriter3.Write(StringResources.GetString(922947089),
                                new object[] { memberName, charCount, new string(decoded), field.TypeName });
                            }
                            // SetNamedValue receives the decoded character count (2 for "4142"),
                            // not the hex length.
                            SetNamedValue(target, fields, memberName, charCount);
                            string decodedText = new string(decoded);
                            NativeTypeResolver.SetFieldValue(font, target, field, decodedText, true, memberName);
                            break;
                        }
                        // Fixed-size text type: the value may be padded with NULs to a fixed width
                        // before it is stored, and a length is recorded.
                        if (TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927653)))
                        {
                            char[] shortName = new char[8];
                            if (TextUtilities.MatchesExactly(memberName, StringResources.GetString(922937965)))
                            {
                                // For this one member the width is a block size taken from the
                                // owner's CharMap: 512 when dje_zSSJR9MXT_ejd exceeds 25, else
                                // 256. Longer text only lowers count to the block size, and the
                                // text itself is kept as read. Shorter text, say 10 chars with
                                // width 256, is resized to 256 chars and filled from index 11 for
                                // 245 chars.
                                int blockSize = (int)font.CharMap.dje_zSSJR9MXT_ejd > 25 ? 512 : 256;
                                if (count > blockSize) count = blockSize;
                                else if (count != blockSize)
                                {
                                    char[] padded;
                                    padded = text.ToCharArray();
                                    Array.Resize(ref padded, blockSize);
                                    TextUtilities.FillCharRange(ref padded, count + 1, System.Convert.ToChar(0), blockSize - count - 1);
                                    text = new string(padded);
                                }
                            }
                            else
                            {
                                // Other members are padded only when the layout length exceeds 8.
                                // For example, length 16 with 5 chars gives a 16-char string
                                // filled from index 6 for 10 chars. Layouts of length 8 or less
                                // keep the text as read.
                                if (field.Length > 8)
                                {
                                    char[] padded;
                                    padded = text.ToCharArray();
                                    Array.Resize(ref padded, (int)field.Length);
                                    TextUtilities.FillCharRange(ref padded, count + 1, System.Convert.ToChar(0), field.Length - count - 1);
                                    text = new string(padded);
                                }
                            }
                            Log2.LogWriter3.Write(StringResources.GetString(922947056),
                                    new object[] { memberName, text, field.TypeName, field.Length });
                            #region Nuevo texto
                            // The length is written for every member except the block-sized one,
                            // and it uses count as possibly lowered above.
                            if (TextUtilities.IsNotEqual(memberName, StringResources.GetString(922937965)))
                            {
                                SetNamedValue(target, fields, memberName, (uint)count);
                            }
                            TextUtilities.CopyCharRange(ref shortName, 0, text.ToCharArray(), 0, 8);
                            NativeTypeResolver.SetFieldValue(font, target, field, text, true, memberName);
                            #endregion

                            break;
                        }
                        // The remaining text types are stored exactly as ReadName returned them,
                        // with no padding and no length update.
                        Log2.LogWriter3.Write(StringResources.GetString(922947028),
                                new object[] { memberName, text, field.TypeName, count });

                        NativeTypeResolver.SetFieldValue(font, target, field, text, true, memberName);


                        break;
                    }
                }
                #endregion

                // Structured tokens (dje_zMZ2E3VNS_ejd) with one of these five type names are read
                // into a Vector33. The struct is filled by ref, so ReadVector3Record decides which
                // parts are set.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd)
                {
                    if (TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927498)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927518)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922974180)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927610)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922974038)))
                    {
                        Vector33 vector;
                        vector = new Vector33();

                        ReadVector3Record(context, batch, memberName, field.TypeName, ref vector);
                        yaj(batch);

                        NativeTypeResolver.SetFieldValue(font, target, field, vector, true, memberName);



                        break;
                    }
                }

                // Same token kind, three other type names, read through ReadVector2Record into a
                // Vector2d.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd)
                {
                    if (TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927508)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922973884)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922973385)))
                    {
                        Vector2d vector2;
                        vector2 = new Vector2d();

                        ReadVector2Record(context, batch, memberName, field.TypeName, ref vector2);
                        yaj(batch);

                        NativeTypeResolver.SetFieldValue(font, target, field, vector2, true, memberName);



                        break;
                    }
                }

                // ReadVector2Record is called with a Point2D3 here and a Vector2d above. The
                // struct type passed by ref selects the target.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd &&
                    TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927528)))
                {
                    Point2D3 point;
                    point = new Point2D3();

                    ReadVector2Record(context, batch, memberName, field.TypeName, ref point);
                    yaj(batch);

                    NativeTypeResolver.SetFieldValue(font, target, field, point, true, memberName);


                    break;
                }

                // Unlike the blocks above, the two sample types here and the style type below are
                // matched on type name alone, whatever the token kind.
                if (TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927573)) ||
                    TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922947830)))
                {
                    ScaledSample sample;
                    sample = new ScaledSample();

                    ReadTimeStamp(context, batch, memberName, ref sample);
                    yaj(batch);

                    NativeTypeResolver.SetFieldValue(font, target, field, sample, true, memberName);


                    break;
                }

                // ReadRecordEntries also receives the owner, which the vector readers do not.
                if (TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922927548)))
                {
                    var style = new TextStyle2();
                    ReadRecordEntries(context, font, batch, memberName, ref style);
                    yaj(batch);

                    NativeTypeResolver.SetFieldValue(font, target, field, style, true, memberName);

                    break;
                }

                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd &&
                    TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(923159378)))
                {
                    Frame2 composite;
                    // A single composite is read with index -1, a value the repetition loop below
                    // never passes because its indexes start at 0. yaj(batch) runs before the null
                    // check, so it is called even when nothing is stored.
                    composite = ReadCompositeRecord(context, font, batch, memberName, block, -1);
                    yaj(batch);
                    if (composite == null) break;

                    NativeTypeResolver.SetFieldValue(font, target, field, composite, true, memberName);


                    break;
                }

                #region Repeticion
                // Repetition of composites: dje_zSCLB59M9_ejd on the header token gives the
                // element count. batch.Count++ steps over the header before the first element is
                // read.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd &&
                    TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922974218)))
                {
                    int frameCount;
                    frameCount = current.dje_zSCLB59M9_ejd;

                    #region Lectura Root
                    // Under a parent with this prefix, this one member is not decoded here. The
                    // method returns 2048 with the cursor still on the header token.
                    if (TextUtilities.HasPrefix(parentName, StringResources.GetString(922890993)) &&
                        TextUtilities.MatchesExactly(memberName, StringResources.GetString(922938482)))
                    {
                        return 2048;
                    }
                    Frame2[] frames;
                    // A count of 0 gives a null array, which is still passed to SetFieldValue
                    // below.
                    frames = (frameCount != 0)
                            ? new Frame2[frameCount]
                            : null;
                    // Each slot starts with a fresh Frame2, so no slot is null before the reads.
                    for (int slot = 0; slot < frameCount; slot++)
                    {
                        frames[slot] = new Frame2();
                    }
                    // The element count is written through SetNamedLong before any element is
                    // read.
                    SetNamedLong(target, fields, memberName, frameCount);
                    batch.Count++;
                    #endregion

                    for (position = 0; position < current.dje_zSCLB59M9_ejd; position++)
                    {
                        #region Lectura e Impresion
                        Frame2 frame;
                        yaj(batch);
                        frame = ReadCompositeRecord(context, font, batch, memberName, block, position);

                        // A failed read, signalled by null, is replaced with an object from
                        // ObjectFactory.naq, so the stored array has an entry for each index read.
                        if (position < frameCount)
                        {
                            #region Lectura
                            if (frame != null)
                            {
                                frames[position] = frame;
                            }
                            #endregion

                            #region Nueva, Lectura Fallida
                            else
                            {
                                frames[position] = ObjectFactory.naq(font, 0L, 0ul, null);
                            }
                            #endregion
                        }
                        #endregion
                    }

                    #region Sin Data
                    // Zero elements are only logged; SetFieldValue then receives null.
                    if (frameCount == 0)
                    {
                        Log2.LogWriter3.Write(StringResources.GetString(922946996), memberName, field.TypeName);
                    }
                    #endregion

                    NativeTypeResolver.SetFieldValue(font, target, field, frames, true, memberName);


                    break;
                }
                #endregion

                // Name lists: two type names are read as a string array, with the same root
                // shortcut, count write and header step as the composite repetition.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd)
                {
                    if (TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922972492)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922972483)))
                    {
                        int n;
                        n = current.dje_zSCLB59M9_ejd;

                        #region Lectura Root
                        if (TextUtilities.HasPrefix(parentName, StringResources.GetString(922890993)) &&
                            TextUtilities.MatchesExactly(memberName, StringResources.GetString(922938494)))
                        {
                            return 2048;
                        }
                        string[] names;
                        names = (n != 0)
                                ? new string[n]
                                : null;
                        SetNamedLong(target, fields, memberName, n);
                        batch.Count++;
                        #endregion

                        for (int nameIndex = 0; nameIndex < current.dje_zSCLB59M9_ejd; nameIndex++)
                        {
                            #region Lectura
                            yaj(batch);
                            #endregion

                            #region Lectura e Impresion
                            // An index at or beyond n is not read. Instead the cursor advances and
                            // current is reloaded, so the loop bound and the empty check after the
                            // loop then use the newly loaded item's count.
                            if (nameIndex < n)
                            {

                                names[nameIndex] = ReadName(context, batch);
                                Log2.LogWriter3.Write(StringResources.GetString(922946972),
                                    new object[] { memberName, nameIndex, names[nameIndex], field.TypeName });
                            }
                            #endregion
                            #region Fuera de espacio
                            else
                            {
                                #region Avance
                                batch.Count++;
                                current = batch.Items[(int)batch.Count];
                                #endregion
                            }
                            #endregion
                        }

                        #region Sin Data
                        if (current.dje_zSCLB59M9_ejd == 0)
                        {
                            Log2.LogWriter3.Write(StringResources.GetString(922946996), memberName, field.TypeName);
                        }
                        #endregion

                        NativeTypeResolver.SetFieldValue(font, target, field, names, true, memberName);


                        break;
                    }
                }
                // Arrays of Vector33: each element is filled in place by ref. A count of 0 leaves
                // the array null and skips the loop, so no element of a null array is touched.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd &&
                    TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922974074)))
                {
                    int vectorCount;
                    vectorCount = current.dje_zSCLB59M9_ejd;

                    Vector33[] vectors;
                    vectors = (vectorCount != 0)
                            ? new Vector33[vectorCount]
                            : null;
                    SetNamedLong(target, fields, memberName, vectorCount);
                    batch.Count++;

                    for (int vectorIndex = 0; vectorIndex < vectorCount; vectorIndex++)
                    {
                        yaj(batch);
                        ReadVector3Record(context, batch, memberName, field.TypeName, ref vectors[vectorIndex]);

                    }

                    #region Sin Data
                    if (vectorCount == 0)
                    {
                        Log2.LogWriter3.Write(StringResources.GetString(922946996), memberName, field.TypeName);
                    }
                    #endregion

                    NativeTypeResolver.SetFieldValue(font, target, field, vectors, true, memberName);



                    break;
                }
                // Point2D3 arrays follow the same pattern, read element by element through
                // ReadVector2Record.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd &&
                    TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922974133)))
                {
                    int pointCount;
                    pointCount = current.dje_zSCLB59M9_ejd;

                    Point2D3[] points;
                    points = (pointCount != 0)
                            ? new Point2D3[pointCount]
                            : null;
                    SetNamedLong(target, fields, memberName, pointCount);
                    batch.Count++;

                    for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
                    {
                        yaj(batch);

                        ReadVector2Record(context, batch, memberName, field.TypeName, ref points[pointIndex]);

                    }

                    #region Sin Data
                    if (pointCount == 0)
                    {
                        Log2.LogWriter3.Write(StringResources.GetString(922946996), memberName, field.TypeName);
                    }
                    #endregion

                    NativeTypeResolver.SetFieldValue(font, target, field, points, true, memberName);




                    break;
                }
                // Double arrays: each element is read with ReadDouble and logged with its index.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd &&
                    TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922974122)))
                {
                    int doubleCount;
                    doubleCount = current.dje_zSCLB59M9_ejd;

                    double[] doubles;
                    doubles = (doubleCount != 0)
                            ? new double[doubleCount]
                            : null;
                    SetNamedLong(target, fields, memberName, doubleCount);
                    batch.Count++;

                    for (int doubleIndex = 0; doubleIndex < doubleCount; doubleIndex++)
                    {
                        yaj(batch);
                        doubles[doubleIndex] = ReadDouble(context, batch);
                        Log2.LogWriter3.Write(StringResources.GetString(922946943),
                            new object[] { memberName, doubleIndex, doubles[doubleIndex], field.TypeName });
                    }

                    #region Sin Data
                    if (doubleCount == 0)
                    {
                        Log2.LogWriter3.Write(StringResources.GetString(922946996), memberName, field.TypeName);
                    }
                    #endregion

                    NativeTypeResolver.SetFieldValue(font, target, field, doubles, true, memberName);


                    break;
                }
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd &&
                    TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922974112)))
                {
                    int uintCount;
                    uintCount = current.dje_zSCLB59M9_ejd;

                    uint[] uints;
                    uints = (uintCount != 0)
                            ? new uint[uintCount]
                            : null;
                    SetNamedLong(target, fields, memberName, uintCount);
                    batch.Count++;

                    for (int uintIndex = 0; uintIndex < uintCount; uintIndex++)
                    {
                        yaj(batch);
                        // The cast keeps the low 32 bits in the default unchecked context, so
                        // 4294967301 becomes 5.
                        uints[uintIndex] = (uint)ReadInt64(context, batch);
                        Log2.LogWriter3.Write(StringResources.GetString(922946916),
                            new object[] { memberName, uintIndex, uints[uintIndex] });
                    }

                    #region Sin Data
                    if (uintCount == 0)
                    {
                        Log2.LogWriter3.Write(StringResources.GetString(922946996), memberName, field.TypeName);
                    }
                    #endregion

                    NativeTypeResolver.SetFieldValue(font, target, field, uints, true, memberName);


                    break;
                }
                #region Ref=Node
                // Node reference: decoded only when target is a ChunkTable. Otherwise the loop
                // exits with nothing read and the cursor unchanged. The bits ExecuteBlock returns
                // are merged into flags for the caller.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd &&
                    TextUtilities.MatchesExactly(memberName, StringResources.GetString(922972396)) &&
                    TextUtilities.MatchesExactly(parentName, StringResources.GetString(922890547)))
                {
                    ChunkTable chunks;
                    chunks = target as ChunkTable;
                    if (chunks == null) break;

                    flags |= ExecuteBlock(context, font, batch, chunks);
                    yaj(batch);

                    break;

                }
                #endregion
                #region Ref=Bloque Interno
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd &&
                    TextUtilities.MatchesExactly(memberName, StringResources.GetString(922946890)) &&
                    TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922946874)))
                {
                    // For this member and type pair, ReadStringTable does the reading with block
                    // and typeCache, and its bits are merged into flags.
                    flags |= ReadStringTable(context, font, batch, block, typeCache);
                    yaj(batch);

                    break;
                }
                #endregion
                #region Ref=Varios Bloque Interno
                // Several inner blocks: each element yields a name and an offset. Both arrays get
                // one extra slot, so with blockCount 3 they hold 4 entries, offsets[3] is set to 0
                // and blockNames[3] stays null.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd &&
                    TextUtilities.MatchesExactly(memberName, StringResources.GetString(922946864)) &&
                    TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922946844)))
                {
                    int blockCount;
                    blockCount = current.dje_zSCLB59M9_ejd;

                    uint[] offsets;

                    offsets = new uint[blockCount + 1];
                    string[] blockNames = new string[blockCount + 1];

                    batch.Count++;
                    Log2.LogWriter3.Write(StringResources.GetString(922946830),
                            blockCount);
                    #region Leer cada bloques de table
                    for (position = 0; position < blockCount; position++)
                    {
                        ulong offset;
                        offset = 0;

                        yaj(batch);

                        // ybb returns a value, converted here to a string, and fills offset by
                        // ref. offset is then cast to uint, which keeps only its low 32 bits.
                        blockNames[position] = Convert.ToString(ybb(context, batch, StringResources.GetString(922946864), ref offset));

                        offsets[position] = (uint)offset;
                        Log2.LogWriter3.Write(StringResources.GetString(922946802),
                                position, offset);
                    }

                    offsets[blockCount] = 0;
                    Log2.LogWriter3.Write(StringResources.GetString(922946769),
                            blockCount);
                    #endregion

                    #region Conteo & Offset

                    // The count and the offset array are bound on the target by names resolved
                    // through block.Title, apart from the name array stored on the field. This
                    // branch does not write the count through SetNamedLong.
                    NativeTypeResolver.TryBindObjectField(target, block.Title, StringResources.GetString(922946738),
                            blockCount, true, typeCache);

                    NativeTypeResolver.TryBindObjectField(target, block.Title, StringResources.GetString(922946721),
                        offsets, true, typeCache);

                    #endregion

                    NativeTypeResolver.SetFieldValue(font, target, field, blockNames, true, memberName);


                    break;
                }
                #endregion
                #region Strings - Table, Bloques Internos
                // Table of nested records. The element type name is the field's type name after
                // StripPointerSuffix and TrimNulls.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd &&
                    TextUtilities.HasPrefix(field.TypeName, StringResources.GetString(922969230)))
                {
                    #region Sacar los valores de la lista

                    #region Campo - Variable I
                    count = current.dje_zSCLB59M9_ejd;
                    #endregion

                    #region Campo - Variable II
                    char[] strippedType;
                    strippedType = NativeTypeResolver.StripPointerSuffix(field.TypeName);
                    TextUtilities.TrimNulls(ref strippedType);
                    typeName = new string(strippedType);
                    // SkipToken is called for an empty type name or a zero type size, but decoding
                    // goes on afterwards with the same count and type name.
                    if (typeName.Length == 0) SkipToken(batch);


                    #endregion

                    #region Campo - Bloque
                    typeSize = NativeTypeResolver.GetTypeSize(typeName, typeCache);

                    // tableFields is the field list passed to every nested call for entries of
                    // this table.
                    NativeTypeResolver.FieldLayout[] tableFields = NativeTypeResolver.GetFieldsOf(typeName);
                    if (typeSize == 0) SkipToken(batch);

                    #endregion

                    Log2.LogWriter3.Write(StringResources.GetString(922946704),
                            new object[] { parentName, typeName, count, typeSize });
                    #endregion

                    // The row count is written before any row is read, so a table that ends early
                    // with 8 still has its count set.
                    SetNamedLong(target, fields, memberName, count);

                    #region Table objects
                    Array items = null;
                    char[] buffer;
                    if (TextUtilities.MatchesExactly(typeName, StringResources.GetString(922943410))
                        && count != 0)
                    {
                        // For this element type, a non-zero count is also stored as a char in the
                        // block's key slots. Convert.ToChar throws OverflowException for counts
                        // above 65535 or below 0.
                        block.Entries.Key.Slots.dje_z9NZVYSREFA96LBA_ejd.dje_zMHC6NZ4HCVGKFQQ_ejd = Convert.ToChar(count);

                        Log2.LogWriter3.Write(StringResources.GetString(922946650),
                                new object[] { count });
                    }

                    // For this element type the char buffer gets at least 4 slots: count 2 gives 4
                    // and count 6 gives 6. Count exactly 4 takes the else path, which also gives
                    // 4. Other types get count slots, or null when count is 0.
                    if (TextUtilities.MatchesExactly(typeName, StringResources.GetString(922946621))
                        && count != 4)
                    {
                        buffer = new char[Math.Max(4, count)];
                        // CreateInstances receives the count and the target; row n of the table is
                        // decoded into items.GetValue(n).
                        items = ServiceResolver.CreateInstances(typeName, memberName, count, target);


                        Log2.LogWriter3.Write(StringResources.GetString(922946602));
                    }
                    else
                    {
                        buffer = (count != 0)
                        ? new char[count]
                        : null;

                        items = ServiceResolver.CreateInstances(typeName, memberName, count, target);

                    }
                    #endregion

                    #region Sin Data
                    // Steps past the table header, so the first row starts at the new cursor.
                    batch.Count++;
                    if (count == 0)
                    {
                        Log2.LogWriter3.Write(StringResources.GetString(922946996), memberName, field.TypeName);
                    }
                    #endregion

                    #region Recorrer cada bloques en el table
                    for (row = 0; row < count; row++)
                    {
                        #region Lectura
                        // Each row must be a dje_z48G35Q0Z_ejd token. Any other kind is handed to
                        // yaz, and the whole call returns 8, leaving the remaining rows unread and
                        // the field unset.
                        yaj(batch);
                        current = batch.Items[(int)batch.Count];
                        if (current.dje_z6FR5S9VG_ejd != TokenKind.dje_z48G35Q0Z_ejd)
                        {
                            yaz(context, batch, current.dje_z6FR5S9VG_ejd, 0);
                            yaj(batch);

                            return 8;
                        }
                        #endregion

                        Log2.LogWriter3.Write(StringResources.GetString(922946573),
                                new object[] { parentName, memberName, row });
                        #region Lectura de Item del table
                        // The row token's dje_zSCLB59M9_ejd gives its entry count. Each entry
                        // starts with a name read into an 80-char buffer.
                        itemCount = current.dje_zSCLB59M9_ejd;
                        batch.Count++;
                        for (int itemIndex = 0; itemIndex < itemCount; itemIndex++)
                        {
                            string entryName;


                            var entryBuffer = new char[80];


                            yaj(batch);
                            ReadCharBuffer(ref entryBuffer, context, batch);
                            // new string keeps every slot of the buffer, unused NULs included, and
                            // that string is what FindField receives by ref.
                            entryName = new string(entryBuffer);
                            #region Autodiagnostico - Comparar cada bolque del table
                            Log2.LogWriter5.Write(StringResources.GetString(922946552),
                                    typeName, entryName);
                            #endregion
                            #region Retorna Bloque externo
                            // An entry is placed in one of three ways. A field of the element type
                            // found by FindField recurses into that row's instance. One reserved
                            // name recurses into the shared char buffer. Any other name is treated
                            // as a dotted path into a nested record. A nested call returning 0
                            // makes this caller step the cursor once more.
                            found = NativeTypeResolver.FindField(typeName, ref entryName, memberName, target);
                            if (found != null)
                            {
                                #region Retorno bloque externo exitoso
                                Log2.LogWriter5.Write(StringResources.GetString(922946529),
                                        found.Name, found.TypeName);
                                #endregion

                                if (DecodeArgument(context, block, batch, items.GetValue(row), typeName, entryName, tableFields, typeCache)
                                    == 0)
                                    batch.Count++;
                            }
                            #endregion
                            #region Retorna Bloques Internos
                            else if (TextUtilities.MatchesExactly(entryName, StringResources.GetString(922937858)))
                            {
                                // The shared buffer is the target for every row under a fixed
                                // member name, so all rows write into the same char array.
                                if (DecodeArgument(context, block, batch,
                                    buffer, typeName, StringResources.GetString(922946505), tableFields, typeCache)
                                    == 0)
                                    batch.Count++;
                            }
                            #endregion
                            #region Retorna External Attributes
                            else
                            {
                                // SplitAtChar works on entryName by ref. The first character of
                                // the returned piece is dropped, and the rest becomes the nested
                                // member name. The nested fields come from the found field's type
                                // with its pointer suffix stripped. With no such fields, the
                                // cursor just steps once.
                                var attribute = TextUtilities.SplitAtChar(ref entryName, '.');
                                if (!string.IsNullOrEmpty(attribute))
                                {
                                    attribute = attribute.Substring(1);

                                    found = NativeTypeResolver.FindField(typeName, ref entryName, memberName, target);
                                    if (found != null && attribute != null)
                                    {
                                        char[] pointerType;
                                        pointerType = NativeTypeResolver.StripPointerSuffix(found.TypeName);
                                        NativeTypeResolver.FieldLayout[] nestedFields = pointerType.Length != 0
                                            ? NativeTypeResolver.GetFieldsOf(new string(pointerType))
                                            : null;

                                        if (nestedFields == null || nestedFields.Length == 0 ||
                                            DecodeArgument(context, block, batch, items.GetValue(row)
                                            , new string(pointerType), attribute, nestedFields, typeCache)
                                            == 0)
                                            batch.Count++;
                                    }
                                }
                            }
                            #endregion

                            #region No retorno exitoso, Avanzar en data
                            // found still holds this entry's last lookup. So an entry using the
                            // reserved buffer name, or a dotted name that did not resolve, also
                            // steps the cursor here.
                            if (found == null || found.Name == string.Empty || found.Name == null)
                            {
                                batch.Count++;
                            }
                            #endregion
                        }
                        #endregion
                    }
                    #endregion

                    #region Impresion estandar de lista
                    // The buffer is stored only when IsNullFree accepts it; the && keeps
                    // SetFieldValue from running otherwise. Either way the branch ends here.
                    if (TextUtilities.IsNullFree(buffer) && NativeTypeResolver.SetFieldValue(font, target, field, buffer, true, memberName))
                    {
                        Log2.LogWriter3.Write(StringResources.GetString(922946496),
                                parentName, memberName);
                        break;
                    }
                    #endregion

                    break;
                }
                #endregion
                // A table-prefixed field met on a dje_z48G35Q0Z_ejd token. Entry names are read
                // and looked up, but this branch makes no SetFieldValue call. Names FindField does
                // not resolve step the cursor.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_z48G35Q0Z_ejd &&
                    TextUtilities.HasPrefix(field.TypeName, StringResources.GetString(922969230)))
                {
                    #region Sacar los valores de la lista
                    #region Campo - Variable I
                    itemCount = current.dje_zSCLB59M9_ejd;
                    #endregion
                    #region Campo - Variable II
                    listTypeName = new string(NativeTypeResolver.StripPointerSuffix(field.TypeName));
                    if (listTypeName.Length == 0) SkipToken(batch);
                    #endregion
                    #region Campo - Bloque
                    if (NativeTypeResolver.GetFieldsOf(listTypeName).Length == 0) SkipToken(batch);
                    #endregion
                    #endregion
                    // The log shows half the entry count (itemCount 6 logs 3), while the loop runs
                    // over all itemCount entries.
                    Log2.LogWriter3.Write(StringResources.GetString(922946469),
                            new object[] { listTypeName, memberName, itemCount / 2 });
                    batch.Count++;
                    if (itemCount == 0)
                    {
                        Log2.LogWriter3.Write(StringResources.GetString(922946996), memberName, field.TypeName);
                    }
                    #region Leer cada bloques de table
                    for (int listIndex = 0; listIndex < itemCount; listIndex++)
                    {
                        var listBuffer = new char[80];



                        yaj(batch);
                        ReadCharBuffer(ref listBuffer, context, batch);
                        listEntry = new string(listBuffer);
                        #region Autodiagnostico - Comparar cada bolque del table
                        Log2.LogWriter5.Write(StringResources.GetString(922946552),
                                listTypeName, listEntry);
                        #region Retorna Bloque externo
                        NativeTypeResolver.FieldLayout listField;
                        listField = NativeTypeResolver.FindField(listTypeName, ref listEntry, memberName, target);
                        if (listField == null || listField.Name == null)
                        {
                            batch.Count++;
                        }
                        #endregion
                        #endregion
                    }
                    #endregion

                    break;
                }
                #region Strings - Lists, Bloques Internos
                // Two of these type names also appear in the integer block. There a
                // dje_z49FI97P6_ejd token gives a single value; here a structured token gives a
                // ushort array.
                if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd)
                {
                    if (TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922894110)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922946427)) ||
                        TextUtilities.MatchesExactly(field.TypeName, StringResources.GetString(922893993)))
                    {

                        #region Grab Items in list

                        #region Camps & Variables
                        itemCount = current.dje_zSCLB59M9_ejd;
                        // With a layout length of 2 or less and more than one item, the items are
                        // skipped as a whole. For example, itemCount 5 moves the cursor 5 places,
                        // and the call returns 0, which makes a recursive caller step once more.
                        if (field.Length <= 2 && itemCount > 1)
                        {
                            batch.Count += (uint)itemCount;
                            return 0;
                        }
                        ushort[] values;
                        // With non-zero alignment, the array is sized by itemCount and the count
                        // is written through SetNamedLong. Otherwise it is sized by field.Length
                        // and no count is written.
                        if (field.Alignment != 0x0)
                        {
                            values = (itemCount > 0) ?
                                                     new ushort[itemCount] : null;
                            SetNamedLong(target, fields, memberName, itemCount);
                        }
                        else
                        {
                            values = new ushort[(int)field.Length];
                        }
                        #endregion
                        batch.Count++;
                        for (int valueIndex = 0; valueIndex < itemCount; valueIndex++)
                        {
                            yaj(batch);
                            #region Reading & Impresion
                            // Every item is read so the cursor stays in step, but only items that
                            // fit are kept: field.Length 4 with 6 items keeps the first 4. The
                            // ushort cast keeps the low 16 bits, so 70000 is stored as 4464.
                            ushort value = (ushort)ReadInt64(context, batch);
                            if (valueIndex < values.Length)
                            {
                                values[valueIndex] = value;
                            }
                            #endregion
                        }
                        #region No items on the data
                        // With no items the field is left unset. With non-zero alignment, the
                        // count has already been written as 0.
                        if (itemCount == 0)
                        {
                            break;
                        }
                        #endregion
                        #endregion

                        NativeTypeResolver.SetFieldValue(font, target, field, values, true, memberName);

                        break;
                    }
                }
                #endregion

                // A matched field with no handler for this token kind and type name is passed over
                // with SkipToken.
                SkipToken(batch);
                break;
            }

            #region Por referencia
            // Reached only for unnamed layouts. memberName is passed by ref, so whatever
            // SplitAtChar leaves in it is what the lookups below and later loop iterations see.
            // Each piece has its first character dropped and becomes the member name for a nested
            // decode.
            for (string reference = TextUtilities.SplitAtChar(ref memberName, '.'); !string.IsNullOrEmpty(reference); reference = TextUtilities.SplitAtChar(ref reference, '.'))
            {
                #region Retorno bloque externo exitoso
                yaj(batch);

                reference = reference.Substring(1);
                #endregion

                #region Retorno Local - Variables
                // The first lookup goes through the type cache by parentName. On success the
                // nested record is decoded and the call returns at once, skipping the vector
                // checks below.
                found = NativeTypeResolver.FindMatchingField(parentName, memberName, typeCache);
                if (found != null && !string.IsNullOrEmpty(reference))
                {
                    char[] pointerType;
                    pointerType = NativeTypeResolver.StripPointerSuffix(found.TypeName);
                    // The nested field list comes from GetFieldsOf, with GetFieldArray as the
                    // fallback when that yields null. With no list at all, the nested decode is
                    // skipped and the cursor steps once.
                    NativeTypeResolver.FieldLayout[] nestedFields = pointerType != null
                        ? NativeTypeResolver.GetFieldsOf(new string(pointerType))
                        : null;
                    if (nestedFields == null && pointerType != null)
                    {
                        nestedFields = NativeTypeResolver.GetFieldArray(new string(pointerType), typeCache);
                    }
                    // ResolveValue supplies the object the nested fields are written into.
                    var resolved = ServiceResolver.ResolveValue(parentName, memberName, target);
                    if (nestedFields == null ||
                        DecodeArgument(context, block, batch, resolved, new string(pointerType), reference, nestedFields, typeCache)
                        == 0)
                        batch.Count++;

                    // The low bit is set when the resolved field has a name, and it is combined
                    // with any flags already gathered.
                    return flags | (!string.IsNullOrEmpty(found.Name) ? 1 : 0);
                }
                #endregion

                #region Retorno External Attributes
                // The second lookup uses FindField against the target itself, followed by the same
                // nested decode and return.
                found = NativeTypeResolver.FindField(parentName, memberName, target);

                if (found != null && !string.IsNullOrEmpty(reference))
                {
                    char[] pointerType;
                    pointerType = NativeTypeResolver.StripPointerSuffix(found.TypeName);
                    NativeTypeResolver.FieldLayout[] nestedFields = pointerType != null
                        ? NativeTypeResolver.GetFieldsOf(new string(pointerType))
                        : null;
                    if (nestedFields == null && pointerType != null)
                    {
                        nestedFields = NativeTypeResolver.GetFieldArray(new string(pointerType), typeCache);
                    }
                    var resolved = ServiceResolver.ResolveValue(parentName, memberName, target);
                    if (nestedFields == null ||
                        DecodeArgument(context, block, batch, resolved, new string(pointerType), reference, nestedFields, typeCache)
                        == 0)
                        batch.Count++;

                    return flags | (!string.IsNullOrEmpty(found.Name) ? 1 : 0);
                }
                #endregion
            }
            // After the reference pass come three fixed cases, each reading into slot 0 of a small
            // array handed to ValidateArguments first. The first two read an integer through
            // Convert.ToUInt16, which throws OverflowException outside 0 to 65535.
            yaj(batch);
            #region Retorno Local - Vectors
            if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_z49FI97P6_ejd &&
                TextUtilities.HasPrefix(memberName, StringResources.GetString(922946417)) &&
                TextUtilities.MatchesExactly(field.Name, StringResources.GetString(922946402)))
            {
                ushort[] firstValues = new ushort[4];
                int slot = 0;
                #region Guardar Variable Entera
                NativeTypeResolver.ValidateArguments(target, field, ref firstValues);
                firstValues[slot] = System.Convert.ToUInt16(ReadInt64(context, batch));
                Log2.LogWriter3.Write(StringResources.GetString(922947149),
                        memberName, firstValues[slot], field.TypeName);
                #endregion
                yaj(batch);

                break;
            }
            if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_z49FI97P6_ejd &&
                TextUtilities.HasPrefix(memberName, StringResources.GetString(922946385)) &&
                TextUtilities.MatchesExactly(field.Name, StringResources.GetString(922946373)))
            {
                ushort[] secondValues = new ushort[4];
                int slot = 0;
                #region Guardar Variable Entera
                NativeTypeResolver.ValidateArguments(target, field, ref secondValues);
                secondValues[slot] = System.Convert.ToUInt16(ReadInt64(context, batch));
                Log2.LogWriter3.Write(StringResources.GetString(922947149),
                        memberName, secondValues[slot], field.TypeName);
                #endregion
                yaj(batch);

                break;
            }
            // The third case reads one Vector33 through ReadVector3Record into slot 0 of a
            // three-slot array.
            if (current.dje_z6FR5S9VG_ejd == TokenKind.dje_zMZ2E3VNS_ejd &&
                TextUtilities.HasPrefix(memberName, StringResources.GetString(922946359)) &&
                TextUtilities.MatchesExactly(field.Name, StringResources.GetString(922946342)))
            {
                Vector33[] vectorValues;
                vectorValues = new Vector33[3];
                int slot = 0;
                #region Guardar Variable Enum
                NativeTypeResolver.ValidateArguments(target, field, ref vectorValues);
                ReadVector3Record(context, batch, memberName, field.TypeName, ref vectorValues[slot]);
                #endregion
                yaj(batch);

                break;
            }
            #endregion
            #endregion
        }

        #endregion

        // The low bit depends only on the last field the loop examined. A named match sets it, but
        // so does scanning every named layout without a match. An empty fields array leaves field
        // null and gives 0.
        return flags | ((
                        (field != null) &&
                        (field.Name != null) &&
                        (field.Name != string.Empty))
                        ? 1
                        : 0);
    }
}
