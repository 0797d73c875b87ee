/// <summary>
/// Drawing file format releases in order, so versions compare by value. TextUtilities and
/// CodeTables.NameTable are indexed by these values; R_INVALID and R_AFTER mark the ends.
/// </summary>
internal enum FormatVersion
{
    R_INVALID,
    R_1_1,
    R_1_2,
    R_1_3,
    R_1_4,
    R_1_402b,
    V20,
    R_2_1,
    R_2_21,
    R_2_22,
    R_2_4,
    R_2_5,
    R_2_6,
    R_9,
    R_9c1,
    R_10,
    R_10c1,
    R_10c2,
    R_11,
    R_12,
    R_12c1,
    Release13,
    R_13c3,
    Release14,
    Release2000,
    Release2004,
    Release2007,
    Release2010,
    Release2013,
    Version2018,
    R_AFTER
}
