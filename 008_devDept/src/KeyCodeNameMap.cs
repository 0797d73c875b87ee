/// <summary>
/// Builds one shared FontMap that pairs integer codes with display names read from ResourceStrings,
/// alongside a short table of code aliases. The private constructor walks the static Entries array
/// in order and passes each pair to Add. Instance returns the single map created during type
/// initialization, and GetTitle supplies the map's own title from resources.
/// </summary>
internal sealed class KeyCodeNameMap : FontMap
{
	/// <summary>
	/// Codes here cover 32 through 126 and 160 through 254, with 240 not listed. They are not in
	/// numeric order, and the constructor adds them exactly as listed. Each name is fetched from
	/// ResourceStrings once, while the type initializes.
	/// </summary>
	private static readonly (int, string)[] Entries = new (int, string)[]
	{
		(65, ResourceStrings.GetString(984684552)),
		(66, ResourceStrings.GetString(984684604)),
		(67, ResourceStrings.GetString(984684593)),
		(68, ResourceStrings.GetString(984680363)),
		(69, ResourceStrings.GetString(984684587)),
		(72, ResourceStrings.GetString(984684761)),
		(160, ResourceStrings.GetString(984684621)),
		(71, ResourceStrings.GetString(984684755)),
		(193, ResourceStrings.GetString(984684743)),
		(73, ResourceStrings.GetString(984684788)),
		(75, ResourceStrings.GetString(984684777)),
		(76, ResourceStrings.GetString(984684701)),
		(77, ResourceStrings.GetString(984684688)),
		(78, ResourceStrings.GetString(984684683)),
		(87, ResourceStrings.GetString(984680343)),
		(79, ResourceStrings.GetString(984684674)),
		(70, ResourceStrings.GetString(984684720)),
		(80, ResourceStrings.GetString(984684714)),
		(89, ResourceStrings.GetString(984684893)),
		(194, ResourceStrings.GetString(984684887)),
		(82, ResourceStrings.GetString(984684868)),
		(83, ResourceStrings.GetString(984684926)),
		(84, ResourceStrings.GetString(984684914)),
		(81, ResourceStrings.GetString(984684900)),
		(85, ResourceStrings.GetString(984684824)),
		(161, ResourceStrings.GetString(984684814)),
		(88, ResourceStrings.GetString(984684863)),
		(90, ResourceStrings.GetString(984684854)),
		(192, ResourceStrings.GetString(984684843)),
		(97, ResourceStrings.GetString(984685023)),
		(38, ResourceStrings.GetString(984691866)),
		(208, ResourceStrings.GetString(984685011)),
		(225, ResourceStrings.GetString(984684999)),
		(241, ResourceStrings.GetString(984685047)),
		(187, ResourceStrings.GetString(984680377)),
		(171, ResourceStrings.GetString(984685030)),
		(219, ResourceStrings.GetString(984684950)),
		(223, ResourceStrings.GetString(984684931)),
		(220, ResourceStrings.GetString(984684972)),
		(222, ResourceStrings.GetString(984685145)),
		(221, ResourceStrings.GetString(984685125)),
		(175, ResourceStrings.GetString(984685172)),
		(190, ResourceStrings.GetString(984685156)),
		(172, ResourceStrings.GetString(984685073)),
		(174, ResourceStrings.GetString(984685057)),
		(173, ResourceStrings.GetString(984685104)),
		(189, ResourceStrings.GetString(984685094)),
		(42, ResourceStrings.GetString(984685264)),
		(124, ResourceStrings.GetString(984692727)),
		(98, ResourceStrings.GetString(984685309)),
		(123, ResourceStrings.GetString(984692679)),
		(125, ResourceStrings.GetString(984692713)),
		(236, ResourceStrings.GetString(984685302)),
		(237, ResourceStrings.GetString(984685280)),
		(238, ResourceStrings.GetString(984685197)),
		(252, ResourceStrings.GetString(984685247)),
		(253, ResourceStrings.GetString(984685224)),
		(254, ResourceStrings.GetString(984685396)),
		(239, ResourceStrings.GetString(984685377)),
		(91, ResourceStrings.GetString(984692431)),
		(93, ResourceStrings.GetString(984692457)),
		(233, ResourceStrings.GetString(984685431)),
		(234, ResourceStrings.GetString(984685411)),
		(235, ResourceStrings.GetString(984685327)),
		(249, ResourceStrings.GetString(984685371)),
		(250, ResourceStrings.GetString(984685350)),
		(251, ResourceStrings.GetString(984685517)),
		(183, ResourceStrings.GetString(984680635)),
		(191, ResourceStrings.GetString(984685560)),
		(99, ResourceStrings.GetString(984685543)),
		(196, ResourceStrings.GetString(984685465)),
		(197, ResourceStrings.GetString(984685444)),
		(167, ResourceStrings.GetString(984685495)),
		(58, ResourceStrings.GetString(984693582)),
		(44, ResourceStrings.GetString(984693373)),
		(64, ResourceStrings.GetString(984685480)),
		(227, ResourceStrings.GetString(984685656)),
		(211, ResourceStrings.GetString(984685636)),
		(176, ResourceStrings.GetString(984681244)),
		(100, ResourceStrings.GetString(984685683)),
		(168, ResourceStrings.GetString(984685671)),
		(184, ResourceStrings.GetString(984681337)),
		(215, ResourceStrings.GetString(984685589)),
		(56, ResourceStrings.GetString(984692187)),
		(206, ResourceStrings.GetString(984685579)),
		(188, ResourceStrings.GetString(984680729)),
		(198, ResourceStrings.GetString(984685625)),
		(101, ResourceStrings.GetString(984685614)),
		(61, ResourceStrings.GetString(984692213)),
		(186, ResourceStrings.GetString(984685788)),
		(104, ResourceStrings.GetString(984685774)),
		(33, ResourceStrings.GetString(984691746)),
		(36, ResourceStrings.GetString(984685760)),
		(53, ResourceStrings.GetString(984692024)),
		(166, ResourceStrings.GetString(984680534)),
		(52, ResourceStrings.GetString(984691975)),
		(164, ResourceStrings.GetString(984693275)),
		(103, ResourceStrings.GetString(984685810)),
		(209, ResourceStrings.GetString(984685798)),
		(62, ResourceStrings.GetString(984692201)),
		(179, ResourceStrings.GetString(984680242)),
		(169, ResourceStrings.GetString(984685719)),
		(165, ResourceStrings.GetString(984680205)),
		(242, ResourceStrings.GetString(984680422)),
		(243, ResourceStrings.GetString(984685707)),
		(244, ResourceStrings.GetString(984685754)),
		(245, ResourceStrings.GetString(984685733)),
		(199, ResourceStrings.GetString(984685908)),
		(105, ResourceStrings.GetString(984685889)),
		(107, ResourceStrings.GetString(984685946)),
		(108, ResourceStrings.GetString(984685934)),
		(60, ResourceStrings.GetString(984692160)),
		(163, ResourceStrings.GetString(984680194)),
		(217, ResourceStrings.GetString(984685853)),
		(216, ResourceStrings.GetString(984681097)),
		(218, ResourceStrings.GetString(984685836)),
		(224, ResourceStrings.GetString(984684639)),
		(45, ResourceStrings.GetString(984681270)),
		(162, ResourceStrings.GetString(984685884)),
		(109, ResourceStrings.GetString(984681144)),
		(180, ResourceStrings.GetString(984681436)),
		(57, ResourceStrings.GetString(984692175)),
		(207, ResourceStrings.GetString(984685875)),
		(185, ResourceStrings.GetString(984680220)),
		(203, ResourceStrings.GetString(984685858)),
		(110, ResourceStrings.GetString(984686034)),
		(35, ResourceStrings.GetString(984691910)),
		(119, ResourceStrings.GetString(984686021)),
		(118, ResourceStrings.GetString(984686073)),
		(111, ResourceStrings.GetString(984686060)),
		(49, ResourceStrings.GetString(984692071)),
		(40, ResourceStrings.GetString(984691893)),
		(41, ResourceStrings.GetString(984691877)),
		(230, ResourceStrings.GetString(984686050)),
		(231, ResourceStrings.GetString(984685964)),
		(232, ResourceStrings.GetString(984686014)),
		(246, ResourceStrings.GetString(984685992)),
		(247, ResourceStrings.GetString(984686165)),
		(248, ResourceStrings.GetString(984686150)),
		(182, ResourceStrings.GetString(984680415)),
		(37, ResourceStrings.GetString(984691940)),
		(46, ResourceStrings.GetString(984693348)),
		(94, ResourceStrings.GetString(984686195)),
		(102, ResourceStrings.GetString(984686111)),
		(106, ResourceStrings.GetString(984686097)),
		(112, ResourceStrings.GetString(984680431)),
		(43, ResourceStrings.GetString(984692037)),
		(177, ResourceStrings.GetString(984681301)),
		(213, ResourceStrings.GetString(984680441)),
		(204, ResourceStrings.GetString(984686090)),
		(201, ResourceStrings.GetString(984686135)),
		(181, ResourceStrings.GetString(984686114)),
		(121, ResourceStrings.GetString(984686287)),
		(63, ResourceStrings.GetString(984692127)),
		(214, ResourceStrings.GetString(984680331)),
		(96, ResourceStrings.GetString(984686273)),
		(205, ResourceStrings.GetString(984686321)),
		(202, ResourceStrings.GetString(984686306)),
		(226, ResourceStrings.GetString(984686217)),
		(210, ResourceStrings.GetString(984686266)),
		(114, ResourceStrings.GetString(984686246)),
		(178, ResourceStrings.GetString(984686424)),
		(59, ResourceStrings.GetString(984693570)),
		(55, ResourceStrings.GetString(984692007)),
		(115, ResourceStrings.GetString(984686415)),
		(86, ResourceStrings.GetString(984686403)),
		(126, ResourceStrings.GetString(984686454)),
		(54, ResourceStrings.GetString(984692013)),
		(47, ResourceStrings.GetString(984692094)),
		(32, ResourceStrings.GetString(984693090)),
		(170, ResourceStrings.GetString(984686436)),
		(39, ResourceStrings.GetString(984686360)),
		(229, ResourceStrings.GetString(984680393)),
		(116, ResourceStrings.GetString(984686345)),
		(92, ResourceStrings.GetString(984686339)),
		(113, ResourceStrings.GetString(984686387)),
		(74, ResourceStrings.GetString(984686375)),
		(51, ResourceStrings.GetString(984691987)),
		(228, ResourceStrings.GetString(984686554)),
		(212, ResourceStrings.GetString(984686534)),
		(50, ResourceStrings.GetString(984691993)),
		(95, ResourceStrings.GetString(984692356)),
		(200, ResourceStrings.GetString(984686573)),
		(34, ResourceStrings.GetString(984686561)),
		(117, ResourceStrings.GetString(984686481)),
		(195, ResourceStrings.GetString(984686471)),
		(120, ResourceStrings.GetString(984686513)),
		(48, ResourceStrings.GetString(984692082)),
		(122, ResourceStrings.GetString(984686504))
	};

	/// <summary>
	/// Its one pair links 913 to 65, a code that Entries does list.
	/// </summary>
	private static readonly (int, int)[] Aliases = new (int, int)[]
	{
		(913, 65)
	};

	/// <summary>
	/// Static field initializers run in textual order, so this must stay below Entries. If it were
	/// placed above, the constructor would loop over a null array and type initialization would
	/// fail.
	/// </summary>
	private static readonly KeyCodeNameMap instance = new KeyCodeNameMap();

	/// <summary>
	/// Being private means Instance is the only way to reach a map, so every caller shares the same
	/// rows.
	/// </summary>
	private KeyCodeNameMap()
	{
		// Rows are added in array order. If a code were listed twice, how Add resolves it
		// would decide which name wins.
		foreach ((int, string) entry in Entries)
		{
			int code = entry.Item1;
			string name = entry.Item2;
			this.Add(code, name);
		}
	}

	public static KeyCodeNameMap Instance()
	{
		// Returns the same object on every call; its table was built during type initialization,
		// before the first call could return.
		return instance;
	}

	public override string GetTitle()
	{
		// The title comes from ResourceStrings, not from any row in the table.
		return ResourceStrings.GetString(984682589);
	}
}
