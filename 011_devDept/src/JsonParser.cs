/*
 * Tokenizes JSON held in a byte array into SizedRecord slots supplied by the caller, or only
 * counts tokens when the slot array is null. A CountPair carries the scan state: firstCount is the
 * read position, secondCount is the next free slot, and extra is the index of the current parent
 * token. ResetToken prepares that state before the first ParseJson call. ParseJson dispatches on
 * each character, handing strings to ParseString and bare values to ParseLiteral, and new slots
 * are claimed through NextToken. A negative result reports failure: -1 when slots run out, -2 for
 * malformed input, and -3 for input left unfinished. ObjectTypeEntry is a separate static table of
 * type records indexed by code.
 */
using System;

internal sealed class JsonParser {
    /// <summary>
    /// Rewinds to position zero with no slots used, and sets extra to -1, which means top level
    /// with no parent.
    /// </summary>
    public static void ResetToken(CountPair parser) {
        parser.firstCount = parser.secondCount = 0u;
        parser.extra = -1;
    }

    /// <summary>
    /// Returns the token count starting from the slots already used in parser, so a repeated call
    /// on the same state continues that count. Scanning stops at length or at the first zero byte.
    /// </summary>
    public static int ParseJson(CountPair parser, byte[] data, long length,
            SizedRecord[] tokens, uint capacity) {
        int tokenCount = (int)parser.secondCount;
        int index = 0;
        // Strings and literals are scanned on this decoded copy while the dispatch loop reads the
        // raw bytes, and both share the index in firstCount.
        char[] chars = System.Text.Encoding.ASCII.GetString(data).
                ToCharArray();
        while ((long)parser.firstCount < Convert.ToInt64(length) && data[(int)parser.firstCount] != 0) {
            char current = (char)data[(int)parser.firstCount];
            switch (current) {
                case '[':
                case '{':
                {
                    // The token is counted even in counting-only mode, before any slot is claimed.
                    tokenCount++;
                    if (tokens == null)
                        break;

                    var token = NextToken(parser, tokens, capacity);
                    if (token == null)
                        return -1;

                    // With a parent set, the parent's child count grows by one. When yag is 1 and
                    // the parent has Object kind, the container sits where a key belongs (a ':'
                    // would have made the key the parent instead), so -2 is returned.
                    if (parser.extra != -1) {
                        var parent = tokens[parser.extra];
                        if (ArgumentDecoder.yag == 1 &&
                            parent.dje_z6FR5S9VG_ejd ==
                            TokenKind.Object)
                            return -2;

                        parent.dje_zSCLB59M9_ejd++;
                        // The parent link is stored only when yaf is 1; otherwise the close and
                        // comma cases find the parent by scanning backward.
                        if (ArgumentDecoder.yaf == 1)
                            token.dje_zFUSJYSWA_ejd = parser.extra;
                    }

                    token.dje_z6FR5S9VG_ejd =
                            current == '{' ? TokenKind.Object : TokenKind.Array;

                    // The start is the bracket's own position. The end stays -1 until the matching
                    // close is seen, and that -1 is what marks the container as open.
                    token.dje_zB56UR68B_ejd = (int)parser.firstCount;
                    // The new container becomes the parent of the tokens that follow.
                    parser.extra = (int)parser.secondCount - 1;
                    break;
                }
                case ']':
                case '}':
                {
                    if (tokens == null)
                        break;

                    var kind = current == '}' ? TokenKind.Object : TokenKind.Array;

                    // With parent links, the code climbs from the newest token to the nearest open
                    // one, which must share the bracket's kind. That token's end becomes one past
                    // the bracket, and the parent moves up to its parent.
                    if (ArgumentDecoder.yaf == 1) {
                        if (parser.secondCount < 1u)
                            return -2;

                        var token = tokens[(int)parser.secondCount - 1];

                        while (true) {
                            if (token.dje_zB56UR68B_ejd !=
                                -1 &&
                                token.dje_zZYN5WRTX_ejd ==
                                -1) {
                                if (token.dje_z6FR5S9VG_ejd != kind)
                                    return -2;
                                token.dje_zZYN5WRTX_ejd = (int)parser.firstCount + 1;
                                parser.extra = token.dje_zFUSJYSWA_ejd;
                                break;
                            }
                            else if (token.dje_zFUSJYSWA_ejd ==
                                    -1) {
                                if (token.dje_z6FR5S9VG_ejd == kind &&
                                    parser.extra != -1)
                                    break;
                                return -2;
                            }

                            token = tokens[token.dje_zFUSJYSWA_ejd];
                        }
                    }
                    else {
                        // Without links, the newest open token is the one being closed. A kind
                        // mismatch, or having no open token at all, gives -2.
                        for (index = (int)parser.secondCount - 1; index >= 0; index--) {
                            var token = tokens[index];
                            if (token.dje_zB56UR68B_ejd !=
                                -1 &&
                                token.dje_zZYN5WRTX_ejd ==
                                -1) {
                                if (token.dje_z6FR5S9VG_ejd != kind)
                                    return -2;
                                parser.extra = -1;
                                token.dje_zZYN5WRTX_ejd = (int)parser.firstCount + 1;
                                break;
                            }
                        }

                        if (index == -1)
                            return -2;

                        // The scan resumes at the same index, whose token now has an end and is
                        // skipped, so the next open token becomes the parent. If there is none,
                        // extra stays -1.
                        for (; index >= 0; index--) {
                            var token = tokens[index];
                            if (token.dje_zB56UR68B_ejd !=
                                -1 &&
                                token.dje_zZYN5WRTX_ejd == -1) {
                                parser.extra = index;
                                break;
                            }
                        }
                    }

                    break;
                }
                case '"': {
                    // ParseString leaves firstCount on the closing quote, so the loop's increment
                    // moves past it.
                    var result = ParseString(parser, chars, (long)length, tokens, (long)capacity);
                    if (result < 0)
                        return result;
                    tokenCount++;
                    if (parser.extra == -1 || tokens == null)
                        break;
                    tokens[parser.extra].dje_zSCLB59M9_ejd += 1;
                    break;
                }
                case ':':
                    // After ':' the key just stored becomes the parent. For {"a":1}, the object
                    // gets one child (the key), and the key gets one child (the 1).
                    parser.extra = (int)parser.secondCount - 1;
                    break;
                case ',': {
                    // A comma that follows a key's value moves the parent from the key back to the
                    // enclosing container. When the parent is already a container, nothing
                    // changes.
                    if (tokens == null ||
                        parser.extra == -1 ||
                        tokens[parser.extra].dje_z6FR5S9VG_ejd ==
                        TokenKind.Array ||
                        tokens[parser.extra].dje_z6FR5S9VG_ejd ==
                        TokenKind.Object)
                        break;

                    if (ArgumentDecoder.yaf == 1) {
                        parser.extra = tokens[parser.extra].dje_zFUSJYSWA_ejd;
                        break;
                    }

                    // Without parent links, the newest container that is still open becomes the
                    // parent.
                    for (index = (int)parser.secondCount - 1; index >= 0; index--) {
                        if (tokens[index].dje_z6FR5S9VG_ejd ==
                            TokenKind.Array ||
                            tokens[index].dje_z6FR5S9VG_ejd ==
                            TokenKind.Object) {
                            if (tokens[index].dje_zB56UR68B_ejd !=
                                -1 &&
                                tokens[index].dje_zZYN5WRTX_ejd ==
                                -1) {
                                parser.extra = index;
                                break;
                            }
                        }
                    }

                    break;
                }
                case '\t':
                case '\n':
                case '\r':
                case ' ':
                    break;
                // Any other character starts a bare value, which is scanned up to the next
                // delimiter.
                default: {
                    var result = ParseLiteral(parser, chars, (long)length, tokens, (long)capacity);
                    if (result < 0)
                        return result;
                    tokenCount++;
                    if (parser.extra == -1 || tokens == null)
                        break;
                    tokens[parser.extra].dje_zSCLB59M9_ejd += 1;
                    break;
                }
            }

            parser.firstCount++;
        }

        // A token still open after the scan means a container was never closed, and this returns
        // -3. Strings and literals always receive an end, so only containers can trigger it.
        if (tokens != null) {
            for (index = (int)parser.secondCount - 1; index >= 0; index--) {
                if (tokens[index].dje_zB56UR68B_ejd != -1 &&
                    tokens[index].dje_zZYN5WRTX_ejd == -1)
                    return -3;
            }
        }

        return tokenCount;
    }

