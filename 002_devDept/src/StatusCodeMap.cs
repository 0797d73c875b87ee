/*
 * Builds one shared table of text names for numeric codes, and a node type that resolves a chain
 * of id references in stages. StatusCodeMap fills its table once, in its private constructor:
 * first from a fixed list of code/text pairs, then by giving one default text to every id from 41
 * to 255 still missing from IdToName. Callers reach that table only through GetInstance.
 * ChainResolver reads a primary id and a list of member ids out of its Body on one Resolve call,
 * and looks them up in the shared Registry on a later one. Each Resolve call moves the node
 * forward by at most one stage, and IsActive turns true only once the lookups have succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the single instance of the table; the private constructor and the static field keep any
/// other instance from being created.
/// </summary>
internal sealed class StatusCodeMap : NameTableBase {
    /// <summary>
    /// Runs once, from the static initializer, so every Add below happens before GetInstance can
    /// return the table.
    /// </summary>
    private StatusCodeMap() {
        int a;
        foreach (var it in entries)
        {
            // Codes in the list are not used as keys directly; each one passes through
            // CodeLookup.ToKey first, and that result is what Add stores.
            var d = CodeLookup.ToKey(it.Item1);
            Add(d, it.Item2);
        }
        // The fill loop checks the raw loop number against IdToName, with no ToKey step, so it
        // only fills gaps that the list above left open in the range 41 through 255 inclusive.
        for (a = 41; a <= 255; a++) {
            if (!IdToName.ContainsKey(a)) {
                // The default text uses the same table entry as the pair for code 225 in the list,
                // so that code and every filled gap show the same name.
                Add(a, StringTable.Get(-908914560));
            }
        }
    }

    /// <summary>
    /// The pairs are in no particular order, and a few texts appear more than once: codes 40 and
    /// 240 share one entry, and so do 55 and 255.
    /// </summary>
    private static readonly (int, string)[] entries = new[]
    {
        (101, StringTable.Get(-908914172)),
        (306, StringTable.Get(-908913103)),
        (301, StringTable.Get(-908913328)),
        (302, StringTable.Get(-908913339)),
        (304, StringTable.Get(-908913225)),
        (300, StringTable.Get(-908913241)),
        (305, StringTable.Get(-908913260)),
        (303, StringTable.Get(-908913272)),
        (102, StringTable.Get(-908915465)),
        (103, StringTable.Get(-908915615)),
        (307, StringTable.Get(-908913155)),
        (104, StringTable.Get(-908978099)),
        (105, StringTable.Get(-908914052)),
        (311, StringTable.Get(-908913172)),
        (312, StringTable.Get(-908913183)),
        (313, StringTable.Get(-908913197)),
        (310, StringTable.Get(-908913213)),
        (320, StringTable.Get(-908912920)),
        (200, StringTable.Get(-908893710)),
        (106, StringTable.Get(-908978041)),
        (107, StringTable.Get(-908914060)),
        (110, StringTable.Get(-908957961)),
        (111, StringTable.Get(-908914068)),
        (315, StringTable.Get(-908913616)),
        (316, StringTable.Get(-908913627)),
        (317, StringTable.Get(-908913641)),
        (314, StringTable.Get(-908913657)),
        (112, StringTable.Get(-908914076)),
        (113, StringTable.Get(-908914084)),
        (114, StringTable.Get(-908915473)),
        (115, StringTable.Get(-908958074)),
        (116, StringTable.Get(-908950506)),
        (321, StringTable.Get(-908913548)),
        (117, StringTable.Get(-908914092)),
        (214, StringTable.Get(-908913026)),
        (323, StringTable.Get(-908913559)),
        (324, StringTable.Get(-908913570)),
        (326, StringTable.Get(-908913592)),
        (322, StringTable.Get(-908913480)),
        (330, StringTable.Get(-908913143)),
        (325, StringTable.Get(-908913491)),
        (120, StringTable.Get(-908908889)),
        (121, StringTable.Get(-908914100)),
        (122, StringTable.Get(-908914108)),
        (123, StringTable.Get(-908913988)),
        (212, StringTable.Get(-908913502)),
        (124, StringTable.Get(-908977998)),
        (336, StringTable.Get(-908912942)),
        (125, StringTable.Get(-908913996)),
        (332, StringTable.Get(-908913513)),
        (333, StringTable.Get(-908913532)),
        (334, StringTable.Get(-908913418)),
        (331, StringTable.Get(-908913434)),
        (126, StringTable.Get(-908914004)),
        (127, StringTable.Get(-908915564)),
        (130, StringTable.Get(-908919118)),
        (131, StringTable.Get(-908978014)),
        (335, StringTable.Get(-908913445)),
        (237, StringTable.Get(-908913464)),
        (132, StringTable.Get(-908914012)),
        (216, StringTable.Get(-908891336)),
        (141, StringTable.Get(-908914380)),
        (341, StringTable.Get(-908891347)),
        (342, StringTable.Get(-908891358)),
        (264, StringTable.Get(-908912794)),
        (344, StringTable.Get(-908891380)),
        (346, StringTable.Get(-908913054)),
        (340, StringTable.Get(-908891268)),
        (46, StringTable.Get(-908913895)),
        (345, StringTable.Get(-908891279)),
        (136, StringTable.Get(-908913943)),
        (176, StringTable.Get(-908914265)),
        (52, StringTable.Get(-908913829)),
        (100, StringTable.Get(-908914157)),
        (343, StringTable.Get(-908891291)),
        (142, StringTable.Get(-908914388)),
        (134, StringTable.Get(-908914034)),
        (174, StringTable.Get(-908914244)),
        (173, StringTable.Get(-908914356)),
        (175, StringTable.Get(-908914250)),
        (133, StringTable.Get(-908914020)),
        (135, StringTable.Get(-908913922)),
        (246, StringTable.Get(-908913349)),
        (225, StringTable.Get(-908914560)),
        (143, StringTable.Get(-908924173)),
        (347, StringTable.Get(-908891302)),
        (270, StringTable.Get(-908912646)),
        (242, StringTable.Get(-908914303)),
        (210, StringTable.Get(-908912806)),
        (72, StringTable.Get(-908917427)),
        (54, StringTable.Get(-908917182)),
        (251, StringTable.Get(-908913312)),
        (244, StringTable.Get(-908914240)),
        (144, StringTable.Get(-908933860)),
        (206, StringTable.Get(-908914618)),
        (207, StringTable.Get(-908914501)),
        (260, StringTable.Get(-908913365)),
        (250, StringTable.Get(-908912752)),
        (367, StringTable.Get(-908912954)),
        (44, StringTable.Get(-908913866)),
        (145, StringTable.Get(-908914396)),
        (351, StringTable.Get(-908891319)),
        (352, StringTable.Get(-908891202)),
        (353, StringTable.Get(-908891224)),
        (350, StringTable.Get(-908891240)),
        (70, StringTable.Get(-908913704)),
        (205, StringTable.Get(-908912858)),
        (227, StringTable.Get(-908913092)),
        (226, StringTable.Get(-908914607)),
        (75, StringTable.Get(-908914118)),
        (360, StringTable.Get(-908970856)),
        (41, StringTable.Get(-908911391)),
        (241, StringTable.Get(-908914288)),
        (146, StringTable.Get(-908923125)),
        (65, StringTable.Get(-908913665)),
        (203, StringTable.Get(-908914211)),
        (64, StringTable.Get(-908913788)),
        (147, StringTable.Get(-908942919)),
        (337, StringTable.Get(-908912987)),
        (140, StringTable.Get(-908912782)),
        (76, StringTable.Get(-908914130)),
        (253, StringTable.Get(-908914676)),
        (273, StringTable.Get(-908912839)),
        (213, StringTable.Get(-908914568)),
        (233, StringTable.Get(-908914588)),
        (150, StringTable.Get(-908914404)),
        (55, StringTable.Get(-908917066)),
        (151, StringTable.Get(-908980154)),
        (355, StringTable.Get(-908891251)),
        (356, StringTable.Get(-908891262)),
        (357, StringTable.Get(-908891156)),
        (354, StringTable.Get(-908891172)),
        (152, StringTable.Get(-908914412)),
        (153, StringTable.Get(-908914420)),
        (154, StringTable.Get(-908904339)),
        (74, StringTable.Get(-908913721)),
        (254, StringTable.Get(-908913002)),
        (155, StringTable.Get(-908914428)),
        (257, StringTable.Get(-908912705)),
        (265, StringTable.Get(-908913017)),
        (327, StringTable.Get(-908913295)),
        (156, StringTable.Get(-908914308)),
        (71, StringTable.Get(-908913716)),
        (361, StringTable.Get(-908891183)),
        (43, StringTable.Get(-908911419)),
        (157, StringTable.Get(-908924181)),
        (363, StringTable.Get(-908891194)),
        (364, StringTable.Get(-908891589)),
        (366, StringTable.Get(-908891611)),
        (234, StringTable.Get(-908912980)),
        (362, StringTable.Get(-908891627)),
        (61, StringTable.Get(-908913756)),
        (275, StringTable.Get(-908912589)),
        (274, StringTable.Get(-908912190)),
        (271, StringTable.Get(-908912385)),
        (252, StringTable.Get(-908913110)),
        (272, StringTable.Get(-908913033)),
        (370, StringTable.Get(-908912961)),
        (365, StringTable.Get(-908891638)),
        (160, StringTable.Get(-908914316)),
        (266, StringTable.Get(-908914544)),
        (50, StringTable.Get(-908913798)),
        (51, StringTable.Get(-908913814)),
        (45, StringTable.Get(-908913877)),
        (56, StringTable.Get(-908917077)),
        (267, StringTable.Get(-908914517)),
        (211, StringTable.Get(-908912875)),
        (53, StringTable.Get(-908913846)),
        (261, StringTable.Get(-908912926)),
        (161, StringTable.Get(-908914324)),
        (77, StringTable.Get(-908914148)),
        (277, StringTable.Get(-908912889)),
        (42, StringTable.Get(-908911402)),
        (204, StringTable.Get(-908914462)),
        (223, StringTable.Get(-908914655)),
        (224, StringTable.Get(-908914483)),
        (221, StringTable.Get(-908913980)),
        (222, StringTable.Get(-908913911)),
        (202, StringTable.Get(-908914443)),
        (47, StringTable.Get(-908914633)),
        (162, StringTable.Get(-908904331)),
        (256, StringTable.Get(-908913396)),
        (163, StringTable.Get(-908924189)),
        (232, StringTable.Get(-908891521)),
        (247, StringTable.Get(-908914222)),
        (73, StringTable.Get(-908917439)),
        (67, StringTable.Get(-908913692)),
        (66, StringTable.Get(-908913678)),
        (57, StringTable.Get(-908913731)),
        (40, StringTable.Get(-908916831)),
        (243, StringTable.Get(-908914188)),
        (164, StringTable.Get(-908914332)),
        (376, StringTable.Get(-908913384)),
        (63, StringTable.Get(-908913776)),
        (276, StringTable.Get(-908912607)),
        (263, StringTable.Get(-908912421)),
        (230, StringTable.Get(-908912821)),
        (231, StringTable.Get(-908912904)),
        (62, StringTable.Get(-908913762)),
        (262, StringTable.Get(-908912407)),
        (165, StringTable.Get(-908969067)),
        (372, StringTable.Get(-908891540)),
        (373, StringTable.Get(-908891551)),
        (374, StringTable.Get(-908891565)),
        (371, StringTable.Get(-908891581)),
        (137, StringTable.Get(-908913957)),
        (166, StringTable.Get(-908924197)),
        (167, StringTable.Get(-908904347)),
        (170, StringTable.Get(-908867091)),
        (171, StringTable.Get(-908914340)),
        (375, StringTable.Get(-908891472)),
        (377, StringTable.Get(-908891483)),
        (245, StringTable.Get(-908914197)),
        (172, StringTable.Get(-908914348)),
        (236, StringTable.Get(-908891499)),
        (60, StringTable.Get(-908913743)),
        (240, StringTable.Get(-908916831)),
        (255, StringTable.Get(-908917066)),
    };

    /// <summary>
    /// Static initializers run in the order they appear, so entries is already built when this
    /// constructor runs. Moving this field above entries would make the foreach in the constructor
    /// read a null array and throw.
    /// </summary>
    private static readonly StatusCodeMap instance = new StatusCodeMap();

    /// <summary>
    /// Always returns the same object, built during type initialization.
    /// </summary>
    public static StatusCodeMap GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Returns a fixed label from StringTable for this table as a whole; it does not depend on the
    /// table's contents.
    /// </summary>
    public override string Describe() {
        return StringTable.Get(-908887564);
    }
}

/// <summary>
/// Keeps the ids it reads from Body until a later Resolve call swaps them for the nodes found in
/// Registry.
/// </summary>
internal sealed class ChainResolver : CachedNode {
    /// <summary>
    /// Stays -1 when the first field of Body does not parse as an integer.
    /// </summary>
    private int primaryId;
    /// <summary>
    /// Null until the Unparsed stage runs. After that it holds one slot per field between the
    /// delimiters, with -1 for any field that did not parse, so positions line up with members.
    /// </summary>
    private List<int> memberIds;
    internal CachedNode primaryNode;
    /// <summary>
    /// Rebuilt from scratch on every Parsed-stage call. It can hold null slots for ids that were
    /// not found or did not resolve to a ParsedEntry.
    /// </summary>
    private List<ParsedEntry> members;
    /// <summary>
    /// Calls Resolve at once, so a node that starts out Unparsed already has its ids extracted when
    /// construction returns.
    /// </summary>
    internal ChainResolver(int id, string name, string body, Hashtable registry) : base(id, name, body, registry) {
        primaryId = -1;
        memberIds = null;
        Resolve();
    }
    /// <summary>
    /// Each call runs only the branch for the current Kind. Getting from Unparsed to Resolved
    /// therefore takes at least two calls, and an unsatisfied Parsed stage waits for another call
    /// to retry.
    /// </summary>
    internal override void Resolve() {
        int a;
        int b;
        int c;
        string d;
        int e;
        int f;
        int g;
        // Cleared on every call, so only a branch that sets it again leaves the node active.
        IsActive = false;
        ParseState2 state = Kind;
        if (state == ParseState2.Unparsed) {
            d = Body;
            string field = string.Empty;
            // Takes the first field of the body into field and leaves the rest in d, which the
            // member parsing below then uses.
            ArgumentText.SplitFirstField(ref d, ref field);
            field = field.Trim();
            // Drops one leading character before parsing. A field such as " X7 " trims to "X7",
            // becomes "7" and parses to 7. An empty field would make Remove throw.
            field = field.Remove(0, 1);
            if (int.TryParse(field, out a)) {
                primaryId = a;
            } else {
                primaryId = -1;
            }
            // These two positions mark the open and close delimiters around the member list in the
            // remaining text.
            e = d.IndexOf(StringTable.Get(-908939393));
            var num = d.IndexOf(StringTable.Get(-908939401));
            memberIds = new List<int>();
            // Takes only the characters strictly between the delimiters. For example, e = 3 and
            // num = 10 gives Substring(4, 6), which is characters 4 through 9. A missing close
            // delimiter gives num = -1 and a negative length, and Substring throws.
            var text = d.Substring(e + 1, (num - e) - 1);
            string item = string.Empty;
            // The loop ends only when SplitFirstField has used up all of text. Each pass handles
            // one member field the same way the primary field was handled.
            while (text.Length > 0) {
                ArgumentText.SplitFirstField(ref text, ref item);
                item = item.Trim();
                item = item.Remove(0, 1);
                if (int.TryParse(item, out b)) {
                    f = b;
                } else {
                    // Stores -1 instead of skipping the field, so a bad member still takes up its
                    // slot.
                    f = -1;
                }
                memberIds.Add(f);
            }
            IsActive = false;
            // Only the Kind changes here; no lookup is made in this call.
            Kind = ParseState2.Parsed;
        } else if (state == ParseState2.Parsed) {
            // A primaryId of -1 is passed to FindById just like any other id.
            primaryNode = FindById(primaryId, Registry);
            members = new List<ParsedEntry>();
            for (c = 0; c < memberIds.Count; c++) {
                g = memberIds[c];
                // The as cast turns a found node of another type into null, and that null is still
                // added, so members.Count always equals memberIds.Count.
                var entry = FindById(g, Registry) as ParsedEntry;
                members.Add(entry);
            }
            // The count includes null slots, so this only needs the primary node to be found and
            // at least one member id to have been listed. If the test fails, Kind stays Parsed and
            // IsActive stays false.
            if (primaryNode != null && members.Count > 0) {
                IsActive = true;
                Kind = ParseState2.Resolved;
            }
        } else if (state == ParseState2.Resolved) {
            // A resolved node does no more lookups; it only sets the flag again after the reset at
            // the top.
            IsActive = true;
        }
    }
}
