internal sealed partial class DecodeState
{
    /// <summary>
    /// Version is a plain unsigned 32-bit field with no checks here. A newly constructed
    /// DecodeState reads 0, so code that branches on it cannot tell an unset state from a version
    /// whose value is 0.
    /// </summary>
    public uint Version;

    /// <summary>
    /// FieldSlots groups the typed slots into one value type with 81 members: 72 numbered SlotNN
    /// fields and 9 named after their own types. Because it is a struct, reading it out of Slots
    /// into a local, a parameter or a return value copies all 81 members. Setting a member on such
    /// a copy leaves the DecodeState unchanged unless the copy is written back or the struct is
    /// reached by ref.
    /// </summary>
    public struct FieldSlots
    {
        /// <summary>
        /// DebuggerBrowsable with Never hides the member from debugger variable windows such as
        /// Locals and Autos. It has no effect at run time: the field is still read and written as
        /// usual and can be inspected by naming it in a watch expression. Every member of
        /// FieldSlots carries this attribute, but the fields of DecodeState itself do not.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zRF4X3AQ2Z5LLJMQNN3Q9NBPCFSMRL332X3_ejd Slot01;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zUNJK6T9DBK6S4CR85JL3KP24E6SU2NLMSW_ejd Slot02;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zXZRC2XJP3GEG6XHESSSMFYH485K26WCKT3BH3ULM_ejd Slot03;

        /// <summary>
        /// TextStyle and DefaultHandler sit at positions 4 and 5 and are named after their types,
        /// unlike the numbered slots around them. Code reaches them as Slots.TextStyle and
        /// Slots.DefaultHandler.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public TextStyle TextStyle;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public DefaultHandler DefaultHandler;

        /// <summary>
        /// The SlotNN numbers count positions in the struct, including the positions taken by named
        /// members. That is why Slot03 is followed by TextStyle and DefaultHandler, and then by
        /// Slot06 rather than Slot04. Adding or moving a member therefore leaves later numbers out
        /// of step with their positions.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zEW4VHKMMBA9HJ4YSNRXFYKACKKAQ_ejd Slot06;

        /// <summary>
        /// ReferenceLink takes position 7, so there is no Slot07.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ReferenceLink ReferenceLink;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zX9TPPKVEDPZYQRT7MF2TV8Y6N9A6CRU2DQ_ejd Slot08;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z7AGLPVLJXDDWWY44CE54LPJCDEC7Z6NAWX_ejd Slot09;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zMY3W7GYV4S8VBN2727EPRL5Q7FJQ_ejd Slot10;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zG69AEX5KGD5F38UJWM8JGRC5EQ6U4FMM33_ejd Slot11;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z48ZNKT87RJPQCYPAKZJGU4Q2D69Q_ejd Slot12;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z3S2LREDCVHYUBZ7WXAJA5DG5HR4LLX325ZT8DV6P_ejd Slot13;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zQ5BCWPX9UH76LSHVMVZVNUBZYXCLHALY8S_ejd Slot14;

        /// <summary>
        /// FlagSet takes position 15, so the numbered run goes Slot14, FlagSet, Slot16.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public FlagSet FlagSet;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zQJDC7WVGPHJ5UXR4ZWKXFUDYF7M73U82NW_ejd Slot16;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zZ7ZCNCBF88PWC6XVHK53UW4MD4YUC76T55PJGQZ7_ejd Slot17;