    /// <summary>
    /// Scans to the first whitespace, comma, colon or closing bracket, rejecting characters below
    /// space or at 127 and above with -2. Each failure path restores firstCount to the start.
    /// </summary>
    public static int ParseLiteral(CountPair parser, char[] chars, long length,
            SizedRecord[] tokens, long capacity) {
        var token = new SizedRecord();
        int start = (int)parser.firstCount;
        bool delimited = false;
        while (!delimited && (long)parser.firstCount < Convert.ToInt64(length) && chars[(int)parser.firstCount] != 0) {
            switch (chars[(int)parser.firstCount]) {
                case '\t':
                case '\n':
                case '\r':
                case ' ':
                case ',':
                case ':':
                case ']':
                case '}':
                    delimited = true;
                    break;
                default:
                    if (chars[(int)parser.firstCount] < ' ' ||
                        chars[(int)parser.firstCount] >= 127) {
                        parser.firstCount = (uint)start;
                        return -2;
                    }

                    parser.firstCount++;
                    break;
            }
        }

        // When yag is 1, a value that reaches the end of input without a delimiter is reported as
        // -3.
        if (!delimited && ArgumentDecoder.yag == 1) {
            parser.firstCount = (uint)start;
            return -3;
        }

        // The position steps back one so that the caller's increment lands on the delimiter, which
        // is then handled normally. For 12, at position 0, the scan stops at 2 and the token
        // covers [0, 2).
        if (tokens == null) {
            parser.firstCount--;
            return 0;
        }

        token = NextToken(parser, tokens, capacity);
        if (token == null) {
            parser.firstCount = (uint)start;
            return -1;
        }

        SetToken(token, 
            TokenKind.Primitive,
            start,
            (int)parser.firstCount);
        if (ArgumentDecoder.yaf == 1)
            token.dje_zFUSJYSWA_ejd = parser.extra;
        parser.firstCount--;
        return 0;
    }

