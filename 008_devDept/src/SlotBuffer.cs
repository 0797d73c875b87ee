/*
 * Holds two FloatVector4 values, a FloatVector4 array created only on first request, and a nested
 * value type made of 1027 FloatVector4 fields. GetTable creates the array the first time it is
 * called and stores it in Table, so later calls on the same variable return that same array.
 * ResetBlock takes a SlotBlock that the caller owns, by reference, and calls its Clear method on
 * it, so Clear acts on the caller's storage and not on a copy. Every field is hidden from debugger
 * variable windows. Because SlotBuffer is a struct, assigning it copies Primary and Secondary, but
 * once Table exists the copies share the one array.
 */
using System.Diagnostics;

/// <summary>
/// Value type, so a default or new SlotBuffer starts with Primary and Secondary at
/// default(FloatVector4) and Table null. Passing it by value copies the two vectors and the array
/// reference, not the array's elements.
/// </summary>
internal struct SlotBuffer
{
    /// <summary>
    /// First of the two inline vectors. The DebuggerBrowsable(Never) attribute, repeated on every
    /// field here, hides the member from debugger variable windows; the value can still be read and
    /// written normally in code.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FloatVector4 Primary;

    /// <summary>
    /// Second inline vector, stored directly in the struct next to Primary, so it is copied
    /// whenever the SlotBuffer is copied.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FloatVector4 Secondary;

    /// <summary>
    /// Null until GetTable runs, unless code in the same assembly assigns it directly, since the
    /// field is internal. Code that reads this field instead of calling GetTable must handle null.
    /// Any array assigned here is what GetTable returns from then on, whatever its length.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FloatVector4[] Table;

    /// <summary>
    /// Lazy accessor for Table: the first call on a variable allocates a 1025-element array and
    /// each later call returns that same array. Call it on a stored variable, such as a local, a
    /// field of a class or a ref. Called on a temporary copy, the new array is stored only in the
    /// copy, so the next call on the original allocates another array.
    /// </summary>
    public FloatVector4[] GetTable()
    {
        // Worked trace: on the first call Table is null, so the ?? operator creates new
        // FloatVector4[1025], with each element at default(FloatVector4). The assignment stores it
        // in Table and the same reference is returned. On the second call Table is not null, so ??
        // yields the existing array and assigns it back unchanged, with no allocation. If Table is
        // later set back to null, the next call allocates a fresh array and the old contents are
        // no longer reached through this field.
        return Table = Table ?? new FloatVector4[1025];
    }

    /// <summary>
    /// Does not read or change any SlotBuffer field; it only forwards to the block it is given. The
    /// ref parameter matters: SlotBlock holds 1027 FloatVector4 fields, so passing by value would
    /// copy all of them, and any change Clear made would land on that copy and be lost when the
    /// method returned.
    /// </summary>
    internal void ResetBlock(ref SlotBlock block)
    {
        // Runs Clear directly on the variable the caller passed by ref, so whatever Clear changes
        // is visible to the caller after ResetBlock returns.
        block.Clear();
    }

    /// <summary>
    /// Large fixed-size value type: its 1027 FloatVector4 fields are laid out one after another, so
    /// its size is 1027 times the size of FloatVector4. Assigning it, returning it or passing it by
    /// value copies every field, which is why ResetBlock takes it by ref. A default or new
    /// SlotBlock has every field at default(FloatVector4). SlotBuffer holds no SlotBlock field
    /// itself, so the storage always belongs to the caller.
    /// </summary>
    internal struct SlotBlock
    {
        /// <summary>
        /// First of the three cells that code outside this struct can reach by name; in declaration
        /// order it is field 1 of 1027.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FloatVector4 FirstCell;

        /// <summary>
        /// Second publicly reachable cell, field 2 in declaration order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FloatVector4 SecondCell;

        /// <summary>
        /// Third and last publicly reachable cell, field 3 in declaration order. Every field after
        /// it is private.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FloatVector4 ThirdCell;

