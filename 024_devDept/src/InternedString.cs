/*
 * Keeps one shared InternedString object per distinct text so code can pass around, look up and
 * compare wrapped strings through a common type. A static ConcurrentDictionary holds the
 * instances: the private constructor adds each new object to it, and Intern either returns the
 * stored object or builds a new one, which registers itself. During type initialization the
 * numbered Key fields and Empty are built in declaration order, each from a StringTable.GetString
 * result or string.Empty, and fill the dictionary before any caller can reach Intern. Equality,
 * hashing and the == operator all compare the wrapped text ordinally, so two distinct objects with
 * the same text still compare equal. ToString prepends a prefix taken from StringTable, while
 * Value, GetValue and the implicit string conversion return the bare text.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;

/// <summary>
/// Sealed, so no subclass can override Equals or GetHashCode, and the symmetric text comparison in
/// EqualsKey holds for every pair of instances. It implements IValueProvider&lt;string&gt; through
/// GetValue and takes part in Expression2 equality through IEquatable&lt;Expression2&gt;, where
/// only another InternedString can ever be equal.
/// </summary>
internal sealed class InternedString : IValueProvider<string>, Expression2, System.IEquatable<Expression2>
{
    /// <summary>
    /// The only per-instance state: the wrapped text, written once in the constructor and never
    /// changed afterwards, so an instance's hash code and equality stay fixed for as long as it
    /// sits in Instances. The attribute hides the field in debugger variable windows, so a debugger
    /// shows Value or ToString instead.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly string text;

    /// <summary>
    /// Private, so the only ways to get an instance are the static fields below and Intern; every
    /// construction path registers the new object in Instances as a side effect, and no caller can
    /// create an unregistered instance.
    /// </summary>
    private InternedString(string value)
    {
        // The ConcurrentDictionary indexer throws ArgumentNullException for a null key, so a null
        // value never produces an object and Value is never null on any instance that exists. The
        // indexer also overwrites, so if two fields end up with the same text, say Key5 and Key80
        // both resolving to "x", the later one replaces the earlier in the map, Intern("x")
        // returns Key80, and Key5 == Key80 is still true because comparison is by text.
        Instances[value] = this;
        // The readonly field can only be set here; Value and every comparison read it, so it is
        // the single source of the instance's identity as far as equality goes.
        text = value;
    }

    /// <summary>
    /// Hidden from debugger windows like the other static fields; the table can hold hundreds of
    /// entries once initialization has finished.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static readonly ConcurrentDictionary<string, InternedString> Instances = new ConcurrentDictionary<string, InternedString>();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key1 = new InternedString(StringTable.GetString(873857530));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key2 = new InternedString(StringTable.GetString(873967071));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key3 = new InternedString(StringTable.GetString(873967044));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key4 = new InternedString(StringTable.GetString(873964087));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key5 = new InternedString(StringTable.GetString(873964068));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key6 = new InternedString(StringTable.GetString(873964034));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key7 = new InternedString(StringTable.GetString(873964148));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key8 = new InternedString(StringTable.GetString(873964141));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key9 = new InternedString(StringTable.GetString(873964097));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key10 = new InternedString(StringTable.GetString(873964109));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key11 = new InternedString(StringTable.GetString(873964217));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key12 = new InternedString(StringTable.GetString(873964197));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key13 = new InternedString(StringTable.GetString(873964179));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key14 = new InternedString(StringTable.GetString(873870337));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key15 = new InternedString(StringTable.GetString(873964185));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key16 = new InternedString(StringTable.GetString(873964169));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key17 = new InternedString(StringTable.GetString(873964278));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key18 = new InternedString(StringTable.GetString(873964258));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key19 = new InternedString(StringTable.GetString(873964271));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key20 = new InternedString(StringTable.GetString(873964255));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key21 = new InternedString(StringTable.GetString(873964228));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key22 = new InternedString(StringTable.GetString(873964336));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key23 = new InternedString(StringTable.GetString(873964350));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key24 = new InternedString(StringTable.GetString(873964331));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key25 = new InternedString(StringTable.GetString(873964314));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key26 = new InternedString(StringTable.GetString(873964291));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key27 = new InternedString(StringTable.GetString(873964300));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key28 = new InternedString(StringTable.GetString(873964385));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key29 = new InternedString(StringTable.GetString(873964399));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key30 = new InternedString(StringTable.GetString(873964355));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key31 = new InternedString(StringTable.GetString(873964361));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key32 = new InternedString(StringTable.GetString(873964472));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key33 = new InternedString(StringTable.GetString(873907776));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key34 = new InternedString(StringTable.GetString(873964456));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key35 = new InternedString(StringTable.GetString(873857506));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key36 = new InternedString(StringTable.GetString(873964443));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key37 = new InternedString(StringTable.GetString(873964424));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key38 = new InternedString(StringTable.GetString(873964543));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key39 = new InternedString(StringTable.GetString(873964526));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key40 = new InternedString(StringTable.GetString(873964510));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key41 = new InternedString(StringTable.GetString(873964485));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key42 = new InternedString(StringTable.GetString(873963570));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key43 = new InternedString(StringTable.GetString(873963579));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key44 = new InternedString(StringTable.GetString(873963556));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key45 = new InternedString(StringTable.GetString(873963565));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key46 = new InternedString(StringTable.GetString(873963524));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key47 = new InternedString(StringTable.GetString(873963644));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key48 = new InternedString(StringTable.GetString(873963602));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key49 = new InternedString(StringTable.GetString(873963590));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key50 = new InternedString(StringTable.GetString(873963697));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key51 = new InternedString(StringTable.GetString(873963686));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key52 = new InternedString(StringTable.GetString(873963665));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key53 = new InternedString(StringTable.GetString(873963678));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key54 = new InternedString(StringTable.GetString(873963659));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key55 = new InternedString(StringTable.GetString(873963764));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key56 = new InternedString(StringTable.GetString(873963745));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key57 = new InternedString(StringTable.GetString(873963759));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key58 = new InternedString(StringTable.GetString(873963732));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key59 = new InternedString(StringTable.GetString(873963714));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key60 = new InternedString(StringTable.GetString(873857514));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key61 = new InternedString(StringTable.GetString(873963826));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key62 = new InternedString(StringTable.GetString(873963835));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key63 = new InternedString(StringTable.GetString(873963808));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key64 = new InternedString(StringTable.GetString(873963817));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key65 = new InternedString(StringTable.GetString(873963798));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key66 = new InternedString(StringTable.GetString(873963776));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key67 = new InternedString(StringTable.GetString(873963789));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key68 = new InternedString(StringTable.GetString(873861881));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key69 = new InternedString(StringTable.GetString(873963899));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key70 = new InternedString(StringTable.GetString(873963879));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key71 = new InternedString(StringTable.GetString(873963857));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key72 = new InternedString(StringTable.GetString(873963850));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key73 = new InternedString(StringTable.GetString(873963952));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key74 = new InternedString(StringTable.GetString(873963943));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key75 = new InternedString(StringTable.GetString(873963948));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key76 = new InternedString(StringTable.GetString(873963930));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key77 = new InternedString(StringTable.GetString(873963907));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key78 = new InternedString(StringTable.GetString(873964019));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key79 = new InternedString(StringTable.GetString(873964029));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key80 = new InternedString(StringTable.GetString(873963987));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key81 = new InternedString(StringTable.GetString(873963974));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key82 = new InternedString(StringTable.GetString(873965114));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key83 = new InternedString(StringTable.GetString(873965097));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key84 = new InternedString(StringTable.GetString(873965083));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key85 = new InternedString(StringTable.GetString(873965065));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key86 = new InternedString(StringTable.GetString(873968889));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key87 = new InternedString(StringTable.GetString(873965178));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key88 = new InternedString(StringTable.GetString(873965159));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key89 = new InternedString(StringTable.GetString(873965164));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key90 = new InternedString(StringTable.GetString(873965147));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key91 = new InternedString(StringTable.GetString(873965127));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key92 = new InternedString(StringTable.GetString(873968734));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key93 = new InternedString(StringTable.GetString(873968713));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key94 = new InternedString(StringTable.GetString(873887603));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key95 = new InternedString(StringTable.GetString(873965234));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key96 = new InternedString(StringTable.GetString(873965243));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key97 = new InternedString(StringTable.GetString(873965227));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key98 = new InternedString(StringTable.GetString(873965208));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key99 = new InternedString(StringTable.GetString(873965192));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key100 = new InternedString(StringTable.GetString(873965301));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key101 = new InternedString(StringTable.GetString(873965290));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key102 = new InternedString(StringTable.GetString(873965268));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key103 = new InternedString(StringTable.GetString(873965253));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key104 = new InternedString(StringTable.GetString(873965370));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key105 = new InternedString(StringTable.GetString(873965352));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key106 = new InternedString(StringTable.GetString(873965339));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key107 = new InternedString(StringTable.GetString(873965316));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key108 = new InternedString(StringTable.GetString(873965424));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key109 = new InternedString(StringTable.GetString(873907851));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key110 = new InternedString(StringTable.GetString(873907886));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key111 = new InternedString(StringTable.GetString(873965433));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key112 = new InternedString(StringTable.GetString(873965419));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key113 = new InternedString(StringTable.GetString(873965399));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key114 = new InternedString(StringTable.GetString(873965384));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key115 = new InternedString(StringTable.GetString(873882213));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key116 = new InternedString(StringTable.GetString(873919132));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key117 = new InternedString(StringTable.GetString(873965502));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key118 = new InternedString(StringTable.GetString(873965479));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key119 = new InternedString(StringTable.GetString(873965456));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key120 = new InternedString(StringTable.GetString(873965471));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key121 = new InternedString(StringTable.GetString(873965455));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key122 = new InternedString(StringTable.GetString(873965557));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key123 = new InternedString(StringTable.GetString(873965542));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key124 = new InternedString(StringTable.GetString(873965524));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key125 = new InternedString(StringTable.GetString(873965510));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key126 = new InternedString(StringTable.GetString(873964596));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key127 = new InternedString(StringTable.GetString(873964586));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key128 = new InternedString(StringTable.GetString(873964571));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key129 = new InternedString(StringTable.GetString(873964550));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key130 = new InternedString(StringTable.GetString(873964664));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key131 = new InternedString(StringTable.GetString(873964650));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key132 = new InternedString(StringTable.GetString(873964625));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key133 = new InternedString(StringTable.GetString(873964617));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key134 = new InternedString(StringTable.GetString(873964725));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key135 = new InternedString(StringTable.GetString(873964714));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key136 = new InternedString(StringTable.GetString(873964699));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key137 = new InternedString(StringTable.GetString(873964677));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key138 = new InternedString(StringTable.GetString(873964789));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key139 = new InternedString(StringTable.GetString(873964770));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key140 = new InternedString(StringTable.GetString(873964755));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key141 = new InternedString(StringTable.GetString(873964737));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key142 = new InternedString(StringTable.GetString(873964852));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key143 = new InternedString(StringTable.GetString(873964836));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key144 = new InternedString(StringTable.GetString(873964819));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key145 = new InternedString(StringTable.GetString(873964828));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key146 = new InternedString(StringTable.GetString(873964809));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key147 = new InternedString(StringTable.GetString(873964922));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key148 = new InternedString(StringTable.GetString(873964906));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key149 = new InternedString(StringTable.GetString(873964892));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key150 = new InternedString(StringTable.GetString(873964869));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key151 = new InternedString(StringTable.GetString(873964978));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key152 = new InternedString(StringTable.GetString(873964984));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key153 = new InternedString(StringTable.GetString(873964970));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key154 = new InternedString(StringTable.GetString(873964952));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key155 = new InternedString(StringTable.GetString(873964943));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key156 = new InternedString(StringTable.GetString(873965048));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key157 = new InternedString(StringTable.GetString(873965029));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key158 = new InternedString(StringTable.GetString(873885026));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key159 = new InternedString(StringTable.GetString(873965011));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key160 = new InternedString(StringTable.GetString(873965016));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key161 = new InternedString(StringTable.GetString(873964993));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key162 = new InternedString(StringTable.GetString(873978418));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key163 = new InternedString(StringTable.GetString(873978424));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key164 = new InternedString(StringTable.GetString(873978401));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key165 = new InternedString(StringTable.GetString(873978414));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key166 = new InternedString(StringTable.GetString(873857490));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key167 = new InternedString(StringTable.GetString(873978388));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key168 = new InternedString(StringTable.GetString(873978378));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key169 = new InternedString(StringTable.GetString(873978483));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key170 = new InternedString(StringTable.GetString(873978492));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key171 = new InternedString(StringTable.GetString(873978451));

    /// <summary>
    /// Wraps string.Empty and registers it like any key, so Intern("") finds this object without
    /// allocating. It sits between Key171 and Key172 in the order of construction. If a later key's
    /// text is also empty, that key replaces Empty in the map, and Intern("") returns the later
    /// object, though it still compares equal to Empty.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Empty = new InternedString(string.Empty);

    /// <summary>
    /// Construction order continues after Empty. Position matters only when two fields share text,
    /// since the field declared later wins the dictionary slot.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key172 = new InternedString(StringTable.GetString(873978439));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key173 = new InternedString(StringTable.GetString(873978544));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key174 = new InternedString(StringTable.GetString(873978539));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key175 = new InternedString(StringTable.GetString(873978522));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key176 = new InternedString(StringTable.GetString(873978504));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key177 = new InternedString(StringTable.GetString(873978622));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key178 = new InternedString(StringTable.GetString(873978606));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key179 = new InternedString(StringTable.GetString(873978590));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key180 = new InternedString(StringTable.GetString(873978568));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key181 = new InternedString(StringTable.GetString(873978658));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key182 = new InternedString(StringTable.GetString(873978642));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key183 = new InternedString(StringTable.GetString(873978630));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key184 = new InternedString(StringTable.GetString(873978742));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key185 = new InternedString(StringTable.GetString(873978726));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key186 = new InternedString(StringTable.GetString(873978707));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key187 = new InternedString(StringTable.GetString(873857498));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key188 = new InternedString(StringTable.GetString(873978717));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key189 = new InternedString(StringTable.GetString(873978800));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key190 = new InternedString(StringTable.GetString(873978786));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key191 = new InternedString(StringTable.GetString(873978795));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key192 = new InternedString(StringTable.GetString(873978769));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key193 = new InternedString(StringTable.GetString(873978782));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key194 = new InternedString(StringTable.GetString(873978763));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key195 = new InternedString(StringTable.GetString(873978876));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key196 = new InternedString(StringTable.GetString(873978863));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key197 = new InternedString(StringTable.GetString(873978840));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key198 = new InternedString(StringTable.GetString(873978820));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key199 = new InternedString(StringTable.GetString(873977908));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key200 = new InternedString(StringTable.GetString(873977890));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key201 = new InternedString(StringTable.GetString(873977897));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key202 = new InternedString(StringTable.GetString(873977877));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key203 = new InternedString(StringTable.GetString(873977857));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key204 = new InternedString(StringTable.GetString(873977868));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key205 = new InternedString(StringTable.GetString(873977979));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key206 = new InternedString(StringTable.GetString(873977958));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key207 = new InternedString(StringTable.GetString(873977942));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key208 = new InternedString(StringTable.GetString(873977951));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key209 = new InternedString(StringTable.GetString(873977931));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key210 = new InternedString(StringTable.GetString(873978041));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key211 = new InternedString(StringTable.GetString(873978022));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key212 = new InternedString(StringTable.GetString(873864622));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key213 = new InternedString(StringTable.GetString(873978029));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key214 = new InternedString(StringTable.GetString(873977990));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key215 = new InternedString(StringTable.GetString(873978103));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key216 = new InternedString(StringTable.GetString(873978086));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key217 = new InternedString(StringTable.GetString(873978070));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key218 = new InternedString(StringTable.GetString(873978054));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key219 = new InternedString(StringTable.GetString(873864639));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key220 = new InternedString(StringTable.GetString(873978167));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key221 = new InternedString(StringTable.GetString(873978149));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key222 = new InternedString(StringTable.GetString(873978138));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key223 = new InternedString(StringTable.GetString(873978113));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key224 = new InternedString(StringTable.GetString(873978224));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key225 = new InternedString(StringTable.GetString(873978238));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key226 = new InternedString(StringTable.GetString(873978217));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key227 = new InternedString(StringTable.GetString(873978198));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key228 = new InternedString(StringTable.GetString(873978177));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key229 = new InternedString(StringTable.GetString(873978292));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key230 = new InternedString(StringTable.GetString(873913532));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key231 = new InternedString(StringTable.GetString(873870430));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key232 = new InternedString(StringTable.GetString(873978276));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key233 = new InternedString(StringTable.GetString(873978259));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key234 = new InternedString(StringTable.GetString(873978271));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key235 = new InternedString(StringTable.GetString(873978251));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key236 = new InternedString(StringTable.GetString(873978359));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key237 = new InternedString(StringTable.GetString(873857474));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key238 = new InternedString(StringTable.GetString(873978343));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key239 = new InternedString(StringTable.GetString(873978327));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key240 = new InternedString(StringTable.GetString(873978304));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key241 = new InternedString(StringTable.GetString(873979446));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key242 = new InternedString(StringTable.GetString(873979428));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key243 = new InternedString(StringTable.GetString(873979419));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key244 = new InternedString(StringTable.GetString(873913508));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key245 = new InternedString(StringTable.GetString(873979403));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key246 = new InternedString(StringTable.GetString(873979504));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key247 = new InternedString(StringTable.GetString(873884869));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key248 = new InternedString(StringTable.GetString(873979491));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key249 = new InternedString(StringTable.GetString(873979500));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key250 = new InternedString(StringTable.GetString(873979487));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key251 = new InternedString(StringTable.GetString(873979468));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key252 = new InternedString(StringTable.GetString(873979581));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key253 = new InternedString(StringTable.GetString(873979562));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key254 = new InternedString(StringTable.GetString(873979539));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key255 = new InternedString(StringTable.GetString(873979551));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key256 = new InternedString(StringTable.GetString(873979528));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key257 = new InternedString(StringTable.GetString(873979637));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key258 = new InternedString(StringTable.GetString(873979622));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key259 = new InternedString(StringTable.GetString(873979606));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key260 = new InternedString(StringTable.GetString(873979586));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key261 = new InternedString(StringTable.GetString(873979596));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key262 = new InternedString(StringTable.GetString(873979707));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key263 = new InternedString(StringTable.GetString(873979681));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key264 = new InternedString(StringTable.GetString(873979667));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key265 = new InternedString(StringTable.GetString(873979676));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key266 = new InternedString(StringTable.GetString(873979762));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key267 = new InternedString(StringTable.GetString(873979768));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key268 = new InternedString(StringTable.GetString(873861655));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key269 = new InternedString(StringTable.GetString(873979745));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key270 = new InternedString(StringTable.GetString(873979734));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key271 = new InternedString(StringTable.GetString(873979716));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key272 = new InternedString(StringTable.GetString(873979835));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key273 = new InternedString(StringTable.GetString(873979819));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key274 = new InternedString(StringTable.GetString(873858610));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key275 = new InternedString(StringTable.GetString(873907903));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key276 = new InternedString(StringTable.GetString(873979792));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key277 = new InternedString(StringTable.GetString(873858618));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key278 = new InternedString(StringTable.GetString(873979807));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key279 = new InternedString(StringTable.GetString(873979781));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key280 = new InternedString(StringTable.GetString(873979888));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key281 = new InternedString(StringTable.GetString(873979903));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key282 = new InternedString(StringTable.GetString(873979886));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key283 = new InternedString(StringTable.GetString(873979869));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key284 = new InternedString(StringTable.GetString(873979850));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key285 = new InternedString(StringTable.GetString(873978931));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key286 = new InternedString(StringTable.GetString(873978941));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key287 = new InternedString(StringTable.GetString(873978920));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key288 = new InternedString(StringTable.GetString(873967443));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key289 = new InternedString(StringTable.GetString(873978883));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key290 = new InternedString(StringTable.GetString(873978893));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key291 = new InternedString(StringTable.GetString(873979007));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key292 = new InternedString(StringTable.GetString(873978985));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key293 = new InternedString(StringTable.GetString(873978970));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key294 = new InternedString(StringTable.GetString(873978945));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key295 = new InternedString(StringTable.GetString(873978956));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key296 = new InternedString(StringTable.GetString(873979061));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key297 = new InternedString(StringTable.GetString(873979042));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key298 = new InternedString(StringTable.GetString(873979048));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key299 = new InternedString(StringTable.GetString(873979030));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key300 = new InternedString(StringTable.GetString(873979009));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key301 = new InternedString(StringTable.GetString(873979126));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key302 = new InternedString(StringTable.GetString(873979135));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key303 = new InternedString(StringTable.GetString(873979119));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key304 = new InternedString(StringTable.GetString(873858594));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key305 = new InternedString(StringTable.GetString(873979093));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key306 = new InternedString(StringTable.GetString(873871157));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key307 = new InternedString(StringTable.GetString(873870391));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key308 = new InternedString(StringTable.GetString(873979075));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key309 = new InternedString(StringTable.GetString(873979084));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key310 = new InternedString(StringTable.GetString(873979199));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key311 = new InternedString(StringTable.GetString(873979178));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key312 = new InternedString(StringTable.GetString(873979159));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key313 = new InternedString(StringTable.GetString(873979139));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key314 = new InternedString(StringTable.GetString(873979148));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key315 = new InternedString(StringTable.GetString(873979263));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key316 = new InternedString(StringTable.GetString(873979242));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key317 = new InternedString(StringTable.GetString(873979216));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key318 = new InternedString(StringTable.GetString(873979202));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key319 = new InternedString(StringTable.GetString(873960431));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key320 = new InternedString(StringTable.GetString(873979213));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key321 = new InternedString(StringTable.GetString(873979296));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key322 = new InternedString(StringTable.GetString(873979310));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key323 = new InternedString(StringTable.GetString(873979292));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key324 = new InternedString(StringTable.GetString(873979269));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key325 = new InternedString(StringTable.GetString(873979378));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key326 = new InternedString(StringTable.GetString(873979388));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key327 = new InternedString(StringTable.GetString(873979374));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key328 = new InternedString(StringTable.GetString(873979354));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key329 = new InternedString(StringTable.GetString(873862151));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key330 = new InternedString(StringTable.GetString(873979333));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key331 = new InternedString(StringTable.GetString(873976368));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key332 = new InternedString(StringTable.GetString(873976380));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key333 = new InternedString(StringTable.GetString(873976342));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key334 = new InternedString(StringTable.GetString(873976349));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key335 = new InternedString(StringTable.GetString(873976330));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key336 = new InternedString(StringTable.GetString(873976447));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key337 = new InternedString(StringTable.GetString(873976411));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key338 = new InternedString(StringTable.GetString(873970645));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key339 = new InternedString(StringTable.GetString(873976390));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key340 = new InternedString(StringTable.GetString(873858602));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key341 = new InternedString(StringTable.GetString(873976397));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key342 = new InternedString(StringTable.GetString(873976507));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key343 = new InternedString(StringTable.GetString(873907642));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key344 = new InternedString(StringTable.GetString(873907356));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key345 = new InternedString(StringTable.GetString(873976484));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key346 = new InternedString(StringTable.GetString(873976467));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key347 = new InternedString(StringTable.GetString(873871992));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key348 = new InternedString(StringTable.GetString(873976454));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key349 = new InternedString(StringTable.GetString(873976460));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key350 = new InternedString(StringTable.GetString(873976570));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key351 = new InternedString(StringTable.GetString(873976547));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key352 = new InternedString(StringTable.GetString(873976552));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key353 = new InternedString(StringTable.GetString(873976529));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key354 = new InternedString(StringTable.GetString(873976518));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key355 = new InternedString(StringTable.GetString(873976625));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key356 = new InternedString(StringTable.GetString(873976639));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key357 = new InternedString(StringTable.GetString(873976613));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key358 = new InternedString(StringTable.GetString(873968811));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key359 = new InternedString(StringTable.GetString(873976593));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key360 = new InternedString(StringTable.GetString(873976606));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key361 = new InternedString(StringTable.GetString(873976585));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key362 = new InternedString(StringTable.GetString(873976675));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key363 = new InternedString(StringTable.GetString(873976643));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key364 = new InternedString(StringTable.GetString(873976758));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key365 = new InternedString(StringTable.GetString(873976746));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key366 = new InternedString(StringTable.GetString(873919924));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key367 = new InternedString(StringTable.GetString(873976724));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key368 = new InternedString(StringTable.GetString(873976707));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key369 = new InternedString(StringTable.GetString(873976816));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key370 = new InternedString(StringTable.GetString(873976801));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key371 = new InternedString(StringTable.GetString(873976784));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key372 = new InternedString(StringTable.GetString(873976796));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key373 = new InternedString(StringTable.GetString(873976780));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key374 = new InternedString(StringTable.GetString(873975865));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key375 = new InternedString(StringTable.GetString(873975850));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key376 = new InternedString(StringTable.GetString(873975831));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key377 = new InternedString(StringTable.GetString(873975812));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key378 = new InternedString(StringTable.GetString(873975932));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key379 = new InternedString(StringTable.GetString(873975918));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key380 = new InternedString(StringTable.GetString(873975900));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key381 = new InternedString(StringTable.GetString(873975985));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key382 = new InternedString(StringTable.GetString(873975997));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key383 = new InternedString(StringTable.GetString(873975978));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key384 = new InternedString(StringTable.GetString(873975956));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key385 = new InternedString(StringTable.GetString(873975943));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key386 = new InternedString(StringTable.GetString(873976051));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key387 = new InternedString(StringTable.GetString(873976032));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key388 = new InternedString(StringTable.GetString(873976016));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key389 = new InternedString(StringTable.GetString(873976031));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key390 = new InternedString(StringTable.GetString(873976015));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key391 = new InternedString(StringTable.GetString(873976127));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key392 = new InternedString(StringTable.GetString(873976082));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key393 = new InternedString(StringTable.GetString(873976064));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key394 = new InternedString(StringTable.GetString(873976178));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key395 = new InternedString(StringTable.GetString(873907864));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key396 = new InternedString(StringTable.GetString(873976188));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key397 = new InternedString(StringTable.GetString(873907375));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key398 = new InternedString(StringTable.GetString(873976173));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key399 = new InternedString(StringTable.GetString(873976154));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key400 = new InternedString(StringTable.GetString(873858578));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key401 = new InternedString(StringTable.GetString(873976135));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key402 = new InternedString(StringTable.GetString(873858586));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key403 = new InternedString(StringTable.GetString(873976244));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key404 = new InternedString(StringTable.GetString(873976224));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key405 = new InternedString(StringTable.GetString(873873596));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key406 = new InternedString(StringTable.GetString(873976233));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key407 = new InternedString(StringTable.GetString(873976218));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key408 = new InternedString(StringTable.GetString(873976196));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key409 = new InternedString(StringTable.GetString(873976305));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key410 = new InternedString(StringTable.GetString(873976294));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key411 = new InternedString(StringTable.GetString(873968824));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key412 = new InternedString(StringTable.GetString(873976301));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key413 = new InternedString(StringTable.GetString(873976256));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key414 = new InternedString(StringTable.GetString(873976269));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key415 = new InternedString(StringTable.GetString(873887493));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key416 = new InternedString(StringTable.GetString(873977405));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key417 = new InternedString(StringTable.GetString(873977386));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key418 = new InternedString(StringTable.GetString(873977366));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key419 = new InternedString(StringTable.GetString(873977344));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key420 = new InternedString(StringTable.GetString(873977359));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key421 = new InternedString(StringTable.GetString(873977464));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key422 = new InternedString(StringTable.GetString(873977447));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key423 = new InternedString(StringTable.GetString(873977433));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key424 = new InternedString(StringTable.GetString(873977414));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key425 = new InternedString(StringTable.GetString(873858562));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key426 = new InternedString(StringTable.GetString(873977423));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key427 = new InternedString(StringTable.GetString(873977524));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key428 = new InternedString(StringTable.GetString(873977505));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key429 = new InternedString(StringTable.GetString(873977518));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key430 = new InternedString(StringTable.GetString(873977503));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key431 = new InternedString(StringTable.GetString(873977482));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key432 = new InternedString(StringTable.GetString(873921588));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key433 = new InternedString(StringTable.GetString(873977590));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key434 = new InternedString(StringTable.GetString(873977572));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key435 = new InternedString(StringTable.GetString(873977554));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key436 = new InternedString(StringTable.GetString(873920376));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key437 = new InternedString(StringTable.GetString(873977565));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key438 = new InternedString(StringTable.GetString(873977546));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key439 = new InternedString(StringTable.GetString(873977654));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key440 = new InternedString(StringTable.GetString(873977638));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key441 = new InternedString(StringTable.GetString(873977618));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key442 = new InternedString(StringTable.GetString(873977631));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key443 = new InternedString(StringTable.GetString(873977614));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key444 = new InternedString(StringTable.GetString(873977719));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key445 = new InternedString(StringTable.GetString(873977724));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key446 = new InternedString(StringTable.GetString(873870382));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key447 = new InternedString(StringTable.GetString(873977704));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key448 = new InternedString(StringTable.GetString(873977684));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key449 = new InternedString(StringTable.GetString(873977669));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key450 = new InternedString(StringTable.GetString(873977782));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key451 = new InternedString(StringTable.GetString(873977762));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key452 = new InternedString(StringTable.GetString(873977774));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key453 = new InternedString(StringTable.GetString(873977754));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key454 = new InternedString(StringTable.GetString(873977729));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key455 = new InternedString(StringTable.GetString(873977740));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key456 = new InternedString(StringTable.GetString(873977852));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key457 = new InternedString(StringTable.GetString(873977811));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key458 = new InternedString(StringTable.GetString(873977799));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key459 = new InternedString(StringTable.GetString(873976888));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key460 = new InternedString(StringTable.GetString(873976868));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key461 = new InternedString(StringTable.GetString(873976852));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key462 = new InternedString(StringTable.GetString(873907789));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key463 = new InternedString(StringTable.GetString(873976835));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key464 = new InternedString(StringTable.GetString(873968776));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key465 = new InternedString(StringTable.GetString(873976845));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key466 = new InternedString(StringTable.GetString(873976954));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key467 = new InternedString(StringTable.GetString(873976931));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key468 = new InternedString(StringTable.GetString(873976936));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key469 = new InternedString(StringTable.GetString(873858570));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key470 = new InternedString(StringTable.GetString(873976926));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key471 = new InternedString(StringTable.GetString(873976907));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key472 = new InternedString(StringTable.GetString(873977019));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key473 = new InternedString(StringTable.GetString(873976998));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key474 = new InternedString(StringTable.GetString(873976976));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key475 = new InternedString(StringTable.GetString(873976988));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key476 = new InternedString(StringTable.GetString(873976965));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key477 = new InternedString(StringTable.GetString(873977082));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key478 = new InternedString(StringTable.GetString(873907796));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key479 = new InternedString(StringTable.GetString(873977066));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key480 = new InternedString(StringTable.GetString(873977043));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key481 = new InternedString(StringTable.GetString(873977048));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key482 = new InternedString(StringTable.GetString(873977030));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key483 = new InternedString(StringTable.GetString(873977142));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key484 = new InternedString(StringTable.GetString(873977151));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key485 = new InternedString(StringTable.GetString(873977125));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key486 = new InternedString(StringTable.GetString(873977111));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key487 = new InternedString(StringTable.GetString(873977091));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key488 = new InternedString(StringTable.GetString(873977206));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key489 = new InternedString(StringTable.GetString(873977184));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key490 = new InternedString(StringTable.GetString(873977199));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key491 = new InternedString(StringTable.GetString(873977177));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key492 = new InternedString(StringTable.GetString(873977160));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key493 = new InternedString(StringTable.GetString(873977278));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key494 = new InternedString(StringTable.GetString(873977255));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key495 = new InternedString(StringTable.GetString(873907538));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key496 = new InternedString(StringTable.GetString(873977260));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key497 = new InternedString(StringTable.GetString(873977240));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key498 = new InternedString(StringTable.GetString(873977220));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key499 = new InternedString(StringTable.GetString(873977329));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key500 = new InternedString(StringTable.GetString(873858674));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key501 = new InternedString(StringTable.GetString(873977341));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key502 = new InternedString(StringTable.GetString(873977322));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key503 = new InternedString(StringTable.GetString(873977299));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key504 = new InternedString(StringTable.GetString(873977283));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key505 = new InternedString(StringTable.GetString(873974323));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key506 = new InternedString(StringTable.GetString(873974334));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key507 = new InternedString(StringTable.GetString(873974308));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key508 = new InternedString(StringTable.GetString(873974290));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key509 = new InternedString(StringTable.GetString(873974302));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key510 = new InternedString(StringTable.GetString(873858682));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key511 = new InternedString(StringTable.GetString(873974281));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key512 = new InternedString(StringTable.GetString(873974390));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key513 = new InternedString(StringTable.GetString(873974399));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key514 = new InternedString(StringTable.GetString(873864551));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key515 = new InternedString(StringTable.GetString(873974352));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key516 = new InternedString(StringTable.GetString(873974339));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key517 = new InternedString(StringTable.GetString(873974452));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key518 = new InternedString(StringTable.GetString(873974439));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key519 = new InternedString(StringTable.GetString(873974422));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key520 = new InternedString(StringTable.GetString(873974414));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key521 = new InternedString(StringTable.GetString(873974523));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key522 = new InternedString(StringTable.GetString(873858658));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key523 = new InternedString(StringTable.GetString(873974496));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key524 = new InternedString(StringTable.GetString(873974505));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key525 = new InternedString(StringTable.GetString(873974489));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key526 = new InternedString(StringTable.GetString(873974478));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key527 = new InternedString(StringTable.GetString(873974587));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key528 = new InternedString(StringTable.GetString(873974567));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key529 = new InternedString(StringTable.GetString(873869249));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key530 = new InternedString(StringTable.GetString(873974544));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key531 = new InternedString(StringTable.GetString(873864515));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key532 = new InternedString(StringTable.GetString(873959465));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key533 = new InternedString(StringTable.GetString(873974558));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key534 = new InternedString(StringTable.GetString(873974536));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key535 = new InternedString(StringTable.GetString(873974647));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key536 = new InternedString(StringTable.GetString(873974625));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key537 = new InternedString(StringTable.GetString(873974637));

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key538 = new InternedString(StringTable.GetString(873974619));

    /// <summary>
    /// Last static initializer. When it finishes, Instances holds at most 540 entries from the
    /// static fields (539 numbered keys plus Empty), fewer if any texts coincide. Only after that
    /// can Intern be reached.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public static readonly InternedString Key539 = new InternedString(StringTable.GetString(873974599));

    /// <summary>
    /// Returns the bare text with no prefix, never null by the constructor's rule. Use this,
    /// GetValue or the implicit conversion rather than ToString when the raw string is needed for
    /// comparison or lookup.
    /// </summary>
    public string Value
    {
        // Plain read of the readonly field; no allocation or lookup.
        get { return text; }
    }

    /// <summary>
    /// IValueProvider&lt;string&gt; member; gives the same result as Value, so callers that only
    /// know the interface get the unprefixed text.
    /// </summary>
    public string GetValue() => Value;

    /// <summary>
    /// Lookup-or-create entry point for arbitrary text. The first call with a given text builds and
    /// registers a new object, and later calls with the same text return the registered one. For
    /// example Intern("abc") twice: the first misses and constructs A, which stores itself under
    /// "abc"; the second hits and returns A, so both results are the same reference.
    /// </summary>
    public static InternedString Intern(string value)
    {
        // Rejects null before touching the dictionary, so the caller gets ArgumentNullException
        // built from a StringTable entry rather than one raised from inside the dictionary.
        if (value == null)
        {
            // The argument passed to ArgumentNullException is its parameter-name string, taken
            // from StringTable.
            throw new System.ArgumentNullException(StringTable.GetString(873974605));
        }

        InternedString existing;
        // TryGetValue does the ordinal lookup; on a hit the stored object is returned unchanged
        // and nothing is allocated.
        if (!Instances.TryGetValue(value, out existing))
        {
            // No explicit add is needed because the constructor inserts itself into Instances.
            // This code never removes entries, so every distinct text passed here stays in the
            // map, and the map grows by one entry per text not seen before.
            return new InternedString(value);
        }

        // Returned object may be a static key field when the text matches one, e.g. passing a
        // key's own Value gives back that key (or the later field that shares its text).
        return existing;
    }

    /// <summary>
    /// The as cast turns anything that is not an InternedString into null, including other
    /// Expression2 types and a plain string with matching characters. All of those give false, so
    /// x.Equals("abc") is false even when x.Value is "abc".
    /// </summary>
    public override bool Equals(object other)
    {
        return EqualsKey(other as InternedString);
    }

    /// <summary>
    /// Text comparison shared by Equals, Equals(Expression2) and ==. It is ordinal and
    /// case-sensitive. Because the class is sealed, a.EqualsKey(b) and b.EqualsKey(a) always give
    /// the same result.
    /// </summary>
    public bool EqualsKey(InternedString other)
    {
        // When other is null, other?.Value is null and string.Equals compares the non-null Value
        // with null, giving false. Two instances with equal text give true even if they are
        // different objects, e.g. a key replaced in the map and its replacement.
        return string.Equals(Value, other?.Value);
    }

    /// <summary>
    /// Any other Expression2 implementation is never equal. Only an InternedString with the same text
    /// matches, which keeps this in line with Equals(object) and GetHashCode.
    /// </summary>
    public bool Equals(Expression2 other)
    {
        return EqualsKey(other as InternedString);
    }

    /// <summary>
    /// Derived only from Value, so two instances that EqualsKey considers equal always produce the
    /// same hash, which keeps dictionaries and hash sets keyed by InternedString consistent with
    /// ==.
    /// </summary>
    public override int GetHashCode()
    {
        // Value is never null, so no null guard is needed. String hash codes are not guaranteed to
        // stay the same across processes, so this number should not be stored or sent elsewhere.
        return Value.GetHashCode();
    }

    /// <summary>
    /// Lets an instance be passed wherever a string is expected. A null instance converts to null
    /// instead of throwing, and the result is Value, not ToString, so no prefix is added.
    /// </summary>
    public static implicit operator string(InternedString name)
    {
        return name?.Value;
    }

    /// <summary>
    /// Text equality with null handling. Two nulls are equal, a null and a non-null are not, and
    /// two instances are equal when their text matches ordinally.
    /// </summary>
    public static bool operator ==(InternedString left, InternedString right)
    {
        // Casting both sides to object forces a reference comparison and keeps this operator from
        // calling itself. It covers both-null and same-instance in one step, e.g. Key1 == Key1
        // returns here.
        if ((object)left == (object)right)
        {
            return true;
        }

        // If left is null, right must be non-null because of the check above, so ?? false gives
        // false. If left is non-null and right is null, EqualsKey compares Value with null and
        // gives false. Otherwise the texts are compared.
        return left?.EqualsKey(right) ?? false;
    }

    /// <summary>
    /// Defined as the exact negation of ==, so the two operators can never disagree, null cases
    /// included.
    /// </summary>
    public static bool operator !=(InternedString left, InternedString right)
    {
        return !(left == right);
    }

    /// <summary>
    /// Display form: the text with a prefix in front, so x.ToString() differs from x.Value. Passing
    /// ToString output to Intern would register a different, prefixed text rather than find x.
    /// </summary>
    public override string ToString()
    {
        // The prefix is fetched from StringTable on every call and concatenated, so each call
        // allocates a new string.
        return StringTable.GetString(873884708) + Value;
    }
}
