sealed partial class CacheSlots {
/// <summary>
/// Holds 205 static CacheSlot fields and nothing else: no methods, no static constructor and no
/// field initializers. Each field therefore keeps the default value of CacheSlot until code inside
/// CacheSlots assigns it, and first touching SlotRegistry runs no setup code. A nested type
/// declared without an access modifier is private, so these public fields can be reached only from
/// CacheSlots itself (any of its partial parts) and types nested in it.
/// </summary>
static class SlotRegistry {
/// <summary>
/// Slot001 starts a run of fields numbered 001 to 205 with three-digit zero padding. Each name
/// sorts in numeric order under an ordinal string comparison, so Slot009 sorts before Slot010.
/// </summary>
public static CacheSlot Slot001;
public static CacheSlot Slot002;
public static CacheSlot Slot003;
public static CacheSlot Slot004;
public static CacheSlot Slot005;
public static CacheSlot Slot006;
public static CacheSlot Slot007;
public static CacheSlot Slot008;
public static CacheSlot Slot009;
public static CacheSlot Slot010;
public static CacheSlot Slot011;
public static CacheSlot Slot012;
public static CacheSlot Slot013;
public static CacheSlot Slot014;
public static CacheSlot Slot015;
public static CacheSlot Slot016;
public static CacheSlot Slot017;
public static CacheSlot Slot018;
public static CacheSlot Slot019;
public static CacheSlot Slot020;
public static CacheSlot Slot021;
public static CacheSlot Slot022;
public static CacheSlot Slot023;
public static CacheSlot Slot024;
public static CacheSlot Slot025;
public static CacheSlot Slot026;
public static CacheSlot Slot027;
public static CacheSlot Slot028;
public static CacheSlot Slot029;
public static CacheSlot Slot030;
public static CacheSlot Slot031;
public static CacheSlot Slot032;
public static CacheSlot Slot033;
public static CacheSlot Slot034;
public static CacheSlot Slot035;
public static CacheSlot Slot036;
public static CacheSlot Slot037;
public static CacheSlot Slot038;
public static CacheSlot Slot039;
public static CacheSlot Slot040;
public static CacheSlot Slot041;
public static CacheSlot Slot042;
public static CacheSlot Slot043;
public static CacheSlot Slot044;
public static CacheSlot Slot045;
public static CacheSlot Slot046;
public static CacheSlot Slot047;
public static CacheSlot Slot048;
public static CacheSlot Slot049;
public static CacheSlot Slot050;
public static CacheSlot Slot051;
/// <summary>
/// The fields are not readonly, so any code that can see SlotRegistry may replace a slot at any
/// time. Nothing in this class coordinates concurrent reads and writes of the same field.
/// </summary>
public static CacheSlot Slot052;
public static CacheSlot Slot053;
public static CacheSlot Slot054;
public static CacheSlot Slot055;
public static CacheSlot Slot056;
public static CacheSlot Slot057;
public static CacheSlot Slot058;
public static CacheSlot Slot059;
public static CacheSlot Slot060;
public static CacheSlot Slot061;
public static CacheSlot Slot062;
public static CacheSlot Slot063;
public static CacheSlot Slot064;
public static CacheSlot Slot065;
public static CacheSlot Slot066;
public static CacheSlot Slot067;
public static CacheSlot Slot068;
public static CacheSlot Slot069;
public static CacheSlot Slot070;
public static CacheSlot Slot071;
public static CacheSlot Slot072;
public static CacheSlot Slot073;
public static CacheSlot Slot074;
public static CacheSlot Slot075;
public static CacheSlot Slot076;
public static CacheSlot Slot077;
public static CacheSlot Slot078;
public static CacheSlot Slot079;
public static CacheSlot Slot080;
public static CacheSlot Slot081;
public static CacheSlot Slot082;
public static CacheSlot Slot083;
public static CacheSlot Slot084;
public static CacheSlot Slot085;
public static CacheSlot Slot086;
public static CacheSlot Slot087;
public static CacheSlot Slot088;
public static CacheSlot Slot089;
public static CacheSlot Slot090;
public static CacheSlot Slot091;
public static CacheSlot Slot092;
public static CacheSlot Slot093;
public static CacheSlot Slot094;
public static CacheSlot Slot095;
public static CacheSlot Slot096;
public static CacheSlot Slot097;
public static CacheSlot Slot098;
public static CacheSlot Slot099;
/// <summary>
/// The padding stays at three digits past 099. For example, Slot100 follows Slot099 directly, and
/// every name is the same length as Slot001.
/// </summary>
public static CacheSlot Slot100;
public static CacheSlot Slot101;
public static CacheSlot Slot102;
public static CacheSlot Slot103;
public static CacheSlot Slot104;
public static CacheSlot Slot105;
public static CacheSlot Slot106;
public static CacheSlot Slot107;
public static CacheSlot Slot108;
public static CacheSlot Slot109;
public static CacheSlot Slot110;
public static CacheSlot Slot111;
public static CacheSlot Slot112;
public static CacheSlot Slot113;
public static CacheSlot Slot114;
public static CacheSlot Slot115;
public static CacheSlot Slot116;
public static CacheSlot Slot117;
public static CacheSlot Slot118;
public static CacheSlot Slot119;
public static CacheSlot Slot120;
public static CacheSlot Slot121;
public static CacheSlot Slot122;
public static CacheSlot Slot123;
public static CacheSlot Slot124;
public static CacheSlot Slot125;
public static CacheSlot Slot126;
public static CacheSlot Slot127;
public static CacheSlot Slot128;
public static CacheSlot Slot129;
public static CacheSlot Slot130;
public static CacheSlot Slot131;
public static CacheSlot Slot132;
public static CacheSlot Slot133;
public static CacheSlot Slot134;
public static CacheSlot Slot135;
public static CacheSlot Slot136;
public static CacheSlot Slot137;
public static CacheSlot Slot138;
public static CacheSlot Slot139;
public static CacheSlot Slot140;
public static CacheSlot Slot141;
public static CacheSlot Slot142;
public static CacheSlot Slot143;
public static CacheSlot Slot144;
public static CacheSlot Slot145;
public static CacheSlot Slot146;
public static CacheSlot Slot147;
public static CacheSlot Slot148;
public static CacheSlot Slot149;
public static CacheSlot Slot150;
public static CacheSlot Slot151;
public static CacheSlot Slot152;
/// <summary>
/// Every slot is a separate static field rather than an array element. A slot is therefore read or
/// written by its field name, and no index can select one at run time from here.
/// </summary>
public static CacheSlot Slot153;
public static CacheSlot Slot154;
public static CacheSlot Slot155;
public static CacheSlot Slot156;
public static CacheSlot Slot157;
public static CacheSlot Slot158;
public static CacheSlot Slot159;
public static CacheSlot Slot160;
public static CacheSlot Slot161;
public static CacheSlot Slot162;
public static CacheSlot Slot163;
public static CacheSlot Slot164;
public static CacheSlot Slot165;
public static CacheSlot Slot166;
public static CacheSlot Slot167;
public static CacheSlot Slot168;
public static CacheSlot Slot169;
public static CacheSlot Slot170;
public static CacheSlot Slot171;
public static CacheSlot Slot172;
public static CacheSlot Slot173;
public static CacheSlot Slot174;
public static CacheSlot Slot175;
public static CacheSlot Slot176;
public static CacheSlot Slot177;
public static CacheSlot Slot178;
public static CacheSlot Slot179;
public static CacheSlot Slot180;
public static CacheSlot Slot181;
public static CacheSlot Slot182;
public static CacheSlot Slot183;
public static CacheSlot Slot184;
public static CacheSlot Slot185;
public static CacheSlot Slot186;
public static CacheSlot Slot187;
public static CacheSlot Slot188;
public static CacheSlot Slot189;
public static CacheSlot Slot190;
public static CacheSlot Slot191;
public static CacheSlot Slot192;
public static CacheSlot Slot193;
public static CacheSlot Slot194;
public static CacheSlot Slot195;
public static CacheSlot Slot196;
public static CacheSlot Slot197;
public static CacheSlot Slot198;
public static CacheSlot Slot199;
public static CacheSlot Slot200;
public static CacheSlot Slot201;
public static CacheSlot Slot202;
public static CacheSlot Slot203;
public static CacheSlot Slot204;
/// <summary>
/// Slot205 is the last field, and the closing brace on this line ends SlotRegistry. Adding a slot
/// means declaring another named field with the next padded number, such as Slot206, because there
/// is no array, count or index to extend. Removing or renaming a field changes every place in
/// CacheSlots that names it.
/// </summary>
public static CacheSlot Slot205; }
}
