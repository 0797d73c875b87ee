/// <summary>
/// Builds a fixed set of CacheKey values in its constructor and exposes them as public readonly
/// fields named Setting001 through Setting215, so callers read a key straight from a field by name
/// rather than through any lookup. Once construction ends the keys cannot change, since C# lets a
/// readonly field be set only in its declaration or in a constructor. The one piece of mutable
/// state is a private boolean that callers change through SetFlag and read back through GetFlag.
/// The constructor never sets it, so it starts false, and it has no link to any key. The class is
/// internal and sealed, so it is visible only inside its own assembly and cannot be subclassed.
/// </summary>
internal sealed class KeyRegistry
{
	/// <summary>
	/// The key fields form one numbered run from 001 to 215, broken only by the flag declaration
	/// after Setting150. Declaration order here does not decide the order in which the keys are
	/// built; the constructor's own sequence of assignments does that. Callers reach a key by its
	/// field name, so the ordering of these declarations has no effect on how a key is read.
	/// </summary>
	public readonly CacheKey Setting001;
	public readonly CacheKey Setting002;
	public readonly CacheKey Setting003;
	public readonly CacheKey Setting004;
	public readonly CacheKey Setting005;
	public readonly CacheKey Setting006;
	public readonly CacheKey Setting007;
	public readonly CacheKey Setting008;
	public readonly CacheKey Setting009;
	public readonly CacheKey Setting010;
	public readonly CacheKey Setting011;
	public readonly CacheKey Setting012;
	public readonly CacheKey Setting013;
	public readonly CacheKey Setting014;
	public readonly CacheKey Setting015;
	public readonly CacheKey Setting016;
	public readonly CacheKey Setting017;
	public readonly CacheKey Setting018;
	public readonly CacheKey Setting019;
	public readonly CacheKey Setting020;
	public readonly CacheKey Setting021;
	public readonly CacheKey Setting022;
	public readonly CacheKey Setting023;
	public readonly CacheKey Setting024;
	public readonly CacheKey Setting025;
	public readonly CacheKey Setting026;
	public readonly CacheKey Setting027;
	public readonly CacheKey Setting028;
	public readonly CacheKey Setting029;
	public readonly CacheKey Setting030;
	public readonly CacheKey Setting031;
	public readonly CacheKey Setting032;
	public readonly CacheKey Setting033;
	public readonly CacheKey Setting034;
	public readonly CacheKey Setting035;
	public readonly CacheKey Setting036;
	public readonly CacheKey Setting037;
	public readonly CacheKey Setting038;
	public readonly CacheKey Setting039;
	public readonly CacheKey Setting040;
	public readonly CacheKey Setting041;
	public readonly CacheKey Setting042;
	public readonly CacheKey Setting043;
	public readonly CacheKey Setting044;
	public readonly CacheKey Setting045;
	public readonly CacheKey Setting046;
	public readonly CacheKey Setting047;
	public readonly CacheKey Setting048;
	public readonly CacheKey Setting049;
	public readonly CacheKey Setting050;
	public readonly CacheKey Setting051;
	public readonly CacheKey Setting052;
	public readonly CacheKey Setting053;
	public readonly CacheKey Setting054;
	public readonly CacheKey Setting055;
	public readonly CacheKey Setting056;
	public readonly CacheKey Setting057;
	public readonly CacheKey Setting058;
	public readonly CacheKey Setting059;
	public readonly CacheKey Setting060;
	public readonly CacheKey Setting061;
	public readonly CacheKey Setting062;
	public readonly CacheKey Setting063;
	public readonly CacheKey Setting064;
	public readonly CacheKey Setting065;
	public readonly CacheKey Setting066;
	public readonly CacheKey Setting067;
	public readonly CacheKey Setting068;
	public readonly CacheKey Setting069;
	public readonly CacheKey Setting070;
	public readonly CacheKey Setting071;
	public readonly CacheKey Setting072;
	public readonly CacheKey Setting073;
	public readonly CacheKey Setting074;
	public readonly CacheKey Setting075;
	public readonly CacheKey Setting076;
	public readonly CacheKey Setting077;
	public readonly CacheKey Setting078;
	public readonly CacheKey Setting079;
	public readonly CacheKey Setting080;
	public readonly CacheKey Setting081;
	public readonly CacheKey Setting082;
	public readonly CacheKey Setting083;
	public readonly CacheKey Setting084;
	public readonly CacheKey Setting085;
	public readonly CacheKey Setting086;
	public readonly CacheKey Setting087;
	public readonly CacheKey Setting088;
	public readonly CacheKey Setting089;
	public readonly CacheKey Setting090;
	public readonly CacheKey Setting091;
	public readonly CacheKey Setting092;
	public readonly CacheKey Setting093;
	public readonly CacheKey Setting094;
	public readonly CacheKey Setting095;
	public readonly CacheKey Setting096;
	public readonly CacheKey Setting097;
	public readonly CacheKey Setting098;
	public readonly CacheKey Setting099;
	public readonly CacheKey Setting100;
	public readonly CacheKey Setting101;
	public readonly CacheKey Setting102;
	public readonly CacheKey Setting103;
	public readonly CacheKey Setting104;
	public readonly CacheKey Setting105;
	public readonly CacheKey Setting106;
	public readonly CacheKey Setting107;
	public readonly CacheKey Setting108;
	public readonly CacheKey Setting109;
	public readonly CacheKey Setting110;
	public readonly CacheKey Setting111;
	public readonly CacheKey Setting112;
	public readonly CacheKey Setting113;
	public readonly CacheKey Setting114;
	public readonly CacheKey Setting115;
	public readonly CacheKey Setting116;
	public readonly CacheKey Setting117;
	public readonly CacheKey Setting118;
	public readonly CacheKey Setting119;
	public readonly CacheKey Setting120;
	public readonly CacheKey Setting121;
	public readonly CacheKey Setting122;
	public readonly CacheKey Setting123;
	public readonly CacheKey Setting124;
	public readonly CacheKey Setting125;
	public readonly CacheKey Setting126;
	public readonly CacheKey Setting127;
	public readonly CacheKey Setting128;
	public readonly CacheKey Setting129;
	public readonly CacheKey Setting130;
	public readonly CacheKey Setting131;
	public readonly CacheKey Setting132;
	public readonly CacheKey Setting133;
	public readonly CacheKey Setting134;
	public readonly CacheKey Setting135;
	public readonly CacheKey Setting136;
	public readonly CacheKey Setting137;
	public readonly CacheKey Setting138;
	public readonly CacheKey Setting139;
	public readonly CacheKey Setting140;
	public readonly CacheKey Setting141;
	public readonly CacheKey Setting142;
	public readonly CacheKey Setting143;
	public readonly CacheKey Setting144;
	public readonly CacheKey Setting145;
	public readonly CacheKey Setting146;
	public readonly CacheKey Setting147;
	public readonly CacheKey Setting148;
	public readonly CacheKey Setting149;
	public readonly CacheKey Setting150;
	/// <summary>
	/// This is the class's only mutable field. The constructor does not touch it, so a new instance
	/// starts with the bool default of false. Only GetFlag and SetFlag read or write it, and no key
	/// field depends on its value.
	/// </summary>
	private bool flag;
	/// <summary>
	/// The numbered run resumes after the flag. Moving the flag declaration elsewhere would not
	/// change how the keys are built or read, because every field is accessed by name.
	/// </summary>
	public readonly CacheKey Setting151;
	public readonly CacheKey Setting152;
	public readonly CacheKey Setting153;
	public readonly CacheKey Setting154;
	public readonly CacheKey Setting155;
	public readonly CacheKey Setting156;
	public readonly CacheKey Setting157;
	public readonly CacheKey Setting158;
	public readonly CacheKey Setting159;
	public readonly CacheKey Setting160;
	public readonly CacheKey Setting161;
	public readonly CacheKey Setting162;
	public readonly CacheKey Setting163;
	public readonly CacheKey Setting164;
	public readonly CacheKey Setting165;
	public readonly CacheKey Setting166;
	public readonly CacheKey Setting167;
	public readonly CacheKey Setting168;
	public readonly CacheKey Setting169;
	public readonly CacheKey Setting170;
	public readonly CacheKey Setting171;
	public readonly CacheKey Setting172;
	public readonly CacheKey Setting173;
	public readonly CacheKey Setting174;
	public readonly CacheKey Setting175;
	public readonly CacheKey Setting176;
	public readonly CacheKey Setting177;
	public readonly CacheKey Setting178;
	public readonly CacheKey Setting179;
	public readonly CacheKey Setting180;
	public readonly CacheKey Setting181;
	public readonly CacheKey Setting182;
	public readonly CacheKey Setting183;
	public readonly CacheKey Setting184;
	public readonly CacheKey Setting185;
	public readonly CacheKey Setting186;
	public readonly CacheKey Setting187;
	public readonly CacheKey Setting188;
	public readonly CacheKey Setting189;
	public readonly CacheKey Setting190;
	public readonly CacheKey Setting191;
	public readonly CacheKey Setting192;
	public readonly CacheKey Setting193;
	public readonly CacheKey Setting194;
	public readonly CacheKey Setting195;
	public readonly CacheKey Setting196;
	public readonly CacheKey Setting197;
	public readonly CacheKey Setting198;
	public readonly CacheKey Setting199;
	public readonly CacheKey Setting200;
	public readonly CacheKey Setting201;
	public readonly CacheKey Setting202;
	public readonly CacheKey Setting203;
	public readonly CacheKey Setting204;
	public readonly CacheKey Setting205;
	public readonly CacheKey Setting206;
	public readonly CacheKey Setting207;
	public readonly CacheKey Setting208;
	public readonly CacheKey Setting209;
	public readonly CacheKey Setting210;
	public readonly CacheKey Setting211;
	public readonly CacheKey Setting212;
	public readonly CacheKey Setting213;
	public readonly CacheKey Setting214;
	/// <summary>
	/// Setting215 is the highest-numbered key. A new key needs both a field declared in this block
	/// and an assignment in the constructor. A readonly field the constructor never assigns keeps
	/// its type's default value and can never be set later.
	/// </summary>
	public readonly CacheKey Setting215;