        /// <summary>
        /// ColorTag takes position 18, between Slot17 and Slot19.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ColorTag ColorTag;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zXPBVTLSQMLD3VESDJSUR49VHSNKXM94DWCS8CH68_ejd Slot19;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z9HL2YM484DNMRK9CQF9GNCL9DP8A7K7MDELLXZ4W_ejd Slot20;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zW7WM6VY79ZAZADA55KBGQZ49RUKR48N6L9RRV8GEMX37A5Z_ejd Slot21;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z6Y7RN64BU5GFRU4SHCKWYUZXTUHQ_ejd Slot22;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zE7KNUBM93Y94KK862TQADJC42JHZFC7M6VJVFT4Y_ejd Slot23;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zSLCAKTCMKYMNZM4QXH3VPYTBUZ883W94RZ67Y5GN7KZFGP39X2E9D_ejd Slot24;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zGZD8PPGWV8CJLFES8K8GB4T6G6SQEGD6PY9KW65M_ejd Slot25;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zR24LWFMV8DGL8AD6E2YFGNK6RA577Q4CDNW69HB49B58CQZ_ejd Slot26;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zTJKKLQ93ZJCXP6XBN4S8YSB5K24VYGD4BJYJGL88_ejd Slot27;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zH9SMM2D4Y49J5JRJDQN7XB43EKHKWV8KDYE5JDAFPRPPGFE3RCE55_ejd Slot28;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zY6M5ALU4P9JPKBUFBFZZGQRQZRHUHRP7MEZBRQY9XHD3UUA_ejd Slot29;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zBRZRFNM9EMV797DB432BKY72VVKN44E6YQRTDVSFSKUFGK2_ejd Slot30;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zSKCZ2N393XQTYN5SMDG2F2SVN5358AQ6KW2MW92VJR3L6PH2DWYUUMLB3DQA_ejd Slot31;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z497KBCJH2YFEQDR36WK9LGQHFNJG4Y7R5Q2SFNP8_ejd Slot32;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zP4RC37DJRP77Z59X3XBYNMZ8JP396C5YTBC8UZUD9AUPD9SACTK34B9PH4M3Y3FRUW_ejd Slot33;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z2JPBM6QMXRTLR2G2QJSBPWDNCZJ2MM7PEHFH4BCH6SKBL9Q_ejd Slot34;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zXHSPLTB2V2JNKFFNBYB4HJ4T9AZBWK28VD9BNYSLMF2FK3JYDU845_ejd Slot35;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zEK2HPT32A7WNR5R2XU4653WESGB74K9PDYCG92JSBY5RCZ2_ejd Slot36;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zB4ZTPURPE3D8SL6SC49JXX73F5G4W38CAKGF7CEK9MMHHRWM5CW5LM8A2L9CBGCSUY9NBB6U_ejd Slot37;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zB4ZTPURPE3D8SL6SC49JXX73F3UY8J6MLX6PDG2KQWN4J3K5K3LQFE866WHA_ejd Slot38;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z3YGRMJ2L4AVUXBH77V2NWAW7VPVAU98BPB9VTDPJSR7Z77J8FZBW9587GJPQ_ejd Slot39;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zCFJ73HUQABFYWXZ3H6AP88QULVA2LUGCL5RWLFRTYMVBVPNG69AN3KZBPQ6YRRYTT8ZU7BZT_ejd Slot40;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z4WNQB2H7J5P5AG2EUN5H67HC97Z2EJT8ZF4ETY9YJMAFD735D2ARH4475XM85X6KVZP3VZNA_ejd Slot41;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zWJQDNLEYJMPUK4JR9PLRLVXK83NUTZQU58EJDRPKN7BTS724UFSXDD49VJQE8A9CKW_ejd Slot42;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zSUAXXWVZ6VX9572S57QX2FP5B425DGW33GJWDLPNHMQEH5GEGKTCPSL2USFF2V5YP9FZ5KGP_ejd Slot43;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z3MSJ58VRM4SRR2QCUEYP6Q8C646HAXFPHFGG94QYHUSQ3V93N6UQK94E7ZHTVNTTNW_ejd Slot44;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zEJAYRNARYTZ77EWWGNTFKUCVMHZA_ejd Slot45;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zYPKKQTHRRSMSBU54CJ4JXVG5JB8CLCRZPR7L82CAUH79239F5QH5Q5PZEJU4G2V4YA_ejd Slot46;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zFGVGQWTNQZP25SPU4VAK32NFKEU669T64T227JYFAXZWUDU4EDMYZ_ejd Slot47;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z43USSLCX9BAQXWCNHDTSVTTHUJUSFLF7CZXHJSY2S4UTSGFMPRPU9JJ289TC45TDKW_ejd Slot48;

        /// <summary>
        /// ChildContainer takes position 49, so Slot48 is followed by Slot50 with no Slot49.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public ChildContainer ChildContainer;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zPF9GQV7STGRQQDQBPR45Y8GB2NH6HVWMSPMQ6ZQZG6X83XWD9UC8Q_ejd Slot50;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zC6K33RXWTPLH8QCJKUF85PH6KC2PLEFBJSWUZK3L_ejd Slot51;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zXGK9EYZGP4EFCA5MW5KKMR6Z6YCFDMDSUW_ejd Slot52;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zA965LLXR8ZSW4G969K2ZB3EV7G3FEVS5MXVYYDVXUEFHHAZ_ejd Slot53;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z8LN5WC8EV68577YEVE4BX58SNUYYNQUBX9TLE2A4_ejd Slot54;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zN39S96TAPH754MCT4LJTKDTBRKRU92UAJC9D4Y5ASYV9KNQ_ejd Slot55;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zEFLFYENMJ4BM7R5JQ65TJX3APVYMF6Q4QP6V3CUMZPPVFCA_ejd Slot56;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z55AMA367Q5465KBS7HUSBQGC473A_ejd Slot57;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zRC4VEXC5A8GJB2BNW6TK4XZUXELKZXHA6E4K5ULRPB2UQ2J5K83XD_ejd Slot58;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zTNXSR9RK67YV85A56ZGGEBHT4AK54QUZC4RXSKTW_ejd Slot59;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zV78TD3S8E7R72WS8GHGRTKWWEQKZGCYZ6VTMVGGYM8TQZTSQRFUSZ_ejd Slot60;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zCKCRVJ56CEYXQGZESKSQNQ4Y4FZQ_ejd Slot61;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z9QEHDUFZRZYKJGNXY9TXXSTKNZEQ_ejd Slot62;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z95MBTXZSHWQZX2GP4YYW9HZNWZQKYTSCU8SFJFLA5N7S5CZ_ejd Slot63;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zQWFCDDWX6LWAEG88H4V5CAQHAGBVQ2B68EXBYFH4_ejd Slot64;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zRJLBVVSTWD29MPWQRGD7Y9PF5HSAAQMC5D9XXVM4FMKJKGAMTDKM5LWP3MAA_ejd Slot65;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zH99VA7EHKUXYLK3CZ8TT5YFASNKKBYX5AUCMJDYB6X3S3SBADXXDBALRH64Q_ejd Slot66;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zPQPTWZ8WM8G9ESF89VNW4VRP7VT5WX2F5ARQ8V6NASYDMGBE9QEVWJC7VLY7GHKLZA_ejd Slot67;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z8G97J8YMBB6MYKEALQHT8JA7QB32BNB3LRUVCSD8_ejd Slot68;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zBMH5PRCQCAG7RGLDYW4HRLZ2BKPZDM2HU7HY8HSC4TAN7VZ_ejd Slot69;

