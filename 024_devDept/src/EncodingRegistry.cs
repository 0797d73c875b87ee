/*
 * Builds one shared table of numeric codes and names, turning each code's digits into a base-8
 * value before it is added. The static array is built first, then the single instance is created,
 * and its constructor walks the array and calls the base Add once per pair in array order. Callers
 * reach the table only through GetInstance, and GetTableName gives its name from the string table.
 */
using System;

/// <summary>
/// Code table whose codes are given as octal numbers.
/// </summary>
internal sealed class EncodingRegistry : CodeTableBase
{
    /// <summary>
    /// Each pair holds a code spelled as a decimal literal whose digits are meant as octal, and a
    /// name fetched from StringTable during type initialization. The array is not sorted by code,
    /// so Add is called in array order, not numeric order.
    /// </summary>
    private static readonly (int Code, string Name)[] Entries = new (int, string)[]
    {
        (101, StringTable.Get(873857530)),
        (341, StringTable.Get(873871911)),
        (102, StringTable.Get(873857506)),
        (103, StringTable.Get(873857514)),
        (104, StringTable.Get(873919132)),
        (105, StringTable.Get(873857490)),
        (106, StringTable.Get(873857498)),
        (107, StringTable.Get(873913532)),
        (110, StringTable.Get(873857474)),
        (111, StringTable.Get(873913508)),
        (112, StringTable.Get(873857482)),
        (113, StringTable.Get(873858610)),
        (114, StringTable.Get(873858618)),
        (350, StringTable.Get(873871874)),
        (115, StringTable.Get(873858594)),
        (116, StringTable.Get(873862151)),
        (117, StringTable.Get(873858602)),
        (352, StringTable.Get(873871992)),
        (351, StringTable.Get(873871887)),
        (120, StringTable.Get(873919924)),
        (121, StringTable.Get(873858578)),
        (122, StringTable.Get(873858586)),
        (123, StringTable.Get(873858562)),
        (124, StringTable.Get(873858570)),
        (125, StringTable.Get(873858674)),
        (126, StringTable.Get(873858682)),
        (127, StringTable.Get(873858658)),
        (130, StringTable.Get(873858666)),
        (131, StringTable.Get(873858642)),
        (132, StringTable.Get(873858650)),
        (141, StringTable.Get(873858794)),
        (302, StringTable.Get(873858384)),
        (361, StringTable.Get(873871956)),
        (46, StringTable.Get(873857159)),
        (136, StringTable.Get(873858711)),
        (176, StringTable.Get(873858961)),
        (52, StringTable.Get(873857221)),
        (100, StringTable.Get(873857421)),
        (142, StringTable.Get(873858770)),
        (134, StringTable.Get(873858736)),
        (174, StringTable.Get(873859002)),
        (173, StringTable.Get(873858890)),
        (175, StringTable.Get(873858976)),
        (133, StringTable.Get(873858626)),
        (135, StringTable.Get(873858720)),
        (306, StringTable.Get(873858474)),
        (267, StringTable.Get(873858294)),
        (143, StringTable.Get(873918318)),
        (317, StringTable.Get(873858510)),
        (313, StringTable.Get(873858556)),
        (242, StringTable.Get(873859063)),
        (303, StringTable.Get(873858396)),
        (72, StringTable.Get(873859891)),
        (54, StringTable.Get(873859644)),
        (250, StringTable.Get(873858102)),
        (144, StringTable.Get(873858778)),
        (262, StringTable.Get(873858224)),
        (263, StringTable.Get(873858237)),
        (310, StringTable.Get(873858438)),
        (44, StringTable.Get(873857192)),
        (307, StringTable.Get(873858454)),
        (365, StringTable.Get(873871965)),
        (145, StringTable.Get(873858754)),
        (70, StringTable.Get(873857350)),
        (274, StringTable.Get(873858320)),
        (320, StringTable.Get(873871930)),
        (261, StringTable.Get(873858119)),
        (75, StringTable.Get(873857444)),
        (41, StringTable.Get(873857119)),
        (241, StringTable.Get(873858950)),
        (146, StringTable.Get(873858762)),
        (256, StringTable.Get(873859170)),
        (65, StringTable.Get(873857377)),
        (257, StringTable.Get(873859179)),
        (246, StringTable.Get(873859035)),
        (64, StringTable.Get(873857402)),
        (244, StringTable.Get(873859590)),
        (147, StringTable.Get(873893989)),
        (373, StringTable.Get(873872019)),
        (301, StringTable.Get(873858404)),
        (76, StringTable.Get(873857424)),
        (253, StringTable.Get(873858058)),
        (273, StringTable.Get(873858367)),
        (254, StringTable.Get(873858174)),
        (255, StringTable.Get(873858130)),
        (150, StringTable.Get(873858866)),
        (315, StringTable.Get(873858542)),
        (55, StringTable.Get(873859624)),
        (151, StringTable.Get(873858874)),
        (152, StringTable.Get(873858850)),
        (153, StringTable.Get(873858858)),
        (154, StringTable.Get(873918334)),
        (74, StringTable.Get(873857465)),
        (370, StringTable.Get(873871948)),
        (155, StringTable.Get(873858834)),
        (305, StringTable.Get(873858489)),
        (156, StringTable.Get(873858842)),
        (71, StringTable.Get(873857458)),
        (43, StringTable.Get(873857211)),
        (157, StringTable.Get(873858818)),
        (372, StringTable.Get(873872042)),
        (316, StringTable.Get(873858525)),
        (61, StringTable.Get(873857306)),
        (343, StringTable.Get(873871916)),
        (353, StringTable.Get(873871969)),
        (371, StringTable.Get(873872057)),
        (160, StringTable.Get(873858826)),
        (266, StringTable.Get(873858182)),
        (50, StringTable.Get(873857252)),
        (51, StringTable.Get(873857236)),
        (45, StringTable.Get(873857173)),
        (56, StringTable.Get(873859605)),
        (264, StringTable.Get(873858221)),
        (275, StringTable.Get(873858307)),
        (53, StringTable.Get(873857332)),
        (161, StringTable.Get(873858930)),
        (77, StringTable.Get(873857410)),
        (277, StringTable.Get(873858417)),
        (42, StringTable.Get(873857096)),
        (271, StringTable.Get(873858260)),
        (252, StringTable.Get(873858071)),
        (272, StringTable.Get(873858251)),
        (140, StringTable.Get(873858810)),
        (47, StringTable.Get(873857271)),
        (270, StringTable.Get(873858275)),
        (251, StringTable.Get(873858081)),
        (162, StringTable.Get(873918326)),
        (312, StringTable.Get(873858545)),
        (163, StringTable.Get(873858938)),
        (247, StringTable.Get(873859012)),
        (73, StringTable.Get(873859903)),
        (67, StringTable.Get(873857370)),
        (66, StringTable.Get(873857388)),
        (57, StringTable.Get(873857315)),
        (40, StringTable.Get(873862431)),
        (243, StringTable.Get(873859042)),
        (164, StringTable.Get(873858914)),
        (63, StringTable.Get(873857294)),
        (304, StringTable.Get(873858381)),
        (62, StringTable.Get(873857280)),
        (165, StringTable.Get(873858922)),
        (137, StringTable.Get(873858693)),
        (166, StringTable.Get(873858898)),
        (167, StringTable.Get(873918310)),
        (170, StringTable.Get(873920879)),
        (171, StringTable.Get(873858906)),
        (245, StringTable.Get(873859053)),
        (172, StringTable.Get(873858882)),
        (60, StringTable.Get(873857327)),
    };

