/// <summary>
/// Holds a fixed set of 215 fk objects, each constructed with two integer arguments, together with
/// one boolean flag that callers read and write through IsFlagged and SetFlagged. Every fk field is
/// created by its initializer when a DescriptorTable is constructed, in declaration order, so each
/// table gets its own objects rather than sharing them with other instances. No method here reads
/// the fk fields; other code reaches them directly as public readonly fields.
/// </summary>
internal sealed class DescriptorTable
{
    /// <summary>
    /// The first argument varies widely across entries, including negative values, while the second
    /// stays between 0 and 12 and is most often 10. Arguments are passed through unchanged, so
    /// editing one entry affects only that field's object.
    /// </summary>
    public readonly fk Descriptor001 = new fk(657030574, 10);
    public readonly fk Descriptor002 = new fk(484461368, 10);
    public readonly fk Descriptor003 = new fk(635700996, 10);
    public readonly fk Descriptor004 = new fk(1917223621, 8);
    public readonly fk Descriptor005 = new fk(1959321699, 10);
    public readonly fk Descriptor006 = new fk(835219949, 10);
    public readonly fk Descriptor007 = new fk(12170116, 12);
    public readonly fk Descriptor008 = new fk(-467098947, 10);
    public readonly fk Descriptor009 = new fk(-774631688, 10);
    public readonly fk Descriptor010 = new fk(165915130, 10);
    public readonly fk Descriptor011 = new fk(-55850896, 10);
    public readonly fk Descriptor012 = new fk(1703845784, 10);
    public readonly fk Descriptor013 = new fk(-1317636284, 10);
    public readonly fk Descriptor014 = new fk(-1100970116, 10);
    public readonly fk Descriptor015 = new fk(-1231167907, 10);
    public readonly fk Descriptor016 = new fk(1393256635, 10);
    public readonly fk Descriptor017 = new fk(2014507750, 10);
    public readonly fk Descriptor018 = new fk(-186718819, 10);
    public readonly fk Descriptor019 = new fk(1731659230, 10);
    public readonly fk Descriptor020 = new fk(1830761124, 10);
    public readonly fk Descriptor021 = new fk(-834541253, 12);
    public readonly fk Descriptor022 = new fk(1314955809, 1);
    public readonly fk Descriptor023 = new fk(1064545011, 10);
    public readonly fk Descriptor024 = new fk(1800991730, 10);
    public readonly fk Descriptor025 = new fk(-1691086864, 10);
    public readonly fk Descriptor026 = new fk(915635928, 1);
    public readonly fk Descriptor027 = new fk(1485088484, 10);
    public readonly fk Descriptor028 = new fk(-738585967, 10);
    public readonly fk Descriptor029 = new fk(439452248, 10);
    public readonly fk Descriptor030 = new fk(225736395, 10);
    public readonly fk Descriptor031 = new fk(556089675, 10);
    public readonly fk Descriptor032 = new fk(956787061, 10);
    public readonly fk Descriptor033 = new fk(117819996, 10);
    public readonly fk Descriptor034 = new fk(1327626158, 10);
    public readonly fk Descriptor035 = new fk(829260537, 10);
    public readonly fk Descriptor036 = new fk(1650702135, 1);
    public readonly fk Descriptor037 = new fk(-37451283, 10);
    public readonly fk Descriptor038 = new fk(687749366, 1);
    public readonly fk Descriptor039 = new fk(-213997926, 12);
    public readonly fk Descriptor040 = new fk(-2121205179, 3);
    public readonly fk Descriptor041 = new fk(-1429783632, 1);
    public readonly fk Descriptor042 = new fk(1270515729, 1);
    public readonly fk Descriptor043 = new fk(-1353146253, 12);
    public readonly fk Descriptor044 = new fk(-1752432994, 10);
    public readonly fk Descriptor045 = new fk(-603729968, 10);
    public readonly fk Descriptor046 = new fk(1097356431, 10);
    public readonly fk Descriptor047 = new fk(-1783387935, 10);
    public readonly fk Descriptor048 = new fk(-2005895301, 10);
    public readonly fk Descriptor049 = new fk(-536893389, 10);
    public readonly fk Descriptor050 = new fk(221833550, 10);
    public readonly fk Descriptor051 = new fk(-2022482408, 1);
    public readonly fk Descriptor052 = new fk(1374879512, 1);
    public readonly fk Descriptor053 = new fk(218235165, 10);
    public readonly fk Descriptor054 = new fk(-326108967, 10);
    public readonly fk Descriptor055 = new fk(-1862714396, 6);
    public readonly fk Descriptor056 = new fk(-1177366625, 1);
    public readonly fk Descriptor057 = new fk(935023826, 10);
    public readonly fk Descriptor058 = new fk(939239574, 10);
    public readonly fk Descriptor059 = new fk(-2117712769, 10);
    public readonly fk Descriptor060 = new fk(1897600034, 10);
    public readonly fk Descriptor061 = new fk(1090097678, 10);
    public readonly fk Descriptor062 = new fk(-121644028, 10);
    public readonly fk Descriptor063 = new fk(-228347507, 12);
    public readonly fk Descriptor064 = new fk(-524107622, 10);
    public readonly fk Descriptor065 = new fk(-2106147375, 10);
    /// <summary>
    /// The only field here that can change after construction. It has no initializer, so it starts
    /// false, and its position among the descriptor fields has no effect on how they are
    /// initialized.
    /// </summary>
    private bool flagged;
    public readonly fk Descriptor066 = new fk(949397143, 12);
    public readonly fk Descriptor067 = new fk(300418106, 10);
    public readonly fk Descriptor068 = new fk(533588037, 10);
    public readonly fk Descriptor069 = new fk(1692925557, 1);
    public readonly fk Descriptor070 = new fk(-1007452072, 1);
    public readonly fk Descriptor071 = new fk(2051887829, 10);
    public readonly fk Descriptor072 = new fk(1193848997, 10);
    public readonly fk Descriptor073 = new fk(-89010214, 10);
    public readonly fk Descriptor074 = new fk(1731559757, 1);
    public readonly fk Descriptor075 = new fk(-2057758050, 10);
    public readonly fk Descriptor076 = new fk(-1829103944, 10);
    public readonly fk Descriptor077 = new fk(348110054, 10);
    public readonly fk Descriptor078 = new fk(-1289434955, 10);
    public readonly fk Descriptor079 = new fk(473187232, 12);
    public readonly fk Descriptor080 = new fk(1263302287, 10);
    public readonly fk Descriptor081 = new fk(914198146, 10);
    public readonly fk Descriptor082 = new fk(-592419187, 10);
    public readonly fk Descriptor083 = new fk(1746449851, 10);
    public readonly fk Descriptor084 = new fk(-2098468634, 10);
    public readonly fk Descriptor085 = new fk(-1687583909, 10);
    public readonly fk Descriptor086 = new fk(-2009747361, 10);
    public readonly fk Descriptor087 = new fk(1785134626, 12);
    public readonly fk Descriptor088 = new fk(-1043446266, 10);
    public readonly fk Descriptor089 = new fk(1622986415, 10);
    public readonly fk Descriptor090 = new fk(1597687698, 10);
    public readonly fk Descriptor091 = new fk(310721059, 10);
    public readonly fk Descriptor092 = new fk(1818472978, 1);
    public readonly fk Descriptor093 = new fk(946828117, 10);
    public readonly fk Descriptor094 = new fk(473814749, 10);
    public readonly fk Descriptor095 = new fk(570580845, 10);
    public readonly fk Descriptor096 = new fk(674280265, 10);
    public readonly fk Descriptor097 = new fk(-1995428878, 10);
    public readonly fk Descriptor098 = new fk(797081009, 10);
    public readonly fk Descriptor099 = new fk(407650728, 10);
    public readonly fk Descriptor100 = new fk(2134434875, 10);
    public readonly fk Descriptor101 = new fk(-189922694, 3);
    public readonly fk Descriptor102 = new fk(-487353443, 7);
    public readonly fk Descriptor103 = new fk(-1844419943, 10);
    public readonly fk Descriptor104 = new fk(1669373743, 10);
    public readonly fk Descriptor105 = new fk(-585361586, 10);
    public readonly fk Descriptor106 = new fk(1695886642, 1);
    public readonly fk Descriptor107 = new fk(-108088778, 1);
    public readonly fk Descriptor108 = new fk(-17511011, 10);
    public readonly fk Descriptor109 = new fk(2063548717, 10);
    public readonly fk Descriptor110 = new fk(1873362105, 3);
    public readonly fk Descriptor111 = new fk(-855870581, 1);
    public readonly fk Descriptor112 = new fk(-1040461581, 10);
    public readonly fk Descriptor113 = new fk(-206028365, 10);
    public readonly fk Descriptor114 = new fk(-1868637842, 10);
    public readonly fk Descriptor115 = new fk(415129487, 1);
    public readonly fk Descriptor116 = new fk(-518565676, 10);
    public readonly fk Descriptor117 = new fk(-644159214, 10);
    public readonly fk Descriptor118 = new fk(771349589, 3);
    public readonly fk Descriptor119 = new fk(2124503749, 10);
    public readonly fk Descriptor120 = new fk(-392471048, 10);
    public readonly fk Descriptor121 = new fk(256737882, 1);
    public readonly fk Descriptor122 = new fk(-1960855053, 10);
    public readonly fk Descriptor123 = new fk(-627365443, 1);
    public readonly fk Descriptor124 = new fk(634025330, 10);
    public readonly fk Descriptor125 = new fk(-130836609, 10);
    public readonly fk Descriptor126 = new fk(-1356717885, 10);
    public readonly fk Descriptor127 = new fk(1501411501, 10);
    public readonly fk Descriptor128 = new fk(1415676477, 10);
    public readonly fk Descriptor129 = new fk(-830780192, 10);
    public readonly fk Descriptor130 = new fk(2019241008, 10);
    public readonly fk Descriptor131 = new fk(1978571378, 10);
    public readonly fk Descriptor132 = new fk(960440577, 4);
    public readonly fk Descriptor133 = new fk(-533126949, 10);
    public readonly fk Descriptor134 = new fk(-37698911, 1);
    public readonly fk Descriptor135 = new fk(-1137700344, 10);
    public readonly fk Descriptor136 = new fk(1017999908, 1);
    public readonly fk Descriptor137 = new fk(-93233024, 10);
    public readonly fk Descriptor138 = new fk(-743208066, 1);
    public readonly fk Descriptor139 = new fk(1082465690, 10);
    public readonly fk Descriptor140 = new fk(596932843, 10);
    public readonly fk Descriptor141 = new fk(-1150334631, 12);
    public readonly fk Descriptor142 = new fk(1431986662, 1);
    public readonly fk Descriptor143 = new fk(-1411823746, 12);
    public readonly fk Descriptor144 = new fk(1253024043, 10);
    public readonly fk Descriptor145 = new fk(-428402276, 10);
    public readonly fk Descriptor146 = new fk(1221783314, 10);
    public readonly fk Descriptor147 = new fk(1242117750, 10);
    public readonly fk Descriptor148 = new fk(369338645, 10);
    public readonly fk Descriptor149 = new fk(2086865758, 1);
    public readonly fk Descriptor150 = new fk(-1654611726, 10);
    public readonly fk Descriptor151 = new fk(-17975736, 10);
    public readonly fk Descriptor152 = new fk(-1281609200, 10);
    public readonly fk Descriptor153 = new fk(-1477928657, 10);
    public readonly fk Descriptor154 = new fk(1406222560, 10);
    public readonly fk Descriptor155 = new fk(1346634313, 10);
    public readonly fk Descriptor156 = new fk(1832420130, 10);
    public readonly fk Descriptor157 = new fk(455142186, 10);
    public readonly fk Descriptor158 = new fk(-1072942592, 6);
    public readonly fk Descriptor159 = new fk(379728610, 7);
    public readonly fk Descriptor160 = new fk(276866182, 8);
    public readonly fk Descriptor161 = new fk(-824220584, 10);
    /// <summary>
    /// This entry passes 0 as its second argument, lower than any other entry in the table.
    /// </summary>
    public readonly fk Descriptor162 = new fk(840006716, 0);
    public readonly fk Descriptor163 = new fk(-408525972, 10);
    public readonly fk Descriptor164 = new fk(-687617998, 1);
    public readonly fk Descriptor165 = new fk(1347589254, 1);
    public readonly fk Descriptor166 = new fk(-1434547062, 1);
    public readonly fk Descriptor167 = new fk(1443874700, 10);
    public readonly fk Descriptor168 = new fk(-288026884, 10);
    public readonly fk Descriptor169 = new fk(1814786093, 10);
    public readonly fk Descriptor170 = new fk(-1091684024, 12);
    public readonly fk Descriptor171 = new fk(1118097102, 10);
    public readonly fk Descriptor172 = new fk(1819829106, 10);
    public readonly fk Descriptor173 = new fk(-714104259, 7);
    public readonly fk Descriptor174 = new fk(2108904213, 10);
    public readonly fk Descriptor175 = new fk(133620303, 10);
    public readonly fk Descriptor176 = new fk(1720328940, 10);
    public readonly fk Descriptor177 = new fk(-2068436563, 10);
    public readonly fk Descriptor178 = new fk(-343067998, 11);
    public readonly fk Descriptor179 = new fk(624683869, 10);
    public readonly fk Descriptor180 = new fk(-893129393, 10);
    public readonly fk Descriptor181 = new fk(-1084958829, 5);
    public readonly fk Descriptor182 = new fk(2046415137, 7);
    public readonly fk Descriptor183 = new fk(-920933895, 10);
    public readonly fk Descriptor184 = new fk(-303155613, 10);
    public readonly fk Descriptor185 = new fk(-1464694186, 7);
    public readonly fk Descriptor186 = new fk(907662056, 10);
    public readonly fk Descriptor187 = new fk(392315285, 10);
    public readonly fk Descriptor188 = new fk(1616661217, 10);
    public readonly fk Descriptor189 = new fk(1088351765, 10);
    public readonly fk Descriptor190 = new fk(546074678, 1);
    public readonly fk Descriptor191 = new fk(1556952939, 1);
    public readonly fk Descriptor192 = new fk(-1509638481, 1);
    public readonly fk Descriptor193 = new fk(917178275, 12);
    public readonly fk Descriptor194 = new fk(954988918, 10);
    public readonly fk Descriptor195 = new fk(1601271576, 3);
    public readonly fk Descriptor196 = new fk(-1134264593, 10);
    public readonly fk Descriptor197 = new fk(1067978980, 10);
    public readonly fk Descriptor198 = new fk(-721073864, 12);
    public readonly fk Descriptor199 = new fk(879532514, 10);
    public readonly fk Descriptor200 = new fk(730901366, 10);
    public readonly fk Descriptor201 = new fk(112968913, 10);
    public readonly fk Descriptor202 = new fk(-1023075120, 10);
    public readonly fk Descriptor203 = new fk(-1450059988, 3);
    public readonly fk Descriptor204 = new fk(145212540, 10);
    public readonly fk Descriptor205 = new fk(-2018969226, 10);
    public readonly fk Descriptor206 = new fk(-104496679, 1);
    public readonly fk Descriptor207 = new fk(-576559527, 10);
    public readonly fk Descriptor208 = new fk(843984135, 10);
    public readonly fk Descriptor209 = new fk(1611998053, 1);
    public readonly fk Descriptor210 = new fk(1973639588, 10);
    public readonly fk Descriptor211 = new fk(-1689666675, 10);
    public readonly fk Descriptor212 = new fk(725882695, 12);
    public readonly fk Descriptor213 = new fk(2114140956, 10);
    public readonly fk Descriptor214 = new fk(-2011294292, 7);
    public readonly fk Descriptor215 = new fk(946802726, 1);

    /// <summary>
    /// Returns whatever SetFlagged last stored on this instance, or false if it was never called.
    /// </summary>
    public bool IsFlagged()
    {
        return flagged;
    }

    /// <summary>
    /// Overwrites the flag unconditionally; setting the same value again changes nothing.
    /// </summary>
    public void SetFlagged(bool value)
    {
        flagged = value;
    }
}