    /// <summary>
    /// Starting on the opening quote, the scan runs to the closing quote and stores the content
    /// without either quote: for "ab" at position 0, the token covers [1, 3). Input that ends first
    /// restores firstCount and returns -3.
    /// </summary>
    public static int ParseString(CountPair parser, char[] chars, long length,
            SizedRecord[] tokens, long capacity) {
        char escaped;
        int i, start;
        var token = new SizedRecord();
        start = (int)parser.firstCount;
        parser.firstCount++;
        while ((long)parser.firstCount < Convert.ToInt64(length) && chars[(int)parser.firstCount] != 0) {
            char current = chars[(int)parser.firstCount];
            if (current == '"') {
                if (tokens == null)
                    return 0;

                token = NextToken(parser, tokens, capacity);
                if (token == null) {
                    parser.firstCount = (uint)start;
                    return -1;
                }

                SetToken(token, 
                    TokenKind.String,
                    start + 1,
                    (int)parser.firstCount);
                if (ArgumentDecoder.yaf == 1)
                    token.dje_zFUSJYSWA_ejd = parser.extra;
                return 0;
            }

            // After a backslash only the listed escape letters are accepted, and any other letter
            // gives -2. A backslash as the last character is not treated as an escape.
            if (current == '\\' &&
                (long)(parser.firstCount + 1u) < Convert.ToInt64(length)) {
                parser.firstCount++;
                escaped = chars[(int)parser.firstCount];
                switch (escaped) {
                    case '"':
                    case '/':
                    case '\\':
                    case 'b':
                    case 'f':
                    case 'n':
                    case 'r':
                    case 't':
                        break;
                    case 'u':
                        parser.firstCount++;
                        for (i = 0;
                             i < 4 &&
                             (long)parser.firstCount < Convert.ToInt64(length) &&
                             chars[(int)parser.firstCount] != 0;
                             i++) {
                            if ((chars[(int)parser.firstCount] < '0' ||
                                chars[(int)parser.firstCount] > '9') &&
                                (chars[(int)parser.firstCount] < 'A' ||
                                chars[(int)parser.firstCount] > 'F') &&
                                (chars[(int)parser.firstCount] < 'a' ||
                                chars[(int)parser.firstCount] > 'f')) {
                                parser.firstCount = (uint)start;
                                return -2;
                            }

                            parser.firstCount++;
                        }

                        parser.firstCount--;
                        break;
                    default:
                        parser.firstCount = (uint)start;
                        return -2;
                }
            }

            parser.firstCount++;
        }

        parser.firstCount = (uint)start;
        return -3;
    }

