/*
 * Keeps one fixed table that pairs integer codes with strings fetched from StringTable, and
 * answers lookups in both directions. The static dictionary is filled first during type
 * initialization. The single instance then copies it into a second dictionary keyed by position 0,
 * 1, 2 and so on, so each entry has both a position and a code. Lookups by position (GetFontName,
 * GetGlyphIndex) read that dictionary directly, while lookups by code or by string scan every
 * entry. Nothing changes after construction, so all callers of GetInstance see the same data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Windows.Forms;

internal sealed class CharacterEncodingTable : IStringTable {
    /// <summary>
    /// The codes are not contiguous: 0, 1, 13 to 15, 27, 28, 99, 109, 110, 150, 155, 158, 163, 164
    /// and 169 sit among the run from 229 to 378. The collection initializer calls Add, so a
    /// repeated code would throw while the type is being initialized, and every later use of the
    /// class would then fail.
    /// </summary>
    private static readonly IReadOnlyDictionary<int, string> standardNames = new Dictionary<int, string> {
        { 0, StringTable.Get(-908918652) },
        { 1, StringTable.Get(-908916831) },
        { 229, StringTable.Get(-908916843) },
        { 230, StringTable.Get(-908916857) },
        { 231, StringTable.Get(-908916753) },
        { 232, StringTable.Get(-908916780) },
        { 233, StringTable.Get(-908916799) },
        { 234, StringTable.Get(-908917202) },
        { 235, StringTable.Get(-908917217) },
        { 236, StringTable.Get(-908917241) },
        { 237, StringTable.Get(-908917144) },
        { 238, StringTable.Get(-908917163) },
        { 13, StringTable.Get(-908917182) },
        { 14, StringTable.Get(-908917066) },
        { 15, StringTable.Get(-908917077) },
        { 99, StringTable.Get(-908917096) },
        { 239, StringTable.Get(-908917105) },
        { 240, StringTable.Get(-908916998) },
        { 241, StringTable.Get(-908917020) },
        { 242, StringTable.Get(-908917034) },
        { 243, StringTable.Get(-908917054) },
        { 244, StringTable.Get(-908917459) },
        { 245, StringTable.Get(-908917480) },
        { 246, StringTable.Get(-908917494) },
        { 247, StringTable.Get(-908917386) },
        { 248, StringTable.Get(-908917406) },
        { 27, StringTable.Get(-908917427) },
        { 28, StringTable.Get(-908917439) },
        { 249, StringTable.Get(-908917327) },
        { 250, StringTable.Get(-908917347) },
        { 251, StringTable.Get(-908917369) },
        { 252, StringTable.Get(-908917268) },
        { 253, StringTable.Get(-908917288) },
        { 254, StringTable.Get(-908917304) },
        { 255, StringTable.Get(-908917704) },
        { 256, StringTable.Get(-908917717) },
        { 257, StringTable.Get(-908917733) },
        { 258, StringTable.Get(-908917749) },
        { 259, StringTable.Get(-908917637) },
        { 260, StringTable.Get(-908917653) },
        { 261, StringTable.Get(-908917669) },
        { 262, StringTable.Get(-908917685) },
        { 263, StringTable.Get(-908917573) },
        { 264, StringTable.Get(-908917589) },
        { 265, StringTable.Get(-908917605) },
        { 266, StringTable.Get(-908917621) },
        { 109, StringTable.Get(-908917508) },
        { 110, StringTable.Get(-908917515) },
        { 267, StringTable.Get(-908917522) },
        { 268, StringTable.Get(-908917536) },
        { 269, StringTable.Get(-908917542) },
        { 270, StringTable.Get(-908917566) },
        { 271, StringTable.Get(-908911829) },
        { 272, StringTable.Get(-908911855) },
        { 273, StringTable.Get(-908911746) },
        { 274, StringTable.Get(-908911761) },
        { 275, StringTable.Get(-908911780) },
        { 276, StringTable.Get(-908911791) },
        { 277, StringTable.Get(-908911802) },
        { 278, StringTable.Get(-908911685) },
        { 279, StringTable.Get(-908911704) },
        { 280, StringTable.Get(-908911715) },
        { 281, StringTable.Get(-908911726) },
        { 282, StringTable.Get(-908911737) },
        { 283, StringTable.Get(-908911628) },
        { 284, StringTable.Get(-908911639) },
        { 285, StringTable.Get(-908911650) },
        { 286, StringTable.Get(-908911661) },
        { 287, StringTable.Get(-908911680) },
        { 288, StringTable.Get(-908912075) },
        { 289, StringTable.Get(-908912086) },
        { 290, StringTable.Get(-908912097) },
        { 291, StringTable.Get(-908912116) },
        { 292, StringTable.Get(-908912127) },
        { 293, StringTable.Get(-908912010) },
        { 294, StringTable.Get(-908912021) },
        { 295, StringTable.Get(-908912040) },
        { 296, StringTable.Get(-908912051) },
        { 297, StringTable.Get(-908912062) },
        { 298, StringTable.Get(-908911945) },
        { 299, StringTable.Get(-908911964) },
        { 300, StringTable.Get(-908911975) },
        { 301, StringTable.Get(-908911995) },
        { 302, StringTable.Get(-908911883) },
        { 303, StringTable.Get(-908911894) },
        { 304, StringTable.Get(-908911909) },
        { 305, StringTable.Get(-908911935) },
        { 306, StringTable.Get(-908912340) },
        { 307, StringTable.Get(-908912354) },
        { 308, StringTable.Get(-908912376) },
        { 309, StringTable.Get(-908912262) },
        { 310, StringTable.Get(-908912282) },
        { 311, StringTable.Get(-908912297) },
        { 312, StringTable.Get(-908912320) },
        { 313, StringTable.Get(-908912211) },
        { 314, StringTable.Get(-908912225) },
        { 315, StringTable.Get(-908912248) },
        { 316, StringTable.Get(-908912139) },
        { 317, StringTable.Get(-908912153) },
        { 318, StringTable.Get(-908912169) },
        { 158, StringTable.Get(-908912190) },
        { 155, StringTable.Get(-908912589) },
        { 163, StringTable.Get(-908912607) },
        { 319, StringTable.Get(-908912627) },
        { 320, StringTable.Get(-908912523) },
        { 321, StringTable.Get(-908912539) },
        { 322, StringTable.Get(-908912560) },
        { 323, StringTable.Get(-908912574) },
        { 324, StringTable.Get(-908912467) },
        { 325, StringTable.Get(-908912484) },
        { 326, StringTable.Get(-908912500) },
        { 150, StringTable.Get(-908912385) },
        { 164, StringTable.Get(-908912407) },
        { 169, StringTable.Get(-908912421) },
        { 327, StringTable.Get(-908912441) },
        { 328, StringTable.Get(-908910798) },
        { 329, StringTable.Get(-908910819) },
        { 330, StringTable.Get(-908910833) },
        { 331, StringTable.Get(-908910725) },
        { 332, StringTable.Get(-908910745) },
        { 333, StringTable.Get(-908910766) },
        { 334, StringTable.Get(-908910659) },
        { 335, StringTable.Get(-908910673) },
        { 336, StringTable.Get(-908910695) },
        { 337, StringTable.Get(-908910715) },
        { 338, StringTable.Get(-908910608) },
        { 339, StringTable.Get(-908910621) },
        { 340, StringTable.Get(-908910643) },
        { 341, StringTable.Get(-908911047) },
        { 342, StringTable.Get(-908911067) },
        { 343, StringTable.Get(-908911088) },
        { 344, StringTable.Get(-908911101) },
        { 345, StringTable.Get(-908911000) },
        { 346, StringTable.Get(-908911019) },
        { 347, StringTable.Get(-908911039) },
        { 348, StringTable.Get(-908910925) },
        { 349, StringTable.Get(-908910947) },
        { 350, StringTable.Get(-908910972) },
        { 351, StringTable.Get(-908910858) },
        { 352, StringTable.Get(-908910877) },
        { 353, StringTable.Get(-908910900) },
        { 354, StringTable.Get(-908910910) },
        { 355, StringTable.Get(-908911314) },
        { 356, StringTable.Get(-908911336) },
        { 357, StringTable.Get(-908911350) },
        { 358, StringTable.Get(-908911247) },
        { 359, StringTable.Get(-908911266) },
        { 360, StringTable.Get(-908911288) },
        { 361, StringTable.Get(-908911174) },
        { 362, StringTable.Get(-908911199) },
        { 363, StringTable.Get(-908911218) },
        { 364, StringTable.Get(-908911107) },
        { 365, StringTable.Get(-908911121) },
        { 366, StringTable.Get(-908911143) },
        { 367, StringTable.Get(-908911157) },
        { 368, StringTable.Get(-908911566) },
        { 369, StringTable.Get(-908911588) },
        { 370, StringTable.Get(-908911607) },
        { 371, StringTable.Get(-908911489) },
        { 372, StringTable.Get(-908911511) },
        { 373, StringTable.Get(-908911525) },
        { 374, StringTable.Get(-908911547) },
        { 375, StringTable.Get(-908911444) },
        { 376, StringTable.Get(-908911463) },
        { 377, StringTable.Get(-908911477) },
        { 378, StringTable.Get(-908911372) },
    };

    /// <summary>
    /// Static initializers run in declaration order, so standardNames is already filled when this
    /// constructor runs. If this field were moved above standardNames, the constructor's foreach
    /// would meet null and type initialization would throw.
    /// </summary>
    private static readonly CharacterEncodingTable instance = new CharacterEncodingTable();

    /// <summary>
    /// The constructor is private, so the instance field holds the only object of this class.
    /// </summary>
    private CharacterEncodingTable() {
        Dictionary<int, KeyValuePair<int, string>> indexed = new Dictionary<int, KeyValuePair<int, string>>();
        int index = 0;
        // Positions follow the enumeration order of standardNames, one per entry, so they run from
        // 0 to count minus one with no gaps.
        foreach (KeyValuePair<int, string> entry in standardNames) {
            indexed[index++] = entry;
        }

        // This is the only assignment, and nothing modifies the dictionary afterwards, so a
        // position keeps the same code and string for the life of the process.
        entries = indexed;
        // This is set to true unconditionally, so IsAvailable returns true for the one instance.
        available = true;
    }

    public static CharacterEncodingTable GetInstance() {
        return instance;
    }

    private readonly IReadOnlyDictionary<int, KeyValuePair<int, string>> entries;
    private readonly bool available;

    public bool IsAvailable() {
        return available;
    }

    public string GetFontName(int index) {
        // Reads the string stored at a position. A position outside 0 to count minus one throws
        // KeyNotFoundException instead of returning null.
        return entries[index].Value;
    }

    public string GetFamilyName(int code) {
        // Scans every entry for the one whose code matches. Single throws
        // InvalidOperationException when no entry has that code. Codes are unique keys of
        // standardNames, so two entries never match the same code. For example, if
        // GetGlyphIndex(5) returns some code c, GetFamilyName(c) returns the same string as
        // GetFontName(5).
        return entries.Single(entry => entry.Value.Key == code).Value.Value;
    }

    public int GetGlyphIndex(int index) {
        // Returns the code stored at a position, which is the reverse of the scan in
        // GetFamilyName. A position out of range throws KeyNotFoundException.
        return entries[index].Key;
    }

    public int GetIndexOf(string name) {
        foreach (KeyValuePair<int, KeyValuePair<int, string>> entry in entries) {
            // Equality is ordinal and case-sensitive, so names that differ only in case do not
            // match.
            if (string.Equals(entry.Value.Value, name, StringComparison.Ordinal)) {
                // If two codes share the same string, the result is whichever matching entry the
                // scan reaches first.
                return entry.Key;
            }
        }

        // A name with no match also returns 0, the same value that a match at position 0 gives.
        return 0;
    }
}