        /// <summary>
        /// MarkerNode takes position 70, between Slot69 and Slot71.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public MarkerNode MarkerNode;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zDTJUNLXGK2SYRSVFEHQSHXJLCZHL62AP5VTFNW98QVCDBNQ_ejd Slot71;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z4FPWX73PNFKV6KPTQELVJCVFWPXXNUURF85TRMHV3VDP8PA_ejd Slot72;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zULGSXD57JQ5LKY82XGC86XC6GHQQYZQDF2_ejd Slot73;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z93Y5X5QS5YKB72TQM5AZ28RJSHHDMPDLXKAXBCNY5ZCPGEZ3HNDPE_ejd Slot74;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zW6QL6TQ9YVVYE3HX6FCYSB7RYJZEBPBG53CR4KGM9AJLFTQ_ejd Slot75;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z8WH8CERDNZBNCSUCNEERGN794KYA_ejd Slot76;

        /// <summary>
        /// GroupNode takes position 77, between Slot76 and Slot78.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public GroupNode GroupNode;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zU5UC3D3S5MKBGR2UWHVXA2CDAXTMJ4ZDP5V8MRJS_ejd Slot78;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_z6W898T7U272RCCFC2SH9EDHW3GASSNU56FPL9EAB_ejd Slot79;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public dje_zBT7SWMRZ4A8YKQA5JEL694YGBRUH955GU3_ejd Slot80;

        /// <summary>
        /// EmptyNode is the 81st and last member and the only one placed after Slot80. Since
        /// FieldSlots is stored inline in DecodeState, each member added here enlarges every
        /// DecodeState object and every copy of Slots.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public EmptyNode EmptyNode;
    }

    /// <summary>
    /// Header is held directly as a field. Nothing in this class checks it against Version, Length
    /// or Checksum.
    /// </summary>
    public Header Header;

    /// <summary>
    /// Length is unsigned, so it cannot hold a negative count. Assigning it from an int such as
    /// Entries.Length needs a cast, and in an unchecked context a negative int wraps: -1 becomes
    /// 4294967295. Nothing in this class ties Length to the size of Entries, Children or Tokens, so
    /// the two can differ.
    /// </summary>
    public uint Length;

    /// <summary>
    /// Entries starts as null in a new DecodeState, so reading Entries.Length before assigning it
    /// throws NullReferenceException. Assigning an array stores a reference to it, so the caller
    /// and this state share one array, and element changes made through either are seen by both.
    /// </summary>
    public Cell[] Entries;

    /// <summary>
    /// Slots is embedded by value. At construction every member of FieldSlots takes its default:
    /// null for reference types and all-zero for value types. To change one member in place, write
    /// through the field, as in state.Slots.FlagSet = x. Going through a local copy does not change
    /// the state.
    /// </summary>
    public FieldSlots Slots;

    /// <summary>
    /// Root and Parent are independent fields. Setting one does not update the other or the
    /// Children array, so any code that relies on them agreeing must set all of them together.
    /// </summary>
    public ElementRef Root;

    /// <summary>
    /// Checksum is an unsigned 32-bit value. In the default unchecked context uint arithmetic wraps
    /// modulo 2^32, so 4294967295 + 1 gives 0, which matters if a sum is accumulated into this
    /// field. Nothing in this class computes or compares it.
    /// </summary>
    public uint Checksum;

    /// <summary>
    /// Children starts as null and, like Entries, holds a shared reference to whatever array is
    /// assigned to it. Nothing in this class keeps its elements consistent with Root or Parent.
    /// </summary>
    public ElementRef[] Children;

    /// <summary>
    /// Parent has the same type as Root and the entries of Children, and nothing in this class
    /// links the three.
    /// </summary>
    public ElementRef Parent;

    /// <summary>
    /// Prefix and Suffix default to '\0' until assigned. Each char is one UTF-16 code unit, so a
    /// character above U+FFFF needs two chars and cannot be held in either field.
    /// </summary>
    public char Prefix;

    public char Suffix;

    /// <summary>
    /// Tokens starts as null and holds a shared reference to any assigned array, like Entries and
    /// Children. DecodeState has no locking on any field, so threads that write these fields
    /// concurrently must coordinate outside this class.
    /// </summary>
    public Token[] Tokens;
}