    /// <summary>
    /// Static field initializers run in textual order, so Entries is already built when this
    /// constructor runs; placing this field above Entries would make the constructor loop over null
    /// and fail during type initialization.
    /// </summary>
    private static readonly EncodingRegistry instance = new EncodingRegistry();

    /// <summary>
    /// Private, so the static field holds the only instance, and the conversion of the entries
    /// happens once, when the type is first initialized.
    /// </summary>
    private EncodingRegistry()
    {
        foreach ((int code, string name) in Entries)
        {
            // The code is formatted into text with a format string from StringTable, and that text
            // is parsed in base 8: digits 1, 0, 1 give 1×64 + 0×8 + 1 = 65, and 3, 4, 1 give 3×64
            // + 4×8 + 1 = 225. A digit 8 or 9 in the text would make Convert.ToInt32 throw
            // FormatException.
            int value = Convert.ToInt32(string.Format(StringTable.Get(873898711), code), 8);
            // The base table receives the converted value together with its name, so the first
            // entry is added as 65, not 101.
            Add(value, name);
        }
    }

    /// <summary>
    /// Every call returns the same object created during static initialization.
    /// </summary>
    public static EncodingRegistry GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// The name comes from StringTable and is the same on every call.
    /// </summary>
    public override string GetTableName()
    {
        return StringTable.Get(873870382);
    }
}