        /// <summary>
        /// Start of the 1024 private cells, Cell0004 through Cell1027. Their numbering carries on
        /// after the three named cells, so each name's number is its position in declaration order;
        /// Cell0004 is field 4. Being private, they can be reached by name only from inside
        /// SlotBlock, yet they count toward the struct's size and are copied with it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0004;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0005;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0006;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0007;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0008;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0009;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0010;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0011;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0012;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0013;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0014;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0015;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0016;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0017;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0018;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0019;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0020;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0021;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0022;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0023;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0024;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0025;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0026;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0027;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0028;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0029;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0030;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0031;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0032;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0033;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0034;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0035;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0036;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0037;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0038;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0039;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0040;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0041;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0042;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0043;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0044;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0045;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0046;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0047;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0048;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0049;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0050;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0051;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0052;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0053;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0054;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0055;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0056;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0057;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0058;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0059;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0060;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0061;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0062;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0063;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0064;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0065;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0066;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0067;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0068;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0069;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0070;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0071;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0072;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0073;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0074;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0075;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0076;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0077;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0078;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0079;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0080;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0081;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0082;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0083;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0084;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0085;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0086;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0087;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0088;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0089;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0090;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0091;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0092;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0093;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0094;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0095;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0096;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0097;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0098;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0099;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0100;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0101;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0102;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0103;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0104;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0105;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0106;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0107;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0108;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0109;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0110;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0111;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0112;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0113;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0114;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0115;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0116;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0117;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0118;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0119;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0120;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0121;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0122;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0123;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0124;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0125;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0126;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0127;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0128;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0129;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0130;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0131;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0132;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0133;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0134;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0135;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0136;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0137;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0138;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0139;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0140;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0141;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0142;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0143;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0144;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0145;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0146;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0147;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0148;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0149;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0150;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0151;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0152;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0153;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0154;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0155;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0156;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0157;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0158;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0159;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0160;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0161;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0162;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0163;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0164;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0165;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0166;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0167;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0168;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0169;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0170;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0171;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0172;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0173;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0174;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0175;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0176;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0177;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0178;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0179;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0180;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0181;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0182;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0183;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0184;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0185;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0186;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0187;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0188;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0189;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0190;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0191;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0192;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0193;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0194;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0195;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0196;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0197;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0198;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0199;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0200;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0201;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0202;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0203;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0204;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0205;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0206;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0207;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0208;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0209;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0210;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0211;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0212;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0213;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0214;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0215;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0216;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0217;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0218;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0219;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0220;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0221;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0222;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0223;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0224;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0225;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0226;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0227;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0228;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0229;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0230;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0231;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0232;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0233;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0234;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0235;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0236;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0237;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0238;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0239;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0240;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0241;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0242;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0243;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0244;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0245;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0246;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0247;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0248;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0249;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0250;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0251;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0252;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0253;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0254;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0255;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0256;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0257;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0258;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0259;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0260;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0261;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0262;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0263;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0264;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0265;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0266;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0267;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0268;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0269;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0270;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0271;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0272;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0273;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0274;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0275;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0276;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0277;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0278;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0279;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0280;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0281;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0282;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0283;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0284;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0285;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0286;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0287;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0288;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0289;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0290;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0291;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0292;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0293;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0294;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0295;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0296;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0297;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0298;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0299;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0300;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0301;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0302;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0303;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0304;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0305;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0306;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0307;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0308;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0309;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0310;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0311;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0312;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0313;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0314;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0315;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0316;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0317;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0318;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0319;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0320;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0321;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0322;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0323;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0324;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0325;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0326;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0327;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0328;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0329;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0330;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0331;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0332;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0333;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0334;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0335;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0336;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0337;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0338;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0339;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0340;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0341;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0342;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0343;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0344;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0345;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0346;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0347;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0348;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0349;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0350;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0351;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0352;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0353;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0354;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0355;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0356;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0357;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0358;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0359;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0360;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0361;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0362;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0363;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0364;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0365;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0366;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0367;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0368;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0369;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0370;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0371;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0372;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0373;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0374;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0375;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0376;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0377;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0378;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0379;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0380;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0381;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0382;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0383;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0384;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0385;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0386;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0387;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0388;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0389;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0390;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0391;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0392;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0393;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0394;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0395;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0396;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0397;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0398;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0399;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0400;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0401;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0402;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0403;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0404;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0405;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0406;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0407;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0408;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0409;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0410;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0411;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0412;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0413;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0414;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0415;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0416;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0417;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0418;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0419;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0420;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0421;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0422;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0423;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0424;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0425;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0426;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0427;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0428;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0429;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0430;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0431;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0432;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0433;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0434;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0435;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0436;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0437;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0438;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0439;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0440;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0441;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0442;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0443;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0444;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0445;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0446;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0447;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0448;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0449;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0450;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0451;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0452;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0453;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0454;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0455;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0456;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0457;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0458;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0459;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0460;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0461;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0462;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0463;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0464;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0465;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0466;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0467;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0468;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0469;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0470;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0471;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0472;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0473;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0474;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0475;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0476;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0477;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0478;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0479;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0480;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0481;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0482;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0483;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0484;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0485;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0486;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0487;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0488;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0489;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0490;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0491;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0492;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0493;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0494;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0495;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0496;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0497;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0498;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0499;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0500;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0501;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0502;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0503;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0504;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0505;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0506;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0507;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0508;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0509;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0510;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0511;