    /// <summary>
    /// Sets kind, start and end, and clears the child count; the parent field is left unchanged.
    /// </summary>
    public static void SetToken(SizedRecord token,
            TokenKind kind, int start, int end) {
        token.dje_z6FR5S9VG_ejd = kind;
        token.dje_zB56UR68B_ejd = start;
        token.dje_zZYN5WRTX_ejd = end;
        token.dje_zSCLB59M9_ejd = 0;
    }

    /// <summary>
    /// Claims the next slot by advancing secondCount, or returns null once secondCount reaches
    /// capacity. The slot's existing object is reused, so every slot below capacity must already
    /// hold an instance. Its start and end are reset to -1.
    /// </summary>
    public static SizedRecord NextToken(CountPair parser,
            SizedRecord[] tokens, long capacity) {
        var token = new SizedRecord();
        if ((long) parser.secondCount >= capacity)
            return null;

        token = tokens[(int)parser.secondCount++];
        token.dje_zB56UR68B_ejd = token.dje_zZYN5WRTX_ejd = -1;
        token.dje_zSCLB59M9_ejd = 0;
        if (ArgumentDecoder.yaf == 1)
            token.dje_zFUSJYSWA_ejd = -1;

        return token;
    }
}

/// <summary>
/// One object type record: a numeric code, a name, an ObjectType value, a supported flag, and a
/// uint stored in version.
/// </summary>
internal sealed class ObjectTypeEntry {
    public int Code;
    public string Name;
    public ObjectType Kind;
    public bool isSupported;
    public uint version;

    public ObjectTypeEntry(int codeInDwgCode, string objectName,
            ObjectType type,
            bool isImplemented, uint registeredAppID) {
        this.Code = codeInDwgCode;
        this.Name = objectName;
        this.Kind = type;
        this.isSupported = isImplemented;
        this.version = registeredAppID;
    }

    public ObjectTypeEntry() {
    }

    /// <summary>
    /// Built once when the type is first used. Slots that CreateTable does not assign stay null, so
    /// a lookup by code has to check for null.
    /// </summary>
    public static ObjectTypeEntry[] Table = CreateTable();

    private static ObjectTypeEntry[] CreateTable() {
        // Slots are indexed up to 752, and an entry's Code need not match its slot: slots 712 and
        // 751 hold Code 62 marked as unsupported.
        var table = new ObjectTypeEntry[753];
        table[3] = new ObjectTypeEntry(3,
                StringResources.GetString(922893932),
                ObjectType.DWG_TYPE_RAY, true, 0u);
        table[35] = new ObjectTypeEntry(35,
                StringResources.GetString(922893922),
                ObjectType.DWG_TYPE_ASSOCARRAYACTIONBODY,
                true, 1u);
        table[40] = new ObjectTypeEntry(40,
                StringResources.GetString(922893891),
                ObjectType.DWG_TYPE_RAY, true, 0u);
        table[52] = new ObjectTypeEntry(52,
                StringResources.GetString(922893879),
                ObjectType.DWG_TYPE_ASSOCPERSSUBENTMANAGER,
                true, 2u);
        table[62] = new ObjectTypeEntry(62,
                StringResources.GetString(922893846),
                ObjectType.DWG_TYPE_DGNUNDERLAY, true,
                0u);
        table[712] = new ObjectTypeEntry(62,
                StringResources.GetString(922893846),
                ObjectType.DWG_TYPE_DGNUNDERLAY, false,
                0u);
        table[751] = new ObjectTypeEntry(62,
                StringResources.GetString(922893846),
                ObjectType.DWG_TYPE_DGNUNDERLAY, false,
                0u);
        // The last slot holds a placeholder with code 0, an empty name and the unused type.
        table[752] = new ObjectTypeEntry(0, string.Empty, 
                ObjectType.DWG_TYPE_UNUSED, false, 0u);
        return table;
    }
}
