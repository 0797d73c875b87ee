/*
 * Turns named glyph programs into lists of VectorPath and memoizes the results by glyph name.
 * TryGetGlyphs takes the lock, checks the cache, and otherwise runs BuildGlyphs. BuildGlyphs feeds
 * each command of the program into a CharStringCanvas, pushing numbers onto its stack and running
 * operators against it. When a program refers to another glyph, the canvas calls back into
 * GetGlyphsById or GetGlyphsByName. Those callbacks fill the same cache and, when reached from
 * TryGetGlyphs, run inside the lock it already holds.
 */
using System.Linq;

sealed class FontGlyphCache
{
    private readonly System.Collections.Generic.IReadOnlyDictionary<int, string> cidToName;
    private readonly System.Collections.Generic.IReadOnlyDictionary<string, GlyphProgram> nameToSource;
    private readonly System.Collections.Generic.IReadOnlyDictionary<int, GlyphProgram> idToSource;

    /// <summary>
    /// Guards cache in TryGetGlyphs. The two lookup helpers touch cache without locking themselves.
    /// </summary>
    private readonly object syncRoot = new();
    private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.IReadOnlyList<VectorPath>> cache = new();

    public FontGlyphCache(
        System.Collections.Generic.IReadOnlyDictionary<string, GlyphProgram> charStringLookup,
        System.Collections.Generic.IReadOnlyDictionary<int, string> cidCharStringLookup,
        System.Collections.Generic.IReadOnlyDictionary<int, GlyphProgram> avoidExcessiveSubroutineDescriptionCopies
)
    {
        this.cidToName = cidCharStringLookup ?? throw new System.ArgumentNullException(StringTable.GetString(873876978));
        this.nameToSource = charStringLookup ?? throw new System.ArgumentNullException(StringTable.GetString(873876985));
        this.idToSource = avoidExcessiveSubroutineDescriptionCopies ?? throw new System.ArgumentNullException(StringTable.GetString(873876964));
    }

    public System.Collections.Generic.IReadOnlyDictionary<string, GlyphProgram> GetNameToSource()
    {
        return this.nameToSource;
    }

    public System.Collections.Generic.IReadOnlyDictionary<int, GlyphProgram> GetIdToSource()
    {
        return this.idToSource;
    }

    public bool TryGetGlyphs(string glyphName, out System.Collections.Generic.IReadOnlyList<VectorPath> glyphDescription)
    {
        // On a cache miss, TryGetValue overwrites this list with null. A false result therefore
        // returns null, whether the name is unknown or the build failed.
        glyphDescription = new System.Collections.Generic.List<VectorPath>();
        lock (syncRoot)
        {
            if (this.cache.TryGetValue(glyphName, out glyphDescription))
            {
                return true;
            }

            if (!this.GetNameToSource().TryGetValue(glyphName, out var value))
            {
                return false;
            }

            // Any exception from building, such as a referenced glyph that cannot be found,
            // becomes false, and nothing is cached under this name.
            try
            {
                glyphDescription = this.BuildGlyphs(value);
                this.cache[glyphName] = glyphDescription;
            }
            catch
            {
                return false;
            }
        }

        return true;
    }

    private System.Collections.Generic.IReadOnlyList<VectorPath> BuildGlyphs(GlyphProgram type1Charstring)
    {
        // The canvas receives the id table and the two lookup methods, so programs that reference
        // other glyphs can resolve them.
        var outlineConverter = new CharStringCanvas(this.GetIdToSource(), this.GetGlyphsById, this.GetGlyphsByName);
        foreach (var next in type1Charstring.GetCommands())
        {
            // Each command is one of two cases: a number, which goes onto the operand stack, or an
            // operator, which runs against the canvas.
            if (next.TryGetFirst(out var flexPointIndex))
            {
                outlineConverter.GetStack().Push(flexPointIndex);
            }
            else if (next.TryGetSecond(out var asType1Operator))
            {
                asType1Operator.Run(outlineConverter);
            }
        }

        return outlineConverter.GetPaths();
    }

    /// <summary>
    /// A CID is first mapped to a glyph name. An unknown CID, or a name with no program, throws
    /// InvalidOperationException, which TryGetGlyphs turns into false.
    /// </summary>
    private System.Collections.Generic.IReadOnlyList<VectorPath> GetGlyphsById(int cid)
    {
        if (!this.cidToName.TryGetValue(cid, out var glyphName))
        {
            throw new System.InvalidOperationException(string.Format(StringTable.GetString(873876947), cid));
        }

        if (this.cache.TryGetValue(glyphName, out var value))
        {
            return value;
        }

        if (!this.GetNameToSource().TryGetValue(glyphName, out var type1Charstring))
        {
            throw new System.InvalidOperationException(string.Format(StringTable.GetString(873873951), cid, glyphName));
        }

        var description = this.BuildGlyphs(type1Charstring);
        this.cache[glyphName] = description;
        return description;
    }

    private System.Collections.Generic.IReadOnlyList<VectorPath> GetGlyphsByName(string glyphName)
    {
        if (this.cache.TryGetValue(glyphName, out var value))
        {
            return value;
        }

        if (!this.GetNameToSource().TryGetValue(glyphName, out var type1Charstring))
        {
            throw new System.InvalidOperationException(StringTable.GetString(873874065) + glyphName + StringTable.GetString(873874148));
        }

        var description = this.BuildGlyphs(type1Charstring);
        this.cache[glyphName] = description;
        return description;
    }

    /// <summary>
    /// An immutable list of numbers and commands. ToString joins the text of each item with a
    /// separator taken from the string table.
    /// </summary>
    public sealed class GlyphProgram
    {
        private readonly System.Collections.Generic.IReadOnlyList<Either<double, Command>> commands;

        public GlyphProgram(System.Collections.Generic.IReadOnlyList<Either<double, Command>> operators)
        {
            commands = operators ?? throw new System.ArgumentNullException(StringTable.GetString(873876871));
        }

        public System.Collections.Generic.IReadOnlyList<Either<double, Command>> GetCommands()
        {
            return commands;
        }
        public override string ToString()
        {
            return string.Join(StringTable.GetString(873895944), GetCommands().Select(i => i.ToString()));
        }
    }
}