	/// <summary>
	/// Returns the field as it stands. The result is whatever value the latest SetFlag call stored,
	/// or false if SetFlag has not been called on this instance.
	/// </summary>
	public bool GetFlag()
	{
		return this.flag;
	}

	/// <summary>
	/// Overwrites the flag outright, with no check of the old value and no other effect. Calling it
	/// twice with the same value leaves the state unchanged. What the value means is left to the
	/// callers, because nothing in this class reads it except GetFlag.
	/// </summary>
	public void SetFlag(bool value)
	{
		this.flag = value;
	}

	/// <summary>
	/// Assigns the key fields one after another, each from a new CacheKey built with two integer
	/// literals. The assignments are independent: none reads another field or the flag. Reordering
	/// them would change only the order in which the CacheKey constructors run. The sequence
	/// follows no pattern in the field numbers, so to find where a given key is built, search for
	/// its field name rather than expecting it at a matching position.
	/// </summary>
	public KeyRegistry()
	{
		// Setting208 is the first key built. Both literals go straight into the CacheKey
		// constructor. Changing a literal changes only that key within this class, but it can
		// affect any caller that reads the key.
		this.Setting208 = new CacheKey(-2064922119, 10);
		this.Setting092 = new CacheKey(-136108382, 0);
		this.Setting108 = new CacheKey(354920588, 10);
		this.Setting021 = new CacheKey(107451013, 0);
		this.Setting031 = new CacheKey(1684026898, 9);
		this.Setting132 = new CacheKey(1377666646, 0);
		this.Setting016 = new CacheKey(-1831990513, 12);
		this.Setting175 = new CacheKey(-1431280222, 0);
		this.Setting102 = new CacheKey(475093851, 10);
		this.Setting157 = new CacheKey(38545263, 10);
		this.Setting168 = new CacheKey(-686574344, 10);
		this.Setting074 = new CacheKey(-2041103897, 10);
		this.Setting005 = new CacheKey(1332732866, 10);
		this.Setting214 = new CacheKey(-1507577385, 11);
		this.Setting022 = new CacheKey(252734607, 10);
		this.Setting093 = new CacheKey(-659051864, 0);
		this.Setting065 = new CacheKey(-252871162, 10);
		this.Setting076 = new CacheKey(-1388242845, 5);
		this.Setting165 = new CacheKey(248483223, 0);
		this.Setting077 = new CacheKey(895709549, 10);
		this.Setting067 = new CacheKey(1205862402, 0);
		// The second argument varies between keys. The values 10 and 0 appear most often, and
		// other small values such as 3 here are scattered among them. Each line stands alone, so
		// when moving, merging or copying lines, carry both arguments over exactly.
		this.Setting188 = new CacheKey(-560020373, 3);
		this.Setting210 = new CacheKey(1435384512, 10);
		this.Setting150 = new CacheKey(80867119, 10);
		this.Setting066 = new CacheKey(1435521425, 10);
		this.Setting019 = new CacheKey(-1604800163, 0);
		this.Setting163 = new CacheKey(2036788884, 10);
		this.Setting034 = new CacheKey(-1429496556, 10);
		this.Setting143 = new CacheKey(-397838239, 10);
		this.Setting134 = new CacheKey(-1372384486, 0);
		this.Setting046 = new CacheKey(-2096841302, 0);
		this.Setting075 = new CacheKey(-1122185266, 10);
		this.Setting010 = new CacheKey(1240829395, 10);
		this.Setting196 = new CacheKey(-726923512, 10);
		this.Setting064 = new CacheKey(269780742, 10);
		this.Setting085 = new CacheKey(-1026804429, 10);
		this.Setting138 = new CacheKey(1069314859, 10);
		this.Setting122 = new CacheKey(69170766, 10);
		this.Setting036 = new CacheKey(-563705305, 10);
		this.Setting080 = new CacheKey(554785028, 10);
		this.Setting082 = new CacheKey(-229480762, 10);
		this.Setting087 = new CacheKey(269614850, 10);
		this.Setting002 = new CacheKey(2054809409, 10);
		this.Setting186 = new CacheKey(410981705, 12);
		this.Setting141 = new CacheKey(1300848610, 10);
		this.Setting195 = new CacheKey(-1728064972, 5);
		this.Setting038 = new CacheKey(937529721, 10);
		this.Setting106 = new CacheKey(942699173, 0);
		this.Setting071 = new CacheKey(288688109, 0);
		this.Setting086 = new CacheKey(-1343826170, 10);
		this.Setting020 = new CacheKey(1733091725, 10);
		this.Setting083 = new CacheKey(2067928106, 0);
		this.Setting203 = new CacheKey(1011614298, 10);
		this.Setting118 = new CacheKey(-1715105621, 0);
		this.Setting111 = new CacheKey(627810802, 7);
		this.Setting098 = new CacheKey(163721462, 10);
		this.Setting124 = new CacheKey(-561423706, 10);
		this.Setting100 = new CacheKey(-1609301119, 0);
		this.Setting018 = new CacheKey(-109277286, 10);
		this.Setting166 = new CacheKey(-1218108742, 0);
		this.Setting176 = new CacheKey(-1453516061, 10);
		this.Setting015 = new CacheKey(-76541054, 10);
		this.Setting008 = new CacheKey(741607777, 11);
		this.Setting213 = new CacheKey(-1907708988, 10);
		this.Setting204 = new CacheKey(1889835764, 9);
		this.Setting110 = new CacheKey(602383294, 10);
		this.Setting042 = new CacheKey(1771819721, 10);
		this.Setting069 = new CacheKey(-854600505, 10);
		this.Setting151 = new CacheKey(-1265910819, 0);
		this.Setting133 = new CacheKey(-285206394, 10);
		this.Setting025 = new CacheKey(-413166541, 10);
		this.Setting179 = new CacheKey(617928416, 10);
		this.Setting152 = new CacheKey(-1988476445, 10);
		this.Setting062 = new CacheKey(-60277090, 0);
		this.Setting154 = new CacheKey(-1454587310, 9);
		this.Setting033 = new CacheKey(-358549118, 10);
		this.Setting137 = new CacheKey(1058246221, 10);
		this.Setting119 = new CacheKey(1081505991, 10);
		this.Setting145 = new CacheKey(-39290863, 10);
		this.Setting054 = new CacheKey(871099738, 10);
		this.Setting125 = new CacheKey(2018887290, 10);
		this.Setting149 = new CacheKey(-509107530, 10);
		this.Setting147 = new CacheKey(-14800318, 10);
		this.Setting189 = new CacheKey(836553438, 10);
		this.Setting128 = new CacheKey(-221642792, 7);
		this.Setting199 = new CacheKey(-130328671, 12);
		this.Setting024 = new CacheKey(-1597755448, 10);
		this.Setting035 = new CacheKey(1506126111, 10);
		this.Setting023 = new CacheKey(183143520, 10);
		this.Setting050 = new CacheKey(1558321202, 10);
		this.Setting009 = new CacheKey(657676379, 10);
		this.Setting160 = new CacheKey(-676274520, 10);
		this.Setting039 = new CacheKey(1706350246, 10);
		this.Setting051 = new CacheKey(-415308585, 10);
		this.Setting094 = new CacheKey(2013400701, 0);
		this.Setting207 = new CacheKey(-1015759399, 10);
		this.Setting072 = new CacheKey(723959375, 0);
		this.Setting190 = new CacheKey(-1416935791, 10);
		this.Setting148 = new CacheKey(341739394, 10);
		this.Setting180 = new CacheKey(175351816, 12);
		this.Setting113 = new CacheKey(1109903640, 10);
		this.Setting126 = new CacheKey(-587619970, 10);
		this.Setting123 = new CacheKey(-926467971, 10);
		this.Setting146 = new CacheKey(-399943397, 10);
		this.Setting115 = new CacheKey(592119335, 0);
		this.Setting105 = new CacheKey(1699376945, 0);
		this.Setting129 = new CacheKey(-949128087, 10);
		this.Setting068 = new CacheKey(-1304387274, 10);
		this.Setting006 = new CacheKey(-1750375532, 10);
		this.Setting211 = new CacheKey(1315380767, 10);
		this.Setting043 = new CacheKey(318068854, 10);
		this.Setting116 = new CacheKey(208517454, 10);
		// This key also takes a second argument outside the common values. The class only stores
		// the built CacheKey and never inspects either argument, so any meaning the values have
		// lies with CacheKey and its users.
		this.Setting209 = new CacheKey(-1344747879, 8);
		this.Setting061 = new CacheKey(-10066421, 10);
		this.Setting032 = new CacheKey(-461287685, 10);
		this.Setting120 = new CacheKey(894077117, 10);
		this.Setting028 = new CacheKey(1465884887, 10);
		this.Setting063 = new CacheKey(781133583, 10);
		this.Setting158 = new CacheKey(167024256, 10);
		this.Setting027 = new CacheKey(-1084561059, 10);
		this.Setting194 = new CacheKey(107497291, 10);
		this.Setting112 = new CacheKey(2062449757, 6);
		this.Setting073 = new CacheKey(627446204, 5);
		this.Setting044 = new CacheKey(-621169916, 10);
		this.Setting198 = new CacheKey(-1743801982, 10);
		this.Setting169 = new CacheKey(1797570757, 12);
		this.Setting206 = new CacheKey(1003501084, 0);
		this.Setting056 = new CacheKey(-904267789, 10);
		this.Setting088 = new CacheKey(-1446745345, 10);
		this.Setting167 = new CacheKey(-1726554618, 10);
		this.Setting153 = new CacheKey(-404943370, 12);
		this.Setting205 = new CacheKey(107600531, 10);
		this.Setting201 = new CacheKey(-1146664987, 10);
		this.Setting172 = new CacheKey(-866191349, 10);
		this.Setting139 = new CacheKey(506967685, 10);
		this.Setting059 = new CacheKey(-2066132204, 10);
		this.Setting212 = new CacheKey(173740245, 0);
		this.Setting084 = new CacheKey(476960897, 10);
		this.Setting174 = new CacheKey(-1278692541, 10);
		this.Setting155 = new CacheKey(-668421114, 10);
		this.Setting127 = new CacheKey(-1559539737, 10);
		this.Setting089 = new CacheKey(-1765764690, 10);
		this.Setting131 = new CacheKey(22150478, 10);
		this.Setting191 = new CacheKey(1084785822, 10);
		this.Setting140 = new CacheKey(-1997520438, 5);
		this.Setting173 = new CacheKey(757755323, 10);
		this.Setting193 = new CacheKey(-1601626846, 10);
		this.Setting136 = new CacheKey(538165888, 10);
		this.Setting003 = new CacheKey(63337360, 10);
		this.Setting097 = new CacheKey(-758587737, 10);
		this.Setting114 = new CacheKey(1633462718, 9);
		this.Setting053 = new CacheKey(-1458406698, 12);
		this.Setting060 = new CacheKey(-1637948726, 9);
		this.Setting142 = new CacheKey(849848039, 10);
		this.Setting177 = new CacheKey(-216987694, 10);
		this.Setting181 = new CacheKey(1019176427, 0);
		this.Setting117 = new CacheKey(-535321280, 0);
		this.Setting200 = new CacheKey(1897192623, 5);
		this.Setting037 = new CacheKey(-1570983098, 10);
		this.Setting057 = new CacheKey(1961052386, 10);
		this.Setting045 = new CacheKey(526764322, 12);
		this.Setting078 = new CacheKey(1461636419, 10);
		this.Setting135 = new CacheKey(-409069322, 10);
		this.Setting017 = new CacheKey(288830534, 10);
		this.Setting182 = new CacheKey(-1294759370, 10);
		this.Setting090 = new CacheKey(1185643012, 12);
		this.Setting156 = new CacheKey(-1229768208, 10);
		this.Setting103 = new CacheKey(628343800, 10);
		this.Setting079 = new CacheKey(-1060740685, 10);
		this.Setting184 = new CacheKey(-1111981938, 10);
		this.Setting048 = new CacheKey(1456655072, 10);
		this.Setting030 = new CacheKey(197365530, 12);
		this.Setting197 = new CacheKey(-1618207051, 10);
		this.Setting107 = new CacheKey(-872533073, 10);
		this.Setting081 = new CacheKey(-723818755, 10);
		this.Setting004 = new CacheKey(-1019199293, 10);
		this.Setting099 = new CacheKey(877451890, 10);
		this.Setting183 = new CacheKey(-473121423, 10);
		this.Setting055 = new CacheKey(-1078449915, 0);
		this.Setting014 = new CacheKey(-1857276655, 12);
		this.Setting104 = new CacheKey(-1512575386, 10);
		this.Setting185 = new CacheKey(1528352458, 10);
		this.Setting101 = new CacheKey(-798061364, 10);
		this.Setting096 = new CacheKey(-1248289918, 0);
		this.Setting130 = new CacheKey(2130057693, 0);
		this.Setting171 = new CacheKey(470742295, 10);
		this.Setting011 = new CacheKey(-1113926962, 10);
		this.Setting070 = new CacheKey(-1130554148, 0);
		this.Setting178 = new CacheKey(1783499640, 0);
		this.Setting047 = new CacheKey(606978982, 10);
		this.Setting013 = new CacheKey(707155, 9);
		this.Setting052 = new CacheKey(-237494549, 10);
		this.Setting121 = new CacheKey(901422872, 10);
		this.Setting026 = new CacheKey(1759411260, 10);
		// Here the second argument is 1. As on every other line, nothing in this class checks or
		// interprets it; the value is simply passed on.
		this.Setting041 = new CacheKey(373980456, 1);
		this.Setting012 = new CacheKey(-233196731, 10);
		this.Setting170 = new CacheKey(-1117969846, 5);
		this.Setting215 = new CacheKey(1875594511, 10);
		this.Setting187 = new CacheKey(1133464368, 10);
		this.Setting049 = new CacheKey(1744298294, 12);
		this.Setting029 = new CacheKey(1948556466, 10);
		// Setting001, the lowest-numbered field, is assigned near the end of the sequence. This
		// shows there is no tie between the order of assignment and the field numbering.
		this.Setting001 = new CacheKey(683551391, 0);
		this.Setting040 = new CacheKey(984925702, 10);
		this.Setting091 = new CacheKey(868798120, 10);
		this.Setting164 = new CacheKey(1378477225, 10);
		this.Setting144 = new CacheKey(462156957, 10);
		this.Setting162 = new CacheKey(1610125784, 10);
		this.Setting161 = new CacheKey(1508392849, 12);
		this.Setting202 = new CacheKey(1596388648, 10);
		this.Setting192 = new CacheKey(-670346235, 10);
		this.Setting007 = new CacheKey(-1999883419, 12);
		this.Setting058 = new CacheKey(1849831851, 10);
		this.Setting095 = new CacheKey(-1151716530, 10);
		this.Setting109 = new CacheKey(-237112502, 10);
		// This is the last assignment. After it the constructor returns, and every key field is
		// fixed for the life of the instance. The flag stays false until a caller invokes SetFlag.
		this.Setting159 = new CacheKey(1375362578, 10);
	}
}
