/*
 * Builds a lookup table that maps the integer returned by each token's GetToken() to a TableEntry
 * pairing that token with a CacheSlot. The CacheSlot values live in static fields of SlotRegistry
 * and are created lazily with ??=, so the first build creates them and every later build reuses
 * whatever those fields already hold. BuildEntryTable reads from the TokenTable passed in and from
 * SlotRegistry. It writes to SlotRegistry only where a field is still null, and it returns a new
 * dictionary on each call.
 */
using System.Collections.Generic;

internal sealed partial class CacheSlots
{
	/// <summary>
	/// Each of the 205 statements below follows one pattern: compute the key from a token, fetch or
	/// create the slot, wrap both in a TableEntry, and Add. Within one statement C# evaluates left
	/// to right. The key is computed first, then the token is read again for the entry, then the
	/// slot expression runs, and only after all arguments are ready does Add execute. No rule in
	/// this code relates the token, slot and handler numbers on a line to each other. The pairing
	/// is set solely by which names share a line.
	/// </summary>
	private static Dictionary<int, TableEntry> BuildEntryTable(TokenTable tokens)
	{
		// The initial capacity of 256 exceeds the 205 entries added below, so the dictionary
		// should not need to grow during the build. The library may round the requested size up
		// internally, which only adds spare room. Up to 51 more statements can be added before the
		// requested capacity is passed, and passing it only costs a resize, not correctness.
		var table = new Dictionary<int, TableEntry>(256);
		// Worked example: on the first call Slot077 is null, so the right side of ??= runs. A
		// CacheSlot is constructed with Handler001 and stored into Slot077, and that stored value
		// is what the entry receives. On any later call Slot077 is already non-null, so the right
		// side is skipped entirely and Handler001 is not evaluated. The new TableEntry then
		// receives whatever Slot077 already holds. The key is whatever int Token103.GetToken()
		// returns at this moment.
		table.Add(tokens.Token103.GetToken(), new TableEntry(tokens.Token103, SlotRegistry.Slot077 ??= new CacheSlot(Handler001)));
		// Dictionary.Add throws ArgumentException when the key is already present. Suppose
		// Token056.GetToken() returned the same int as Token103's. This line would throw, but only
		// after its arguments were evaluated, so Slot033 would already be assigned. The local
		// table, holding one entry, is lost as the exception leaves the method. Every token here
		// must therefore yield a distinct int for the build to finish.
		table.Add(tokens.Token056.GetToken(), new TableEntry(tokens.Token056, SlotRegistry.Slot033 ??= new CacheSlot(Handler051)));
		table.Add(tokens.Token163.GetToken(), new TableEntry(tokens.Token163, SlotRegistry.Slot032 ??= new CacheSlot(Handler069)));
		table.Add(tokens.Token125.GetToken(), new TableEntry(tokens.Token125, SlotRegistry.Slot018 ??= new CacheSlot(Handler064)));
		table.Add(tokens.Token170.GetToken(), new TableEntry(tokens.Token170, SlotRegistry.Slot015 ??= new CacheSlot(Handler014)));
		table.Add(tokens.Token049.GetToken(), new TableEntry(tokens.Token049, SlotRegistry.Slot099 ??= new CacheSlot(Handler075)));
		table.Add(tokens.Token099.GetToken(), new TableEntry(tokens.Token099, SlotRegistry.Slot014 ??= new CacheSlot(Handler047)));
		table.Add(tokens.Token167.GetToken(), new TableEntry(tokens.Token167, SlotRegistry.Slot193 ??= new CacheSlot(Handler234)));
		table.Add(tokens.Token047.GetToken(), new TableEntry(tokens.Token047, SlotRegistry.Slot141 ??= new CacheSlot(Handler348)));
		table.Add(tokens.Token063.GetToken(), new TableEntry(tokens.Token063, SlotRegistry.Slot072 ??= new CacheSlot(Handler351)));
		table.Add(tokens.Token158.GetToken(), new TableEntry(tokens.Token158, SlotRegistry.Slot157 ??= new CacheSlot(Handler137)));
		// If Slot075 already holds a slot before this runs, ??= leaves it there and Handler125 is
		// never wrapped. The entry for Token118 then carries that earlier slot. The handler named
		// on a line therefore matters only when the registry field is still null.
		table.Add(tokens.Token118.GetToken(), new TableEntry(tokens.Token118, SlotRegistry.Slot075 ??= new CacheSlot(Handler125)));
		table.Add(tokens.Token051.GetToken(), new TableEntry(tokens.Token051, SlotRegistry.Slot123 ??= new CacheSlot(Handler291)));
		table.Add(tokens.Token108.GetToken(), new TableEntry(tokens.Token108, SlotRegistry.Slot180 ??= new CacheSlot(Handler068)));
		table.Add(tokens.Token115.GetToken(), new TableEntry(tokens.Token115, SlotRegistry.Slot020 ??= new CacheSlot(Handler203)));
		table.Add(tokens.Token112.GetToken(), new TableEntry(tokens.Token112, SlotRegistry.Slot187 ??= new CacheSlot(Handler342)));
		table.Add(tokens.Token101.GetToken(), new TableEntry(tokens.Token101, SlotRegistry.Slot073 ??= new CacheSlot(Handler107)));
		table.Add(tokens.Token065.GetToken(), new TableEntry(tokens.Token065, SlotRegistry.Slot002 ??= new CacheSlot(Handler260)));
		table.Add(tokens.Token164.GetToken(), new TableEntry(tokens.Token164, SlotRegistry.Slot161 ??= new CacheSlot(Handler032)));
		table.Add(tokens.Token029.GetToken(), new TableEntry(tokens.Token029, SlotRegistry.Slot052 ??= new CacheSlot(Handler185)));
		table.Add(tokens.Token054.GetToken(), new TableEntry(tokens.Token054, SlotRegistry.Slot139 ??= new CacheSlot(Handler308)));
		// If tokens is null, the very first statement fails with NullReferenceException and
		// nothing is assigned. If GetToken() on Token081 throws, the exception escapes before the
		// slot expression runs. Slot168 then stays as it was, while the slots from all earlier
		// statements have already been filled.
		table.Add(tokens.Token081.GetToken(), new TableEntry(tokens.Token081, SlotRegistry.Slot168 ??= new CacheSlot(Handler184)));
		table.Add(tokens.Token061.GetToken(), new TableEntry(tokens.Token061, SlotRegistry.Slot153 ??= new CacheSlot(Handler100)));
		table.Add(tokens.Token197.GetToken(), new TableEntry(tokens.Token197, SlotRegistry.Slot001 ??= new CacheSlot(Handler255)));
		table.Add(tokens.Token077.GetToken(), new TableEntry(tokens.Token077, SlotRegistry.Slot188 ??= new CacheSlot(Handler156)));
		table.Add(tokens.Token033.GetToken(), new TableEntry(tokens.Token033, SlotRegistry.Slot021 ??= new CacheSlot(Handler280)));
		table.Add(tokens.Token048.GetToken(), new TableEntry(tokens.Token048, SlotRegistry.Slot076 ??= new CacheSlot(Handler145)));
		table.Add(tokens.Token143.GetToken(), new TableEntry(tokens.Token143, SlotRegistry.Slot096 ??= new CacheSlot(Handler254)));
		table.Add(tokens.Token161.GetToken(), new TableEntry(tokens.Token161, SlotRegistry.Slot043 ??= new CacheSlot(Handler066)));
		table.Add(tokens.Token004.GetToken(), new TableEntry(tokens.Token004, SlotRegistry.Slot031 ??= new CacheSlot(Handler139)));
		table.Add(tokens.Token139.GetToken(), new TableEntry(tokens.Token139, SlotRegistry.Slot149 ??= new CacheSlot(Handler281)));
		table.Add(tokens.Token078.GetToken(), new TableEntry(tokens.Token078, SlotRegistry.Slot189 ??= new CacheSlot(Handler239)));
		table.Add(tokens.Token038.GetToken(), new TableEntry(tokens.Token038, SlotRegistry.Slot041 ??= new CacheSlot(Handler334)));
		table.Add(tokens.Token035.GetToken(), new TableEntry(tokens.Token035, SlotRegistry.Slot087 ??= new CacheSlot(Handler359)));
		table.Add(tokens.Token179.GetToken(), new TableEntry(tokens.Token179, SlotRegistry.Slot197 ??= new CacheSlot(Handler256)));
		table.Add(tokens.Token087.GetToken(), new TableEntry(tokens.Token087, SlotRegistry.Slot138 ??= new CacheSlot(Handler092)));
		// Keys are plain ints, so no key can be null. The entry still keeps the token object
		// itself, so a caller that finds the entry by key can reach both the token and its slot.
		// Token041 is read twice on this line, once for the key and once for the entry.
		table.Add(tokens.Token041.GetToken(), new TableEntry(tokens.Token041, SlotRegistry.Slot118 ??= new CacheSlot(Handler299)));
		table.Add(tokens.Token075.GetToken(), new TableEntry(tokens.Token075, SlotRegistry.Slot042 ??= new CacheSlot(Handler248)));
		table.Add(tokens.Token193.GetToken(), new TableEntry(tokens.Token193, SlotRegistry.Slot017 ??= new CacheSlot(Handler282)));
		table.Add(tokens.Token150.GetToken(), new TableEntry(tokens.Token150, SlotRegistry.Slot129 ??= new CacheSlot(Handler193)));
		table.Add(tokens.Token059.GetToken(), new TableEntry(tokens.Token059, SlotRegistry.Slot083 ??= new CacheSlot(Handler114)));
		table.Add(tokens.Token189.GetToken(), new TableEntry(tokens.Token189, SlotRegistry.Slot108 ??= new CacheSlot(Handler238)));
		table.Add(tokens.Token168.GetToken(), new TableEntry(tokens.Token168, SlotRegistry.Slot162 ??= new CacheSlot(Handler154)));
		table.Add(tokens.Token146.GetToken(), new TableEntry(tokens.Token146, SlotRegistry.Slot165 ??= new CacheSlot(Handler133)));
		table.Add(tokens.Token212.GetToken(), new TableEntry(tokens.Token212, SlotRegistry.Slot038 ??= new CacheSlot(Handler307)));
		table.Add(tokens.Token055.GetToken(), new TableEntry(tokens.Token055, SlotRegistry.Slot121 ??= new CacheSlot(Handler127)));
		table.Add(tokens.Token145.GetToken(), new TableEntry(tokens.Token145, SlotRegistry.Slot049 ??= new CacheSlot(Handler318)));
		table.Add(tokens.Token023.GetToken(), new TableEntry(tokens.Token023, SlotRegistry.Slot007 ??= new CacheSlot(Handler273)));
		table.Add(tokens.Token082.GetToken(), new TableEntry(tokens.Token082, SlotRegistry.Slot137 ??= new CacheSlot(Handler144)));
		table.Add(tokens.Token182.GetToken(), new TableEntry(tokens.Token182, SlotRegistry.Slot156 ??= new CacheSlot(Handler034)));
		table.Add(tokens.Token194.GetToken(), new TableEntry(tokens.Token194, SlotRegistry.Slot128 ??= new CacheSlot(Handler271)));
		// Reordering these statements changes nothing about lookups, since a dictionary finds
		// entries by key rather than by position. Order matters only when a statement throws: the
		// slots filled before the throwing line are the ones left assigned in SlotRegistry
		// afterwards.
		table.Add(tokens.Token174.GetToken(), new TableEntry(tokens.Token174, SlotRegistry.Slot093 ??= new CacheSlot(Handler030)));
		table.Add(tokens.Token105.GetToken(), new TableEntry(tokens.Token105, SlotRegistry.Slot092 ??= new CacheSlot(Handler084)));
		table.Add(tokens.Token205.GetToken(), new TableEntry(tokens.Token205, SlotRegistry.Slot182 ??= new CacheSlot(Handler180)));
		table.Add(tokens.Token080.GetToken(), new TableEntry(tokens.Token080, SlotRegistry.Slot114 ??= new CacheSlot(Handler149)));
		table.Add(tokens.Token092.GetToken(), new TableEntry(tokens.Token092, SlotRegistry.Slot056 ??= new CacheSlot(Handler074)));
		table.Add(tokens.Token091.GetToken(), new TableEntry(tokens.Token091, SlotRegistry.Slot097 ??= new CacheSlot(Handler054)));
		table.Add(tokens.Token131.GetToken(), new TableEntry(tokens.Token131, SlotRegistry.Slot169 ??= new CacheSlot(Handler010)));
		table.Add(tokens.Token211.GetToken(), new TableEntry(tokens.Token211, SlotRegistry.Slot136 ??= new CacheSlot(Handler132)));
		table.Add(tokens.Token106.GetToken(), new TableEntry(tokens.Token106, SlotRegistry.Slot012 ??= new CacheSlot(Handler309)));
		table.Add(tokens.Token171.GetToken(), new TableEntry(tokens.Token171, SlotRegistry.Slot074 ??= new CacheSlot(Handler116)));
		table.Add(tokens.Token030.GetToken(), new TableEntry(tokens.Token030, SlotRegistry.Slot006 ??= new CacheSlot(Handler159)));
		table.Add(tokens.Token184.GetToken(), new TableEntry(tokens.Token184, SlotRegistry.Slot130 ??= new CacheSlot(Handler172)));
		table.Add(tokens.Token043.GetToken(), new TableEntry(tokens.Token043, SlotRegistry.Slot086 ??= new CacheSlot(Handler134)));
		table.Add(tokens.Token083.GetToken(), new TableEntry(tokens.Token083, SlotRegistry.Slot172 ??= new CacheSlot(Handler004)));
		table.Add(tokens.Token199.GetToken(), new TableEntry(tokens.Token199, SlotRegistry.Slot100 ??= new CacheSlot(Handler146)));
		table.Add(tokens.Token036.GetToken(), new TableEntry(tokens.Token036, SlotRegistry.Slot116 ??= new CacheSlot(Handler252)));
		table.Add(tokens.Token204.GetToken(), new TableEntry(tokens.Token204, SlotRegistry.Slot205 ??= new CacheSlot(Handler263)));
		table.Add(tokens.Token172.GetToken(), new TableEntry(tokens.Token172, SlotRegistry.Slot199 ??= new CacheSlot(Handler261)));
		table.Add(tokens.Token024.GetToken(), new TableEntry(tokens.Token024, SlotRegistry.Slot177 ??= new CacheSlot(Handler130)));
		table.Add(tokens.Token066.GetToken(), new TableEntry(tokens.Token066, SlotRegistry.Slot195 ??= new CacheSlot(Handler129)));
		table.Add(tokens.Token190.GetToken(), new TableEntry(tokens.Token190, SlotRegistry.Slot080 ??= new CacheSlot(Handler306)));
		table.Add(tokens.Token042.GetToken(), new TableEntry(tokens.Token042, SlotRegistry.Slot091 ??= new CacheSlot(Handler214)));
		table.Add(tokens.Token142.GetToken(), new TableEntry(tokens.Token142, SlotRegistry.Slot011 ??= new CacheSlot(Handler020)));
		table.Add(tokens.Token202.GetToken(), new TableEntry(tokens.Token202, SlotRegistry.Slot030 ??= new CacheSlot(Handler320)));
		table.Add(tokens.Token097.GetToken(), new TableEntry(tokens.Token097, SlotRegistry.Slot081 ??= new CacheSlot(Handler055)));
		table.Add(tokens.Token176.GetToken(), new TableEntry(tokens.Token176, SlotRegistry.Slot027 ??= new CacheSlot(Handler120)));
		table.Add(tokens.Token074.GetToken(), new TableEntry(tokens.Token074, SlotRegistry.Slot037 ??= new CacheSlot(Handler233)));
		table.Add(tokens.Token152.GetToken(), new TableEntry(tokens.Token152, SlotRegistry.Slot023 ??= new CacheSlot(Handler278)));
		table.Add(tokens.Token016.GetToken(), new TableEntry(tokens.Token016, SlotRegistry.Slot047 ??= new CacheSlot(Handler247)));
		table.Add(tokens.Token060.GetToken(), new TableEntry(tokens.Token060, SlotRegistry.Slot050 ??= new CacheSlot(Handler147)));
		// Every call allocates a new dictionary and new TableEntry objects, but the slot argument
		// comes from SlotRegistry, here Slot024. So after the first call, each later table is
		// built from the slots stored then rather than from freshly constructed ones.
		table.Add(tokens.Token154.GetToken(), new TableEntry(tokens.Token154, SlotRegistry.Slot024 ??= new CacheSlot(Handler022)));
		table.Add(tokens.Token100.GetToken(), new TableEntry(tokens.Token100, SlotRegistry.Slot142 ??= new CacheSlot(Handler081)));
		table.Add(tokens.Token009.GetToken(), new TableEntry(tokens.Token009, SlotRegistry.Slot063 ??= new CacheSlot(Handler183)));
		table.Add(tokens.Token085.GetToken(), new TableEntry(tokens.Token085, SlotRegistry.Slot202 ??= new CacheSlot(Handler245)));
		table.Add(tokens.Token044.GetToken(), new TableEntry(tokens.Token044, SlotRegistry.Slot113 ??= new CacheSlot(Handler086)));
		table.Add(tokens.Token070.GetToken(), new TableEntry(tokens.Token070, SlotRegistry.Slot154 ??= new CacheSlot(Handler123)));
		table.Add(tokens.Token102.GetToken(), new TableEntry(tokens.Token102, SlotRegistry.Slot183 ??= new CacheSlot(Handler279)));
		table.Add(tokens.Token086.GetToken(), new TableEntry(tokens.Token086, SlotRegistry.Slot106 ??= new CacheSlot(Handler016)));
		table.Add(tokens.Token095.GetToken(), new TableEntry(tokens.Token095, SlotRegistry.Slot045 ??= new CacheSlot(Handler338)));
		table.Add(tokens.Token057.GetToken(), new TableEntry(tokens.Token057, SlotRegistry.Slot082 ??= new CacheSlot(Handler219)));
		table.Add(tokens.Token186.GetToken(), new TableEntry(tokens.Token186, SlotRegistry.Slot078 ??= new CacheSlot(Handler340)));
		table.Add(tokens.Token178.GetToken(), new TableEntry(tokens.Token178, SlotRegistry.Slot088 ??= new CacheSlot(Handler189)));
		table.Add(tokens.Token104.GetToken(), new TableEntry(tokens.Token104, SlotRegistry.Slot104 ??= new CacheSlot(Handler093)));
		table.Add(tokens.Token200.GetToken(), new TableEntry(tokens.Token200, SlotRegistry.Slot120 ??= new CacheSlot(Handler192)));
		table.Add(tokens.Token090.GetToken(), new TableEntry(tokens.Token090, SlotRegistry.Slot119 ??= new CacheSlot(Handler237)));
		table.Add(tokens.Token120.GetToken(), new TableEntry(tokens.Token120, SlotRegistry.Slot029 ??= new CacheSlot(Handler053)));
		table.Add(tokens.Token210.GetToken(), new TableEntry(tokens.Token210, SlotRegistry.Slot203 ??= new CacheSlot(Handler226)));
		table.Add(tokens.Token181.GetToken(), new TableEntry(tokens.Token181, SlotRegistry.Slot124 ??= new CacheSlot(Handler052)));
		// This is the hundredth Add, still well under the 256 requested. Entries arrive in no
		// numeric order of token, slot or handler, which does not matter because only the key is
		// used to find them.
		table.Add(tokens.Token013.GetToken(), new TableEntry(tokens.Token013, SlotRegistry.Slot196 ??= new CacheSlot(Handler315)));
		table.Add(tokens.Token213.GetToken(), new TableEntry(tokens.Token213, SlotRegistry.Slot036 ??= new CacheSlot(Handler288)));
		table.Add(tokens.Token188.GetToken(), new TableEntry(tokens.Token188, SlotRegistry.Slot110 ??= new CacheSlot(Handler337)));
		table.Add(tokens.Token027.GetToken(), new TableEntry(tokens.Token027, SlotRegistry.Slot101 ??= new CacheSlot(Handler356)));
		table.Add(tokens.Token195.GetToken(), new TableEntry(tokens.Token195, SlotRegistry.Slot194 ??= new CacheSlot(Handler188)));
		table.Add(tokens.Token026.GetToken(), new TableEntry(tokens.Token026, SlotRegistry.Slot058 ??= new CacheSlot(Handler035)));
		table.Add(tokens.Token073.GetToken(), new TableEntry(tokens.Token073, SlotRegistry.Slot095 ??= new CacheSlot(Handler025)));
		table.Add(tokens.Token121.GetToken(), new TableEntry(tokens.Token121, SlotRegistry.Slot170 ??= new CacheSlot(Handler240)));
		table.Add(tokens.Token147.GetToken(), new TableEntry(tokens.Token147, SlotRegistry.Slot122 ??= new CacheSlot(Handler112)));
		table.Add(tokens.Token209.GetToken(), new TableEntry(tokens.Token209, SlotRegistry.Slot176 ??= new CacheSlot(Handler241)));
		table.Add(tokens.Token015.GetToken(), new TableEntry(tokens.Token015, SlotRegistry.Slot135 ??= new CacheSlot(Handler350)));
		table.Add(tokens.Token201.GetToken(), new TableEntry(tokens.Token201, SlotRegistry.Slot125 ??= new CacheSlot(Handler072)));
		// Lookup example: table[tokens.Token133.GetToken()] on the returned dictionary yields the
		// entry built here. Its token is Token133 and its slot is whatever Slot028 held when this
		// line ran. An int that no statement produced makes the indexer throw
		// KeyNotFoundException, while TryGetValue returns false for it.
		table.Add(tokens.Token133.GetToken(), new TableEntry(tokens.Token133, SlotRegistry.Slot028 ??= new CacheSlot(Handler097)));
		table.Add(tokens.Token062.GetToken(), new TableEntry(tokens.Token062, SlotRegistry.Slot051 ??= new CacheSlot(Handler322)));
		table.Add(tokens.Token117.GetToken(), new TableEntry(tokens.Token117, SlotRegistry.Slot166 ??= new CacheSlot(Handler285)));
		table.Add(tokens.Token088.GetToken(), new TableEntry(tokens.Token088, SlotRegistry.Slot022 ??= new CacheSlot(Handler089)));
		table.Add(tokens.Token064.GetToken(), new TableEntry(tokens.Token064, SlotRegistry.Slot127 ??= new CacheSlot(Handler274)));
		table.Add(tokens.Token025.GetToken(), new TableEntry(tokens.Token025, SlotRegistry.Slot171 ??= new CacheSlot(Handler043)));
		table.Add(tokens.Token072.GetToken(), new TableEntry(tokens.Token072, SlotRegistry.Slot158 ??= new CacheSlot(Handler008)));
		table.Add(tokens.Token130.GetToken(), new TableEntry(tokens.Token130, SlotRegistry.Slot175 ??= new CacheSlot(Handler292)));
		table.Add(tokens.Token076.GetToken(), new TableEntry(tokens.Token076, SlotRegistry.Slot068 ??= new CacheSlot(Handler213)));
		table.Add(tokens.Token032.GetToken(), new TableEntry(tokens.Token032, SlotRegistry.Slot053 ??= new CacheSlot(Handler050)));
		table.Add(tokens.Token006.GetToken(), new TableEntry(tokens.Token006, SlotRegistry.Slot185 ??= new CacheSlot(Handler070)));
		table.Add(tokens.Token160.GetToken(), new TableEntry(tokens.Token160, SlotRegistry.Slot103 ??= new CacheSlot(Handler013)));
		table.Add(tokens.Token096.GetToken(), new TableEntry(tokens.Token096, SlotRegistry.Slot134 ??= new CacheSlot(Handler358)));
		table.Add(tokens.Token052.GetToken(), new TableEntry(tokens.Token052, SlotRegistry.Slot133 ??= new CacheSlot(Handler080)));
		table.Add(tokens.Token111.GetToken(), new TableEntry(tokens.Token111, SlotRegistry.Slot059 ??= new CacheSlot(Handler225)));
		table.Add(tokens.Token093.GetToken(), new TableEntry(tokens.Token093, SlotRegistry.Slot026 ??= new CacheSlot(Handler289)));
		table.Add(tokens.Token007.GetToken(), new TableEntry(tokens.Token007, SlotRegistry.Slot145 ??= new CacheSlot(Handler298)));
		table.Add(tokens.Token196.GetToken(), new TableEntry(tokens.Token196, SlotRegistry.Slot085 ??= new CacheSlot(Handler333)));
		table.Add(tokens.Token018.GetToken(), new TableEntry(tokens.Token018, SlotRegistry.Slot200 ??= new CacheSlot(Handler169)));
		table.Add(tokens.Token129.GetToken(), new TableEntry(tokens.Token129, SlotRegistry.Slot204 ??= new CacheSlot(Handler272)));
		table.Add(tokens.Token019.GetToken(), new TableEntry(tokens.Token019, SlotRegistry.Slot055 ??= new CacheSlot(Handler087)));
		table.Add(tokens.Token191.GetToken(), new TableEntry(tokens.Token191, SlotRegistry.Slot098 ??= new CacheSlot(Handler048)));
		table.Add(tokens.Token180.GetToken(), new TableEntry(tokens.Token180, SlotRegistry.Slot005 ??= new CacheSlot(Handler109)));
		table.Add(tokens.Token187.GetToken(), new TableEntry(tokens.Token187, SlotRegistry.Slot013 ??= new CacheSlot(Handler155)));
		table.Add(tokens.Token110.GetToken(), new TableEntry(tokens.Token110, SlotRegistry.Slot160 ??= new CacheSlot(Handler065)));
		table.Add(tokens.Token122.GetToken(), new TableEntry(tokens.Token122, SlotRegistry.Slot152 ??= new CacheSlot(Handler296)));
		table.Add(tokens.Token153.GetToken(), new TableEntry(tokens.Token153, SlotRegistry.Slot010 ??= new CacheSlot(Handler295)));
		table.Add(tokens.Token001.GetToken(), new TableEntry(tokens.Token001, SlotRegistry.Slot107 ??= new CacheSlot(Handler057)));
		table.Add(tokens.Token067.GetToken(), new TableEntry(tokens.Token067, SlotRegistry.Slot009 ??= new CacheSlot(Handler153)));
		table.Add(tokens.Token037.GetToken(), new TableEntry(tokens.Token037, SlotRegistry.Slot174 ??= new CacheSlot(Handler049)));
		// To add a token, add one more statement of this shape. Its token's GetToken() must differ
		// from every other key, or Add throws. Its SlotRegistry field should not appear on another
		// line, or both entries would be built from one stored slot.
		table.Add(tokens.Token010.GetToken(), new TableEntry(tokens.Token010, SlotRegistry.Slot065 ??= new CacheSlot(Handler244)));
		table.Add(tokens.Token017.GetToken(), new TableEntry(tokens.Token017, SlotRegistry.Slot064 ??= new CacheSlot(Handler177)));
		table.Add(tokens.Token140.GetToken(), new TableEntry(tokens.Token140, SlotRegistry.Slot034 ??= new CacheSlot(Handler324)));
		table.Add(tokens.Token148.GetToken(), new TableEntry(tokens.Token148, SlotRegistry.Slot044 ??= new CacheSlot(Handler029)));
		table.Add(tokens.Token114.GetToken(), new TableEntry(tokens.Token114, SlotRegistry.Slot148 ??= new CacheSlot(Handler242)));
		table.Add(tokens.Token138.GetToken(), new TableEntry(tokens.Token138, SlotRegistry.Slot060 ??= new CacheSlot(Handler108)));
		table.Add(tokens.Token014.GetToken(), new TableEntry(tokens.Token014, SlotRegistry.Slot109 ??= new CacheSlot(Handler077)));
		table.Add(tokens.Token031.GetToken(), new TableEntry(tokens.Token031, SlotRegistry.Slot143 ??= new CacheSlot(Handler174)));
		table.Add(tokens.Token040.GetToken(), new TableEntry(tokens.Token040, SlotRegistry.Slot025 ??= new CacheSlot(Handler073)));
		table.Add(tokens.Token039.GetToken(), new TableEntry(tokens.Token039, SlotRegistry.Slot126 ??= new CacheSlot(Handler231)));
		table.Add(tokens.Token177.GetToken(), new TableEntry(tokens.Token177, SlotRegistry.Slot147 ??= new CacheSlot(Handler251)));
		table.Add(tokens.Token144.GetToken(), new TableEntry(tokens.Token144, SlotRegistry.Slot046 ??= new CacheSlot(Handler228)));
		table.Add(tokens.Token079.GetToken(), new TableEntry(tokens.Token079, SlotRegistry.Slot040 ??= new CacheSlot(Handler230)));
		table.Add(tokens.Token116.GetToken(), new TableEntry(tokens.Token116, SlotRegistry.Slot190 ??= new CacheSlot(Handler349)));
		table.Add(tokens.Token173.GetToken(), new TableEntry(tokens.Token173, SlotRegistry.Slot115 ??= new CacheSlot(Handler039)));
		table.Add(tokens.Token005.GetToken(), new TableEntry(tokens.Token005, SlotRegistry.Slot094 ??= new CacheSlot(Handler128)));
		table.Add(tokens.Token214.GetToken(), new TableEntry(tokens.Token214, SlotRegistry.Slot079 ??= new CacheSlot(Handler212)));
		table.Add(tokens.Token169.GetToken(), new TableEntry(tokens.Token169, SlotRegistry.Slot163 ??= new CacheSlot(Handler045)));
		table.Add(tokens.Token053.GetToken(), new TableEntry(tokens.Token053, SlotRegistry.Slot186 ??= new CacheSlot(Handler091)));
		table.Add(tokens.Token208.GetToken(), new TableEntry(tokens.Token208, SlotRegistry.Slot159 ??= new CacheSlot(Handler164)));
		// Deleting a statement removes that key from every table built afterwards. This method
		// then no longer fills that statement's SlotRegistry field, here Slot131 with Handler347.
		table.Add(tokens.Token156.GetToken(), new TableEntry(tokens.Token156, SlotRegistry.Slot131 ??= new CacheSlot(Handler347)));
		table.Add(tokens.Token058.GetToken(), new TableEntry(tokens.Token058, SlotRegistry.Slot057 ??= new CacheSlot(Handler181)));
		table.Add(tokens.Token162.GetToken(), new TableEntry(tokens.Token162, SlotRegistry.Slot184 ??= new CacheSlot(Handler316)));
		table.Add(tokens.Token022.GetToken(), new TableEntry(tokens.Token022, SlotRegistry.Slot155 ??= new CacheSlot(Handler223)));
		table.Add(tokens.Token050.GetToken(), new TableEntry(tokens.Token050, SlotRegistry.Slot146 ??= new CacheSlot(Handler105)));
		table.Add(tokens.Token094.GetToken(), new TableEntry(tokens.Token094, SlotRegistry.Slot003 ??= new CacheSlot(Handler352)));
		table.Add(tokens.Token166.GetToken(), new TableEntry(tokens.Token166, SlotRegistry.Slot164 ??= new CacheSlot(Handler170)));
		table.Add(tokens.Token071.GetToken(), new TableEntry(tokens.Token071, SlotRegistry.Slot192 ??= new CacheSlot(Handler302)));
		table.Add(tokens.Token215.GetToken(), new TableEntry(tokens.Token215, SlotRegistry.Slot111 ??= new CacheSlot(Handler201)));
		table.Add(tokens.Token175.GetToken(), new TableEntry(tokens.Token175, SlotRegistry.Slot179 ??= new CacheSlot(Handler011)));
		// If the CacheSlot constructor throws here, the ??= assignment never completes. Slot071
		// stays null, and the next build attempts the construction again when it reaches this
		// line.
		table.Add(tokens.Token012.GetToken(), new TableEntry(tokens.Token012, SlotRegistry.Slot071 ??= new CacheSlot(Handler304)));
		table.Add(tokens.Token135.GetToken(), new TableEntry(tokens.Token135, SlotRegistry.Slot144 ??= new CacheSlot(Handler197)));
		table.Add(tokens.Token034.GetToken(), new TableEntry(tokens.Token034, SlotRegistry.Slot008 ??= new CacheSlot(Handler166)));
		table.Add(tokens.Token149.GetToken(), new TableEntry(tokens.Token149, SlotRegistry.Slot178 ??= new CacheSlot(Handler344)));
		table.Add(tokens.Token127.GetToken(), new TableEntry(tokens.Token127, SlotRegistry.Slot198 ??= new CacheSlot(Handler012)));
		table.Add(tokens.Token069.GetToken(), new TableEntry(tokens.Token069, SlotRegistry.Slot070 ??= new CacheSlot(Handler056)));
		table.Add(tokens.Token157.GetToken(), new TableEntry(tokens.Token157, SlotRegistry.Slot089 ??= new CacheSlot(Handler275)));
		table.Add(tokens.Token141.GetToken(), new TableEntry(tokens.Token141, SlotRegistry.Slot019 ??= new CacheSlot(Handler038)));
		table.Add(tokens.Token089.GetToken(), new TableEntry(tokens.Token089, SlotRegistry.Slot201 ??= new CacheSlot(Handler336)));
		table.Add(tokens.Token124.GetToken(), new TableEntry(tokens.Token124, SlotRegistry.Slot016 ??= new CacheSlot(Handler210)));
		// Because registry fields are written only when null, a build that failed partway can be
		// run again. The fields filled before the failure are reused, not rebuilt, and the rest
		// are created as their lines are reached. If the earlier attempt stopped before this line,
		// Slot035 would be created on the retry.
		table.Add(tokens.Token046.GetToken(), new TableEntry(tokens.Token046, SlotRegistry.Slot035 ??= new CacheSlot(Handler249)));
		table.Add(tokens.Token136.GetToken(), new TableEntry(tokens.Token136, SlotRegistry.Slot039 ??= new CacheSlot(Handler102)));
		table.Add(tokens.Token119.GetToken(), new TableEntry(tokens.Token119, SlotRegistry.Slot112 ??= new CacheSlot(Handler300)));
		table.Add(tokens.Token011.GetToken(), new TableEntry(tokens.Token011, SlotRegistry.Slot102 ??= new CacheSlot(Handler216)));
		table.Add(tokens.Token198.GetToken(), new TableEntry(tokens.Token198, SlotRegistry.Slot066 ??= new CacheSlot(Handler204)));
		table.Add(tokens.Token084.GetToken(), new TableEntry(tokens.Token084, SlotRegistry.Slot067 ??= new CacheSlot(Handler345)));
		table.Add(tokens.Token068.GetToken(), new TableEntry(tokens.Token068, SlotRegistry.Slot173 ??= new CacheSlot(Handler195)));
		table.Add(tokens.Token203.GetToken(), new TableEntry(tokens.Token203, SlotRegistry.Slot132 ??= new CacheSlot(Handler314)));
		table.Add(tokens.Token185.GetToken(), new TableEntry(tokens.Token185, SlotRegistry.Slot054 ??= new CacheSlot(Handler017)));
		table.Add(tokens.Token159.GetToken(), new TableEntry(tokens.Token159, SlotRegistry.Slot004 ??= new CacheSlot(Handler079)));
		table.Add(tokens.Token028.GetToken(), new TableEntry(tokens.Token028, SlotRegistry.Slot061 ??= new CacheSlot(Handler088)));
		table.Add(tokens.Token045.GetToken(), new TableEntry(tokens.Token045, SlotRegistry.Slot140 ??= new CacheSlot(Handler329)));
		table.Add(tokens.Token002.GetToken(), new TableEntry(tokens.Token002, SlotRegistry.Slot048 ??= new CacheSlot(Handler090)));
		table.Add(tokens.Token183.GetToken(), new TableEntry(tokens.Token183, SlotRegistry.Slot090 ??= new CacheSlot(Handler206)));
		table.Add(tokens.Token128.GetToken(), new TableEntry(tokens.Token128, SlotRegistry.Slot062 ??= new CacheSlot(Handler313)));
		table.Add(tokens.Token151.GetToken(), new TableEntry(tokens.Token151, SlotRegistry.Slot069 ??= new CacheSlot(Handler209)));
		table.Add(tokens.Token155.GetToken(), new TableEntry(tokens.Token155, SlotRegistry.Slot181 ??= new CacheSlot(Handler220)));
		table.Add(tokens.Token207.GetToken(), new TableEntry(tokens.Token207, SlotRegistry.Slot151 ??= new CacheSlot(Handler207)));
		table.Add(tokens.Token020.GetToken(), new TableEntry(tokens.Token020, SlotRegistry.Slot191 ??= new CacheSlot(Handler227)));
		table.Add(tokens.Token008.GetToken(), new TableEntry(tokens.Token008, SlotRegistry.Slot105 ??= new CacheSlot(Handler046)));
		table.Add(tokens.Token107.GetToken(), new TableEntry(tokens.Token107, SlotRegistry.Slot084 ??= new CacheSlot(Handler335)));
		table.Add(tokens.Token192.GetToken(), new TableEntry(tokens.Token192, SlotRegistry.Slot117 ??= new CacheSlot(Handler018)));
		table.Add(tokens.Token098.GetToken(), new TableEntry(tokens.Token098, SlotRegistry.Slot167 ??= new CacheSlot(Handler141)));
		// This is the 205th and last entry. The table now holds one entry per statement above,
		// since any repeated key would have thrown before reaching here.
		table.Add(tokens.Token134.GetToken(), new TableEntry(tokens.Token134, SlotRegistry.Slot150 ??= new CacheSlot(Handler126)));
		// The caller receives the only reference to this dictionary, because this method keeps
		// none. The slots stored in SlotRegistry are still held by those fields as well.
		return table;
	}
}
