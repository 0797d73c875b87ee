/*
 * Builds one shared lookup from integer character codes to strings and hands it out through
 * GetInstance. The pairs sit in a static array. The private constructor walks that array once and
 * passes each pair to Add, which is inherited from CodeTableBase, so the filled table is what the
 * base class serves to its callers. The only instance is created by a static field initializer
 * during type initialization, and every GetInstance call returns that same object. GetTableName
 * overrides the base class to supply this table's name string.
 */
using System.Windows.Forms;


internal sealed class CharCodeNameTable : CodeTableBase
{
	/// <summary>
	/// Code and string pairs in ascending code order: every code from 32 through 126, then 161
	/// through 254 with no pair for 240, which gives 188 pairs in all. Each code appears once. Each
	/// string comes from StringTable.lha called with that pair's own integer argument, so changing
	/// one entry means editing its pair directly. This field must stay above Instance, because
	/// static initializers run in textual order and the constructor that Instance triggers reads
	/// this array.
	/// </summary>
	private static readonly (int, string)[] Entries =
	{
		(32, StringTable.lha(873862431)), (33, StringTable.lha(873868347)), (34, StringTable.lha(873868320)), (35, StringTable.lha(873868329))
		, (36, StringTable.lha(873868308)), (37, StringTable.lha(873868317)), (38, StringTable.lha(873868298)), (39, StringTable.lha(873868403))
		, (40, StringTable.lha(873868414)), (41, StringTable.lha(873868389)), (42, StringTable.lha(873868368)), (43, StringTable.lha(873868382))
		, (44, StringTable.lha(873868356)), (45, StringTable.lha(873868466)), (46, StringTable.lha(873868472)), (47, StringTable.lha(873868454))
		, (48, StringTable.lha(873868460)), (49, StringTable.lha(873868443)), (50, StringTable.lha(873868417)), (51, StringTable.lha(873868431))
		, (52, StringTable.lha(873868533)), (53, StringTable.lha(873868515)), (54, StringTable.lha(873868521)), (55, StringTable.lha(873868503))
		, (56, StringTable.lha(873868509)), (57, StringTable.lha(873868491)), (58, StringTable.lha(873868593)), (59, StringTable.lha(873868607))
		, (60, StringTable.lha(873868581)), (61, StringTable.lha(873868563)), (62, StringTable.lha(873868568)), (63, StringTable.lha(873868545))
		, (64, StringTable.lha(873868558)), (65, StringTable.lha(873868663)), (66, StringTable.lha(873868669)), (67, StringTable.lha(873868651))
		, (68, StringTable.lha(873868625)), (69, StringTable.lha(873868639)), (70, StringTable.lha(873868613)), (71, StringTable.lha(873868723))
		, (72, StringTable.lha(873868729)), (73, StringTable.lha(873868711)), (74, StringTable.lha(873868717)), (75, StringTable.lha(873868699))
		, (76, StringTable.lha(873868673)), (77, StringTable.lha(873868687)), (78, StringTable.lha(873868789)), (79, StringTable.lha(873868771))
		, (80, StringTable.lha(873868777)), (81, StringTable.lha(873868759)), (82, StringTable.lha(873868765)), (83, StringTable.lha(873868747))
		, (84, StringTable.lha(873865777)), (85, StringTable.lha(873865791)), (86, StringTable.lha(873865765)), (87, StringTable.lha(873865747))
		, (88, StringTable.lha(873865753)), (89, StringTable.lha(873865735)), (90, StringTable.lha(873865741)), (91, StringTable.lha(873865851))
		, (92, StringTable.lha(873865825)), (93, StringTable.lha(873865839)), (94, StringTable.lha(873865813)), (95, StringTable.lha(873865795))
		, (96, StringTable.lha(873865801)), (97, StringTable.lha(873865911)), (98, StringTable.lha(873865917)), (99, StringTable.lha(873865899))
		, (100, StringTable.lha(873865873)), (101, StringTable.lha(873865887)), (102, StringTable.lha(873865861)), (103, StringTable.lha(873865971))
		, (104, StringTable.lha(873865977)), (105, StringTable.lha(873865959)), (106, StringTable.lha(873865965)), (107, StringTable.lha(873865947))
		, (108, StringTable.lha(873865921)), (109, StringTable.lha(873865935)), (110, StringTable.lha(873866037)), (111, StringTable.lha(873866019))
		, (112, StringTable.lha(873866025)), (113, StringTable.lha(873866004)), (114, StringTable.lha(873865986)), (115, StringTable.lha(873865993))
		, (116, StringTable.lha(873866103)), (117, StringTable.lha(873866109)), (118, StringTable.lha(873866091)), (119, StringTable.lha(873866065))
		, (120, StringTable.lha(873866079)), (121, StringTable.lha(873866053)), (122, StringTable.lha(873866163)), (123, StringTable.lha(873866169))
		, (124, StringTable.lha(873866151)), (125, StringTable.lha(873866157)), (126, StringTable.lha(873866139)), (161, StringTable.lha(873866118))
		, (162, StringTable.lha(873866125)), (163, StringTable.lha(873866232)), (164, StringTable.lha(873866215)), (165, StringTable.lha(873866194))
		, (166, StringTable.lha(873866201)), (167, StringTable.lha(873866180)), (168, StringTable.lha(873865267)), (169, StringTable.lha(873865278))
		, (170, StringTable.lha(873865253)), (171, StringTable.lha(873865232)), (172, StringTable.lha(873865247)), (173, StringTable.lha(873865226))
		, (174, StringTable.lha(873865329)), (175, StringTable.lha(873865340)), (176, StringTable.lha(873865323)), (177, StringTable.lha(873865302))
		, (178, StringTable.lha(873865309)), (179, StringTable.lha(873865288)), (180, StringTable.lha(873865399)), (181, StringTable.lha(873865378))
		, (182, StringTable.lha(873865385)), (183, StringTable.lha(873865364)), (184, StringTable.lha(873865347)), (185, StringTable.lha(873865358))
		, (186, StringTable.lha(873865461)), (187, StringTable.lha(873865440)), (188, StringTable.lha(873865455)), (189, StringTable.lha(873865434))
		, (190, StringTable.lha(873865409)), (191, StringTable.lha(873865420)), (192, StringTable.lha(873865531)), (193, StringTable.lha(873865510))
		, (194, StringTable.lha(873865517)), (195, StringTable.lha(873865496)), (196, StringTable.lha(873865479)), (197, StringTable.lha(873865586))
		, (198, StringTable.lha(873865593)), (199, StringTable.lha(873865572)), (200, StringTable.lha(873865555)), (201, StringTable.lha(873865566))
		, (202, StringTable.lha(873865541)), (203, StringTable.lha(873865648)), (204, StringTable.lha(873865663)), (205, StringTable.lha(873865642))
		, (206, StringTable.lha(873865617)), (207, StringTable.lha(873865628)), (208, StringTable.lha(873865611)), (209, StringTable.lha(873865718))
		, (210, StringTable.lha(873865725)), (211, StringTable.lha(873865704)), (212, StringTable.lha(873865687)), (213, StringTable.lha(873865666))
		, (214, StringTable.lha(873865673)), (215, StringTable.lha(873866804)), (216, StringTable.lha(873866787)), (217, StringTable.lha(873866798))
		, (218, StringTable.lha(873866773)), (219, StringTable.lha(873866752)), (220, StringTable.lha(873866767)), (221, StringTable.lha(873866874))
		, (222, StringTable.lha(873866849)), (223, StringTable.lha(873866860)), (224, StringTable.lha(873866843)), (225, StringTable.lha(873866822))
		, (226, StringTable.lha(873866829)), (227, StringTable.lha(873866936)), (228, StringTable.lha(873866919)), (229, StringTable.lha(873866898))
		, (230, StringTable.lha(873866905)), (231, StringTable.lha(873866884)), (232, StringTable.lha(873866995)), (233, StringTable.lha(873867006))
		, (234, StringTable.lha(873866981)), (235, StringTable.lha(873866960)), (236, StringTable.lha(873866975)), (237, StringTable.lha(873866954))
		, (238, StringTable.lha(873867057)), (239, StringTable.lha(873867068)), (241, StringTable.lha(873867051)), (242, StringTable.lha(873867030))
		, (243, StringTable.lha(873867037)), (244, StringTable.lha(873867016)), (245, StringTable.lha(873867127)), (246, StringTable.lha(873867106))
		, (247, StringTable.lha(873867113)), (248, StringTable.lha(873867092)), (249, StringTable.lha(873867075)), (250, StringTable.lha(873867086))
		, (251, StringTable.lha(873867189)), (252, StringTable.lha(873867168)), (253, StringTable.lha(873867183)), (254, StringTable.lha(873867162))
	};