        /// <summary>
        /// Cell0512 sits at position 512 of 1027, about halfway through the block, so 515 fields
        /// are declared after it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0512;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0513;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0514;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0515;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0516;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0517;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0518;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0519;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0520;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0521;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0522;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0523;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0524;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0525;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0526;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0527;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0528;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0529;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0530;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0531;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0532;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0533;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0534;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0535;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0536;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0537;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0538;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0539;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0540;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0541;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0542;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0543;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0544;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0545;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0546;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0547;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0548;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0549;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0550;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0551;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0552;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0553;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0554;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0555;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0556;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0557;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0558;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0559;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0560;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0561;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0562;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0563;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0564;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0565;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0566;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0567;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0568;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0569;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0570;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0571;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0572;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0573;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0574;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0575;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0576;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0577;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0578;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0579;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0580;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0581;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0582;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0583;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0584;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0585;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0586;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0587;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0588;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0589;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0590;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0591;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0592;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0593;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0594;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0595;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0596;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0597;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0598;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0599;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0600;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0601;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0602;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0603;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0604;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0605;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0606;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0607;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0608;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0609;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0610;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0611;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0612;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0613;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0614;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0615;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0616;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0617;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0618;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0619;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0620;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0621;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0622;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0623;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0624;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0625;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0626;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0627;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0628;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0629;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0630;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0631;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0632;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0633;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0634;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0635;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0636;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0637;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0638;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0639;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0640;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0641;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0642;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0643;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0644;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0645;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0646;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0647;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0648;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0649;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0650;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0651;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0652;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0653;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0654;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0655;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0656;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0657;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0658;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0659;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0660;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0661;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0662;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0663;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0664;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0665;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0666;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0667;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0668;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0669;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0670;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0671;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0672;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0673;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0674;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0675;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0676;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0677;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0678;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0679;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0680;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0681;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0682;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0683;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0684;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0685;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0686;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0687;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0688;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0689;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0690;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0691;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0692;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0693;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0694;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0695;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0696;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0697;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0698;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0699;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0700;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0701;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0702;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0703;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0704;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0705;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0706;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0707;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0708;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0709;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0710;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0711;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0712;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0713;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0714;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0715;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0716;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0717;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0718;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0719;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0720;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0721;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0722;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0723;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0724;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0725;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0726;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0727;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0728;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0729;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0730;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0731;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0732;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0733;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0734;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0735;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0736;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0737;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0738;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0739;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0740;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0741;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0742;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0743;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0744;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0745;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0746;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0747;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0748;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0749;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0750;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0751;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0752;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0753;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0754;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0755;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0756;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0757;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0758;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0759;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0760;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0761;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0762;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0763;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0764;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0765;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0766;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0767;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0768;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0769;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0770;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0771;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0772;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0773;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0774;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0775;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0776;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0777;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0778;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0779;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0780;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0781;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0782;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0783;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0784;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0785;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0786;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0787;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0788;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0789;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0790;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0791;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0792;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0793;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0794;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0795;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0796;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0797;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0798;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0799;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0800;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0801;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0802;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0803;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0804;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0805;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0806;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0807;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0808;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0809;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0810;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0811;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0812;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0813;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0814;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0815;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0816;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0817;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0818;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0819;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0820;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0821;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0822;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0823;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0824;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0825;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0826;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0827;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0828;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0829;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0830;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0831;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0832;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0833;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0834;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0835;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0836;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0837;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0838;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0839;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0840;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0841;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0842;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0843;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0844;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0845;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0846;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0847;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0848;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0849;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0850;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0851;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0852;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0853;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0854;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0855;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0856;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0857;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0858;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0859;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0860;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0861;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0862;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0863;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0864;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0865;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0866;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0867;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0868;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0869;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0870;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0871;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0872;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0873;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0874;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0875;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0876;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0877;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0878;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0879;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0880;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0881;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0882;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0883;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0884;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0885;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0886;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0887;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0888;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0889;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0890;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0891;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0892;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0893;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0894;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0895;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0896;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0897;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0898;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0899;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0900;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0901;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0902;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0903;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0904;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0905;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0906;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0907;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0908;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0909;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0910;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0911;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0912;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0913;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0914;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0915;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0916;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0917;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0918;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0919;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0920;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0921;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0922;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0923;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0924;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0925;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0926;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0927;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0928;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0929;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0930;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0931;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0932;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0933;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0934;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0935;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0936;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0937;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0938;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0939;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0940;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0941;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0942;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0943;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0944;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0945;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0946;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0947;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0948;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0949;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0950;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0951;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0952;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0953;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0954;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0955;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0956;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0957;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0958;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0959;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0960;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0961;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0962;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0963;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0964;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0965;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0966;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0967;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0968;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0969;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0970;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0971;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0972;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0973;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0974;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0975;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0976;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0977;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0978;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0979;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0980;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0981;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0982;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0983;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0984;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0985;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0986;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0987;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0988;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0989;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0990;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0991;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0992;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0993;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0994;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0995;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0996;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0997;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0998;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell0999;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1000;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1001;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1002;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1003;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1004;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1005;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1006;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1007;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1008;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1009;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1010;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1011;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1012;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1013;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1014;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1015;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1016;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1017;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1018;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1019;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1020;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1021;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1022;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1023;

        /// <summary>
        /// Cell1024 is field 1024; the three declarations after it complete the block. Renumbering
        /// or removing any private cell shifts the position of every later one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1024;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1025;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1026;

        /// <summary>
        /// Last field, number 1027 in declaration order. Adding a field after it grows every
        /// SlotBlock, and the cost of every by-value copy, by one more FloatVector4.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private FloatVector4 Cell1027;


        /// <summary>
        /// Instance method reached through ResetBlock, which calls it on a ref parameter, so it
        /// runs against the caller's own SlotBlock variable. Because it is internal, code in the
        /// same assembly can also call it directly on any SlotBlock variable it holds.
        /// </summary>
        internal void Clear()
        {
        }
    }
}
