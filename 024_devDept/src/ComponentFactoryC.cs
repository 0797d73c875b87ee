/*
 * Builds one shared code table that maps integer keys to names, both taken from a static list of
 * code and name pairs. The private constructor walks that list once. It turns each code into a key
 * by formatting it with a string-table format and parsing the text as base 8, then registers the
 * key and name through CodeTableBase.Add. GetInstance hands out the single instance, and
 * GetTableName supplies the table's name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// Sealed, and constructed only by its own static initializer, so every caller shares the instance
/// built when the type is first initialized. The constructor is the only place in this class that
/// adds entries.
/// </summary>
internal sealed class ComponentFactoryC : CodeTableBase
{
    /// <summary>
    /// Runs once, during static initialization, after Codes has been assigned. Entries are added in
    /// the list's order, which is not sorted by code.
    /// </summary>
    private ComponentFactoryC()
    {
        foreach (System.ValueTuple<int, string> valueTuple in ComponentFactoryC.Codes)
        {
            int code = valueTuple.Item1;
            string name = valueTuple.Item2;
            // The code is passed through the format string from StringTable.GetString, and the
            // resulting text is parsed by Convert.ToInt32 in base 8. Only octal digits are
            // accepted: an 8, a 9 or another unexpected character throws FormatException, which
            // would surface as a TypeInitializationException on first use of the class. If the
            // format yields just the digits, code 276 becomes 2*64 + 7*8 + 6 = 190, and code 40
            // becomes 32.
            int value = Convert.ToInt32(string.Format(StringTable.GetString(873898711), code), 8);
            // Registers the parsed key, not the raw code, with its name. What happens when two
            // codes parse to the same key is decided by CodeTableBase.Add.
            this.Add(value, name);
        }
    }

    [SpecialName]
    public override string GetTableName()
    {
        // Looks the name up in the string table on every call rather than caching it.
        return StringTable.GetString(873871157);
    }

    /// <summary>
    /// Code and name pairs read only by the constructor. Every code is written with the digits 0 to
    /// 7 alone, so each is a valid octal numeral before formatting. The names are fetched from
    /// StringTable.GetString while the type initializes, so the string table must be usable by
    /// then.
    /// </summary>
    private static readonly (int, string)[] Codes = new (int, string)[]
    {
        new System.ValueTuple<int, string>( 276, StringTable.GetString(873857714) ),
        new System.ValueTuple<int, string>( 207, StringTable.GetString(873857581) ),
        new System.ValueTuple<int, string>( 211, StringTable.GetString(873857539) ),
        new System.ValueTuple<int, string>( 47, StringTable.GetString(873862544) ),
        new System.ValueTuple<int, string>( 212, StringTable.GetString(873857640) ),
        new System.ValueTuple<int, string>( 210, StringTable.GetString(873857599) ),
        new System.ValueTuple<int, string>( 214, StringTable.GetString(873857629) ),
        new System.ValueTuple<int, string>( 141, StringTable.GetString(873859281) ),
        new System.ValueTuple<int, string>( 213, StringTable.GetString(873857658) ),
        new System.ValueTuple<int, string>( 363, StringTable.GetString(873860824) ),
        new System.ValueTuple<int, string>( 142, StringTable.GetString(873859266) ),
        new System.ValueTuple<int, string>( 256, StringTable.GetString(873860809) ),
        new System.ValueTuple<int, string>( 215, StringTable.GetString(873857724) ),
        new System.ValueTuple<int, string>( 311, StringTable.GetString(873860937) ),
        new System.ValueTuple<int, string>( 136, StringTable.GetString(873859221) ),
        new System.ValueTuple<int, string>( 143, StringTable.GetString(873859279) ),
        new System.ValueTuple<int, string>( 254, StringTable.GetString(873860836) ),
        new System.ValueTuple<int, string>( 372, StringTable.GetString(873860926) ),
        new System.ValueTuple<int, string>( 144, StringTable.GetString(873859384) ),
        new System.ValueTuple<int, string>( 216, StringTable.GetString(873857670) ),
        new System.ValueTuple<int, string>( 220, StringTable.GetString(873857780) ),
        new System.ValueTuple<int, string>( 221, StringTable.GetString(873857775) ),
        new System.ValueTuple<int, string>( 217, StringTable.GetString(873857680) ),
        new System.ValueTuple<int, string>( 145, StringTable.GetString(873859365) ),
        new System.ValueTuple<int, string>( 104, StringTable.GetString(873857904) ),
        new System.ValueTuple<int, string>( 146, StringTable.GetString(873859350) ),
        new System.ValueTuple<int, string>( 140, StringTable.GetString(873859296) ),
        new System.ValueTuple<int, string>( 147, StringTable.GetString(873859331) ),
        new System.ValueTuple<int, string>( 150, StringTable.GetString(873859340) ),
        new System.ValueTuple<int, string>( 42, StringTable.GetString(873862521) ),
        new System.ValueTuple<int, string>( 222, StringTable.GetString(873857846) ),
        new System.ValueTuple<int, string>( 224, StringTable.GetString(873857828) ),
        new System.ValueTuple<int, string>( 225, StringTable.GetString(873857823) ),
        new System.ValueTuple<int, string>( 223, StringTable.GetString(873857728) ),
        new System.ValueTuple<int, string>( 151, StringTable.GetString(873859449) ),
        new System.ValueTuple<int, string>( 152, StringTable.GetString(873859434) ),
        new System.ValueTuple<int, string>( 153, StringTable.GetString(873859415) ),
        new System.ValueTuple<int, string>( 302, StringTable.GetString(873860754) ),
        new System.ValueTuple<int, string>( 154, StringTable.GetString(873859392) ),
        new System.ValueTuple<int, string>( 364, StringTable.GetString(873860883) ),
        new System.ValueTuple<int, string>( 155, StringTable.GetString(873859405) ),
        new System.ValueTuple<int, string>( 156, StringTable.GetString(873859518) ),
        new System.ValueTuple<int, string>( 226, StringTable.GetString(873857891) ),
        new System.ValueTuple<int, string>( 317, StringTable.GetString(873858039) ),
        new System.ValueTuple<int, string>( 227, StringTable.GetString(873857863) ),
        new System.ValueTuple<int, string>( 231, StringTable.GetString(873857973) ),
        new System.ValueTuple<int, string>( 232, StringTable.GetString(873857922) ),
        new System.ValueTuple<int, string>( 362, StringTable.GetString(873860971) ),
        new System.ValueTuple<int, string>( 230, StringTable.GetString(873857873) ),
        new System.ValueTuple<int, string>( 277, StringTable.GetString(873858017) ),
        new System.ValueTuple<int, string>( 157, StringTable.GetString(873859499) ),
        new System.ValueTuple<int, string>( 233, StringTable.GetString(873857964) ),
        new System.ValueTuple<int, string>( 160, StringTable.GetString(873859476) ),
        new System.ValueTuple<int, string>( 161, StringTable.GetString(873859457) ),
        new System.ValueTuple<int, string>( 373, StringTable.GetString(873860953) ),
        new System.ValueTuple<int, string>( 162, StringTable.GetString(873859570) ),
        new System.ValueTuple<int, string>( 247, StringTable.GetString(873860736) ),
        new System.ValueTuple<int, string>( 163, StringTable.GetString(873859583) ),
        new System.ValueTuple<int, string>( 271, StringTable.GetString(873857141) ),
        new System.ValueTuple<int, string>( 176, StringTable.GetString(873860692) ),
        new System.ValueTuple<int, string>( 164, StringTable.GetString(873859560) ),
        new System.ValueTuple<int, string>( 234, StringTable.GetString(873857989) ),
        new System.ValueTuple<int, string>( 236, StringTable.GetString(873857083) ),
        new System.ValueTuple<int, string>( 237, StringTable.GetString(873857042) ),
        new System.ValueTuple<int, string>( 235, StringTable.GetString(873858007) ),
        new System.ValueTuple<int, string>( 165, StringTable.GetString(873859541) ),
        new System.ValueTuple<int, string>( 166, StringTable.GetString(873859526) ),
        new System.ValueTuple<int, string>( 167, StringTable.GetString(873860659) ),
        new System.ValueTuple<int, string>( 170, StringTable.GetString(873860668) ),
        new System.ValueTuple<int, string>( 264, StringTable.GetString(873857031) ),
        new System.ValueTuple<int, string>( 330, StringTable.GetString(873857130) ),
        new System.ValueTuple<int, string>( 171, StringTable.GetString(873860649) ),
        new System.ValueTuple<int, string>( 275, StringTable.GetString(873860854) ),
        new System.ValueTuple<int, string>( 172, StringTable.GetString(873860634) ),
        new System.ValueTuple<int, string>( 46, StringTable.GetString(873862591) ),
        new System.ValueTuple<int, string>( 201, StringTable.GetString(873859910) ),
        new System.ValueTuple<int, string>( 365, StringTable.GetString(873860022) ),
        new System.ValueTuple<int, string>( 251, StringTable.GetString(873860494) ),
        new System.ValueTuple<int, string>( 43, StringTable.GetString(873860799) ),
        new System.ValueTuple<int, string>( 202, StringTable.GetString(873860006) ),
        new System.ValueTuple<int, string>( 72, StringTable.GetString(873859891) ),
        new System.ValueTuple<int, string>( 173, StringTable.GetString(873860615) ),
        new System.ValueTuple<int, string>( 54, StringTable.GetString(873859644) ),
        new System.ValueTuple<int, string>( 262, StringTable.GetString(873860555) ),
        new System.ValueTuple<int, string>( 370, StringTable.GetString(873859887) ),
        new System.ValueTuple<int, string>( 266, StringTable.GetString(873860605) ),
        new System.ValueTuple<int, string>( 44, StringTable.GetString(873862481) ),
        new System.ValueTuple<int, string>( 45, StringTable.GetString(873862474) ),
        new System.ValueTuple<int, string>( 353, StringTable.GetString(873859989) ),
        new System.ValueTuple<int, string>( 245, StringTable.GetString(873860519) ),
        new System.ValueTuple<int, string>( 70, StringTable.GetString(873859816) ),
        new System.ValueTuple<int, string>( 241, StringTable.GetString(873860325) ),
        new System.ValueTuple<int, string>( 344, StringTable.GetString(873859973) ),
        new System.ValueTuple<int, string>( 326, StringTable.GetString(873860677) ),
        new System.ValueTuple<int, string>( 41, StringTable.GetString(873862411) ),
        new System.ValueTuple<int, string>( 126, StringTable.GetString(873859189) ),
        new System.ValueTuple<int, string>( 131, StringTable.GetString(873859152) ),
        new System.ValueTuple<int, string>( 132, StringTable.GetString(873859166) ),
        new System.ValueTuple<int, string>( 127, StringTable.GetString(873859170) ),
        new System.ValueTuple<int, string>( 320, StringTable.GetString(873860865) ),
        new System.ValueTuple<int, string>( 114, StringTable.GetString(873861070) ),
        new System.ValueTuple<int, string>( 260, StringTable.GetString(873860462) ),
        new System.ValueTuple<int, string>( 65, StringTable.GetString(873859731) ),
        new System.ValueTuple<int, string>( 336, StringTable.GetString(873860268) ),
        new System.ValueTuple<int, string>( 130, StringTable.GetString(873859179) ),
        new System.ValueTuple<int, string>( 242, StringTable.GetString(873860475) ),
        new System.ValueTuple<int, string>( 64, StringTable.GetString(873859772) ),
        new System.ValueTuple<int, string>( 335, StringTable.GetString(873860281) ),
        new System.ValueTuple<int, string>( 57, StringTable.GetString(873859590) ),
        new System.ValueTuple<int, string>( 55, StringTable.GetString(873859624) ),
        new System.ValueTuple<int, string>( 137, StringTable.GetString(873860982) ),
        new System.ValueTuple<int, string>( 321, StringTable.GetString(873859215) ),
        new System.ValueTuple<int, string>( 351, StringTable.GetString(873860085) ),
        new System.ValueTuple<int, string>( 361, StringTable.GetString(873860069) ),
        new System.ValueTuple<int, string>( 367, StringTable.GetString(873860053) ),
        new System.ValueTuple<int, string>( 273, StringTable.GetString(873860507) ),
        new System.ValueTuple<int, string>( 71, StringTable.GetString(873859804) ),
        new System.ValueTuple<int, string>( 341, StringTable.GetString(873860313) ),
        new System.ValueTuple<int, string>( 366, StringTable.GetString(873860037) ),
        new System.ValueTuple<int, string>( 53, StringTable.GetString(873862603) ),
        new System.ValueTuple<int, string>( 112, StringTable.GetString(873861099) ),
        new System.ValueTuple<int, string>( 174, StringTable.GetString(873860731) ),
        new System.ValueTuple<int, string>( 110, StringTable.GetString(873861037) ),
        new System.ValueTuple<int, string>( 301, StringTable.GetString(873860387) ),
        new System.ValueTuple<int, string>( 61, StringTable.GetString(873859684) ),
        new System.ValueTuple<int, string>( 107, StringTable.GetString(873861052) ),
        new System.ValueTuple<int, string>( 332, StringTable.GetString(873860193) ),
        new System.ValueTuple<int, string>( 116, StringTable.GetString(873860115) ),
        new System.ValueTuple<int, string>( 257, StringTable.GetString(873859125) ),
        new System.ValueTuple<int, string>( 133, StringTable.GetString(873859140) ),
        new System.ValueTuple<int, string>( 50, StringTable.GetString(873862529) ),
        new System.ValueTuple<int, string>( 135, StringTable.GetString(873859260) ),
        new System.ValueTuple<int, string>( 51, StringTable.GetString(873862649) ),
        new System.ValueTuple<int, string>( 56, StringTable.GetString(873859605) ),
        new System.ValueTuple<int, string>( 263, StringTable.GetString(873860566) ),
        new System.ValueTuple<int, string>( 371, StringTable.GetString(873859961) ),
        new System.ValueTuple<int, string>( 300, StringTable.GetString(873861107) ),
        new System.ValueTuple<int, string>( 77, StringTable.GetString(873859922) ),
        new System.ValueTuple<int, string>( 345, StringTable.GetString(873859109) ),
        new System.ValueTuple<int, string>( 175, StringTable.GetString(873860715) ),
        new System.ValueTuple<int, string>( 73, StringTable.GetString(873859903) ),
        new System.ValueTuple<int, string>( 115, StringTable.GetString(873860156) ),
        new System.ValueTuple<int, string>( 246, StringTable.GetString(873860531) ),
        new System.ValueTuple<int, string>( 67, StringTable.GetString(873859828) ),
        new System.ValueTuple<int, string>( 340, StringTable.GetString(873860337) ),
        new System.ValueTuple<int, string>( 244, StringTable.GetString(873860445) ),
        new System.ValueTuple<int, string>( 66, StringTable.GetString(873859718) ),
        new System.ValueTuple<int, string>( 337, StringTable.GetString(873860227) ),
        new System.ValueTuple<int, string>( 40, StringTable.GetString(873862431) ),
        new System.ValueTuple<int, string>( 352, StringTable.GetString(873859093) ),
        new System.ValueTuple<int, string>( 113, StringTable.GetString(873861083) ),
        new System.ValueTuple<int, string>( 243, StringTable.GetString(873860359) ),
        new System.ValueTuple<int, string>( 63, StringTable.GetString(873859656) ),
        new System.ValueTuple<int, string>( 111, StringTable.GetString(873861023) ),
        new System.ValueTuple<int, string>( 75, StringTable.GetString(873859843) ),
        new System.ValueTuple<int, string>( 334, StringTable.GetString(873860165) ),
        new System.ValueTuple<int, string>( 346, StringTable.GetString(873859077) ),
        new System.ValueTuple<int, string>( 52, StringTable.GetString(873862614) ),
        new System.ValueTuple<int, string>( 252, StringTable.GetString(873860369) ),
        new System.ValueTuple<int, string>( 62, StringTable.GetString(873859674) ),
        new System.ValueTuple<int, string>( 333, StringTable.GetString(873860183) ),
        new System.ValueTuple<int, string>( 117, StringTable.GetString(873860098) ),
        new System.ValueTuple<int, string>( 274, StringTable.GetString(873860300) ),
        new System.ValueTuple<int, string>( 60, StringTable.GetString(873859697) ),
        new System.ValueTuple<int, string>( 342, StringTable.GetString(873860210) )
    };

    /// <summary>
    /// Static field initializers run in textual order, so Codes is already filled when this
    /// constructor iterates it. Moving this line above Codes would make the loop meet a null array
    /// and throw during type initialization.
    /// </summary>
    private static readonly ComponentFactoryC instance = new ComponentFactoryC();

    /// <summary>
    /// Returns the same instance on every call. Runtime type initialization builds it once, even
    /// when several threads ask at the same time.
    /// </summary>
    public static ComponentFactoryC GetInstance()
    {
        return instance;
    }
}