	/// <summary>
	/// Every call returns the same object, created once during type initialization, so all callers
	/// share one table and nothing here builds a copy.
	/// </summary>
	public static CharCodeNameTable GetInstance()
	{
		return Instance;
	}

	/// <summary>
	/// Private so that the Instance initializer is the only place an object is made. It fills the
	/// table from Entries in array order, with one Add call per pair.
	/// </summary>
	private CharCodeNameTable()
	{
		// Entries must already be assigned when this runs. If Instance were declared above
		// Entries, this loop would meet a null array and type initialization would fail.
		foreach (var item in Entries)
		{
			// Item1 is the code key, for example 65 in the pair (65, StringTable.lha(873868663)),
			// and Item2 is the string stored for it.
			int num = item.Item1;
			string s = item.Item2;
			Add(num, s);
		}
	}

	/// <summary>
	/// Must stay below Entries, since static field initializers run top to bottom and the
	/// constructor called here reads Entries.
	/// </summary>
	private static readonly CharCodeNameTable Instance = new CharCodeNameTable();

	/// <summary>
	/// Names this table for CodeTableBase. It calls StringTable.lha on every invocation rather than
	/// keeping the result in a field.
	/// </summary>
	public override string GetTableName()
	{
		return StringTable.lha(873867137);
	}
}
